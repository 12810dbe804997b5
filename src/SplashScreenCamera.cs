/*
 * Initializes the ad controller singleton, seeds Random, registers handlers and then requests an
 * interstitial ad. A loaded ad is shown at once; closing it or failing to load both lead to
 * Scene1, so the splash screen moves on either way.
 */
using UnityEngine;

public class SplashScreenCamera : MonoBehaviour {
  private const string MY_AD_UNIT_ID = "YOUR_AD_UNIT_ID";

  // Use this for initialization
  void Start () {
    Singletone<AndroidAdMobController>.instance.Init(MY_AD_UNIT_ID);
    Singletone<AndroidAdMobController>.instance.SetGender( GoogleGenger.Unknown );

    // Seeds Random from the clock, so each launch gets its own sequence.
    Random.seed = (int)System.DateTime.Now.Ticks;

    Singletone<AndroidAdMobController>.instance.addEventListener(
      "on_interstitial_ad_loaded", OnInterstisialsLoaded);

    Singletone<AndroidAdMobController>.instance.addEventListener(
      "on_interstitial_ad_closed", OnInterstisialsClosed);

    Singletone<AndroidAdMobController>.instance.addEventListener(
      "on_interstitial_ad_failed_loading", OnInterstisialsClosed);

    Singletone<AndroidAdMobController>.instance.LoadInterstitialAd();
  }

  void OnInterstisialsLoaded() {
    Singletone<AndroidAdMobController>.instance.ShowInterstitialAd();
  }

  void OnInterstisialsClosed() {
    // Change level
    Application.LoadLevel ("Scene1");
  }
}
