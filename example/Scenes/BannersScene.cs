// The host's builder of the "Banners" scene: the ad SDK's banner sample with its IMGUI Back button.
using UnityEngine;

public static class BannersScene
{
    #region Build

    public static void Build()
    {
        SceneKit.Camera("MainCamera");
        SceneKit.Add<Banners>("Banners");
    }

    #endregion
}
