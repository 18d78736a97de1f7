// Stand-in for UnityEngine.UI: graphics keep their colour, sprite, text and material (nothing is drawn);
// Button.onClick is invoked by the host's "click"; ScrollRect raises onValueChanged when dragged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        [NonSerialized] Material _material;

        public static Material defaultGraphicMaterial { get; } = new Material("Default UI Material");

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get => _material ?? defaultMaterial;
            set => _material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>Fades the drawn alpha: nothing is drawn here (no renderer), so it has no effect.</summary>
        public void CrossFadeAlpha(float target, float duration, bool ignoreTimeScale)
        {
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [NonSerialized] ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => _onClick;
        }

        /// <summary>A click as the event system sends it: only on an active, enabled, interactable button.</summary>
        public void Click()
        {
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        [NonSerialized] ScrollRectEvent _onValueChanged = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged
        {
            get => _onValueChanged;
        }

        /// <summary>Moves the content by the drag's delta (only vertically) and reports the new position.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!enabled || content == null || eventData == null) return;
            content.anchoredPosition += new Vector2(0, eventData.delta.y);
            onValueChanged.Invoke(content.anchoredPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight = -1;
        public float preferredWidth = -1;
    }
}
