using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.AnalysisDataType
{
    /// <summary>
    /// Data analysis constants
    /// </summary>
    public class DataAnalysisConstants
    {
        /// <summary>
        /// invalid CT value
        /// </summary>
        public const double INVALID_CT_VALUE = 999;
    }

}
