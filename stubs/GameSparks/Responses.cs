/*
 * Stand-in for GameSparks' GameSparks.Api.Responses: what the game reads from each answer.
 * Offline answers have HasErrors set and nothing else.
 */
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    /// <summary>
    /// Response types whose properties are set only inside their assembly; LeaderboardData reads
    /// Rank, UserName, UserId and any other named number from the GSData entry it wraps.
    /// </summary>
    public class GSTypedResponse
    {
        public bool HasErrors { get; internal set; }
        public GSData ScriptData { get; internal set; }
    }

    public class GetPropertyResponse : GSTypedResponse
    {
        public GSData Property { get; internal set; }
    }

    public class LogEventResponse : GSTypedResponse
    {
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        public GSData ExternalIds { get; internal set; }
    }

    public class GetDownloadableResponse : GSTypedResponse
    {
        public string Url { get; internal set; }
    }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        public List<LeaderboardData> Data { get; internal set; }
    }

    public class AroundMeLeaderboardResponse : LeaderboardDataResponse
    {
    }

    /// <summary>
    /// One leaderboard entry: Rank, UserName, UserId and its other fields (Score) by name.
    /// </summary>
    public class LeaderboardData
    {
        #region Private Fields

        private GSData m_Entry;

        #endregion

        #region Public Methods

        internal LeaderboardData(GSData _Entry)
        {
            m_Entry = _Entry;
        }

        public long? Rank
        {
            get { return m_Entry.GetLong("Rank"); }
        }

        public string UserName
        {
            get { return m_Entry.GetString("UserName"); }
        }

        public string UserId
        {
            get { return m_Entry.GetString("UserId"); }
        }

        public long? GetNumberValue(string _Name)
        {
            return m_Entry.GetLong(_Name);
        }

        #endregion
    }
}
