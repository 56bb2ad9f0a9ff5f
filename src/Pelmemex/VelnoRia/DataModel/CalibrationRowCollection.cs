using System.Collections.Generic;
using System.ComponentModel;     
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// This class defines the data that will in each row of the DataGrid that displays the list of rows of each 
    /// Samnple, contained in a ChipRun
    /// </summary>
    public class CalibrationRowCollection : BindingList<CalibratorRow>
    {
        /// <summary>
        /// The concentrations in the different calibrations vary, but the slope between them will be the same so if you have one of any
        ///  type of calibrations selected for a run then slope and R2 should be the same for all instance of any type
        /// </summary>
        private double m_dSlope, m_dR2value, m_dIntercept;

        /// <summary>
        /// Slope, Intercept and R2value belong to the whole collection, not to a row. Setting them
        /// raises neither ListChanged nor PropertyChanged, so a bound grid does not redraw for
        /// them.
        /// </summary>
        public double Slope { get { return m_dSlope; } set { m_dSlope = value; } }
        public double Intercept { get { return m_dIntercept; } set { m_dIntercept = value; } }
        public double R2value { get { return m_dR2value; } set { m_dR2value = value; } }
        /// <summary>
        /// Use this constructor if you are receiving a list of calibrators in database order
        /// </summary>
        /// <param name="calibrators">list of calibrators in database order to use as the source for binding to the datagrid</param>
        public CalibrationRowCollection(List<CalibratorRow> calibrators) : base(calibrators) { }
        /// <summary>
        /// Use this default constructor if you are receiving a ordered list of calibrators in sorted by IncludedState and then concentration then name
        /// </summary>
        public CalibrationRowCollection() { }
    }
}
