/*
 * Stand-in for GameSparks' GameSparks.Core.GS, the backend service. There is no server here: the
 * host loads the server's data from a JSON file (sample: Data/server.json) and every request is
 * answered at once from it. Sections: properties (by short code), events (ScriptData by event
 * key), leaderboards, account, downloadables (a file beside the data file), messages (pushed after
 * an event), updates (values an event writes into other events' answers). Every request is printed
 * and kept in Sent. With no data, or with the network off, GS.Available is false and every request
 * answers with errors.
 */
using System.Collections.Generic;
using System.IO;
using GameSparks.Api.Messages;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        #region Private Fields

        private static GSData m_Server;
        private static string m_Directory;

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
        /// Reads the server's data; downloadables are files in the same folder.
        /// </summary>
        public static void Load(string _DataFile)
        {
            Reset();
            m_Server = GSData.Parse(File.ReadAllText(_DataFile));
            m_Directory = Path.GetDirectoryName(Path.GetFullPath(_DataFile));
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
        /// Writes the values that the data's updates give for this event into other events' answers.
        /// </summary>
        internal static void ApplyUpdates(string _EventKey)
        {
            GSData Updates = Section("updates").GetGSData(_EventKey);
            if (Updates == null)
            {
                return;
            }

            foreach (KeyValuePair<string, object> Target in Updates.BaseData)
            {
                GSData Answer = Section("events").GetGSData(Target.Key);
                if (Answer == null)
                {
                    Answer = new GSData();
                    Section("events").BaseData[Target.Key] = Answer;
                }
                foreach (KeyValuePair<string, object> Field in ((GSData)Target.Value).BaseData)
                {
                    Answer.BaseData[Field.Key] = Field.Value;
                }
            }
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
    }
}
