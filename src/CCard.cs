/*
 * Animates one risk-game card flipping between its face and its back, and reports player picks to
 * CRiskGame. OpenCard or CloseCard starts a flip that Update drives over the risk game's opening
 * time: the width shrinks to zero, the sprite swaps at the midpoint, then the width grows back. A
 * player card in the closed state is picked with a mouse click, which tells CRiskGame and opens
 * the card; once open, the card passes its type back through OnCardOpened. Dealer cards ignore
 * clicks and leave their collider alone. Init must run first.
 */
using UnityEngine;

public class CCard : MonoBehaviour
{
    private enum ECardState : int {
        CS_OPENING,
        CS_OPEN,
        CS_CLOSING,
        CS_CLOSE
    }

    private ECardState     m_State;
    private ECardType      m_Type;
    private bool           m_IsDealer;
    
    private Sprite         m_CardSprite;
    private Sprite         m_BackSprite;
    private SpriteRenderer m_Renderer;
    private float          m_OpeningTimeout;
    private float          m_OpeningTime;
    private bool           m_NeedChangeSprite;
    private bool           m_IsSelected;
    private CRiskGame      m_RiskGame;
    private AudioSource    m_Audio;
    
    private Vector3        m_BaseScale;
    private Vector3        m_ClickScale;
    private float          ClickScaleFactor = 0.97f;

    public void Init(CRiskGame _RiskGame, Sprite _BackSprite, bool _IsDealer)
    {
        m_RiskGame       = _RiskGame;
        m_State          = ECardState.CS_OPEN;
        m_IsDealer       = _IsDealer;
        m_BackSprite     = _BackSprite;
        m_OpeningTimeout = _RiskGame.GetOpeningCardTime();
        m_Renderer       = GetComponent<SpriteRenderer>();
        m_Audio          = GetComponent<AudioSource>();
        m_BaseScale      = transform.localScale;
        m_ClickScale     = new Vector3(m_BaseScale.x * ClickScaleFactor, m_BaseScale.y * ClickScaleFactor, 1);
    }
    
    /// <summary>
    /// Starts the next flip from its midpoint: zero width, with the sprite swapping on the first
    /// Update.
    /// </summary>
    public void SetStartState()
    {
        m_NeedChangeSprite = true;
        transform.localScale = new Vector3(0, m_BaseScale.y, 1);
        m_OpeningTime = m_OpeningTimeout / 2;
    }

    public void SetData(CCardData _CardData)
    {
        m_IsSelected   = false;
        m_Type         = _CardData.m_Type;
        m_CardSprite   = _CardData.m_Sprite;
        SetClickEnabled(true);
    }
    
    public void SetClickEnabled(bool _IsEnabled)
    {
        if (!m_IsDealer)
        {
            GetComponent<BoxCollider2D>().enabled = _IsEnabled;
        }
    }

    public ECardType GetCardType()
    {
        return m_Type;
    }

    public void OpenCard()
    {
        m_State = ECardState.CS_OPENING;
        m_Audio.Play();
    }
    
    public void CloseCard()
    {
        m_State = ECardState.CS_CLOSING;
        m_Audio.Play();
    }

    public bool IsOpen()
    {
        return m_State == ECardState.CS_OPEN;
    }

    void Update()
    {
        if (m_State == ECardState.CS_OPEN || m_State == ECardState.CS_CLOSE)
        {
            return;
        }
        m_OpeningTime += Time.deltaTime;
        
        // The sprite swaps once per flip; m_NeedChangeSprite is set again only by SetStartState or
        // at the end of a flip.
        if (m_OpeningTime >= m_OpeningTimeout / 2 && m_NeedChangeSprite) {
            m_Renderer.sprite = m_State == ECardState.CS_OPENING ? m_CardSprite : m_BackSprite;
            m_NeedChangeSprite = false;
        }

        if (m_OpeningTime < m_OpeningTimeout) {
            // Width is (1 - sin(pi*t/T)) times the base: full at t = 0, zero at T/2 and full again
            // at T; at t = T/4 it is about 0.29 of the base.
            var scalex = (-Mathf.Sin(m_OpeningTime / m_OpeningTimeout * Mathf.PI) + 1) * m_BaseScale.x;
            transform.localScale = new Vector3(scalex, m_BaseScale.y, 1);
        } else {
            transform.localScale = m_BaseScale;
            m_OpeningTime = 0.0f;
            m_NeedChangeSprite = true;
            if (m_State == ECardState.CS_OPENING)
            {
                OnCardOpened();
            }
            else if (m_State == ECardState.CS_CLOSING)
            {
                OnCardClosed();
            }
        }
    }
    
    private void OnCardOpened()
    {
        m_State = ECardState.CS_OPEN;
        // Only a card the player clicked reports its type, so dealer flips and flips started in
        // code stay silent.
        if (m_IsSelected)
        {
            m_RiskGame.OnCardOpened(m_Type);
        }
        m_IsSelected = false;
    }
    
    private void OnCardClosed()
    {
        m_State = ECardState.CS_CLOSE;
    }
    
    private void OnMouseDown()
    {
        // Clicks count only on a closed player card, which also blocks repeat clicks during a
        // flip.
        if (m_State != ECardState.CS_CLOSE || m_IsDealer)
        {
            return;
        }
        transform.localScale = m_ClickScale;
    }

    private void OnMouseUp()
    {
        if (m_State != ECardState.CS_CLOSE || m_IsDealer)
        {
            return;
        }
        m_RiskGame.OnCardSelected();
        transform.localScale = m_BaseScale;
        m_IsSelected = true;
        OpenCard();
    }
}
