/* Stand-in for the host engine: UI graphics, text, buttons, input fields and layout measurement. */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow { get; set; } = VerticalWrapMode.Truncate;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }

    /// <summary>Focus follows ActivateInputField and DeactivateInputField, and is lost on deselection.</summary>
    public class InputField : Selectable
    {
        public string text { get; set; } = string.Empty;

        public bool isFocused { get; private set; }

        /// <summary>Focuses the field and makes it the current event system's selection.</summary>
        public void ActivateInputField()
        {
            isFocused = true;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public void DeactivateInputField() => isFocused = false;

        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
    }

    public class LayoutElement : UIBehaviour
    {
        /// <summary>Negative means unset.</summary>
        public float preferredWidth { get; set; } = -1f;

        public float preferredHeight { get; set; } = -1f;
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// An enabled LayoutElement's preferred width when set; otherwise the sum over the active
        /// RectTransform children; with none of those, the rect's own width.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect)
        {
            LayoutElement element = rect.GetComponent<LayoutElement>();
            if (element != null && element.enabled && element.preferredWidth >= 0f) return element.preferredWidth;
            float sum = 0f;
            bool any = false;
            for (int i = 0; i < rect.childCount; i++)
            {
                if (rect.GetChild(i) is RectTransform child && child.gameObject.activeSelf)
                {
                    sum += GetPreferredWidth(child);
                    any = true;
                }
            }
            return any ? sum : rect.rect.width;
        }
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1,
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1,
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }
}
