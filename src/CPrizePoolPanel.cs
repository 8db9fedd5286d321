/*
 * One prize pool row: Init fills in the rank and amount texts and places the row under the given
 * page.
 */
using UnityEngine;
using UnityEngine.UI;

public class CPrizePoolPanel : MonoBehaviour
{
    #region Public Methods

    public void Init(int _Rank, int _PrizePool, int _PositionOffsetY, RectTransform _ParentPage)
    {
        RankText.text = "Rank: " + _Rank.ToString();
        PrizePoolText.text = _PrizePool.ToString();

        gameObject.GetComponent<Transform>().SetParent(_ParentPage);
        transform.localScale = new Vector3(1, 1, 1);
        // A positive offset moves the row downward. The scale is reset after parenting.
        transform.localPosition = new Vector3(0, -_PositionOffsetY, 0);
    }

    #endregion

    #region Public Fields

    public Text RankText;
    public Text PrizePoolText;

    #endregion
}
