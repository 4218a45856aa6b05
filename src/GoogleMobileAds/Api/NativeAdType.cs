/*
 * Native ad kinds; custom templates are the only kind declared.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The native ad types available.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate
    }
}
