/*
 * Event arguments carrying a single settable message string.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public String Message { get; set; }
    }
}
