/*
 * Stand-in for GameSparks' GameSparks.Api.Messages: the message the server pushes when a match is
 * found. GS pushes it to Listener after the event that the server data names (CREATE_MATCH).
 */
using System;

namespace GameSparks.Api.Messages
{
    public class MatchFoundMessage
    {
        #region Public Methods

        public static Action<MatchFoundMessage> Listener;

        public string MatchId { get; private set; }

        public MatchFoundMessage(string _MatchId)
        {
            MatchId = _MatchId;
        }

        #endregion
    }
}
