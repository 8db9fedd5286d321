/*
 * Runs the card risk game. The panel slides in and a dealer card is drawn. Player cards are drawn
 * from value bands below and above the dealer. The player picks one card, the types are compared,
 * and the result goes to the slot machine after a delay. Update drives the panel slide according
 * to m_TransType. Reaching the target calls OnPanelShowed, which opens the cards, or OnPanelHided,
 * which tells the slot machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values rise from two to ace, so comparing enum values compares ranks.
/// </summary>
public enum ECardType
{
    CT_TWO,
    CT_THREE,
    CT_FOUR,
    CT_FIVE,
    CT_SIX,
    CT_SEVEN,
    CT_EIGHT,
    CT_NINE,
    CT_TEN,
    CT_JACK,
    CT_QUEEN,
    CT_KING,
    CT_ACE
}

public enum ERiskResult
{
    RR_Won,
    RR_Lost,
    RR_DeadHeat
}

[System.Serializable]
public class CCardData
{
    public ECardType m_Type;
    public Sprite m_Sprite;
}

public class CRiskGame : MonoBehaviour
{
    #region Public Fields

    public List<CCardData> CardsList;

    public Sprite BackCardSprite;

    public GameObject Panel;
    public CCard DealerCard;
    public List<CCard> PlayerCards = new List<CCard>();
    #endregion

    #region Private Fields

    private enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE

    }

    /// <summary>
    /// Current slide direction. Update does nothing while this is inactive.
    /// </summary>
    private ETransType m_TransType;

    private Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
    private Vector3 PanelShowPosition = new Vector3(0, 0, 1);

    /// <summary>
    /// This is compared with the squared distance, so snapping happens within about 0.022 units of
    /// the target.
    /// </summary>
    private float MinTransformOffset = 0.0005f;
    public float MovePanelSpeed = 7;

    public float OpeningCardTime = 0.3f;
    public float OpeningCardDelayTime = 0.2f;

    private CSlotMachine m_SlotMachine;
    #endregion

    #region Public Methods

    public void Init(CSlotMachine _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;

        m_TransType = ETransType.PTT_INACTIVE;

        DealerCard.Init(this, BackCardSprite, true);

        foreach (CCard PlayerCard in PlayerCards)
        {
            PlayerCard.Init(this, BackCardSprite, false);
        }
    }

    /// <summary>
    /// Redeals every time it is called. A hidden panel has its cards reset and starts sliding in,
    /// and the cards open on arrival. An already visible panel opens the new cards at once.
    /// </summary>
    public void ShowPanel()
    {
        SetCardsData();

        if (!Panel.activeSelf)
        {
            DealerCard.SetStartState();
            
            foreach (CCard PlayerCard in PlayerCards)
            {
                PlayerCard.SetStartState();
            }

            Panel.transform.position = PanelHidePosition;

            Panel.SetActive(true);

            m_TransType = ETransType.PTT_SHOW;

            m_SlotMachine.m_ButtonsAudio.PlayOneShot(m_SlotMachine.InfoClose);
        }
        else 
        {
            ShowStartCards(false);
        }
    }

    public void HidePanel()
    {
        m_TransType = ETransType.PTT_HIDE;
    }

    public float GetOpeningCardTime()
    {
        return OpeningCardTime;
    }


    #endregion


    #region Unity Implementation

    private void Update()
    {
        if(m_TransType == ETransType.PTT_INACTIVE) return;

        Vector3 TargetPosition = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;

        // The factor is capped at 1 so a long frame cannot overshoot. At speed 7 and 0.02 s the
        // panel covers 14% of the remaining distance.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, TargetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1));

        if (Vector3.SqrMagnitude(Panel.transform.position - TargetPosition) < MinTransformOffset)
        {
            Panel.transform.position = TargetPosition;

            if(m_TransType == ETransType.PTT_SHOW)
            {
                OnPanelShowed();
            }
            else if (m_TransType == ETransType.PTT_HIDE)
            {
                OnPanelHided();
            }

            m_TransType = ETransType.PTT_INACTIVE;
        }

    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The dealer index is drawn from [2, Count - 3). The four bands lie two below the dealer and
    /// two above. With 13 cards and dealer 6 they are [0,2), [3,5), [7,9) and [10,12). Each player
    /// card takes one remaining band at random without replacement, so at most four player cards
    /// can be filled.
    /// </summary>
    private void SetCardsData()
    {
        int Count = CardsList.Count;
        int DealerCardIndex = UnityEngine.Random.Range(2, Count - 3);
        DealerCard.SetData(CardsList[DealerCardIndex]);

        List<int> PlayerCardCase = new List<int>();
        PlayerCardCase.Add(UnityEngine.Random.Range(0, (DealerCardIndex - 1) / 2));
        PlayerCardCase.Add(UnityEngine.Random.Range(DealerCardIndex / 2,  DealerCardIndex - 1));
        PlayerCardCase.Add(UnityEngine.Random.Range(DealerCardIndex + 1, (Count - DealerCardIndex) / 2 + DealerCardIndex));
        PlayerCardCase.Add(UnityEngine.Random.Range((Count - DealerCardIndex) / 2 + DealerCardIndex + 1, Count - 1));

        foreach (CCard PlayerCard in PlayerCards)
        {
            int Index = UnityEngine.Random.Range(0, PlayerCardCase.Count);

            PlayerCard.SetData(CardsList[PlayerCardCase[Index]]);

            PlayerCardCase.RemoveAt(Index);
        }
    }

    /// <summary>
    /// The dealer card opens at once and each player card closes after a further
    /// OpeningCardDelayTime.
    /// </summary>
    private void ShowStartCards(bool _IsFirstGame)
    {
        float DeltaTime = 0;
       
        StartCoroutine(DelayAction(DeltaTime, () =>
        {
            DealerCard.OpenCard();
        }));

        for (int i = 0; i < PlayerCards.Count; i++)
        {
            DeltaTime += OpeningCardDelayTime;

            CCard Card = PlayerCards[i];

            // Card is a fresh local in each pass, so each callback acts on its own card.
            StartCoroutine(DelayAction(DeltaTime, () =>
             {
                 Card.CloseCard();
             }));
        }

    }

    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    private void OnPanelShowed()
    {
        ShowStartCards(true);
    }

    private void OnPanelHided()
    {
        Panel.SetActive(false);

        m_SlotMachine.OnRiskGameHided();
    }

    /// <summary>
    /// Turns off clicks on all player cards so only one pick counts.
    /// </summary>
    public void OnCardSelected()
    {
        foreach(CCard PlayerCard in PlayerCards)
        {
            PlayerCard.SetClickEnabled(false);
        }

        m_SlotMachine.OnRiskGameCardSelected();
    }

    /// <summary>
    /// Opens every player card that is still closed, with no delay. A selected card above the
    /// dealer wins, below loses, and an equal card is a dead heat. The result is reported after
    /// OpeningCardTime.
    /// </summary>
    public void OnCardOpened(ECardType _SelectedCardType)
    {
        float DeltaTime = 0;

        for (int i = 0; i < PlayerCards.Count; i++)
        {
            CCard Card = PlayerCards[i];

            if(Card.IsOpen()) continue;

            StartCoroutine(DelayAction(DeltaTime, () =>
            {
                Card.OpenCard();
            }));
        }

        ERiskResult Result = ERiskResult.RR_DeadHeat;

        if (DealerCard.GetCardType() < _SelectedCardType)
        {
            Result = ERiskResult.RR_Won;
        }
        else if (DealerCard.GetCardType() > _SelectedCardType)
        {
            Result = ERiskResult.RR_Lost;
        }

        DeltaTime += OpeningCardTime;

        StartCoroutine(DelayAction(DeltaTime, () =>
        {
            m_SlotMachine.OnRiskGameFinished(Result);
        }));

    }

    #endregion
}
