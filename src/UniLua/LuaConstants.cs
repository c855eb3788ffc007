/*
 * Reference sentinels: LUA_NOREF (-2) means no reference, and LUA_REFNIL (-1) a nil reference.
 */
namespace UniLua
{
    public static class LuaConstants
    {
        public const int LUA_NOREF = -2;
        public const int LUA_REFNIL = -1;
    }

}
