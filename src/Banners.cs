/*
 * Adds a standard banner at the bottom and a 3D banner at the top on start, then draws a Back
 * button. The button or the Escape key removes both banners and then loads scene index 0.
 */
using UnityEngine;

public class Banners : MonoBehaviour 
{
    void Start() 
    {
        StartApp.StartAppWrapper.addBanner(StartApp.StartAppWrapper.BannerType.STANDARD, StartApp.StartAppWrapper.BannerPosition.BOTTOM);
        StartApp.StartAppWrapper.addBanner(StartApp.StartAppWrapper.BannerType.THREED, StartApp.StartAppWrapper.BannerPosition.TOP);
    }

    void OnGUI() 
    {
        // The button fills the middle fifth of the screen: at a height of 1000 the step is 200, so
        // it spans y 400 to 600 across the full width.
        int GUIStep = (Screen.height / 5);
        Rect position = new Rect(0.0f, 2 * GUIStep, Screen.width, GUIStep);
        GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            buttonStyle.fontSize = Screen.width / 12;
        }
        else
        {
            buttonStyle.fontSize = Screen.height / 12;
        }

            if (GUI.Button(position, "Back", buttonStyle) || Input.GetKeyUp(KeyCode.Escape))
        {
            StartApp.StartAppWrapper.removeBanner(StartApp.StartAppWrapper.BannerPosition.TOP);
            StartApp.StartAppWrapper.removeBanner(StartApp.StartAppWrapper.BannerPosition.BOTTOM);
            Application.LoadLevel(0);
        }
    }
}
