// The host's builder of the "Lobby" scene: the main menu with its buttons, badges and lock panel.
using UnityEngine;
using UnityEngine.UI;

public static class LobbyScene
{
    #region Build

    public static void Build()
    {
        SceneKit.Camera("MainCamera");
        GameObject canvas = SceneKit.Canvas().gameObject;

        GameObject lobbyObject = SceneKit.Make("Lobby");
        CLobby lobby = lobbyObject.AddComponent<CLobby>();
        lobbyObject.AddComponent<AudioSource>();

        // The login manager and the analytics component each get their own root object and are
        // handed to the lobby.
        lobby.m_LoginManager = SceneKit.Add<LoginManager>("LoginManager");
        lobby.GoogleAnalytic = SceneKit.Add<GoogleAnalyticsV3>("GAv3");
        lobby.ButtonClick = SceneKit.Clip("ButtonClick");

        lobby.PlayButton = SceneKit.Button("PlayButton", canvas, lobby.PlayGame);
        lobby.TournamentButton = SceneKit.Button("TournamentsButton", canvas, lobby.Tournaments);
        lobby.FreeCreditsButton = SceneKit.Button("FreeCreditsButton", canvas, lobby.FreeCredits);
        lobby.LeaderboardButton = SceneKit.Button("LeaderboardButton", canvas, lobby.Leaderboard);
        lobby.MoreSlotsButton = SceneKit.Button("MoreSlotsButton", canvas, lobby.MoreSlots);
        lobby.ExitButton = SceneKit.Button("ExitButton", canvas, lobby.ExitGame);
        // The cheat button is wired to set credits but is not stored on the lobby.
        SceneKit.Button("CheatButton", canvas, lobby.CheatSetCredits);

        // Each badge is an image parented to its button, with a text under it, and starts hidden.
        // The free-credits badge below repeats the same pattern.
        lobby.TornamentNotification = SceneKit.Image("TournamentsBadge", lobby.TournamentButton.gameObject);
        lobby.TornamentNotificationText = SceneKit.Text("TournamentsBadgeText", lobby.TornamentNotification.gameObject);
        lobby.TornamentNotification.gameObject.SetActive(false);

        lobby.FreeCreditsNotification = SceneKit.Image("FreeCreditsBadge", lobby.FreeCreditsButton.gameObject);
        lobby.FreeCreditsNotificationText = SceneKit.Text("FreeCreditsBadgeText", lobby.FreeCreditsNotification.gameObject);
        lobby.FreeCreditsNotification.gameObject.SetActive(false);

        // The lock panel is built active, with an Animator, a fixed message and an animated dots
        // text.
        lobby.LockScreenPanel = SceneKit.Make("LockScreenPanel", canvas);
        lobby.LockScreenPanel.AddComponent<Animator>();
        SceneKit.Text("LockScreenText", lobby.LockScreenPanel, "Please wait");
        CDotsAnim dots = SceneKit.Tmp("LockScreenDots", lobby.LockScreenPanel, ".").gameObject.AddComponent<CDotsAnim>();
        // The dots component takes the TMP text on its own object, which is the one it was added
        // to.
        dots.DotsText = dots.GetComponent<TMPro.TextMeshProUGUI>();

        lobby.DebugText = SceneKit.Text("DebugText", canvas);
    }

    #endregion
}
