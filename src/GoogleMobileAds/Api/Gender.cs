/*
 * User gender values, with Unknown as the default zero value.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the gender of the user.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
