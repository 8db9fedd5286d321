/*
 * Shows the details of the selected tournament before the player joins. It lists the player count,
 * the duration as mm:ss, the entry cost and one prize-pool row per paid place. Each row's prize is
 * ceil(players × entry cost × percent). Play subtracts the entry cost from the locally read
 * credits, saves the new total and the active-tournament flag, then loads the slot scene.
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

public class CTournamentInfo : MonoBehaviour
{
    AudioSource m_Audio;

    public Image UserAvatarImage;
    public Text UserNameText;
    public Text UserNameTextBg;
    public TextMeshProUGUI UserCreditsText;
    public TextMeshProUGUI TournamentPlayerCountText;
    public TextMeshProUGUI TournamentDurationText;
    public TextMeshProUGUI TournamentEntryCostText;
    public CPrizePoolPanel PrizePoolPanelBase;
    public ScrollRect PrizePoolPage;
    public GameObject NotEnoughCreditPanel;

    public AudioClip ButtonClick;
    public AudioClip BackClose;

    public int PrizePoolPanelOffsetY = 80;
    public float ExitTimeout = 1.0f;

    int m_EntryCost = 0;
    int m_Credits = 0;

    void Start()
    {
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();

        UserNameText.text = UserManager.Instance.GetName();
        UserNameTextBg.text = UserManager.Instance.GetName();

        m_Credits = ObscuredPrefs.GetInt("Credits");
        UserCreditsText.text = m_Credits.ToString();

        UserManager.Instance.GetFBAvatar(UserManager.Instance.GetFBId(), delegate (Sprite Avatar) {
            if (Avatar)
            {
                UserAvatarImage.sprite = Avatar;
            }
        });

        string Type = UserManager.Instance.GetCurrentTournamentType();
        CTournamentData TournamentData = UserManager.Instance.GetTournamentData(Type);

        m_EntryCost = UserManager.Instance.GetCurrentTournamentEntryCost();
        float TournamentTime = UserManager.Instance.GetTournamentTime();

        string TournamentTimeMin = Mathf.Floor(TournamentTime / 60).ToString("00");
        string TournamentTimeSec = Mathf.Floor(TournamentTime % 60).ToString("00");

        int PlayerCount = TournamentData.m_PlayersCount;
        List<float> PrizePoolPercent = TournamentData.m_PrizePool;

        // The scroll content is sized to the number of prize places.
        PrizePoolPage.content.sizeDelta = new Vector2(PrizePoolPage.content.sizeDelta.x, PrizePoolPercent.Count * PrizePoolPanelOffsetY);
        for (var i = 0; i < PrizePoolPercent.Count; ++i)
        {
            var PrizePoolPanel = Instantiate(PrizePoolPanelBase);
            // Example: 10 players, an entry cost of 50 and a factor of 0.35 give ceil(175) = 175
            // for that place.
            PrizePoolPanel.Init(i + 1, Mathf.CeilToInt(PlayerCount * m_EntryCost * PrizePoolPercent[i]), PrizePoolPanelOffsetY * i, PrizePoolPage.content);
        }
        
        TournamentPlayerCountText.text = PlayerCount.ToString();
        TournamentDurationText.text = TournamentTimeMin + ":" + TournamentTimeSec;
        TournamentEntryCostText.text = m_EntryCost.ToString();
    }

    public void OnPlayButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);

        int credits = m_Credits - m_EntryCost;

        // The flag is saved before the scene changes, so the slot scene can read it on load.
        ObscuredPrefs.SetBool("IsTournamentActive", true);
        ObscuredPrefs.Save();

        UserManager.Instance.SaveUserStates(credits);
        SceneManager.LoadScene("Slot1");
    }
    public void OnExitButtonCkick()
    {
        m_Audio.PlayOneShot(BackClose);

        // The scene change is delayed so the close sound can play first.
        StartCoroutine(DelayAction(ExitTimeout, delegate {
            SceneManager.LoadScene("TournamentsMenu");
        }));
    }
    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }
}
