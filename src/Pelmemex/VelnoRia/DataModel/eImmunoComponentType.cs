/*
 * Serializable immuno component kinds numbered 0 to 5, each with a Description; only SourceWell's
 * text, Source Well, differs from its name.
 */
namespace Pelmemex.VelnoRia.DataModel
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    [Serializable]
    public enum eImmunoComponentType
    {
        [Description("Blank")]
        Blank = 0,
        [Description("Capture")]
        Capture = 1,
        [Description("Detection")]
        Detection = 2,
        [Description("Antigen")]
        Antigen = 3,
        /// <summary>
        /// Unknown is 4 here but 3 in eImmunoReagentType, so values do not carry over between the
        /// two enums.
        /// </summary>
        [Description("Unknown")]
        Unknown = 4,
        [Description("Source Well")]
        SourceWell = 5
    }
}
