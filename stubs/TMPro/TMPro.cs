/* Stand-in for the host engine: TextMeshPro text, input field and font asset. */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// In TextMeshPro the font asset derives from TMP_Asset, a ScriptableObject; this stub derives
    /// it straight from UnityEngine.Object.
    /// </summary>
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

    /// <summary>Nothing focuses a field here, so isFocused stays false.</summary>
    public class TMP_InputField : Selectable
    {
        public bool isFocused { get; private set; }
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0,
    }

    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514,
    }

    public enum TextWrappingModes
    {
        NoWrap = 0,
        Normal = 1,
    }
}
