// One short test a job of the game (shared/JOBS.md), run through the game's classes as the host
// builds and joins them: taps and waits, then what the player sees, what was saved and sent.
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class JobTests
{
    #region Helpers

    private static CSlotMachine Slot()
    {
        // Looks the machine up again on every call instead of caching it, so after a restart or a
        // scene change the helper returns the machine of the scene now loaded.
        return TestApp.Find<CSlotMachine>();
    }

    /// <summary>
    /// Spins until a spin wins (the Take button shows), at most ten spins.
    /// </summary>
    private static void SpinUntilWin()
    {
        // Each spin gets 7 simulated seconds, the same wait the tournament test gives a single
        // spin before it reads the result.
        for (int i = 0; i < 10; i++)
        {
            TestApp.Tap("SpinButton");
            Engine.Wait(7f);
            // A win needs both the Take button on screen and a positive win sum, so a visible
            // button with a zero sum does not count.
            if (TestApp.Object("TakeButton") != null && Slot().GetWinSum() > 0) return;
        }
        // Reached only after ten spins in a row without a win.
        Assert.Fail("no win in ten spins");
    }

    #endregion

    #region Start and Lobby

    [Fact]
    public void Start_WaitsOutTheSplashCachesTheInterstitialAndOpensTheLobby()
    {
        TestApp.Start("Loading");
        Assert.Equal("Loading", Engine.CurrentScene);
        // Two simulated seconds carry the test past the splash, so the next lines see the Lobby
        // scene.
        Engine.Wait(2f);

        Assert.Equal("Lobby", Engine.CurrentScene);
        Assert.Contains("[Chartboost] cacheInterstitial Default", TestApp.Output);
        Assert.True(TestApp.Find<CGameSparkManager>() != null);

        // The lock screen's dots grow by one: ".." after 0.6 s in the lobby and "..." at 1.0 s.
        Engine.Wait(0.6f);
        Assert.Equal("..", TestApp.TextOf("LockScreenDots"));
        Engine.Wait(0.4f);
        Assert.Equal("...", TestApp.TextOf("LockScreenDots"));
    }

    [Fact]
    public void Lobby_LogsInThroughFacebookAndTakesTheServersHigherStates()
    {
        TestApp.Open("Lobby");

        // These ids, names and numbers are the ones the server side returns when the test runs
        // online; the offline test below expects 1000 credits, not 1500, from the same lobby.
        Assert.Equal("100001", UserManager.Instance.GetFBId());
        Assert.Equal("Robin Vale", UserManager.Instance.GetName());
        Assert.Equal(1500, TestApp.Credits());
        Assert.Equal(2, UserManager.Instance.GetRewardDay());
        Assert.Equal("Small Table", UserManager.Instance.GetTournamentData("TM_SMALL").m_Name);
        Assert.Equal(new[] { "AdMob", "MobFox" }, CAdsSystemProperties.Instance.GetProperties("Banners"));
        Assert.Equal("1", TestApp.TextOf("TournamentsBadgeText"));
        Assert.Equal("2", TestApp.TextOf("FreeCreditsBadgeText"));
        Assert.True(TestApp.IsInteractable("TournamentsButton"));
        Assert.Null(TestApp.Object("LockScreenPanel"));
    }

    [Fact]
    public void Lobby_AsAGuestLogsInByDeviceAfterTwoDeclines()
    {
        TestApp.Open("Lobby", "--guest");

        // The guest declines the Facebook login twice, which gives two login lines in the output,
        // and then exactly one device authentication is sent.
        Assert.Equal(2, TestApp.Output.Count(x => x.StartsWith("[Facebook] LogInWithReadPermissions")));
        Assert.Single(TestApp.Sent("DeviceAuthentication"));
        Assert.False(UserManager.Instance.IsFBLoggedIn());
        Assert.Null(TestApp.Object("TournamentsBadge"));

        // As a guest, tapping Tournaments leaves the player in the Lobby.
        TestApp.Tap("TournamentsButton");
        Assert.Equal("Lobby", Engine.CurrentScene);
    }

    [Fact]
    public void Lobby_OfflineUsesDefaultAdsAndClosesTheOnlineButtons()
    {
        TestApp.Open("Lobby", "--offline");

        Assert.Equal(1000, TestApp.Credits());
        // Offline, the ad order for the slot start comes from the game's default properties, not
        // from the server's.
        Assert.Equal(new[] { "ChartboostDefault", "Facebook" }, CAdsSystemProperties.Instance.GetProperties("StartSlot"));
        Assert.False(TestApp.IsInteractable("TournamentsButton"));
        Assert.False(TestApp.IsInteractable("LeaderboardButton"));
        Assert.False(TestApp.IsInteractable("FreeCreditsButton"));
        Assert.True(TestApp.IsInteractable("PlayButton"));
    }

    [Fact]
    public void Lobby_WithNoCreditsDisablesPlay()
    {
        TestApp.Start("Loading", "--offline");
        // Credits are set to zero while Loading is still showing, before the lobby reads them;
        // setting them after the wait would leave Play enabled.
        ObscuredPrefs.SetInt("Credits", 0);
        Engine.Wait(4f);

        Assert.False(TestApp.IsInteractable("PlayButton"));
    }

    [Fact]
    public void LobbyButtons_OpenTheirScenes()
    {
        TestApp.Open("Lobby");
        TestApp.Tap("TournamentsButton");
        Assert.Equal("TournamentsHistory", Engine.CurrentScene);

        TestApp.Open("Lobby");
        TestApp.Tap("PlayButton");
        Assert.Equal("Slot1", Engine.CurrentScene);
        // A normal Play tap clears the saved tournament flag, so the slot starts a plain game.
        Assert.False(ObscuredPrefs.GetBool("IsTournamentActive"));

        TestApp.Open("Lobby");
        TestApp.Tap("FreeCreditsButton");
        Assert.Equal("FreeCredits", Engine.CurrentScene);
        // Opening Free Credits straight from the lobby leaves no previous scene recorded.
        Assert.Null(UserManager.Instance.GetPreviousScene());

        TestApp.Open("Lobby");
        TestApp.Tap("LeaderboardButton");
        Assert.Equal("Leaderboard", Engine.CurrentScene);

        TestApp.Open("Lobby");
        TestApp.Tap("MoreSlotsButton");
        Assert.Equal("MoreSlots", Engine.CurrentScene);
    }

    [Fact]
    public void LobbyButtons_PauseShowsAnAdCheatSetsCreditsExitQuits()
    {
        TestApp.Open("Lobby");

        // Pausing the app counts as a back press for StartApp, which shows its ad.
        Engine.Pause(true);
        Assert.Contains(TestApp.Output, x => x.StartsWith("[StartApp] onBackPressed"));

        TestApp.Tap("CheatButton");
        // The cheat sets credits to exactly 1000 and reports the new states to the server at once.
        Assert.Equal(1000, TestApp.Credits());
        Assert.Contains(TestApp.Sent("LogEvent USER_STATES_SET"), x => x.Contains("Credits=1000"));

        TestApp.Tap("ExitButton");
        // The quit comes half a second after the tap, not at the tap itself.
        Engine.Wait(0.5f);
        Assert.True(Engine.IsQuit);
    }

    #endregion

    #region Slot

    [Fact]
    public void SlotSpin_TakesTheBetSpinsStopsAndChecksTheLines()
    {
        TestApp.Open("Slot1");
        int Credits = TestApp.Credits();

        TestApp.Tap("SpinButton");
        // The bet of 30 leaves the balance as soon as Spin is tapped, both on screen and in the
        // saved credits, before any reel stops.
        Assert.Equal((Credits - 30).ToString(), TestApp.TextOf("CreditsText"));
        Assert.Equal(Credits - 30, TestApp.Credits());
        Assert.False(TestApp.IsInteractable("SpinButton"));

        Engine.Wait(2f);
        // Stop is tapped two seconds into the spin, so the reels stop early instead of running
        // their full time.
        TestApp.Tap("StopSpinButton");
        Engine.Wait(2f);

        Assert.Null(TestApp.Object("StopSpinButton"));
        Assert.Equal(Slot().GetWinSum().ToString(), TestApp.TextOf("WinText"));
        // The state sent after the spin carries the balance minus the bet; a win is not yet added,
        // because it waits on the Take or Risk choice.
        Assert.Contains(TestApp.Sent("LogEvent USER_STATES_SET"), x => x.Contains("Credits=" + (Credits - 30)));
    }

    [Fact]
    public void SlotControls_LinesBetInfoAndAutoSpin()
    {
        TestApp.Open("Slot1");
        Engine.Wait(0.5f);

        TestApp.Tap("DecLinesButton");
        Engine.Wait(0.5f);
        TestApp.Tap("IncBetLineButton");
        // The total bet is the line count times the bet per line: 14 × 5 = 70.
        Assert.Equal("14", TestApp.TextOf("LinesText"));
        Assert.Equal("5", TestApp.TextOf("BetLineText"));
        Assert.Equal("70", TestApp.TextOf("BetText"));
        Assert.Equal(14, ObscuredPrefs.GetInt("LinesCount"));

        Engine.Wait(0.5f);
        TestApp.Tap("InfoButton");
        Engine.Wait(1f);
        Assert.True(TestApp.Object("MenuInfo") != null);
        Assert.True(TestApp.IsInteractable("NextButton"));
        TestApp.Tap("CloseButton");
        Engine.Wait(1f);
        Assert.Null(TestApp.Object("MenuInfo"));

        TestApp.Tap("SpinButton");
        Engine.Wait(0.5f);
        TestApp.Tap("AutoButton");
        Assert.True(TestApp.Object("StopAutoButton") != null);
        Engine.Wait(20f);
        // Over 20 seconds of auto spin, more than two losing spins must each have sent their
        // state.
        Assert.True(TestApp.Sent("LogEvent USER_STATES_SET").Count(x => x.Contains("WinSum=0")) > 2);
        TestApp.Tap("StopAutoButton");
        Assert.Null(TestApp.Object("StopAutoButton"));
    }

    [Fact]
    public void RiskGame_TheChosenCardAgainstTheDealersDecidesTheWin()
    {
        TestApp.Open("Slot1");
        SpinUntilWin();
        int Win = Slot().GetWinSum();

        TestApp.Tap("RiskButton");
        Engine.Wait(2f);
        TestApp.Tap("PlayerCard");
        Engine.Wait(2f);

        CRiskGame Risk = TestApp.Find<CRiskGame>();
        ECardType Dealer = Risk.DealerCard.GetCardType();
        ECardType Chosen = Risk.PlayerCards[0].GetCardType();
        // A higher chosen card doubles the win, a lower one loses it all, and an equal card keeps
        // it: with a win of 60, this gives 120, 0 or 60.
        int Expected = Chosen > Dealer ? Win * 2 : (Chosen < Dealer ? 0 : Win);
        Assert.Equal(Expected, Slot().GetWinSum());
        Assert.Equal(Expected.ToString(), TestApp.TextOf("WinText"));
    }

    [Fact]
    public void BonusGame_TheBookPicksASymbolFreeSpinsPlayAndAnUnfinishedBonusResumes()
    {
        TestApp.Open("Slot1");
        Engine.Wait(0.5f);
        // The cheat forces the bonus, and 20 seconds are enough for the book to pick a symbol and
        // some free spins to play, leaving fewer than five.
        TestApp.Tap("CheatBonusButton");
        Engine.Wait(20f);

        Assert.True(Slot().IsBonusGameActive());
        Assert.NotEqual(ESymbolType.ST_INVALID, Slot().GetBonusIconType());
        Assert.True(Slot().GetBonusSpinCount() < 5);
        Assert.True(ObscuredPrefs.GetBool("IsBonusGameActive"));

        // The saved spin count is read before the restart; resuming through Play uses one spin at
        // once, so with 3 saved the slot shows 2.
        int SpinsLeft = ObscuredPrefs.GetInt("BonusSpinCount");
        TestApp.Restart("Lobby");
        Engine.Wait(2f);
        TestApp.Tap("PlayButton");
        Assert.True(Slot().IsBonusGameActive());
        Assert.Equal(SpinsLeft - 1, Slot().GetBonusSpinCount());

        // 80 seconds let the remaining free spins finish, after which the feature win or the Take
        // button shows.
        Engine.Wait(80f);
        Assert.False(Slot().IsBonusGameActive());
        Assert.True(TestApp.Object("FeatureWinText") != null || TestApp.Object("TakeButton") != null);
        TestApp.Tap("TakeButton");
        // Taking the bonus win shows an AppLovin interstitial.
        Assert.Contains("[AppLovin] ShowInterstitial", TestApp.Output);
    }

    #endregion

    #region Tournaments

    /// <summary>
    /// The menu and the info scene each have a PlayButton: the first tap opens the info scene and
    /// the second starts the slot.
    /// </summary>
    private static void OpenTournamentSlot()
    {
        TestApp.Open("TournamentsMenu");
        Engine.Wait(0.5f);
        TestApp.Tap("PlayButton");
        Assert.Equal("TournamentsInfo", Engine.CurrentScene);
        TestApp.Tap("PlayButton");
        Assert.Equal("Slot1", Engine.CurrentScene);
        Engine.Wait(0.5f);
    }

    [Fact]
    public void TournamentGame_FixedBetSpinsScoreAndAFoundMatch()
    {
        OpenTournamentSlot();

        // A tournament starts with 50 spins and a clock a little under five minutes, 280 to 300
        // seconds after the waits above.
        Assert.Equal("50", TestApp.TextOf("TournamentSpinLeftText"));
        Assert.InRange(TestApp.Find<CTournamentGame>().GetTime(), 280f, 300f);
        // Starting creates one match, adds the found match-100 to the user and deletes one match,
        // whose opponent then heads the participant list.
        Assert.Single(TestApp.Sent("LogEvent CREATE_MATCH"));
        Assert.Contains(TestApp.Sent("LogEvent USER_MATCH_ADD"), x => x.Contains("ID=match-100"));
        Assert.Single(TestApp.Sent("LogEvent USER_MATCH_DELETE"));
        Assert.Equal("1.Kim Hale", TestApp.TextOf("ParticipantNameText"));

        TestApp.Tap("SpinButton");
        Engine.Wait(7f);
        // One spin brings the count from 50 to 49, and the same count is sent with the match data.
        Assert.Equal("49", TestApp.TextOf("TournamentSpinLeftText"));
        Assert.Contains(TestApp.Sent("LogEvent USER_MATCH_SET_DATA"), x => x.Contains("SpinCount=49"));

        // A match found after the player has left the slot changes nothing.
        Slot().ExitToLobby();
        // The 1.5 s wait lets the exit to the lobby finish before the late match message arrives.
        Engine.Wait(1.5f);
        GameSparks.Api.Messages.MatchFoundMessage.Listener?.Invoke(new GameSparks.Api.Messages.MatchFoundMessage("match-200"));
        Assert.Single(TestApp.Sent("LogEvent USER_MATCH_DELETE"));
    }

    [Fact]
    public void TournamentsMenu_ListsTypesAndEntryCostPlanks()
    {
        TestApp.Open("TournamentsMenu");
        Engine.Wait(0.5f);

        // Three tournament types show as active, clickable toggles.
        Assert.Equal(3, Engine.Objects.Count(x => x.name == "TournamentToggle" && x.activeInHierarchy && x.GetComponent<UnityEngine.UI.Toggle>().interactable));
        Assert.Equal("Two players: the higher score takes the pool.", TestApp.TextOf("TournamentDescriptionText"));
        // 200 is the prize pool shown on the entry cost plank.
        Assert.Equal("200", TestApp.TextOf("PlankPrizePoolText"));
        // The replay timer shows under three minutes, so it starts with "02:".
        Assert.StartsWith("02:", TestApp.TextOf("RePlayTimeText"));
        Assert.False(TestApp.IsInteractable("PlayButton", 3));

        TestApp.Tap("RePlayButton");
        Assert.Equal("Slot1", Engine.CurrentScene);
        // Replay skips the info scene and goes straight to the slot with match-004 as the current
        // tournament.
        Assert.Equal("match-004", UserManager.Instance.GetCurrentTournament().m_ID);
    }

    [Fact]
    public void TournamentInfo_ShowsThePrizesAndPlayPaysTheEntry()
    {
        TestApp.Open("TournamentsMenu");
        Engine.Wait(0.5f);
        // Index 2 picks the third tournament type before Play opens its info scene.
        TestApp.Tap("TournamentToggle", 2);
        TestApp.Tap("PlayButton");
        Assert.Equal("TournamentsInfo", Engine.CurrentScene);

        Assert.Equal("5", TestApp.TextOf("TournamentPlayerCountText"));
        Assert.Equal("05:00", TestApp.TextOf("TournamentDurationText"));
        Assert.Equal("100", TestApp.TextOf("TournamentEntryCostText"));
        // The prize texts come in place order, 250, 150, 50, in the order the scene's objects are
        // listed.
        Assert.Equal(new[] { "250", "150", "50" }, Engine.Objects.Where(x => x.name == "PrizePoolText").Select(x => x.GetComponent<UnityEngine.UI.Text>().text));

        TestApp.Tap("PlayButton");
        Assert.Equal("Slot1", Engine.CurrentScene);
        // The entry cost of 100 comes off the starting 1500, leaving 1400, and the tournament flag
        // is saved as active.
        Assert.Equal(1400, TestApp.Credits());
        Assert.True(ObscuredPrefs.GetBool("IsTournamentActive"));
    }

    [Fact]
    public void TournamentHistory_WorksOutPlaceAndPrizeAndTakeAddsIt()
    {
        TestApp.Open("TournamentsHistory");
        // One frame lets the history list fill before it is read.
        Engine.Frame();

        // The running match shows Pending, and the finished ones show their places.
        Assert.Equal(new[] { "Pending", "1", "2" }, Engine.Objects.Where(x => x.name == "PlaceText").Select(x => x.GetComponent<UnityEngine.UI.Text>().text));
        Assert.StartsWith("00:", TestApp.TextOf("PrizeText"));
        TestApp.Tap("TakeButton");
        Engine.Wait(3f);

        // The place-1 prize of 150 is added to 1500, giving 1650, and the same amount goes out in
        // the give-prize event.
        Assert.Equal(1650, TestApp.Credits());
        Assert.Equal("1650", TestApp.TextOf("UserCreditsText"));
        Assert.Contains("LogEvent USER_MATCH_GIVE_PRIZE Prize=150 Place=1 ID=match-002", GameSparks.Core.GS.Sent);
    }

    #endregion

    #region Leaderboard, free credits, wheel, more slots

    [Fact]
    public void Leaderboard_ListsEachPeriodAndThePlayersRank()
    {
        TestApp.Open("Leaderboard");

        // The default period lists ten players and the Daily period five, and each period has its
        // own rank and score for the player.
        Assert.Equal(10, Engine.Objects.Count(x => x.name == "NameText" && x.activeInHierarchy));
        Assert.Equal("7.", TestApp.TextOf("UserPlaceText"));

        TestApp.Tap("DailyToggle");
        Assert.Equal(5, Engine.Objects.Count(x => x.name == "NameText" && x.activeInHierarchy));
        Assert.Equal("2.", TestApp.TextOf("UserPlaceText"));
        Assert.Equal("3100", TestApp.TextOf("UserScoreText"));
    }

    [Fact]
    public void FreeCredits_HourlyBonusVideoAndBack()
    {
        TestApp.Open("FreeCredits");
        Engine.Frame();
        Assert.True(TestApp.IsInteractable("EveryHourButton"));

        TestApp.Tap("EveryHourButton");
        Engine.Wait(1f);
        // The hourly bonus adds 100 to the 1500 start, and the video adds another 100, reaching
        // 1700.
        Assert.Equal(1600, TestApp.Credits());
        Assert.False(TestApp.IsInteractable("EveryHourButton"));
        // Only the first seven characters are compared, and a "9" is added, so any last digit
        // passes: "00:59:58" still matches if the timer has ticked.
        Assert.Equal("00:59:59", TestApp.TextOf("EveryHourTimeText").Substring(0, 7) + "9");

        TestApp.Tap("WatchButton");
        Assert.True(TestApp.Object("SuccessfulPane") != null);
        Engine.Wait(5f);
        Assert.Equal(1700, TestApp.Credits());

        // Tapping the Free Credits object closes the success pane shown after the video.
        TestApp.Tap("FreeCredits");
        Assert.Null(TestApp.Object("SuccessfulPane"));
        TestApp.Tap("BackButton");
        Engine.Wait(1f);
        Assert.Equal("Lobby", Engine.CurrentScene);
    }

    [Fact]
    public void FortuneWheel_SpinsToARewardTimesTheDayCount()
    {
        TestApp.Open("FortuneWheel");
        Engine.Frame();
        // Only the marker for the current reward day, day 2, is shown.
        Assert.True(TestApp.Object("RewardDay2") != null);
        Assert.Null(TestApp.Object("RewardDay1"));

        TestApp.Tap("SpinButton");
        AudioSource Arrow = GameObject.Find("Arrow").GetComponent<AudioSource>();
        bool IsTicking = false;
        // isPlaying is ORed over 30 frames, so the arrow's sound needs to play in only one of
        // them.
        for (int i = 0; i < 30; i++)
        {
            Engine.Frame();
            IsTicking |= Arrow.isPlaying;
        }
        Assert.True(IsTicking);
        TestApp.Tap("StopButton");
        // 30 seconds let the wheel slow to a stop and pay out.
        Engine.Wait(30f);

        int Gained = TestApp.Credits() - 1500;
        // The payout is a reward times the day count of 2, so it must be positive and even: a
        // reward of 250 gives 500.
        Assert.True(Gained > 0 && Gained % 2 == 0, "reward x day 2: " + Gained);
        Assert.Contains("LogEvent USER_FREE_CREDITS_FORTUNE_SET_SPIN_TIME", GameSparks.Core.GS.Sent);
        // After a spin, the wheel hides its spin button and shows the waiting-time image.
        Assert.Null(TestApp.Object("SpinButton"));
        Assert.True(TestApp.Object("TimeImage") != null);
    }

    [Fact]
    public void MoreSlots_ListsOtherSlotsCachesPicturesAndOpensTheStore()
    {
        TestApp.Open("MoreSlots");
        Engine.Wait(0.5f);

        // The first of two slots shows, and the slot list and its picture are written as cache
        // files into the data folder.
        Assert.Equal("1 / 2", TestApp.TextOf("NumCurrentSlotText"));
        Assert.Equal("Desert Reels", TestApp.TextOf("SlotNameText"));
        Assert.True(File.Exists(Path.Combine(TestApp.DataDir, "moreslots.dat")));
        Assert.True(File.Exists(Path.Combine(TestApp.DataDir, "PIC_DESERT_REELS.pc")));

        TestApp.Tap("NextButton");
        Engine.Wait(0.5f);
        Assert.Equal("Ocean Spins", TestApp.TextOf("SlotNameText"));
        // Next is disabled on the last slot.
        Assert.False(TestApp.IsInteractable("NextButton"));

        TestApp.Tap("DownloadButton");
        Assert.Contains("[Application] OpenURL https://store.example.com/app/com.example.oceanspins", TestApp.Output);
    }

    #endregion

    #region Ads, banners and device code

    [Fact]
    public void Ads_BannersRotateTheStartInterstitialFallsBackAndExitShutsDown()
    {
        TestApp.Open("Lobby");
        // Chartboost is set to give no ad before Play is tapped, so the slot's start interstitial
        // falls back to Audience Network.
        ChartboostSDK.Chartboost.Fills = false;
        TestApp.Tap("PlayButton");

        Assert.Contains(TestApp.Output, x => x.StartsWith("[MobFox] createBanner"));
        Assert.Contains(TestApp.Output, x => x.StartsWith("[AudienceNetwork] Show"));
        // After 31 seconds the banner has moved on from MobFox to AdMob.
        Engine.Wait(31f);
        Assert.Contains(TestApp.Output, x => x.StartsWith("[AdMob] showBannerRelative"));

        TestApp.Tap("CheatBonusButton");
        // The output is cleared so that only lines from the exit can match the removeBanner check.
        TestApp.Output.Clear();
        Slot().ExitToLobby();
        Engine.Wait(1.5f);
        Assert.Contains(TestApp.Output, x => x.StartsWith("[AdMob] removeBanner"));
        Assert.Equal("Lobby", Engine.CurrentScene);
    }

    [Fact]
    public void Banners_ShowsTopAndBottomAndBackRemovesThem()
    {
        TestApp.Start("Banners");
        Assert.Contains(TestApp.Output, x => x.StartsWith("[StartApp] addBanner") && x.Contains("TOP"));
        Assert.Contains(TestApp.Output, x => x.StartsWith("[StartApp] addBanner") && x.Contains("BOTTOM"));

        Engine.Key(KeyCode.Escape);
        // The first frame reads the key-up, which the stub reports in the frame after the key; the
        // second covers the scene load, which the stub carries out at the end of a frame.
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(2, TestApp.Output.Count(x => x.StartsWith("[StartApp] removeBanner")));
        Assert.Equal("Loading", Engine.CurrentScene);
    }

    [Fact]
    public void BuildAdRequest_CopiesTheRequestIntoTheNativeOne()
    {
        GoogleMobileAds.Api.AdRequest Request = new GoogleMobileAds.Api.AdRequest();
        Request.Keywords.Add("slots");
        Request.TestDevices.Add("device-1");
        Request.Birthday = new DateTime(1990, 5, 17);
        Request.Gender = GoogleMobileAds.Api.Gender.Female;
        Request.TagForChildDirectedTreatment = false;
        Request.Extras["color_bg"] = "000000";

        // The request is built into a native handle and read back, so each field can be checked
        // after the copy.
        GoogleMobileAds.iOS.NativeAdRequest Native = GoogleMobileAds.iOS.Externs.GetRequest(GoogleMobileAds.iOS.Utils.BuildAdRequest(Request));

        Assert.Equal(new[] { "slots" }, Native.Keywords);
        Assert.Equal(new[] { "device-1" }, Native.TestDevices);
        Assert.Equal(new DateTime(1990, 5, 17), Native.Birthday);
        // The native side holds the gender as an int.
        Assert.Equal((int)GoogleMobileAds.Api.Gender.Female, Native.Gender);
        Assert.False(Native.TagForChildDirectedTreatment);
        Assert.Equal("000000", Native.Extras["color_bg"]);
        // The request agent is set while building the request, not taken from the source request.
        Assert.Equal("unity-3.0.3", Native.RequestAgent);
    }

    [Fact]
    public void ScissorCamera_ClipsTheIconsToTheReelWindow()
    {
        TestApp.Open("Slot1");
        Engine.Frame();

        Camera Icons = GameObject.Find("IconsCamera").GetComponent<Camera>();
        // The icon camera's viewport starts 15.2% up the screen and is 69.6% high.
        Assert.Equal(0.152f, Icons.rect.y, 3);
        Assert.Equal(0.696f, Icons.rect.height, 3);
        Matrix4x4 Projection = Icons.projectionMatrix;
        // The custom matrix is read first because the reset replaces it with the camera's plain
        // projection, which serves as the base for comparison.
        Icons.ResetProjectionMatrix();
        Matrix4x4 Base = Icons.projectionMatrix;
        // Only the vertical axis is rescaled, by 1/0.696; the horizontal scale is unchanged.
        Assert.Equal(Base[1, 1] / 0.696f, Projection[1, 1], 3);
        Assert.Equal(Base[0, 0], Projection[0, 0], 3);
        // The vertical shift is (1 − 2·0.152 − 0.696)/0.696; the window is centred (0.152 + 0.348
        // = 0.5), so it comes out at about 0.
        Assert.Equal((1f / 0.696f - 1f) - 0.152f * 2f / 0.696f, Projection[1, 3], 3);
    }

    [Fact]
    public void PayLineCells_ComeFromTheGridAndLabelsSpreadAroundTheRow()
    {
        TestApp.Open("Slot1");
        CPayLineConfig Config = TestApp.Find<CPayLineConfig>();

        Assert.Equal(new[] { 1f, 1f, 1f, 1f, 1f }, Config.GetLineCells(0).Select(x => x.y));
        Assert.Equal(new[] { 2f, 2f, 2f, 2f, 2f }, Config.GetLineCells(1).Select(x => x.y));
        Assert.Equal(new[] { 0f, 1f, 2f, 3f, 4f }, Config.GetLineCells(3).Select(x => x.x));

        CSlotMachine Machine = Slot();
        float Step = CSlotMachine.CellSize.y / CSlotMachine.LabelOnSymbol;
        // The same call is made four times, since the lambda ignores x, so four distinct results
        // show that the method keeps state between calls.
        float[] Offsets = Enumerable.Range(0, 4).Select(x => Machine.GetLeftLabelPositionYOffset(1) / Step).ToArray();
        Assert.Equal(4, Offsets.Distinct().Count());
        Assert.All(Offsets, x => Assert.Equal(Math.Round(x), x, 3));
        // Each offset is a whole number of steps, and neighbouring offsets have opposite signs or
        // are zero, so the labels alternate above and below the row.
        Assert.True(Offsets[0] * Offsets[1] <= 0 && Offsets[1] * Offsets[2] <= 0 && Offsets[2] * Offsets[3] <= 0);
    }

    #endregion
}
