/*
 * Slides an info panel in and out vertically, pages it horizontally, and also shows game-over and
 * tournament-over panels. Init must run first, because it caches the scroll content, audio source
 * and slot machine that the other methods use. ShowInfoMenu and HideMenu only set a target and
 * m_ScrollType. Update then eases the content toward that target each frame and, on arrival, calls
 * OnShowed (which enables Next) or OnHided (which deactivates the object). The menu buttons
 * forward to the slot machine's exit methods.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CMenuInfo : MonoBehaviour
{
    /// <summary>
    /// ST_INVALID means no slide is in progress, which keeps Update idle.
    /// </summary>
    enum EScrollType
    {
        ST_INVALID,
        ST_SHOW,
        ST_HIDE
    }

    public ScrollRect               ScrollRect              = null;
    public CPayTableInfo            PayTableInfo            = null;
    public Button                   CloseButton             = null;
    public Button                   NextButton              = null;
    public float                    ScrollSpeed             = 50.0f;
    public GameObject               GameOverMenuPanel       = null;
    [SerializeField]
    public GameObject               TournamentOverImage     = null;
    public AudioClip                InfoClose               = null;
    public AudioClip                InfoNext                = null;
    [SerializeField]
    public TextMeshProUGUI          TournamentsScoreText    = null;

    private Vector2                 m_ScrollTo              = new Vector2(0.0f, 0.0f);
    private RectTransform           m_Container             = null;
    private EScrollType             m_ScrollType            = EScrollType.ST_INVALID;
    /// <summary>
    /// Horizontal distance between info pages; page n sits at x = -PageWidth * n.
    /// </summary>
    private float                   PageWidth               = 1006.0f;
    private int                     InfoPagesCount          = 3;
    private int                     GameOverPageIndex       = 3;
    private int                     TournamentOverPageIndex = 4;
    private int                     m_CurrentPageIndex      = 0;
    /// <summary>
    /// Squared distance below which the slide snaps to its target; 0.25 means within 0.5 units.
    /// </summary>
    private float                   m_MinScrollOffset       = 0.25f;
    private CSlotMachine            m_SlotMachine           = null;
    private AudioSource             m_Audio                 = null;


    void Update()
    {
        if (m_ScrollType == EScrollType.ST_INVALID)
        {
            return;
        }

        // t = min(ScrollSpeed * dt, 1). With 50 and a 0.016 s frame, t = 0.8, so each frame closes
        // 80% of the remaining gap; a frame of 0.02 s or longer caps t at 1 and lands on the
        // target.
        m_Container.anchoredPosition = Vector2.Lerp(m_Container.anchoredPosition, m_ScrollTo, Mathf.Min(ScrollSpeed * Time.deltaTime, 1.0f));

        if ((m_Container.anchoredPosition - m_ScrollTo).sqrMagnitude < m_MinScrollOffset)
        {
            m_Container.anchoredPosition = m_ScrollTo;

            if (m_ScrollType == EScrollType.ST_SHOW)
            {
                OnShowed();
            }
            else if (m_ScrollType == EScrollType.ST_HIDE)
            {
                OnHided();
            }

            // Resetting ends the slide, so the show or hide callback fires only once.
            m_ScrollType = EScrollType.ST_INVALID;
        }
    }

    public void Init(CSlotMachine _SlotMachine)
    {
        m_SlotMachine   = _SlotMachine;
        m_Container     = ScrollRect.content;
        m_Audio         = GetComponent<AudioSource>();
    }

    public CPayTableInfo GetPayTableInfo()
    {
        return PayTableInfo;
    }

    public void OnNextButtonClick()
    {
        // Pages wrap: with three pages the index goes 0, 1, 2, 0, and the content jumps to x 0,
        // -1006, -2012 without easing.
        m_CurrentPageIndex = ++m_CurrentPageIndex % InfoPagesCount;
        m_Container.anchoredPosition = new Vector2(-PageWidth * m_CurrentPageIndex, m_Container.anchoredPosition.y);
        m_Audio.PlayOneShot(InfoNext);
    }

    public void OnMenuButtonClick()
    {
        m_SlotMachine.ExitToLobby();
    }

    public void OnGetMoreCreditsButtonClick()
    {
        m_SlotMachine.ExitToFreeCredits();
    }

    public void OnTournamentsButtonClick()
    {
        m_SlotMachine.ExitToTournaments();
    }

    public void ShowInfoMenu()
    {
        // Starts from y 562, the hidden position HideMenu slides to, then slides down to y 0; Next
        // stays non-interactable until the slide ends.
        m_Container.anchoredPosition = new Vector2(m_Container.anchoredPosition.x, 562.0f) ;
        SetButtonsActive(true);
        SetButtonsInteractable(false);
        ShowMenu();
    }

    public void ShowGameOverMenu()
    {
        gameObject.SetActive(true);
        // Hides the scrolling info and its buttons; m_ScrollType is not changed here.
        ScrollRect.gameObject.SetActive(false);
        GameOverMenuPanel.SetActive(true);
        SetButtonsActive(false);
        GameOverMenuPanel.GetComponent<Animator>().SetTrigger("ShowPanel");
    }
    public void ShowTournamentOverMenu(int _Score)
    {
        gameObject.SetActive(true);
        ScrollRect.gameObject.SetActive(false);
        TournamentOverImage.SetActive(true);
        SetButtonsActive(false);
        TournamentsScoreText.text = _Score.ToString();
        TournamentOverImage.GetComponent<Animator>().SetTrigger("ShowPanel");
    }

    public void HideMenu()
    {
        // Any clip still playing on this source, such as the close sound, turns the call into a
        // no-op, so repeated clicks do not restart the hide.
        if (m_Audio.isPlaying)
            return;

        SetButtonsActive(false);
        m_ScrollType    = EScrollType.ST_HIDE;
        m_ScrollTo      = new Vector2(m_Container.anchoredPosition.x, 562.0f);
        m_Audio.PlayOneShot(InfoClose);
    }

    private void ShowMenu()
    {
        gameObject.SetActive(true);
        m_ScrollType = EScrollType.ST_SHOW;

        m_ScrollTo = new Vector2(m_Container.anchoredPosition.x, 0.0f);
    }

    private void SetButtonsActive(bool _IsActive)
    {
        CloseButton.gameObject.SetActive(_IsActive);
        NextButton.gameObject.SetActive(_IsActive);

    }

    private void SetButtonsInteractable(bool _IsInteractable)
    {
        NextButton.interactable = _IsInteractable;
    }

    private  void OnShowed()
    {
        SetButtonsInteractable(true);
    }

    private  void OnHided()
    {
        gameObject.SetActive(false);
    }
}
