/*
 * Writes the analysed run's results to a file and fills HTML report templates for the open run.
 * ExportAll first takes the definition held by the running analysis through
 * GetExportAppDefinition, and otherwise reads the file that ProcessedBinFile names for the input.
 * It then writes every section into an output file it has just deleted. CreateReport picks a
 * template by report type, and PrintHtmlReport fills that template's placeholders with encoded run
 * values and with row tables of probes, sample inlets and assay inlets.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using ModuleManagement;
using ModuleManagement.Constants;
using ModuleManagement.Interfaces;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// Export and reports of the engine: the analysed run's results go to CZenrevioAppDefinition.ExportAll
    /// (with the raw-data option, 4, its raw and background intensities to ExportRippingResults);
    /// the HTML reports fill a template from ApplicationData/HtmlReports with the open chip run.
    /// </summary>
    public partial class ChipRunEngine : IEngineExporter, IPrintHtmlReport
    {
        /// <summary>
        /// Report types that CreateReport accepts. Any other value makes it return false without
        /// writing anything.
        /// </summary>
        public const int REPORT_CHIP_PREPARATION = 1;
        public const int REPORT_INSTALL_PCR_TEST = 2;

        // the analysis gives the definition it holds; without one, the results saved beside the run are read
        partial void GetExportAppDefinition(ref CZenrevioAppDefinition app);

        /// <summary>
        /// Returns ModuleConst.RETURN_OK on success and otherwise the analysis error code cast to
        /// int. It throws when neither the analysis nor a saved file gives a definition.
        /// </summary>
        public int ExportAll(string szInputFile, string szOutputFile, int optionIndex)
        {
            CZenrevioAppDefinition app = null;
            GetExportAppDefinition(ref app);
            if (app == null)
            {
                // When ProcessedBinFile gives null there is nothing to read, so app stays null and
                // the method throws below.
                string szBin = ProcessedBinFile(szInputFile);
                if (szBin != null)
                {
                    ZenrevioDataSrialization.Read<CZenrevioAppDefinition>(szBin, ref app);
                }
            }
            if (app == null)
            {
                throw new InvalidOperationException("The chip run has no analysis results to export. Please analyze the chip run first.");
            }
            // every section is appended to the target, so an earlier file of that name is replaced
            File.Delete(szOutputFile);
            // Any option other than 4, including the default 1 that ExportOptions offers, exports
            // all results.
            eAnalysisERROR err = (optionIndex == 4) ? app.ExportRippingResults(szInputFile, szOutputFile, ChipRunControl.GetSingleton().GetCurrentChipRun())
                : app.ExportAll(szInputFile, szOutputFile, ChipRunControl.GetSingleton().GetCurrentChipRun());
            return (err == eAnalysisERROR.OK) ? ModuleConst.RETURN_OK : (int)err;
        }

        public string ExportOptions(out int defaultIndex)
        {
            // Index 1 selects the only entry of the filter string, the CSV table.
            defaultIndex = 1;
            return "Table Results (*.csv)|*.csv";
        }

        /// <summary>
        /// Writes one line per algorithm, its name followed by its version, and always returns 0.
        /// </summary>
        public int GetAlgorithmInfo(out string szInfo)
        {
            StringBuilder info = new StringBuilder();
            foreach (CAlgorithmVersionInfo alg in Algorithm.AlgorithmVersionInfo)
            {
                info.AppendLine(alg.Name + " " + alg.Version);
            }
            szInfo = info.ToString();
            return 0;
        }

        public bool CreateReport(int nReportType, ref string szLine)
        {
            switch (nReportType)
            {
                case REPORT_CHIP_PREPARATION:
                    return PrintHtmlChipPreparationReport(ref szLine, Common.DATA_FILE_PATH.DefaultReportTemplate);
                case REPORT_INSTALL_PCR_TEST:
                    return PrintHtmlInstallPCRReport(ref szLine, Common.DATA_FILE_PATH.DefaultInstallPCRTestReportTemplate);
            }
            return false;
        }

        public bool PrintHtmlChipPreparationReport(ref string szTarget, string szPath)
        {
            return PrintHtmlReport(ref szTarget, szPath);
        }

        public bool PrintHtmlInstallPCRReport(ref string szTarget, string szPath)
        {
            return PrintHtmlReport(ref szTarget, szPath);
        }

        // szPath is the template; its {NAME} fields are replaced by the open run's values
        private bool PrintHtmlReport(ref string szTarget, string szPath)
        {
            ChipRun run = ChipRunControl.GetSingleton().GetCurrentChipRun();
            // Returns false without writing when no file is open, no run is current or the
            // template file does not exist.
            if (!m_bFileOpen || run == null || !File.Exists(szPath))
            {
                return false;
            }
            // A target without an .htm or .html ending gets ".htm" added, so "report" becomes
            // "report.htm". The caller receives the changed name through ref.
            if (!szTarget.EndsWith(".htm", StringComparison.OrdinalIgnoreCase) && !szTarget.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
            {
                szTarget += ".htm";
            }

            StringBuilder probes = new StringBuilder();
            if (run.probeTypeArray != null)
            {
                foreach (ProbeType probe in run.probeTypeArray)
                {
                    probes.Append(ReportRow(probe.Name, probe.ReporterDye == null ? "" : probe.ReporterDye.Name));
                }
            }
            StringBuilder samples = new StringBuilder();
            // Inlets are numbered from 1 up to the container's well count. A missing chip
            // definition or container gives an empty table.
            int nSamples = (run.chipDefinition == null || run.chipDefinition.sampleContainer == null) ? 0 : run.chipDefinition.sampleContainer.iNumberOfWells;
            for (int i = 1; i <= nSamples; i++)
            {
                // An inlet without a sample still gets a row, with an empty name.
                Sample sample = run.GetSampleByInlet(i);
                samples.Append(ReportRow(i.ToString(), sample == null ? "" : sample.Name));
            }
            StringBuilder assays = new StringBuilder();
            int nAssays = (run.chipDefinition == null || run.chipDefinition.reagentContainer == null) ? 0 : run.chipDefinition.reagentContainer.iNumberOfWells;
            for (int i = 1; i <= nAssays; i++)
            {
                ReagentMix mix = run.GetReagentMixByInlet(i);
                assays.Append(ReportRow(i.ToString(), mix == null ? "" : mix.Name));
            }

            // Every occurrence of a placeholder is replaced, and a placeholder missing from the
            // template is skipped. Text values are HTML-encoded here. The times are inserted in
            // the current culture's default format. The row tables are inserted as they are,
            // because ReportRow has already encoded them.
            string szHtml = File.ReadAllText(szPath)
                .Replace("{CHIP_RUN}", WebUtility.HtmlEncode(run.Filename))
                .Replace("{BARCODE}", WebUtility.HtmlEncode(run.Barcode))
                .Replace("{CHIP_TYPE}", WebUtility.HtmlEncode(run.chipDefinition == null ? "" : run.chipDefinition.Type))
                .Replace("{APPLICATION}", WebUtility.HtmlEncode(run.ApplicationType.ToString()))
                .Replace("{SYSTEM_ID}", WebUtility.HtmlEncode(run.SystemID))
                .Replace("{START_TIME}", run.StartTime.ToString())
                .Replace("{END_TIME}", run.EndTime.ToString())
                .Replace("{PASSIVE_REFERENCE}", WebUtility.HtmlEncode(run.PassiveReferenceDye == null ? "" : run.PassiveReferenceDye.Name))
                .Replace("{PROBES}", probes.ToString())
                .Replace("{SAMPLES}", samples.ToString())
                .Replace("{ASSAYS}", assays.ToString())
                .Replace("{DATE}", DateTime.Now.ToString());
            // An existing file at the target is overwritten.
            File.WriteAllText(szTarget, szHtml);
            return true;
        }

        /// <summary>
        /// Both cells are encoded, so ("3", "A&amp;B") gives
        /// &lt;tr&gt;&lt;td&gt;3&lt;/td&gt;&lt;td&gt;A&amp;amp;B&lt;/td&gt;&lt;/tr&gt; followed by
        /// a newline.
        /// </summary>
        private static string ReportRow(string szFirst, string szSecond)
        {
            return "<tr><td>" + WebUtility.HtmlEncode(szFirst) + "</td><td>" + WebUtility.HtmlEncode(szSecond) + "</td></tr>\n";
        }
    }
}
