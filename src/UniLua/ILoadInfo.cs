/*
 * Byte-by-byte input source with separate read and peek operations.
 */
namespace UniLua
{
    public interface ILoadInfo
    {
        int ReadByte();
        int PeekByte();
    }
}
