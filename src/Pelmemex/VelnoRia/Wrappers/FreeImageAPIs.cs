using System;
using System.Runtime.InteropServices;           // DllImport
using System.Text;                              // StringBuilder
using System.Globalization;                     // string format
using System.IO;

namespace Pelmemex.VelnoRia.Wrappers
{
  public partial class FreeImageAPIs
  {
    public static string TagEP1;
    public static string TagMedianFilter;

    private static object syncObject = new object();  // Synchronization object
    unsafe private static sbyte* TagDelimiter;        // the delimiter which separates the tags in the tag string
    #region Public Functions
    /// <summary>
    /// Checks if the String TagValue value is delimited by TagDelimited in a file. If yes it returns TRUE else False
    /// </summary>
    /// <param name="pFileName">File name of the image file.</param>
    /// <param name="TagValue">Tag value to look for.</param>
    /// <returns>TRUE if the tag value is found in the file's tags else FALSE.</returns>
    unsafe public static bool ImageFileTagExist(string pFileName, string TagValue)
    {
      int Index;
      string[] TagString;
      string Tag = null;
      char[] TagDel = null;

      // A null or empty tag value returns false without reading the file.
      if (TagValue != null && TagValue.Length > 0)
      {
        if (GetImageFileTag(pFileName, ref Tag))
        {
          // No tags just return
          if (Tag == null || Tag.Length == 0)
            return false;

          // Each character of the null-terminated delimiter becomes its own separator, so a
          // multi-character delimiter splits on any one of its characters.
          string TagD = new string(TagDelimiter);
          TagDel = TagD.ToCharArray();
          // Adjacent delimiters leave empty entries, which never match because the tag value is
          // non-empty.
          TagString = Tag.Split(TagDel);

          if (TagString != null && TagString.Length > 0)
          {
            int TagCount = TagString.Length;
            if (TagCount > 0)
            {
              for (Index = 0; Index < TagCount; Index++)
              {
                // CompareTo uses current-culture rules, not ordinal comparison.
                if (TagValue.CompareTo(TagString[Index]) == 0)
                  return true;
              }
              return false;
            }
            else
            {
              return false;
            }
          }
          return false;
        }
      }
      return false;
    }
    #endregion
  }

}
