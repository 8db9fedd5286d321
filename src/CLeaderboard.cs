/*
 * Shows the leaderboard screen: the player's name, avatar and stored credits, plus one of four
 * GameSparks leaderboards chosen with toggle buttons. Each selection requests up to
 * LeaderboardPlayersCount entries and rebuilds that page's scroll content from CLeaderboardPanel
 * copies. It then requests the player's own entry for the footer. The button index selects both
 * the shortcode in m_LeaderboardTypes and the ScrollRect in LeaderboardPages, so the two lists
 * must stay in the same order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System; // for Action
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Responses;

/// <summary>
/// Holds one parsed row (rank, name, score) between reading the response and building the row
/// panels.
/// </summary>
public class CLeaderboardData
{
    public CLeaderboardData (int _Rank, string _Name, int _Score)
    {
        m_Rank = _Rank;
        m_Name = _Name;
        m_Score = _Score;
    }

    public int m_Rank;
    public string m_Name;
    public int m_Score;
} 

public class CLeaderboard : MonoBehaviour
{
    private AudioSource m_Audio;

    public Image UserAvatarImage;
    public Text UserNameText;
    public Text UserNameTextBg;
    public TextMeshProUGUI UserCreditsText;
    public List<Toggle> LeaderboardTypeButtons;
    public List<ScrollRect> LeaderboardPages;
    public CLeaderboardPanel LeaderboardPanelBase = null;
    public Text UserLeaderboardPlaceText = null;
    public Text UserLeaderboardNameText = null;
    public Text UserLeaderboardScoreText = null;

    public AudioClip SelectMenu = null;
    public AudioClip BackClose = null;

    /// <summary>
    /// Leaderboard shortcodes, filled in Start in index order 0 to 3 to match the buttons and
    /// pages.
    /// </summary>
    private List<string> m_LeaderboardTypes = new List<string>();

    public int LeaderboardPlayersCount = 100;
    /// <summary>
    /// Vertical distance between rows; it sets both each row's offset and the content height.
    /// </summary>
    public int PanelOffsetY = 80;

    public float ExitTimeout = 1;

    void Start()
    {
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();

        UserNameText.text = UserManager.Instance.GetName();
        UserNameTextBg.text = UserManager.Instance.GetName();
        int Credits = ObscuredPrefs.GetInt("Credits");
        UserCreditsText.text = Credits.ToString();
        // The avatar arrives through a callback and replaces the sprite only when one is returned.
        UserManager.Instance.GetFBAvatar(UserManager.Instance.GetFBId(), (Sprite Avatar) => {
            if (Avatar)
            {
                UserAvatarImage.sprite = Avatar;
            }
        });

        m_LeaderboardTypes.Add("TOTAL_SCORE");
        m_LeaderboardTypes.Add("DAILY_SCORE");
        m_LeaderboardTypes.Add("WEEKLY_SCORE");
        m_LeaderboardTypes.Add("MONTHLY_SCORE");
        SelectLeaderboardGroupByIndex(0);
    }

    public void OnTotalButtonClick()
    {
        m_Audio.PlayOneShot(SelectMenu);
        SelectLeaderboardGroupByIndex(0);
    }

    public void OnDailyButtonClick()
    {
        m_Audio.PlayOneShot(SelectMenu);
        SelectLeaderboardGroupByIndex(1);
    }

    public void OnWeeklyButtonClick()
    {
        m_Audio.PlayOneShot(SelectMenu);
        SelectLeaderboardGroupByIndex(2);
    }

    public void OnMonthlyButtonClick()
    {
        m_Audio.PlayOneShot(SelectMenu);
        SelectLeaderboardGroupByIndex(3);
    }

    public void OnExitButtonClick()
    {
        m_Audio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () => {
            SceneManager.LoadScene("Lobby");
        }));
    }

    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Pages switch at once while the data arrives later. The handler uses the captured _Index, so
    /// each response fills the page it was requested for.
    /// </summary>
    private void SelectLeaderboardGroupByIndex(int _Index)
    {
        new GameSparks.Api.Requests.LeaderboardDataRequest().SetLeaderboardShortCode(m_LeaderboardTypes[_Index]).SetEntryCount(LeaderboardPlayersCount).Send((response) => 
        {
            if (response.HasErrors)
            {
                return;
            }

            // Old rows are destroyed before new ones are added, so a repeated selection does not
            // stack duplicates.
            foreach (Transform ChildTransform in LeaderboardPages[_Index].content)
            {
                if (ChildTransform != null)
                {
                    Destroy(ChildTransform.gameObject);
                }
            }

            List<CLeaderboardData> Leaderboard = new List<CLeaderboardData>();

            foreach (var Entry in response.Data)
            {
                int Place = (int)Entry.Rank;
                string Name = Entry.UserName;
                int Score = (int)Entry.GetNumberValue("Score");
                Leaderboard.Add(new CLeaderboardData(Place, Name, Score));
            }

            // The content height fits all rows, e.g. 100 entries × 80 = 8000.
            LeaderboardPages[_Index].content.sizeDelta = new Vector2(0f, Leaderboard.Count * PanelOffsetY);

            for (int i = 0; i < Leaderboard.Count; ++i)
            {
                CLeaderboardPanel PlayerLeaderboardPanel = Instantiate(LeaderboardPanelBase);
                // Row i is placed at −i × PanelOffsetY, so rank order runs from the top down.
                PlayerLeaderboardPanel.Init(Leaderboard[i].m_Rank, Leaderboard[i].m_Name, Leaderboard[i].m_Score, i * PanelOffsetY, LeaderboardPages[_Index].content);
            }

            // The player's entry is requested only after the list is built. The footer texts are
            // cleared first, so they stay empty when no returned entry matches the current user.
            new GameSparks.Api.Requests.AroundMeLeaderboardRequest().SetLeaderboardShortCode(m_LeaderboardTypes[_Index]).SetEntryCount(1).Send((AroundMeResponse) => 
            {
                if (AroundMeResponse.HasErrors)
                {
                    return;
                }

                UserLeaderboardPlaceText.text = string.Empty;
                UserLeaderboardNameText.text = string.Empty;
                UserLeaderboardScoreText.text = string.Empty;
                foreach (var PlayerEntry in AroundMeResponse.Data)
                {
                    // Only the entry whose UserId equals the current user's ID fills the footer.
                    if (PlayerEntry.UserId != UserManager.Instance.GetID())
                    {
                        continue;
                    }

                    UserLeaderboardPlaceText.text = PlayerEntry.Rank.ToString() + ".";
                    UserLeaderboardNameText.text = PlayerEntry.UserName;
                    UserLeaderboardScoreText.text = PlayerEntry.GetNumberValue("Score").ToString();
                }
            });
        });

        for (int i = 0; i < LeaderboardPages.Count; ++i)
        {
            LeaderboardPages[i].gameObject.SetActive(i == _Index);
        }
    }
}
