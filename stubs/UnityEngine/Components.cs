/*
 * Stand-in for Unity's built-in components and assets that the game's scripts use (Camera, Canvas,
 * AudioSource, AudioClip, Animator, SpriteRenderer, LineRenderer, BoxCollider2D, Sprite, Material,
 * Texture2D). No rendering, physics or sound: they keep their state, audio plays for the clip's
 * length in game time, and an Animator sends a state's animation events and, for a state that ends
 * so, leaves its object inactive when the state has played.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public class Camera : Behaviour
    {
        private Matrix4x4? m_ProjectionMatrix;

        public float aspect = 1f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float orthographicSize = 5f;

        /// <summary>
        /// Orthographic projection from the size and aspect until a script sets its own.
        /// </summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_ProjectionMatrix.HasValue) return m_ProjectionMatrix.Value;
                Matrix4x4 Result = Matrix4x4.identity;
                Result[0, 0] = 1f / (orthographicSize * aspect);
                Result[1, 1] = 1f / orthographicSize;
                return Result;
            }
            set { m_ProjectionMatrix = value; }
        }

        public void ResetProjectionMatrix()
        {
            m_ProjectionMatrix = null;
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string _Name, int _LengthSamples, int _Channels, int _Frequency, bool _Stream)
        {
            return new AudioClip { name = _Name, length = (float)_LengthSamples / _Frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private float m_PlayingUntil = -1f;

        public AudioClip clip;

        /// <summary>
        /// True until the last played clip's length has passed in game time.
        /// </summary>
        public bool isPlaying { get { return Time.time < m_PlayingUntil; } }

        public void PlayOneShot(AudioClip _Clip)
        {
            if (_Clip != null) m_PlayingUntil = Time.time + _Clip.length;
        }

        public void Play()
        {
            PlayOneShot(clip);
        }

        public void Stop()
        {
            m_PlayingUntil = -1f;
        }

        public void Pause()
        {
            m_PlayingUntil = -1f;
        }
    }

    /// <summary>
    /// Holds, per state, the animation events (time, method) that the host sets, and the states that
    /// leave their object inactive when played (as a clip's active curve does).
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        private List<KeyValuePair<string, KeyValuePair<float, string>>> m_Events = new List<KeyValuePair<string, KeyValuePair<float, string>>>();

        public void AddEvent(string _State, float _Time, string _Method)
        {
            m_Events.Add(new KeyValuePair<string, KeyValuePair<float, string>>(_State, new KeyValuePair<float, string>(_Time, _Method)));
        }

        /// <summary>
        /// The state leaves its object inactive when it has played for _Length seconds.
        /// </summary>
        public void AddInactiveEnd(string _State, float _Length)
        {
            AddEvent(_State, _Length, null);
        }

        internal IEnumerable<KeyValuePair<float, string>> GetEvents(string _State)
        {
            return m_Events.Where(x => x.Key == _State).Select(x => x.Value);
        }
    }

    /// <summary>
    /// Records the triggers set and the state played; playing a state sends its animation events at
    /// their times divided by speed (and leaves the object inactive at a state's inactive end).
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public string CurrentState;
        public List<string> Triggers = new List<string>();

        public void SetTrigger(string _Name)
        {
            Triggers.Add(_Name);
        }

        public void PlayInFixedTime(string _State)
        {
            CurrentState = _State;
            Engine.PlayState(this, _State);
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string _Name)
        {
            return new Shader { name = _Name };
        }
    }

    public class Material : Object
    {
        public Material(Shader _Shader)
        {
            name = _Shader.name;
        }
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>
    /// Holds an image file's bytes; width and height come from a PNG header.
    /// </summary>
    public class Texture2D : Texture
    {
        private byte[] m_Bytes = new byte[0];

        public Texture2D(int _Width, int _Height)
        {
            width = _Width;
            height = _Height;
        }

        public bool LoadImage(byte[] _Data)
        {
            m_Bytes = _Data;
            if (_Data.Length >= 24 && _Data[1] == 'P' && _Data[2] == 'N' && _Data[3] == 'G')
            {
                width = (_Data[16] << 24) | (_Data[17] << 16) | (_Data[18] << 8) | _Data[19];
                height = (_Data[20] << 24) | (_Data[21] << 16) | (_Data[22] << 8) | _Data[23];
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return m_Bytes;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D _Texture, Rect _Rect, Vector2 _Pivot, float _PixelsPerUnit)
        {
            return new Sprite { texture = _Texture, name = _Texture.name };
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];

        public void SetPosition(int _Index, Vector3 _Position)
        {
            m_Positions[_Index] = _Position;
        }

        public void SetColors(Color _Start, Color _End)
        {
        }

        public void SetWidth(float _Start, float _End)
        {
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
    }
}
