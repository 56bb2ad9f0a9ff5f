/*
 * Holds the display setup for genotype calls: which probe type belongs to allele 1 or allele 2,
 * the symbol and plot axis of each allele, and one color per call. Small legend and marker bitmaps
 * are drawn from these colors. The colors, symbols, probe types and axes are serialized with the
 * SOAP formatter, while the bitmaps and edit flags are NonSerialized and rebuilt by
 * UpdateCallBitmaps, both in the constructors and after deserialization. A change to a symbol or a
 * call color needs a following UpdateCallBitmaps call, since the getters hand out cached bitmaps.
 * A default setup lives in a fixed file, which the two-argument constructor reads to carry saved
 * choices over to a new pair of probe types.
 */
using System;
using Pelmemex.VelnoRia.Common;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
  /// <summary>
  /// Bundles a labeling setup with composite run data and classifiers. The OptionalField members
  /// let streams written without them still deserialize, leaving them null.
  /// </summary>
  [Serializable]
  public class GenoTypeAppData
  {
    public GenoTypeLabelingSetup LabelSetup;
    [OptionalField]
    public CompositeChipRunData CompositeChipRun;
    [OptionalField]
    public AssayClassifiers ChipRunAssayClassifiers;
  }

  [Serializable]
  public class CompositeChipRunData
  {
    public string[] ChipRunFileNames;
    public int[] SelectedCycles;
    public double[][] DoseMeterReadings;
    /// <summary>
    /// Same OptionalField rule: streams that lack run names or barcodes leave these arrays null.
    /// </summary>
    [OptionalField]
    public string[] ChipRunNames;
    [OptionalField]
    public string[] ChipRunBarcodes;
  }

  [Serializable]
  public class GenoTypeLabelingSetup
  {
    /// <summary>
    /// Setting the six edit flags to false only repeats the array's default. The real work is
    /// drawing every call bitmap from the default colors.
    /// </summary>
    public GenoTypeLabelingSetup()
    {
      for (int i = 0; i < 6; i++)
      {
        editables[i] = false;
      }
      UpdateCallBitmaps();
    }

    /// <summary>
    /// Field initializers run first, so symbols 'X' and 'Y', axes X and Y and the default colors
    /// apply unless the saved default setup covers the same two probe types. If it lists them in
    /// the same order, its symbols, axes and colors are copied. If it lists them swapped, each
    /// allele takes the symbol and axis from the other side, and the two homozygous colors are
    /// exchanged, so each probe type keeps its saved look. A missing or unreadable default file
    /// leaves the defaults in place.
    /// </summary>
    public GenoTypeLabelingSetup(string szAllele1ProbeType, string szAllele2ProbeType)
    {
      allele1ProbeType = szAllele1ProbeType;
      allele2ProbeType = szAllele2ProbeType;

      GenoTypeLabelingSetup savedLabelSetup = GetDefault();
      if (savedLabelSetup != null)
      {
        // match then assigned.
        if (savedLabelSetup.Allele1ProbeType == szAllele1ProbeType && savedLabelSetup.Allele2ProbeType == szAllele2ProbeType)
        {
          allele1Symbol = savedLabelSetup.allele1Symbol;
          allele2Symbol = savedLabelSetup.allele2Symbol;
          allele1Axis = savedLabelSetup.allele1Axis;
          allele2Axis = savedLabelSetup.allele2Axis;
          for (int i = 0; i < 6; i++)
          {
            callColors[i] = savedLabelSetup.callColors[i];
          }
        }
        else if (savedLabelSetup.Allele1ProbeType == szAllele2ProbeType && savedLabelSetup.Allele2ProbeType == szAllele1ProbeType)
        {
          allele1Symbol = savedLabelSetup.allele2Symbol;
          allele2Symbol = savedLabelSetup.allele1Symbol;
          allele1Axis = savedLabelSetup.allele2Axis;
          allele2Axis = savedLabelSetup.allele1Axis;
          for (int i = 0; i < 6; i++)
          {
            callColors[i] = savedLabelSetup.callColors[i];
          }
          // These two lines run after the full copy above, so only the Allele11 and Allele22
          // colors end up exchanged; the heterozygous and other call colors stay as saved.
          callColors[(int)Pelmemex.VelnoRia.DataModel.SNPCallDefinition.Allele11] = savedLabelSetup.callColors[(int)Pelmemex.VelnoRia.DataModel.SNPCallDefinition.Allele22];
          callColors[(int)Pelmemex.VelnoRia.DataModel.SNPCallDefinition.Allele22] = savedLabelSetup.callColors[(int)Pelmemex.VelnoRia.DataModel.SNPCallDefinition.Allele11];
        }
      }

      UpdateCallBitmaps();
    }

    #region Properties
    public char Allele1Symbol
    {
      set { allele1Symbol = value; }
      get { return allele1Symbol; }
    }
    /// <summary>
    /// Example: with symbol 'X' this reads "Allele X". GetProbeTypeNameFromAlleleLabel and
    /// GetAlleleLabelFromProbeType compare against these exact strings.
    /// </summary>
    public string Allele1Label
    {
      get { return "Allele " + allele1Symbol; }
    }
    public string Allele12Label
    {
      // String plus char appends each symbol as a character, giving "Allele XY" for symbols 'X'
      // and 'Y'.
      get { return "Allele " + allele1Symbol + allele2Symbol; }
    }
    public char Allele2Symbol
    {
      set { allele2Symbol = value; }
      get { return allele2Symbol; }
    }
    public string Allele2Label
    {
      get { return "Allele " + allele2Symbol; }
    }
    public string Allele1ProbeType
    {
      set { allele1ProbeType = value; }
      get { return allele1ProbeType; }
    }
    public string Allele2ProbeType
    {
      set { allele2ProbeType = value; }
      get { return allele2ProbeType; }
    }
    public AlleleAxis Allele1Axis
    {
      set { allele1Axis = value; }
      get { return allele1Axis; }
    }
    public AlleleAxis Allele2Axis
    {
      set { allele2Axis = value; }
      get { return allele2Axis; }
    }

    /// <summary>
    /// Returns white for any call whose numeric value falls outside the six color slots.
    /// </summary>
    public Color GetCallColor(SNPCallDefinition eCall)
    {
      int index = (int)eCall;
      if (index >= 0 && index < 6)
        return callColors[index];
      else
        return Color.White;
    }

    public void SetCallColor(SNPCallDefinition eCall, Color callColor)
    {
      int index = (int)eCall;
      if (index >= 0 && index < 6)
        callColors[index] = callColor;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns the empty string when the label matches neither allele. If both labels are equal,
    /// the first allele wins.
    /// </summary>
    public string GetProbeTypeNameFromAlleleLabel(string szAlleleLabel)
    {
      if (szAlleleLabel == this.Allele1Label)
        return allele1ProbeType;

      if (szAlleleLabel == Allele2Label)
        return allele2ProbeType;

      return "";
    }

    /// <summary>
    /// Checks in the same order: a probe type equal to both fields resolves to allele 1, and no
    /// match gives the empty string.
    /// </summary>
    public string GetAlleleLabelFromProbeType(string szProbeType)
    {
      if (szProbeType == allele1ProbeType)
        return Allele1Label;

      if (szProbeType == allele2ProbeType)
        return Allele2Label;

      return "";
    }

    /// <summary>
    /// Only allele1Axis is consulted. Whenever allele 1 is not on X, allele 2 is treated as the X
    /// allele, whatever allele2Axis holds; the other axis getters follow the same rule.
    /// </summary>
    public string GetXAxisAlleleLabel()
    {
      if (allele1Axis == AlleleAxis.X)
        return Allele1Label;
      else
        return Allele2Label;
    }

    /// <summary>
    /// The X axis takes the color of the homozygous call of the allele on that axis: Allele11 for
    /// allele 1, Allele22 for allele 2.
    /// </summary>
    public Color GetXAxisColor()
    {
      if (allele1Axis == AlleleAxis.X)
        return callColors[(int)SNPCallDefinition.Allele11];
      else
        return callColors[(int)SNPCallDefinition.Allele22];
    }

    public Color GetYAxisColor()
    {
      if (allele1Axis == AlleleAxis.Y)
        return callColors[(int)SNPCallDefinition.Allele11];
      else
        return callColors[(int)SNPCallDefinition.Allele22];
    }

    public string GetYAxisAlleleLabel()
    {
      if (allele1Axis == AlleleAxis.Y)
        return Allele1Label;
      else
        return Allele2Label;
    }

    public string GetXAxisProbeType()
    {
      if (allele1Axis == AlleleAxis.X)
        return allele1ProbeType;
      else
        return allele2ProbeType;
    }

    public string GetYAxisProbeType()
    {
      if (allele1Axis == AlleleAxis.Y)
        return allele1ProbeType;
      else
        return allele2ProbeType;
    }

    /// <summary>
    /// The empty string between the chars forces string concatenation; adding two chars directly
    /// would give their numeric sum. Example: symbols 'X' and 'Y' give "XX", "XY" and "YY", while
    /// Invalid, Blank and any other call give "Invalid".
    /// </summary>
    public string GetCallLabel(SNPCallDefinition call)
    {
      string label = "Invalid";
      if (call == SNPCallDefinition.Allele11)
        label = Allele1Symbol + "" + Allele1Symbol;

      else if (call == SNPCallDefinition.Allele12)
        label = Allele1Symbol + "" + Allele2Symbol;

      else if (call == SNPCallDefinition.Allele22)
        label = Allele2Symbol + "" + Allele2Symbol;

      else if (call == SNPCallDefinition.NTC)
        label = "NTC";

      else if (call == SNPCallDefinition.NoCall)
        label = "No Call";
      return label;
    }


    /// <summary>
    /// Reverses GetCallLabel by comparing against each label in turn, so the first match wins: with
    /// two equal symbols, such as 'A' and 'A', "AA" resolves to Allele11. A label that matches
    /// nothing gives Invalid.
    /// </summary>
    public SNPCallDefinition GetCallDefinition(string szCallLabel)
    {
      SNPCallDefinition callDef = SNPCallDefinition.Invalid;
      if (GetCallLabel(SNPCallDefinition.Allele11) == szCallLabel)
        callDef = SNPCallDefinition.Allele11;
      else if (GetCallLabel(SNPCallDefinition.Allele12) == szCallLabel)
        callDef = SNPCallDefinition.Allele12;
      else if (GetCallLabel(SNPCallDefinition.Allele22) == szCallLabel)
        callDef = SNPCallDefinition.Allele22;
      else if (GetCallLabel(SNPCallDefinition.NTC) == szCallLabel)
        callDef = SNPCallDefinition.NTC;
      else if (GetCallLabel(SNPCallDefinition.NoCall) == szCallLabel)
        callDef = SNPCallDefinition.NoCall;
      return callDef;
    }

    /// <summary>
    /// Any call other than Blank is used directly as an index into the six-entry edit array. These
    /// flags are not serialized and return to false after loading.
    /// </summary>
    public void SetCalEditable(SNPCallDefinition callDef, bool bEditable)
    {
      if (callDef != SNPCallDefinition.Blank)
        editables[(int)callDef] = bEditable;
    }

    public bool GetCalEditable(SNPCallDefinition callDef)
    {
      bool bEditable = false;
      if (callDef != SNPCallDefinition.Blank)
        bEditable = editables[(int)callDef];
      return bEditable;
    }

    /// <summary>
    /// Each bitmap getter returns the cached object for the call, or null for Blank. Callers share
    /// these instances, which later UpdateCallBitmaps calls redraw in place.
    /// </summary>
    public Bitmap GetAutoBitmap(SNPCallDefinition callDef)
    {
      Bitmap bitmap = null;
      if (callDef != SNPCallDefinition.Blank)
        bitmap = autoBitmaps[(int)callDef];
      return bitmap;
    }

    public Bitmap GetLegendBitmap(SNPCallDefinition callDef)
    {
      Bitmap bitmap = null;
      if (callDef != SNPCallDefinition.Blank)
        bitmap = legendBitmaps[(int)callDef];
      return bitmap;
    }

    public Bitmap GetCrossLegendBitmap(SNPCallDefinition callDef)
    {
      Bitmap bitmap = null;
      if (callDef != SNPCallDefinition.Blank)
        bitmap = crossLegendBitmaps[(int)callDef];
      return bitmap;
    }


    public Bitmap GetAutoBitmapWithCall(SNPCallDefinition callDef)
    {
      Bitmap bitmap = null;
      if (callDef != SNPCallDefinition.Blank)
        bitmap = autoBitmapWithCalls[(int)callDef];
      return bitmap;
    }

    public Bitmap GetManualBitmap(SNPCallDefinition callDef)
    {
      Bitmap bitmap = null;
      if (callDef != SNPCallDefinition.Blank)
        bitmap = manualBitmaps[(int)callDef];
      return bitmap;
    }

    public Bitmap GetManualBitmapWithCall(SNPCallDefinition callDef)
    {
      Bitmap bitmap = null;
      if (callDef != SNPCallDefinition.Blank)
        bitmap = manualBitmapWithCalls[(int)callDef];
      return bitmap;
    }

    /// <summary>
    /// Swaps every allele-specific setting, including the two homozygous colors, then redraws the
    /// bitmaps, since the labels and colors of Allele11 and Allele22 have changed.
    /// </summary>
    public void ReverseProbeTypeDefinition()
    {
      string probetypestr = Allele1ProbeType;
      Allele1ProbeType = Allele2ProbeType;
      Allele2ProbeType = probetypestr;

      char c = Allele1Symbol;
      Allele1Symbol = Allele2Symbol;
      Allele2Symbol = c;

      AlleleAxis axis = Allele1Axis;
      Allele1Axis = Allele2Axis;
      Allele2Axis = axis;

      Color color = callColors[(int)SNPCallDefinition.Allele11];
      callColors[(int)SNPCallDefinition.Allele11] = callColors[(int)SNPCallDefinition.Allele22];
      callColors[(int)SNPCallDefinition.Allele22] = color;

      UpdateCallBitmaps();
    }

    /// <summary>
    /// Redraws the cached bitmap set of each of the six calls, Invalid included.
    /// </summary>
    public void UpdateCallBitmaps()
    {
      updateCallBitmap(SNPCallDefinition.Allele11);
      updateCallBitmap(SNPCallDefinition.Allele12);
      updateCallBitmap(SNPCallDefinition.Allele22);
      updateCallBitmap(SNPCallDefinition.NTC);
      updateCallBitmap(SNPCallDefinition.NoCall);
      updateCallBitmap(SNPCallDefinition.Invalid);
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Returns false when either argument is null, so two null setups do not count as the same.
    /// Only the serialized settings are compared; edit flags and bitmaps are ignored, and
    /// String.Compare here is case-sensitive.
    /// </summary>
    public static bool IsTheSame(GenoTypeLabelingSetup A, GenoTypeLabelingSetup B)
    {
      if (A == null || B == null)
        return false;

      if (A.allele1Symbol != B.allele1Symbol)
        return false;
      if (A.allele2Symbol != B.allele2Symbol)
        return false;

      if (String.Compare(A.allele1ProbeType, B.allele1ProbeType) != 0)
        return false;
      if (String.Compare(A.allele2ProbeType, B.allele2ProbeType) != 0)
        return false;

      if (A.allele1Axis != B.allele1Axis || A.allele2Axis != B.allele2Axis)
        return false;

      for (int i = 0; i < 6; i++)
      {
        if (A.callColors[i] != B.callColors[i])
          return false;
      }

      return true;
    }

    /// <summary>
    /// Each bitmap is allocated once and then redrawn in place on later calls. The with-call strips
    /// are composed before MakeTransparent runs on the icons, so the strips keep a white
    /// background, while the icons, legend and cross end with their white made transparent. Sizes
    /// are 16 by 16 for the icons and cross, 20 by 16 for the legend rectangle and 60 by 16 for the
    /// strips.
    /// </summary>
    private void updateCallBitmap(SNPCallDefinition callDef)
    {
      Color callColor = GetCallColor(callDef);
      if (autoBitmaps[(int)callDef] == null)
        autoBitmaps[(int)callDef] = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      drawCircle(autoBitmaps[(int)callDef], callColor);
      if (autoBitmapWithCalls[(int)callDef] == null)
        autoBitmapWithCalls[(int)callDef] = new Bitmap(60, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      drawBitmapWithCall(autoBitmaps[(int)callDef], GetCallLabel(callDef), ref autoBitmapWithCalls[(int)callDef]);

      if (manualBitmaps[(int)callDef] == null)
        manualBitmaps[(int)callDef] = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      drawDiamond(manualBitmaps[(int)callDef], callColor);
      if (manualBitmapWithCalls[(int)callDef] == null)
        manualBitmapWithCalls[(int)callDef] = new Bitmap(60, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      drawBitmapWithCall(manualBitmaps[(int)callDef], GetCallLabel(callDef), ref manualBitmapWithCalls[(int)callDef]);

      if (legendBitmaps[(int)callDef] == null)
        legendBitmaps[(int)callDef] = new Bitmap(20, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      drawRectangle(legendBitmaps[(int)callDef], callColor);

      if (crossLegendBitmaps[(int)callDef] == null)
        crossLegendBitmaps[(int)callDef] = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      drawCross(crossLegendBitmaps[(int)callDef], callColor);

      autoBitmaps[(int)callDef].MakeTransparent(Color.White);
      legendBitmaps[(int)callDef].MakeTransparent(Color.White);
      crossLegendBitmaps[(int)callDef].MakeTransparent(Color.White);
      manualBitmaps[(int)callDef].MakeTransparent(Color.White);
    }

    /// <summary>
    /// Paints pixels within radius 6.5 of the center (7.5, 7.5), since 42.25 is 6.5 squared.
    /// Example on row 7: column 2 gives 30.25 + 0.25 = 30.5 and is painted, while column 1 gives
    /// 42.5 and stays white, so the disc spans columns 2 to 13.
    /// </summary>
    private void drawCircle(Bitmap bitmap, Color callColor)
    {
      for (int i = 0; i < 16; i++)
      {
        for (int j = 0; j < 16; j++)
        {
          bool bPaint = ((j - 7.5) * (j - 7.5) + (i - 7.5) * (i - 7.5)) <= 42.25;
          if (bPaint)
            bitmap.SetPixel(j, i, callColor);
          else
            bitmap.SetPixel(j, i, Color.White);
        }
      }
    }

    /// <summary>
    /// Colors rows 2 to 12 and columns 2 to 17 of the 20 by 16 bitmap, an 11 by 16 pixel block
    /// inside a white border.
    /// </summary>
    private void drawRectangle(Bitmap bitmap, Color callColor)
    {
      for (int i = 0; i < 16; i++)
      {
        for (int j = 0; j < 20; j++)
        {
          if (i >= 2 && i <= 12 && j >= 2 && j <= 17)
            bitmap.SetPixel(j, i, callColor);
          else
            bitmap.SetPixel(j, i, Color.White);
        }
      }
    }

    /// <summary>
    /// Clears to white, then draws 3-pixel-wide vertical and horizontal lines through column and
    /// row 7 across the whole 16 by 16 bitmap.
    /// </summary>
    private void drawCross(Bitmap bitmap, Color callColor)
    {
      Graphics g = Graphics.FromImage(bitmap);
      int width = 3;
      using (Pen pen = new Pen(callColor, width))
      {
        g.FillRectangle(System.Drawing.Brushes.White, new Rectangle(0, 0, 16, 16));
        g.DrawLine(pen, new Point(7, 0), new Point(7, 15)); // include underline width + 1
        g.DrawLine(pen, new Point(0, 7), new Point(15, 7)); // include underline width + 1
      }
    }

    /// <summary>
    /// Each inner step writes one pixel in every quadrant by mirroring across 15 minus the
    /// coordinate. Row i fills columns 8 - i to 7 and their mirrors, so row 1 paints only columns 7
    /// and 8 and row 7 paints columns 1 to 14; the diamond covers rows 1 to 14.
    /// </summary>
    private void drawDiamond(Bitmap bitmap, Color callColor)
    {

      for (int i = 0; i < 16; i++)
      {
        for (int j = 0; j < 16; j++)
        {
          bitmap.SetPixel(j, i, Color.White);
        }
      }

      for (int i = 1; i < 8; i++)
      {
        for (int j = 8 - i; j < 8; j++)
        {
          bitmap.SetPixel(j, i, callColor);
          bitmap.SetPixel(15 - j, i, callColor);
          bitmap.SetPixel(j, 15 - i, callColor);
          bitmap.SetPixel(15 - j, 15 - i, callColor);
        }
      }
    }

    /// <summary>
    /// Clears the strip to white and copies the icon two pixels in from the left. It then draws the
    /// label in black starting at x = icon width + 3 (19 for a 16-pixel icon), y = 1. The label is
    /// also stored in Tag, so the call text can be read back from the bitmap.
    /// </summary>
    private void drawBitmapWithCall(Bitmap callBitmap, string callLabel, ref Bitmap bitmapWithCall)
    {
      for (int i = 0; i < bitmapWithCall.Height; i++)
      {
        for (int j = 0; j < bitmapWithCall.Width; j++)
          bitmapWithCall.SetPixel(j, i, Color.White);
      }

      for (int i = 0; i < callBitmap.Height; i++)
      {
        for (int j = 0; j < callBitmap.Width; j++)
        {
          if (callBitmap.GetPixel(j, i) != Color.Transparent)
          {
            bitmapWithCall.SetPixel(j + 2, i, callBitmap.GetPixel(j, i));
          }
        }
      }

      Graphics graph = Graphics.FromImage(bitmapWithCall);
      Font ft = new Font("Veranda", 8);

      System.Windows.Forms.TextRenderer.DrawText(graph, callLabel, ft, new Point(callBitmap.Width + 3, 1), Color.Black, Color.White);
      bitmapWithCall.Tag = callLabel;
    }
    #endregion

    #region Serialization Methods
    /// <summary>
    /// The SOAP formatter restores only serialized fields and runs no field initializers or
    /// constructors, so the NonSerialized arrays arrive null. They are recreated here and filled by
    /// UpdateCallBitmaps, and the edit flags come back as false.
    /// </summary>
    [OnDeserialized]
    private void InitNonSerializedArrays(System.Runtime.Serialization.StreamingContext sc)
    {
      editables = new bool[6];
      autoBitmaps = new Bitmap[6];
      manualBitmaps = new Bitmap[6];
      autoBitmapWithCalls = new Bitmap[6];
      manualBitmapWithCalls = new Bitmap[6];
      legendBitmaps = new Bitmap[6];
      crossLegendBitmaps = new Bitmap[6];
      UpdateCallBitmaps();
    }

    /// <summary>
    /// Returns false on any create or serialize failure; FileMode.Create replaces an existing file.
    /// The stream is closed in finally on every path.
    /// </summary>
    public static bool SaveAs(GenoTypeLabelingSetup objLabelSetup, string strFileName)
    {

      Stream labelsetup = null;
      bool bSuccess = true;
      try
      {
        labelsetup = new FileStream(strFileName, System.IO.FileMode.Create);
        SoapFormatter serFormatter = new SoapFormatter();
        serFormatter.Serialize(labelsetup, objLabelSetup);
      }
      catch (Exception ex)
      {
        string szMsg = "Error to serialize " + strFileName + " \n" + "Exception: " + ex.Message;
        bSuccess = false;
      }
      finally
      {
        if (labelsetup != null)
          labelsetup.Close();
      }
      return bSuccess;
    }

    /// <summary>
    /// SaveAsDefault and GetDefault build the same fixed file name in the default label directory,
    /// so one reads exactly what the other writes.
    /// </summary>
    public static bool SaveAsDefault(GenoTypeLabelingSetup objLabelSetup)
    {
      string szDefaultLabelFile = Path.Combine(Pelmemex.VelnoRia.Common.DATA_FILE_PATH.DefaultGenoTypeLabelDirectory, "DefaultLabelSetup.dft");
      return SaveAs(objLabelSetup, szDefaultLabelFile);
    }

    public static GenoTypeLabelingSetup GetDefault()
    {
      string szDefaultLabelFile = Path.Combine(Pelmemex.VelnoRia.Common.DATA_FILE_PATH.DefaultGenoTypeLabelDirectory, "DefaultLabelSetup.dft");
      return GenoTypeLabelingSetup.Open(szDefaultLabelFile);
    }

    /// <summary>
    /// Returns null when the file is missing, cannot be read or deserialized, or holds another
    /// type. No exception reaches the caller.
    /// </summary>
    public static GenoTypeLabelingSetup Open(string strFileName)
    {
      GenoTypeLabelingSetup objLabelSetup = null;
      System.IO.Stream labelsetup = null;
      try
      {
        labelsetup = new FileStream(strFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        if (labelsetup != null)
        {
          SoapFormatter serFormatter = new SoapFormatter();
          objLabelSetup = serFormatter.Deserialize(labelsetup) as GenoTypeLabelingSetup;
        }
      }
      catch (System.Runtime.Serialization.SerializationException ex)
      {
        string szMsg = "Error to deserialize " + strFileName + " \n" + "Exception: " + ex.Message;
      }
      catch (Exception ex)
      {
        string szMsg = "Error to to open " + strFileName + " \n" + "Exception: " + ex.Message;
      }
      finally
      {
        if (labelsetup != null)
          labelsetup.Close();
      }
      return objLabelSetup;
    }
    #endregion

    #region Private Members
    private char allele1Symbol = 'X';
    private char allele2Symbol = 'Y';
    private string allele1ProbeType = string.Empty;
    private string allele2ProbeType = string.Empty;
    private AlleleAxis allele1Axis = AlleleAxis.X;
    private AlleleAxis allele2Axis = AlleleAxis.Y;
    /// <summary>
    /// One color per call slot, indexed by the numeric SNPCallDefinition value. GetCallColor and
    /// SetCallColor guard the 0 to 5 range.
    /// </summary>
    private Color[] callColors = new Color[] {
     Color.FromArgb(255, 0, 0), Color.FromArgb(0, 0, 255),
     Color.FromArgb(0, 255, 0), Color.FromArgb(0, 0, 0),
     Color.FromArgb(128, 128, 128), Color.FromArgb(255,102,0) };
    /// <summary>
    /// Not serialized; InitNonSerializedArrays recreates these arrays after loading.
    /// </summary>
    [NonSerialized]
    private bool[] editables = new bool[6];

    [NonSerialized]
    private Bitmap[] autoBitmaps = new Bitmap[6];
    [NonSerialized]
    private Bitmap[] manualBitmaps = new Bitmap[6];
    [NonSerialized]
    private Bitmap[] autoBitmapWithCalls = new Bitmap[6];
    [NonSerialized]
    private Bitmap[] manualBitmapWithCalls = new Bitmap[6];
    [NonSerialized]
    private Bitmap[] legendBitmaps = new Bitmap[6];
    [NonSerialized]
    private Bitmap[] crossLegendBitmaps = new Bitmap[6];
    #endregion
  }
}
