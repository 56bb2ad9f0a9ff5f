namespace ModuleManagement
{
    /// <summary>
    /// Axis bounds, tick step and label precision for the X and Y axes of a scatter plot; nothing
    /// checks that min is below max or that step is positive.
    /// </summary>
    public class ScatterPlotAxisRange
    {
        /// <summary>
        /// x axis min
        /// </summary>
        public double AxisXMin;

        /// <summary>
        /// x axis max
        /// </summary>
        public double AxisXMax;

        /// <summary>
        /// x axis step
        /// </summary>
        public double AxisXStep;

        /// <summary>
        /// x axis label decimal
        /// </summary>
        public int AxisXLabelDecimals;

        /// <summary>
        /// y axis min
        /// </summary>
        public double AxisYMin;

        /// <summary>
        /// y axis max
        /// </summary>
        public double AxisYMax;

        /// <summary>
        /// y axis step
        /// </summary>
        public double AxisYStep;

        /// <summary>
        /// y axis label decimals
        /// </summary>
        public int AxisYLabelDecimals;

    }
}
