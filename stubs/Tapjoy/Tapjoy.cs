/*
 * Stand-in for the Tapjoy SDK for Unity (TapjoyUnity.Tapjoy): connection and the virtual currency
 * balance. Content shown through a TJPlacement earns Tapjoy.EarnedPerContent, which the next
 * GetCurrencyBalance reports through OnEarnedCurrency.
 */
using System;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        #region Private Fields

        private const string CurrencyName = "Credits";

        private static int m_Balance;
        private static int m_Unreported;

        #endregion

        #region Public Methods

        public static int EarnedPerContent = 100;

        public static bool IsConnected { get; private set; }

        public static event Action OnConnectFailure;
        public static event Action<string, int> OnGetCurrencyBalanceResponse;
        public static event Action<string> OnGetCurrencyBalanceResponseFailure;
        public static event Action<string, int> OnEarnedCurrency;

        /// <summary>
        /// Here the connection is made at once and OnConnectFailure is never raised; the Tapjoy SDK
        /// connects in the background.
        /// </summary>
        public static void Connect()
        {
            Engine.Output("[Tapjoy] Connect");
            IsConnected = true;
        }

        /// <summary>
        /// The callbacks fire before this returns here; the Tapjoy SDK answers later.
        /// </summary>
        public static void GetCurrencyBalance()
        {
            if (!IsConnected)
            {
                if (OnGetCurrencyBalanceResponseFailure != null)
                {
                    OnGetCurrencyBalanceResponseFailure("Not connected");
                }
                return;
            }

            if (OnGetCurrencyBalanceResponse != null)
            {
                OnGetCurrencyBalanceResponse(CurrencyName, m_Balance);
            }

            if (m_Unreported > 0)
            {
                int Earned = m_Unreported;
                m_Unreported = 0;
                Engine.Output("[Tapjoy] earned " + Earned + " " + CurrencyName);
                if (OnEarnedCurrency != null)
                {
                    OnEarnedCurrency(CurrencyName, Earned);
                }
            }
        }

        public static void Reset()
        {
            EarnedPerContent = 100;
            IsConnected = false;
            m_Balance = 0;
            m_Unreported = 0;
            OnConnectFailure = null;
            OnGetCurrencyBalanceResponse = null;
            OnGetCurrencyBalanceResponseFailure = null;
            OnEarnedCurrency = null;
            TJPlacement.Reset();
        }

        #endregion

        #region Internal Methods

        internal static void Earn(int _Amount)
        {
            m_Balance += _Amount;
            m_Unreported += _Amount;
        }

        #endregion
    }
}
