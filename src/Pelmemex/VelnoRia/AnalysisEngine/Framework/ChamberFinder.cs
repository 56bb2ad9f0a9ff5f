using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DotNetMatrix;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.AnalysisEngine.WrapperNativeCpp;
using Pelmemex.VelnoRia.AnalysisEngine.GridRegistration;
using ModuleManagement;
using Systems;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{ // begin ChamberFinder

public partial class ChamberFinder
{
  private const double PanelBasedThresholdIndicator = 90909;
  const double EPSILON = 1e-12;

  private event OnVelnoRiaReportProgress m_backendReportProgress;
  public CZenrevioAlgFW       m_fw;
  public ChipRunWrapper   m_chiprunWrapper;
  public ChipRun          m_chipRun;
  public GridFinderManagedLayer myGridFinder;
  public int              m_iNumXWells, m_iNumYWells, m_iNumShoots, m_iNumColors, m_iNumXBlocks, m_iNumYBlocks;
  public string[]         m_strDyeNames = null;

    private bool m_bHasChipConrners = false;
    private bool m_bCornersWereManuallyFound;
    public Point[] chipCorners;
    public Point[] blockCorners;
    private ReportProgressDelegate reportProgressDelegate;
    private CancellationPendingDelegate cancellationPendingDelegate;


    /// <summary>
    /// System wide 'A-B' or 'B-A'
    /// </summary>
    private static bool isCallOrderSwitch = Pelmemex.VelnoRia.Systems.SystemConfigManager.IsCallOrderSwitched;

    #region Events

    /// <summary>
    /// for main window
    /// </summary>
    public event OnVelnoRiaReportProgress BackendReportProgress
    {
        add
        {
            m_backendReportProgress += value;
        }
        remove
        {
            m_backendReportProgress -= value;
        }
    }

    #endregion


    public List<int> ShotIndexesToProcess
    {
        get
        {
            return shotIndexesToProcess;
        }
    }

    /// <summary>
    /// The chip run's own disable flag overrides the caller's request.
    /// </summary>
    private bool GetUseDoseMeter(bool useDosemter)
    {
        return useDosemter && !m_chipRun.IsDoseMeterDisabled();
    }

    /// <summary>
    /// A/B (for switched call order B/A)
    /// </summary>
    /// <param name="input"> 3D(shoots by colors by wells) Edge detected(AlgGlbEdge) data.</param>
    /// <param name="output"> 3D(shoots by colors by wells) Occupancy data.</param>
    /// <param name="pars">array of input additional information which are num of shoots, num of grid colums and rows, 
    /// background flag, occupancy intensity resolution, and image exposure duration.</param>
    /// <returns>potential error code is 10001(eAnalysisERROR.READ_DATA_TYPE_ERROR).</returns>
    /// <remarks> ref: AlgGlbDyeBkgd(_Imaging_v1.4.8.doc).
  /// <para>Given:  Bfr, Bound, Dd, Footprint;</para>
  /// <para> MacroArray intensity: Ii[i] (i = 1..number of Microarrays); Exposure conditions for imaging MacroArray: Exp[i] (i = 1..M). </para>
    /// <para> Compute: occupancy . </para>
    /// </remarks>
    public eAnalysisERROR RatioOfReferences(ArrayList input, ref ArrayList output, ArrayList pars)
    {
        // Each shot and dye ratio is the background-corrected dye signal over the
        // background-corrected signal of dye 0 in the same well and shot. Wells whose reference
        // signal is exactly zero keep minDefaultRatio.
        C2D2DBoxData edgeData = (C2D2DBoxData)input[0];
        C2D2DDouble ratioData = (C2D2DDouble)output[0];

        int i, j, x, y;
        double minDefaultRatio = (double)pars[5];
        bool use_dosemeter = GetUseDoseMeter((int)pars[6] != 0);

        global::Systems.SystemConfigManager.SpectralCrossTalk spectralCrossTalk = null;
        if (use_dosemeter)
        {
            spectralCrossTalk = global::Systems.SystemConfigManager.SpectralCrossTalk.GetChipRunSpectralCrossTalk(m_chipRun);
        }

        double[] reporterSlopes = new double[m_iNumColors];
        double[] passiveSlopes = new double[m_iNumColors];

        // Color index j also picks probeTypeArray[j - 1], so probe types must be listed in the
        // same order as colors 1 and up.
        for (j = 1; j < m_iNumColors; j++) // the 1st dye is always the reference dye, skip it
        {
            SurfaceModel usParam = null;
            if (m_chipRun.UniformityNormalization != null)
            {
                usParam = m_chipRun.UniformityNormalization.GetSurfModel(
                    m_chipRun.probeTypeArray[j - 1].ReporterDye,
                    m_chipRun.PassiveReferenceDye);
            }

            for (i = 0; i < m_iNumShoots; i++) // for each shoot
            {
                C2DBoxData edge = edgeData.m_data[i, j];


                if (ratioData.m_data[i, j] == null)
                {
                    ratioData.m_data[i, j] = new C2DDouble(edge.Dim);
                    ratioData.m_data[i, j].Init();
                }

                // Both factors stay 1 unless the dose meter is in use. A zero reading is replaced
                // by 1 so that it can never zero out or blow up the ratio.
                double ratioSpectralCrossTalkNumerator   = 1;
                double ratioSpectralCrossTalkDenominator = 1;
                if (use_dosemeter) 
                {
                  BMImage image;
                  image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[0], i); 
                  ratioSpectralCrossTalkNumerator =image.NormalizedDoseMeterReading;
                  if (ratioSpectralCrossTalkNumerator == 0) ratioSpectralCrossTalkNumerator = 1.0;

                  image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[j], i); 
                  ratioSpectralCrossTalkDenominator=image.NormalizedDoseMeterReading;
                  if (ratioSpectralCrossTalkDenominator == 0) ratioSpectralCrossTalkDenominator = 1.0;
                }

                // Cross-talk slopes are worked out again for every shot, because the dose readings
                // differ from shot to shot.
                if (spectralCrossTalk != null)
                {
                  BMImage image;
                  Dye refDye = m_chipRun.PassiveReferenceDye; 
                  image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[0], i);
                  double doseReference = image.DoseMeterReading;
                  
                  // Dye 0 must not subtract its own signal from the reference, so its slope is
                  // forced to zero.
                  reporterSlopes[0] = 0;
                  for (int k = 1; k < m_iNumColors; k++)
                  {
                    image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[k], i); 
                    double dose = image.DoseMeterReading;
                    Dye reporter = m_chipRun.probeTypeArray[k-1].ReporterDye; 
                    reporterSlopes[k] = spectralCrossTalk.GetSpectralCrossTalkSlope(reporter, dose, refDye, doseReference);
                  }
                  
                  Dye reporterDye = m_chipRun.probeTypeArray[j - 1].ReporterDye; 
                  image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[j], i);
                  doseReference = image.DoseMeterReading;

                  // In the same way, the current dye must not subtract its own signal from itself.
                  passiveSlopes[j] = 0;;
                  for (int k = 0; k < m_iNumColors; k++)
                  {
                    if (k != j)
                    {
                      image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[k], i); 
                      double dose = image.DoseMeterReading;
                      Dye reporter;
                      if (k == 0) reporter = m_chipRun.PassiveReferenceDye;
                      else reporter = m_chipRun.probeTypeArray[k-1].ReporterDye; 
                      passiveSlopes[k] = spectralCrossTalk.GetSpectralCrossTalkSlope(reporter, dose, reporterDye, doseReference);
                    }
                  }
                }


                for (x = 0; x < m_iNumXWells; x++)
                    for (y = 0; y < m_iNumYWells; y++)
                    {
                        ratioData.m_data[i, j].m_data[x, y] = minDefaultRatio;

                        // The zero test is done on the raw reference difference, before any
                        // cross-talk subtraction. The corrected refSig can therefore still come
                        // out as zero.
                        if (edgeData.m_data[i, 0].m_data[x, y].ave - edgeData.m_data[i, 0].m_data[x, y].aveBg != 0)
                        {
                          double currentSig = edge.m_data[x, y].ave - edge.m_data[x, y].aveBg;
                          double refSig = edgeData.m_data[i, 0].m_data[x, y].ave - edgeData.m_data[i, 0].m_data[x, y].aveBg;

                          if (spectralCrossTalk != null)
                          {
                            for (int k = 0; k < m_iNumColors; k++)
                            {  
                              currentSig -= passiveSlopes[k] * (edgeData.m_data[i, k].m_data[x, y].ave - edgeData.m_data[i, k].m_data[x, y].aveBg);
                              refSig -= reporterSlopes[k] * (edgeData.m_data[i, k].m_data[x, y].ave - edgeData.m_data[i, k].m_data[x, y].aveBg);
                            }
                          }
                          // Worked example: currentSig 200 and refSig 100 give a ratio of 2. With
                          // a reference reading of 0.8 and a reporter reading of 1.0, the result
                          // becomes 1.6.
                          ratioData.m_data[i, j].m_data[x, y] = currentSig /  refSig;
                          ratioData.m_data[i, j].m_data[x, y] *=  (ratioSpectralCrossTalkNumerator / ratioSpectralCrossTalkDenominator);
                          if (usParam != null)
                          {
                            // The uniformity factor is read from the reference-dye well position.
                            // It divides the ratio, so a factor of 2 halves it.
                            double corrected_factor = usParam.Calc(edgeData.m_data[i, 0].m_data[x, y].wellx, edgeData.m_data[i, 0].m_data[x, y].welly);
                            ratioData.m_data[i, j].m_data[x, y] /= corrected_factor;
                          }

                          
                          // Values are clamped only from below. Negative results after cross-talk
                          // subtraction end up at minDefaultRatio.
                          if (ratioData.m_data[i, j].m_data[x, y] < minDefaultRatio)
                                ratioData.m_data[i, j].m_data[x, y] = minDefaultRatio;
                        }
                    }

            } // for i, shoot
        } // for j, site

        // The median filter runs once, after every color and shot has been filled, so it sees
        // complete planes.
        MedianFilter3(ratioData);

        return (0); //kAOK
    }

    /// <summary>
    /// A/B (for switched call order B/A)
    /// </summary>
    /// <param name="input">1-element array of 3D(shoots by colors by wells) Edge detected(AlgGlbEdge) data as input.</param>
    /// <param name="output">1-element array of 3D(shoots by colors by wells) Occupancy data as output.</param>
    /// <param name="pars">5-element array of input additional information which are num of shoots, num of grid colums and rows, 
    /// background flag, piecewise constant value, and occupancy intensity resolution.</param>
    /// <returns>potential error code is 10001(eAnalysisERROR.READ_DATA_TYPE_ERROR).</returns>
    /// <remarks> ref: AlgGlbDyeBkgd(_Imaging_v1.4.8.doc).
    /// <para>Given: Bfr, Bound, Dd, Footprint.</para>
    /// <para>MacroArray intensity: Ii[i] (i = 1..number of Microarrays); Exposure conditions for imaging MacroArray: Exp[i] (i = 1..M); Constant occupancy distribution alculated from experimental data(e.g. "%occupancy").</para>
    /// <para> OPTIONAL: To speed-up input SampleType TrajectoryType.Panel </para>
    /// <para> Compute: normalized occupancy. </para>
    /// </remarks>
    public eAnalysisERROR NormalizedRatioOfReferences(ArrayList input, ref ArrayList output, ArrayList pars)
    {
        // This works like RatioOfReferences but without cross-talk or uniformity correction.
        // Afterwards each well is scaled so that shot 0 becomes 1.
        C2D2DBoxData edgeData = (C2D2DBoxData)input[0];
        C2D2DDouble ratioData = (C2D2DDouble)output[0];
        int i, j, x, y;
        double minDefaultRatio = (double)pars[5];
        bool use_dosemeter = GetUseDoseMeter((int)pars[6] != 0);


        // the 1st dye is always the reference dye, skip it
        for (j = 1; j < m_iNumColors; j++)
            for (i = 0; i < m_iNumShoots; i++)
            {
                C2DBoxData edge = edgeData.m_data[i, j];

                if (ratioData.m_data[i, j] == null)
                {
                    ratioData.m_data[i, j] = new C2DDouble(edge.Dim);
                    ratioData.m_data[i, j].Init();
                }

                double ratioSpectralCrossTalkNumerator = 1;
                double ratioSpectralCrossTalkDenominator = 1;
                if (use_dosemeter)
                {
                    BMImage image;
                    image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[0], i);
                    ratioSpectralCrossTalkNumerator = image.NormalizedDoseMeterReading;
                    if (ratioSpectralCrossTalkNumerator == 0) ratioSpectralCrossTalkNumerator = 1.0;

                    image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[j], i);
                    ratioSpectralCrossTalkDenominator = image.NormalizedDoseMeterReading;
                    if (ratioSpectralCrossTalkDenominator == 0) ratioSpectralCrossTalkDenominator = 1.0;

                }

                for (x = 0; x < m_iNumXWells; x++)
                    for (y = 0; y < m_iNumYWells; y++)
                    {
                        ratioData.m_data[i, j].m_data[x, y] = minDefaultRatio;

                        if (edgeData.m_data[i, 0].m_data[x, y].ave - edgeData.m_data[i, 0].m_data[x, y].aveBg != 0)
                        {
                            ratioData.m_data[i, j].m_data[x, y] = ((double)(edge.m_data[x, y].ave - edge.m_data[x, y].aveBg)) /
                                ((edgeData.m_data[i, 0].m_data[x, y].ave - edgeData.m_data[i, 0].m_data[x, y].aveBg));

                            ratioData.m_data[i, j].m_data[x, y] *= (ratioSpectralCrossTalkNumerator / ratioSpectralCrossTalkDenominator);

                            if (ratioData.m_data[i, j].m_data[x, y] < minDefaultRatio)
                                ratioData.m_data[i, j].m_data[x, y] = minDefaultRatio;
                        }
                    }

            } // for i, shoot

        double Omin_cp = 0.0;
      
      // Filtering happens before normalisation, so the shot 0 divisor already comes from filtered
      // values.
      MedianFilter3(ratioData);

        {
            for (j = 1; j < m_iNumColors; j++)
                for (x = 0; x < m_iNumXWells; x++)
                    for (y = 0; y < m_iNumYWells; y++)
                    {
                        // Omin_cp is zero, so this simply divides by the shot 0 ratio. Example:
                        // shot 0 at 0.5 gives div 2, and a later shot at 0.75 becomes 1.5.
                        double deno = ratioData.m_data[0, j].m_data[x, y] - Omin_cp;
                        double div = 1.0;
                        // When the shot 0 value is not positive, div stays 1 and the well is left
                        // unscaled.
                        if (deno > 0)
                            div = (1.0 / deno);

                        // Shot 0 itself is rewritten inside this loop. It is safe here only
                        // because deno was read before the loop.
                        for (i = 0; i < m_iNumShoots; i++)
                            ratioData.m_data[i, j].m_data[x, y] = div * (ratioData.m_data[i, j].m_data[x, y] - Omin_cp);
                    }

        }
        return (0); //kAOK
    }

    /// <summary>
    /// A/B (for switched call order B/A)
    /// </summary>
    /// <param name="input">1-element array of 3D(shoots by colors by wells) Edge detected(AlgGlbEdge) data as input.</param>
    /// <param name="output">1-element array of 3D(shoots by colors by wells) Occupancy data as output.</param>
    /// <param name="pars">7-element array of input additional information which are num of shoots, num of grid colums and rows, 
    /// start shoot index, end shoot index, and occupancy intensity resolution.</param>
    /// <returns>potential error code is 10001(eAnalysisERROR.READ_DATA_TYPE_ERROR).</returns>
    /// <remarks> ref: AlgGlbDyeBkgd(_Imaging_v1.4.8.doc).
  /// <para>Given: none.</para>
  /// <para> MacroArray intensity: Ii[i] (i = 1..number of Microarrays); Exposure conditions for imaging MacroArray: Exp[i] (i = 1..number of Microarrays). </para>
    /// <para> OPTIONAL: Constant occupancy distribution alculated kWellCalibAve experimental data(e.g. "%occupancy"), </para>
    /// <para> compute: occupancy when compare image exposure between all input shoots. </para>
    /// </remarks>
    public eAnalysisERROR RatioByBkdgAndReferenceAverage(ArrayList input, ref ArrayList output, ArrayList pars)
    {
        // The reference here is one average of dye 0 over shots start_shoot through end_shoot, and
        // it is shared by every shot.
        C2D2DBoxData edgeData       = (C2D2DBoxData)input[0];
        C2D2DDouble  ratioData      = (C2D2DDouble)output[0];

        int[,] reference_image_data = new int[m_iNumXWells, m_iNumYWells];

        int start_shoot  = (int)pars[3];
        int end_shoot    = (int)pars[4];
        double minDefaultRatio = (double)pars[5];
        bool use_dosemeter = GetUseDoseMeter((int)pars[6] != 0);
        int i, j, x, y;

        // end_shoot must be at least start_shoot. An n_shoot of zero would make the integer
        // division below throw.
        int n_shoot = end_shoot - start_shoot + 1;

        for (x = 0; x < m_iNumXWells; x++)
            for (y = 0; y < m_iNumYWells; y++)
            {
                reference_image_data[x, y] = 0;
                for (j = start_shoot; j <= end_shoot; j++)
                {
                  double ratioSpectralCrossTalkNumerator = 1;
                  if (use_dosemeter)
                  {
                    BMImage image;
                    image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[0], j);
                    ratioSpectralCrossTalkNumerator = image.NormalizedDoseMeterReading;
                    if (ratioSpectralCrossTalkNumerator == 0) ratioSpectralCrossTalkNumerator = 1.0;
                  }
                  // Each shot is divided by its own dose reading and rounded to the nearest
                  // integer before summing.
                  reference_image_data[x, y] += (int)((edgeData.m_data[j, 0].m_data[x, y].ave - edgeData.m_data[j, 0].m_data[x, y].aveBg)/ratioSpectralCrossTalkNumerator + 0.5); // take the average background reference
                }
                // Integer division truncates. Example: per-shot values 10 and 12 sum to 22, giving
                // 11. Values 10 and 11 sum to 21, giving 10.
                reference_image_data[x, y] = (int)(reference_image_data[x, y] / n_shoot);
            }

        for (i = 1; i < m_iNumColors; i++)//the 1st dye is always the reference dye, skip it; colors are 1,2,...
            for (j = 0; j < m_iNumShoots; j++)
            {
                C2DBoxData edge = edgeData.m_data[j, i];

                if (ratioData.m_data[j, i] == null)
                {
                    ratioData.m_data[j, i] = new C2DDouble(edge.Dim);
                    ratioData.m_data[j, i].Init();
                }

                double ratioSpectralCrossTalkNumerator = 1;
                double ratioSpectralCrossTalkDenominator = 1;
                if (use_dosemeter)
                {
                    BMImage image;
                    image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[0], j);
                    ratioSpectralCrossTalkNumerator = image.NormalizedDoseMeterReading;
                    if (ratioSpectralCrossTalkNumerator == 0) ratioSpectralCrossTalkNumerator = 1.0;

                    image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[i], j);
                    ratioSpectralCrossTalkDenominator = image.NormalizedDoseMeterReading;
                    if (ratioSpectralCrossTalkDenominator == 0) ratioSpectralCrossTalkDenominator = 1.0;

                }

                for (x = 0; x < m_iNumXWells; x++)
                    for (y = 0; y < m_iNumYWells; y++)
                    {
                        // A zero averaged reference gives minDefaultRatio before the dose
                        // division, so that value can still change below and is then clamped.
                        if (reference_image_data[x, y] == 0)
                            ratioData.m_data[j, i].m_data[x, y] = minDefaultRatio;
                        else
                            ratioData.m_data[j, i].m_data[x, y] = ((double)(edge.m_data[x, y].ave - edge.m_data[x, y].aveBg)) / reference_image_data[x, y];

                        // Only the reporter reading is divided out here, because the reference
                        // reading was already applied while averaging.
                        ratioData.m_data[j, i].m_data[x, y] /= ratioSpectralCrossTalkDenominator;

                        if (ratioData.m_data[j, i].m_data[x, y] < minDefaultRatio)
                            ratioData.m_data[j, i].m_data[x, y] = minDefaultRatio;

                    }
            }

        MedianFilter3(ratioData);

        return (0); //kAOK
    }

    /// <summary>
    /// 1A(pocc)/1B(ref) 2A(edge)/2B(ref) (for switched call order 1B/1A 2B/2A)
    /// </summary>
    /// <param name="input">1-element array of 3D(shoots by colors by wells) Edge detected(AlgGlbEdge) data
    /// as input 1, and dynamic typed object(AlgGlbOccupancy data) as input 2.
    /// </param>
    /// <param name="output">1-element array of 3D(shoots by colors by wells) Occupancy data as output.</param>
    /// <param name="pars">7-element array of input additional information which are num of shoots, num of grid colums and rows, 
    /// start shoot index, end shoot index, piecewise constant value, and occupancy intensity resolution.</param>
    /// <returns>potential error code is 10001(eAnalysisERROR.READ_DATA_TYPE_ERROR).</returns>
    /// <remarks> ref: AlgGlbDyeBkgd(_Imaging_v1.4.8.doc).
    /// <para>Given: none.</para>
    /// <para>MacroArray intensity: Ii[i] (i = 1..number of Microarrays); Exposure conditions for imaging MacroArray: Exp[i] (i = 1..number of Microarrays). </para>
    /// <para>INPUT : Occupancy data AlgGlbOccupancy</para>
    /// <para>Compute: occupancy when compare image exposure between all input shoots.</para>
    /// </remarks>
    public eAnalysisERROR RatioByReferenceAverage(ArrayList input, ref ArrayList output, ArrayList pars)
    {
        // This is the same shot-averaged reference as in RatioByBkdgAndReferenceAverage. The
        // difference is that the subtracted offset is also averaged over the shot range instead of
        // using aveBg.
        C2D2DBoxData edgeData                            = (C2D2DBoxData)input[0];
        C2D2DDouble  ratioData                           = (C2D2DDouble)output[0];
        int[,] reference_image_data                 = new int[m_iNumXWells, m_iNumYWells];
        int[,] row_image_data                       = new int[m_iNumXWells, m_iNumYWells];
        int start_shoot                                    = (int)pars[3];
        int end_shoot                                      = (int)pars[4]; 
        double minDefaultRatio = (double)pars[5];
        bool use_dosemeter = GetUseDoseMeter((int)pars[6] != 0);

        int i, j, x, y;

        int n_shoot = end_shoot - start_shoot + 1;

        for (x = 0; x < m_iNumXWells; x++)
        {

            for (y = 0; y < m_iNumYWells; y++)
            {
                reference_image_data[x, y] = 0;
                for (j = start_shoot; j <= end_shoot; j++)
                {
                  double ratioSpectralCrossTalkNumerator = 1;
                  if (use_dosemeter)
                  {
                    BMImage image;
                    image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[0], j);
                    ratioSpectralCrossTalkNumerator = image.NormalizedDoseMeterReading;
                    if (ratioSpectralCrossTalkNumerator == 0) ratioSpectralCrossTalkNumerator = 1.0;
                  }
                  reference_image_data[x, y] += (int)((edgeData.m_data[j, 0].m_data[x, y].ave - edgeData.m_data[j, 0].m_data[x, y].aveBg)/ratioSpectralCrossTalkNumerator + 0.5); // take the average background reference
                }
                reference_image_data[x, y] = (int)(reference_image_data[x, y] / n_shoot);
            }
        }

        for (i = 1; i < m_iNumColors; i++)//the 1st dye is always the reference dye, skip it; colors are 1,2,...
        {
            for (x = 0; x < m_iNumXWells; x++)
            {
                for (y = 0; y < m_iNumYWells; y++)
                {
                    // This uses raw ave with no background subtraction. It is divided by the
                    // reporter dose reading of color i and rounded, like the reference average.
                    row_image_data[x, y] = 0;
                    for (j = start_shoot; j <= end_shoot; j++)
                    {
                      double ratioSpectralCrossTalkDenominator = 1;
                      if (use_dosemeter)
                      {
                        BMImage image;
                        image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[i], j);
                        ratioSpectralCrossTalkDenominator = image.NormalizedDoseMeterReading;
                        if (ratioSpectralCrossTalkDenominator == 0) ratioSpectralCrossTalkDenominator = 1.0;
                      }
                      row_image_data[x, y] += (int)(edgeData.m_data[j, i].m_data[x, y].ave/ratioSpectralCrossTalkDenominator + 0.5);// take the background reference
                    }
                    // The same truncating integer average as the reference. It needs n_shoot of at
                    // least 1.
                    row_image_data[x, y] = (int)(row_image_data[x, y] / n_shoot);
                }
            }

            for (j = 0; j < m_iNumShoots; j++)
            {
                C2DBoxData edge = edgeData.m_data[j, i];

                if (ratioData.m_data[j, i] == null)
                {
                    ratioData.m_data[j, i] = new C2DDouble(edge.Dim);
                    ratioData.m_data[j, i].Init();
                }

                double ratioSpectralCrossTalkNumerator = 1;
                double ratioSpectralCrossTalkDenominator = 1;
                if (use_dosemeter)
                {
                    BMImage image;
                    image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[0], j);
                    ratioSpectralCrossTalkNumerator = image.NormalizedDoseMeterReading;
                    if (ratioSpectralCrossTalkNumerator == 0) ratioSpectralCrossTalkNumerator = 1.0;

                    image = m_chipRun.FindBMImageFromDyeAndIndex(m_strDyeNames[i], j);
                    ratioSpectralCrossTalkDenominator = image.NormalizedDoseMeterReading;
                    if (ratioSpectralCrossTalkDenominator == 0) ratioSpectralCrossTalkDenominator = 1.0;
                }

                for (x = 0; x < m_iNumXWells; x++)
                {
                    for (y = 0; y < m_iNumYWells; y++)
                    {
                        if (reference_image_data[x, y] == 0)
                            ratioData.m_data[j, i].m_data[x, y] = minDefaultRatio;
                        else
                            ratioData.m_data[j, i].m_data[x, y] = ((double)(edge.m_data[x, y].ave - row_image_data[x, y])) / reference_image_data[x, y];
                        // The reference reading is already folded into reference_image_data, so
                        // only the reporter reading is applied.
                        ratioData.m_data[j, i].m_data[x, y] /= ratioSpectralCrossTalkDenominator;
                        if (ratioData.m_data[j, i].m_data[x, y] < minDefaultRatio)
                            ratioData.m_data[j, i].m_data[x, y] = minDefaultRatio;
                    }
                }
            }
        }
        MedianFilter3(ratioData);
        return (0); //kAOK
    }

    /// <summary>
    /// Fill 2D wells storage for sample name, sample type name, sample concentration, reagent names, and reagent type names 
    /// A/B(for swiched call order B/A)
    /// </summary>
    /// <param name="input">Dynamic typed object in 1st element of input would either nothing(AlgFuncGrid) or 2D wells storage 
    /// for probe and target names and two 1D(n_reporter_dyes) 2D wells arrays storages for reporter names and target type names 
    /// (AlgGlbSampleInfo) as input.
    /// </param>
    /// <param name="output">5-element array of dynamic typed object as output:  2D wells storage for sample name, sample type name, 
    /// relative concentration, and 1D 2D wells arrays storages for reporter names and target type names.</param>
    /// <param name="pars">Nothing.</param>
    /// <returns>potential error code would be 10001(READ_DATA_TYPE_ERROR) or 10101(WRONG_INPUT_ERROR) since 
    /// valid pars are not defined.</returns>
    /// <remarks>ref: AlgGlbSampleInfo (_Imaging_v1.4.8.doc).
    /// <para>Given: none.</para>
    /// <para>The names of sample are in database by grid position</para>
    /// <para>The types of sample are in database by grid position</para>
    /// <para>The concentrations of sample are in database by grid position</para>
    /// <para>The names of reagent are in database by grid position</para>
    /// <para>The types of reagent are in database by grid position</para>
    /// <para>Sample name, sample type, concentration, reagent name, reagent type and auxillary information by wells.</para>
    /// </remarks>
    public eAnalysisERROR FillSampleInfo(ArrayList input, ArrayList pars, ref ArrayList output)
    {
        // Without a chip run, nothing can be looked up, so the method stops before touching
        // output.
        if (m_chipRun == null)
            return eAnalysisERROR.READ_DATA_ERROR;

        C2DString sample_name_data      = (C2DString)output[0];
        C2DString strTargetTypeData     = (C2DString)output[1];
        C2DDouble sampleConcentData     = (C2DDouble)output[2];
        C1D2DString reference_name_data = (C1D2DString)output[3];
        C1D2DString strReporterTypeData = (C1D2DString)output[4];

        // Outputs 5 to 7 are optional. They are filled only when the caller passes a long enough
        // output list.
        C2DString auxillaryIDData       = null;
        if(output.Count >= 6)
            auxillaryIDData = (C2DString)output[5];

        C2DString chipBasedSampleIDData = null;
        C2DString chipBasedReagentIDData = null;
        if (output.Count >= 8)
        {
            chipBasedSampleIDData = (C2DString)output[6];
            chipBasedReagentIDData = (C2DString)output[7];
        }

        ArrayList dimension = new ArrayList();
        dimension.Add(m_iNumXWells);
        dimension.Add(m_iNumYWells);

        // Slot 0 of the per-color arrays belongs to the reference dye. It is never allocated or
        // filled here.
        for (int j = 1; j < m_iNumColors; j++)
        {
            if (reference_name_data.m_data[j] == null)
            {
                reference_name_data.m_data[j] = new C2DString(dimension);
                reference_name_data.m_data[j].Init();
            }
            if (strReporterTypeData.m_data[j] == null)
            {
                strReporterTypeData.m_data[j] = new C2DString(dimension);
                strReporterTypeData.m_data[j].Init();
            }
        }

        //target_name_data.grid_colors are it the reporter names, it is the same for each chip run

        String[] reporterNames = new string[10];
        // Names start at index 1 so that reporterNames[k] matches color k. The fixed size of 10
        // allows at most 9 probe types before an index error.
        int nReporter = 1;
        foreach (ProbeType pt in m_chipRun.probeTypeArray)
            reporterNames[nReporter++] = pt.Name;
        for (int i = 0; i < m_iNumXWells; i++)
            for (int j = 0; j < m_iNumYWells; j++)
            {
                //target_name_data & sample_conc_data are grid_sample's member names and concentrations, and these names are in database by grid position
                sample_name_data.m_data[i, j] = m_chipRun.GetSampleName(i, j);

                //target_type_data is gridsample's member type
                strTargetTypeData.m_data[i, j] = m_chipRun.GetSampleTypeName(i, j);

                //sample_conc_data is gridsample's member type
                sampleConcentData.m_data[i, j] = m_chipRun.GetSampleRelativeConc(i, j);

                //reporter_name & reporter_type is 2D chambers data, eacher element (chamber)  are a list of grid_reagent, which reprensent to reagents #1 (probe_1, f),
                //reagents #2 (probe_1, p), and all the reporters ROX, TM, ext,....
                //reporter_name & reporter_type are in database by grid position
                for (int k = 1; k < m_iNumColors; k++)
                {
                    // The reagent lookup is done by probe-type name for color k, in the same order
                    // as probeTypeArray.
                    reference_name_data.m_data[k].m_data[i, j] = m_chipRun.GetReagentName(i, j, reporterNames[k]);

                    strReporterTypeData.m_data[k].m_data[i, j] = m_chipRun.GetReagentTypeName(i, j, reporterNames[k]);
                }

                if (auxillaryIDData != null)
                  //Sample ID and Reagent ID
                  auxillaryIDData.m_data[i, j] = m_chipRun.GetChamberID(i, j);

                if (chipBasedSampleIDData != null)
                    //sample_conc_data is gridsample's chip-based ID
                    chipBasedSampleIDData.m_data[i, j] = m_chipRun.GetChipBasedSampleID(i,j);

                if (chipBasedReagentIDData != null)
                    chipBasedReagentIDData.m_data[i, j] = m_chipRun.GetChipBasedReagentID(i, j);
            } // for i


        return eAnalysisERROR.OK;
    }


    /// <summary>
    /// find outer well corner points for processing 
    /// </summary>
    /// <param name="input">Nothing.</param>
    /// <param name="pars">
    /// RatioMax = pars[0]: default 1.05;
    /// RatioMin = pars[1]: default 0.95;
    /// Start shoot index = pars[2]
    /// Num of shoots = pars[3], all shoots if negative;
    /// maxDev = pars[4], default 3;
    /// maxStDev = pars[5];
    /// minStDev = pars[6];
    /// </param>
    /// <param name="output">2-element array of :
    ///  1. int type array "Int outliers[m_iNumColors][m_iNumXWells][m_iNumYWells]" contains the following values:<br />
    ///     if Ratio > RatioMax, then located well is outlier, set outliers = 1<br />
    ///     if Ratio < RatioMin, then located well corner is outlier point for processing, set outliers = -1<br />
    ///     else (RatioMin =< Ratio =< RatioMax) outliers = 0
    /// 2. set type arrays "double pw_ratios[i][m_iNumXWells][m_iNumYWells]" contains the following values (for each p color):<br />
    ///     Ratio, if RatioMin < Ratio < RatioMax
    /// 
    /// outliers[i] and pw_ratios[i] need to be inited by the caller.
    /// </param>
    /// <returns>potential error code is 10001(READ_DATA_TYPE_ERROR).</returns>
    /// <remarks> ref: AlgGlbVertEdgeFind(_Imaging_v1.4.8.doc).
    /// <para>Given: log(RatioMax), log(RatioMin). </para>
    /// <para>Processed ratios: log(R(i,j) where i= 1, 2,…, m_iNumXWells and j = 1, 2,…, m_iNumYWells. </para>
    /// <para>Iflog(R(i,j) < log(RatioMin) then outliers(i,j)=1 end</para>
    /// <para>Iflog(R(i,j) < log(RatioMin) then outliers(i,j)= -1 end</para>
    /// <para>Scan Processed ratios(i=2..m_iNumXWells,j=2..m_iNumYWells)</para>
    /// <para>Compute: piece-wise linear ratio and location of outlier wells.</para>
    /// </remarks>
    public eAnalysisERROR CornerPoint(ArrayList input, ArrayList pars, ref ArrayList output)
    {
        // Plane [0, 1] of the ratio data fixes dimx and dimy, so that plane must be allocated
        // before this call.
        C2D2DDouble ratioData = (C2D2DDouble)input[0];
        C1D2DInt outliers = (C1D2DInt)output[0];
        C1D2DDouble pw_ratios = (C1D2DDouble)output[1];

        int start_shoot = (int)pars[2];
        int num_shoot = (int)pars[3];

        // A negative shot count means all shots.
        if(num_shoot < 0)
            num_shoot = m_iNumShoots;

        // maxDev defaults to 3 when not supplied and is raised to at least 2 below. pars[5] and
        // pars[6] are still read unconditionally, so pars needs at least 7 items.
        int maxDev = 3;
        if (pars.Count > 4)
            maxDev = (int)pars[4];

        double maxStDev = (double)pars[5];
        double minStDev = (double)pars[6];

        double RatioMax = (double) pars[0];
        double RatioMin = (double) pars[1];

        if (maxDev < 2)
            maxDev = 2;

        int i, j;
        double logRatioMax = System.Math.Log10(RatioMax);
        double logRatioMin = System.Math.Log10(RatioMin);
   
        //TRANSFORM1:
        double thr = 1.0 / (logRatioMax - logRatioMin);

        int dimx = (int)ratioData.m_data[0, 1].Dim[0];
        int dimy = (int)ratioData.m_data[0, 1].Dim[1];

        ArrayList ALDimension = new ArrayList();
        ALDimension.Add(m_iNumXWells);
        ALDimension.Add(m_iNumYWells);

        // Only colors 1 and up get output planes. Slot 0 stays as the caller left it.
        for (int k = 1; k < m_iNumColors; k++)
        {
            if (outliers.m_data[k] == null)
            {
                outliers.m_data[k] = new C2DInt(ALDimension);
                outliers.m_data[k].Init();
            }

            if (pw_ratios.m_data[k] == null)
            {
                pw_ratios.m_data[k] = new C2DDouble(ALDimension);
                pw_ratios.m_data[k].Init();
            }
        }

        // The wrapper fills outliers and pw_ratios. The loop below then only rescales pw_ratios.
        m_chiprunWrapper.CornerPoint(start_shoot, num_shoot, maxDev, ratioData, outliers, pw_ratios);

        //TRANSFORM2:
        // store the detected outlier points
        for (i = 0; i < m_iNumXWells; i++)
        {
            for (j = 0; j < m_iNumYWells; j++)
            {
                for (int k = 1; k < m_iNumColors; k++)
                {
                    // Ratios below RatioMin map to 0 and ratios above RatioMax map to 1. Those in
                    // between are placed on the log scale, so a ratio of 1.0 with the defaults
                    // becomes about 0.51.
                    if (pw_ratios.m_data[k].m_data[i, j] < (double)pars[1])
                        pw_ratios.m_data[k].m_data[i, j] = 0;
                    else if (pw_ratios.m_data[k].m_data[i, j] > (double)pars[0])
                        pw_ratios.m_data[k].m_data[i, j] = 1;
                    else
                    {
                        double Tres = System.Math.Log10(pw_ratios.m_data[k].m_data[i, j]);

                        pw_ratios.m_data[k].m_data[i, j] = (Tres - logRatioMin) * thr; //TRANSFORM1!!!
                    }
                }
            }
        }

        return (0); //kAOK
    }

    /// <summary>
    /// Auto-corrects(erases) cross-talk over observation Trajectory defined by Panel (OBSOLATED)
    /// </summary>
    /// <param name="input">3_D Occupancy data (C2D2DDouble[shot][color]).</param>
    /// <param name="pars">3_D Occupancy data (float ctt[m_iNumShoots][m_iNumYWells][m_iNumXWells]).</param>
    /// <param name="output">3_D Occupancy data (double occ[m_iNumShoots][m_iNumYWells][m_iNumXWells][n_dyes]).</param>
    /// <returns>potential error code is 10001(eAnalysisERROR.READ_DATA_TYPE_ERROR).</returns>
    public eAnalysisERROR AutoCrossTalkCorrectionTrajectory(ArrayList input, ArrayList pars, ref ArrayList output)
    {

        // Only colors 1 and 2 are unmixed. Other color planes in the output are allocated but left
        // as Init made them.
        C2D2DDouble output_data = (C2D2DDouble)output[0];
        C2D2DDouble input_data = (C2D2DDouble)input[0];


        ArrayList args = new ArrayList();
        args.Add(m_iNumXWells);
        args.Add(m_iNumYWells);

        int i,j;

        for (i = 0; i < m_iNumShoots; i++)
            for (j = 0; j < m_iNumColors; j++)
                if (output_data.m_data[i, j] == null)
                {
                    output_data.m_data[i, j] = new C2DDouble(args);
                    output_data.m_data[i, j].Init();
                }




        double yc1 = 0, yc2 = 0;

        int c1p = 0, cPrim2 = 0;
        for (int x = 0; x < m_iNumXWells; x++)
            for (int y = 0; y < m_iNumYWells; y++)
            {

                // The well is classed from the last shot only. The fit below then uses every shot.
                int shoot = m_iNumShoots - 1;
 


                double ang = Math.Atan2(input_data.m_data[shoot, 2].m_data[x, y], input_data.m_data[shoot, 1].m_data[x, y]);

                // Multiplying by 45 over atan2(1, 1) converts radians to degrees, since atan2(1,
                // 1) is a quarter of pi.
                ang = ang * 45 / (Math.Atan2(1, 1));

                // Wells lying between 30 and 60 degrees carry both dyes, so they are left out of
                // the slope estimate.
                if ((ang > 30) && (ang < 60))
                    continue;

                bool left = (ang <= 30);
                bool right = (ang >= 60);

              double[,] points = new double[m_iNumShoots, 2];

                for (int k = 0; k < m_iNumShoots; k++)
                {
                    points[k, 0] = (float)input_data.m_data[k, 1].m_data[x, y];
                    points[k, 1] = (float)input_data.m_data[k, 2].m_data[x, y];
                }

                double        m;

                // The left flag tells the slope fit which dye axis the well lies along.
                m = Clustering.ComputeSlope(points, left);

                if (left)
                {
                  c1p++;
                  yc1 = yc1 + m;
                }
                else if (right)
                {
                  cPrim2++;
                  yc2 = yc2 + m;
                }
            }

        // The averaged slopes form a 2 by 2 mixing matrix with unit diagonal. Its inverse unmixes
        // the two dye channels.
        GeneralMatrix ma = new GeneralMatrix(2, 2);

        ma.Array[0][0] = 1;
        // These averages need at least one well on each side. A zero count gives a NaN or infinite
        // entry.
        ma.Array[0][1] = yc2 / cPrim2;
        ma.Array[1][0] = yc1 / c1p;
        ma.Array[1][1] = 1;

        GeneralMatrix mod = ma.Inverse();

        for (int shoot = 0; shoot < m_iNumShoots; shoot++)
            for (int y = 0; y < m_iNumYWells; y++)
                for (int x = 0; x < m_iNumXWells; x++)
                {
                    // Both outputs are computed from the input planes, so writing color 1 does not
                    // affect the color 2 result.
                    output_data.m_data[shoot, 1].m_data[x, y] = mod.Array[0][0] * input_data.m_data[shoot, 1].m_data[x, y] + mod.Array[0][1] * input_data.m_data[shoot, 2].m_data[x, y];
                    output_data.m_data[shoot, 2].m_data[x, y] = mod.Array[1][0] * input_data.m_data[shoot, 1].m_data[x, y] + mod.Array[1][1] * input_data.m_data[shoot, 2].m_data[x, y];
                }

        return (0); //kAOK
    }


  } // end ChamberFinder

} // end Pelmemex.VelnoRia.AnalysisEngine.Framework
