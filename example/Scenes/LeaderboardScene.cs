// The host's builder of the "Leaderboard" scene: total/daily/weekly/monthly toggles in a toggle group,
// their pages and the player's rank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class LeaderboardScene
{
    #region Build

    public static void Build()
    {
        SceneKit.Camera("MainCamera");
        GameObject canvas = SceneKit.Canvas().gameObject;

        GameObject leaderboardObject = SceneKit.Make("Leaderboard");
        CLeaderboard leaderboard = leaderboardObject.AddComponent<CLeaderboard>();
        leaderboardObject.AddComponent<AudioSource>();

        leaderboard.SelectMenu = SceneKit.Clip("SelectMenu");
        leaderboard.BackClose = SceneKit.Clip("BackClose");

        leaderboard.UserAvatarImage = SceneKit.Image("UserAvatarImage", canvas);
        leaderboard.UserNameTextBg = SceneKit.Text("UserNameTextBg", canvas);
        leaderboard.UserNameText = SceneKit.Text("UserNameText", canvas);
        leaderboard.UserCreditsText = SceneKit.Tmp("UserCreditsText", canvas);

        // The toggles are listed total, daily, weekly, monthly, the same order as LeaderboardPages
        // below. Only the total toggle starts on.
        leaderboard.LeaderboardTypeButtons = new List<Toggle>
        {
            TypeToggle("TotalToggle", canvas, leaderboard.OnTotalButtonClick, true),
            TypeToggle("DailyToggle", canvas, leaderboard.OnDailyButtonClick, false),
            TypeToggle("WeeklyToggle", canvas, leaderboard.OnWeeklyButtonClick, false),
            TypeToggle("MonthlyToggle", canvas, leaderboard.OnMonthlyButtonClick, false),
        };
        // All four toggles share one group, which is attached after their starting states are set.
        ToggleGroup typeGroup = SceneKit.Add<ToggleGroup>("LeaderboardTypeGroup", canvas);
        foreach (Toggle toggle in leaderboard.LeaderboardTypeButtons)
        {
            toggle.group = typeGroup;
        }

        // There is one scroll page per toggle, listed in the same order, each with its own Content
        // child.
        leaderboard.LeaderboardPages = new List<ScrollRect>
        {
            SceneKit.Scroll("TotalPage", canvas),
            SceneKit.Scroll("DailyPage", canvas),
            SceneKit.Scroll("WeeklyPage", canvas),
            SceneKit.Scroll("MonthlyPage", canvas),
        };

        leaderboard.UserLeaderboardPlaceText = SceneKit.Text("UserPlaceText", canvas);
        leaderboard.UserLeaderboardNameText = SceneKit.Text("UserLeaderboardNameText", canvas);
        leaderboard.UserLeaderboardScoreText = SceneKit.Text("UserScoreText", canvas);

        SceneKit.Button("BackButton", canvas, leaderboard.OnExitButtonClick);

        // The row template the code instantiates per entry.
        GameObject panelObject = SceneKit.Make("LeaderboardPanel");
        // The row template is turned into a prefab once its three texts are attached, and only its
        // component is handed to the leaderboard.
        CLeaderboardPanel panel = panelObject.AddComponent<CLeaderboardPanel>();
        panel.PlaceText = SceneKit.Text("PlaceText", panelObject);
        panel.NameText = SceneKit.Text("NameText", panelObject);
        panel.ScoreText = SceneKit.Text("ScoreText", panelObject);
        Engine.MakePrefab(panelObject);
        leaderboard.LeaderboardPanelBase = panel;
    }

    /// <summary>
    /// The listener ignores the toggle's bool and calls the handler, so the handler runs on every
    /// change, both when a toggle turns on and when it turns off. isOn is set before the listener
    /// is added, so the starting state calls nothing.
    /// </summary>
    private static Toggle TypeToggle(string _Name, GameObject _Parent, UnityAction _OnClick, bool _IsOn)
    {
        Toggle toggle = SceneKit.Toggle(_Name, _Parent);
        toggle.isOn = _IsOn;
        toggle.onValueChanged.AddListener((_Value) => _OnClick());
        return toggle;
    }

    #endregion
}
