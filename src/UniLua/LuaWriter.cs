/*
 * Dump output callback that takes a byte range and reports OK or ERROR as a DumpStatus.
 */
namespace UniLua
{
    public delegate DumpStatus LuaWriter(byte[] bytes, int start, int length);

    public enum DumpStatus
    {
        OK = 0,
        ERROR
    }
}
