// The host's builder of the "TournamentsHistory" scene: what the engine's scene file and inspector hold
// for the tournament history (player panel, the match panel prefab with its Take button bound inside it,
// the scroll list, clips, Back). Art is blank placeholders.
using UnityEngine;
using UnityEngine.UI;

public static class TournamentsHistoryScene
{
    #region Public Methods

    public static void Build()
    {
        SceneKit.Camera("MainCamera");
        GameObject Ui = SceneKit.Canvas().gameObject;

        GameObject HistoryObject = SceneKit.Make("TournamentHistory", Ui);
        HistoryObject.AddComponent<AudioSource>();
        CTournamentHistory History = HistoryObject.AddComponent<CTournamentHistory>();

        GameObject UserPanel = SceneKit.Make("UserPanel", Ui);
        History.UserAvatarImage = SceneKit.Image("UserAvatarImage", UserPanel);
        History.UserAvatarImage.sprite = SceneKit.Sprite("DefaultAvatar");
        History.UserNameTextBg = SceneKit.Text("UserNameTextBg", UserPanel);
        History.UserNameText = SceneKit.Text("UserNameText", UserPanel);
        History.UserCreditsText = SceneKit.Tmp("UserCreditsText", UserPanel);

        History.HistoryPanelBase = MakeHistoryPanelPrefab();
        History.HistoryPage = SceneKit.Scroll("HistoryPage", Ui);

        History.BackClose = SceneKit.Clip("BackClose", 0.3f);
        History.Take = SceneKit.Clip("Take", 0.8f);

        SceneKit.Button("BackButton", Ui, History.OnExitButtonCkick);
    }

    #endregion

    #region Private Methods

    private static CTournamentHistoryPanel MakeHistoryPanelPrefab()
    {
        GameObject Root = SceneKit.Make("HistoryPanel");
        Root.AddComponent<Image>().sprite = SceneKit.Sprite("HistoryPanel");
        CTournamentHistoryPanel Panel = Root.AddComponent<CTournamentHistoryPanel>();
        Panel.NmeText = SceneKit.Text("NameText", Root);
        Panel.DateText = SceneKit.Text("DateText", Root);
        Panel.PlaceText = SceneKit.Text("PlaceText", Root);
        Panel.PrizeText = SceneKit.Text("PrizeText", Root);
        Panel.TakeButton = SceneKit.Button("TakeButton", Root, Panel.OnTakePrizeButtonClick);

        Engine.MakePrefab(Root);
        return Panel;
    }

    #endregion
}
