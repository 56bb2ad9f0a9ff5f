/*
 * Plain serializable data holder with four public string fields, each null until assigned.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class Element
    {
        #region Data members

        public string Name;
        public string ReferenceID;
        public string Barcode;
        public string Description;

        #endregion
    }
}
