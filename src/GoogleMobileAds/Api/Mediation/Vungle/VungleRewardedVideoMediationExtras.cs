namespace GoogleMobileAds.Api.Mediation.Vungle {

  // Extra parameters that are used as a Mediation Extra for the Vungle AdNetwork
  // with AdMob's Rewarded Video ad.
  public class VungleRewardedVideoMediationExtras : VungleMediationExtras {
    // Android-specific class name of the Unity mediation helper builder object.
    public override string AndroidMediationExtraBuilderClassName {
      get {
        // The two literals join into one fully qualified Java class name, which must match the
        // Android builder exactly.
        return "com.google.unity.mediation.vungle." +
               "VungleUnityRewardedVideoExtrasBuilder";
      }
    }

  }
}
