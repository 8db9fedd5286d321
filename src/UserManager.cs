/*
 * Holds the slot game's session state in one persistent object reached through Instance. That
 * state covers account identity, per-app slot tuning, saved lines, bet and win values, reward day
 * and tournament settings. UpdateInformation fills most of it through a chain of GameSparks
 * requests, each started only after the previous one succeeds. It reports true once the tournament
 * list is rebuilt, or false at the first error. Credits and play settings live in ObscuredPrefs,
 * are reconciled with server-side states, and are written back to both by SaveUserStates. Most
 * other members are plain getters and setters over the shared fields.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Security.Cryptography;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Core;
using Facebook.Unity;
using System.Collections.Generic;
using UI = UnityEngine.UI;

/// <summary>
/// Snapshot of one tournament the player is in; the constructor copies each argument into the field
/// of the same name.
/// </summary>
public class CCurrentTournamentData
{
	public string m_ID;
	public string m_Type;
	public int m_Bet;
	public int m_SpinCount;
	public int m_TimeLeft;
	public int m_Score;
	public int m_WinSum;
	public bool m_IsBonusGameActive;
	public int m_BonusIconType;
	public int m_BonusSpinCount;

	public CCurrentTournamentData(string _ID, string _Type, int _Bet, int _SpinCount, int _TimeLeft, int _Score, int _WinSum, bool _IsBonusGameActive, int _BonusIconType, int _BonusSpinCount) 
	{
		m_ID = _ID;
		m_Type = _Type;
		m_Bet = _Bet;
		m_SpinCount = _SpinCount;
		m_TimeLeft = _TimeLeft;
		m_Score = _Score;
		m_WinSum = _WinSum;
		m_IsBonusGameActive = _IsBonusGameActive;
		m_BonusIconType = _BonusIconType;
		m_BonusSpinCount = _BonusSpinCount;
	}
}

/// <summary>
/// Description of one tournament kind, built from an entry of the server "Tournaments" property's
/// TM_List and keyed by its ShortCode in m_TournamentsData.
/// </summary>
public class CTournamentData
{
	public string m_Type;
	public int m_PlayersCount;
	/// <summary>
	/// Taken as is from the entry's PrizePoolPercent list.
	/// </summary>
	public List<float> m_PrizePool;
	public string m_Name;
	public string m_Description;
	
	public CTournamentData(string _Type, int _PlayersCount, List<float> _PrizePool, string _Name, string _Description) 
	{
		m_Type = _Type;
		m_PlayersCount =_PlayersCount;
		m_PrizePool = _PrizePool;
		m_Name = _Name;
		m_Description = _Description;
	}
}

public class UserManager : MonoBehaviour 
{
	public UI.Text DebugText;

	private static UserManager _instance;
	private bool m_IsGSLoggedIn = false;
	/// <summary>
	/// Counts declined Facebook connection prompts; IsNeedFBConnect turns false once it reaches
	/// MaxCancelFBConnectCount, and SetNeedFBConnect(true) resets it to zero.
	/// </summary>
	private int m_CancelFBConnectCount = 0;
	private int MaxCancelFBConnectCount = 2;
	private string m_UserID;
	private string m_UserName = null;
	private string m_UserFBId = null;
	/// <summary>
	/// Sprites already downloaded by GetFBPicture, keyed by Facebook id, so GetFBAvatar can answer
	/// repeat requests for the same id without a download.
	/// </summary>
	private Dictionary<string, Sprite> m_CacheAvatars = new Dictionary<string, Sprite> ();

	/// <summary>
	/// Defaults used until UpdateInformation overwrites them with SpinRandMin, SpinRandMax and
	/// ChanceScatterInBonus from the server "Slot" property.
	/// </summary>
	public int SlotSpinRandMin = 5;
	public int SlotSpinRandMax = 15;
	public int SlotChanceGetScatterInBonusGame = 20;
	
	/// <summary>
	/// Rebuilt by each successful UpdateInformation and read through GetTournamentData.
	/// </summary>
	private Dictionary<string, CTournamentData> m_TournamentsData = new Dictionary<string, CTournamentData>();
	private int m_TournamentSpinCount;
	/// <summary>
	/// This and m_TournamentConnectTime are scaled by MsecInSec (1000) in
	/// GetTournamentNotificationsCount before being compared with server times.
	/// </summary>
	private int m_TournamentTime;
	private int m_TournamentConnectTime;
	private int m_CurrentTournamentEntryCost = 100;
	private int m_CurrentTournamentBet = 10; 
	private string m_CurrentTournamentType;
	private CCurrentTournamentData m_CurrentTournament;
	/// <summary>
	/// Stays 1 until a USER_ENTRY_GET_TIME response carries UserDayCount.
	/// </summary>
	private int m_RewardDay = 1;
	private int m_LinesCount = CSlotMachine.DefaultLinesCount;
	private int m_BetIndex = 0;
	private int m_WinSum = 0;
	private string m_PreviousScene;
	private int m_TournamentGroupID;
	public int m_BannerIndex;
	public int m_VideoIndex;
	public int m_InterstitialIndex = -1;
	private int MsecInSec = 1000;


	/// <summary>
	/// Static, so once OnDestroy sets it, Instance returns null for the rest of the run, even if
	/// another UserManager exists.
	/// </summary>
	private static bool applicationIsQuitting = false;
	private static object _lock = new object();

	public static UserManager Instance
	{
		// Returns the cached instance, otherwise looks for one in the scene, otherwise creates a
		// new GameObject holding one. Only a created object is marked DontDestroyOnLoad; one found
		// in the scene is used as it is.
		get 
		{
			if (applicationIsQuitting) 
			{
				Debug.LogWarning("[Singleton] Instance '" +typeof(UserManager) + "' already destroyed on application quit." + " Won't create again - returning null.");
				return null;
			}
	
			lock(_lock)
			{
				if (_instance == null)
				{
					_instance = (UserManager)FindObjectOfType(typeof(UserManager));
					
					// When the scene holds more than one, the first one found is kept and
					// returned, and the creation step is skipped.
					if (FindObjectsOfType(typeof(UserManager)).Length > 1)
					{
						Debug.LogError("[Singleton] Something went really wrong " +" - there should never be more than 1 singleton!" +" Reopening the scene might fix it.");
						return _instance;
					}
					
					if (_instance == null) 
					{
						GameObject singleton = new GameObject();
						_instance = singleton.AddComponent<UserManager>();
						singleton.name = "(singleton) " + typeof(UserManager).ToString();
						
						DontDestroyOnLoad(singleton);
						
						Debug.Log("[Singleton] An instance of " + typeof(UserManager) + " is needed in the scene, so '" +singleton + "' was created with DontDestroyOnLoad.");
					}
					else 
					{
						Debug.Log("[Singleton] Using instance already created: " +_instance.gameObject.name);
					}
				}
	
				return _instance;
			}
		}
	}

	/// <summary>
	/// Any UserManager being destroyed sets the static quitting flag, after which Instance only
	/// returns null.
	/// </summary>
	public void OnDestroy()
	{
		applicationIsQuitting = true;
	}

	/// <summary>
	/// Runs four requests in sequence, each inside the previous callback: account details, the
	/// "Slot" property, the USER_ENTRY_GET_TIME event and the "Tournaments" property. The first
	/// error stops the chain with _Callback(false). _Callback(true) is reached only after the
	/// tournament list is rebuilt, so each call reports one result.
	/// </summary>
	public void UpdateInformation(Action<bool> _Callback)
	{		
		new AccountDetailsRequest().Send( (response) => {
			if (response.HasErrors)
			{
				_Callback(false);
				return;
			}

			new GetPropertyRequest().SetPropertyShortCode("Slot").Send( (PropertyResponse) => 
             {
                if (PropertyResponse.HasErrors)
                {
    			    _Callback(false);
                    return;
                }

                string BundleID = Application.bundleIdentifier;
                GSData SlotProperties = PropertyResponse.Property;
                GSData SlotPropertiesData;
                // Tuning is looked up by this app's bundle identifier, falling back to the
                // "Default" entry when the app has none.
                if (SlotProperties.ContainsKey(BundleID) == true)
                {
                    SlotPropertiesData = SlotProperties.GetGSData(BundleID);
                } 
                else 
                {
                    SlotPropertiesData = SlotProperties.GetGSData("Default");
                }

                SlotSpinRandMin = SlotPropertiesData.GetInt("SpinRandMin").Value;    
                SlotSpinRandMax = SlotPropertiesData.GetInt("SpinRandMax").Value;  
                SlotChanceGetScatterInBonusGame = SlotPropertiesData.GetInt("ChanceScatterInBonus").Value; 
                
                m_UserID = response.UserId;
                m_UserName = response.DisplayName;
                // The Facebook id is kept only while FB reports a login; otherwise it is cleared,
                // so IsFBLoggedIn returns false.
                if (FB.IsLoggedIn == true)
                {
				    m_UserFBId = response.ExternalIds.GetString("FB").ToString();
                } 
                else
                {
                    m_UserFBId = null;
                }

                // Set before the first ObscuredPrefs read below, so those reads use
                // CSlotMachine.AntiCheatCryptoKey.
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = CSlotMachine.AntiCheatCryptoKey;

                // Saved values replace the defaults only when their key exists; a first run gets
                // DefaultLinesCount, bet index 0 and win sum 0.
                m_LinesCount = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("LinesCount") == true) ? 
                    (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("LinesCount")) : (CSlotMachine.DefaultLinesCount);
                m_BetIndex = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BetIndex") == true) ? 
                    (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BetIndex")) : (0);
                m_WinSum = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("WinSum") == true) ? 
                    (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("WinSum")) : (0);

                int LocalCreditSum = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Credits");
                int PlayerCreditsSum = 0;
                int PlayerLinesCount = 0;
                int PlayerBetIndex = 0;
                int PlayerWinSum = 0;
                // Server states hold one entry per app. Only entries whose AppID equals this
                // bundle identifier are read, and when several match, the last one wins. Without a
                // match the Player values stay 0.
                if ((response.ScriptData != null) && (response.ScriptData.ContainsKey("States") == true))
                {
                
                    List<GSData> UsersStatesData = response.ScriptData.GetGSDataList("States");
                    for (int i = 0; i < UsersStatesData.Count; i++)
                    {
                        GSData CurUserData = UsersStatesData [i];
                        string AppID = CurUserData.GetString("AppID");
                        if (AppID != BundleID)
                        {
                            continue;
                        }
                        PlayerCreditsSum = CurUserData.GetInt ("Credits").Value;
                        PlayerLinesCount = CurUserData.GetInt ("LinesCount").Value;
                        PlayerBetIndex = CurUserData.GetInt ("BetIndex").Value;
                        PlayerWinSum =  CurUserData.GetInt ("WinSum").Value;
                    }
                }

                // Server state replaces local state only when it holds more credits. With 500
                // local and 800 on the server, all four server values are saved and cached; with
                // 900 local, or with equal sums, the local values stay.
                if (PlayerCreditsSum > LocalCreditSum)
                {
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("Credits", PlayerCreditsSum);
			        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("LinesCount", PlayerLinesCount);
			        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("BetIndex", PlayerBetIndex);
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("WinSum", PlayerWinSum);
			        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
                    m_LinesCount = PlayerLinesCount;
                    m_BetIndex = PlayerBetIndex;
                    m_WinSum = PlayerWinSum;
                    
                }
				new LogEventRequest().SetEventKey("USER_ENTRY_GET_TIME").Send((RewardDayResponse) => 
				{
					if (RewardDayResponse.HasErrors)
					{
						_Callback(false);
						return;
					}

					if ((RewardDayResponse.ScriptData != null) && (RewardDayResponse.ScriptData.ContainsKey("UserDayCount") == true))
					{
						m_RewardDay = RewardDayResponse.ScriptData.GetInt("UserDayCount").Value;
					}
					new GetPropertyRequest().SetPropertyShortCode("Tournaments").Send( (TournamentsPropertyResponse) => 
		             {
		                if (TournamentsPropertyResponse.HasErrors)
		                {
		    			    _Callback(false);
		                    return;
		                }
		                GSData TournamentsProperties = TournamentsPropertyResponse.Property;
				        // Spin count, time and connect time come from the property's top level,
				        // before the per-tournament list is read.
				        SetTournamentSpinCount(TournamentsProperties.GetInt("TM_SpinCount").Value);
    					SetTournamentTime(TournamentsProperties.GetInt("TM_Time").Value);
						SetTournamentConnectTime(TournamentsProperties.GetInt("TM_ConnectTime").Value);
				        List<GSData> TournamentsList = TournamentsProperties.GetGSDataList("TM_List");
				        // Cleared first because Add throws on a key already present; two TM_List
				        // entries sharing a ShortCode would still make Add throw.
				        ClearTournamentData();
				        for (int i = 0; i < TournamentsList.Count; i++ )
                        {
		                    GSData CurTournamentProperties = TournamentsList[i];
                            bool IsActive = TournamentsList[i].GetBoolean ("Active").Value;
						    string Type = CurTournamentProperties.GetString("ShortCode");
						    int PlayersCount = CurTournamentProperties.GetInt("PlayersCount").Value;
						    string Name = CurTournamentProperties.GetString("Name");
						    string Description = CurTournamentProperties.GetString("Description");
		                    CTournamentData cTournamentData = new CTournamentData(Type, PlayersCount, CurTournamentProperties.GetFloatList("PrizePoolPercent"), Name, Description);
						    AddTournamentData(Type, cTournamentData);
						    
                        }
                         
                        _Callback(true);
						return;
					});

					return;
				});
			});
		});
	}

	/// <summary>
	/// Counts finished matches whose prize has not been claimed. Reports 0 without a Facebook
	/// login, on a request error, or when the response lacks Matches or SrvTime.
	/// </summary>
	public void GetTournamentNotificationsCount(Action<int> _Callback)
	{	
		if (IsFBLoggedIn() == false)
		{
			_Callback(0);
			return;
		}

		new LogEventRequest().SetEventKey("USER_MATCH_GET_DATA").Send((response) => 
		{
			if (response.HasErrors)
			{
				_Callback(0);
				return;
			}

			GSData scriptData = response.ScriptData;
			if (  (scriptData.ContainsKey("Matches") == false) ||
				  (scriptData.ContainsKey("SrvTime") == false))
			{
				_Callback(0);
				return;
			}
			
			int NotificationsCount = 0;
			int CurTournamentTime = UserManager.Instance.GetTournamentTime() * MsecInSec;
			int CurTournamentConnectTime = UserManager.Instance.GetTournamentConnectTime() * MsecInSec;
			long SrvTime = scriptData.GetLong("SrvTime").Value;

			List<GSData> AllMatchesData = scriptData.GetGSDataList("Matches");
			for (int i = 0; i < AllMatchesData.Count; i++)
			{
				GSData CurMatchData = AllMatchesData [i];
				long MatchStartTime = CurMatchData.GetLong("StartTime").Value;
				bool IsMatchPrizeGot = (CurMatchData.GetInt("IsPrizeGot").Value == 1);
				if (IsMatchPrizeGot == true)
				{
					continue;
				}
				
				//check timeout
				long DeltaMatchTime = SrvTime - MatchStartTime;
				long MaxMatchTime = CurTournamentTime + CurTournamentConnectTime;
				// A match counts once its elapsed time reaches tournament time plus connect time.
				// With 600 and 60 the limit is 660000, so a match that started 700000 before
				// SrvTime is counted and one that started 500000 before is not.
				if (DeltaMatchTime < MaxMatchTime)
				{
					continue;
				}
				
				NotificationsCount++;
			}

			_Callback (NotificationsCount);
		});
	}

	/// <summary>
	/// Reports 0, 1 or 2: one for the fortune spin and one for the hourly bonus, each counted when
	/// its delta exceeds its period. The hourly request runs only after the fortune request
	/// succeeds, and an error in either reports 0 even if the fortune spin was already counted.
	/// </summary>
	public void GetFreeCreditsNotificationsCount(Action<int> _Callback)
	{	
		if (IsGSLoggedIn() == false)
		{
			_Callback(0);
			return;
		}

		int NotificationsCount = 0;

		new LogEventRequest().SetEventKey("USER_FREE_CREDITS_FORTUNE_GET_SPIN_TIME").Send( (response) => 
		{ 
			if (response.HasErrors)
			{
				_Callback(0);
				return;
			}

			GSData scriptData = response.ScriptData;
			long FortuneSpinPeriod = scriptData.GetLong("FortuneSpinPeriod").Value;
			long FortuneSpinDeltaTime = scriptData.GetLong("FortuneSpinDeltaTime").Value;
			if (FortuneSpinDeltaTime > FortuneSpinPeriod)
			{
				NotificationsCount++;
			}
				
			new LogEventRequest().SetEventKey("USER_FREE_CREDITS_EVERY_HOUR_GET_TIME").Send( (EveryHourResponse) => 
			{
				if (EveryHourResponse.HasErrors)
				{
					_Callback(0);
					return;
				}

				GSData EveryHourData = EveryHourResponse.ScriptData;
				long EveryHourPeriod = EveryHourData.GetLong("EveryHourPeriod").Value;

				long EveryHourDeltaTime = EveryHourData.GetLong("EveryHourDeltaTime").Value;
				if (EveryHourDeltaTime > EveryHourPeriod)
				{
					NotificationsCount++;
				}
				_Callback (NotificationsCount);
			});

		});
	}


	//---- public tools ---------------

	public bool IsFBLoggedIn()
	{	
		// Needs both a Facebook id stored by UpdateInformation and a live FB login.
		return ( (m_UserFBId != null) && (FB.IsLoggedIn == true) );
	}

	public bool IsGSLoggedIn()
	{	
		return m_IsGSLoggedIn;
	}

	public bool IsNeedFBConnect()
	{
		// True until the connect prompt has been declined twice since the last reset.
		return (m_CancelFBConnectCount < MaxCancelFBConnectCount);
	}

	public string GetID() 
	{
		return m_UserID;
	}

	public string GetName()
	{
		return m_UserName;
	}

	public string GetFBId()
	{
		return m_UserFBId;
	}

	/// <summary>
	/// A null id returns without calling _Callback. A cached avatar is delivered before this method
	/// returns; otherwise it arrives later from the GetFBPicture coroutine, or never if the
	/// download fails.
	/// </summary>
	public void GetFBAvatar(string _FBId, Action<Sprite> _Callback)
	{
		if (_FBId == null)
		{
			return;
		}
		
		if (m_CacheAvatars.ContainsKey (_FBId) == true)
		{
			_Callback (m_CacheAvatars [_FBId]);
		}
		else
		{
			StartCoroutine(GetFBPicture (_FBId, _Callback));
		}
	}

	public void UpdateRewardDay()
	{
		new LogEventRequest().SetEventKey("USER_ENTRY_GET_TIME").Send((response) => 
		{
			if (response.HasErrors)
			{
				return;
			}
			
			// Only m_RewardDay is refreshed; on a request error the old value stays.
			m_RewardDay = response.ScriptData.GetInt("UserDayCount").Value;
		});
	}

	//---- set tools ---------------

	public void SetLoggedIn(bool _IsLoggedIn)
	{
		m_IsGSLoggedIn = _IsLoggedIn;
	}

	public void SetNeedFBConnect(bool _IsNeedFBConnect)
	{	
		if (_IsNeedFBConnect == true)
		{
			m_CancelFBConnectCount = 0;
		}
		else
		{
			m_CancelFBConnectCount++;
		}
	}

	public void SetCurrentTournamentType(string _Type)
	{
		m_CurrentTournamentType = _Type;
	}

	public void SetCurrentTournamentEntryCost(int _CurrentTournamentEntryCost)
	{
		m_CurrentTournamentEntryCost = _CurrentTournamentEntryCost;
	}

	public void SetCurrentTournamentBet(int _CurrentTournamentBet)
	{
		m_CurrentTournamentBet = _CurrentTournamentBet;
	}

	public void SetTournamentSpinCount(int _SpinCount)
	{
		m_TournamentSpinCount = _SpinCount;
	}

	public void SetTournamentTime(int _Time)
	{
		m_TournamentTime = _Time;
	}

	public void SetTournamentConnectTime(int _Time)
	{
		m_TournamentConnectTime = _Time;
	}

	public void AddTournamentData(string _Type, CTournamentData _TournamentData)
	{
		// Dictionary.Add throws if _Type is already stored, so a rebuild must call
		// ClearTournamentData first.
		m_TournamentsData.Add(_Type,_TournamentData);
	}

	public void ClearTournamentData()
	{
		m_TournamentsData.Clear ();
	}

	public void SetCurrentTournament(CCurrentTournamentData _Tournament)
	{
		m_CurrentTournament = _Tournament;
	}

	public void SetLinesCount(int _LinesCount)
	{
		m_LinesCount = _LinesCount;
	}

	public void SetBetIndex(int _BetIndex)
	{
		m_BetIndex = _BetIndex;
	}

	public void SetWinSum(int _WinSum)
	{
		m_WinSum = _WinSum;
	}

	public void SaveUserStates(int _Credits)
	{
		// Credits and the cached lines, bet and win values are written to ObscuredPrefs before
		// anything else, so they persist even without a login.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("Credits", _Credits);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("LinesCount", m_LinesCount);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("BetIndex", m_BetIndex);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("WinSum", m_WinSum);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save ();
	
		// The server copy, tagged with this app's bundle identifier, is sent only when logged in
		// to GameSparks, and its response is ignored.
		if (IsGSLoggedIn() == true)
		{
            new LogEventRequest().SetEventKey("USER_STATES_SET")
                .SetEventAttribute("Credits", _Credits)
                .SetEventAttribute("LinesCount", m_LinesCount)
                .SetEventAttribute("BetIndex", m_BetIndex)
                .SetEventAttribute("WinSum", m_WinSum)
                .SetEventAttribute("AppID", Application.bundleIdentifier).Send((response) => 
            {
                return;
            });
        }
	}

	public void SetPreviousScene(string _PreviousScene)
	{
		m_PreviousScene = _PreviousScene;
	}

	public void SetTournamentGroupID(int _TournamentGroupID)
	{
		m_TournamentGroupID = _TournamentGroupID;
	}


	//---- get tools ---------------
	public string GetCurrentTournamentType()
	{
		return m_CurrentTournamentType;
	}

	public int GetCurrentTournamentEntryCost()
	{
		return m_CurrentTournamentEntryCost;
	}

	public int GetCurrentTournamentBet()
	{
		return m_CurrentTournamentBet;
	}

	public int GetTournamentSpinCount()
	{
		return m_TournamentSpinCount;
	}

	public int GetTournamentTime()
	{
		return m_TournamentTime;
	}

	public int GetTournamentConnectTime()
	{
		return m_TournamentConnectTime;
	}

	public CTournamentData GetTournamentData(string _Type)
	{
		// A null type returns null; an unknown type also yields null, because TryGetValue leaves
		// the out value at its default.
		if (_Type == null)
		{
			return null;
		}

		CTournamentData TournamentData;
		m_TournamentsData.TryGetValue(_Type, out TournamentData);
		return TournamentData;
	}

	public CCurrentTournamentData GetCurrentTournament ()
	{
		return m_CurrentTournament;
	}

	public int GetRewardDay()
	{
		return m_RewardDay;
	}

	public string GetPreviousScene()
	{
		return m_PreviousScene;
	}

	public int GetTournamentGroupID()
	{
		return m_TournamentGroupID;
	}


	//---- temp tools ---------------
	
	IEnumerator GetFBPicture(string _FBId, Action<Sprite> _Callback)
	{
			// Requests a 210 by 210 picture. The 25 by 25 texture is only a starting size, since
			// LoadImageIntoTexture resizes it to the downloaded image.
			WWW www = new WWW("http://graph.facebook.com/" + _FBId + "/picture?width=210&height=210");
			yield return www;
			
			Texture2D tempPic = new Texture2D(25, 25);
			www.LoadImageIntoTexture(tempPic);
			// The error is read before Dispose releases the request. On error nothing is cached
			// and _Callback is not called.
			bool hasError = (www.error != null);
			www.Dispose();
			if (hasError)
			{
				yield break;
			}
			
			// The sprite covers the whole texture with a centered pivot and 100 pixels per unit;
			// caching it lets later GetFBAvatar calls for this id skip the download.
			Sprite Avatar = Sprite.Create(tempPic, new Rect(0.0f, 0.0f, tempPic.width, tempPic.height), new Vector2(0.5f, 0.5f), 100.0f);
			m_CacheAvatars[_FBId] = Avatar;
			_Callback (Avatar);
	}

	private void SetDebugText(string _Text)
	{
		// Once the text passes 560 characters, it is replaced by the new line alone, so the debug
		// output never grows much past that length.
		if (DebugText.text.Length > 560)
		{
			DebugText.text = _Text + "\n";
		}
		else
		{
			DebugText.text += _Text + "\n";
		}
	}
}
