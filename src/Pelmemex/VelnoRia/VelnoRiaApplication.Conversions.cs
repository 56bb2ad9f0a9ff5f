using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Interfaces;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The File menu's chip run conversions (end point, more samples) and Open Multiple, which merges
    /// SNP chip runs. Each writes a new run, with the images of its (first) source run, in a folder asked for and
    /// opens it; a merged run is written with its analysis (ChipRun.Processed.bin), which opening it asks for.
    /// </summary>
    public partial class VelnoRiaApplication : IConvertToEndPoint, IConvertToMoreSample, IOpenMultipleFiles
    {
        public bool CanConvertToEndPoint()
        {
            object o;
            Engine.GetData(CommonCommand.CMD_GetChipRunObject, ModuleUtility.ModuleGUID(this), out o);
            ChipRun run = o as ChipRun;
            return run != null && run.probeTypeArray != null && run.ImageDataArrayList != null
                && run.ImageDataArrayList.Count > run.probeTypeArray.Length + 1;
        }

        // the run is read again from its file, so the open run stays as it is
        public bool OnConvertToEndPoint(ref string newFileName)
        {
            string szFolder = AskForNewRunFolder("Convert to End Point");
            if (szFolder == null)
            {
                return false;
            }
            ChipRun run = ChipRun.Open(newFileName);
            string szError = "The chip run could not be read.";
            if (run == null || !run.ConvertToEndPoint(szFolder, ref szError))
            {
                MessageBox.Show(szError, AboutTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            newFileName = run.Filename;
            return true;
        }

        public bool OnConvertToMoreSample(ref string newFileName)
        {
            ChipRun org = ChipRun.Open(newFileName);
            ChipRun run = ChipRun.Open(newFileName);
            int numTags = 0;
            int[] assayLayout = null;
            string[] assayTagLayout = null, tagIDs = null;
            if (org == null || !org.GetMoreSampleLayout(ref numTags, ref assayLayout, ref assayTagLayout, ref tagIDs)
                || !run.FormatMoreSampleAndReagentContainer(numTags, assayLayout, tagIDs, org))
            {
                MessageBox.Show("The sample and assay names of this chip run carry no tags to convert to more samples.", AboutTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            string szFile = SaveNewRun(run, newFileName, AskForNewRunFolder("Convert to More Samples"));
            if (szFile == null)
            {
                return false;
            }
            newFileName = szFile;
            return true;
        }

        // the merged run is saved as a new run and opened through the event hub
        public bool OnMultipleFilesOpen(List<string> fileNames)
        {
            string szError;
            ChipRun run = ChipRun.CreatedCompositeSNPChipRun(fileNames.ToArray(), out szError);
            if (run == null)
            {
                MessageBox.Show(szError, AboutTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            string szFile = SaveNewRun(run, fileNames[0], AskForNewRunFolder("Merge SNP Chip Runs"));
            if (szFile == null)
            {
                return false;
            }
            object oError;
            Engine.SetData(GenotypingCommand.CMD_SetCompositeChipRun, ModuleUtility.ModuleGUID(this), szFile);
            Engine.GetData(GenotypingCommand.CMD_GetCompositeChipRunError, ModuleUtility.ModuleGUID(this), out oError);
            if (oError != null)
            {
                MessageBox.Show((string)oError, AboutTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            EventHub.Fire(this, FrameworkEvent.FileOpen, new EventArg<string>(szFile));
            return true;
        }

        // ChipRun.bml and the run's images (from the source run's Data folder) in szFolder; null on failure
        private string SaveNewRun(ChipRun run, string szSourceFile, string szFolder)
        {
            if (szFolder == null)
            {
                return null;
            }
            string szFile = Path.Combine(szFolder, "ChipRun.bml");
            if (File.Exists(szFile))
            {
                MessageBox.Show("Error: " + szFile + " already exists.", AboutTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            string szSourceData = Path.Combine(Path.GetDirectoryName(szSourceFile), "Data");
            string szData = Path.Combine(szFolder, "Data");
            Directory.CreateDirectory(szData);
            foreach (BMImage image in run.ImageDataArrayList)
            {
                File.Copy(Path.Combine(szSourceData, image.FileName), Path.Combine(szData, image.FileName), true);
            }
            if (!ChipRun.SaveAs(run, szFile))
            {
                MessageBox.Show("Error: " + szFile + " could not be written.", AboutTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            return szFile;
        }

        // the folder the new ChipRun.bml goes in, chosen through a Save dialog on that name
        private static string AskForNewRunFolder(string szTitle)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = szTitle + ": folder of the new chip run";
                dlg.Filter = "Chip Run (ChipRun.bml)|*.bml";
                dlg.FileName = "ChipRun.bml";
                dlg.OverwritePrompt = false;
                return (dlg.ShowDialog() == DialogResult.OK) ? Path.GetDirectoryName(dlg.FileName) : null;
            }
        }
    }
}
