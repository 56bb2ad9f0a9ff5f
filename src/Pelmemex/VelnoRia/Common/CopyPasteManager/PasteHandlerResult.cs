/*
 * Result codes for a paste operation: eSuccess is 0 and each failure kind follows from 1 in
 * declaration order.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common.CopyPasteManager
{
    public enum PasteHandlerResult : int
    {
        eSuccess = 0,
        eFail, //failed to paste into selected wells layer
        eNoClipboardText,
        eFailedFitTest,
        eUserCancel,
        eNoDetectedBlocks,
        eFailedTypeCast,
        eNoData,
    }
}
