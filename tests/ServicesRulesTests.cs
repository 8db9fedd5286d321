// The rules the service jobs rest on: the states the server keeps, the tournament type tabs, the
// tournament prize split (taken once), the wheel's reward choice, the free-credit timers and panels,
// the more-slots sync, the ads' properties, rotation and fall-backs, and the native ad request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.Json.Nodes;
using CodeStage.AntiCheat.ObscuredTypes;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

#pragma warning disable SYSLIB0011

public class ServicesRulesTests
{
    #region Helpers

    private static readonly string SampleData = AppContext.BaseDirectory + "GameSparksData/server.json";

    /// <summary>
    /// Logs in at the Lobby, lets the test change what the server or the device holds, then goes to
    /// the scene as its button would; only what is printed from then on is kept.
    /// </summary>
    private static void Go(string _Scene, Action _Change)
    {
        TestApp.Start("Lobby");
        Engine.Wait(2f);
        _Change();
        TestApp.Output.Clear();
        SceneManager.LoadScene(_Scene);
        Engine.Wait(0.1f);
    }

    /// <summary>
    /// The server answers from a changed copy of the sample data from now on.
    /// </summary>
    private static void ChangeServer(Action<JsonNode> _Edit)
    {
        JsonNode Data = JsonNode.Parse(File.ReadAllText(SampleData));
        _Edit(Data);
        string Copy = Path.Combine(TestApp.DataDir, "server.json");
        File.WriteAllText(Copy, Data.ToJsonString());
        GameSparks.Core.GS.Load(Copy);
    }

    private static string Pc(string _Key)
    {
        return Path.Combine(TestApp.DataDir, _Key + ".pc");
    }

    private static string MoreSlotsFile()
    {
        return Path.Combine(TestApp.DataDir, "moreslots.dat");
    }

    private static void SaveMoreSlots(params StoreMoreSlotRec[] _Records)
    {
        using (FileStream File = System.IO.File.Create(MoreSlotsFile()))
        {
            new BinaryFormatter().Serialize(File, _Records.ToList());
        }
    }

    private static List<StoreMoreSlotRec> LoadMoreSlots()
    {
        using (FileStream File = System.IO.File.OpenRead(MoreSlotsFile()))
        {
            return (List<StoreMoreSlotRec>)new BinaryFormatter().Deserialize(File);
        }
    }

    private static StoreMoreSlotRec Record(string _Name, string _Key, string _PicUrl = "")
    {
        return new StoreMoreSlotRec { Name = _Name, Active = true, FileNameKey = _Key, PicUrl = _PicUrl, NetUrl = "https://old.example.com/" + _Key };
    }

    /// <summary>
    /// What the ad providers were asked to show, in order, as printed since the last clear.
    /// </summary>
    private static string Shown(params string[] _Prefixes)
    {
        return string.Join(" ", TestApp.Output.Where(x => _Prefixes.Any(x.StartsWith)).Select(x => x.Substring(1, x.IndexOf(']') - 1) + (x.EndsWith("(no fill)") ? "!" : string.Empty)));
    }

    #endregion

    #region Account

    // The server keeps the states the game sends, so its states no longer win over the lost credits.
    [Fact]
    public void CreditsLostInTheSlotStayLostAtTheNextStart()
    {
        TestApp.Open("Slot1");
        TestApp.Tap("SpinButton");
        Engine.Wait(7f);
        int Credits = TestApp.Credits();

        TestApp.Restart("Lobby");
        Engine.Wait(2f);
        Assert.Equal(Credits, TestApp.Credits());
    }

    #endregion

    #region Tournaments Menu

    // The type toggles are tabs in one group: one tap switches the page, and the one on stays on.
    [Fact]
    public void TournamentTypeTogglesAreTabsInOneGroup()
    {
        TestApp.Open("TournamentsMenu");
        Engine.Wait(0.5f);
        TestApp.Tap("TournamentToggle", 2);
        TestApp.Tap("TournamentToggle", 1);
        Assert.Equal("Duel", TestApp.TextOf("PlankNameText"));

        TestApp.Tap("TournamentToggle", 1);
        Assert.Equal(new[] { true, false, false, false }, Engine.Objects.Where(x => x.name == "TournamentToggle").Select(x => x.GetComponent<UnityEngine.UI.Toggle>().isOn));
    }

    #endregion

    #region Tournament History

    // TM_SMALL pays 50/30/10 % of players x 100 to places 1-3; with fewer players than prize places
    // the unused percents are shared among them. The player is the first score.
    [Theory]
    [InlineData("1800,1200", 1, 110)]
    [InlineData("900,1800,1200,1500", 4, 0)]
    public void HistoryPrizeSharesThePoolAmongThePlayers(string _Scores, int _Place, int _Prize)
    {
        Go("TournamentsHistory", () => ChangeServer(Data =>
        {
            JsonArray Players = new JsonArray();
            foreach (string Score in _Scores.Split(','))
            {
                Players.Add(new JsonObject { ["PlayerName"] = "P" + Players.Count, ["PlayerFBID"] = (100001 + Players.Count).ToString(), ["PlayerScore"] = int.Parse(Score) });
            }
            Data["events"]["GET_MATCH_DATA"]["Players"] = Players;
        }));
        int Credits = TestApp.Credits();

        if (_Prize > 0)
        {
            TestApp.Tap("TakeButton");
        }

        Assert.Null(TestApp.Object("TakeButton"));
        Assert.Contains("LogEvent USER_MATCH_GIVE_PRIZE Prize=" + _Prize + " Place=" + _Place + " ID=match-002", GameSparks.Core.GS.Sent);
        Assert.Equal(Credits + _Prize, TestApp.Credits());
    }

    [Fact]
    public void TakenPrizeIsNotOfferedAgainAtTheNextReload()
    {
        TestApp.Open("TournamentsHistory");
        Engine.Frame();
        TestApp.Tap("TakeButton");
        int Credits = TestApp.Credits();

        Engine.Wait(31f);
        Assert.Null(TestApp.Object("TakeButton"));
        Assert.Equal(Credits, TestApp.Credits());
    }

    #endregion

    #region Fortune Wheel

    // Rewards are tried by descending percent, each with its own roll (0-99), the first whose roll
    // is at most its percent wins; none gives 100 at position 8. The day count (3) multiplies it.
    [Theory]
    [InlineData(0, false, 300, 1)]
    [InlineData(-1, false, 100, 8)]
    [InlineData(0, true, 700, 5)]
    public void WheelTakesTheFirstRewardByPercentTimesTheDay(int _PercentOverRoll, bool _HasSureReward, int _Reward, int _Position)
    {
        const int Seed = 42;
        UnityEngine.Random.InitState(Seed);
        int Roll = UnityEngine.Random.Range(0, 100);
        Go("FortuneWheel", () => ChangeServer(Data =>
        {
            JsonArray Rewards = new JsonArray(new JsonObject { ["Value"] = 300, ["Percent"] = Roll + _PercentOverRoll, ["WheelPos"] = 1 });
            if (_HasSureReward)
            {
                Rewards.Add(new JsonObject { ["Value"] = 700, ["Percent"] = 100, ["WheelPos"] = 5 });
            }
            Data["properties"]["FreeCredits"]["FortuneWheel"]["Rewards"] = Rewards;
            Data["events"]["USER_ENTRY_GET_TIME"]["UserDayCount"] = 3;
        }));
        int Credits = TestApp.Credits();

        UnityEngine.Random.InitState(Seed);
        TestApp.Tap("SpinButton");
        Engine.Wait(25f);

        Assert.Equal(Credits + _Reward * 3, TestApp.Credits());
        Assert.Equal((Credits + _Reward * 3).ToString(), TestApp.TextOf("CreditsText"));
        float Angle = (-GameObject.Find("Wheel").transform.localEulerAngles.z % 360f + 360f) % 360f;
        Assert.Equal(_Position, (int)(Angle / 22.5f));
    }

    #endregion

    #region Free Credits

    [Fact]
    public void HourlyBonusCountsDownWhatTheServerLeaves()
    {
        Go("FreeCredits", () => ChangeServer(Data => Data["events"]["USER_FREE_CREDITS_EVERY_HOUR_GET_TIME"]["EveryHourDeltaTime"] = 3600000 - 90000));

        Assert.StartsWith("00:01:2", TestApp.TextOf("EveryHourTimeText"));
        Assert.False(TestApp.IsInteractable("EveryHourButton"));

        Engine.Wait(90f);
        Assert.Equal("00:00:00", TestApp.TextOf("EveryHourTimeText"));
        Assert.True(TestApp.IsInteractable("EveryHourButton"));

        int Credits = TestApp.Credits();
        TestApp.Tap("EveryHourButton");
        Assert.Equal(Credits + 100, TestApp.Credits());
        Assert.Equal("00:59:59", TestApp.TextOf("EveryHourTimeText"));
        Assert.False(TestApp.IsInteractable("EveryHourButton"));
    }

    // With the network gone the server keeps no time, so no reward; the button can be tapped again.
    [Fact]
    public void HourlyBonusIsGivenOnlyWhenTheServerKeepsItsTime()
    {
        Go("FreeCredits", () => { });
        int Credits = TestApp.Credits();

        Application.internetReachability = NetworkReachability.NotReachable;
        TestApp.Tap("EveryHourButton");
        Assert.Equal(Credits, TestApp.Credits());
        Assert.True(TestApp.IsInteractable("EveryHourButton"));

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        TestApp.Tap("EveryHourButton");
        Assert.Equal(Credits + 100, TestApp.Credits());
        Assert.False(Engine.Tap("EveryHourButton", 1));
    }

    // A failed request and an empty answer show their panel at once; with no answer the placement
    // is asked twice more, 5 seconds apart, then the failure panel shows.
    [Theory]
    [InlineData(true, true, true, "FailurePanel", 1)]
    [InlineData(false, false, true, "NotAvaiblePanel", 1)]
    [InlineData(false, true, false, "FailurePanel", 3)]
    public void VideoPlacementAnswerPicksThePanel(bool _Fails, bool _HasContent, bool _Answers, string _Panel, int _Requests)
    {
        Go("FreeCredits", () => { });
        TJPlacement.RequestFails = _Fails;
        TJPlacement.ContentAvailable = _HasContent;
        TJPlacement.Answers = _Answers;

        TestApp.Tap("WatchButton");
        Engine.Wait(16f);

        Assert.NotNull(TestApp.Object(_Panel));
        Assert.Null(TestApp.Object("LoadingPanel"));
        Assert.Equal(_Requests, TestApp.Output.Count(x => x == "[Tapjoy] RequestContent Video"));
    }

    #endregion

    #region More Slots

    [Fact]
    public void MoreSlotsSyncsTheSavedListWithTheServer()
    {
        Go("MoreSlots", () =>
        {
            SaveMoreSlots(Record("Desert Reels", "PIC_DESERT_REELS"), Record("Old Reels", "PIC_OLD_REELS"), Record("Ocean Spins", "PIC_OCEAN_SPINS"),
                Record("Jungle Gold", "PIC_JUNGLE_GOLD"), Record("Gone Reels", "PIC_GONE_REELS"));
            File.WriteAllBytes(Pc("PIC_OLD_REELS"), new byte[] { 1 });
            File.WriteAllBytes(Pc("PIC_GONE_REELS"), new byte[] { 1 });
        });

        List<StoreMoreSlotRec> Saved = LoadMoreSlots();
        Assert.Equal(new[] { "Desert Reels", "Ocean Spins", "Jungle Gold", "Slots" }, Saved.Select(x => x.Name));
        Assert.Equal("https://store.example.com/app/com.example.desertreels", Saved[0].NetUrl);
        Assert.Equal(new[] { true, true, false, true }, Saved.Select(x => x.Active));
        Assert.False(File.Exists(Pc("PIC_OLD_REELS")) || File.Exists(Pc("PIC_GONE_REELS")));
        Assert.Equal("1 / 2", TestApp.TextOf("NumCurrentSlotText"));
    }

    // A saved list that can't be read is closed and written again from the server's.
    [Fact]
    public void MoreSlotsStartsOverFromASavedListItCannotRead()
    {
        Go("MoreSlots", () => File.WriteAllBytes(MoreSlotsFile(), new byte[] { 1, 2, 3 }));

        Assert.Equal("1 / 2", TestApp.TextOf("NumCurrentSlotText"));
        Assert.Equal(4, LoadMoreSlots().Count);
    }

    // The first slot's picture: kept from the cache when its URL is the server's, downloaded when the
    // URL changed or the file is missing.
    [Theory]
    [InlineData(true, true, false)]
    [InlineData(false, true, true)]
    [InlineData(true, false, true)]
    public void MoreSlotsPictureIsDownloadedOnlyWhenChangedOrMissing(bool _IsSameUrl, bool _IsCached, bool _IsDownloaded)
    {
        string Folder = Path.GetDirectoryName(Path.GetFullPath(SampleData));
        string ServerUrl = "file://" + Path.Combine(Folder, "placeholder.png") + "?v=1";
        byte[] Cached = { 1, 2, 3 };
        Go("MoreSlots", () =>
        {
            SaveMoreSlots(Record("Desert Reels", "PIC_DESERT_REELS", _IsSameUrl ? ServerUrl : "file:///old/desert.png?v=0"));
            if (_IsCached)
            {
                File.WriteAllBytes(Pc("PIC_DESERT_REELS"), Cached);
            }
        });
        Engine.Wait(0.5f);

        byte[] Expected = _IsDownloaded ? File.ReadAllBytes(Path.Combine(Folder, "placeholder.png")) : Cached;
        Assert.Equal(Expected, File.ReadAllBytes(Pc("PIC_DESERT_REELS")));
        Assert.Equal(ServerUrl, LoadMoreSlots()[0].PicUrl);
        Assert.NotNull(TestApp.Object("ScreenSlotImage_PIC_DESERT_REELS"));
    }

    #endregion

    #region Ads

    // The Lobby takes the Advertisements entry of the app's bundle, or Default; an inactive entry
    // leaves every list empty and a provider set to false is left out.
    [Theory]
    [InlineData("com.example.slots", false, true, 30, "AdMob MobFox|ChartboostDefault Facebook|AppLovin Unity ChartboostGameScreen|StartApp")]
    [InlineData("com.example.other", false, false, 60, "|||")]
    [InlineData("com.example.other", true, true, 60, "AdMob|ChartboostDefault|AppLovin|StartApp")]
    public void AdPropertiesComeFromTheBundlesEntryOrDefault(string _Bundle, bool _IsEntryActive, bool _IsActive, int _Period, string _Lists)
    {
        string Bundle = Application.bundleIdentifier;
        Application.bundleIdentifier = _Bundle;
        try
        {
            Go("Lobby", () => ChangeServer(Data => Data["properties"]["Advertisements"]["com.example.other"]["Active"] = _IsEntryActive));

            CAdsSystemProperties Properties = CAdsSystemProperties.Instance;
            Assert.Equal(_IsActive, Properties.IsAdsActive());
            Assert.Equal(_Period, Properties.GetChangeBannerPeriod());
            Assert.Equal(_Lists, string.Join("|", new[] { "Banners", "StartSlot", "AfterBonus", "ExitApp" }.Select(x => string.Join(" ", Properties.GetProperties(x)))));
        }
        finally
        {
            Application.bundleIdentifier = Bundle;
        }
    }

    [Fact]
    public void FailedMobFoxBannerGivesWayToAdMobAtEveryTurn()
    {
        Go("Slot1", () => MobFox.Fills = false);
        Engine.Wait(31f);

        Assert.Equal("MobFox! AdMob MobFox! AdMob", Shown("[MobFox] createBanner", "[AdMob] showBannerRelative"));
        Assert.Empty(Engine.Errors);
    }

    // Chartboost first; when it fails Facebook is asked, and when that fails too the chain stops.
    [Theory]
    [InlineData(true, "Chartboost", "Chartboost")]
    [InlineData(false, "Chartboost! AudienceNetwork!", "")]
    public void StartInterstitialShowsOnceOrNotAtAll(bool _Fills, string _Asked, string _Shown)
    {
        Go("Slot1", () =>
        {
            ChartboostSDK.Chartboost.Fills = _Fills;
            AudienceNetwork.InterstitialAd.Fills = _Fills;
        });

        Assert.Equal(_Asked, Shown("[Chartboost] cacheInterstitial Default", "[AudienceNetwork] LoadAd"));
        Assert.Equal(_Shown, Shown("[Chartboost] showInterstitial", "[AudienceNetwork] Show"));
    }

    // Two videos after bonus games: each walks AppLovin, Unity, Chartboost from the next provider;
    // one not ready starts loading and may play next time.
    [Theory]
    [InlineData(false, true, "UnityAds UnityAds")]
    [InlineData(false, false, "Chartboost")]
    public void VideoWalksTheProvidersUntilOneIsReady(bool _AppLovinFills, bool _UnityFills, string _Shown)
    {
        Go("Slot1", () =>
        {
            AppLovin.Fills = _AppLovinFills;
            UnityEngine.Advertisements.Advertisement.Fills = _UnityFills;
        });
        CAdsSystem Ads = TestApp.Find<CAdsSystem>();

        Ads.ShowVideo();
        Ads.ShowVideo();

        Assert.Equal(_Shown, Shown("[AppLovin] ShowInterstitial", "[UnityAds] Show", "[Chartboost] showInterstitial GameScreen"));
    }

    [Fact]
    public void AdRequestLeavesUnsetValuesOut()
    {
        GoogleMobileAds.Api.AdRequest Request = new GoogleMobileAds.Api.AdRequest();

        GoogleMobileAds.iOS.NativeAdRequest Native = GoogleMobileAds.iOS.Externs.GetRequest(GoogleMobileAds.iOS.Utils.BuildAdRequest(Request));

        Assert.Null(Native.Birthday);
        Assert.Null(Native.Gender);
        Assert.Null(Native.TagForChildDirectedTreatment);
        Assert.Empty(Native.Keywords);
        Assert.Empty(Native.Extras);
        Assert.Equal("unity-3.0.3", Native.RequestAgent);
    }

    #endregion
}
