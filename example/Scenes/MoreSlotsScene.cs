// The host's builder of the "MoreSlots" scene: the other slots' pictures with Prev/Next/Download/Back.
using UnityEngine;
using UnityEngine.UI;

public static class MoreSlotsScene
{
    #region Build

    public static void Build()
    {
        SceneKit.Camera("MainCamera");
        GameObject canvas = SceneKit.Canvas().gameObject;

        GameObject moreSlotsObject = SceneKit.Make("MoreSlots");
        CMoreSlots moreSlots = moreSlotsObject.AddComponent<CMoreSlots>();
        moreSlotsObject.AddComponent<AudioSource>();

        moreSlots.ButtonClick = SceneKit.Clip("ButtonClick");
        moreSlots.BackClose = SceneKit.Clip("BackClose");

        // Everything except Back is parented to this root, so setting the root's active state
        // shows or hides it all together while Back stays on the canvas.
        GameObject root = SceneKit.Make("RootMoreSlotObjects", canvas);
        moreSlots.RootMoreSlotObjects = root;
        // The wait text starts as "Loading...". The picture starts with no texture, which Show
        // prints as image none.
        moreSlots.WaitTextObject = SceneKit.Tmp("WaitText", root, "Loading...").gameObject;
        moreSlots.ShowNumCurrentSlotText = SceneKit.Tmp("NumCurrentSlotText", root);
        moreSlots.SelSlotNameText = SceneKit.Tmp("SlotNameText", root);
        moreSlots.ScreenSlotImage = SceneKit.Add<RawImage>("ScreenSlotImage", root);
        moreSlots.HistoryPage = SceneKit.Scroll("HistoryPage", root);

        moreSlots.PrevButton = SceneKit.Button("PrevButton", root, moreSlots.OnPrevButtonClick);
        moreSlots.NextButton = SceneKit.Button("NextButton", root, moreSlots.OnNextButtonClick);
        moreSlots.DownloadButton = SceneKit.Button("DownloadButton", root, moreSlots.OnDownloadButtonClick);
        SceneKit.Button("BackButton", canvas, moreSlots.OnExitButtonClick);
    }

    #endregion
}
