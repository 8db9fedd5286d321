/*
 * Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
 * MonoBehaviour, Transform, RectTransform). No rendering: it keeps the hierarchy, the active and
 * destroyed states and the positions, and hands the lifecycle to Engine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        #region Private Fields

        internal bool m_IsDestroyed;
        private string m_Name = string.Empty;

        #endregion

        #region Public Methods

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public static T Instantiate<T>(T _Original) where T : Object
        {
            return (T)Instantiate((Object)_Original);
        }

        public static Object Instantiate(Object _Original)
        {
            if (_Original is GameObject)
            {
                return Engine.Clone((GameObject)_Original);
            }

            Component Original = _Original as Component;
            if (Original == null)
            {
                // A null original gets here and throws NullReferenceException on this call, where
                // Unity throws an ArgumentException for a null original.
                Object Copy = (Object)_Original.MemberwiseClone();
                Copy.m_IsDestroyed = false;
                return Copy;
            }

            Dictionary<Object, Object> Map;
            Engine.Clone(Original.gameObject, out Map);
            return Map[Original];
        }

        public static void Destroy(Object _Object)
        {
            Engine.Destroy(_Object);
        }

        public static void DontDestroyOnLoad(Object _Object)
        {
            GameObject Target = _Object is Component ? ((Component)_Object).gameObject : _Object as GameObject;
            if (Target != null)
            {
                // Any object, even a child, marks its root as kept. Unity keeps only root objects
                // and just warns when given a child.
                Target.transform.root.gameObject.m_IsKept = true;
            }
        }

        public static Object FindObjectOfType(Type _Type)
        {
            return FindObjectsOfType(_Type).FirstOrDefault();
        }

        public static Object[] FindObjectsOfType(Type _Type)
        {
            // Only components are searched, so asking for typeof(GameObject) finds nothing here,
            // while Unity returns the active game objects.
            return Engine.LiveComponents().Where(x => _Type.IsInstanceOfType(x) && x.gameObject.activeInHierarchy).ToArray();
        }

        public static bool operator ==(Object _A, Object _B)
        {
            bool IsANull = IsNull(_A);
            bool IsBNull = IsNull(_B);
            if (IsANull || IsBNull) return IsANull && IsBNull;
            return ReferenceEquals(_A, _B);
        }

        public static bool operator !=(Object _A, Object _B)
        {
            return !(_A == _B);
        }

        public static implicit operator bool(Object _Object)
        {
            return !IsNull(_Object);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        #endregion

        #region Private Methods

        private static bool IsNull(Object _Object)
        {
            return ReferenceEquals(_Object, null) || _Object.m_IsDestroyed;
        }

        internal Object CloneObject()
        {
            return (Object)MemberwiseClone();
        }

        #endregion
    }

    public sealed class GameObject : Object
    {
        #region Private Fields

        internal List<Component> m_Components = new List<Component>();
        internal bool m_IsActive = true;
        internal bool m_IsKept;
        internal bool m_IsPrefab;

        #endregion

        #region Public Methods

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string _Name)
        {
            name = _Name;
            // Every GameObject built by this constructor gets a RectTransform, where Unity gives a
            // plain Transform unless a RectTransform is asked for.
            AttachComponent(new RectTransform());
            Engine.Register(this);
        }

        internal GameObject(string _Name, bool _IsClone)
        {
            name = _Name;
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)m_Components[0]; } }
        public bool activeSelf { get { return m_IsActive; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform Parent = transform.parent;
                return m_IsActive && !m_IsDestroyed && (Parent == null || Parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool _IsActive)
        {
            if (m_IsActive == _IsActive) return;
            bool WasActive = activeInHierarchy;
            m_IsActive = _IsActive;
            Engine.OnActiveChanged(this, WasActive);
        }

        public static GameObject Find(string _Name)
        {
            // The name must match whole, so a path such as Parent/Child finds nothing here, unlike
            // Unity, which follows slash-separated paths.
            return Engine.LiveObjects().FirstOrDefault(x => x.name == _Name && x.activeInHierarchy);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type _Type)
        {
            return m_Components.FirstOrDefault(x => _Type.IsInstanceOfType(x));
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool _IncludeInactive = false)
        {
            List<T> Result = new List<T>();
            CollectComponents(this, _IncludeInactive, Result);
            return Result.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type _Type)
        {
            foreach (RequireComponent Required in _Type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(Required.m_Type) == null)
                {
                    AddComponent(Required.m_Type);
                }
            }

            Component NewComponent = (Component)Activator.CreateInstance(_Type);
            AttachComponent(NewComponent);
            Engine.OnComponentAdded(NewComponent);
            return NewComponent;
        }

        public void SendMessage(string _MethodName)
        {
            foreach (Component Item in m_Components.ToArray())
            {
                if (Item is MonoBehaviour)
                {
                    Engine.Invoke((MonoBehaviour)Item, _MethodName);
                }
            }
        }

        #endregion

        #region Private Methods

        internal void AttachComponent(Component _Component)
        {
            _Component.m_GameObject = this;
            _Component.name = name;
            m_Components.Add(_Component);
        }

        private static void CollectComponents<T>(GameObject _Object, bool _IncludeInactive, List<T> _Result)
        {
            if (!_IncludeInactive && !_Object.activeInHierarchy) return;
            _Result.AddRange(_Object.m_Components.OfType<T>());
            foreach (Transform Child in _Object.transform.m_Children)
            {
                CollectComponents(Child.gameObject, _IncludeInactive, _Result);
            }
        }

        #endregion
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_IsAwoken;
        internal bool m_IsStarted;

        public Coroutine StartCoroutine(IEnumerator _Routine)
        {
            return Engine.StartCoroutine(this, _Routine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        #region Private Fields

        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition;
        private Vector3 m_LocalScale = Vector3.one;
        private Vector3 m_LocalEulerAngles;

        #endregion

        #region Public Methods

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

        /// <summary>
        /// Only translation takes part: a child's world position is its parent's plus its local one.
        /// </summary>
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalEulerAngles; }
            // The angles are stored as given, so setting -90 reads back as -90, while Unity keeps
            // a rotation and reads it back as 270.
            set { m_LocalEulerAngles = value; }
        }

        public void SetParent(Transform _Parent)
        {
            SetParent(_Parent, true);
        }

        public void SetParent(Transform _Parent, bool _WorldPositionStays)
        {
            Vector3 WorldPosition = position;
            bool WasActive = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = _Parent;
            if (m_Parent != null) m_Parent.m_Children.Add(this);
            if (_WorldPositionStays) position = WorldPosition;
            Engine.OnActiveChanged(gameObject, WasActive);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToList().GetEnumerator();
        }

        #endregion
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Both are plain properties tied to nothing else, whereas in Unity setting
        /// anchoredPosition also moves the transform's localPosition.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
    }
}
