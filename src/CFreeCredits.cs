/*
 * Runs the free-credits screen. It loads the stored credit balance and reads the reward amounts
 * and cooldowns from GameSparks. Each frame it counts down the fortune-wheel and hourly timers,
 * and it requests Tapjoy video and offer placements. Tapjoy results arrive through static events
 * that OnEnable subscribes and OnDisable removes. Each outcome is shown as a single modal panel,
 * tracked together by CurrentShowedPanel and ShowPanelState, while Update re-requests a placement
 * as long as the loading panel stays up. Earned credits pass through AddCredits, which saves the
 * new total and animates the displayed number upward in steps scheduled with DelayAction
 * coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using TapjoyUnity;     

public class CFreeCredits: MonoBehaviour
{
    public TextMeshProUGUI  CreditsText = null;

    public AudioClip ButtonClick = null;
    public AudioClip BackClose = null;

    public Button FortuneWheelButton = null;
    public Button EveryHourButton = null;

    public Text FortuneWheelTimeText = null;
    public Text EveryHourTimeText = null;

    public Text DebugText = null;
    public bool ShowDebugText = false;

    public GameObject LoadingPanel = null;
    public GameObject FailurePanel = null;
    public GameObject NotAvaiblePanel = null;
    public GameObject SuccessfulPane = null;
    public GameObject NoInternetPanel = null;
    /// <summary>
    /// The one lock panel now active, or null when none is shown; ShowLockPanel and
    /// HideCurrentLockPanel keep it in step with ShowPanelState.
    /// </summary>
    private GameObject CurrentShowedPanel = null;

    /// <summary>
    /// Seconds waited and re-requests made for the current placement request; showing the loading
    /// panel resets both to zero.
    /// </summary>
    private float TapjoyConnectionTimeCurrent = 0f;
    private float TapjoyConnectionQtyCurrent = 0;

    private AudioSource m_Audio;
    private int m_Credits;

    /// <summary>
    /// Remaining cooldowns in seconds; Update counts them down only while they are positive, and
    /// zero means the button is ready.
    /// </summary>
    private float m_FortuneWheelTime = 0f;
    private float m_EveryHourTime = 0f;

    /// <summary>
    /// Reward amounts read from the "FreeCredits" property in Start; they stay 0 until that
    /// response arrives.
    /// </summary>
    private int m_EveryHourReward = 0;
    private int m_WatchVideoReward = 0;
    private int m_GetOfferReward = 0;

    /// <summary>
    /// Delay in seconds, passed to WaitForSeconds, between two steps of the credit count-up
    /// animation.
    /// </summary>
    public float GainCreditsTime = 500.0f;
    /// <summary>
    /// The reward is divided by this to get the per-step increment, e.g. a reward of 25 gives
    /// CeilToInt(25 / 10f) = 3 credits per step.
    /// </summary>
    public float CreditsDeltaFactor = 10.0f;
    public float ExitTimeout = 0.5f;

    /// <summary>
    /// With these limits, a request still loading after 5 s is re-sent, again after 10 s, and at 15
    /// s (count 2 is not below 2) the failure panel replaces it.
    /// </summary>
    private float TapjoyConnectionTimeLimit = 5f;
    private float TapjoyConnectionQtyLimit = 2;

    /// <summary>
    /// Seconds between Tapjoy currency balance polls.
    /// </summary>
    private float TapjoyUpdateTime = 4f;

    /// <summary>
    /// The server reports cooldown periods in milliseconds; dividing by this converts them to the
    /// seconds the timers use.
    /// </summary>
    private int MsecInSec = 1000;

    /// <summary>
    /// Which lock panel is up; espNone means no panel, and Update's retry only runs in espLoading.
    /// </summary>
    private enum EnumShowedPanel
    {
        espNone = 0,
        espLoading,
        espFailure,
        espNotAvaible,
        espSuccessful,
        espNoInternet
    }

    /// <summary>
    /// Which placement the loading panel waits on, so Update knows which one to re-request.
    /// </summary>
    private enum EnumTapjoyTypeAds
    {
        espNone = 0,
        Video,
        GetOffer,
    }

    private EnumShowedPanel ShowPanelState = EnumShowedPanel.espNone;
    private EnumTapjoyTypeAds TapjoyTypeAds = EnumTapjoyTypeAds.espNone;    

    void Start()
    {	
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();

	    // The key is set before any ObscuredPrefs read, so "Credits" is read with the shared key.
	    ObscuredPrefs.CryptoKey = CSlotMachine.AntiCheatCryptoKey;
        
        m_Credits = ObscuredPrefs.GetInt("Credits");

        SetCreditsText(m_Credits);
		
        ShowPanelState = EnumShowedPanel.espNone;
        TapjoyTypeAds = EnumTapjoyTypeAds.espNone;

        if (DebugText != null)
        {
            DebugText.gameObject.SetActive(ShowDebugText);
        }

        InitTapjoy();

        // The button states are refreshed only after the reward amounts arrive. An error shows the
        // no-internet panel, and dismissing that panel leaves the screen.
        new GameSparks.Api.Requests.GetPropertyRequest().SetPropertyShortCode("FreeCredits").Send((PropertyResponse) => 
        {
            if (PropertyResponse.HasErrors)
            {
                ShowLockPanel(EnumShowedPanel.espNoInternet);
                return;
            }

            GameSparks.Core.GSData Properties = PropertyResponse.Property;

            GameSparks.Core.GSData EveryHour = Properties.GetGSData("EveryHour");
            m_EveryHourReward = EveryHour.GetInt("Reward").Value;

            GameSparks.Core.GSData WatchVideo = Properties.GetGSData("WatchVideo");
            m_WatchVideoReward = WatchVideo.GetInt("Reward").Value;

            GameSparks.Core.GSData GetOffer = Properties.GetGSData("GetOffer");
            m_GetOfferReward = GetOffer.GetInt("Reward").Value;

            UpdateFortuneWheelButtonState();
            UpdateEveryHourButtonState();
        });
    }

    /// <summary>
    /// GetTimeText clamps the last, negative tick to 00:00:00, and each button is re-enabled on the
    /// frame its timer crosses zero.
    /// </summary>
    void Update()
    {
        if (m_EveryHourTime > 0)
        {
            m_EveryHourTime -= Time.deltaTime;
            EveryHourTimeText.text = GetTimeText(m_EveryHourTime);
            
            if (m_EveryHourTime <= 0)
            {
                EveryHourButton.interactable = true;
            }
        }

        if (m_FortuneWheelTime > 0)
        {
            m_FortuneWheelTime -= Time.deltaTime;
            FortuneWheelTimeText.text = GetTimeText(m_FortuneWheelTime);

            if (m_FortuneWheelTime <= 0)
            {
                FortuneWheelButton.interactable = true;
            }
        }  

        // Retries need both conditions: a result panel or HideCurrentLockPanel clears the loading
        // state, and that stops this block.
        if (ShowPanelState == EnumShowedPanel.espLoading && TapjoyTypeAds != EnumTapjoyTypeAds.espNone)
        {
            TapjoyConnectionTimeCurrent += Time.deltaTime;
            if (TapjoyConnectionTimeCurrent >= TapjoyConnectionTimeLimit)
            {
                // Each retry creates a fresh placement by name and requests content again; the
                // time counter restarts so the next attempt gets the full limit.
                if (TapjoyConnectionQtyCurrent < TapjoyConnectionQtyLimit)
                {
                    TapjoyConnectionTimeCurrent = 0f;
                    ++TapjoyConnectionQtyCurrent;
                    SetDebugText("RECONECT...." + TapjoyConnectionQtyCurrent);
                    if (TapjoyTypeAds == EnumTapjoyTypeAds.Video)
                    {
                        SetDebugText("TJPlacement.CreatePlacement('Video')");
                        TJPlacement VideoPlacement = TJPlacement.CreatePlacement("Video");
                        if (VideoPlacement != null)
                        {
                            SetDebugText("VideoPlacement.RequestContent();");
                            VideoPlacement.RequestContent();
                        }
                    }
                    if (TapjoyTypeAds == EnumTapjoyTypeAds.GetOffer)
                    {
                        SetDebugText("TJPlacement.CreatePlacement('Offer');");
                        TJPlacement OfferPlacement = TJPlacement.CreatePlacement("Offer");
                        if (OfferPlacement != null)
                        {
                            SetDebugText("OfferPlacement.RequestContent();");
                            OfferPlacement.RequestContent();
                        }
                    }
                }
                else
                {
                    ShowLockPanel(EnumShowedPanel.espFailure);
                }                
            }
        }
    }

    /// <summary>
    /// Called through TJPlacement.OnRequestSuccess. The loading panel is swapped for the success or
    /// not-available panel, which also ends Update's retry loop.
    /// </summary>
    public void TapjoyOnRequestSuccess(TJPlacement _Placement)
    {
        SetDebugText("TapjoyOnRequestSuccess " + _Placement.GetName());
        if (_Placement.IsContentAvailable())
        {
            SetDebugText("_Placement.ShowContent " + _Placement.GetName());
            ShowLockPanel(EnumShowedPanel.espSuccessful);
            _Placement.ShowContent();
        }
        else
        {
            SetDebugText("ERROR _Placement.IsContentAvailable()");
            ShowLockPanel(EnumShowedPanel.espNotAvaible);
        }
    }

    /// <summary>
    /// Any request failure replaces the loading panel with the failure panel and so ends the
    /// retries.
    /// </summary>
    public void OnRequestFailure(TJPlacement placement, string error)
    {
        SetDebugText("OnRequestFailure " + placement.GetName() + " " + error);
        ShowLockPanel(EnumShowedPanel.espFailure);
    }

    /// <summary>
    /// Only writes debug text; any open panel and the retry timer are left as they are.
    /// </summary>
    public void OnConnectFailure()
    {
        SetDebugText("OnConnectFailure!!!!!!");
    }

    /// <summary>
    /// Balance responses are only logged; credits change only through OnEarnedCurrency.
    /// </summary>
    public void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
    {
        Debug.Log("= = = Tapjoy CurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);
    }

    public void HandleGetCurrencyBalanceResponseFailure(string error)
    {
        Debug.Log("= = = Tapjoy CurrencyBalanceResponseFailure: " + error);
    }

    /// <summary>
    /// Tapjoy reports newly earned currency here, and it is added to the local balance and saved.
    /// </summary>
    public void HandleEarnedCurrency(string currencyName, int amount)
    {
        AddCredits(amount);
    }

    /// <summary>
    /// The button is only interactable after the fortune-wheel cooldown has ended.
    /// </summary>
    public void OnFortuneWheelButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);
        SceneManager.LoadScene("FortuneWheel");
    }

    /// <summary>
    /// Disabling the button before the request blocks further taps until the response arrives. An
    /// error re-enables it. On success the reward is added and the cooldown is fetched again, which
    /// sets the new timer and disables the button.
    /// </summary>
    public void OnEveryHourButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);

        EveryHourButton.interactable = false;
        new GameSparks.Api.Requests.LogEventRequest().SetEventKey("USER_FREE_CREDITS_EVERY_HOUR_SET_TIME").Send((response) => 
        {
            if (response.HasErrors)
            {
                EveryHourButton.interactable = true;
                return;
            }
            AddCredits(m_EveryHourReward);
            UpdateEveryHourButtonState();
        });
    }

    /// <summary>
    /// If CreatePlacement returns null, nothing is shown. Otherwise the ad type is set before the
    /// loading panel appears, because Update's retry needs both.
    /// </summary>
    public void OnWatchButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);

        SetDebugText("TJPlacement.CreatePlacement('Video')");
        TJPlacement VideoPlacement = TJPlacement.CreatePlacement("Video");
        if (VideoPlacement != null)
        {
            SetDebugText("VideoPlacement.RequestContent();");

            TapjoyTypeAds = EnumTapjoyTypeAds.Video;
            ShowLockPanel(EnumShowedPanel.espLoading);
            VideoPlacement.RequestContent();
        }        
    }

    public void OnGetOfferButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);
        SetDebugText("TJPlacement.CreatePlacement('Offer');");
        var OfferPlacement = TJPlacement.CreatePlacement("Offer");
        if (OfferPlacement != null)
        {
            SetDebugText("OfferPlacement.RequestContent();");
            TapjoyTypeAds = EnumTapjoyTypeAds.GetOffer;
            ShowLockPanel(EnumShowedPanel.espLoading);
            OfferPlacement.RequestContent();
        }
    }

    /// <summary>
    /// The scene change waits ExitTimeout seconds, so the BackClose clip starts before the scene
    /// unloads.
    /// </summary>
    public void OnExitButtonClick()
    {
        m_Audio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            string PreviousScene = UserManager.Instance.GetPreviousScene();
            // Going back to Slot1 needs a positive balance; with zero or fewer credits the target
            // becomes null and Lobby is loaded, otherwise the tournament flag is cleared and saved
            // first.
            if (PreviousScene == "Slot1")
            {
                if (m_Credits <= 0)
                {
                    PreviousScene = null;
				}
				else
				{
					ObscuredPrefs.SetBool ("IsTournamentActive", false);
					ObscuredPrefs.Save ();
                }
            }
			SceneManager.LoadScene(PreviousScene != null ? PreviousScene : "Lobby");
        }));
    }

    /// <summary>
    /// Connects only when not already connected, then starts the self-repeating balance poll.
    /// </summary>
    public void InitTapjoy()
    {
        if (!Tapjoy.IsConnected)
        {
            Tapjoy.Connect();
        }

        SetDebugText("InitTapjoy");

        TapjoyUpdateCurrencyBalance();
    }

    /// <summary>
    /// The Tapjoy events are static, so the handlers are added here and removed in OnDisable; this
    /// keeps a closed screen from being called after a scene change.
    /// </summary>
    public void OnEnable()
    {
        TJPlacement.OnRequestSuccess += TapjoyOnRequestSuccess;
        TJPlacement.OnRequestFailure += OnRequestFailure;
        
        Tapjoy.OnConnectFailure += OnConnectFailure;

        Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
        Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
    }

    public void OnDisable()
    {
        TJPlacement.OnRequestSuccess -= TapjoyOnRequestSuccess;
        TJPlacement.OnRequestFailure -= OnRequestFailure;

        Tapjoy.OnConnectFailure -= OnConnectFailure;

        Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
        Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;
    }

    /// <summary>
    /// Each call requests the balance and schedules itself again after TapjoyUpdateTime seconds, so
    /// polling continues while this object stays active.
    /// </summary>
    private void TapjoyUpdateCurrencyBalance()
    {
        Tapjoy.GetCurrencyBalance();

        StartCoroutine(DelayAction(TapjoyUpdateTime, () =>
        {
            TapjoyUpdateCurrencyBalance();
        }));
    }

    /// <summary>
    /// The real total is updated and saved at once; only the text is animated. Example: balance
    /// 100, reward 25 gives a step of 3, so the text shows 100, 103, ..., 124, then 127 exceeds 125
    /// and the exact 125 is shown.
    /// </summary>
    private void AddCredits(int _Credits)
    {
        int IncreaseCredits = m_Credits;
        m_Credits += _Credits;
        int CreditsDelta = Mathf.CeilToInt(_Credits / CreditsDeltaFactor);
        ShowGainCreditsText(IncreaseCredits, CreditsDelta);
        UserManager.Instance.SaveUserStates(m_Credits);
    }

    private void SetCreditsText(int _Credits)
    {
        CreditsText.text = _Credits.ToString();
    }

    /// <summary>
    /// Recurses through DelayAction, each time showing the running value and adding the step. It
    /// stops once the value passes m_Credits and then shows the exact total. Because it compares
    /// against the current m_Credits, a later AddCredits raises the target of an animation already
    /// running.
    /// </summary>
    private void ShowGainCreditsText(int _IncreaseCredits, int _CreditsDelta)
    {
        if (_IncreaseCredits > m_Credits)
        {
            SetCreditsText(m_Credits);
            return;
        }

        SetCreditsText(_IncreaseCredits);

        StartCoroutine(DelayAction(GainCreditsTime, () =>
        {
            ShowGainCreditsText(_IncreaseCredits + _CreditsDelta, _CreditsDelta);
        }));
    }

    /// <summary>
    /// Waits the given seconds (scaled game time) and then invokes the callback; every delayed step
    /// in this class goes through here.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Negative input is clamped to zero. Only the hour, minute and second components are printed,
    /// so 3725.4 s shows "01:02:05", and a span of a day or more loses its days.
    /// </summary>
    private string GetTimeText(float _TimeInSec)
    {
        if (_TimeInSec < 0)
        {
            _TimeInSec = 0;
        }

        System.TimeSpan time = System.TimeSpan.FromSeconds(_TimeInSec);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// The server returns the period and the elapsed time in milliseconds. Elapsed above the period
    /// means ready; otherwise the remainder becomes the timer, e.g. 3 600 000 − 3 000 000 = 600 000
    /// ms gives 600 s, shown as "00:10:00".
    /// </summary>
    private void UpdateFortuneWheelButtonState()
    {
        new GameSparks.Api.Requests.LogEventRequest().SetEventKey("USER_FREE_CREDITS_FORTUNE_GET_SPIN_TIME").Send((response) => 
        {
            if (response.HasErrors)
            {
                ShowLockPanel(EnumShowedPanel.espNoInternet);
                return;
            }

            GameSparks.Core.GSData scriptData = response.ScriptData;
            long Period = scriptData.GetLong("FortuneSpinPeriod").Value;
            long DeltaTime = scriptData.GetLong("FortuneSpinDeltaTime").Value;

            if (DeltaTime > Period)
            {
                m_FortuneWheelTime = 0;
                FortuneWheelButton.interactable = true;
            }
            else
            {
                m_FortuneWheelTime = (float)(Period - DeltaTime) / MsecInSec;
                FortuneWheelButton.interactable = false;
            }

            FortuneWheelTimeText.text = GetTimeText(m_FortuneWheelTime);
        });
    }

    /// <summary>
    /// Same calculation as the fortune-wheel state, using the hourly event and keys.
    /// </summary>
    private void UpdateEveryHourButtonState()
    {
        new GameSparks.Api.Requests.LogEventRequest().SetEventKey("USER_FREE_CREDITS_EVERY_HOUR_GET_TIME").Send((response) =>
        {
            if (response.HasErrors)
            {
                ShowLockPanel(EnumShowedPanel.espNoInternet);
                return;
            }

            GameSparks.Core.GSData scriptData = response.ScriptData;
            long Period = scriptData.GetLong("EveryHourPeriod").Value;
            long DeltaTime = scriptData.GetLong("EveryHourDeltaTime").Value;

            if (DeltaTime > Period)
            {
                m_EveryHourTime = 0;
                EveryHourButton.interactable = true;
            }
            else
            {
                m_EveryHourTime = (float)(Period - DeltaTime) / MsecInSec;
                EveryHourButton.interactable = false;
            }

            EveryHourTimeText.text = GetTimeText(m_EveryHourTime);
        });
    }

    /// <summary>
    /// Appends each message on a new line, and only when a DebugText exists and ShowDebugText is
    /// on.
    /// </summary>
    private void SetDebugText(string Value)
    {
        if (DebugText != null && ShowDebugText)
        {
            DebugText.text += "\n" +Value;
        }
    }

    /// <summary>
    /// Unity calls this when a click ends on this object's collider. Result panels close this way,
    /// but the loading panel is not in the list and cannot be dismissed by a click.
    /// </summary>
    private void OnMouseUp()
    {
        if (CurrentShowedPanel == null)
        {
            return;
        }

        switch (ShowPanelState)
        {
            case EnumShowedPanel.espFailure:
            case EnumShowedPanel.espNotAvaible:
            case EnumShowedPanel.espSuccessful:
            case EnumShowedPanel.espNoInternet:
            {
                HideCurrentLockPanel();
            }
            break;
        }
    }

    /// <summary>
    /// Any open panel is hidden first. If that panel is the no-internet one, hiding it starts the
    /// exit instead and the panel stays visible.
    /// </summary>
    private void ShowLockPanel(EnumShowedPanel TypePanel)
    {
        if (CurrentShowedPanel != null)
        {
            HideCurrentLockPanel();
        }

        switch (TypePanel)
        {
            case EnumShowedPanel.espLoading:
            {
                CurrentShowedPanel = LoadingPanel;
                // Each new loading state starts with a zero timer and zero re-requests, giving
                // every request the full retry allowance.
                TapjoyConnectionTimeCurrent = 0f;
                TapjoyConnectionQtyCurrent = 0f;
            }
            break;

            case EnumShowedPanel.espFailure:
            {
                CurrentShowedPanel = FailurePanel;
            }
            break;

            case EnumShowedPanel.espNotAvaible:
            {
                CurrentShowedPanel = NotAvaiblePanel;
            }
            break;

            case EnumShowedPanel.espSuccessful:
            {
                CurrentShowedPanel = SuccessfulPane;
            }
            break;

            case EnumShowedPanel.espNoInternet:
            {
                CurrentShowedPanel = NoInternetPanel;
            }
            break;
        }

        // The panel is activated and the state is recorded together, so OnMouseUp and Update see a
        // matching panel and state.
        CurrentShowedPanel.SetActive(true);
        ShowPanelState = TypePanel;
    }

    /// <summary>
    /// Dismissing the no-internet panel leaves the screen through the exit path. Any other panel
    /// clears the state and the ad type, so Update stops retrying.
    /// </summary>
    public void HideCurrentLockPanel()
    {        
        if (ShowPanelState == EnumShowedPanel.espNoInternet)
        {
            OnExitButtonClick();
            return;
        }
        ShowPanelState = EnumShowedPanel.espNone;        
        TapjoyTypeAds = EnumTapjoyTypeAds.espNone;
        CurrentShowedPanel.SetActive(false);
        CurrentShowedPanel = null;
    }
}
