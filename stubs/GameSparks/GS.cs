/*
 * Stand-in for GameSparks' GameSparks.Core.GS, the backend service. There is no server here: the
 * host loads the server's data from a JSON file (sample: Data/server.json) and every request is
 * answered at once from it. Sections: properties (by short code), events (ScriptData by event
 * key; an entry with "By" holds one answer per value of that event attribute), leaderboards,
 * account, downloadables (a file beside the data file), messages (pushed after an event). Every
 * request is printed and kept in Sent. With no data, or with the network off, GS.Available is false
 * and every request answers with errors.
 * It keeps what the game writes, as its server would: USER_STATES_SET in the account's States
 * entry of that AppID; the two SET_TIME events as the time since them in the GET_TIME answers
 * (section "since", by the server's clock: the real time at start plus the game time run since);
 * SET_MATCH_DATA's PlayerScore in the player's entry of that MatchType; USER_MATCH_GIVE_PRIZE in
 * that match of USER_MATCH_GET_DATA. The changed data is saved as gamesparks.json in
 * Application.persistentDataPath, and Load reads it back instead of the sample when it is there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Api.Messages;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        #region Private Fields

        private const string SavedFileName = "gamesparks.json";

        private static GSData m_Server;
        private static string m_Directory;
        private static long m_ClockStart;

        #endregion

        #region Public Methods

        /// <summary>
        /// Every request sent since the last Load or Reset, as printed (without the prefix).
        /// </summary>
        public static List<string> Sent = new List<string>();

        public static bool Available
        {
            get { return (m_Server != null) && (Application.internetReachability != NetworkReachability.NotReachable); }
        }

        /// <summary>
        /// Reads the server's data (the one saved in the data folder, when there is one); downloadables
        /// are files in the same folder as the given data file.
        /// </summary>
        public static void Load(string _DataFile)
        {
            Reset();
            m_Server = GSData.Parse(File.ReadAllText(File.Exists(SavedPath) ? SavedPath : _DataFile));
            m_Directory = Path.GetDirectoryName(Path.GetFullPath(_DataFile));
            m_ClockStart = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - (long)(Time.realtimeSinceStartup * 1000f);
        }

        /// <summary>
        /// No server: Available is false, Sent is cleared, message listeners are dropped.
        /// </summary>
        public static void Reset()
        {
            m_Server = null;
            m_Directory = null;
            Sent.Clear();
            MatchFoundMessage.Listener = null;
        }

        #endregion

        #region Internal Methods

        internal static void Record(string _Request)
        {
            Sent.Add(_Request);
            Engine.Output("[GameSparks] " + _Request);
        }

        internal static GSData Section(string _Name)
        {
            GSData Found = m_Server.GetGSData(_Name);
            if (Found == null)
            {
                Found = new GSData();
                m_Server.BaseData[_Name] = Found;
            }
            return Found;
        }

        internal static GSData Account
        {
            get { return Section("account"); }
        }

        /// <summary>
        /// The file:// URL of a downloadable, or null when there is none under that short code.
        /// </summary>
        internal static string DownloadableUrl(string _ShortCode)
        {
            string Entry = Section("downloadables").GetString(_ShortCode);
            if (Entry == null)
            {
                return null;
            }

            int QueryStart = Entry.IndexOf('?');
            string FileName = (QueryStart < 0) ? Entry : Entry.Substring(0, QueryStart);
            string Query = (QueryStart < 0) ? string.Empty : Entry.Substring(QueryStart);
            return "file://" + Path.Combine(m_Directory, FileName) + Query;
        }

        /// <summary>
        /// The event's answer: its entry, or the entry's answer for the value of its "By" attribute;
        /// the times since the events kept in "since" are written into it. Null when there is none.
        /// </summary>
        internal static GSData EventAnswer(string _EventKey, Dictionary<string, string> _Attributes)
        {
            GSData Answer = Section("events").GetGSData(_EventKey);
            string By = (Answer == null) ? null : Answer.GetString("By");
            if (By != null)
            {
                Answer = Answer.GetGSData(_Attributes[By]);
            }

            GSData Since = Section("since").GetGSData(_EventKey);
            if (Answer != null && Since != null)
            {
                foreach (KeyValuePair<string, object> Field in Since.BaseData)
                {
                    Answer.BaseData[Field.Key] = Clock - (long)Field.Value;
                }
            }
            return Answer;
        }

        /// <summary>
        /// Keeps what the event writes into the server's data and saves it; other events write nothing.
        /// </summary>
        internal static void Keep(string _EventKey, Dictionary<string, string> _Attributes)
        {
            switch (_EventKey)
            {
                case "USER_STATES_SET":
                    GSData State = Entry(Account.GetGSData("ScriptData"), "States", "AppID", _Attributes["AppID"]);
                    foreach (string Name in new[] { "Credits", "LinesCount", "BetIndex", "WinSum" })
                    {
                        State.BaseData[Name] = long.Parse(_Attributes[Name]);
                    }
                    break;

                case "USER_FREE_CREDITS_EVERY_HOUR_SET_TIME":
                    KeepTime("USER_FREE_CREDITS_EVERY_HOUR_GET_TIME", "EveryHourDeltaTime");
                    break;

                case "USER_FREE_CREDITS_FORTUNE_SET_SPIN_TIME":
                    KeepTime("USER_FREE_CREDITS_FORTUNE_GET_SPIN_TIME", "FortuneSpinDeltaTime");
                    break;

                case "SET_MATCH_DATA":
                    GSData Player = Entry(EventAnswer(_EventKey, _Attributes), "Players", "PlayerFBID", _Attributes["PlayerFBID"]);
                    Player.BaseData["PlayerName"] = _Attributes["PlayerName"];
                    Player.BaseData["PlayerScore"] = long.Parse(_Attributes["PlayerScore"]);
                    break;

                case "USER_MATCH_GIVE_PRIZE":
                    GSData Match = Section("events").GetGSData("USER_MATCH_GET_DATA").GetGSDataList("Matches").FirstOrDefault(x => x.GetString("ID") == _Attributes["ID"]);
                    if (Match == null)
                    {
                        return;
                    }
                    Match.BaseData["IsPrizeGot"] = 1L;
                    Match.BaseData["Place"] = long.Parse(_Attributes["Place"]);
                    Match.BaseData["Prize"] = long.Parse(_Attributes["Prize"]);
                    break;

                default:
                    return;
            }

            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(SavedPath, m_Server.ToJson());
        }

        /// <summary>
        /// Pushes the message that the data gives for this event to the message's listener.
        /// </summary>
        internal static void PushMessage(string _EventKey)
        {
            GSData Message = Section("messages").GetGSData(_EventKey);
            GSData MatchFound = (Message == null) ? null : Message.GetGSData("MatchFoundMessage");
            if (MatchFound == null)
            {
                return;
            }

            MatchFoundMessage Pushed = new MatchFoundMessage(MatchFound.GetString("MatchId"));
            Engine.Output("[GameSparks] MatchFoundMessage MatchId=" + Pushed.MatchId);
            if (MatchFoundMessage.Listener != null)
            {
                MatchFoundMessage.Listener(Pushed);
            }
        }

        #endregion

        #region Private Methods

        private static string SavedPath
        {
            get { return Path.Combine(Application.persistentDataPath, SavedFileName); }
        }

        /// <summary>
        /// The server's clock in milliseconds: the real time at Load plus the game time run since.
        /// </summary>
        private static long Clock
        {
            get { return m_ClockStart + (long)(Time.realtimeSinceStartup * 1000f); }
        }

        /// <summary>
        /// From now on the event's answers give the milliseconds since now in that field.
        /// </summary>
        private static void KeepTime(string _EventKey, string _Field)
        {
            GSData Times = Section("since").GetGSData(_EventKey) ?? new GSData();
            Times.BaseData[_Field] = Clock;
            Section("since").BaseData[_EventKey] = Times;
        }

        /// <summary>
        /// The entry of the list whose field has that value, added with only that field when missing.
        /// </summary>
        private static GSData Entry(GSData _Owner, string _List, string _Field, string _Value)
        {
            List<object> Entries = (List<object>)_Owner.BaseData[_List];
            GSData Found = Entries.OfType<GSData>().FirstOrDefault(x => x.GetString(_Field) == _Value);
            if (Found == null)
            {
                Found = new GSData();
                Found.BaseData[_Field] = _Value;
                Entries.Add(Found);
            }
            return Found;
        }

        #endregion
    }
}
