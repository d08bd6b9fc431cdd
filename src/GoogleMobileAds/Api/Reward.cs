using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Amount is a double, so fractional reward amounts are not rounded here.
    /// </summary>
    public class Reward : System.EventArgs
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type{ get; set;}
        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        /// <value>The amount.</value>
        public double Amount{ get; set;}
    }
}
