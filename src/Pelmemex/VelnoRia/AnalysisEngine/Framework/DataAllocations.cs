/*
 * Maps type-name strings to data container classes. VerifyDataType checks a name against the known
 * list, CreateData builds and initialises the matching container once per reference, and
 * IsDataObjectAvailable tests whether one slot of a built container holds data. All three methods
 * rely on the same name strings. VerifyDataType ignores case, but the other two compare exactly,
 * so a name that passes the check in different casing is still rejected by CreateData and reported
 * available by IsDataObjectAvailable.
 */
using System;
using System.Collections;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public class DataAllocations
    {
        /// <summary>
        /// These are all the names CreateData can build, and VerifyDataType accepts a name only if
        /// it appears here.
        /// </summary>
        static string[] m_strDataTypes = new string[]
        {
            "1D2DBool",
            "1D2DByte",
            "1D2DInt",
            "2D2DUshort",
            "2DDouble",
            "1D2DDouble",
            "2D2DDouble",
            "2D2DBoxData",
            "2DString",
            "1D2DString",
            "2DInt",
            "1DString",
            "1DDouble",
            "2DClusterModel",
            "1DInt",
            "2D2DTwoDyeBoxData",
            "2DCalibrationModel",
            "2DBool",
            "1D1DDouble",
            "1D1DInt"
        };
        public static eAnalysisERROR VerifyDataType(string strName)
        {
            for (int ic = 0; ic < m_strDataTypes.Length; ic++)
            {
                // Both sides are upper-cased, so "2ddouble" matches "2DDouble". A null strName
                // throws.
                if (strName.ToUpper() == m_strDataTypes[ic].ToUpper())
                {
                    return eAnalysisERROR.SUCCESS;
                }
            }
            return eAnalysisERROR.ALG_INVALID_PARAMETER;
        }

        public static eAnalysisERROR CreateData(string strDataType, ref ZenrevioData_base obj, ArrayList pars, string strName)
        {
            // An existing obj is left as it is and SUCCESS is returned without calling Init.
            // Whatever Init returns for a new object becomes this method's result.
            if (obj != null)
            {
                return eAnalysisERROR.SUCCESS;
            }
            if (strDataType == "1D2DBool")
            {
                obj = new C1D2DBool(pars);
            }
            else if (strDataType == "1D2DByte")
            {
                obj = new C1D2DByte(pars);
            }
            else if (strDataType == "1D2DInt")
            {
                obj = new C1D2DInt(pars);
            }
            else if (strDataType == "2D2DUshort")
            {
                obj = new C2D2DUshort(pars);
            }
            else if (strDataType == "2DDouble")
            {
                // These three measures, matched ignoring case, get a square grid whose side is the
                // larger of the first two size parameters, so pars (3, 5) becomes (5, 5). Other
                // 2DDouble measures use pars unchanged, and pars must start with two boxed ints
                // here.
                if (String.Compare(strName, "Ct2DThreshold", true) == 0
                    || String.Compare(strName, "AssayRange2DLowerBound", true) == 0
                    || String.Compare(strName, "AssayRange2DUpperBound", true) == 0)
                {
                    ArrayList parsNew = new ArrayList();
                    int number = Math.Max((int)pars[0], (int)pars[1]);
                    parsNew.Add(number);
                    parsNew.Add(number);
                    obj = new C2DDouble(parsNew);
                }
                else
                {
                    obj = new C2DDouble(pars);
                }
            }
            else if (strDataType == "1D2DDouble")
            {
                obj = new C1D2DDouble(pars);
            }
            else if (strDataType == "2D2DDouble")
            {
                obj = new C2D2DDouble(pars);
            }
            else if (strDataType == "2D2DBoxData")
            {
                obj = new C2D2DBoxData(pars);
            }
            else if (strDataType == "2DString")
            {
                obj = new C2DString(pars);
            }
            else if (strDataType == "1D2DString")
            {
                obj = new C1D2DString(pars);
            }
            else if (strDataType == "2DInt")
            {
                obj = new C2DInt(pars);
            }
            else if (strDataType == "1DString")
            {
                obj = new C1DString(pars);
            }
            else if (strDataType == "1DDouble")
            {
                obj = new C1DDouble(pars);
            }
            else if (strDataType == "1DInt")
            {
                obj = new C1DInt(pars);
            }
            else if (strDataType == "2DClusterModel")
            {
                obj = new C2DClusterModel(pars);
            }
            else if (strDataType == "2D2DTwoDyeBoxData")
            {
                obj = new C2D2DTwoDyeBoxData(pars);
            }
            else if (strDataType == "2DCalibrationModel")
            {
                obj = new C2DCalibrationModel(pars);
            }
            else if (strDataType == "2DBool")
            {
                obj = new C2DBool(pars);
            }
            else if (strDataType == "1D1DDouble")
            {
                obj = new C1D1DDouble(pars);
            }
            else if (strDataType == "1D1DInt")
            {
                obj = new C1D1DInt(pars);
            }
            else
            {
                // An unknown type name returns here and leaves obj null.
                return eAnalysisERROR.ALG_INVALID_PARAMETER;
            }
            obj.MeasureName = strName;
            return obj.Init();
        }

        /// <summary>
        /// Reports whether slot ic of obj is non-null. obj must be of the class that matches
        /// strDataType, or the cast throws.
        /// </summary>
        public static bool IsDataObjectAvailable(string strDataType, ZenrevioData_base obj, int ic)
        {
            if (strDataType == "1D2DBool")
            {
                return(!((((C1D2DBool)obj).m_data[ic] == null)));
            }
            else if (strDataType == "1D2DByte")
            {
                return(!((((C1D2DByte)obj).m_data[ic] == null)));
            }
            else if (strDataType == "1D2DInt")
            {
                return(!((((C1D2DInt)obj).m_data[ic] == null )));
            }
            else if (strDataType == "2D2DUshort")
            {
                // Types holding a two-level grid are checked only in row 0, at column ic.
                return(!((((C2D2DUshort)obj).m_data[0,ic] == null )));
            }
            else if (strDataType == "1D2DDouble")
            {
                return(!((((C1D2DDouble)obj).m_data[ic] == null )));
            }
            else if (strDataType == "2D2DDouble")
            {
                return(!((((C2D2DDouble)obj).m_data[0,ic] == null)));
            }
            else if (strDataType == "2D2DBoxData")
            {
                return(!((((C2D2DBoxData)obj).m_data[0,ic] == null)));
            }
            else if (strDataType == "1D2DString")
            {
                return(!((((C1D2DString)obj).m_data[ic] == null)));
            }
            else if (strDataType == "2DClusterModel")
            {
                return(!((((C2DClusterModel)obj).m_data[ic] == null)));
            }
            else if (strDataType == "2D2DTwoDyeBoxData")
            {
                return(!((((C2D2DTwoDyeBoxData)obj).m_data[0, ic] == null)));
            }
            else if (strDataType == "2DCalibrationModel")
            {
                return(!((((C2DCalibrationModel)obj).m_data[ic] == null)));
            }
            else if (strDataType == "1D1DDouble")
            {
                return(!((((C1D1DDouble)obj).m_data[ic] == null)));
            }
            if (strDataType == "1D1DInt")
            {
                return (!(((C1D1DInt)obj).m_data[ic] == null));
            }
            // Types with no branch above, such as 2DDouble, 1DInt and 2DBool, and any unknown
            // name, are always reported available.
            return true;
        }
    }
}
