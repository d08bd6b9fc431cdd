/*
 * Event arguments type whose only payload is a settable message string.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message{get;set;}
    }
}
