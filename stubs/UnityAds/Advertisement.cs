// Stand-in for Unity Ads (UnityEngine.Advertisements): a plain stand-in of the ad service that
// prints the video it would show and reports it watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("Unity Ads video " + placementId + ", watched to the end");
            options.resultCallback(ShowResult.Finished);
        }
    }
}
