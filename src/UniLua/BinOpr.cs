/*
 * Lua binary operators numbered from ADD = 0; the last member, NOBINOPR, means no operator.
 */
namespace UniLua
{
    public enum BinOpr
    {
        ADD = 0,
        SUB,
        MUL,
        DIV,
        MOD,
        POW,
        CONCAT,
        EQ,
        LT,
        LE,
        NE,
        GT,
        GE,
        AND,
        OR,
        NOBINOPR
    }
}
