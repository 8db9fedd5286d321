// The host's builder of the "Loading" scene: the splash that opens the Lobby.
using TMPro;
using UnityEngine;

public static class LoadingScene
{
    #region Build

    public static void Build()
    {
        SceneKit.Camera("MainCamera");
        Canvas canvas = SceneKit.Canvas();

        SceneKit.Add<CLoading>("Loading");
        SceneKit.Add<CGameSparkManager>("GameSparkManager");

        TextMeshProUGUI waitText = SceneKit.Tmp("WaitText", canvas.gameObject, ".");
        CDotsAnim dots = waitText.gameObject.AddComponent<CDotsAnim>();
        dots.DotsText = waitText;
    }

    #endregion
}
