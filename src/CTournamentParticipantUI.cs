/*
 * Fills one leaderboard row with a "position.name" label and the score. The avatar is applied when
 * UserManager returns it, and a null sprite keeps the current image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CTournamentParticipantUI : MonoBehaviour
{
    public Text PositionNameText;
    public Text ScoreText;
    public Image AvatarImage;

    static Dictionary<string, Sprite> CacheFBAvatar;

    string m_FBId;

    public void SetData(int _Position, string _Name, string _FBId, int _Score)
    {
        PositionNameText.text = _Position.ToString() + "." + _Name;
        m_FBId = _FBId;
        ScoreText.text = _Score.ToString();

        UserManager.Instance.GetFBAvatar(m_FBId, delegate (Sprite Avatar) {
            if (Avatar)
            {
                AvatarImage.sprite = Avatar;
            }
        });
    }
}
