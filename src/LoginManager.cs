/*
 * Signs the player in to the GameSparks backend, either by device alone or through Facebook. On
 * the Facebook path, Facebook is initialised when needed, a read-permission log-in follows, and
 * its access token is sent in a FacebookConnectRequest. Any failure calls the caller's callback
 * with false. Success passes the callback on to UserManager.Instance.UpdateInformation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using GameSparks.Api.Requests;

public class LoginManager : MonoBehaviour
{
    #region Private Fields

    private List<string> FBPermissions = new List<string>() { "public_profile", "email", "user_friends" };

    #endregion

    #region Public Methods

    public void CallFBInit(Action<bool> _Callback)
    {
        if (FB.IsInitialized)
        {
            // Init runs at most once, so a later call goes straight to the log-in.
            CallFBLogin(_Callback);
            return;
        }

        FB.Init(() =>
        {
            if (!FB.IsInitialized)
            {
                _Callback(false);
                return;
            }

            CallFBLogin(_Callback);
        });
    }

    public void GuestAuthorization(Action<bool> _Callback)
    {
        new DeviceAuthenticationRequest().Send((response) =>
        {
            if (response.HasErrors)
            {
                _Callback(false);
                return;
            }

            UserManager.Instance.UpdateInformation(_Callback);
        });
    }

    #endregion

    #region Private Methods

    private void CallFBLogin(Action<bool> _Callback)
    {
        FB.LogInWithReadPermissions(FBPermissions, (result) =>
        {
            // A missing log-in, a cancel and an error all take this failure path and call
            // SetNeedFBConnect(false).
            if (!FB.IsLoggedIn || result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                UserManager.Instance.SetNeedFBConnect(false);
                _Callback(false);
                return;
            }

            UserManager.Instance.SetNeedFBConnect(true);

            // The token is read only after the log-in checks above have passed.
            new FacebookConnectRequest().SetAccessToken(AccessToken.CurrentAccessToken.TokenString).Send((response) =>
            {
                if (response.HasErrors)
                {
                    _Callback(false);
                    return;
                }

                UserManager.Instance.UpdateInformation(_Callback);
            });
        });
    }

    #endregion
}
