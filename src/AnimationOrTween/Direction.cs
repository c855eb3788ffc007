namespace AnimationOrTween
{
    // Direction that the tween should animate in
    public enum Direction
    {
        /// <summary>
        /// Values are -1, 0 and 1, so Reverse and Forward are negatives of each other and Toggle is
        /// zero.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
