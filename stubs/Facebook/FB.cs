/*
 * Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialisation and a read-permission
 * log-in that the user accepts or declines, as FB.UserAccepts says (the host's --guest declines).
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T _Result);

    public interface ILoginResult
    {
        bool Cancelled { get; }
        string Error { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        internal AccessToken(string _TokenString)
        {
            TokenString = _TokenString;
        }
    }

    public static class FB
    {
        #region Private Fields

        private class LoginResult : ILoginResult
        {
            public bool Cancelled { get; set; }
            public string Error { get; set; }
        }

        private const string TestToken = "test-access-token";

        #endregion

        #region Public Methods

        /// <summary>
        /// Whether the user accepts the log-in dialog (default true).
        /// </summary>
        public static bool UserAccepts = true;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(InitDelegate _OnInitComplete)
        {
            Engine.Output("[Facebook] Init");
            IsInitialized = true;
            if (_OnInitComplete != null)
            {
                _OnInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> _Permissions, FacebookDelegate<ILoginResult> _Callback)
        {
            Engine.Output("[Facebook] LogInWithReadPermissions " + string.Join(",", _Permissions) + (UserAccepts ? " accepted" : " declined"));
            IsLoggedIn = UserAccepts;
            AccessToken.CurrentAccessToken = UserAccepts ? new AccessToken(TestToken) : null;
            if (_Callback != null)
            {
                _Callback(new LoginResult { Cancelled = !UserAccepts });
            }
        }

        /// <summary>
        /// A fresh app: not initialised, logged out, the user accepts.
        /// </summary>
        public static void Reset()
        {
            UserAccepts = true;
            IsInitialized = false;
            IsLoggedIn = false;
            AccessToken.CurrentAccessToken = null;
        }

        #endregion
    }
}
