/*
 * Holds the acquisition details recorded for one image: the dye, the excitation and emission
 * filter names, the raw and normalized dose-meter readings, the temperature, the capture time, the
 * protocol segment, repeat and slice indexes, the exposure time and a data index. Every member is
 * a plain get/set pair except DataIndex, whose getter subtracts DataIndexOffset. The offset is the
 * only field excluded from serialization.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel.Images
{
    [Serializable]
    public class BMImage : ImageBase
    {
        private Dye m_DyeUsed;
        private string m_ExcitationFilter;
        private string m_EmissionFilter;
        private double m_DoseMeterReading;
        private double m_NormalizedDoseMeterReading;
        private double m_TC_Temperature;
        private DateTime m_CapturedTimeStamp;
        private int m_ProtocolSegmentIndex;
        private int m_ProtocolSegmentRepeatIndex;
        private int m_ProtocolSliceIndex;
        /// <summary>
        /// This field is not serialized, so a deserialized image has an offset of 0, and DataIndex
        /// returns the raw stored index until the offset is set again.
        /// </summary>
        [NonSerialized]
        private int m_DataIndexOffset;
        private int m_DataIndex;
        private double m_ExposureTime;

        public Dye DyeUsed
        {
            get { return m_DyeUsed; }
            set { m_DyeUsed = value; }
        }

        public string ExcitationFilter
        {
            get { return m_ExcitationFilter; }
            set { m_ExcitationFilter = value; }
        }

        public string EmissionFilter
        {
            get { return m_EmissionFilter; }
            set { m_EmissionFilter = value; }
        }

        public double DoseMeterReading
        {
            get { return m_DoseMeterReading; }
            set { m_DoseMeterReading = value; }
        }

        public double NormalizedDoseMeterReading
        {
            get { return m_NormalizedDoseMeterReading; }
            set { m_NormalizedDoseMeterReading = value; }
        }

        public double TC_Temperature
        {
            get { return m_TC_Temperature; }
            set { m_TC_Temperature = value; }
        }

        public DateTime CapturedTimeStamp
        {
            get { return m_CapturedTimeStamp; }
            set { m_CapturedTimeStamp = value; }
        }

        public int ProtocolSegmentIndex
        {
            get { return m_ProtocolSegmentIndex; }
            set { m_ProtocolSegmentIndex = value; }
        }

        public int ProtocolSegmentRepeatIndex
        {
            get { return m_ProtocolSegmentRepeatIndex; }
            set { m_ProtocolSegmentRepeatIndex = value; }
        }

        public int ProtocolSliceIndex
        {
            get { return m_ProtocolSliceIndex; }
            set { m_ProtocolSliceIndex = value; }
        }

        public int DataIndexOffset
        {
            get { return m_DataIndexOffset; }
            set { m_DataIndexOffset = value; }
        }

        public int DataIndex
        {
            get
            {
                // The offset is subtracted only when both values are positive. For example, a
                // stored 10 with offset 3 reads as 7, and a stored 0 or an offset of 0 reads back
                // unchanged. The setter stores the raw value, so setting 7 with offset 3 reads
                // back as 4. A stored 2 with offset 5 reads as -3.
                if (m_DataIndex > 0 && m_DataIndexOffset > 0)
                    return m_DataIndex - m_DataIndexOffset;
                return m_DataIndex;
            }
            set { m_DataIndex = value; }
        }

        public double ExposureTime
        {
            get { return m_ExposureTime; }
            set { m_ExposureTime = value; }
        }
    }
}
