namespace UAnimation
{
    /// <summary>
    /// How a tween maps its running time onto the 0..1 range: Normal and Clamp hold at the end
    /// (only Normal finishes the tween), Loop starts over, PingPong runs back and forth.
    /// </summary>
    public enum TweenMode
    {
        Normal,
        Loop,
        PingPong,
        Clamp,
    }
}
