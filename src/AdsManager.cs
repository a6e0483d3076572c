using UnityEngine;
using UnityEngine.Advertisements;
using System;
using GoogleMobileAds.Api;

/// <summary>
/// The scene's ad object, set up by a GameSetting; an ad whose switch is off is not shown.
/// </summary>
public class AdsManager : SingletonObject<AdsManager> {
	public enum REWARDSTATE {
		DONE,
		SKIP,
		CANCEL
	}

	public GameSetting setting;
	Action<REWARDSTATE> callbackUnityAds;

	public void SetCallbackUnityAds(Action<REWARDSTATE> callback) {
		callbackUnityAds = callback;
	}

	public void ShowInterstitial() {
		if (setting.isAdmobEnabled && setting.isInterstitialEnabled) {
#if UNITY_IOS
			InterstitialAd.Load (setting.iosInterstitialID).Show ();
#else
			InterstitialAd.Load (setting.androidInterstitialID).Show ();
#endif
		}
	}

	public void ShowPopupStartApp() {
		if (setting.isStartAppAdsEnable && setting.isFullScreenStartAppEnable) {
			StartApp.StartAppWrapper.showAd ();
		}
	}

	public void ShowRewardUnityADS() {
		if (setting.isUnityAdsEnabled) {
			Advertisement.Show ("rewardedVideo", new ShowOptions { resultCallback = OnUnityAdsResult });
		}
	}

	void OnUnityAdsResult(ShowResult result) {
		if (result == ShowResult.Finished) {
			callbackUnityAds (REWARDSTATE.DONE);
		} else if (result == ShowResult.Skipped) {
			callbackUnityAds (REWARDSTATE.SKIP);
		} else {
			callbackUnityAds (REWARDSTATE.CANCEL);
		}
	}
}
