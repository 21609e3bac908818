/*
 * Stand-in for the host game's HUD and inventory screen: the inventory screen with its player
 * panel, grid, element prefab and item drag, the parts of an inventory element, the message HUD
 * and the key hint bars.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance { get; private set; }

    private static bool s_visible;

    public RectTransform m_player;
    public InventoryGrid m_playerGrid;
    public TMP_Text m_playerName;

    private ItemDrop.ItemData m_dragItem;
    private Inventory m_dragInventory;
    private GameObject m_dragGo;

    private void Awake()
    {
        instance = this;
    }

    public static bool IsVisible() => instance != null && s_visible;

    public void Show(Container container, int activeGroup = 1)
    {
        // The container and group are ignored. The screen only records that it is shown.
        s_visible = true;
    }

    /// <summary>Closing the screen drops whatever is carried, as the game does.</summary>
    public void Hide()
    {
        s_visible = false;
        SetupDragItem(null, null, 1);
    }

    /// <summary>Picks up an item from an inventory, as a click on an inventory cell does.</summary>
    public void BeginDrag(ItemDrop.ItemData item, Inventory inventory)
    {
        SetupDragItem(item, inventory, item.m_stack);
    }

    private void SetupDragItem(ItemDrop.ItemData item, Inventory inventory, int amount)
    {
        if (m_dragGo != null)
        {
            Destroy(m_dragGo);
            m_dragGo = null;
        }
        m_dragItem = item;
        m_dragInventory = inventory;
        if (item != null) m_dragGo = new GameObject("DragItem", typeof(RectTransform));
    }
}

public class InventoryGrid : MonoBehaviour
{
    public GameObject m_elementPrefab;
    public float m_elementSpace = 70f;
}

public class InventoryElement : MonoBehaviour
{
    public Image m_icon;
    public TMP_Text m_amount;
    public TMP_Text m_quality;
    public GuiBar m_durability;
    public Image m_equiped;
    public Image m_queued;
    public Image m_food;
    public Image m_noteleport;
    public GameObject m_selected;
    public Image m_dropFocus;
    public UITooltip m_tooltip;
}

/// <summary>Hands pointer presses on its object to the left and right handlers.</summary>
public class UIInputHandler : MonoBehaviour
{
    public Action<UIInputHandler> m_onLeftDown;
    public Action<UIInputHandler> m_onRightDown;

    /// <summary>
    /// This class implements no pointer handler interface, so Unity's event system never calls this
    /// method. It runs only when called directly, unlike the game's handler, which receives pointer
    /// events.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left) m_onLeftDown?.Invoke(this);
        else if (eventData.button == PointerEventData.InputButton.Right) m_onRightDown?.Invoke(this);
    }
}

public class GuiBar : MonoBehaviour
{
    public Color m_originalColor = Color.white;
    public Color m_color = Color.white;
    public float m_value = 1f;

    public void SetValue(float value) => m_value = value;
    public void SetColor(Color color) => m_color = color;
    public void ResetColor() => m_color = m_originalColor;
}

public class UITooltip : MonoBehaviour
{
    public string m_topic = string.Empty;
    public string m_text = string.Empty;

    public void Set(string topic, string text, RectTransform anchor = null, Vector2 fixedPosition = default)
    {
        m_topic = topic;
        m_text = text;
    }
}

public class ButtonSfx : MonoBehaviour
{
    public GameObject m_selectSfxPrefab;
}

/// <summary>Keeps every shown message, and prints it with its type.</summary>
public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft = 1, Center = 2 }

    public static MessageHud instance { get; private set; }

    public readonly List<KeyValuePair<MessageType, string>> m_shown = new List<KeyValuePair<MessageType, string>>();

    private void Awake()
    {
        instance = this;
    }

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        // Amount and icon are ignored. The text is kept and printed instead of drawn on screen.
        m_shown.Add(new KeyValuePair<MessageType, string>(type, text));
        System.Console.WriteLine("[Message " + type + "] " + text);
    }
}

public class KeyHints : MonoBehaviour
{
    public static KeyHints instance { get; private set; }

    public GameObject m_inventoryHints;
    public GameObject m_inventoryWithContainerHints;
    public GameObject m_combatHints;

    private void Awake()
    {
        instance = this;
    }
}

public class Hud : MonoBehaviour
{
    public static Hud instance { get; private set; }

    public Valheim.UI.BuildHud m_buildUi;

    private void Awake()
    {
        instance = this;
    }
}

namespace Valheim.UI
{
    public class BuildHud : MonoBehaviour
    {
        public bool SearchFieldFocused { get; set; }
    }
}
