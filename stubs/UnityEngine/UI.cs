/* Stand-in for the host engine: UI graphics, text, buttons, input fields and layout measurement. */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;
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
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>Nothing focuses a field here, so isFocused stays false.</summary>
    public class InputField : Selectable
    {
        public bool isFocused { get; private set; }
    }

    public class LayoutElement : UIBehaviour
    {
        /// <summary>Negative means unset.</summary>
        public float preferredWidth { get; set; } = -1f;
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// An enabled LayoutElement's preferred width when set; otherwise the sum over the active
        /// RectTransform children; with none of those, the rect's own width.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect)
        {
            // Unity takes this value from the ILayoutElement components on the rect itself, such
            // as Text, Image and layout groups, and gives 0 when none supplies one. It neither
            // adds up the children directly nor falls back to the rect's own width, as this stub
            // does.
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
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleCenter = 4,
    }
}
