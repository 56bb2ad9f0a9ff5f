/*
 * Holds the settings of one monitored input in plain properties. Each property reads and writes
 * its own backing field and does no checks, so values are kept exactly as assigned; for example, a
 * Min above Max or a null Name is stored unchanged.
 */
namespace Pelmemex.VelnoRia.Systems
{
    //==========================================================================================
    //==========================================================================================
    public class MonitorInput
    {
        private MonitorInputType type;
        private string name;
        private double scale;
        private double offset;
        private double min;
        private double max;
        /// <summary>
        /// The warning limits are stored apart from Min and Max and are not checked against them,
        /// so a warning range outside the Min to Max range is kept as set.
        /// </summary>
        private double warningMin;
        private double warningMax;
        private string niPath;

        public MonitorInputType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public double Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public double Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public double Min
        {
            get { return min; }
            set { min = value; }
        }

        public double Max
        {
            get { return max; }
            set { max = value; }
        }

        public double WarningMin
        {
            get { return warningMin; }
            set { warningMin = value; }
        }

        public double WarningMax
        {
            get { return warningMax; }
            set { warningMax = value; }
        }

        public string NIPath
        {
            get { return niPath; }
            set { niPath = value; }
        }

    }
    //=============================================================================================
    //=============================================================================================
}
