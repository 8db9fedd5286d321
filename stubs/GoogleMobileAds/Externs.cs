/*
 * Stand-in for the Google Mobile Ads Unity plugin's iOS native bridge (GoogleMobileAds.iOS.Externs).
 * There is no device: each native request is an object kept in memory behind its handle, which
 * Externs.GetRequest gives back.
 */
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.iOS
{
    /// <summary>
    /// What the native side holds for one request.
    /// </summary>
    public class NativeAdRequest
    {
        public List<string> Keywords = new List<string>();
        public List<string> TestDevices = new List<string>();
        public DateTime? Birthday;
        public int? Gender;
        public bool? TagForChildDirectedTreatment;
        public Dictionary<string, string> Extras = new Dictionary<string, string>();
        public string RequestAgent;
    }

    public static class Externs
    {
        #region Private Fields

        private static Dictionary<IntPtr, NativeAdRequest> m_Requests = new Dictionary<IntPtr, NativeAdRequest>();
        private static int m_LastHandle;

        #endregion

        #region Public Methods

        public static IntPtr GADUCreateRequest()
        {
            IntPtr Handle = new IntPtr(++m_LastHandle);
            m_Requests[Handle] = new NativeAdRequest();
            return Handle;
        }

        public static void GADUAddKeyword(IntPtr _Request, string _Keyword)
        {
            m_Requests[_Request].Keywords.Add(_Keyword);
        }

        public static void GADUAddTestDevice(IntPtr _Request, string _DeviceId)
        {
            m_Requests[_Request].TestDevices.Add(_DeviceId);
        }

        public static void GADUSetBirthday(IntPtr _Request, int _Year, int _Month, int _Day)
        {
            m_Requests[_Request].Birthday = new DateTime(_Year, _Month, _Day);
        }

        public static void GADUSetGender(IntPtr _Request, int _Gender)
        {
            m_Requests[_Request].Gender = _Gender;
        }

        public static void GADUTagForChildDirectedTreatment(IntPtr _Request, bool _ChildDirectedTreatment)
        {
            m_Requests[_Request].TagForChildDirectedTreatment = _ChildDirectedTreatment;
        }

        public static void GADUSetExtra(IntPtr _Request, string _Key, string _Value)
        {
            m_Requests[_Request].Extras[_Key] = _Value;
        }

        public static void GADUSetRequestAgent(IntPtr _Request, string _RequestAgent)
        {
            m_Requests[_Request].RequestAgent = _RequestAgent;
        }

        /// <summary>
        /// The native request behind a handle (for tests).
        /// </summary>
        public static NativeAdRequest GetRequest(IntPtr _Request)
        {
            return m_Requests[_Request];
        }

        public static void Reset()
        {
            m_Requests.Clear();
            m_LastHandle = 0;
        }

        #endregion
    }
}
