/*
 * Shows the player's tournament match history. UpdateHistory fetches the match records from
 * GameSparks and sorts each match into one of four cases: prize already taken, finished but still
 * in the connect window, finished and needing results, or still running. Results come from a
 * second, asynchronous request for each match. From the scores it works out the player's place and
 * prize. Every match path decrements a shared counter, and the list is sorted and the rows rebuilt
 * only when that counter reaches zero. Each row counts down its own pending time and calls back
 * into UpdateHistory or TakePrize.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One history row. It shows the tournament name, date, place and either the prize, a countdown or
/// a Take button, and it reports back to the CTournamentHistory that created it.
/// </summary>
public class CTournamentHistoryPanel: MonoBehaviour
{
    public Text NmeText;
    public Text DateText;
    public Text PlaceText;
    public Text PrizeText;
    public Button TakeButton;

    /// <summary>
    /// The owning menu. It is used to refresh the whole list when the countdown ends and to claim
    /// the prize.
    /// </summary>
    CTournamentHistory m_ParentMenu;
    string m_ID;

    int m_Prize;
    int m_Place;

    /// <summary>
    /// Seconds left until this match's results are ready. Zero or less means the row has no
    /// countdown.
    /// </summary>
    float m_PendingTime;

    /// <summary>
    /// A place of -1 is shown as "Pending", and a prize of -1 is replaced by the countdown text.
    /// The Take button and the prize text are shown one at a time, never both.
    /// </summary>
    public void Init(string _Name, int _PendingTime, string _Date, int _Place, int _Prize, int _PositionOffsetY, bool _ShowTakeButton, string _ID, RectTransform _ParentPage, CTournamentHistory _ParentMenu)
    {
        m_ParentMenu = _ParentMenu;

        m_PendingTime = _PendingTime;

        m_ID = _ID;
        m_Prize = _Prize;
        m_Place = _Place;

        NmeText.text = _Name;
        DateText.text = _Date;
        PlaceText.text = (_Place != -1) ? _Place.ToString() : "Pending";
        PrizeText.text = (_Prize != -1) ? _Prize.ToString() : GetTimeText(_PendingTime);

        // SetParent keeps the world transform by default, so local scale and position are reset
        // afterwards. Each row then stacks below the previous one by its Y offset.
        gameObject.GetComponent<Transform>().SetParent(_ParentPage);
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        transform.localPosition = new Vector3(0.0f, -_PositionOffsetY, 0.0f);

        TakeButton.gameObject.SetActive(_ShowTakeButton);
        PrizeText.gameObject.SetActive(!_ShowTakeButton);
    }
    /// <summary>
    /// The text is updated only while the time is non-negative, so it never shows a negative value.
    /// Once the time crosses zero, UpdateHistory is called one time, and every later frame returns
    /// early. Example: 0.01 s left and a 0.016 s frame gives -0.006, so the text is left as is and
    /// the list refreshes.
    /// </summary>
    void Update()
    {
        if (m_PendingTime <= 0.0f)
            return;

        m_PendingTime -= Time.deltaTime;

        if (m_PendingTime >= 0.0f)
            PrizeText.text = GetTimeText(m_PendingTime);

        if (m_PendingTime <= 0.0f)
            m_ParentMenu.UpdateHistory();
    }
    /// <summary>
    /// The button is hidden straight away, without waiting for the server reply, so this row cannot
    /// send a second claim.
    /// </summary>
    public void OnTakePrizeButtonClick()
    {
        m_ParentMenu.TakePrize(m_ID, m_Prize, m_Place);

        TakeButton.gameObject.SetActive(false);
        PrizeText.gameObject.SetActive(true);
    }
    /// <summary>
    /// Formats seconds as mm:ss with minutes uncapped, for example 125.4 gives "02:05" and 3725
    /// gives "62:05".
    /// </summary>
    string GetTimeText(float _Time)
    {
        string Min = Mathf.Floor(_Time / 60).ToString("00");
        string Sec = Mathf.Floor(_Time % 60).ToString("00");
        return Min + ":" + Sec;
    }
}

public class CTournamentHistory : MonoBehaviour
{
    AudioSource m_Audio;

    public Image UserAvatarImage;
    public Text UserNameText;
    public Text UserNameTextBg;
    public TextMeshProUGUI UserCreditsText;
    public CTournamentHistoryPanel HistoryPanelBase;
    public ScrollRect HistoryPage;

    /// <summary>
    /// Rows collected by the asynchronous callbacks of UpdateHistory. It is sorted and rendered in
    /// OnTreatedMatchesRequest.
    /// </summary>
    List<CHistoryData> m_MatchesData = new List<CHistoryData>();

    public AudioClip BackClose;
    public AudioClip Take;

    /// <summary>
    /// Row height. The scroll content height is the row count times this value.
    /// </summary>
    public int HistoryPanelOffsetY = 80;
    public float ExitTimeout = 1.0f;
    /// <summary>
    /// Delay between steps of the credit count-up animation.
    /// </summary>
    public float GainCreditsTime = 0.05f;
    /// <summary>
    /// The prize is split into roughly this many steps, for example a prize of 95 gives a step of
    /// ceil(9.5) = 10.
    /// </summary>
    public float CreditsDeltaFactor = 10.0f;

    int m_EntryCost = 0;
    /// <summary>
    /// The number of matches from the last response whose row has not yet been resolved.
    /// </summary>
    int m_NoTreatedMatchesRequestCount = 0;

    int m_Credits = 0;

    /// <summary>
    /// Converts the second-based tournament times into milliseconds, to match the server
    /// timestamps.
    /// </summary>
    int MsecInSec = 1000;

    void Start()
    {
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();

        UserNameText.text = UserManager.Instance.GetName();
        UserNameTextBg.text = UserManager.Instance.GetName();

        // The starting credit total comes from the local ObscuredPrefs store, not from the server.
        m_Credits = ObscuredPrefs.GetInt("Credits");

        SetCreditsText(m_Credits);

        UpdateHistory();

        UserManager.Instance.GetFBAvatar(UserManager.Instance.GetFBId(), delegate (Sprite Avatar) {
            if (Avatar)
            {
                UserAvatarImage.sprite = Avatar;
            }
        });
    }

    public void OnExitButtonCkick()
    {
        m_Audio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, delegate {
            SceneManager.LoadScene("TournamentsMenu");
        }));
    }
    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }
    /// <summary>
    /// Does nothing without a Facebook login. Otherwise it requests the match list. On an error
    /// response the existing rows are left as they are.
    /// </summary>
    public void UpdateHistory()
    {
        if (!UserManager.Instance.IsFBLoggedIn())
            return;

        new LogEventRequest().SetEventKey("USER_MATCH_GET_DATA")
            .Send((response) => {
                if (response.HasErrors)
                    return;

                // The collected data is cleared before the key checks, so a response without
                // "Matches" or "SrvTime" leaves the old rows on screen but empties the data.
                m_MatchesData.Clear();

                GSData scriptData = response.ScriptData;

                if (!scriptData.ContainsKey("Matches"))
                    return;
                if (!scriptData.ContainsKey("SrvTime"))
                    return;

                var TournamentTime = UserManager.Instance.GetTournamentTime() * MsecInSec;
                var ConnectTime = UserManager.Instance.GetTournamentConnectTime() * MsecInSec;

                long SrvTime = (long)scriptData.GetLong("SrvTime");

                List<GSData> Matches = scriptData.GetGSDataList("Matches");
                // The counter starts at the match count. Each branch below must call
                // OnTreatedMatchesRequest exactly once for the rows to be rebuilt.
                m_NoTreatedMatchesRequestCount = Matches.Count;

                for (int MatchIndex = 0; MatchIndex < Matches.Count; ++MatchIndex)
                {
                    GSData CurrentMatch = Matches[MatchIndex];

                    string ID = CurrentMatch.GetString("ID");
                    string Type = CurrentMatch.GetString("Type");
                    string Date = CurrentMatch.GetString("Date");
                    long StartTime = CurrentMatch.GetLong("StartTime").Value;
                    int EntryCost = CurrentMatch.GetInt("EntryCost").Value;
                    int Place = CurrentMatch.GetInt("Place").Value;
                    int Prize = CurrentMatch.GetInt("Prize").Value;
                    bool IsComplete = (CurrentMatch.GetInt("IsComplete").Value == 1);
                    bool IsPrizeGot = (CurrentMatch.GetInt("IsPrizeGot").Value == 1);

                    // The prize was already collected, so the row gets no countdown and no Take
                    // button.
                    if (IsPrizeGot)
                    {
                        m_MatchesData.Add(new CHistoryData(ID, Type, Date, StartTime, EntryCost, Place, Prize, 0, false));
                        OnTreatedMatchesRequest();
                        continue;
                    }

                    // Example: TournamentTime 300 s and ConnectTime 30 s give 300000 and 30000 ms.
                    // A match that started 100000 ms before SrvTime has DeltaTime 100000 and
                    // TotalTime 330000, so PendingTime = ceil(230000 / 1000) = 230 s.
                    var DeltaTime = SrvTime - StartTime;
                    var TotalTime = TournamentTime + ConnectTime;
                    int PendingTime = Mathf.CeilToInt((float)(TotalTime - DeltaTime) / MsecInSec);

                    // The server has not marked the match complete, but its playing time has
                    // passed. The server is told so, the reply is ignored, and the match is
                    // treated as complete locally.
                    if (!IsComplete)
                    {
                        IsComplete = (DeltaTime > TournamentTime);
                        if (IsComplete)
                        {
                            new LogEventRequest().SetEventKey("USER_MATCH_COMPLETE")
                                .SetEventAttribute("ID", ID)
                                .Send((SetMatchResponse) => {
                                
                                });
                        }
                    }
                    
                    // While inside the connect window, the row counts down PendingTime. After the
                    // window, the final standings are fetched.
                    if (IsComplete)
                    {
                        if (DeltaTime < TotalTime)
                        {
                            m_MatchesData.Add(new CHistoryData(ID, Type, Date, StartTime, EntryCost, Place, Prize, PendingTime, false));
                            OnTreatedMatchesRequest();
                        }
                        else
                        {
                            new LogEventRequest().SetEventKey("GET_MATCH_DATA")
                                   .SetEventAttribute("MatchID", ID)
                                   .Send((MatchResponse) => {
                                        if (MatchResponse.HasErrors)
                                        {
                                            OnTreatedMatchesRequest();
                                            return;
                                        }

                                        int PlayerPlace = 0;
                                        int PlayerPrize = 0;

                                        List<GSData> Players = MatchResponse.ScriptData.GetGSDataList("Players");
                                        // With no players recorded, the player takes first place
                                        // and gets the entry cost back.
                                        if (Players.Count == 0)
                                        {
                                            PlayerPlace = 1;
                                            PlayerPrize = EntryCost;
                                        }
                                        else
                                        {
                                            List<CParticipantData> PlayersData = new List<CParticipantData>();
                                            foreach (var Player in Players)
                                                PlayersData.Add(new CParticipantData(Player.GetString("PlayerName").ToString(), Player.GetString("PlayerFBID").ToString(), Player.GetInt("PlayerScore").Value));

                                            // Scores are ranked highest first, and the place is
                                            // the index plus one. If the player's Facebook id is
                                            // not in the list, index 0 (first place) is used.
                                            PlayersData = PlayersData.OrderByDescending(x => x.m_Score).ToList();

                                            int CurrentPlayerIndex = PlayersData.FindIndex(x => (x.m_FBId == UserManager.Instance.GetFBId()));
                                            if (CurrentPlayerIndex < 0)
                                                CurrentPlayerIndex = 0;

                                            PlayerPlace = CurrentPlayerIndex + 1;

                                            var TournamentData = UserManager.Instance.GetTournamentData(Type);
                                            var PrizePoolFactors = TournamentData.m_PrizePool;

                                            int PrizeCount = PrizePoolFactors.Count;
                                            int CurrentPlayersCount = PlayersData.Count;

                                            // Places beyond the number of prize-pool factors get
                                            // nothing.
                                            if (PlayerPlace > PrizeCount)
                                            {
                                                PlayerPrize = 0;
                                            }
                                            else
                                            {
                                                // The fund is players times entry cost. If fewer
                                                // players took part than there are prize slots, the
                                                // factors of the empty slots are split evenly among
                                                // the players. Example: factors [0.5, 0.3, 0.2], 2
                                                // players and an entry cost of 100 give a fund of
                                                // 200 and a share of 0.1. First place gets ceil(0.6
                                                // * 200) = 120 and second gets 80.
                                                var FundSize = CurrentPlayersCount * EntryCost;

                                                float PlayerPrizeFactor = PrizePoolFactors[CurrentPlayerIndex];
                                                if (CurrentPlayersCount >= PrizeCount)
                                                {
                                                    PlayerPrize = Mathf.CeilToInt(PlayerPrizeFactor * FundSize);
                                                }
                                                else
                                                {
                                                    float ReturnFactorSum = 0.0f;
                                                    for (int i = CurrentPlayersCount; i < PrizeCount; ++i)
                                                        ReturnFactorSum += PrizePoolFactors[i];

                                                    ReturnFactorSum /= CurrentPlayersCount;

                                                    PlayerPrize = Mathf.CeilToInt((PlayerPrizeFactor + ReturnFactorSum) * FundSize);
                                                }
                                            }
                                        }

                                        // A zero prize is recorded on the server right away, so
                                        // the row needs no Take button. A positive prize waits for
                                        // the player to click it.
                                        if (PlayerPrize <= 0)
                                        {
                                            TakePrize(ID, PlayerPrize, PlayerPlace);
                                        }

                                        m_MatchesData.Add(new CHistoryData(ID, Type, Date, StartTime, EntryCost, PlayerPlace, PlayerPrize, 0, (PlayerPrize > 0)));

                                        OnTreatedMatchesRequest();
                           });
                        }
                    }
                    else
                    {
                        // Matches still being played add no row. They only count as resolved.
                        OnTreatedMatchesRequest();
                    }
                }

        });
    }
    /// <summary>
    /// Records the claim on the server. Only after a successful reply with a positive prize are the
    /// credits added and the sound played.
    /// </summary>
    public void TakePrize(string _ID, int _PlayerPrize, int _PlayerPlace)
    {
        new LogEventRequest().SetEventKey("USER_MATCH_GIVE_PRIZE")
            .SetEventAttribute("Prize", _PlayerPrize)
            .SetEventAttribute("Place", _PlayerPlace)
            .SetEventAttribute("ID", _ID)
            .Send((SetMatchResponse) => {
                if (SetMatchResponse.HasErrors)
                    return;

            if (_PlayerPrize <= 0)
                return;

            AddCredits(_PlayerPrize);

            m_Audio.PlayOneShot(Take);
            
        });
    }

    /// <summary>
    /// Runs once per resolved match. The rebuild happens only when no unresolved matches remain.
    /// </summary>
    void OnTreatedMatchesRequest()
    {
        --m_NoTreatedMatchesRequestCount;
        if (m_NoTreatedMatchesRequestCount > 0)
            return;

        // Removes the previous rows. Destroy takes effect at the end of the frame, so the new rows
        // are added alongside them until then.
        foreach (Transform child in HistoryPage.content)
        {
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }

        // Newest matches first, by start timestamp.
        m_MatchesData = m_MatchesData.OrderByDescending(x => x.m_StartTime).ToList();

        // Resizes the scroll content to fit every row.
        HistoryPage.content.sizeDelta = new Vector2(HistoryPage.content.sizeDelta.x, m_MatchesData.Count * HistoryPanelOffsetY);
        for (var i = 0; i < m_MatchesData.Count; ++i)
        {
            CHistoryData CurrentHistory = m_MatchesData[i];

            var HistoryPanel = Instantiate(HistoryPanelBase);
            // The display name is looked up from the tournament type string stored with the match.
            HistoryPanel.Init(UserManager.Instance.GetTournamentData(CurrentHistory.m_Type).m_Name, 
                CurrentHistory.m_PendingTime,
                CurrentHistory.m_Date,
                CurrentHistory.m_Place,
                CurrentHistory.m_Prize,
                i * HistoryPanelOffsetY,
                CurrentHistory.m_ShowTakeButton,
                CurrentHistory.m_ID,
                HistoryPage.content,
                this);
        }
    }

    /// <summary>
    /// The new total is saved at once, while the on-screen counter counts up from the old value.
    /// </summary>
    void AddCredits(int _Credits)
    {
        int start = m_Credits;
        m_Credits += _Credits;

        int CreditsDelta = Mathf.CeilToInt(_Credits / CreditsDeltaFactor);

        ShowGainCreditsText(start, CreditsDelta);

        UserManager.Instance.SaveUserStates(m_Credits);
    }
    public void SetCreditsText(int _Credits)
    {
        UserCreditsText.text = _Credits.ToString();
    }
    /// <summary>
    /// Shows the value, then schedules itself for value plus step until it passes the total, then
    /// shows the exact total. Example: total 595 from 500 with step 10 shows 500, 510 up to 590,
    /// then 595. TakePrize only credits positive prizes, so the step is at least 1 and the loop
    /// ends.
    /// </summary>
    void ShowGainCreditsText(int _IncreaseCredits, int _CreditsDelta)
    {
        if (_IncreaseCredits > m_Credits)
        {
            SetCreditsText(m_Credits);
            return;
        }

        SetCreditsText(_IncreaseCredits);

        StartCoroutine(DelayAction(GainCreditsTime, delegate {
            ShowGainCreditsText(_IncreaseCredits + _CreditsDelta, _CreditsDelta);
        }));
    }
}
