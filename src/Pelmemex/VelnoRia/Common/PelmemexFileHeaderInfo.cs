/*
 * Names for configuration XML. CXMLParser turns these enum members into element and attribute
 * names with ToString, so renaming a member changes the name searched for in files. ReadHeaderInfo
 * uses Info and SystemID through Comment to fill PelmemexXmlHeaderInfo.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable()]
    public enum PELMEMEX_XML_ATTRIBUTES
    {
        SystemID,
        Company,
        Doc_Name,
        Purpose,
        Created_Date,
        Created_By,
        Modified_Date,
        Modified_By,
        File_Type,
        Version,
        Comment,
        SimulationON,
        AutoFocusON,
        UseGridAlgorithm,
    };

    [Serializable()]
    public enum PELMEMEX_XML_ELEMENTS
    {
        Info,
        Simulation,
        AutoFocus,
        Instruments,
        Image,
        Focus_Wavelength_Offsets,
        Monitor,
    };
    /// <summary>
    /// The attributes of the &lt;Info&gt; header element of a configuration XML (see
    /// CXMLParser.ReadHeaderInfo); unread attributes stay null.
    /// </summary>
    [Serializable()]
    public class PelmemexXmlHeaderInfo
    {
        public string SystemID;
        public string Company;
        public string Doc_Name;
        public string Purpose;
        public string Created_Date;
        public string Created_By;
        public string Modified_Date;
        /// <summary>
        /// Filled from the Modified_By attribute; only the field name differs in case.
        /// </summary>
        public string Modified_by;
        public string File_Type;
        public string Version;
        public string Comment;
    }
}
