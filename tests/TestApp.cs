// Starts each test from a fresh app, as the host joins the game's classes, and reads what the
// player would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestApp
{
    #region Public Fields

    public static List<string> Output = new List<string>();
    public static string DataDir;

    #endregion

    #region Public Methods

    /// <summary>
    /// A fresh app with the sample server data (unless offline) and an empty data folder, at the
    /// given scene. Options as the host's: --offline, --guest.
    /// </summary>
    public static void Start(string _Scene, params string[] _Options)
    {
        DataDir = Path.Combine(Path.GetTempPath(), "slots-tests", Guid.NewGuid().ToString("N"));
        Restart(_Scene, _Options);
    }

    /// <summary>
    /// The app started again on the same data folder, as after the process ended.
    /// </summary>
    public static void Restart(string _Scene, params string[] _Options)
    {
        Engine.Reset();
        GameSparks.Core.GS.Reset();
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Reset();
        Facebook.Unity.FB.Reset();
        ChartboostSDK.Chartboost.Reset();
        admob.Admob.Reset();
        AudienceNetwork.InterstitialAd.Reset();
        AppLovin.Reset();
        UnityEngine.Advertisements.Advertisement.Reset();
        MobFox.Reset();
        StartApp.StartAppWrapper.Reset();
        TapjoyUnity.Tapjoy.Reset();
        GoogleMobileAds.iOS.Externs.Reset();

        Output.Clear();
        Engine.Output = Output.Add;
        Directory.CreateDirectory(DataDir);
        Application.persistentDataPath = DataDir;

        if (_Options.Contains("--offline"))
        {
            Application.internetReachability = NetworkReachability.NotReachable;
        }
        else
        {
            GameSparks.Core.GS.Load(AppContext.BaseDirectory + "GameSparksData/server.json");
        }
        Facebook.Unity.FB.UserAccepts = !_Options.Contains("--guest");

        Scenes.RegisterAll();
        Engine.LoadScene(_Scene);
        Engine.Frame();
    }

    /// <summary>
    /// Starts at the Lobby, waits until it has logged in, then opens the scene as its button would.
    /// </summary>
    public static void Open(string _Scene, params string[] _Options)
    {
        Start("Lobby", _Options);
        Engine.Wait(2f);
        if (_Scene != "Lobby")
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(_Scene);
            Engine.Frame();
            Engine.Frame();
        }
        Assert.Equal(_Scene, Engine.CurrentScene);
    }

    public static void Tap(string _Name, int _Index = 1)
    {
        Assert.True(Engine.Tap(_Name, _Index), "nothing to tap: " + _Name);
        Engine.Frame();
        Engine.Frame();
    }

    public static T Find<T>() where T : Component
    {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    public static GameObject Object(string _Name, int _Index = 1)
    {
        return Engine.Objects.Where(x => x.name == _Name && x.activeInHierarchy).Skip(_Index - 1).FirstOrDefault();
    }

    /// <summary>
    /// The text shown by the active object of that name (Text or TextMeshPro).
    /// </summary>
    public static string TextOf(string _Name, int _Index = 1)
    {
        GameObject Target = Object(_Name, _Index);
        Assert.True(Target != null, "no active object " + _Name);
        Text Label = Target.GetComponent<Text>();
        return Label != null ? Label.text : Target.GetComponent<TextMeshProUGUI>().text;
    }

    public static bool IsInteractable(string _Name, int _Index = 1)
    {
        return Object(_Name, _Index).GetComponent<Selectable>().interactable;
    }

    public static int Credits()
    {
        return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Credits");
    }

    public static List<string> Sent(string _Prefix)
    {
        return GameSparks.Core.GS.Sent.Where(x => x.StartsWith(_Prefix)).ToList();
    }

    #endregion
}
