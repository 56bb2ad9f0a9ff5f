/*
 * Adds camera identity strings and a list of defective image regions to the ImageInfo geometry,
 * plus overridable settings whose base versions return fixed defaults. The defect list and the
 * DefectivePixels text are marked NonSerialized, so after deserialization they are null.
 * InitDefectiveAreas must therefore run before DefectiveAreas is used on such an object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


namespace Pelmemex.VelnoRia.DataModel.Images
{
    [Serializable]
    public class CameraBase : ImageInfo
    {
        [NonSerialized()]
        private List<DefectiveAreaInfo> defectiveAreas = new List<DefectiveAreaInfo>();

        protected string m_ManufactureName;
        protected string m_ModelName;
        protected string m_SerialNo;

        private Point[] m_BadPixelsArray;
        [NonSerialized]
        protected string defectivePixels;

        public string ManufactureName
        {
            set { m_ManufactureName = value; }
            get { return m_ManufactureName; }
        }

        public string ModelName
        {
            set { m_ModelName = value; }
            get { return m_ModelName; }
        }

        public string SerialNo
        {
            set { m_SerialNo = value; }
            get { return m_SerialNo; }
        }

        public string DefectivePixels
        {
            set { defectivePixels = value; }
            get { return defectivePixels; }
        }

        public void InitDefectiveAreas()
        {
            defectiveAreas = new List<DefectiveAreaInfo>();
        }

        public List<DefectiveAreaInfo> DefectiveAreas
        {
            get { return defectiveAreas; }
        }

        /// <summary>
        /// These base versions ignore any assigned value and always return a fixed default: the
        /// origin, an empty extension or false. Setting one has an effect only in a subclass that
        /// overrides both accessors.
        /// </summary>
        public virtual PointF TopLeftOfROI
        {
            set { ; }
            get { return new PointF(0, 0); }
        }

        public virtual string ImageFileExtension
        {
            set { ; }
            get { return ""; }
        }

        public virtual bool OutputScanAttributeFile
        {
            set { ; }
            get { return false; }
        }

        public virtual string ScanAttributeFileExtension
        {
            set { ; }
            get { return ""; }
        }
    }
}
