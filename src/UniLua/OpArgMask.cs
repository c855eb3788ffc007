namespace UniLua
{
    internal enum OpArgMask
    {
        /// <summary>
        /// Ordered by what the argument may hold, from unused up to constant.
        /// </summary>
        OpArgN = 0,  /* argument is not used */
        OpArgU = 1,  /* argument is used */
        OpArgR = 2,  /* argument is a register or a jump offset */
        OpArgK = 3   /* argument is a constant or register/constant */
    }
}
