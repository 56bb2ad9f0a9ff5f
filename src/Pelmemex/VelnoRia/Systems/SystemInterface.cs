/*
 * Names the emission and excitation filters, image types, filter kinds and monitor input kinds,
 * and describes an image type as a name plus the excitation and emission filter records it uses.
 */
using System;

namespace Pelmemex.VelnoRia.Systems
{
	// Emission Filter Types
	public enum eEmFilters
	{
		ROX_645_75,
		VIC_570_30,
		FAM_525_25,
		Filter4,
		Filter5,
	};

	// Excitation Filter Types
	public enum eExFilters
	{
		ROX_580_25,
		VIC_530_20,
		FAM_485_20,
		ROX_DIM10X_580_25_OD1,
		VIC_DIM10X_530_20_OD1,
		FAM_DIM10X_485_20_OD1,
		Filter7,
		Filter8,
		Filter9,
		Filter10,
	};

	// FIlter Type
	public enum eFilterType
	{
		/// <summary>
		/// The explicit values -1, 4 and 5 are not contiguous, so casting any other integer gives
		/// an unnamed value.
		/// </summary>
		UNKNOWN_FILTER_TYPE = -1,
		EMISSION_FILTER = 4,
		EXCITATION_FILTER = 5
	};
	// Filter Info Structure
	public struct FILTER_INFO
	{
		public string		FilterName;

		public string		FilterAlien;

		public Int32		FilterPosIdx;

		public eFilterType	FilterType;

		public double		ExposureTime;

		public double		WaveLength;
	};

	// Image Type Index
	public enum eImageTypeIndex
	{
        Ambient_Fluorescein,
        Ambient_Red,
        Dark,
        FAM,
        FAM_dim10X,
        ROX,
        ROX_dim10X,
        VIC,
        VIC_dim10X,
	};

	// Image Type Structure
	public struct IMAGE_TYPE
	{
		public string		ImageTypeName;

		/// <summary>
		/// FILTER_INFO is a struct, so IMAGE_TYPE holds both filter records inline and copies them
		/// on assignment.
		/// </summary>
		public FILTER_INFO	ExFilterInfo;

		public FILTER_INFO	EmFilterInfo;
	};

    public enum MonitorInputType
    {
        Temperature,
        Vacuum,
        Voltage,
    }
}
