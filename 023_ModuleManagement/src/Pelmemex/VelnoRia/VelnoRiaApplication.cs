using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The application module of the GUI program: UIApplication with Save As through the engine.
    /// </summary>
    [ModuleIdentity(VelnoRiaApplication.GUID, "VelnoRia Application", "Application module of the GUI program", "VelnoRia", ModuleType.Application)]
    public class VelnoRiaApplication : UIApplication
    {
        public const string GUID = "DD1CFC3C-03EC-4623-9EC5-21836E023761";

        /// <summary>
        /// Asks for the new file name and saves the open chip run there under its barcode; null
        /// when the user cancels or the engine cannot save.
        /// </summary>
        public override string OnFileSaveAs()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = FileDialogFilter;
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }

                object barcode;
                Engine.GetData(CommonCommand.CMD_GetChipRunBarcode, ModuleUtility.ModuleGUID(this), out barcode);
                if (Engine.SaveFileAs(dlg.FileName, barcode as string) != 0)
                {
                    return null;
                }
                return dlg.FileName;
            }
        }
    }
}
