namespace BelnoTec.Utils
{
    /// <summary>
    /// Gizmo mode enum
    ///</summary>

    public enum GizmoMode
    {
        /// <summary>
        /// Position is zero, so it is the default for an unset field.
        /// </summary>
        Position,
        Rotation,
    }
}
