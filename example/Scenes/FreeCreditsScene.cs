// The host's builder of the "FreeCredits" scene: hourly bonus, fortune wheel, video and offer placements.
using UnityEngine;

public static class FreeCreditsScene
{
    #region Build

    public static void Build()
    {
        SceneKit.Camera("MainCamera");
        GameObject canvas = SceneKit.Canvas().gameObject;

        // The whole-screen object: its collider takes the tap that closes a shown panel.
        GameObject freeCreditsObject = SceneKit.Make("FreeCredits");
        CFreeCredits freeCredits = freeCreditsObject.AddComponent<CFreeCredits>();
        freeCreditsObject.AddComponent<AudioSource>();
        freeCreditsObject.AddComponent<BoxCollider2D>();

        // GainCreditsTime and ShowDebugText are set on the component here, replacing whatever
        // values it starts with.
        freeCredits.GainCreditsTime = 0.05f;
        freeCredits.ButtonClick = SceneKit.Clip("ButtonClick");
        freeCredits.BackClose = SceneKit.Clip("BackClose");

        freeCredits.CreditsText = SceneKit.Tmp("CreditsText", canvas);

        freeCredits.FortuneWheelButton = SceneKit.Button("FortuneWheelButton", canvas, freeCredits.OnFortuneWheelButtonClick);
        // Each timer text is a child of its button, so hiding a button also hides its timer.
        freeCredits.FortuneWheelTimeText = SceneKit.Text("FortuneWheelTimeText", freeCredits.FortuneWheelButton.gameObject);
        freeCredits.EveryHourButton = SceneKit.Button("EveryHourButton", canvas, freeCredits.OnEveryHourButtonClick);
        freeCredits.EveryHourTimeText = SceneKit.Text("EveryHourTimeText", freeCredits.EveryHourButton.gameObject);
        // Watch, GetOffer and Back are only wired to their handlers; the component keeps no
        // reference to them.
        SceneKit.Button("WatchButton", canvas, freeCredits.OnWatchButtonClick);
        SceneKit.Button("GetOfferButton", canvas, freeCredits.OnGetOfferButtonClick);
        SceneKit.Button("BackButton", canvas, freeCredits.OnExitButtonClick);

        freeCredits.DebugText = SceneKit.Text("DebugText", canvas);
        freeCredits.ShowDebugText = false;

        // Five message panels are built by Panel, and each starts hidden.
        freeCredits.LoadingPanel = Panel("LoadingPanel", canvas, "Loading...");
        freeCredits.FailurePanel = Panel("FailurePanel", canvas, "Something went wrong. Try again later.");
        freeCredits.NotAvaiblePanel = Panel("NotAvaiblePanel", canvas, "Nothing available now. Try again later.");
        freeCredits.SuccessfulPane = Panel("SuccessfulPane", canvas, "Thank you! Your credits are on the way.");
        freeCredits.NoInternetPanel = Panel("NoInternetPanel", canvas, "No internet connection.");
    }

    /// <summary>
    /// Builds an image object with a child text named after it plus "Text", for example
    /// LoadingPanel and LoadingPanelText. The panel is left inactive, so Show skips both until it
    /// is activated.
    /// </summary>
    private static GameObject Panel(string _Name, GameObject _Parent, string _Message)
    {
        GameObject panel = SceneKit.Image(_Name, _Parent).gameObject;
        SceneKit.Text(_Name + "Text", panel, _Message);
        panel.SetActive(false);
        return panel;
    }

    #endregion
}
