// The host's builder of the "TournamentsMenu" scene: what the engine's scene file and inspector hold for
// the tournaments menu (player panel, one toggle per tournament type in one toggle group and one page per
// type, the entry-cost plank prefab with its buttons bound inside it, History and Back). Art is blank
// placeholders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class TournamentsMenuScene
{
    #region Constants

    /// <summary>
    /// The loop below builds exactly this many toggles and pages. Toggle i and page i land at the
    /// same index in their two lists.
    /// </summary>
    private const int TournamentTypesCount = 4;

    #endregion

    #region Public Methods

    public static void Build()
    {
        SceneKit.Camera("MainCamera");
        GameObject Ui = SceneKit.Canvas().gameObject;

        GameObject MenuObject = SceneKit.Make("TournamentsMenu", Ui);
        MenuObject.AddComponent<AudioSource>();
        CTournamentsMenu Menu = MenuObject.AddComponent<CTournamentsMenu>();

        GameObject UserPanel = SceneKit.Make("UserPanel", Ui);
        Menu.UserAvatarImage = SceneKit.Image("UserAvatarImage", UserPanel);
        Menu.UserAvatarImage.sprite = SceneKit.Sprite("DefaultAvatar");
        Menu.UserNameTextBg = SceneKit.Text("UserNameTextBg", UserPanel);
        Menu.UserNameText = SceneKit.Text("UserNameText", UserPanel);
        Menu.UserCreditsText = SceneKit.Tmp("UserCreditsText", UserPanel);
        Menu.TournamentDescriptionText = SceneKit.Tmp("TournamentDescriptionText", Ui);

        // The two lists are created here, replacing whatever the component held, and are filled
        // only by the loop.
        Menu.TournamentTypeButtons = new List<Toggle>();
        Menu.TournamentPages = new List<RectTransform>();
        // Every toggle joins this one ToggleGroup, so at most one tournament type can be on at a
        // time.
        ToggleGroup TypeGroup = SceneKit.Add<ToggleGroup>("TournamentTypeGroup", Ui);
        for (int i = 0; i < TournamentTypesCount; i++)
        {
            Toggle TypeToggle = SceneKit.Toggle("TournamentToggle", Ui);
            // Each toggle starts off and hidden, leaving it to the menu component to show and
            // select the types it has.
            TypeToggle.isOn = false;
            TypeToggle.group = TypeGroup;
            TypeToggle.gameObject.SetActive(false);
            Menu.TournamentTypeButtons.Add(TypeToggle);

            // Page names count from 1 while list indexes count from 0: i = 0 gives
            // "TournamentPage1" at index 0, and i = 3 gives "TournamentPage4" at index 3.
            GameObject Page = SceneKit.Make("TournamentPage" + (i + 1), Ui);
            Page.SetActive(false);
            // The explicit cast throws if the page's transform is not a RectTransform, since the
            // list only holds that type.
            Menu.TournamentPages.Add((RectTransform)Page.transform);
        }

        Menu.TournamentPlayPlankBase = MakePlankPrefab();

        Menu.SelectMenu = SceneKit.Clip("SelectMenu", 0.2f);
        Menu.ButtonClick = SceneKit.Clip("ButtonClick", 0.2f);
        Menu.BackClose = SceneKit.Clip("BackClose", 0.3f);

        SceneKit.Button("HistoryButton", Ui, Menu.OnHistoryButtonClick);
        SceneKit.Button("BackButton", Ui, Menu.OnExitButtonClick);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Builds the entry-cost plank template. It carries its own AudioSource and click clip, and its
    /// three buttons are bound to the plank's own handlers rather than to the menu.
    /// </summary>
    private static CTournamentButton MakePlankPrefab()
    {
        GameObject Root = SceneKit.Make("TournamentPlank");
        Root.AddComponent<Image>().sprite = SceneKit.Sprite("TournamentPlank");
        Root.AddComponent<AudioSource>();
        CTournamentButton Plank = Root.AddComponent<CTournamentButton>();

        Plank.NameText = SceneKit.Text("PlankNameText", Root);
        Plank.EntryCostText = SceneKit.Text("PlankEntryCostText", Root);
        Plank.PrizePoolText = SceneKit.Text("PlankPrizePoolText", Root);
        Plank.PlayButton = SceneKit.Button("PlayButton", Root, Plank.OnPlayButtonClick);
        Plank.RePlayButton = SceneKit.Button("RePlayButton", Root, Plank.OnRePlayButtonClick);
        Plank.RePlayTimeText = SceneKit.Text("RePlayTimeText", Root);
        Plank.GetCreditsButton = SceneKit.Button("GetCreditsButton", Root, Plank.OnGetCregitsButtonClick);
        Plank.ButtonClick = SceneKit.Clip("PlankButtonClick", 0.2f);

        // Replay, replay time and get credits start hidden, so a fresh plank shows only Play. They
        // are switched off before MakePrefab, so the prefab keeps them inactive.
        Plank.RePlayButton.gameObject.SetActive(false);
        Plank.RePlayTimeText.gameObject.SetActive(false);
        Plank.GetCreditsButton.gameObject.SetActive(false);

        // MakePrefab runs after all children, bindings and visibility are set, so every copy
        // starts in that state.
        Engine.MakePrefab(Root);
        return Plank;
    }

    #endregion
}
