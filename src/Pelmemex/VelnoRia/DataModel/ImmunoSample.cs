/*
 * A Sample that adds an immuno sample type, a relative and an absolute concentration, and a
 * concentration unit. It overrides the base Sample hooks so that generic code reaches these
 * fields. GetTypeName and SetTypeByName go through the eImmunoSampleType enum. The
 * relative-concentration methods read and write RelativeConcentration directly. The absolute
 * concentration and the unit are reachable only through their properties.
 */
using System;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
       [Serializable]
        public class ImmunoSample: Sample
        {
                   
            #region member variables
            private eImmunoSampleType m_SampleType;
            private double m_dRelativeConcentration;
            private double m_dAbsoluteConcentration;
            private eConcentrationUnit m_eConcentrationUnit;
            #endregion
           

            #region Public Properties
            
            public eImmunoSampleType SampleType
            {
                get { return m_SampleType; }
                set { m_SampleType = value; }
            }
          

            public double RelativeConcentration
            {
                get { return m_dRelativeConcentration; }
                set { m_dRelativeConcentration = value; }
            }

            public double AbsoluteConcentration
            {
                get { return m_dAbsoluteConcentration; }
                set { m_dAbsoluteConcentration = value; }
            }

            /// <summary>
            /// The property has the same name as its enum type. In the constructor, the language
            /// resolves eConcentrationUnit.mg_per_ml to the enum member.
            /// </summary>
            public eConcentrationUnit eConcentrationUnit
            {
                get { return m_eConcentrationUnit; }
                set { m_eConcentrationUnit = value; }
            }
           #endregion

            #region constructor
            public ImmunoSample() 
            {
                m_SampleType = eImmunoSampleType.Unknown;
                // Both concentrations start at 1, the same value the base Sample returns from
                // GetRelativeConcentration.
                m_dRelativeConcentration = 1;
                m_dAbsoluteConcentration = 1;
                m_eConcentrationUnit = eConcentrationUnit.mg_per_ml;
                
            }
            #endregion


            #region public methods

            public override string GetTypeName()
            {
                return this.SampleType.ToString();
            }

            public override bool SetTypeByName(string typeName)
            {
                bool bResult = false;
                eImmunoSampleType TypeIndex = eImmunoSampleType.Unknown;
                try
                {

                    // The parse is case-insensitive. A null or unknown name throws, the exception
                    // is caught, and SampleType and the false result are left unchanged.
                    TypeIndex = (eImmunoSampleType)Enum.Parse(typeof(eImmunoSampleType), typeName, true);
                    SampleType = TypeIndex;
                    bResult = true;
                }
                catch (Exception)
                {
                }
                return bResult;
            }

            public override double GetRelativeConcentration()
            {
                return this.RelativeConcentration;
            }
            /// <summary>
            /// No range check is made, so zero or a negative value is stored as given.
            /// </summary>
            public override void SetRelativeConcentration(double conv)
            {
                this.RelativeConcentration = conv;
            }
            #endregion

      }

        
}
