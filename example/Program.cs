// The console host: plays the engine's part for the game's scripts. It registers the scene builders,
// starts at "Loading" and reads commands (tap, key, wait, pause, resume, show, quit) one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main passes the command-line options to Host.Setup and then feeds standard input to Host.Run;
/// Program keeps no state of its own, since everything lives in Host and the engine.
/// </summary>
public static class Program
{
    #region Entry

    public static void Main(string[] _Args)
    {
        // Setup has to finish before Run, because it fixes the data folder, the network state and
        // the first scene that every later command acts on.
        Host.Setup(_Args);
        Host.Run(Console.In);
    }

    #endregion
}

/// <summary>
/// Host itself holds no state. Setup prepares the engine and the first scene, Run reads lines and
/// hands each one to Execute, and Execute validates a line, dispatches it and then advances one
/// frame.
/// </summary>
public static class Host
{
    #region Constants

    /// <summary>
    /// This is the number of frames Setup runs after the first scene loads, before any command is
    /// read.
    /// </summary>
    private const int StartFrames = 3;

    #endregion

    #region Setup

    /// <summary>
    /// Applies the options, registers every scene, loads the server data (unless offline) and
    /// starts the first scene ("Loading", or the one given by --scene, as the editor opens a scene).
    /// </summary>
    public static void Setup(string[] _Args)
    {
        bool isOffline = false;
        string dataDir = Path.Combine(Path.GetTempPath(), "slots-data");
        string firstScene = "Loading";

        // Options are read left to right. An option that takes a value consumes the next argument
        // by advancing i, so "--seed 7 --offline" seeds with 7 and then sets offline. Any
        // unrecognised word throws and stops start-up.
        for (int i = 0; i < _Args.Length; i++)
        {
            switch (_Args[i])
            {
                case "--offline":
                    isOffline = true;
                    break;

                case "--guest":
                    Facebook.Unity.FB.UserAccepts = false;
                    break;

                case "--seed":
                    // The seed is parsed with the invariant culture, so the result does not depend
                    // on the machine's locale. A seed that is not a number throws.
                    UnityEngine.Random.InitState(int.Parse(_Args[++i], CultureInfo.InvariantCulture));
                    break;

                case "--data":
                    dataDir = _Args[++i];
                    break;

                case "--scene":
                    firstScene = _Args[++i];
                    break;

                case "--no-fill":
                    NoFill(_Args[++i]);
                    break;

                case "--offers":
                    Offers(_Args[++i]);
                    break;

                default:
                    throw new ArgumentException("unknown option: " + _Args[i]);
            }
        }

        // The folder is created before it becomes the persistent data path, so anything written
        // there on load finds it existing. CreateDirectory does nothing when the folder is already
        // there.
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = dataDir;

        // Offline marks the network unreachable and resets the backend client. Otherwise the
        // server file is read from the application's base directory.
        if (isOffline)
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            GameSparks.Core.GS.Reset();
        }
        else
        {
            GameSparks.Core.GS.Load(AppContext.BaseDirectory + "GameSparksData/server.json");
        }

        // Registration comes first because LoadScene is given the first scene by its registered
        // name; the three start frames follow the load.
        Scenes.RegisterAll();
        Engine.LoadScene(firstScene);
        for (int i = 0; i < StartFrames; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// That ad network's stand-in does not fill; the name is the stand-in's folder.
    /// </summary>
    private static void NoFill(string _Network)
    {
        // Each name turns off filling for exactly one network, and a name outside the seven listed
        // throws. The option can be repeated to turn off several networks.
        switch (_Network)
        {
            case "Chartboost":
                ChartboostSDK.Chartboost.Fills = false;
                break;

            case "AdMob":
                admob.Admob.Fills = false;
                break;

            case "AudienceNetwork":
                AudienceNetwork.InterstitialAd.Fills = false;
                break;

            case "AppLovin":
                AppLovin.Fills = false;
                break;

            case "UnityAds":
                UnityEngine.Advertisements.Advertisement.Fills = false;
                break;

            case "MobFox":
                MobFox.Fills = false;
                break;

            case "StartApp":
                StartApp.StartAppWrapper.Fills = false;
                break;

            default:
                throw new ArgumentException("unknown ad network: " + _Network + " (Chartboost, AdMob, AudienceNetwork, AppLovin, UnityAds, MobFox, StartApp)");
        }
    }

    /// <summary>
    /// The offer wall's requests fail, have no content, or never answer.
    /// </summary>
    private static void Offers(string _Answer)
    {
        // Each answer sets a different flag, so giving --offers more than once combines them, for
        // example "fail" and "silent" together.
        switch (_Answer)
        {
            case "fail":
                TapjoyUnity.TJPlacement.RequestFails = true;
                break;

            case "empty":
                TapjoyUnity.TJPlacement.ContentAvailable = false;
                break;

            case "silent":
                TapjoyUnity.TJPlacement.Answers = false;
                break;

            default:
                throw new ArgumentException("unknown offers answer: " + _Answer + " (fail, empty, silent)");
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Runs commands, one a line, until the input ends, a quit command or the game quits.
    /// </summary>
    public static void Run(TextReader _Input)
    {
        string line;
        // IsQuit is checked before each read, so no further line is consumed once the game has
        // quit.
        while (!Engine.IsQuit && (line = _Input.ReadLine()) != null)
        {
            if (!Execute(line))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Runs one command and at least one frame after it. Returns false on quit.
    /// </summary>
    public static bool Execute(string _Line)
    {
        // Splitting on spaces and tabs with empty entries removed tolerates extra whitespace. A
        // blank line returns true without running a frame.
        string[] parts = _Line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return true;
        }

        string command = parts[0];
        int index = 1;
        float seconds = 0f;
        KeyCode key = KeyCode.None;
        bool isValid;
        // This first switch only validates and parses the arguments. A malformed command therefore
        // prints a message and changes nothing, not even the frame count.
        switch (command)
        {
            case "tap":
                // tap takes a name and an optional positive index that defaults to 1. "tap
                // SpinButton 2" gives index 2, while "tap SpinButton 0" or a non-number is
                // rejected.
                isValid = parts.Length == 2 || (parts.Length == 3 && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index > 0);
                break;

            case "key":
                // Enum.TryParse is case-sensitive here, so "Escape" parses but "escape" does not.
                isValid = parts.Length == 2 && Enum.TryParse(parts[1], out key);
                break;

            case "wait":
                // Seconds use the invariant culture: "0.5" parses and "0,5" is rejected.
                isValid = parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
                break;

            case "pause":
            case "resume":
            case "show":
            case "quit":
                isValid = parts.Length == 1;
                break;

            default:
                isValid = false;
                break;
        }

        if (!isValid)
        {
            Print("bad command: " + _Line);
            return true;
        }

        // Only validated commands get here. quit returns before the frame is run.
        switch (command)
        {
            case "tap":
                // A false result only prints a message; the frame after it still runs.
                if (!Engine.Tap(parts[1], index))
                {
                    Print("nothing to tap: " + parts[1]);
                }
                break;

            case "key":
                Engine.Key(key);
                break;

            case "wait":
                Engine.Wait(seconds);
                break;

            case "pause":
                Engine.Pause(true);
                break;

            case "resume":
                Engine.Pause(false);
                break;

            case "show":
                Show();
                break;

            case "quit":
                return false;
        }

        // Every accepted command except quit is followed by exactly one frame. The result reports
        // whether the game itself quit during that frame.
        Engine.Frame();
        return !Engine.IsQuit;
    }

    #endregion

    #region Show

    /// <summary>
    /// Prints the current scene and what a screen would show of each active object.
    /// </summary>
    public static void Show()
    {
        Print("scene " + Engine.CurrentScene);
        // A copy of the object list is iterated rather than the engine's own collection. Destroyed
        // objects compare equal to null in Unity and are skipped, as are objects inactive in the
        // hierarchy.
        foreach (GameObject go in new List<GameObject>(Engine.Objects))
        {
            if (go == null || !go.activeInHierarchy)
            {
                continue;
            }

            // Each component kind prints its own line, so an object with both a Text and a Button
            // appears twice. A Text with an empty string prints nothing.
            Text text = go.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                Print("  " + go.name + ": \"" + OneLine(text.text) + "\"");
            }

            TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
            if (tmp != null && !string.IsNullOrEmpty(tmp.text))
            {
                Print("  " + go.name + ": \"" + OneLine(tmp.text) + "\"");
            }

            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                // Buttons print in square brackets and toggles in parentheses with their state,
                // for example "(TotalToggle) on"; " disabled" is added when a control is not
                // interactable.
                Print("  [" + go.name + "]" + (button.interactable ? "" : " disabled"));
            }

            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                Print("  (" + go.name + ") " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? "" : " disabled"));
            }

            RawImage raw = go.GetComponent<RawImage>();
            if (raw != null)
            {
                // A texture named Screen of 256x128 prints as image "Screen" 256x128, an unnamed
                // one as image 256x128, and a missing texture as image none.
                Print("  " + go.name + ": image " + (raw.texture == null ? "none" : (string.IsNullOrEmpty(raw.texture.name) ? "" : "\"" + raw.texture.name + "\" ") + raw.texture.width + "x" + raw.texture.height));
            }

            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled)
            {
                Vector3 position = go.transform.position;
                // The z angle is negated before the remainder, so z = 90 prints "turned -90 deg".
                // An angle of exactly 0 adds no turn part.
                float angle = go.transform.localEulerAngles.z;
                Print("  " + go.name + ": sprite " + (sprite.sprite == null ? "none" : sprite.sprite.name) + " at (" + Number(position.x) + ", " + Number(position.y) + ")"
                    + (angle == 0f ? "" : " turned " + Number(-angle % 360f) + " deg"));
            }
        }
    }

    private static string OneLine(string _Text)
    {
        // Carriage returns are dropped and line feeds become " | ", so "Win\r\n100" prints as Win
        // | 100 and each object stays on one output line.
        return _Text.Replace("\r", "").Replace("\n", " | ");
    }

    private static string Number(float _Value)
    {
        // At most two decimals, no trailing zeros, invariant culture: 2.5f gives 2.5 and 3f gives
        // 3.
        return _Value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    private static void Print(string _Line)
    {
        // All output goes through the engine's output rather than straight to the console.
        Engine.Output(_Line);
    }

    #endregion
}

public static class Scenes
{
    #region Registration

    /// <summary>
    /// Registers every scene builder (call it again after Engine.Reset); the order is the build index.
    /// </summary>
    public static void RegisterAll()
    {
        // Each name is the one LoadScene and the --scene option use. The builders are passed as
        // delegates and are not called here.
        Engine.RegisterScene("Loading", LoadingScene.Build);
        Engine.RegisterScene("Lobby", LobbyScene.Build);
        Engine.RegisterScene("Slot1", Slot1Scene.Build);
        Engine.RegisterScene("TournamentsMenu", TournamentsMenuScene.Build);
        Engine.RegisterScene("TournamentsInfo", TournamentsInfoScene.Build);
        Engine.RegisterScene("TournamentsHistory", TournamentsHistoryScene.Build);
        Engine.RegisterScene("Leaderboard", LeaderboardScene.Build);
        Engine.RegisterScene("FreeCredits", FreeCreditsScene.Build);
        Engine.RegisterScene("FortuneWheel", FortuneWheelScene.Build);
        Engine.RegisterScene("MoreSlots", MoreSlotsScene.Build);
        Engine.RegisterScene("Banners", BannersScene.Build);
    }

    #endregion
}
