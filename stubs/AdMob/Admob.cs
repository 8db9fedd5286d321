/*
 * Stand-in for the admob Unity plugin (namespace admob): a banner shown and removed by name.
 * Admob.Fills (default true) says whether a shown banner gets an ad; the game reads no answer.
 */
using UnityEngine;

namespace admob
{
    public class AdSize
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public AdSize(int _Width, int _Height)
        {
            Width = _Width;
            Height = _Height;
        }
    }

    public static class AdPosition
    {
        public const int TOP_CENTER = 1;
    }

    public class Admob
    {
        #region Private Fields

        private static Admob m_Instance;

        #endregion

        #region Public Methods

        public static bool Fills = true;

        public static Admob Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new Admob();
            }
            return m_Instance;
        }

        public void initAdmob(string _BannerID, string _FullID)
        {
            Engine.Output("[AdMob] initAdmob " + _BannerID);
        }

        public void showBannerRelative(AdSize _Size, int _Position, int _MarginY, string _InstanceName)
        {
            Engine.Output("[AdMob] showBannerRelative " + _Size.Width + "x" + _Size.Height + " " + _InstanceName + (Fills ? string.Empty : " (no fill)"));
        }

        public void removeBanner(string _InstanceName)
        {
            Engine.Output("[AdMob] removeBanner " + _InstanceName);
        }

        public static void Reset()
        {
            Fills = true;
            m_Instance = null;
        }

        #endregion
    }
}
