/*
 * Stand-in for the Tapjoy SDK for Unity (TapjoyUnity.TJPlacement): a placement whose content is
 * requested and shown. RequestContent answers at once: OnRequestFailure when
 * TJPlacement.RequestFails, else OnRequestSuccess with content when TJPlacement.ContentAvailable
 * (default true); with TJPlacement.Answers false it never answers (no connection).
 */
using System;
using UnityEngine;

namespace TapjoyUnity
{
    public class TJPlacement
    {
        #region Private Fields

        private string m_Name;
        private bool m_HasContent;

        #endregion

        #region Public Methods

        public static bool ContentAvailable = true;
        public static bool RequestFails = false;
        public static bool Answers = true;

        public static event Action<TJPlacement> OnRequestSuccess;
        public static event Action<TJPlacement, string> OnRequestFailure;

        public static TJPlacement CreatePlacement(string _Name)
        {
            return new TJPlacement { m_Name = _Name };
        }

        public string GetName()
        {
            return m_Name;
        }

        /// <summary>
        /// In this stub the request is answered before the method returns; the Tapjoy SDK fires
        /// OnRequestSuccess or OnRequestFailure later.
        /// </summary>
        public void RequestContent()
        {
            Engine.Output("[Tapjoy] RequestContent " + m_Name);
            if (!Answers)
            {
                return;
            }

            if (RequestFails)
            {
                if (OnRequestFailure != null)
                {
                    OnRequestFailure(this, "Request failed");
                }
                return;
            }

            m_HasContent = ContentAvailable;
            if (OnRequestSuccess != null)
            {
                OnRequestSuccess(this);
            }
        }

        public bool IsContentAvailable()
        {
            return m_HasContent;
        }

        /// <summary>
        /// Here, showing content credits Tapjoy.EarnedPerContent at once and raises none of the
        /// SDK's content show or dismiss events.
        /// </summary>
        public void ShowContent()
        {
            Engine.Output("[Tapjoy] ShowContent " + m_Name);
            if (m_HasContent)
            {
                m_HasContent = false;
                Tapjoy.Earn(Tapjoy.EarnedPerContent);
            }
        }

        #endregion

        #region Internal Methods

        internal static void Reset()
        {
            ContentAvailable = true;
            RequestFails = false;
            Answers = true;
            OnRequestSuccess = null;
            OnRequestFailure = null;
        }

        #endregion
    }
}
