/*
 * Runs a fortune-wheel screen. Reward entries loaded from the GameSparks property "FreeCredits"
 * set the odds, and a spin picks one entry. Update then drives the wheel through acceleration and
 * deceleration until it lands in that entry's sector. When the wheel stops, the reward times the
 * server-reported user day is added to the saved credits and shown counting up. The server is then
 * asked for the remaining cooldown, which Update counts down until the spin button returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;


using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;



public class CFortuneWheel: MonoBehaviour
{
    public Transform           Wheel;
    public Button              SpinButton;
    public Button              StopButton;
	public GameObject          TimeImage;
	public Text                TimeText;
	public Text                TimeTextBg;
	public TextMeshProUGUI     CreditsText;
	public AudioClip           BackClose;
	public AudioClip           GainedReward;
	public AudioClip           ButtonStartPressed;
	public AudioClip           ButtonStopPressed;

	public List<GameObject>    RewardDays;

	/// <summary>
	/// Number of equal sectors: with 16, each sector spans 360 / 16 = 22.5 degrees.
	/// </summary>
	public int                 RewardsCount = 16;
	public int                 TurnsCount = 3;
	public float               SpeedMax = 200;
	/// <summary>
	/// Degrees over which a spin reaches SpeedMax; used as the distance in CalculateAcceleration.
	/// </summary>
	public float               AccelerationDistance = 10;
	public float               GainCreditsTime = 0.1f;
	/// <summary>
	/// Divisor for the per-step count-up increment: a reward of 250 with factor 10 counts up in
	/// steps of ceil(25) = 25.
	/// </summary>
	public float               CreditsDeltaFactor = 10;
	public float               ExitTimeout = 1.0f;

	private AudioSource        m_Audio;
	private float              m_Time;
	private float              m_SectorAngle;
    private EWheelState        m_State;
    private float              m_Acceleration;
    private float              m_Speed;
    private float              m_SpeedMax;
    private float              m_Angle;
    /// <summary>
    /// Absolute angle that can exceed 360 by TurnsCount turns; the spin ends once m_Angle reaches
    /// it.
    /// </summary>
    private float              m_AngleTarget;
    private int                m_Index;
	private int                m_TargetIndex;
	private List<CWheelData>   m_WheelData;
	private int                m_Credits;
	/// <summary>
	/// Multiplier on every reward, replaced by the server's UserDayCount.
	/// </summary>
	private int                m_RewardDay = 1;

	int                        MsecInSec = 1000;

	/// <summary>
	/// Seconds left until the next allowed spin; Update counts positive values down.
	/// </summary>
	float                      m_FortuneWheelTime;
	int                        m_FortuneWheelReward;
	long                       DebugFortuneWheelPeriod = 10000;

	float                      FullAngle = 360;
	int                        m_RewardValue = 100;

	bool                       m_IsInitialized;

	private void Start()
	{
		m_Audio = GetComponent<AudioSource>();

		// The key must be set before the read so that stored "Credits" decode with the key
		// CSlotMachine uses.
		ObscuredPrefs.CryptoKey = CSlotMachine.AntiCheatCryptoKey;
		m_Credits = ObscuredPrefs.GetInt("Credits");
		SetCreditsText(m_Credits);

		m_WheelData = new List<CWheelData>();
	
		Init();
	}

	private void Init()
	{
		// The request is asynchronous: wheel data stays empty until the callback runs. On error,
		// no rewards, button state or reward day are loaded.
		new GetPropertyRequest().SetPropertyShortCode("FreeCredits").Send((PropertyResponse) =>
		{
			if (PropertyResponse.HasErrors)
			{
				return;
			}

			GSData Property = PropertyResponse.Property;

			var Data = Property.GetGSData("FortuneWheel");
			var Rewards = Data.GetGSDataList("Rewards");
			foreach (var reward in Rewards)
			{
			    m_WheelData.Add(new CWheelData(reward.GetInt("Value").Value, reward.GetInt("Percent").Value, reward.GetInt("WheelPos").Value));
			}

            // sort by max percent
			m_WheelData = m_WheelData.OrderByDescending(x => x.Percent).ToList();
			
			UpdateFortuneWheelButtonState();
		});

		// Starts at a random sector and offsets within its middle third. With 22.5-degree sectors,
		// index 3 rests between 71.25 and 86.25 degrees, never on a boundary.
		m_Index = UnityEngine.Random.Range(0, RewardsCount);
		m_SectorAngle = FullAngle / RewardsCount;

		var angleOffset = UnityEngine.Random.Range(-m_SectorAngle / 3, m_SectorAngle / 3);
		m_Angle = m_Index * m_SectorAngle + m_SectorAngle / 2 + angleOffset;

		RotateWheel(m_Angle);
	}

	private void Update()
	{
		// Run wheel timer
		if (m_FortuneWheelTime > 0)
		{
			// When the countdown crosses zero, the spin button is re-enabled.
			m_FortuneWheelTime -= Time.deltaTime;

			SetTimeText(m_FortuneWheelTime);

			if (m_FortuneWheelTime <= 0)
			{
				SetWheelButtonActive(true);
			}
		}

		float deltaTime = Time.deltaTime;
        switch (m_State)
        {
            case EWheelState.STATE_Idle:
                return;

            case EWheelState.STATE_Acceleration:
                if (m_Speed < m_SpeedMax)
                {
                    m_Speed += deltaTime * m_Acceleration;
                }
                else
                {
                    m_State        = EWheelState.STATE_Deceleration;
                    // At top speed, the deceleration is chosen by v²/(2d) so the wheel stops over
                    // exactly the remaining distance.
                    m_Acceleration = CalculateAcceleration(m_Speed, m_AngleTarget - m_Angle);
                }

                break;

            case EWheelState.STATE_Deceleration:
                // Speed is reduced only while it exceeds five frames' worth of deceleration, so it
                // stays positive. The wheel keeps creeping until it reaches the target instead of
                // stalling short.
                if (deltaTime * m_Acceleration * 5 < m_Speed)
                {
                    m_Speed -= deltaTime * m_Acceleration;
                }
                break;
        }

        m_Angle += deltaTime * m_Speed;
        RotateWheel(m_Angle);

        // Snaps to the target to hide overshoot. It wraps the angle below 360 so the next absolute
        // target, at least TurnsCount turns out, lies ahead.
        if (m_Angle >= m_AngleTarget)
        {
            RotateWheel(m_AngleTarget);
            m_Index        = m_TargetIndex;
            m_Angle        = m_AngleTarget % FullAngle;
            m_State        = EWheelState.STATE_Idle;

            OnSpinFinished();
        }
	}

	/// <summary>
	/// Entries are tried in descending Percent order, each with its own roll of 0-99; the first
	/// whose Percent is at least the roll wins. Percent 60 wins on 61 of 100 rolls. If none wins,
	/// index 8 and value 100 are used.
	/// </summary>
	public void OnSpinButtonClick()
	{
		// Random select index
		m_TargetIndex = 8;
		m_RewardValue = 100;
		foreach (var wheelData in m_WheelData)
		{
			var rand = UnityEngine.Random.Range(0, 100);
			if (rand > wheelData.Percent)
			{
				continue;
			}

			// Select this reward
			m_RewardValue = wheelData.Reward;
			m_TargetIndex = wheelData.Index;

			break;
		}

		var angleOffset = UnityEngine.Random.Range(-m_SectorAngle / 3, m_SectorAngle / 3);
        // Example with index 5, 22.5-degree sectors and 3 turns: 112.5 + 1080 + 11.25 = 1203.75,
        // plus or minus up to 7.5.
        m_AngleTarget  = m_TargetIndex * m_SectorAngle + TurnsCount * FullAngle + m_SectorAngle / 2 + angleOffset;

        m_State        = EWheelState.STATE_Acceleration;

        m_Speed        = 0;
        m_SpeedMax     = SpeedMax;
        // With defaults, 200² / (2 * 10) = 2000 deg/s², so top speed comes after 0.1 s and 10
        // degrees.
        m_Acceleration = CalculateAcceleration(m_SpeedMax, AccelerationDistance);

		// Set new spin time
		new LogEventRequest().SetEventKey("USER_FREE_CREDITS_FORTUNE_SET_SPIN_TIME").Send((response) =>
		{
		});

		// Hiding the spin button blocks a second spin while this one runs; the logged event's
		// response is ignored.
		SpinButton.gameObject.SetActive(false);

		m_Audio.PlayOneShot(ButtonStartPressed);		
	}

	/// <summary>
	/// Removes whole turns from the remaining distance until at most 1.5 turns are left, so the
	/// landing sector is unchanged. For example, 1000 degrees left becomes 640, then 280. It then
	/// recomputes deceleration from the current speed, even mid-acceleration.
	/// </summary>
	public void OnStopButtonClick()
	{
        m_State        = EWheelState.STATE_Deceleration;
        float distance = m_AngleTarget - m_Angle;
        while (distance > FullAngle * 1.5f)
        {
            distance -= FullAngle;
        }

		m_AngleTarget  = distance + m_Angle;
		
		m_Acceleration = CalculateAcceleration(m_Speed, m_AngleTarget - m_Angle);

		StopButton.interactable = false;

		m_Audio.PlayOneShot(ButtonStopPressed);
	}

	private void OnSpinFinished()
	{
		m_Audio.PlayOneShot(GainedReward);

		// A reward of 100 on day 3 adds 300.
		var rewardValue = m_RewardValue * m_RewardDay;
		AddCredits(rewardValue);

		UpdateFortuneWheelButtonState();
	}

	public void OnExitButtonClick()
	{
		m_Audio.PlayOneShot(BackClose);

		StartCoroutine(DelayAction(ExitTimeout, () =>
		{
			SceneManager.LoadScene("FreeCredits");
		} ));
	}

	private float CalculateAcceleration(float _Speed, float _Distance)
	{
        // Rounding the distance up gives a slightly gentler deceleration, so the wheel reaches the
        // target rather than stopping short.
        _Distance = Mathf.Ceil(_Distance);
		return _Speed * _Speed / (2 * _Distance);
	}

    private void RotateWheel(float _Angle)
    {
        // Vector3.back sets Z to the negated angle, so growing angles turn the wheel clockwise on
        // screen.
        Wheel.transform.localEulerAngles = Vector3.back * _Angle;
    }

	private void AddCredits(int _Credits)
	{
		int prevCredits = m_Credits;

		// The stored total changes and is saved at once; only the displayed number counts up.
		m_Credits            += _Credits;
		int creditsDelta      = Mathf.CeilToInt(_Credits / CreditsDeltaFactor);
		ShowGainCreditsText(prevCredits, creditsDelta);

		UserManager.Instance.SaveUserStates(m_Credits);
	}

	private void SetCreditsText(int _Credits)
	{
		CreditsText.text = _Credits.ToString();
	}

	/// <summary>
	/// Shows a value, then calls itself after GainCreditsTime with the next step until it passes
	/// the total, then shows the exact total. Gaining 250 from 1000 shows 1000, 1025, …, 1250.
	/// </summary>
	private void ShowGainCreditsText(int _IncreaseCredits, int _CreditsDelta)
	{
		// End showing credits
		if (_IncreaseCredits > m_Credits)
		{
			SetCreditsText(m_Credits);
			return;
		}

		SetCreditsText(_IncreaseCredits);
		StartCoroutine(DelayAction(GainCreditsTime, () =>
		{
			ShowGainCreditsText(_IncreaseCredits + _CreditsDelta, _CreditsDelta);
		}));
	}

	IEnumerator DelayAction(float _DeltaTime, Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}

	private void SetTimeText(float _TimeInSec)
	{
		if (_TimeInSec < 0)
		{
			_TimeInSec = 0;
		}

		// 3725 seconds shows 01:02:05.
		TimeSpan timeSpan = TimeSpan.FromSeconds(_TimeInSec);
		string timeText = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		TimeText.text = timeText;
		TimeTextBg.text = timeText;
	}

	private void UpdateFortuneWheelButtonState()
	{
		// Get remaining spin time
		new LogEventRequest().SetEventKey("USER_FREE_CREDITS_FORTUNE_GET_SPIN_TIME").Send((response) =>
		{
			if (response.HasErrors)
			{
				return;
			}

			GSData scriptData = response.ScriptData;
			long fortuneSpinPeriod = scriptData.GetLong("FortuneSpinPeriod").Value;
			long fortuneSpinDeltaTime = scriptData.GetLong("FortuneSpinDeltaTime").Value;

			// Both values are in milliseconds. With a period of 86,400,000 and 3,600,000 elapsed,
			// the countdown is 82,800 s.
			if (fortuneSpinDeltaTime > fortuneSpinPeriod)
			{
				m_FortuneWheelTime = 0;

				SetWheelButtonActive(true);
			}
			else
			{
				m_FortuneWheelTime = (float)(fortuneSpinPeriod - fortuneSpinDeltaTime) / MsecInSec;

				SetWheelButtonActive(false);
			}

			SetTimeText(m_FortuneWheelTime);
		});

		// Get user day
		new LogEventRequest().SetEventKey("USER_ENTRY_GET_TIME").Send((response) =>
		{
			if (response.HasErrors)
			{
				return;
			}

			m_RewardDay = response.ScriptData.GetInt("UserDayCount").Value;

			SetActiveRewardDay(m_RewardDay);

		});
	}

	/// <summary>
	/// The spin and stop buttons toggle together, and the timer image shows only while spinning is
	/// unavailable.
	/// </summary>
	private void SetWheelButtonActive(bool _IsActive)
	{
		TimeImage.SetActive(!_IsActive);
		SpinButton.gameObject.SetActive(_IsActive);
		SpinButton.interactable = _IsActive;
		StopButton.interactable = _IsActive;
	}

	private void SetActiveRewardDay(int _Day)
	{
		// Days past the last marker highlight the last one; day 0 or below highlights none.
		_Day = Mathf.Min(_Day, RewardDays.Count);

		for (int i = 0; i < RewardDays.Count; i++)
		{
			RewardDays[i].SetActive(i + 1 == _Day);
		}
	}
	/// <summary>
	/// Phases of a spin; Update does nothing while Idle.
	/// </summary>
	enum EWheelState
{
    STATE_Idle,
    STATE_Acceleration,
    STATE_Deceleration,

}
}
