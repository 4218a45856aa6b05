namespace UAnimation
{
    /// <summary>
    /// Whether a position is added to the object's current local position (Relative) or used as
    /// it is (Absoultely).
    /// </summary>
    public enum RelativeMode
    {
        Relative,
        Absoultely,
    }
}
