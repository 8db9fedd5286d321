/*
 * Lets the player pick a tournament type and a stake. Start shows the user header and stops there
 * without a Facebook login. Otherwise it wires four type toggles and loads the "Tournaments"
 * property. The global spin count, time and connect time go into UserManager, and the entry costs
 * and tournament list are kept here. Turning on the saved group's toggle raises its change event,
 * which starts selection. Selection asks for the player's unfinished matches of that type and
 * builds one plank per entry cost, restoring saved progress where a match exists. It then shows
 * only that type's page.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CTournamentsMenu : MonoBehaviour
{
    AudioSource m_Audio;

    public Image UserAvatarImage;
    public Text UserNameText;
    public Text UserNameTextBg;
    public TextMeshProUGUI UserCreditsText;
    public TextMeshProUGUI TournamentDescriptionText;
    public List<UnityEngine.UI.Toggle> TournamentTypeButtons;
    public List<RectTransform> TournamentPages;
    public CTournamentButton TournamentPlayPlankBase;

    int m_Credits = 0;

    /// <summary>
    /// Both stay null until the property response arrives. Selection indexes into the tournament
    /// list by toggle index.
    /// </summary>
    List<GameSparks.Core.GSData> m_EntryCosts;
    List<GameSparks.Core.GSData> m_TournamentsData;

    public AudioClip SelectMenu;
    public AudioClip ButtonClick;
    public AudioClip BackClose;

    /// <summary>
    /// Stays false until a page has been built, so the toggle change raised while loading plays no
    /// select sound.
    /// </summary>
    bool canPlaySound = false;

    public int TournamentButtonOffsetY = 80;
    public float ExitTimeout = 1.0f;

    void Start()
    {
        canPlaySound = false;
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();

        UserNameText.text = UserManager.Instance.GetName();
        UserNameTextBg.text = UserManager.Instance.GetName();

        m_Credits = ObscuredPrefs.GetInt("Credits");
        UserCreditsText.text = m_Credits.ToString();

        // Without a Facebook login, no toggles are wired and no tournament data is loaded.
        if (!UserManager.Instance.IsFBLoggedIn())
            return;

        UserManager.Instance.GetFBAvatar(UserManager.Instance.GetFBId(), delegate (Sprite Avatar) {
            if (Avatar)
            {
                UserAvatarImage.sprite = Avatar;
            }
        });

        // A Toggle raises onValueChanged both when turned on and when turned off.
        // OnTournamentButtonClick acts only on the on state.
        TournamentTypeButtons[0].onValueChanged.AddListener(delegate (bool value) {
            if (canPlaySound)
                m_Audio.PlayOneShot(SelectMenu);
            OnTournamentButtonClick(0, value);
        });
        TournamentTypeButtons[1].onValueChanged.AddListener(delegate (bool value) {
            if (canPlaySound)
                m_Audio.PlayOneShot(SelectMenu);
            OnTournamentButtonClick(1, value);
        });
        TournamentTypeButtons[2].onValueChanged.AddListener(delegate (bool value) {
            if (canPlaySound)
                m_Audio.PlayOneShot(SelectMenu);
            OnTournamentButtonClick(2, value);
        });
        TournamentTypeButtons[3].onValueChanged.AddListener(delegate (bool value) {
            if (canPlaySound)
                m_Audio.PlayOneShot(SelectMenu);
            OnTournamentButtonClick(3, value);
        });

        new GetPropertyRequest()
            .SetPropertyShortCode("Tournaments")
            .Send((PropertyResponse) => {
                if (PropertyResponse.HasErrors) 
                    return;

                var data = PropertyResponse.Property;

                UserManager.Instance.SetTournamentSpinCount((int)data.GetInt("TM_SpinCount"));
                UserManager.Instance.SetTournamentTime((int)data.GetInt("TM_Time"));
                UserManager.Instance.SetTournamentConnectTime((int)data.GetInt("TM_ConnectTime"));

                m_EntryCosts = data.GetGSDataList("TM_EntryCosts");
                m_TournamentsData = data.GetGSDataList("TM_List");

                // Tournament data is cleared before being re-registered, so reopening the menu
                // does not keep stale types.
                UserManager.Instance.ClearTournamentData();
                for (int i = 0; i < m_TournamentsData.Count; ++i) {
                    GameSparks.Core.GSData TournamentData = m_TournamentsData[i];

                    bool CurrentActive = m_TournamentsData[i].GetBoolean("Active").Value;

                    string Type = TournamentData.GetString("ShortCode");
                    int PlayersCount = TournamentData.GetInt("PlayersCount").Value;
                    string Name = TournamentData.GetString("Name");
                    string Description = TournamentData.GetString("Description");

                    CTournamentData CurrentTournamentData = new CTournamentData(Type, PlayersCount, TournamentData.GetFloatList("PrizePoolPercent"), Name, Description);
                    UserManager.Instance.AddTournamentData(Type, CurrentTournamentData);

                    // Tournament i is mapped to toggle i. A toggle is shown for every listed
                    // tournament but is clickable only when the tournament is active.
                    TournamentTypeButtons[i].gameObject.SetActive(true);
                    TournamentTypeButtons[i].interactable = CurrentActive;

                    // Setting isOn to a new value raises onValueChanged, so the saved group is
                    // selected as soon as the data arrives.
                    TournamentTypeButtons[i].isOn = (i == UserManager.Instance.GetTournamentGroupID());
                }
        });
    }

    public void OnTournamentButtonClick(int _Index, bool _IsActive)
    {
        if (_IsActive)
        {
            SelectTournamentGroupByIndex(_Index);
        }
    }
    public void OnHistoryButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);

        SceneManager.LoadScene("TournamentsHistory");
    }
    public void OnExitButtonClick()
    {
        m_Audio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, delegate {
            SceneManager.LoadScene("Lobby");
        }));
    }
    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }

    /// <summary>
    /// The group index is stored even for an inactive tournament, but an inactive one builds no
    /// page.
    /// </summary>
    void SelectTournamentGroupByIndex(int _Index)
    {
        UserManager.Instance.SetTournamentGroupID(_Index);
        
        var data = m_TournamentsData[_Index];

        bool active = data.GetBoolean("Active").Value;
        if (!active)
            return;

        string Type = data.GetString("ShortCode");
        int PlayersCount = data.GetInt("PlayersCount").Value;
        string Name = data.GetString("Name");
        string Description = data.GetString("Description");

        new LogEventRequest().SetEventKey("USER_MATCH_GET_LOST_TIME")
                            .SetEventAttribute("Type", Type)
                            .Send((LostTimeResponse) => {
                                    if (LostTimeResponse.HasErrors)
                                        return;

                                    List<GameSparks.Core.GSData> matchesLostTime = LostTimeResponse.ScriptData.GetGSDataList("MatchesLostTime");

                                    // Clears the planks from any earlier selection of this page.
                                    foreach (Transform child in TournamentPages[_Index])
                                    {
                                        if (child != null)
                                        {
                                            Destroy(child.gameObject);
                                        }
                                    }

                                    // One plank per entry cost. The defaults describe a fresh
                                    // match that uses the global spin count.
                                    for (int i = 0; i < m_EntryCosts.Count; ++i)
                                    {
                                        GameSparks.Core.GSData EntryCostData = m_EntryCosts[i];

                                        string ID = null;
                                        int EntryCost = (int)EntryCostData.GetInt("Cost");
                                        int Bet = (int)EntryCostData.GetInt("Bet");
                                        bool Active = EntryCostData.GetBoolean("Active").Value;
                                        int RequestSpinCount = UserManager.Instance.GetTournamentSpinCount();
                                        float TimeLeft = 0.0f;
                                        int SpinCount = 0;
                                        int CurrentScore = 0;
                                        int CurrentWinSum = 0;
                                        bool IsBonusGame = false;
                                        int BonusType = -1;
                                        int BonusSpinCount = 0;

                                        // The first unfinished match with the same entry cost
                                        // replaces the defaults with its saved ID, spins, time
                                        // left, score, win sum and bonus state.
                                        foreach (GameSparks.Core.GSData MatchData in matchesLostTime)
                                        {
                                            if (((int)MatchData.GetInt("EntryCost")) == EntryCost)
                                            {
                                                ID = MatchData.GetString("ID");
                                                RequestSpinCount = (int)MatchData.GetInt("SpinCount");

                                                TimeLeft = (int)MatchData.GetInt("TimeLeft");

                                                CurrentScore = (int)MatchData.GetInt("Score");
                                                CurrentWinSum = (int)MatchData.GetInt("WinSum");

                                                IsBonusGame = (MatchData.GetInt("IsBonusGameActive").Value == 1);
                                                BonusType = (int)MatchData.GetInt("BonusIconType");
                                                BonusSpinCount = (int)MatchData.GetInt("BonusSpinCount");

                                                break;
                                            }
                                        }

                                        var TournamentPlank = Instantiate(TournamentPlayPlankBase);
                                        // The shown pool is entry cost times player count, for
                                        // example 50 × 10 = 500. Planks stack i ×
                                        // TournamentButtonOffsetY apart.
                                        TournamentPlank.Init(ID, Type, Bet, Active, RequestSpinCount, TimeLeft, CurrentScore, CurrentWinSum, IsBonusGame, BonusType, BonusSpinCount, EntryCost, m_Credits, Name, EntryCost * PlayersCount, i * TournamentButtonOffsetY, TournamentPages[_Index]);
                                    }
    
                                    TournamentDescriptionText.text = Description;

                                    // Only the selected type's page stays visible.
                                    for (int i = 0; i < TournamentPages.Count; ++i)
                                    {
                                        TournamentPages[i].gameObject.SetActive(i == _Index);
                                    }

                                    canPlaySound = true;
        });
    }
}
