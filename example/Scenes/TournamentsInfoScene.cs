// The host's builder of the "TournamentsInfo" scene: what the engine's scene file and inspector hold for
// the tournament info page (player panel, players, duration, entry cost, the prize-per-rank panel prefab
// and its scroll list, Play and Back). Art is blank placeholders.
using UnityEngine;
using UnityEngine.UI;

public static class TournamentsInfoScene
{
    #region Public Methods

    public static void Build()
    {
        SceneKit.Camera("MainCamera");
        // Build needs the canvas object first, because every panel, text, scroll list and button
        // below is parented to it.
        GameObject Ui = SceneKit.Canvas().gameObject;

        GameObject InfoObject = SceneKit.Make("TournamentInfo", Ui);
        InfoObject.AddComponent<AudioSource>();
        // CTournamentInfo is created before any field is set or any button is bound, because the
        // fields below are written on it and the buttons take its methods as handlers.
        CTournamentInfo Info = InfoObject.AddComponent<CTournamentInfo>();

        GameObject UserPanel = SceneKit.Make("UserPanel", Ui);
        Info.UserAvatarImage = SceneKit.Image("UserAvatarImage", UserPanel);
        Info.UserAvatarImage.sprite = SceneKit.Sprite("DefaultAvatar");
        Info.UserNameTextBg = SceneKit.Text("UserNameTextBg", UserPanel);
        Info.UserNameText = SceneKit.Text("UserNameText", UserPanel);
        Info.UserCreditsText = SceneKit.Tmp("UserCreditsText", UserPanel);

        // Only the value texts are stored on Info. The three labels get fixed words here and are
        // never referenced again.
        SceneKit.Tmp("PlayersLabel", Ui, "Players");
        Info.TournamentPlayerCountText = SceneKit.Tmp("TournamentPlayerCountText", Ui);
        SceneKit.Tmp("DurationLabel", Ui, "Duration");
        Info.TournamentDurationText = SceneKit.Tmp("TournamentDurationText", Ui);
        SceneKit.Tmp("EntryCostLabel", Ui, "Entry cost");
        Info.TournamentEntryCostText = SceneKit.Tmp("TournamentEntryCostText", Ui);

        // The prize panel template is built apart from the canvas and handed over as a typed
        // component. The scroll list that will show copies of it is a separate object.
        Info.PrizePoolPanelBase = MakePrizePoolPanelPrefab();
        Info.PrizePoolPage = SceneKit.Scroll("PrizePoolPage", Ui);

        Info.NotEnoughCreditPanel = SceneKit.Make("NotEnoughCreditPanel", Ui);
        // The text is made inside the panel before the panel is switched off, so hiding the panel
        // hides its text too.
        SceneKit.Tmp("NotEnoughCreditText", Info.NotEnoughCreditPanel, "Not enough credits");
        Info.NotEnoughCreditPanel.SetActive(false);

        Info.ButtonClick = SceneKit.Clip("ButtonClick", 0.2f);
        Info.BackClose = SceneKit.Clip("BackClose", 0.3f);

        // Both buttons take Info's methods as handlers, so they only work because Info already
        // exists here.
        SceneKit.Button("PlayButton", Ui, Info.OnPlayButtonClick);
        SceneKit.Button("BackButton", Ui, Info.OnExitButtonCkick);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Builds the prize-per-rank template: a root with an Image, a CPrizePoolPanel and two text
    /// children wired to it. It returns the component rather than the GameObject, so the caller
    /// keeps a typed reference.
    /// </summary>
    private static CPrizePoolPanel MakePrizePoolPanelPrefab()
    {
        GameObject Root = SceneKit.Make("PrizePoolPanel");
        Root.AddComponent<Image>().sprite = SceneKit.Sprite("PrizePoolPanel");
        CPrizePoolPanel Panel = Root.AddComponent<CPrizePoolPanel>();
        Panel.RankText = SceneKit.Text("RankText", Root);
        Panel.PrizePoolText = SceneKit.Text("PrizePoolText", Root);

        // MakePrefab comes last so the prefab already holds both text children and their bindings.
        Engine.MakePrefab(Root);
        return Panel;
    }

    #endregion
}
