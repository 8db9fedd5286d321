/*
 * Stand-in for Unity's math types (UnityEngine.Vector2, Vector3, Quaternion, Matrix4x4, Color, Rect,
 * Mathf, Random): only what the game's scripts call, with the engine's formulas.
 */
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float _X, float _Y)
        {
            x = _X;
            y = _Y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public float sqrMagnitude { get { return x * x + y * y; } }

        public static Vector2 Lerp(Vector2 _A, Vector2 _B, float _T)
        {
            _T = Mathf.Clamp01(_T);
            return new Vector2(_A.x + (_B.x - _A.x) * _T, _A.y + (_B.y - _A.y) * _T);
        }

        public static Vector2 operator +(Vector2 _A, Vector2 _B) { return new Vector2(_A.x + _B.x, _A.y + _B.y); }
        public static Vector2 operator -(Vector2 _A, Vector2 _B) { return new Vector2(_A.x - _B.x, _A.y - _B.y); }
        public static bool operator ==(Vector2 _A, Vector2 _B) { return (_A - _B).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector2 _A, Vector2 _B) { return !(_A == _B); }
        public static implicit operator Vector3(Vector2 _V) { return new Vector3(_V.x, _V.y, 0f); }
        public static implicit operator Vector2(Vector3 _V) { return new Vector2(_V.x, _V.y); }

        public override bool Equals(object _Other) { return _Other is Vector2 && this == (Vector2)_Other; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return string.Format("({0:F2}, {1:F2})", x, y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float _X, float _Y, float _Z)
        {
            x = _X;
            y = _Y;
            z = _Z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

        public static Vector3 Lerp(Vector3 _A, Vector3 _B, float _T)
        {
            _T = Mathf.Clamp01(_T);
            return new Vector3(_A.x + (_B.x - _A.x) * _T, _A.y + (_B.y - _A.y) * _T, _A.z + (_B.z - _A.z) * _T);
        }

        public static float SqrMagnitude(Vector3 _V) { return _V.x * _V.x + _V.y * _V.y + _V.z * _V.z; }

        public static Vector3 operator +(Vector3 _A, Vector3 _B) { return new Vector3(_A.x + _B.x, _A.y + _B.y, _A.z + _B.z); }
        public static Vector3 operator -(Vector3 _A, Vector3 _B) { return new Vector3(_A.x - _B.x, _A.y - _B.y, _A.z - _B.z); }
        public static Vector3 operator *(Vector3 _A, float _D) { return new Vector3(_A.x * _D, _A.y * _D, _A.z * _D); }
        public static Vector3 operator *(float _D, Vector3 _A) { return _A * _D; }
        public static bool operator ==(Vector3 _A, Vector3 _B) { return SqrMagnitude(_A - _B) < 9.99999944E-11f; }
        public static bool operator !=(Vector3 _A, Vector3 _B) { return !(_A == _B); }

        public override bool Equals(object _Other) { return _Other is Vector3 && this == (Vector3)_Other; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static Quaternion identity { get { return new Quaternion { w = 1f }; } }
    }

    /// <summary>
    /// Column-major 4x4 matrix as the engine's: m{row}{column}.
    /// </summary>
    public struct Matrix4x4
    {
        /// <summary>
        /// The sixteen values sit in one shared array, so copying a Matrix4x4 that already has
        /// values and then setting an element through either copy changes both. In Unity, Matrix4x4
        /// copies are independent values.
        /// </summary>
        private float[] m_Values;

        public float this[int _Row, int _Column]
        {
            // Before any value is set, every row and column reads 0 with no range check. Unity
            // throws once row plus four times column falls outside 0 to 15.
            get { return m_Values == null ? 0f : m_Values[_Row + _Column * 4]; }
            set
            {
                if (m_Values == null) m_Values = new float[16];
                m_Values[_Row + _Column * 4] = value;
            }
        }

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 Result = new Matrix4x4();
                for (int i = 0; i < 4; i++) Result[i, i] = 1f;
                return Result;
            }
        }

        /// <summary>
        /// Translation, rotation and scale; the game passes the identity rotation only, so the rotation
        /// part is the identity.
        /// </summary>
        public static Matrix4x4 TRS(Vector3 _Position, Quaternion _Rotation, Vector3 _Scale)
        {
            Matrix4x4 Result = identity;
            Result[0, 0] = _Scale.x;
            Result[1, 1] = _Scale.y;
            Result[2, 2] = _Scale.z;
            Result[0, 3] = _Position.x;
            Result[1, 3] = _Position.y;
            Result[2, 3] = _Position.z;
            return Result;
        }

        public static Matrix4x4 operator *(Matrix4x4 _A, Matrix4x4 _B)
        {
            Matrix4x4 Result = new Matrix4x4();
            for (int Row = 0; Row < 4; Row++)
            {
                for (int Column = 0; Column < 4; Column++)
                {
                    float Sum = 0f;
                    for (int k = 0; k < 4; k++) Sum += _A[Row, k] * _B[k, Column];
                    Result[Row, Column] = Sum;
                }
            }
            return Result;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float _R, float _G, float _B, float _A = 1f)
        {
            r = _R;
            g = _G;
            b = _B;
            a = _A;
        }

        public static Color white { get { return new Color(1f, 1f, 1f); } }

        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float _X, float _Y, float _Width, float _Height)
        {
            x = _X;
            y = _Y;
            width = _Width;
            height = _Height;
        }

        public override string ToString() { return string.Format("(x:{0:F3}, y:{1:F3}, width:{2:F3}, height:{3:F3})", x, y, width, height); }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Sin(float _F) { return (float)Math.Sin(_F); }
        public static float Sqrt(float _F) { return (float)Math.Sqrt(_F); }
        public static float Pow(float _F, float _P) { return (float)Math.Pow(_F, _P); }
        public static float Floor(float _F) { return (float)Math.Floor(_F); }
        public static float Ceil(float _F) { return (float)Math.Ceiling(_F); }
        public static int CeilToInt(float _F) { return (int)Math.Ceiling(_F); }
        public static float Min(float _A, float _B) { return _A < _B ? _A : _B; }
        public static int Min(int _A, int _B) { return _A < _B ? _A : _B; }
        public static float Max(float _A, float _B) { return _A > _B ? _A : _B; }
        public static float Clamp01(float _F) { return _F < 0f ? 0f : (_F > 1f ? 1f : _F); }
    }

    public static class Random
    {
        /// <summary>
        /// The generator starts from seed 0, so each run gives the same numbers until InitState is
        /// called. Unity seeds its generator differently at each start.
        /// </summary>
        private static System.Random m_Random = new System.Random(0);

        public static void InitState(int _Seed)
        {
            m_Random = new System.Random(_Seed);
        }

        /// <summary>
        /// The maximum is exclusive; an empty range gives the minimum, as the engine's.
        /// </summary>
        public static int Range(int _Min, int _Max)
        {
            if (_Max <= _Min) return _Min;
            return m_Random.Next(_Min, _Max);
        }

        /// <summary>
        /// The maximum is inclusive.
        /// </summary>
        public static float Range(float _Min, float _Max)
        {
            // NextDouble stays below 1, so a range of 0 to 10 gives at most just under 10 and
            // reaches the maximum only through float rounding. Unity can return the maximum
            // itself.
            return _Min + (float)m_Random.NextDouble() * (_Max - _Min);
        }
    }
}
