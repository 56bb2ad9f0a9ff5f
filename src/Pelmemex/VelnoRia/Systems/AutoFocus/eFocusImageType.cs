/*
 * Distinguishes coarse from fine focus images; CoarseFocusImage is 0 and FineFocusImage is 1.
 */
namespace Pelmemex.VelnoRia.Systems.AutoFocus
{
	public enum eFocusImageType
	{
		CoarseFocusImage,
		FineFocusImage,
	}
}
