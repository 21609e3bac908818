/*
 * Stand-in for the host game's menus and screens that take input away from the player: chat,
 * console, text input, popups, store, menu, text viewer, map, free camera and barber screen. Each
 * is closed unless the host opens it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chat : MonoBehaviour
{
    public static Chat instance { get; private set; }

    public bool m_focused;

    private void Awake()
    {
        instance = this;
    }

    public bool HasFocus() => m_focused;
}

public class Console : MonoBehaviour
{
    public static bool m_visible;

    public static bool IsVisible() => m_visible;
}

public interface TextReceiver
{
    string GetText();
    void SetText(string text);
}

/// <summary>Keeps the receiver of a request, so that the host can enter the text.</summary>
public class TextInput : MonoBehaviour
{
    public static TextInput instance { get; private set; }

    private static bool s_visible;
    private TextReceiver m_queuedSign;

    public string m_topic = string.Empty;
    public string m_text = string.Empty;
    public int m_charLimit;

    private void Awake()
    {
        instance = this;
    }

    public static bool IsVisible() => instance != null && s_visible;

    public void RequestText(TextReceiver sign, string topic, int charLimit)
    {
        m_queuedSign = sign;
        // The field opens holding the receiver's current text, as the game's input does.
        m_text = sign.GetText();
        m_topic = Localization.instance != null ? Localization.instance.Localize(topic) : topic;
        m_charLimit = charLimit;
        s_visible = true;
    }

    /// <summary>What the player typed and confirmed.</summary>
    public void OnEnter(string text)
    {
        s_visible = false;
        TextReceiver sign = m_queuedSign;
        m_queuedSign = null;
        if (sign != null) sign.SetText(text.Length > m_charLimit ? text.Substring(0, m_charLimit) : text);
    }
}

public delegate void PopupButtonCallback();

public abstract class PopupBase
{
}

public class YesNoPopup : PopupBase
{
    private readonly PopupButtonCallback m_yes;
    private readonly PopupButtonCallback m_no;

    public YesNoPopup(string header, string text, PopupButtonCallback yesCallback, PopupButtonCallback noCallback,
        bool localizeText = true, bool localizeHeader = true)
    {
        m_yes = yesCallback;
        m_no = noCallback;
    }

    public void Answer(bool yes) => (yes ? m_yes : m_no)?.Invoke();
}

/// <summary>A stack of popups; the host answers the one on top.</summary>
public class UnifiedPopup : MonoBehaviour
{
    private static UnifiedPopup s_instance;

    private readonly Stack<PopupBase> m_popups = new Stack<PopupBase>();

    private void Awake()
    {
        s_instance = this;
    }

    public static bool IsAvailable() => s_instance != null;
    public static bool IsVisible() => s_instance != null && s_instance.m_popups.Count > 0;
    public static PopupBase Top() => IsVisible() ? s_instance.m_popups.Peek() : null;

    public static void Push(PopupBase popup)
    {
        if (s_instance != null) s_instance.m_popups.Push(popup);
    }

    public static void Pop()
    {
        if (IsVisible()) s_instance.m_popups.Pop();
    }
}

public class StoreGui : MonoBehaviour
{
    public static bool m_visible;

    public static bool IsVisible() => m_visible;
}

public class Menu : MonoBehaviour
{
    public static bool m_visible;

    public static bool IsVisible() => m_visible;
}

public class TextViewer : MonoBehaviour
{
    public static TextViewer instance { get; private set; }

    public bool m_visible;

    private void Awake()
    {
        instance = this;
    }

    public bool IsVisible() => m_visible;
}

public class Minimap : MonoBehaviour
{
    public static bool m_open;

    public static bool IsOpen() => m_open;
}

public class GameCamera : MonoBehaviour
{
    public static bool m_freeFly;

    public static bool InFreeFly() => m_freeFly;
}

public class PlayerCustomizaton : MonoBehaviour
{
    public static bool m_barberVisible;

    public static bool IsBarberGuiVisible() => m_barberVisible;
}
