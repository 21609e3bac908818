/*
 * Stand-in for the host's modding library: its identity, the localization and GUI managers, and
 * the attributes the plug-in carries.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
        public const string ModName = "Jotunn";
        public const string Version = "2.20.0";
    }
}

namespace Jotunn.Extensions
{
    public static class GameObjectExtensions
    {
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { VersionCheckOnly = 1 }

    public enum VersionStrictness { Minor = 2 }

    public enum AdminOnlyStrictness { Always = 1 }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : System.Attribute
    {
        /// <summary>
        /// Both arguments are dropped here, whereas Jotunn's attribute keeps them as properties
        /// that its network version check reads.
        /// </summary>
        public NetworkCompatibilityAttribute(CompatibilityLevel enforce, VersionStrictness strictness)
        {
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class SynchronizationModeAttribute : System.Attribute
    {
        public SynchronizationModeAttribute(AdminOnlyStrictness strictness)
        {
        }
    }
}

namespace Jotunn.Managers
{
    public class CustomLocalization
    {
        /// <summary>A flat JSON object of token (without $) to text, registered for the language.</summary>
        public void AddJsonFile(string language, string fileContent)
        {
            var words = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(fileContent);
            foreach (KeyValuePair<string, string> word in words) Localization.AddWord(language, word.Key, word.Value);
        }
    }

    public class LocalizationManager
    {
        private readonly CustomLocalization _localization = new CustomLocalization();

        public static LocalizationManager Instance { get; } = new LocalizationManager();

        public CustomLocalization GetLocalization() => _localization;
    }

    /// <summary>Builds plain GUI objects: a panel with an image, a text, a button with a label.</summary>
    public class GUIManager
    {
        public static GUIManager Instance { get; } = new GUIManager();

        public Color ValheimOrange { get; } = new Color(1f, 0.631f, 0.235f, 1f);
        public Color ValheimBeige { get; } = new Color(0.949f, 0.859f, 0.659f, 1f);
        public Font AveriaSerifBold { get; } = new Font { name = "AveriaSerifLibre-Bold" };

        public GameObject CreateWoodpanel(Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position,
            float width = 0f, float height = 0f, bool draggable = true)
        {
            // Jotunn gives the panel the game's wood sprite and, when draggable is true, adds a
            // drag-window component; this stub adds a bare Image and ignores draggable.
            GameObject panel = Place(new GameObject("Woodpanel", typeof(RectTransform)), parent, anchorMin, anchorMax, position, width, height);
            panel.AddComponent<Image>();
            return panel;
        }

        public GameObject CreateText(string text, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position,
            Font font, int fontSize, Color color, bool outline, Color outlineColor, float width, float height, bool addContentSizeFitter)
        {
            // Jotunn adds an Outline when outline is true and a ContentSizeFitter when
            // addContentSizeFitter is true; this stub ignores outline, outlineColor and
            // addContentSizeFitter.
            GameObject go = Place(new GameObject("Text", typeof(RectTransform)), parent, anchorMin, anchorMax, position, width, height);
            Text label = go.AddComponent<Text>();
            label.text = text;
            label.font = font;
            label.fontSize = fontSize;
            label.color = color;
            return go;
        }

        public GameObject CreateButton(string text, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position,
            float width = 160f, float height = 30f)
        {
            GameObject go = Place(new GameObject("Button", typeof(RectTransform)), parent, anchorMin, anchorMax, position, width, height);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<ButtonSfx>().m_selectSfxPrefab = new GameObject("sfx_gui_select");
            CreateText(text, go.transform, Vector2.zero, Vector2.one, Vector2.zero, AveriaSerifBold, 16, ValheimBeige, true, Color.black, 0f, 0f, false);
            return go;
        }

        private static GameObject Place(GameObject go, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width, float height)
        {
            go.transform.SetParent(parent, false);
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.anchoredPosition = position;
            rect.sizeDelta = new Vector2(width, height);
            return go;
        }
    }
}

/// <summary>Read by the configuration manager; the plug-in only sets it.</summary>
public class ConfigurationManagerAttributes
{
    public bool? IsAdminOnly;
}
