/*
 * Fixed interpreter limits, including caps on upvalues, nested C calls and stack slots.
 */
namespace UniLua
{
    public static class LuaLimits
    {
        public const int MAX_INT = 2147483645;
        public const int MAXUPVAL = 255;
        public const int LUAI_MAXCCALLS = 200;
        public const int MAXSTACK = 250;
    }
}
