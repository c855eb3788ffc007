/*
 * Tells whether a closure runs Lua code or a C# function.
 */
namespace UniLua
{
    public enum ClosureType
    {
        LUA = 0,
        CSHARP
    }
}
