/*
 * Runs the player's side of a timed, spin-limited tournament match on the slot screen, talking to
 * the server through GameSparks LogEventRequest events. Init reads the entry cost and type from
 * UserManager, and LoadPlayerStates restores the ID, score, spins and time. StartGame keeps a
 * loaded match ID or else registers a local "Single_" ID and asks the server for a match, retrying
 * until one is found and switching IDs when a MatchFoundMessage arrives. While active and outside
 * a bonus game, Update counts down time and periodically pushes the score. UpdateMatchData
 * rebuilds the on-screen leaderboard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One leaderboard row: display name, Facebook ID used to find the local player, and score.
/// </summary>
public class CParticipantData
{
    public CParticipantData(string _Name, string _FBId, int _Score)
    {
        m_Name = _Name;
        m_FBId = _FBId;
        m_Score = _Score;
    }

    public string m_Name;
    public string m_FBId;
    public int m_Score;
}

public class CTournamentGame : MonoBehaviour {
    public int SpinCount = 10;
    public int DurationTime = 300;
    public int UpdateMatchTime = 60;
    private int CreateMatchPeriod = 60; // seconds delay before one more try to create new match with bot
    public TextMeshProUGUI ScoreText;
    public TextMeshProUGUI TimeLeftText;
    public TextMeshProUGUI SpinLeftText;
    public TextMeshProUGUI WinText;
    /// <summary>
    /// Default only; Init replaces it with UserManager's current entry cost.
    /// </summary>
    private int m_EntryCost = 100;

    public GameObject ParticipiantsUI;
    public GameObject BottomUI;
    public List<CTournamentParticipantUI> ParticipantsUI;
    private List<CParticipantData> m_ParticipantsData;

    private CSlotMachine m_SlotMachine;

    private int m_Score;
    private bool m_IsActive;
    private string m_MatchID;
    /// <summary>
    /// Prefix marking a local match not yet joined with others; UpdateMatchData tests for it to
    /// skip the server.
    /// </summary>
    private string SingleMatchKey = "Single_";
    private int m_SpinLeft;
    private float m_TimeLeft;
    /// <summary>
    /// Seconds since the last score push; UpdateMatchData resets it.
    /// </summary>
    private float m_UpdateDataTime;
    private string m_TournamentType;

    public void Init(CSlotMachine _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_ParticipantsData = new List<CParticipantData>();

        m_EntryCost = UserManager.Instance.GetCurrentTournamentEntryCost();

        m_TournamentType = UserManager.Instance.GetCurrentTournamentType();
    }

    public void SavePlayerStates(int _WinSum, bool _IsBonusGameActive, int _BonusIconType, int _BonusSpinCount )
    {
      

        // The bonus flag is sent as 1 or -1 rather than a bool, and the response is ignored.
        new LogEventRequest().SetEventKey("USER_MATCH_SET_DATA")
            .SetEventAttribute("SpinCount", m_SpinLeft)
            .SetEventAttribute("Score", m_Score)
            .SetEventAttribute("WinSum", _WinSum)
            .SetEventAttribute("IsBonusGameActive",_IsBonusGameActive?1:-1)
            .SetEventAttribute("BonusIconType", _BonusIconType)
                .SetEventAttribute("BonusSpinCount",_BonusSpinCount)
            .SetEventAttribute("ID", m_MatchID).Send((response) =>
            {

            });
    }

    public void LoadPlayerStates(string _MatchID, int _Score, int _SpinLeft, float _TimeLeft)
    {
        m_MatchID = _MatchID;
        m_Score = _Score;
        m_SpinLeft = _SpinLeft;
        m_TimeLeft = _TimeLeft;

        ScoreText.text = m_Score.ToString();
        SpinLeftText.text = m_SpinLeft.ToString();
        SetTimeText(m_TimeLeft);
    }

    public void StartGame()
    {
        m_IsActive = true;
        ParticipiantsUI.SetActive(true);

        if (!m_SlotMachine.IsBonusGameActive())
        {
            SetUIVisible(true, false);
        }

        // A match ID restored by LoadPlayerStates means the match already exists, so creation and
        // listening are skipped.
        if (m_MatchID != null && m_MatchID != string.Empty) return;

        m_MatchID = SingleMatchKey + Time.time.ToString();

        SendAddMatchRequest(m_MatchID);

        // The listener is static, so it is cleared in GameOver and OnDestroy; when it fires, the
        // local ID is deleted on the server and the found match ID is registered in its place.
        MatchFoundMessage.Listener = ((message) =>
        {
            SendDeleteMatchRequest(m_MatchID);
            m_MatchID = message.MatchId;
            SendAddMatchRequest(m_MatchID);
        });
        CreateMatch();
    }

    public void CreateMatch()
    {
        if (!m_IsActive) return;

        new LogEventRequest().SetEventKey("CREATE_MATCH")
            .SetEventAttribute("MatchShortCode", m_TournamentType)
            .SetEventAttribute("Skill", m_EntryCost ).Send((MatchResponse) =>
            {
                // On an error or no match found, it retries after CreateMatchPeriod seconds; the
                // m_IsActive check at the top stops retries after GameOver.
                if (MatchResponse.HasErrors || !MatchResponse.ScriptData.GetBoolean("IsMatchFound").Value)
                {
                    StartCoroutine(DelayAction(CreateMatchPeriod, () => CreateMatch()));
                }
            });
    }

    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// The animated path only plays a state and leaves the object active; the plain path toggles
    /// the object.
    /// </summary>
    public void SetUIVisible(bool _IsVisible, bool _WithAnimation)
    {
        if (_WithAnimation)
        {
            if (_IsVisible)
            {
                BottomUI.GetComponent<Animator>().PlayInFixedTime("BonusBottomUIAnimVisible");
            }
            else
            {
                BottomUI.GetComponent<Animator>().PlayInFixedTime("BonusBottomUIAnimInvisible");
            }
        }
        else
        {
            BottomUI.SetActive(_IsVisible);
        }
    }

    
    public void AddScore(int _Score)
    {
        m_Score += _Score;

        ScoreText.text = m_Score.ToString();

        UpdateMatchData();
    }

    public void SetWin(int _Win)
    {
        WinText.text = _Win.ToString();
    }

    public int GetScore()
    {
        return m_Score;
    }

    public int GetSpinCount()
    {
        return m_SpinLeft;
    }

    public float GetTime()
    {
        return m_TimeLeft;
    }

    public void Spin()
    {
        // The counter may go below zero, but the text never shows a negative count.
        m_SpinLeft--;
        if ( m_SpinLeft >= 0)
        {
            SpinLeftText.text = m_SpinLeft.ToString();
        }
       

        UpdateMatchData();
    }

    public bool CanContinueGame()
    {
        return m_SpinLeft > 0 && m_TimeLeft > 0f;
    }

    private void Update()
    {
        // The tournament clock pauses while a bonus game is running.
        if (!m_IsActive || m_SlotMachine.IsBonusGameActive())
            return;

        m_TimeLeft -= Time.deltaTime;

        if (m_TimeLeft >= 0f)
            SetTimeText(m_TimeLeft);

        // This keeps firing on every frame while time is at or below zero and m_IsActive stays
        // true.
        if (m_TimeLeft <= 0f)
            m_SlotMachine.OnTournamentTimeFinished();

        m_UpdateDataTime += Time.deltaTime;
        // With UpdateMatchTime 60, the score is pushed roughly once a minute even without spins.
        if (m_UpdateDataTime >= UpdateMatchTime)
        {
            UpdateMatchData();
        }
    }

    private void UpdateParticipantsData()
    {
        // Sorting by score descending makes list order the rank.
        m_ParticipantsData = m_ParticipantsData.OrderByDescending(x => x.m_Score).ToList();

        int uiCount = ParticipantsUI.Count;

        for (int i = 0; i < uiCount; i++)
        {
            if (i >= m_ParticipantsData.Count)
            {
                ParticipantsUI[i].gameObject.SetActive(false);
            }
            else
            {
                ParticipantsUI[i].gameObject.SetActive(true);
                ParticipantsUI[i].SetData(i + 1, m_ParticipantsData[i].m_Name, m_ParticipantsData[i].m_FBId, m_ParticipantsData[i].m_Score);
            }
        }

        // When there are more participants than rows and the player ranks below the top uiCount -
        // 1, the lower half of the rows shows a window around the player. With 6 rows, 10 players
        // and the player at index 7, rows 3 to 5 show indices 6 to 8; if the player is last (index
        // 9), the offset 2 gives indices 7 to 9.
        int centerUI = uiCount / 2;

        int myPosition = m_ParticipantsData.FindIndex(x => x.m_FBId == UserManager.Instance.GetFBId());

        if (m_ParticipantsData.Count > uiCount && myPosition > uiCount - 2)
        {
            int offset = 1;
            if (myPosition == m_ParticipantsData.Count - 1)
                offset = 2;

            for (int i = 0; i < uiCount - centerUI; i++)
            {
                int index = myPosition + i - offset;
                ParticipantsUI[i + centerUI].gameObject.SetActive(true);
                ParticipantsUI[i + centerUI].SetData(index + 1, m_ParticipantsData[index].m_Name, m_ParticipantsData[index].m_FBId, m_ParticipantsData[index].m_Score);
            }
        }
    }

    private void UpdateMatchData()
    {
        m_UpdateDataTime = 0f;

        // A single match, or one with no ID, lists only the local player and makes no server call.
        if (m_MatchID == null || m_MatchID.Contains(SingleMatchKey))
        {
            m_ParticipantsData.Clear();
            m_ParticipantsData.Add(new CParticipantData(UserManager.Instance.GetName(), UserManager.Instance.GetFBId(), m_Score));
            UpdateParticipantsData();
        }
        else
        {
            new LogEventRequest().SetEventKey("SET_MATCH_DATA")
                .SetEventAttribute("PlayerFBID", UserManager.Instance.GetFBId())
                .SetEventAttribute("PlayerName", UserManager.Instance.GetName())
                .SetEventAttribute("PlayerScore", m_Score)
                .SetEventAttribute("EntryCost", m_EntryCost)
                .SetEventAttribute("MatchID", m_MatchID)
                .SetEventAttribute("MatchType", m_TournamentType)
                .Send((response) =>
                {
                    if (response.HasErrors)
                        return;

                    m_ParticipantsData.Clear();
                    List<GameSparks.Core.GSData> list = response.ScriptData.GetGSDataList("Players");

                    foreach (var item in list)
                    {
                        // Each server player entry must carry a name, Facebook ID and integer
                        // score.
                        m_ParticipantsData.Add(new CParticipantData(item.GetString("PlayerName").ToString(), item.GetString("PlayerFBID").ToString(), item.GetInt("PlayerScore").Value));
                    }

                    UpdateParticipantsData();
                });
        }
    }

    private void SetTimeText(float _Time)
    {
        // Same mm:ss format as the menu countdown, for example 125.7 s gives "02:05".
        string minutes = Mathf.Floor(_Time / 60).ToString("00");
        string seconds = Mathf.Floor(_Time % 60).ToString("00");

        TimeLeftText.text = minutes + ":" + seconds;
    }

    public void GameOver()
    {
       
        
                // Reports completion and ignores the reply; clearing the listener stops later
                // match swaps.
                new LogEventRequest().SetEventKey( "USER_MATCH_COMPLETE" )
                    .SetEventAttribute( "ID" , m_MatchID ).Send( (SetMatchResponse) =>
                    {
                       
                    } );

        m_IsActive = false;
        MatchFoundMessage.Listener = null;
    }

    private void OnDestroy()
    {
        MatchFoundMessage.Listener = null;
    }
   

    private void SendAddMatchRequest( string _MatchID )
    {
        if( _MatchID == null ) return;

        new LogEventRequest().SetEventKey("USER_MATCH_ADD")
                    .SetEventAttribute("ID", _MatchID)
            .SetEventAttribute( "Type" , m_TournamentType )
            .SetEventAttribute("EntryCost", m_EntryCost ).Send((response) =>
            {
                // After the server registers the match, the leaderboard is refreshed and the slot
                // machine saves player states.
                UpdateMatchData();

                m_SlotMachine.SavePlayerStates();
            });
    }

    private void SendDeleteMatchRequest( string _MatchID)
    {
        if( _MatchID == null ) return;

        new LogEventRequest().SetEventKey("USER_MATCH_DELETE")
            .SetEventAttribute("ID", _MatchID).Send((response) =>
                {

                    

                });
    }
}
