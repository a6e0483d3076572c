// Stand-in for the StartApp ad plug-in: a plain stand-in of the ad service that prints the ad it
// would show. onBackPressed shows the ad that loadAd loaded and answers true, or false when none is.
using System;

namespace StartApp
{
    public static class StartAppWrapper
    {
        static bool loaded;

        public static void loadAd()
        {
            loaded = true;
        }

        public static void showAd() => Console.WriteLine("StartApp full-screen ad");

        public static bool onBackPressed(string objectName)
        {
            if (!loaded)
                return false;
            loaded = false;
            Console.WriteLine("StartApp ad on Back, for " + objectName);
            return true;
        }
    }
}
