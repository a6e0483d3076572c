// Stand-in for the Google Mobile Ads (AdMob) plug-in: a plain stand-in of the ad service that
// prints the ad it would show.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class InterstitialAd
    {
        readonly string adUnitId;

        InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public static InterstitialAd Load(string adUnitId) => new InterstitialAd(adUnitId);

        public void Show() => Console.WriteLine("AdMob interstitial " + adUnitId);
    }
}
