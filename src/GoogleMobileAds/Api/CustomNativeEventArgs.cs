/*
 * Event arguments type whose only payload is a settable CustomNativeTemplateAd reference.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class CustomNativeEventArgs : EventArgs
    {
        public CustomNativeTemplateAd nativeAd {get;set;}
    }
}
