/*
 * Stand-in for GameSparks' GameSparks.Api.Requests: the requests the game sends. Send prints the
 * request, keeps it in GS.Sent and answers at once from the server data that GS loaded; offline
 * (GS.Available false) or when the data has no answer, the response has HasErrors set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public abstract class GSTypedRequest<TResponse> where TResponse : GSTypedResponse, new()
    {
        #region Public Methods

        public void Send(Action<TResponse> _Callback)
        {
            GS.Record(Describe());

            TResponse Response = GS.Available ? Answer() : null;
            if (Response == null)
            {
                Response = new TResponse { HasErrors = true };
            }

            if (_Callback != null)
            {
                _Callback(Response);
            }

            if (!Response.HasErrors)
            {
                AfterAnswer();
            }
        }

        #endregion

        #region Protected Methods

        protected abstract string Describe();

        /// <summary>
        /// The answer from the server data, or null when there is none (an error).
        /// </summary>
        protected abstract TResponse Answer();

        protected virtual void AfterAnswer()
        {
        }

        #endregion
    }

    public class GetPropertyRequest : GSTypedRequest<GetPropertyResponse>
    {
        private string m_ShortCode;

        public GetPropertyRequest SetPropertyShortCode(string _ShortCode)
        {
            m_ShortCode = _ShortCode;
            return this;
        }

        protected override string Describe()
        {
            return "GetProperty " + m_ShortCode;
        }

        protected override GetPropertyResponse Answer()
        {
            GSData Property = GS.Section("properties").GetGSData(m_ShortCode);
            return (Property == null) ? null : new GetPropertyResponse { Property = Property };
        }
    }

    /// <summary>
    /// An event without an answer in the server data answers an empty ScriptData. What the event
    /// writes is kept before it is answered; its message is pushed after the answer.
    /// </summary>
    public class LogEventRequest : GSTypedRequest<LogEventResponse>
    {
        private string m_EventKey;
        private List<KeyValuePair<string, string>> m_Attributes = new List<KeyValuePair<string, string>>();

        public LogEventRequest SetEventKey(string _EventKey)
        {
            m_EventKey = _EventKey;
            return this;
        }

        public LogEventRequest SetEventAttribute(string _Name, int _Value)
        {
            return SetEventAttribute(_Name, _Value.ToString());
        }

        public LogEventRequest SetEventAttribute(string _Name, long _Value)
        {
            return SetEventAttribute(_Name, _Value.ToString());
        }

        public LogEventRequest SetEventAttribute(string _Name, string _Value)
        {
            m_Attributes.Add(new KeyValuePair<string, string>(_Name, _Value ?? string.Empty));
            return this;
        }

        protected override string Describe()
        {
            return string.Join(" ", new[] { "LogEvent", m_EventKey }.Concat(m_Attributes.Select(x => x.Key + "=" + x.Value)));
        }

        protected override LogEventResponse Answer()
        {
            Dictionary<string, string> Attributes = m_Attributes.ToDictionary(x => x.Key, x => x.Value);
            GS.Keep(m_EventKey, Attributes);
            return new LogEventResponse { ScriptData = GS.EventAnswer(m_EventKey, Attributes) ?? new GSData() };
        }

        protected override void AfterAnswer()
        {
            GS.PushMessage(m_EventKey);
        }
    }

    /// <summary>
    /// The first EntryCount entries of the leaderboard.
    /// </summary>
    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataResponse>
    {
        private string m_ShortCode;
        private long m_EntryCount;

        public LeaderboardDataRequest SetLeaderboardShortCode(string _ShortCode)
        {
            m_ShortCode = _ShortCode;
            return this;
        }

        public LeaderboardDataRequest SetEntryCount(long _EntryCount)
        {
            m_EntryCount = _EntryCount;
            return this;
        }

        protected override string Describe()
        {
            return "LeaderboardData " + m_ShortCode + " EntryCount=" + m_EntryCount;
        }

        protected override LeaderboardDataResponse Answer()
        {
            List<GSData> Entries = GS.Section("leaderboards").GetGSDataList(m_ShortCode);
            if (Entries == null)
            {
                return null;
            }
            return new LeaderboardDataResponse { Data = Entries.Take((int)m_EntryCount).Select(x => new LeaderboardData(x)).ToList() };
        }
    }

    /// <summary>
    /// The player's own entry with up to EntryCount entries on each side; none when the player is
    /// not on the leaderboard.
    /// </summary>
    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardResponse>
    {
        private string m_ShortCode;
        private long m_EntryCount;

        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string _ShortCode)
        {
            m_ShortCode = _ShortCode;
            return this;
        }

        public AroundMeLeaderboardRequest SetEntryCount(long _EntryCount)
        {
            m_EntryCount = _EntryCount;
            return this;
        }

        protected override string Describe()
        {
            return "AroundMeLeaderboard " + m_ShortCode + " EntryCount=" + m_EntryCount;
        }

        protected override AroundMeLeaderboardResponse Answer()
        {
            List<GSData> Entries = GS.Section("leaderboards").GetGSDataList(m_ShortCode);
            if (Entries == null)
            {
                return null;
            }

            string UserId = GS.Account.GetString("UserId");
            int Own = Entries.FindIndex(x => x.GetString("UserId") == UserId);
            List<GSData> Around = (Own < 0) ? new List<GSData>() :
                Entries.Where((x, i) => Math.Abs(i - Own) <= m_EntryCount).ToList();
            return new AroundMeLeaderboardResponse { Data = Around.Select(x => new LeaderboardData(x)).ToList() };
        }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsResponse>
    {
        protected override string Describe()
        {
            return "AccountDetails";
        }

        protected override AccountDetailsResponse Answer()
        {
            GSData Account = GS.Account;
            return new AccountDetailsResponse
            {
                UserId = Account.GetString("UserId"),
                DisplayName = Account.GetString("DisplayName"),
                ExternalIds = Account.GetGSData("ExternalIds") ?? new GSData(),
                ScriptData = Account.GetGSData("ScriptData")
            };
        }
    }

    /// <summary>
    /// Answers a file:// URL of the file beside the server data, with the query the data gives.
    /// </summary>
    public class GetDownloadableRequest : GSTypedRequest<GetDownloadableResponse>
    {
        private string m_ShortCode;

        public GetDownloadableRequest SetShortCode(string _ShortCode)
        {
            m_ShortCode = _ShortCode;
            return this;
        }

        protected override string Describe()
        {
            return "GetDownloadable " + m_ShortCode;
        }

        protected override GetDownloadableResponse Answer()
        {
            string Url = GS.DownloadableUrl(m_ShortCode);
            return (Url == null) ? null : new GetDownloadableResponse { Url = Url };
        }
    }

    /// <summary>
    /// Log-in as the account of the server data, through a Facebook access token.
    /// </summary>
    public class FacebookConnectRequest : GSTypedRequest<AuthenticationResponse>
    {
        private string m_AccessToken;

        public FacebookConnectRequest SetAccessToken(string _AccessToken)
        {
            m_AccessToken = _AccessToken;
            return this;
        }

        protected override string Describe()
        {
            return "FacebookConnect AccessToken=" + m_AccessToken;
        }

        protected override AuthenticationResponse Answer()
        {
            return new AuthenticationResponse { UserId = GS.Account.GetString("UserId"), DisplayName = GS.Account.GetString("DisplayName") };
        }
    }

    /// <summary>
    /// Log-in as the account of the server data, as this device.
    /// </summary>
    public class DeviceAuthenticationRequest : GSTypedRequest<AuthenticationResponse>
    {
        protected override string Describe()
        {
            return "DeviceAuthentication";
        }

        protected override AuthenticationResponse Answer()
        {
            return new AuthenticationResponse { UserId = GS.Account.GetString("UserId"), DisplayName = GS.Account.GetString("DisplayName") };
        }
    }
}
