/*
 * Fills one leaderboard row's texts and attaches it to the given page. It resets the scale to 1
 * after reparenting and moves the row down by the offset, so rows stack from the top.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System; // for Action
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Responses;

public class CLeaderboardPanel: MonoBehaviour
{
    public Text PlaceText;
    public Text NameText;
    public Text ScoreText;

    public void Init(int _Place, string _Name, int _Score, int _PositionOffsetY, RectTransform _ParentPage)
    {
        PlaceText.text = _Place.ToString();
        NameText.text = _Name;
        ScoreText.text = _Score.ToString();
        gameObject.GetComponent<Transform>().SetParent(_ParentPage);
        transform.localScale = new Vector3(1f, 1f, 1f);
        transform.localPosition = new Vector3(0f, -_PositionOffsetY, 0f);
    }
}
