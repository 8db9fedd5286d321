/*
 * Rewrites the pay table texts for a given bet and number of pay lines. Each entry pairs a symbol
 * with one text per pay level, and text i shows payout entry i of that symbol.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CPayTableInfo : MonoBehaviour
{
    [System.Serializable]
    public class CPayTableInfoObgect
    {
        public CSymbol m_Symbol;
        public List<TextMeshProUGUI> m_PayDataTexts;
    }

    #region Public Methods

    public void UpdatePayInfoControls(int _Bet, int _PayLinesCount)
    {
        foreach(var PayInfo in m_PayInfoObjects)
        {
            List<TextMeshProUGUI> PayTexts = PayInfo.m_PayDataTexts;
            int PayTextCount = PayTexts.Count;
            CSymbol Symbol = PayInfo.m_Symbol;
            
            for(int i = 0; i < PayTextCount; i++)
            {
                // Only wild payouts are multiplied by the number of lines. With cost 50, bet 2 and
                // 20 lines, a wild shows 2000 and any other symbol shows 100. GetPayData must have
                // at least as many entries as there are texts.
                int PayLinesCount = Symbol.GetSymbolType() == ESymbolType.ST_WILD ? _PayLinesCount : 1;
                int CurrPay = Symbol.GetPayData()[i].Cost * _Bet * PayLinesCount;

                PayTexts[i].text = CurrPay.ToString();
            }
        }
    }

    #endregion

    #region Public Fields

    public List<CPayTableInfoObgect> m_PayInfoObjects;

    #endregion
}
