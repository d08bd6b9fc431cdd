namespace GoogleMobileAds.Api.Mediation.Vungle {
  // Extra parameters that are used as a Mediation Extra for the Vungle AdNetwork
  // with AdMob's Interstitial ad.
  public class VungleInterstitialMediationExtras : VungleMediationExtras {
    // Android-specific class name of the Unity mediation helper builder object.
    public override string AndroidMediationExtraBuilderClassName {
      get {
        // The joined string must exactly match the Java builder class name, package included.
        return "com.google.unity.mediation.vungle." +
               "VungleUnityInterstitialExtrasBuilder";
      }
    }
  }
}
