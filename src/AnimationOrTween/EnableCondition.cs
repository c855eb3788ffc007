namespace AnimationOrTween
{
    // What to do when your triggers don't apply
    public enum EnableCondition
    {
        /// <summary>
        /// DoNothing is zero, so it is the default value of an unset field.
        /// </summary>
        DoNothing = 0,
        EnableThenPlay = 1,
        IgnoreDisabledState = 2,
    }
}
