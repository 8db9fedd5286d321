/*
 * Drives one tournament row in a menu list. Init stores the tournament's saved match progress,
 * fills the texts, parents the row under the page at a downward offset and picks which buttons
 * show. Update counts the remaining replay time down, refreshing the countdown and re-evaluating
 * the buttons once it runs out. The Play and Replay handlers copy the tournament into UserManager
 * through SetCurrentTournament before loading a scene, and Replay also sets the
 * "IsTournamentActive" pref.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CTournamentButton : MonoBehaviour
{
    private AudioSource m_Audio;

    public Text NameText;
    public Text EntryCostText;
    public Text PrizePoolText;
    public Button PlayButton;
    public Button RePlayButton;
    public Text RePlayTimeText;
    public Button GetCreditsButton;

    public AudioClip ButtonClick;

    /// <summary>
    /// Saved match progress, passed on to SetCurrentTournament only while time remains.
    /// </summary>
    private string m_ID;
    private string m_Type;
    private int m_Bet;
    private bool m_IsActive;
    private int m_SpinCount;
    private float m_TimeLeft;
    private int m_Score;
    private int m_WinSum;
    private bool m_IsBonusGameActive;
    private int m_BonusIconType;
    private int m_BonusSpinCount;
    private int m_EntryCost;
    private int m_Credits;

    private RectTransform m_ParentPage;

    public void Init(string _ID, string _Type, int _Bet, bool _IsActive, int _SpinCount, float _TimeLeft
        , int _Score, int _WinSum, bool _IsBonusGameActive, int _BonusIconType, int _BonusSpinCount
        , int _EntryCost, int _Credits, string _Name, int _PrizePool, int _PositionOffsetY, RectTransform _ParentPage)
    {
        m_ID = _ID;
        m_Type = _Type;
        m_Bet = _Bet;
        m_IsActive = _IsActive;
        m_SpinCount = _SpinCount;
        m_TimeLeft = _TimeLeft;
        m_Score = _Score;
        m_WinSum = _WinSum;
        m_IsBonusGameActive = _IsBonusGameActive;
        m_BonusIconType = _BonusIconType;
        m_BonusSpinCount = _BonusSpinCount;
        m_EntryCost = _EntryCost;
        m_Credits = _Credits;
        NameText.text = _Name;
        EntryCostText.text = _EntryCost.ToString();
        PrizePoolText.text = _PrizePool.ToString();
       

        gameObject.GetComponent<Transform>().SetParent(_ParentPage);
        transform.localScale = new Vector3(1f, 1f, 1f);
        // Negated so that larger offsets stack rows further down the page.
        transform.localPosition = new Vector3(0f, -_PositionOffsetY, 0f);

        // Fetched here, so the click handlers depend on Init having run.
        m_Audio = GetComponent<AudioSource>();
        UpdateButtonState();
    }

    private void Update()
    {
        // Stops ticking once time is at or below zero, so the button refresh below runs only on
        // the frame the countdown crosses zero.
        if (m_TimeLeft <= 0f)
            return;

        m_TimeLeft -= Time.deltaTime;

        if (m_TimeLeft >= 0f)
        {
            UpdateTimeText();
        }

        if (m_TimeLeft <= 0f)
        {
            UpdateButtonState();
        }
    }

    public void OnPlayButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);
        SetCurrentTournament();
        SceneManager.LoadScene("TournamentsInfo");
    }

    public void OnRePlayButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);
        SetCurrentTournament();
        // The pref is saved before the slot scene loads so that scene can read it.
        ObscuredPrefs.SetBool("IsTournamentActive", true);
        ObscuredPrefs.Save();
        SceneManager.LoadScene("Slot1");
    }

    public void OnGetCregitsButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);
        UserManager.Instance.SetPreviousScene("TournamentsMenu");
        SceneManager.LoadScene("FreeCredits");
    }

    /// <summary>
    /// An inactive tournament shows only a disabled Play button and leaves the other buttons as
    /// they are. Otherwise, remaining time shows Replay and the timer; no time with enough credits
    /// shows Play; no time with, for example, 80 credits against a cost of 100 shows Get Credits.
    /// </summary>
    private void UpdateButtonState()
    {
        if (!m_IsActive)
        {
            PlayButton.gameObject.SetActive(true);
            PlayButton.interactable = false;

            return;
        }

        bool haveTime = m_TimeLeft > 0f;
        bool haveCredits = m_Credits >= m_EntryCost;

        if (haveTime)
            UpdateTimeText();

        RePlayButton.gameObject.SetActive(haveTime);
        RePlayTimeText.gameObject.SetActive(haveTime);

        PlayButton.gameObject.SetActive(haveCredits && !haveTime);
        GetCreditsButton.gameObject.SetActive(!haveCredits && !haveTime);
    }

    private void UpdateTimeText()
    {
        if (m_TimeLeft <= 0f)
        {
            RePlayTimeText.text = "00:00";
            return;
        }

        // For example, 125.7 s gives "02" and "05", shown as "02:05".
        string minutes = Mathf.Floor(m_TimeLeft / 60).ToString("00");
        string seconds = Mathf.Floor(m_TimeLeft % 60).ToString("00");

        RePlayTimeText.text = minutes + ":" + seconds;
    }

    private void SetCurrentTournament()
    {
        // With time left, the stored progress is resumed; otherwise a fresh run is described with
        // a null ID, UserManager's default spin count and time, zero score and win, and bonus icon
        // -1.
        bool haveTime = m_TimeLeft > 0f;

        CCurrentTournamentData data = new CCurrentTournamentData(
            haveTime ? m_ID : null,
            m_Type,
            m_Bet,
            haveTime ? m_SpinCount : UserManager.Instance.GetTournamentSpinCount(),
            haveTime ? Mathf.CeilToInt(m_TimeLeft) : UserManager.Instance.GetTournamentTime(),
            haveTime ? m_Score : 0,
            haveTime ? m_WinSum : 0,
            haveTime ? m_IsBonusGameActive : false,
            haveTime ? m_BonusIconType : -1,
            haveTime ? m_BonusSpinCount : 0);

        UserManager.Instance.SetCurrentTournament(data);
        UserManager.Instance.SetCurrentTournamentType(m_Type);
        UserManager.Instance.SetCurrentTournamentEntryCost(m_EntryCost);
        UserManager.Instance.SetCurrentTournamentBet(m_Bet);
    }
}
