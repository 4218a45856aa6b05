/*
 * Where an ad sits on screen: the top or bottom edge, or a corner.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Ad position values.
    /// </summary>
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
