/*
 * C# function callable from Lua; it returns the number of results it pushed.
 */
namespace UniLua
{
    public delegate int CSharpFunctionDelegate(ILuaState state);
}
