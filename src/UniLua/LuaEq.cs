namespace UniLua
{
    /// <summary>
    /// Comparison kinds: equality, less-than and less-or-equal, numbered 0 to 2.
    /// </summary>
    public enum LuaEq
    {
        LUA_OPEQ = 0,
        LUA_OPLT = 1,
        LUA_OPLE = 2
    }
}
