/*
 * Stores ad-network settings as an editable asset: on/off flags, banner positions and per-platform
 * IDs for Admob and StartApp, plus Unity Ads flags. Its one method, GenCodeStartApp, reads
 * startAppAndroidID and writes it into a text file under Assets/Resources. Apart from that method,
 * the class only holds values.
 */
using UnityEngine;
using System.IO;
using GoogleMobileAds.Api;

/// <summary>
/// Adds an "ADS_Ranking" entry to the Create menu that makes a "GameSetting" asset in the editor.
/// </summary>
[CreateAssetMenu(fileName = "GameSetting", menuName = "ADS_Ranking", order = 1)]
public class GameSetting : ScriptableObject
{
    //Admob
    [Header("Admob")]
    public bool isAdmobEnabled = false;





    public string objectName = "GameSetting";

    public bool isBannerEnabled = true;
    public bool isInterstitialEnabled = true;
    public bool isRewardedEnabled = true;
    public bool isTestDevice = true;

    public AdPosition bannerPosition = AdPosition.Bottom;


    public string androidBannerID = "_ANDROID_BANNER_ID_";
    public string androidInterstitialID = "_ANDROID_INTERSTITIAL_ID_";
    public string androidRewardedID = "_ANDROID_REWARDED_ID_";


    public string iosBannerID = "_IOS_BANNER_ID_";
    public string iosInterstitialID = "_IOS_INTERSTITIAL_ID_";
    public string iosRewardedID = "_IOS_REWARDED_ID_";



    //StartApp

    [Header("StartApp")]
    public bool isStartAppAdsEnable = false;

    public string startAppAndroidID = "_START_APP_ANDROID_APP_ID_";
    public string startAppIOSID = "_START_APP_IOS_APP_ID_";

    public bool isBannerStartAppEnable = true;
    public bool isFullScreenStartAppEnable = true;
    public bool isSplashStartAppEnable = true;

    /// <summary>
    /// The StartApp banner position also uses the Admob AdPosition type.
    /// </summary>
    public AdPosition bannerStartAppPosition = AdPosition.Bottom;


    public string androidProjectID = "_ANDROID_PROJECT_ID_";
    public string iosProjectID = "_IOS_PROJECT_ID_";

    //UnityAds
    [Header("UnityAds")]
    public bool isUnityAdsEnabled = false;
    public bool isTestMode = false;




    public void GenCodeStartApp()
    {
        // The Resources folder must already exist, or File.WriteAllText throws
        // DirectoryNotFoundException.
        string path = Application.dataPath + "/Resources/StartAppData.txt";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        // Writes two lines, "applicationId=" followed by the Android StartApp ID, then
        // "returnAds=true"; the iOS ID is not written.
        File.WriteAllText(path, "applicationId=" + startAppAndroidID + "\nreturnAds=true");
        Debug.Log("Done Generation Code StartApp!");
    }
}
