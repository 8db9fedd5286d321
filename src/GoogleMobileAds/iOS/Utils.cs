/*
 * Converts a managed AdRequest into a native request handle for the iOS ad bridge. BuildAdRequest
 * creates an empty native request through Externs and copies each managed field into it with one
 * extern call per value. It returns the pointer for the caller to pass on.
 */
using System;
using System.Collections.Generic;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.iOS
{
    internal class Utils
    {
        public Utils()
        {
        }

        public static IntPtr BuildAdRequest(AdRequest request)
        {
            IntPtr requestPtr = Externs.GADUCreateRequest();

            foreach (string keyword in request.Keywords)
            {
                Externs.GADUAddKeyword(requestPtr, keyword);
            }

            foreach (string deviceId in request.TestDevices)
            {
                Externs.GADUAddTestDevice(requestPtr, deviceId);
            }

            // Birthday, gender and the child-directed tag are nullable and are sent only when set,
            // so an unset value makes no extern call. The date crosses the boundary as three
            // integers and the gender as its enum number.
            if (request.Birthday != null)
            {
                DateTime birthday = (DateTime)request.Birthday;
                Externs.GADUSetBirthday(requestPtr, birthday.Year, birthday.Month,
                                        birthday.Day);
            }

            if (request.Gender != null)
            {
                Externs.GADUSetGender(requestPtr, (int)request.Gender);
            }

            if (request.TagForChildDirectedTreatment != null)
            {
                Externs.GADUTagForChildDirectedTreatment(requestPtr,
                    (bool)request.TagForChildDirectedTreatment);
            }

            foreach (KeyValuePair<string, string> item in request.Extras)
            {
                string key = item.Key;
                string val = item.Value;
                Externs.GADUSetExtra(requestPtr, key, val);
            }
            Externs.GADUSetRequestAgent(requestPtr, "unity-3.0.3");

            return requestPtr;
        }
    }
}
