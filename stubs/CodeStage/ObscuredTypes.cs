/*
 * Stand-in for Code Stage's Anti-Cheat Toolkit ObscuredInt and ObscuredBool
 * (CodeStage.AntiCheat.ObscuredTypes): plain values with the conversions and operators the game
 * uses; nothing is obscured.
 */
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        #region Private Fields

        /// <summary>
        /// A plain int, unlike the toolkit's ObscuredInt, which keeps the value encrypted with its
        /// own key and decrypts it on each read.
        /// </summary>
        private int m_Value;

        #endregion

        #region Public Methods

        public ObscuredInt(int _Value)
        {
            m_Value = _Value;
        }

        public static implicit operator ObscuredInt(int _Value)
        {
            return new ObscuredInt(_Value);
        }

        public static implicit operator int(ObscuredInt _Value)
        {
            return _Value.m_Value;
        }

        public static ObscuredInt operator ++(ObscuredInt _Value)
        {
            return new ObscuredInt(_Value.m_Value + 1);
        }

        public static ObscuredInt operator --(ObscuredInt _Value)
        {
            return new ObscuredInt(_Value.m_Value - 1);
        }

        public override string ToString()
        {
            return m_Value.ToString();
        }

        #endregion
    }

    public struct ObscuredBool
    {
        #region Private Fields

        /// <summary>
        /// A plain bool; the toolkit's ObscuredBool also stores its value encrypted.
        /// </summary>
        private bool m_Value;

        #endregion

        #region Public Methods

        public ObscuredBool(bool _Value)
        {
            m_Value = _Value;
        }

        public static implicit operator ObscuredBool(bool _Value)
        {
            return new ObscuredBool(_Value);
        }

        public static implicit operator bool(ObscuredBool _Value)
        {
            return _Value.m_Value;
        }

        public override string ToString()
        {
            return m_Value.ToString();
        }

        #endregion
    }
}
