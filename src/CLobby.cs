/*
 * Runs the main lobby scene. On start it seeds stored credits if none exist, locks the menu behind
 * a waiting panel, and logs in. When required, the social login is tried up to twice; otherwise,
 * or after two failures, a guest login is used. The result goes to Init, which picks server or
 * default ad properties, enables the online-only buttons to match, and later hides the waiting
 * panel; hiding it also disables Play when credits are zero or below. The button handlers play a
 * click and load other scenes, some only after a successful social login. m_CanShowStartAppAds and
 * m_IsApplicationExiting decide when the ad is shown on pause and on exit.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
#region NETWORK_INCLUDES
using GameSparks.Api.Messages;
using GameSparks.Core;
using TapjoyUnity;
#endregion

public class CLobby : MonoBehaviour
{
    [SerializeField]
    public Button PlayButton = null;
    [SerializeField]
    public Button MoreSlotsButton = null;
    [SerializeField]
    public Button TournamentButton = null;
    [SerializeField]
    public Button LeaderboardButton = null;
    [SerializeField]
    public Button FreeCreditsButton = null;
    [SerializeField]
    public Button ExitButton = null;
    [SerializeField]
    public GameObject LockScreenPanel = null;
    [SerializeField]
    public AudioClip ButtonClick = null;
    [SerializeField]
    public GoogleAnalyticsV3 GoogleAnalytic;

    [SerializeField]
    public Image TornamentNotification;
    [SerializeField]
    public Text TornamentNotificationText;
    [SerializeField]
    public Image FreeCreditsNotification;
    [SerializeField]
    public Text FreeCreditsNotificationText;

    private AudioSource m_Audio = null;
    /// <summary>
    /// Seconds between showing the exit ad and quitting the application.
    /// </summary>
    private float QuitTimeout = 0.3f;
    /// <summary>
    /// Set by ExitGame so that OnApplicationPause does not show a second ad while the app is
    /// quitting.
    /// </summary>
    private bool m_IsApplicationExiting;
    /// <summary>
    /// Cleared while a social login is in progress, so a pause caused by the login flow does not
    /// trigger an ad; Init and the login callbacks set it back.
    /// </summary>
    private bool m_CanShowStartAppAds = true;

    /// <summary>
    /// Credit balance written on first launch, when no "Credits" key is stored yet, and again by
    /// CheatSetCredits.
    /// </summary>
    public int DefaultCredits = 1000;
    public LoginManager m_LoginManager;

    public Text DebugText;
    /// <summary>
    /// Set by UpdateNotification when the tournament notification count is nonzero; it makes
    /// Tournaments open the history scene instead of the tournaments menu.
    /// </summary>
    private bool m_NeedLoadTournamentHistory = false;


    private void Start()
    {
        GoogleAnalytic.LogEvent(Application.productName, "MainMenu", "Start", 1);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;
        // The key is assigned before the first HasKey and SetInt calls, so stored values in this
        // scene are read and written with it.
        ObscuredPrefs.CryptoKey = CSlotMachine.AntiCheatCryptoKey;
        if (!ObscuredPrefs.HasKey("Credits"))
        {
            ObscuredPrefs.SetInt("Credits", DefaultCredits);
            ObscuredPrefs.Save();
        }

        m_Audio = GetComponent<AudioSource>();
        // The buttons run their hide animation and the lock panel stays up until HideWaitingPanel
        // is reached through Init.
        ShowWaitingPanel();

        UserManager.Instance.DebugText = DebugText;
        // With no network, login is skipped and Init(false) leaves the lobby with only its offline
        // buttons.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Init(false);
        }
        else
        {
            if (UserManager.Instance.IsNeedFBConnect())
            {
                m_CanShowStartAppAds = false;
                // If the first social init reports no login, it is called once more; only a second
                // failure falls back to guest authorization for the result.
                m_LoginManager.CallFBInit((IsFBLoggedIn) =>
                {
                    if (IsFBLoggedIn)
                    {
                        Init(IsFBLoggedIn);
                    }
                    else
                    {
                        m_LoginManager.CallFBInit((IsSecondFBLoggedIn) =>
                        {
                            if (IsSecondFBLoggedIn)
                            {
                                Init(IsSecondFBLoggedIn);
                            }
                            else
                            {
                                m_LoginManager.GuestAuthorization((IsGuestLoggedIn) =>
                                {
                                    Init(IsGuestLoggedIn);

                                });
                            }
                        });
                    }
                });
            }
            else
            {
                m_LoginManager.GuestAuthorization((IsGuestLoggedIn) =>
                {
                    Init(IsGuestLoggedIn);

                });
            }
        }
    }

    public void PlayGame()
    {
        m_Audio.PlayOneShot(ButtonClick);
        ObscuredPrefs.SetBool("IsTournamentActive", false);
        ObscuredPrefs.Save();
        SceneManager.LoadScene("Slot1");
    }

    public void Tournaments()
    {
        m_Audio.PlayOneShot(ButtonClick);
        // When notifications were found, the history scene opens directly without a social login;
        // otherwise the menu opens only if the login succeeds, and on failure the lobby stays as
        // it is.
        if (m_NeedLoadTournamentHistory)
        {
            SceneManager.LoadScene("TournamentsHistory");
        }
        else
        {
            m_CanShowStartAppAds = false;
            m_LoginManager.CallFBInit((IsFBLoggedIn) =>
            {
                m_CanShowStartAppAds = true;
                if (IsFBLoggedIn)
                {
                    SceneManager.LoadScene("TournamentsMenu");
                }
            });
        }
    }
   

    public void FreeCredits()
    {
        m_Audio.PlayOneShot(ButtonClick);
        UserManager.Instance.SetPreviousScene(null);
        SceneManager.LoadScene("FreeCredits");
    }

    public void Leaderboard()
    {
        m_Audio.PlayOneShot(ButtonClick);
        // Ads stay blocked while the login may pause the app. The flag is restored whatever the
        // login result, but the scene loads only on success.
        m_CanShowStartAppAds = false;
        m_LoginManager.CallFBInit((IsFBLoggedIn) =>
        {
            m_CanShowStartAppAds = true;
            if (IsFBLoggedIn)
            {
                SceneManager.LoadScene("Leaderboard");
            }
        });
    }

    public void MoreSlots()
    {
        GoogleAnalytic.LogEvent("BookOfEgypt", "MainMenu", "MoreSlots", 1);
        m_Audio.PlayOneShot(ButtonClick);
        SceneManager.LoadScene("MoreSlots");
    }

    public void ExitGame()
    {
        GoogleAnalytic.LogEvent("BookOfEgypt", "MainMenu", "Exit", 1);
        m_Audio.PlayOneShot(ButtonClick);
        // Set before the ad is shown, so a pause it causes does not show another; the quit follows
        // QuitTimeout seconds later from a coroutine.
        m_IsApplicationExiting = true;
        ShowStartApp();
        StartCoroutine(DelayAction(QuitTimeout, () => {
            Application.Quit();
        }));
    }

    public void CheatSetCredits()
    {
        UserManager.Instance.SaveUserStates(DefaultCredits);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // An ad is shown only when the app goes into the background, no login is pending and the
        // player is not exiting.
        if (pauseStatus && m_CanShowStartAppAds && !m_IsApplicationExiting)
        {
            ShowStartApp();
        }
    }

    /// <summary>
    /// The argument is the login result (or false when offline), not a network test. True requests
    /// server ad properties and preloads an ad; false applies default properties. Either way the
    /// panel is hidden later and the online-only buttons follow the flag.
    /// </summary>
    void Init(bool _IsInternetAvailable)
    {
        UserManager.Instance.SetLoggedIn(_IsInternetAvailable);
        if (_IsInternetAvailable)
        {
            // Notifications are fetched and the panel is hidden only once this callback fires,
            // whatever IsLoaded reports.
            CAdsSystemProperties.Instance.SetServerProperties((IsLoaded) =>
            {
                UpdateNotification();
                HideWaitingPanel();
            });
            LoadStartApp();
        }
        else
        {
            CAdsSystemProperties.Instance.SetDefaultProperties();
            // Offline, the panel is hidden 0.1 s later from a coroutine rather than during this
            // call.
            StartCoroutine(DelayAction(0.1f, () =>
            {
                HideWaitingPanel();
            }));
        }


        // Re-enabled on both branches, possibly before the server properties callback has arrived.
        m_CanShowStartAppAds = true;
        SetStatusButtonByInternetAvailable(_IsInternetAvailable);
    }

    void LoadStartApp()
    {
        StartApp.StartAppWrapper.loadAd();
    }

    void ShowStartApp()
    {
        StartApp.StartAppWrapper.onBackPressed(string.Empty);
    }

    /// <summary>
    /// Waits _DeltaTime seconds of scaled time, then runs the callback once. It never runs if the
    /// GameObject is deactivated or destroyed first.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Only the three online features are toggled; Play, More Slots and Exit stay usable offline.
    /// </summary>
    void SetStatusButtonByInternetAvailable(bool _IsInternetAvailable)
    {
        TournamentButton.interactable = _IsInternetAvailable;
        LeaderboardButton.interactable = _IsInternetAvailable;
        FreeCreditsButton.interactable = _IsInternetAvailable;
    }

    void ShowWaitingPanel()
    {
        LockScreenPanel.SetActive(true);

        MoreSlotsButton.GetComponent<Animator>().SetTrigger("RunHideAnim");
        PlayButton.GetComponent<Animator>().SetTrigger("RunHideAnim");
        TournamentButton.GetComponent<Animator>().SetTrigger("RunHideAnim");
        LeaderboardButton.GetComponent<Animator>().SetTrigger("RunHideAnim");
        FreeCreditsButton.GetComponent<Animator>().SetTrigger("RunHideAnim");
        ExitButton.GetComponent<Animator>().SetTrigger("RunHideAnim");
    }

    void HideWaitingPanel()
    {
        if (LockScreenPanel != null)
        {
            LockScreenPanel.GetComponent<Animator>().PlayInFixedTime("LockScreenPanelAnim");
            PlayButton.GetComponent<Animator>().SetTrigger("RunShowAnim");
            MoreSlotsButton.GetComponent<Animator>().SetTrigger("RunShowAnim");
            TournamentButton.GetComponent<Animator>().SetTrigger("RunShowAnim");
            LeaderboardButton.GetComponent<Animator>().SetTrigger("RunShowAnim");
            FreeCreditsButton.GetComponent<Animator>().SetTrigger("RunShowAnim");
            ExitButton.GetComponent<Animator>().SetTrigger("RunShowAnim");
            
            // After 1.1 s the panel is deactivated and the stored credit balance is checked.
            StartCoroutine(DelayAction(1.1f, () =>
            {
                LockScreenPanel.SetActive(false);
                //check aticheat credits num
                if (ObscuredPrefs.GetInt("Credits") <= 0)
                {
                    PlayButton.interactable = false;
                    FreeCreditsButton.GetComponent<Animator>().SetTrigger("RunScaleUpDownAnim");
                }
            }));
        }
    }

    private void SetDebugText(string _Text)
    {
        // Once the text passes 560 characters it is replaced by the new line instead of appended
        // to, so the debug text stays bounded.
        if (DebugText.text.Length > 560)
        {
            DebugText.text = _Text + '\n';
        }
        else
        {
            DebugText.text += _Text + '\n';
        }
    }

    void UpdateNotification()
    {
        // A zero count leaves the badge as it was; a nonzero count shows it with the number, and
        // the tournament count also sets m_NeedLoadTournamentHistory.
        UserManager.Instance.GetTournamentNotificationsCount((NotificationsCount) =>
        {
            if (NotificationsCount == 0)
                return;
            TornamentNotification.gameObject.SetActive(true);
            TornamentNotificationText.text = NotificationsCount.ToString();
            m_NeedLoadTournamentHistory = true;
        });

        UserManager.Instance.GetFreeCreditsNotificationsCount((NotificationsCount) =>
        {
            if (NotificationsCount == 0)
                return;
            FreeCreditsNotification.gameObject.SetActive(true);
            FreeCreditsNotificationText.text = NotificationsCount.ToString();
        });
    }

}
