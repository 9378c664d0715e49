// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UIElements):
// images, texts, buttons with their click events, a slider, a scroll view and the pointer test.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (var call in calls.ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        private float _value;

        public float value
        {
            get => _value;
            set => _value = Math.Clamp(value, 0f, 1f);
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }

    public class HorizontalLayoutGroup : Behaviour { }

    public class ContentSizeFitter : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>Whether the touch is over an active image that takes raycasts (its rect: centre anchoredPosition, size sizeDelta, in screen pixels).</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 p = Input.mousePosition;
            return Engine.components.OfType<Image>().Any(image => !image.IsDestroyed && image.enabled && image.raycastTarget
                && image.gameObject.activeInHierarchy && image.transform is RectTransform rect
                && Math.Abs(p.x - rect.anchoredPosition.x) <= rect.sizeDelta.x / 2 && Math.Abs(p.y - rect.anchoredPosition.y) <= rect.sizeDelta.y / 2);
        }
    }
}

namespace UnityEngine.UIElements
{
    public class VisualElement { }
}
