namespace AnimationOrTween
{
    // What to do when your triggers don't apply
    public enum DisableCondition
    {
        /// <summary>
        /// Signed like Direction: the reverse case is -1, forward is 1 and no disabling is 0.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}
