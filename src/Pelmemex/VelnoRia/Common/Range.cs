using System;
using System.Xml;
using System.Runtime.Serialization;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable]
	/// <summary>
	/// Constructs an instance of a Range - generic class to support a min value and max value
	/// which can be of type integer or double.   Can be used for any min-max use (i.e., temperature,
	/// step size, pQ, etc.) 
	/// </summary>
	public class Range
	{
		#region member variables
		/// <summary>
		/// NaN marks an unset bound. IsValid stays false until both bounds are set, and the
		/// Constrain methods then return their input unchanged.
		/// </summary>
		private double min = double.NaN;
		private double max = double.NaN;
		/// <summary>
		/// OptionalField lets serialized data that lacks this field still deserialize.
		/// </summary>
		[OptionalField]
		private double increment = double.NaN;		

		#endregion member variables

		#region constructors
		/// <summary>
		/// Constructor - for ints
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		public Range(int min, int max)
		{
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// Constructor - for doubles.
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		public Range(double min, double max)
		{
			// Constructors do not check min <= max; only the property setters clamp.
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <param name="increment"></param>
		public Range(double min, double max, double increment)
		{
			this.min = min;
			this.max = max;
			this.increment = increment;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="src"></param>
        public Range( Range src )
        {
            min = src.min;
            max = src.max;
            increment = src.increment;
        }
		#endregion constructors

		#region properties

        /// <summary>
        /// Check to see if valid.
        /// </summary>
        public bool IsValid
        {
            get { return !double.IsNaN(min) && !double.IsNaN(max); }
        }

		/// <summary>
		/// property to - set/get the min value
		/// </summary>
		public double Min
		{
			get {return this.min;}
			set 
			{
				min = value;											// user heard - honored.
				// Clamps to max: Min = 10 with Max = 5 leaves Min at 5. While max is NaN the
				// comparison is false and the value is kept.
				if (min > max)
				{
					min = max;										// protect user from making min > max (illogical!)
				}
			}
		}

		/// <summary>
		/// property to set/get the max value 
		/// </summary>
		public double Max
		{
			get {return this.max;}
			set 
			{
				max = value;											// user heard - honored.
				// Clamps to min: Max = 2 with Min = 5 leaves Max at 5.
				if (max < min)											// protect user from making a logical setting
				{
					max = min;
				}
			}
		}

        /// <summary>
        /// property to set/get the min value - assume ints
        /// </summary>
        public int iMin
        {
            get
            {
                // Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5 gives 4. A NaN bound
                // throws OverflowException.
                return Convert.ToInt32(min);
            }
            set
            {
                min = value;											// user heard - honored.
                if (min > max)
                {
                    min = max;										// protect user from making min > max (illogical!)
                }
            }
        }

        /// <summary>
        /// property to set/get the max value 
        /// </summary>
        public int iMax
        {
            get
            {
                return Convert.ToInt32(max);
            }
            set
            {
                max = value;											// user heard - honored.
                if (max < min)											// protect user from making a logical setting
                {
                    max = min;
                }
            }
        }
		#endregion properties

		#region public methods
        public bool InRange(int value)
        {
            // Any comparison with NaN is false, so an unset range reports every value as out of
            // range.
            return ((value >= this.min) && (value <= this.max));
        }
        public bool InRange(double value)
        {
            return ((value >= this.min) && (value <= this.max));
        }
		/// <summary>
		/// function to constrain value to the range and cap it at maxvalue
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
        public double ConstrainMinValue(double value, double maxvalue)
        {
            if (!IsValid) {
                return value;
            }
            // The cap is applied after clamping. Range 0..100 with value 80 and maxvalue 50 gives
            // 50, and maxvalue -5 gives -5, below Min.
            double retval = ConstrainValue(value);
            retval = Math.Min(retval, maxvalue);
            return retval;
        }

		/// <summary>
		/// method - snaps value to the increment and clamps it to the min/max range.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public double ConstrainValue(double value)
		{
            if (!IsValid) {
                return value;
            }
            double retval = value;
			if (!double.IsNaN(this.increment))
			{
				// Snaps to multiples of increment counted from zero, not from min. Math.Round
				// rounds half to even: with increment 0.5, 1.3 gives 1.5 and 1.25 gives 1.0.
				int n = (int)Math.Round(value / this.increment);
				retval = this.increment * n;
			}
			// Clamping comes after snapping, so the result stays within min..max even when it
			// lands off the increment grid.
			retval = Math.Max(this.min, retval);
			retval = Math.Min(this.max, retval);
			return retval;
		}

        public double ConstrainMaxValue(double value, double minvalue)
        {
            if (!IsValid) {
                return value;
            }
            double retval = ConstrainValue(value);
            // The floor is applied after clamping, so a minvalue above Max gives a result above
            // Max.
            retval = Math.Max(retval, minvalue);
            return retval;
        }

        public string RangeErrorString
        {
            get
            {
                // Numbers are formatted with the current culture.
                return string.Format("Valid range is >= {0} and <= {1}", this.min, this.max);
            }
        }
		#endregion public methods

        #region Xml Support
        /// <summary>
        /// Create XmlNode elements with attributes for this Range object.
        /// </summary>
        /// <param name="name">XML Element name for this Range, e.g. "CycleCount"</param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public XmlNode CreateXmlNode(string name, XmlDocument doc)
        {
            XmlNode node = doc.CreateElement(name);

            XmlAttribute attr1 = doc.CreateAttribute("Min");
            // Bounds are written with current-culture formatting, and ReadXmlNode parses them with
            // the current culture as well.
            attr1.Value = min.ToString();
            node.Attributes.Append(attr1);

            XmlAttribute attr2 = doc.CreateAttribute("Max");
            attr2.Value = max.ToString();
            node.Attributes.Append(attr2);

            return node;
        }

        /// <summary>
        /// Populate Min and Max from XML Element given.
        /// </summary>
        /// <param name="node">XML Element</param>
        /// <returns></returns>
        public static Range ReadXmlNode(XmlNode node)
        {
            // A missing Min or Max attribute throws NullReferenceException. Increment is not
            // stored in XML, so the result has no increment.
            double min = Convert.ToDouble(node.Attributes["Min"].Value);
            double max = Convert.ToDouble(node.Attributes["Max"].Value);
            return new Range(min, max);
        }
        #endregion Xml Support
	}
}
