/*
 * Stand-in for the Unity engine's player loop, for the host that plays the engine's part: scenes
 * built by the host's builders, the lifecycle messages (Awake, OnEnable, Start, Update, OnGUI,
 * OnPreRender, OnDisable, OnDestroy...), coroutines, simulated frames and time, taps and keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        #region Private Fields

        private class CRoutine
        {
            public MonoBehaviour m_Owner;
            public IEnumerator m_Routine;
            public Coroutine m_Handle;
        }

        private class CAnimationEvent
        {
            public Animator m_Animator;
            public int m_Generation;
            public float m_Time;
            public string m_Method;
        }

        private static List<GameObject> m_Objects = new List<GameObject>();
        private static List<CRoutine> m_Routines = new List<CRoutine>();
        private static List<CAnimationEvent> m_AnimationEvents = new List<CAnimationEvent>();
        private static List<Object> m_DestroyQueue = new List<Object>();
        private static List<KeyValuePair<string, Action>> m_Scenes = new List<KeyValuePair<string, Action>>();
        private static Dictionary<string, MethodInfo> m_Methods = new Dictionary<string, MethodInfo>();
        private static string m_PendingScene;
        private static bool m_IsBuilding;
        private static KeyCode? m_PendingKey;
        private static string m_PendingLabel;

        #endregion

        #region Public Methods

        public static Action<string> Output = Console.WriteLine;
        public static List<string> Errors = new List<string>();
        public static bool IsQuit { get; internal set; }
        public static string CurrentScene { get; private set; }
        internal static KeyCode? KeyUp { get; private set; }
        internal static string TappedLabel { get; private set; }

        public static IEnumerable<GameObject> Objects { get { return LiveObjects().ToList(); } }

        public static void RegisterScene(string _Name, Action _Builder)
        {
            m_Scenes.Add(new KeyValuePair<string, Action>(_Name, _Builder));
        }

        internal static string GetSceneName(int _Index)
        {
            return m_Scenes[_Index].Key;
        }

        internal static void RequestScene(string _Name)
        {
            m_PendingScene = _Name;
        }

        /// <summary>
        /// Loads at once: every object not kept by DontDestroyOnLoad is destroyed, the scene's builder
        /// runs with the lifecycle held back, then every active object of the new scene is awoken.
        /// </summary>
        public static void LoadScene(string _Name)
        {
            foreach (GameObject Item in LiveObjects().Where(x => x.transform.parent == null && !x.m_IsKept).ToList())
            {
                DestroyNow(Item);
            }

            CurrentScene = _Name;
            int FirstNew = m_Objects.Count;
            m_IsBuilding = true;
            try
            {
                m_Scenes.First(x => x.Key == _Name).Value();
            }
            finally
            {
                m_IsBuilding = false;
            }

            foreach (GameObject Item in m_Objects.Skip(FirstNew).ToList())
            {
                if (!Item.m_IsPrefab && Item.activeInHierarchy)
                {
                    WakeObject(Item);
                }
            }
        }

        public static GameObject MakePrefab(GameObject _Root)
        {
            foreach (GameObject Item in Hierarchy(_Root))
            {
                Item.m_IsPrefab = true;
                m_Objects.Remove(Item);
            }
            return _Root;
        }

        public static void Frame()
        {
            // Here Time.deltaTime is fixed at one over Application.targetFrameRate, or 1/30 when
            // that is zero or less. Unity measures each frame instead, so Time.time grows by
            // exactly this step on each call.
            Time.deltaTime = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f;
            Time.time += Time.deltaTime;
            // Here Time.realtimeSinceStartup follows simulated game time, not the wall clock.
            Time.realtimeSinceStartup += Time.deltaTime;
            KeyUp = m_PendingKey;
            m_PendingKey = null;

            // A frame sends only Start, Update, OnPreRender and OnGUI. Unlike Unity there is no
            // FixedUpdate or LateUpdate pass, and the loop sends no collision or trigger messages.
            foreach (MonoBehaviour Item in LiveBehaviours())
            {
                if (!Item.m_IsStarted && Item.m_IsAwoken && Item.isActiveAndEnabled)
                {
                    Item.m_IsStarted = true;
                    Invoke(Item, "Start");
                }
            }

            foreach (MonoBehaviour Item in LiveBehaviours())
            {
                if (Item.m_IsStarted && Item.isActiveAndEnabled)
                {
                    Invoke(Item, "Update");
                }
            }

            RunRoutines();
            RunAnimationEvents();

            foreach (Camera Item in LiveComponents().OfType<Camera>().Where(x => x.isActiveAndEnabled).ToList())
            {
                foreach (MonoBehaviour Behaviour in Item.gameObject.m_Components.OfType<MonoBehaviour>().Where(x => x.m_IsStarted && x.enabled))
                {
                    Invoke(Behaviour, "OnPreRender");
                }
            }

            TappedLabel = m_PendingLabel;
            m_PendingLabel = null;
            // OnGUI runs once per frame here, where Unity calls it several times a frame, once per
            // GUI event. TappedLabel is set only during this pass, so a simulated IMGUI tap is
            // seen in that one call.
            foreach (MonoBehaviour Item in LiveBehaviours())
            {
                if (Item.m_IsStarted && Item.isActiveAndEnabled)
                {
                    Invoke(Item, "OnGUI");
                }
            }
            TappedLabel = null;
            KeyUp = null;

            // Objects and components given to Destroy go here at the end of the frame, after
            // OnGUI. Unity destroys them after the current Update loop, before rendering.
            foreach (Object Item in m_DestroyQueue.ToList())
            {
                DestroyNow(Item);
            }
            m_DestroyQueue.Clear();

            if (m_PendingScene != null)
            {
                string Scene = m_PendingScene;
                m_PendingScene = null;
                LoadScene(Scene);
            }
        }

        public static void Wait(float _Seconds)
        {
            float End = Time.time + _Seconds;
            do
            {
                Frame();
            }
            while (Time.time < End - 0.0001f && !IsQuit);
        }

        /// <summary>
        /// Taps the N-th active object of that name: a Button, a Toggle, an object with an enabled
        /// collider, or else an IMGUI button label drawn in the next frame.
        /// </summary>
        public static bool Tap(string _Name, int _Index = 1)
        {
            GameObject Target = LiveObjects().Where(x => x.name == _Name && x.activeInHierarchy).Skip(_Index - 1).FirstOrDefault();
            if (Target == null)
            {
                m_PendingLabel = _Name;
                return LiveBehaviours().Any(x => x.isActiveAndEnabled && x.GetType().GetMethod("OnGUI", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) != null);
            }

            UI.Button TargetButton = Target.GetComponent<UI.Button>();
            UI.Toggle TargetToggle = Target.GetComponent<UI.Toggle>();
            BoxCollider2D Collider = Target.GetComponent<BoxCollider2D>();
            if (TargetButton != null)
            {
                if (!TargetButton.interactable) return false;
                Run(() => TargetButton.onClick.Invoke());
            }
            else if (TargetToggle != null)
            {
                if (!TargetToggle.interactable) return false;
                Run(() => TargetToggle.isOn = !TargetToggle.isOn);
            }
            else if (Collider != null && Collider.enabled)
            {
                // A collider tap sends OnMouseDown then OnMouseUp at once, with no
                // OnMouseUpAsButton or drag messages. It ignores any collider in front, since no
                // raycast is made.
                Target.SendMessage("OnMouseDown");
                Target.SendMessage("OnMouseUp");
            }
            else
            {
                return false;
            }
            return true;
        }

        public static void Key(KeyCode _Key)
        {
            m_PendingKey = _Key;
        }

        public static void Pause(bool _IsPaused)
        {
            foreach (MonoBehaviour Item in LiveBehaviours().Where(x => x.m_IsAwoken))
            {
                Invoke(Item, "OnApplicationPause", _IsPaused);
            }
        }

        /// <summary>
        /// A fresh app: every object is dropped as if the process had ended (marked destroyed, no
        /// messages sent) and the engine's statics are cleared, the registered scenes too.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject Item in m_Objects)
            {
                Item.m_IsDestroyed = true;
                foreach (Component Part in Item.m_Components) Part.m_IsDestroyed = true;
            }
            m_Objects.Clear();
            m_Scenes.Clear();
            m_Routines.Clear();
            m_AnimationEvents.Clear();
            m_DestroyQueue.Clear();
            m_PendingScene = null;
            m_PendingKey = null;
            m_PendingLabel = null;
            IsQuit = false;
            CurrentScene = null;
            Errors.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.realtimeSinceStartup = 0f;
            Application.Reset();
            Screen.sleepTimeout = 0;
            QualitySettings.vSyncCount = 0;
            Random.InitState(0);
        }

        #endregion

        #region Lifecycle

        internal static void Register(GameObject _Object)
        {
            m_Objects.Add(_Object);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return m_Objects.Where(x => !x.m_IsDestroyed);
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            return LiveObjects().SelectMany(x => x.m_Components).Where(x => !x.m_IsDestroyed);
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            return LiveComponents().OfType<MonoBehaviour>().ToList();
        }

        private static bool IsLive(GameObject _Object)
        {
            return !_Object.m_IsPrefab && !_Object.m_IsDestroyed && !m_IsBuilding;
        }

        internal static void OnComponentAdded(Component _Component)
        {
            MonoBehaviour Behaviour = _Component as MonoBehaviour;
            // Unlike Unity, AddComponent while a scene builder runs sends no Awake or OnEnable;
            // LoadScene wakes those objects once the builder returns.
            if (Behaviour != null && IsLive(_Component.gameObject) && _Component.gameObject.activeInHierarchy)
            {
                Behaviour.m_IsAwoken = true;
                Invoke(Behaviour, "Awake");
                if (Behaviour.enabled) Invoke(Behaviour, "OnEnable");
            }
        }

        internal static void OnActiveChanged(GameObject _Object, bool _WasActive)
        {
            bool IsActive = _Object.activeInHierarchy;
            if (_WasActive == IsActive || !IsLive(_Object)) return;

            if (IsActive)
            {
                WakeUp(_Object);
                return;
            }

            foreach (GameObject Item in Hierarchy(_Object))
            {
                foreach (MonoBehaviour Behaviour in Item.m_Components.OfType<MonoBehaviour>())
                {
                    m_Routines.RemoveAll(x => x.m_Owner == (object)Behaviour);
                    if (Behaviour.m_IsAwoken && Behaviour.enabled) Invoke(Behaviour, "OnDisable");
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour _Behaviour)
        {
            MonoBehaviour Target = _Behaviour as MonoBehaviour;
            if (Target == null || !Target.m_IsAwoken || !Target.gameObject.activeInHierarchy) return;
            Invoke(Target, Target.enabled ? "OnEnable" : "OnDisable");
        }

        /// <summary>
        /// Awake (first time only) and OnEnable for each active object of the hierarchy, parents first.
        /// </summary>
        private static void WakeUp(GameObject _Root)
        {
            foreach (GameObject Item in Hierarchy(_Root).Where(x => x.activeInHierarchy).ToList())
            {
                WakeObject(Item);
            }
        }

        private static void WakeObject(GameObject _Object)
        {
            foreach (MonoBehaviour Behaviour in _Object.m_Components.OfType<MonoBehaviour>().ToList())
            {
                if (!Behaviour.m_IsAwoken)
                {
                    Behaviour.m_IsAwoken = true;
                    Invoke(Behaviour, "Awake");
                }
                if (Behaviour.enabled && !Behaviour.m_IsDestroyed) Invoke(Behaviour, "OnEnable");
            }
        }

        internal static void Destroy(Object _Object)
        {
            if (_Object is GameObject || _Object is Component)
            {
                m_DestroyQueue.Add(_Object);
            }
            else if (!ReferenceEquals(_Object, null))
            {
                _Object.m_IsDestroyed = true;
            }
        }

        private static void DestroyNow(Object _Object)
        {
            if (_Object.m_IsDestroyed) return;

            Component Part = _Object as Component;
            if (Part != null && !(Part is Transform))
            {
                DestroyComponent(Part);
                Part.gameObject.m_Components.Remove(Part);
                return;
            }

            GameObject Root = Part != null ? Part.gameObject : (GameObject)_Object;
            List<GameObject> Items = Hierarchy(Root).ToList();
            foreach (GameObject Item in Items)
            {
                foreach (Component Item2 in Item.m_Components) DestroyComponent(Item2);
                Item.m_IsDestroyed = true;
            }
            if (Root.transform.m_Parent != null) Root.transform.m_Parent.m_Children.Remove(Root.transform);
            m_Objects.RemoveAll(x => Items.Contains(x));
        }

        private static void DestroyComponent(Component _Component)
        {
            MonoBehaviour Behaviour = _Component as MonoBehaviour;
            if (Behaviour != null && Behaviour.m_IsAwoken && !Behaviour.m_IsDestroyed)
            {
                if (Behaviour.enabled && Behaviour.gameObject.activeInHierarchy) Invoke(Behaviour, "OnDisable");
                Invoke(Behaviour, "OnDestroy");
            }
            m_Routines.RemoveAll(x => x.m_Owner == (object)_Component);
            _Component.m_IsDestroyed = true;
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject _Root)
        {
            yield return _Root;
            foreach (Transform Child in _Root.transform.m_Children.ToList())
            {
                foreach (GameObject Item in Hierarchy(Child.gameObject)) yield return Item;
            }
        }

        /// <summary>
        /// Calls a message method (private or public) by name, when the behaviour's class has one.
        /// </summary>
        internal static void Invoke(MonoBehaviour _Target, string _Method, params object[] _Args)
        {
            if (_Target.m_IsDestroyed) return;
            Type TargetType = _Target.GetType();
            string Key = TargetType.FullName + "." + _Method;
            MethodInfo Method;
            if (!m_Methods.TryGetValue(Key, out Method))
            {
                Method = null;
                for (Type Current = TargetType; Current != null && Method == null; Current = Current.BaseType)
                {
                    Method = Current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == _Method && x.GetParameters().Length <= 1);
                }
                m_Methods[Key] = Method;
            }
            if (Method == null) return;

            object[] Args = Method.GetParameters().Length == 0 ? null : (_Args.Length > 0 ? _Args : new object[] { null });
            Run(() =>
            {
                object Result;
                try
                {
                    Result = Method.Invoke(_Target, Args);
                }
                catch (TargetInvocationException Error)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(Error.InnerException).Throw();
                    throw;
                }
                // Here any message method that returns IEnumerator is run as a coroutine, whereas
                // Unity does this only for Start and some event messages.
                if (Result is IEnumerator) StartCoroutine(_Target, (IEnumerator)Result);
            });
        }

        /// <summary>
        /// As the engine does, an exception in a script is logged and the frame goes on; Errors keeps it.
        /// </summary>
        private static void Run(Action _Action)
        {
            try
            {
                _Action();
            }
            catch (Exception Error)
            {
                Errors.Add(Error.ToString());
                Output("[Exception] " + Error);
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour _Owner, IEnumerator _Routine)
        {
            CRoutine Routine = new CRoutine { m_Owner = _Owner, m_Routine = _Routine, m_Handle = new Coroutine() };
            Step(Routine);
            if (!Routine.m_Handle.m_IsDone) m_Routines.Add(Routine);
            return Routine.m_Handle;
        }

        private static void Step(CRoutine _Routine)
        {
            // An exception in the routine ends it, as the engine does.
            _Routine.m_Handle.m_IsDone = true;
            if (!_Routine.m_Routine.MoveNext()) return;
            _Routine.m_Handle.m_IsDone = false;

            object Current = _Routine.m_Routine.Current;
            // Only WaitForSeconds and a yielded Coroutine delay a routine here. Null and any other
            // yielded value resume at the next frame's coroutine pass, after Update.
            _Routine.m_Handle.m_ResumeTime = Current is WaitForSeconds ? Time.time + ((WaitForSeconds)Current).m_Seconds - 0.0001f : 0f;
            _Routine.m_Handle.m_WaitFor = Current as Coroutine;
        }

        private static void RunRoutines()
        {
            foreach (CRoutine Routine in m_Routines.ToList())
            {
                if (!m_Routines.Contains(Routine)) continue;
                if (Routine.m_Handle.m_WaitFor != null && !Routine.m_Handle.m_WaitFor.m_IsDone) continue;
                if (Time.time < Routine.m_Handle.m_ResumeTime) continue;
                Run(() => Step(Routine));
                if (Routine.m_Handle.m_IsDone) m_Routines.Remove(Routine);
            }
        }

        #endregion

        #region Animation Events

        internal static void PlayState(Animator _Animator, string _State)
        {
            m_AnimationEvents.RemoveAll(x => x.m_Animator == (object)_Animator);
            RuntimeAnimatorController Controller = _Animator.runtimeAnimatorController;
            if (Controller == null) return;

            foreach (KeyValuePair<float, string> Event in Controller.GetEvents(_State))
            {
                // Speed is read once, when the state starts, and a speed of zero or less counts as
                // 1 (in Unity a zero speed freezes the animation). Later speed changes do not move
                // events that are already queued.
                float Speed = _Animator.speed > 0f ? _Animator.speed : 1f;
                m_AnimationEvents.Add(new CAnimationEvent { m_Animator = _Animator, m_Time = Time.time + Event.Key / Speed, m_Method = Event.Value });
            }
        }

        private static void RunAnimationEvents()
        {
            foreach (CAnimationEvent Event in m_AnimationEvents.OrderBy(x => x.m_Time).ToList())
            {
                if (Event.m_Time > Time.time + 0.0001f || !m_AnimationEvents.Contains(Event)) continue;
                m_AnimationEvents.Remove(Event);
                if (Event.m_Animator && Event.m_Animator.gameObject.activeInHierarchy)
                {
                    // No method: the state's end leaves the object inactive.
                    if (Event.m_Method == null) Event.m_Animator.gameObject.SetActive(false);
                    else Event.m_Animator.gameObject.SendMessage(Event.m_Method);
                }
            }
        }

        #endregion

        #region Instantiate

        internal static GameObject Clone(GameObject _Original)
        {
            Dictionary<Object, Object> Map;
            return Clone(_Original, out Map);
        }

        /// <summary>
        /// Clones the hierarchy: components' fields are copied, references into the cloned hierarchy
        /// point at the clones, and UnityEvent listeners on the original's components are re-bound.
        /// </summary>
        internal static GameObject Clone(GameObject _Original, out Dictionary<Object, Object> _Map)
        {
            Dictionary<Object, Object> Map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> Originals = Hierarchy(_Original).ToList();

            foreach (GameObject Item in Originals)
            {
                GameObject Copy = new GameObject(Item == _Original ? Item.name + "(Clone)" : Item.name, true);
                Copy.m_IsActive = Item.m_IsActive;
                Map[Item] = Copy;
                foreach (Component Part in Item.m_Components)
                {
                    Component PartCopy = (Component)Part.CloneObject();
                    PartCopy.m_GameObject = Copy;
                    Copy.m_Components.Add(PartCopy);
                    Map[Part] = PartCopy;
                    if (PartCopy is MonoBehaviour)
                    {
                        ((MonoBehaviour)PartCopy).m_IsAwoken = false;
                        ((MonoBehaviour)PartCopy).m_IsStarted = false;
                    }
                }
            }

            foreach (GameObject Item in Originals)
            {
                Transform CopyTransform = ((GameObject)Map[Item]).transform;
                CopyTransform.m_Parent = Item == _Original ? null : (Transform)Map[Item.transform.m_Parent];
                CopyTransform.m_Children = Item.transform.m_Children.Select(x => (Transform)Map[x]).ToList();
                if (Item == _Original) CopyTransform.position = Item.transform.position;
                foreach (Component Part in ((GameObject)Map[Item]).m_Components)
                {
                    RemapFields(Part, Map);
                }
            }

            foreach (GameObject Item in Originals) Register((GameObject)Map[Item]);
            GameObject Root = (GameObject)Map[_Original];
            if (!m_IsBuilding && Root.activeInHierarchy) WakeUp(Root);
            _Map = Map;
            return Root;
        }

        private static void RemapFields(Component _Component, Dictionary<Object, Object> _Map)
        {
            for (Type Current = _Component.GetType(); Current != typeof(Component) && Current != null; Current = Current.BaseType)
            {
                if (Current == typeof(Transform)) break;
                foreach (FieldInfo Field in Current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object Value = Field.GetValue(_Component);
                    // Here every reference field is remapped, whether or not it is serialized;
                    // Unity's Instantiate carries over only serialized fields.
                    if (Value != null && !Field.FieldType.IsValueType && !(Value is string)) Field.SetValue(_Component, Remap(Value, _Map));
                }
            }
        }

        private static object Remap(object _Value, Dictionary<Object, Object> _Map)
        {
            Object Target;
            if (_Value is Object) return _Map.TryGetValue((Object)_Value, out Target) ? Target : _Value;
            if (_Value is UnityEventBase) return ((UnityEventBase)_Value).CloneRebound(x => Remap(x, _Map));
            if (_Value is Array)
            {
                Array Copy = (Array)((Array)_Value).Clone();
                for (int i = 0; i < Copy.Length; i++)
                {
                    object Item = Copy.GetValue(i);
                    if (Item is Object) Copy.SetValue(Remap(Item, _Map), i);
                }
                return Copy;
            }
            Type ValueType = _Value.GetType();
            if (ValueType.IsGenericType && ValueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList Copy = (IList)Activator.CreateInstance(ValueType);
                foreach (object Item in (IList)_Value) Copy.Add(Item is Object ? Remap(Item, _Map) : Item);
                return Copy;
            }
            return _Value;
        }

        #endregion
    }
}
