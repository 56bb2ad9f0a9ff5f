/*
 * Serializable holder for a color scheme and an application template; both are optional, so
 * streams lacking either still load with that field null.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Formatters.Binary; 
using System.Runtime.Serialization.Formatters;


namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class DAAppData
    {
        [OptionalField]
        public ColorLookupScheme ColorScheme;
        [OptionalField]
        public ApplicationTemplate AppTemplate;
     
       
    }
}
