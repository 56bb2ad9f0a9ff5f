/*
 * Script command IDs with consecutive hexadecimal values from 0xbb8 through 0xbbc.
 */
namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    public enum eScriptID
    {
        settemp = 0xbb8,
        setramp = 0xbb9,
        holdtemp = 0xbba,
        capture = 0xbbb,
        updatechiprunstatus = 0xbbc
    }
}
