namespace UniLua
{
    /// <summary>
    /// Debug hook callback that receives the Lua state and a LuaDebug record.
    /// </summary>
    public delegate void LuaHookDelegate(ILuaState lua, LuaDebug ar);
}
