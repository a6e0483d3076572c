using UnityEngine;

public class StartAppBackPlugin : MonoBehaviour
{


    // Use this for initialization
    void Start()
    {
        StartApp.StartAppWrapper.loadAd();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Passes this object's name to the ad plugin; quits only when it reports that it did
            // not handle Back.
            if (!StartApp.StartAppWrapper.onBackPressed(gameObject.name))
            {
                exit();
            }
        }
    }

    void exit()
    {
        Application.Quit();
    }
}
