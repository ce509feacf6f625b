// Stand-in for Unity's UI (Text, Image, Button, Slider, Dropdown, InputField), UnityEvents, the
// pointer events of EventSystems, and Unity Ads. Nothing is drawn. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    /// <summary>A listener may remove itself while the event is invoked.</summary>
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);
        public void Invoke() => m_Listeners.ToList().ForEach(l => l());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Listeners.Remove(call);
        public void Invoke(T0 arg0) => m_Listeners.ToList().ForEach(l => l(arg0));

        /// <summary>A control's value setter: a new value is stored and sent to the listeners.</summary>
        internal void Set(ref T0 field, T0 value)
        {
            if (Equals(field, value))
                return;
            field = value;
            Invoke(value);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Behaviour
    {
        /// <summary>The stand-in screen: told of each text written, so a host can print what is shown.</summary>
        public static event Action<Text> Written;

        string m_Text = "";
        public Color color = Color.white;

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value;
                Written?.Invoke(this);
            }
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        float m_Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value { get => m_Value; set => onValueChanged.Set(ref m_Value, value); }
    }

    public class Dropdown : Behaviour
    {
        int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value { get => m_Value; set => onValueChanged.Set(ref m_Value, value); }

        public class OptionData
        {
            public string text;
        }
    }

    public class InputField : Behaviour
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public int pointerId;
        public Vector2 position;
        public Vector2 pressPosition;
    }

    public interface IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.Advertisements
{
    /// <summary>Stand-in for Unity Ads: an ad is always ready; showing one prints and counts it.</summary>
    public static class Advertisement
    {
        public static int ShownCount { get; set; }

        public static bool IsReady() => true;

        public static void Show()
        {
            ShownCount++;
            Console.WriteLine($"[{Time.time,7:F2}] AD: an ad was shown ({ShownCount} so far)");
        }
    }
}
