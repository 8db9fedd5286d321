/*
 * Stand-in for Unity's UI package (UnityEngine.UI) and events (UnityEngine.Events): the controls
 * keep their state; a Button's onClick and a Toggle's onValueChanged call their listeners; a
 * ToggleGroup keeps one of its toggles on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 _Arg0);

    public abstract class UnityEventBase
    {
        protected List<Delegate> m_Listeners = new List<Delegate>();

        /// <summary>
        /// A copy whose listeners that target an object of the cloned hierarchy call the clone.
        /// </summary>
        internal UnityEventBase CloneRebound(Func<object, object> _Map)
        {
            UnityEventBase Copy = (UnityEventBase)MemberwiseClone();
            Copy.m_Listeners = m_Listeners.Select(x =>
            {
                object Target = x.Target == null ? null : _Map(x.Target);
                return Target == x.Target ? x : Delegate.CreateDelegate(x.GetType(), Target, x.Method);
            }).ToList();
            return Copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction _Call) { m_Listeners.Add(_Call); }
        public void Invoke() { foreach (UnityAction Call in m_Listeners.ToList()) Call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> _Call) { m_Listeners.Add(_Call); }
        public void Invoke(T0 _Arg0) { foreach (UnityAction<T0> Call in m_Listeners.ToList()) Call(_Arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;

        /// <summary>
        /// Width that the text needs, from its length.
        /// </summary>
        public float preferredWidth { get { return (text ?? string.Empty).Length * fontSize * 0.6f; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Image image;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;

        /// <summary>
        /// Fires onValueChanged when the value changes. In a group, turning it on turns the others
        /// off, and the one on stays on.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value || (!value && group != null && !group.Toggles.Any(x => x != this && x.isOn))) return;
                m_IsOn = value;
                if (value && group != null)
                {
                    foreach (Toggle Item in group.Toggles.Where(x => x != this).ToList()) Item.isOn = false;
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        internal IEnumerable<Toggle> Toggles { get { return Engine.LiveComponents().OfType<Toggle>().Where(x => x.group == this); } }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }
}
