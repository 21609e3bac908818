/* Stand-in for the host engine: TextMeshPro text, input field and font asset. */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>Focus follows ActivateInputField and DeactivateInputField, and is lost on deselection.</summary>
    public class TMP_InputField : Selectable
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

    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        LowerCase = 8,
        UpperCase = 16,
        SmallCaps = 32,
        Strikethrough = 64,
        Superscript = 128,
        Subscript = 256,
        Highlight = 512,
    }

    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Left = 513,
        Center = 514,
        Right = 516,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028,
    }

    public enum TextWrappingModes
    {
        NoWrap = 0,
        Normal = 1,
        PreserveWhitespace = 2,
        PreserveWhitespaceNoWrap = 3,
    }
}
