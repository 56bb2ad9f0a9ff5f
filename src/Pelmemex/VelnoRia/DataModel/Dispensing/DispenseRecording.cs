/*
 * Holds one recorded dispensing session: plate and pipette settings, an ordered list of
 * DispenseStep entries, and a list of WellMap pairs that link a source well to a target well. The
 * lookup methods scan WellMaps from the front and stop at the first pair that matches, so when a
 * well appears in several pairs the earliest one decides the answer. The step methods build up
 * Steps one call at a time. SaveToFile and ReadFromFile store or restore the whole object graph
 * with the SOAP formatter and report failures in a message box instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Soap;
using System.Collections;
using System.Xml.Serialization;

namespace Pelmemex.VelnoRia.DataModel.Dispensing
{
  /// <summary>
  /// Serializable because SaveToFile hands the whole instance to the SOAP formatter, including both
  /// lists and every well they reference, so every field type it reaches must be serializable as
  /// well.
  /// </summary>
  [Serializable]
  public class DispenseRecording
  {
    public DispenseRecording()
    {
    }

    #region Static Load, Save and Clone Methods
    /// <summary>
    /// Nothing is written when Steps is empty, so an existing file at that path is left untouched.
    /// An open or serialize failure is shown to the user, and the stream is closed in finally.
    /// </summary>
    public bool SaveToFile( string strXMLFile )
    {
      FileStream fs = null;
      try
      {
        if (steps.Count > 0)
        {
          // FileMode.Create replaces any existing file at the path.
          fs = new FileStream(strXMLFile, FileMode.Create,
            FileAccess.Write);
          SoapFormatter soapFile = new SoapFormatter();
          soapFile.Serialize(fs, this);
        }
      }
      catch (Exception exc)
      {
        MessageBox.Show(exc.Message, "File Save",
          MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        if (fs != null)
          fs.Close();
      }
      return true;
    }

    /// <summary>
    /// Returns null when the file cannot be opened or deserialized, or when it holds an object of
    /// another type, because the as cast yields null there instead of throwing. Callers must check
    /// for null.
    /// </summary>
    public static DispenseRecording ReadFromFile(string strXMLFile)
    {
      DispenseRecording seq = null;

      FileStream fs = null;
      try
      {
        fs = new FileStream(strXMLFile, FileMode.Open,
          FileAccess.Read);
        SoapFormatter soapFile = new SoapFormatter();
        seq = soapFile.Deserialize(fs) as DispenseRecording;
      }
      catch (Exception exc)
      {
        MessageBox.Show(exc.Message, "File Open",
          MessageBoxButtons.OK, MessageBoxIcon.Error);
        seq = null;
      }
      finally
      {
        if (fs != null)
          fs.Close();
      }
      return seq;
    }
    #endregion

    #region Public Dispensing Pipette Props  
    /// <summary>
    /// The source plate fields start at their enum defaults and null, while the target plate starts
    /// as FICC in SBS384 format. None of the methods below checks them.
    /// </summary>
    public  eContainerType SourcePlateContainerType;
    public  eContainerFormat SourcePlateContainerFormat;
    public ChipUIRenderingDefinition SourcePlateDefinition;
    public  eContainerType TargetPlateContainerType = eContainerType.FICC;
    public eContainerFormat TargetPlateContainerFormat = eContainerFormat.SBS384;
    public ChipUIRenderingDefinition TargetPlateDefinition;

    public string Name
    {
      set { name = value; }
      get { return name; }
    }
    public string Description
    {
      set { description = value; }
      get { return description; }
    }
    public enum DispensingType { Any, Samples, Reagents };
    DispensingType mappingtype = DispensingType.Any;
    public DispensingType MappingType
    {
      set { mappingtype = value; }
      get { return mappingtype; }
    }
    public DispensingOrientation PipetteOrientation
    {
      set { pipetteOrientation = value; }
      get { return pipetteOrientation; }
    }
    private DispensingPipette pipette;
    public DispensingPipette Pipette
    {
      set { pipette = value; }
      get { return pipette; }
    }
    public float PipetteSpacing
    {
      set { pipetteSpacing = value; }
      get { return pipetteSpacing; }
    }
    /// <summary>
    /// XmlArrayItem only guides XmlSerializer; the SOAP formatter used by SaveToFile writes the
    /// private steps field instead. Both lists are exposed as live references, so callers add and
    /// remove entries directly. Each entry is cast on read, so an item of another type makes the
    /// lookups below throw InvalidCastException.
    /// </summary>
    [XmlArrayItem(typeof(DispenseStep))]
    public ArrayList Steps
    {
      get { return steps; }
    }
    [XmlArrayItem(typeof(WellMap))]
    public ArrayList WellMaps
    {
      get { return wellmaps; }
    }
    #endregion

    #region Well Search
    /// <summary>
    /// Returns the first mapped target well whose row and column both match, or null. Null pairs
    /// and pairs without a target are skipped.
    /// </summary>
    public ContainerWell GetTargetWell(int targetrowindex,int targetcolumnindex)
    {
      for (int i = 0; i < WellMaps.Count; i++)
      {
        WellMap wpair = (WellMap)WellMaps[i];
        if (wpair != null && wpair.TargetWell != null && wpair.TargetWell.ColumnIndex == targetcolumnindex && wpair.TargetWell.RowNumericIndex == targetrowindex)
        {
          return wpair.TargetWell;
        }
      }
      return null;
    }

    public ContainerWell GetSourceWell(int sourcerowindex, int sourcecolumnindex)
    {
      for (int i = 0; i < WellMaps.Count; i++)
      {
        WellMap wpair = (WellMap)WellMaps[i];
        if (wpair != null && wpair.SourceWell != null && wpair.SourceWell.ColumnIndex == sourcecolumnindex && wpair.SourceWell.RowNumericIndex == sourcerowindex)
        {
          return wpair.SourceWell;
        }
      }
      return null;
    }
    /// <summary>
    /// Same search, but by the well's single Index instead of row and column.
    /// </summary>
    public ContainerWell GetTargetWell(int targetindex)
    {
      for (int i = 0; i < WellMaps.Count; i++)
      {
        WellMap wpair = (WellMap)WellMaps[i];
        if (wpair != null && wpair.TargetWell != null && wpair.TargetWell.Index == targetindex)
        {
          return wpair.TargetWell;
        }
      }
      return null;
    }

    public ContainerWell GetSourceWell(int sourceindex)
    {
      for (int i = 0; i < WellMaps.Count; i++)
      {
        WellMap wpair = (WellMap)WellMaps[i];
        if (wpair != null && wpair.SourceWell != null && wpair.SourceWell.Index == sourceindex)
        {
          return wpair.SourceWell;
        }
      }
      return null;
    }
    #endregion

    #region Mapping Lookups
    /// <summary>
    /// Works in two stages: the target well object is found by its coordinates, then WellMapLookup
    /// finds the pair holding that object and yields its source. The ref outputs change only when
    /// true is returned, and a pair whose source is null gives false.
    /// </summary>
    public bool WellMapLookup(int targetrowindex, int targetcolumnindex, ref int sourcerowindex, ref int sourcecolindex)
    {
      ContainerWell target = GetTargetWell(targetrowindex, targetcolumnindex);
      if (target == null)
        return false;

      ContainerWell source = null;
      if (!WellMapLookup(target, ref source))
        return false;

      if (source == null)
        return false;

      sourcerowindex = source.RowNumericIndex;
      sourcecolindex = source.ColumnIndex;
      return true;
    }
    /// <summary>
    /// Matches the well object with == and clears sourcewell first, so sourcewell is null whenever
    /// false comes back. True can still come back with a null source if the matching pair has none.
    /// </summary>
    public bool WellMapLookup( ContainerWell targetwell, ref ContainerWell sourcewell )
    {
      sourcewell = null;
      for (int i=0; i<WellMaps.Count; i++)
      {
        WellMap pair = (WellMap)WellMaps[i];
        if (pair != null)
        {
          if (pair.TargetWell == targetwell)
          {
            sourcewell = pair.SourceWell;
            return true;
          }
        }
      }
      return false;
    }

    public bool WellMapLookup(int targetindex, ref int sourceindex)
    {
      ContainerWell target = GetTargetWell(targetindex);
      if (target == null)
        return false;

      ContainerWell source = null;
      if (!WellMapLookup(target, ref source))
        return false;

      if (source == null)
        return false;

      sourceindex = source.Index;
      return true;
    }
    /// <summary>
    /// Mirror of the coordinate WellMapLookup, going from a source well to its target.
    /// </summary>
    public bool GetTargetFromSourceWellMapLookup(int sourceRowIndex, int sourceColumnIndex, ref int targetRowIndex, ref int targetColumnIndex)
    {
      ContainerWell source = GetSourceWell(sourceRowIndex, sourceColumnIndex);
      if (source == null)
        return false;

      ContainerWell target = null;
      if (!GetTargetFromSourceWellMapLookup(source, ref target))
        return false;

      if (target == null)
        return false;

      targetRowIndex = target.RowNumericIndex;
      targetColumnIndex = target.ColumnIndex;
      return true;
    }
    /// <summary>
    /// Mirror of the object WellMapLookup: the first pair whose SourceWell is sourceWell supplies
    /// the target.
    /// </summary>
    public bool GetTargetFromSourceWellMapLookup(ContainerWell sourceWell, ref ContainerWell targetWell)
    {
      targetWell = null;
      for (int i = 0; i < WellMaps.Count; i++)
      {
        WellMap pair = (WellMap)WellMaps[i];
        if (pair != null)
        {
          if (pair.SourceWell == sourceWell)
          {
            targetWell = pair.TargetWell;
            return true;
          }
        }
      }
      return false;
    }

    public bool GetTargetFromSourceWellMapLookup(int sourceIndex, ref int targetIndex)
    {
      ContainerWell source = GetSourceWell(sourceIndex);
      if (source == null)
        return false;

      ContainerWell target = null;
      if (!GetTargetFromSourceWellMapLookup(source, ref target))
        return false;

      if (target == null)
        return false;

      targetIndex = target.Index;
      return true;
    }
    #endregion

    #region Step Management
    /// <summary>
    /// Walks the steps in recorded order and answers by the first step that mentions the well: true
    /// if the well is that step's source, false if it is among that step's hit wells. Example: with
    /// steps [source S1, hits {W}] then [source W], checking W returns false because S1 lists it
    /// first. With no steps, or no mention at all, the answer is true.
    /// </summary>
    public bool IsValidSourceHit(ContainerWell source)
    {
      for (int i = 0; i < steps.Count; i++)
      {
        DispenseStep step = (DispenseStep)steps[i];
        if (step != null)
        {
          if (source == step.SourceWell)
            return true;
          for (int j = 0; j < step.HitWells.Count; j++)
          {
            ContainerWell well = (ContainerWell)step.HitWells[j];
            if (well != null)
            {
              if (well == source)
                return false;
            }
          }
        }
      }
      return true;
    }

    /// <summary>
    /// With bOverride, the first step already using this source is retargeted in place and
    /// returned, keeping its own OverrideMapping flag. If no such step exists, or bOverride is
    /// false, a new step is appended, so repeated calls without override add duplicate steps.
    /// </summary>
    public DispenseStep RecordStep(ContainerWell target, ContainerWell source, bool bOverride)
    {
      if (bOverride)
      {
        for (int i = 0; i < Steps.Count; i++)
        {
          DispenseStep step = (DispenseStep)Steps[i];
          if (step != null)
          {
            if (step.SourceWell == source)
            {
              step.TargetWell = target;
              return step;
            }
          }
        }
      }

      DispenseStep step1 = new DispenseStep(target, source, bOverride);
      Steps.Add(step1);
      return step1;
    }  
    public void DeleteLastStep()
    {
      if (Steps.Count == 0)
        return;
      // Remove deletes the first equal entry, which is the last one as long as that step object is
      // stored only once. A null last entry is left in place.
      DispenseStep step = (DispenseStep)(Steps[Steps.Count - 1]);
      if (step != null)
        Steps.Remove(step);
    }
  
    /// <summary>
    /// Clears the steps and mappings but keeps the name, description, plate and pipette settings.
    /// </summary>
    public void Reset()
    {
      Steps.Clear();
      WellMaps.Clear();
    }

    #endregion

    #region Private Data
    private string name = string.Empty;
    private string description = string.Empty;
    private DispensingOrientation pipetteOrientation = DispensingOrientation.Columns;
    private float pipetteSpacing = 9.0f;

    private ArrayList steps = new ArrayList();
    private ArrayList wellmaps = new ArrayList();
    #endregion


  }

  /// <summary>
  /// One dispense: the target and source wells, whether the step was recorded with an override, and
  /// the wells hit, which IsValidSourceHit consults. XmlSerializer needs the parameterless
  /// constructor.
  /// </summary>
  [Serializable]
  public class DispenseStep
  {
    public DispenseStep()
    {
    }

    public DispenseStep(ContainerWell target, ContainerWell source, bool bOverride)
    {
      this.targetWell = target;
      this.sourceWell = source;
      this.overrideMapping = bOverride;
    }

    [XmlArrayItem(typeof(ContainerWell))]
    public ArrayList HitWells
    {
      get { return hits; }
    }
    public bool OverrideMapping
    {
      set { overrideMapping = value; }
      get { return overrideMapping; }
    }
    public ContainerWell TargetWell
    {
      set { targetWell = value; }
      get { return targetWell; }
    }
    public ContainerWell SourceWell
    {
      set { sourceWell = value; }
      get { return sourceWell; }
    }
    /// <summary>
    /// Compares with Equals, whereas IsValidSourceHit compares with ==; the two agree unless
    /// ContainerWell overrides one of them. Null entries are skipped, and an empty list gives
    /// false.
    /// </summary>
    public bool StepContainsWell(ContainerWell testWell)
    {
      bool bFound = false;
      for (int i = 0; i < hits.Count; i++)
      {
        ContainerWell well = (ContainerWell)this.hits[i];
        if (well != null)
        {
          if (well.Equals(testWell))
          {
            bFound = true;
            break;
          }
        }
      }
      return bFound;
    }

    #region Private Data
    private bool overrideMapping = false;
    private ContainerWell targetWell = null;
    private ContainerWell sourceWell = null;    
    private ArrayList hits = new ArrayList();
    #endregion
  }
}
