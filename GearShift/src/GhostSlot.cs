/*
 * Builds and updates one drop target in the loadout planner from a clone of the game's inventory
 * element, so that the game's own drag and drop handling stays in place. Create clones the prefab,
 * places it and hides every indicator, then routes its left and right mouse-down events to the
 * caller's handlers. Show then draws one planned slot: the icon, quality, the equipped, queued and
 * missing markers, durability and the tooltip. It uses live item data found in an inventory
 * snapshot when there is some, and otherwise falls back to a clone of the item prefab. Blink
 * animates the bar for a broken item, and Show decides whether it is active.
 */
using System;
using System.Globalization;
using GearShift.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GearShift
{
    /// <summary>
    /// Transient drag-and-drop target inside the planner. Built on a CLONE of the game's inventory
    /// element so the drop mechanics (mask, drag glyph) are the game's own.
    /// </summary>
    internal sealed class GhostSlot
    {
        public int SetIndex { get; }
        public string SlotId { get; }
        public GameObject Root { get; }

        /// <summary>
        /// May be null when the prefab has no InventoryElement. Every member below checks it and
        /// turns into a no-op instead of failing.
        /// </summary>
        private readonly InventoryElement _element;
        /// <summary>
        /// Set only by Show, when the resolved item has no durability left. Blink does nothing
        /// while it is false.
        /// </summary>
        private bool _blinking;

        private GhostSlot(int setIndex, string slotId, GameObject root, InventoryElement element)
        {
            SetIndex = setIndex;
            // Null is stored as an empty string, so SlotId is never null for the lookups done with
            // it.
            SlotId = slotId ?? string.Empty;
            Root = root;
            _element = element;
        }

        public static GhostSlot Create(GameObject prefab, Transform parent, Vector2 center, int setIndex,
            string slotId, Action<GhostSlot> onLeft, Action<GhostSlot> onRight)
        {
            var go = UnityEngine.Object.Instantiate(prefab, parent);
            go.name = "GearShiftGhost";
            // Hides the clone's key-binding label so it cannot show a hotkey number on a planning
            // slot.
            var binding = go.transform.Find("binding");
            if (binding != null)
            {
                var text = binding.GetComponent<TMP_Text>();
                if (text != null)
                {
                    text.enabled = false;
                }
            }
            var rt = (RectTransform)go.transform;
            // Anchors to the parent's top-left corner with a centred pivot, so center is where the
            // slot's middle sits, measured from that corner.
            rt.anchorMax = rt.anchorMin = new Vector2(0.0f, 1.0f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = center;

            var element = go.GetComponent<InventoryElement>();
            if (element != null)
            {
                if (element.m_amount != null) element.m_amount.gameObject.SetActive(false);
                if (element.m_quality != null) element.m_quality.enabled = false;
                if (element.m_durability != null) element.m_durability.gameObject.SetActive(false);
                if (element.m_queued != null) element.m_queued.enabled = false;
                if (element.m_food != null) element.m_food.enabled = false;
                if (element.m_noteleport != null) element.m_noteleport.enabled = false;
                if (element.m_selected != null) element.m_selected.SetActive(false);
                if (element.m_equiped != null) element.m_equiped.enabled = false;
                if (element.m_icon != null) element.m_icon.enabled = false;
                if (element.m_dropFocus != null) element.m_dropFocus.color = Color.clear;
            }
            var ghost = new GhostSlot(setIndex, slotId, go, element);
            var input = go.GetComponentInChildren<UIInputHandler>();
            if (input != null)
            {
                // Both handlers run through InvokeHandler, so an exception from a planner callback
                // is logged instead of escaping into the game's input handler.
                input.m_onLeftDown += _ => ghost.InvokeHandler(onLeft);
                input.m_onRightDown += _ => ghost.InvokeHandler(onRight);
            }
            return ghost;
        }

        private void InvokeHandler(Action<GhostSlot> action)
        {
            try
            {
                action(this);
            }
            catch (Exception e)
            {
                Log.Error("Ghost slot action failed: " + e);
            }
        }

        /// <summary>Render the planned item comparison onto this slot. <paramref name="snapshot"/> may be null.</summary>
        public void Show(PlannedSlot planned, InventorySnapshot? snapshot, bool queued)
        {
            // Localized name of the slot. It becomes the tooltip for an empty plan, and the
            // tooltip text when no item data can be found.
            var ghostHint = Notifier.Localize(GearShiftRuntime.SlotToken(SlotId));
            // Cleared on every call, so a slot whose plan changed stops blinking unless the item
            // below is still broken.
            _blinking = false;
            // No planned item: hides every marker again and leaves only the slot name as a
            // tooltip.
            if (planned.Wanted == null)
            {
                if (_element != null)
                {
                    if (_element.m_icon != null) _element.m_icon.enabled = false;
                    if (_element.m_equiped != null) _element.m_equiped.enabled = false;
                    if (_element.m_queued != null) _element.m_queued.enabled = false;
                    if (_element.m_dropFocus != null) _element.m_dropFocus.color = Color.clear;
                    if (_element.m_quality != null) _element.m_quality.enabled = false;
                    if (_element.m_durability != null) _element.m_durability.gameObject.SetActive(false);
                    if (_element.m_tooltip != null)
                    {
                        _element.m_tooltip.Set(ghostHint, string.Empty, null, default);
                    }
                }
                return;
            }
            // Live data comes only from the snapshot. The prefab fallback in shown feeds the
            // quality and the tooltip, but never the durability or broken checks.
            var data = planned.Item != null && snapshot != null ? snapshot.Resolve(planned.Item.Handle) : null;
            var shown = data ?? PrefabData(planned.Wanted);
            var icon = ItemIcons.For(planned.Wanted, data);
            if (_element != null)
            {
                if (_element.m_icon != null)
                {
                    _element.m_icon.sprite = icon;
                    _element.m_icon.enabled = icon != null;
                    // Planned items that are equipped or already in place get full opacity. Any
                    // other outcome dims the icon to 60 percent alpha.
                    var locked = planned.Outcome == SlotOutcome.AlreadyWorn || planned.Outcome == SlotOutcome.Equip;
                    _element.m_icon.color = new Color(1.0f, 1.0f, 1.0f, locked ? 1.0f : 0.6f);
                }
                if (_element.m_equiped != null)
                {
                    _element.m_equiped.enabled = planned.Outcome == SlotOutcome.AlreadyWorn;
                }
                if (_element.m_queued != null)
                {
                    _element.m_queued.enabled = queued;
                }
                if (_element.m_dropFocus != null)
                {
                    // A Refused item whose durability is used up counts as broken. It is left out
                    // of the red frame because the blinking durability bar marks it instead.
                    var broken = planned.Outcome == SlotOutcome.Refused && data != null &&
                                 data.m_shared.m_useDurability && data.m_durability <= 0.0f;
                    var missing = planned.Outcome == SlotOutcome.Missing ||
                                  planned.Outcome == SlotOutcome.DoesNotFit ||
                                  planned.Outcome == SlotOutcome.Refused;
                    _element.m_dropFocus.color = !broken && missing ? Color.red : Color.clear;
                }
                if (_element.m_quality != null)
                {
                    // Quality is shown only for items that can be upgraded (max quality above 1).
                    // For example, a level-3 sword shows "3".
                    var showQuality = shown != null && shown.m_shared.m_maxQuality > 1;
                    _element.m_quality.enabled = showQuality;
                    if (showQuality && shown != null)
                    {
                        _element.m_quality.text = shown.m_quality.ToString(CultureInfo.InvariantCulture);
                    }
                }
                if (_element.m_durability != null)
                {
                    // The bar appears only for a resolved item that is below full durability.
                    // Items at full durability, and prefab fallbacks, show no bar.
                    var showDurability = data != null && data.m_shared.m_useDurability &&
                                         data.m_durability < data.GetMaxDurability();
                    _element.m_durability.gameObject.SetActive(showDurability);
                    if (showDurability && data != null)
                    {
                        if (data.m_durability <= 0.0f)
                        {
                            // A broken item gets a full-length bar, and Blink then flashes it red
                            // and clear.
                            _element.m_durability.SetValue(1.0f);
                            _blinking = true;
                            Blink();
                        }
                        else
                        {
                            _element.m_durability.SetValue(data.GetDurabilityPercentage());
                            _element.m_durability.ResetColor();
                        }
                    }
                }
                if (_element.m_tooltip != null)
                {
                    if (shown != null)
                    {
                        // GetTooltip(-1) is the game's tooltip for the resolved or prefab item
                        // data.
                        _element.m_tooltip.Set(shown.m_shared.m_name, shown.GetTooltip(-1), null, default);
                    }
                    else
                    {
                        _element.m_tooltip.Set(Notifier.ItemName(planned.Wanted), ghostHint, null, default);
                    }
                }
            }
        }

        /// <summary>
        /// Each call picks a colour from Time.time, so the bar animates only if this is called
        /// again and again. sin(t·10) flips sign about every 0.31 s, which gives about 0.31 s of
        /// red, then 0.31 s of clear.
        /// </summary>
        public void Blink()
        {
            if (_blinking && _element != null && _element.m_durability != null)
            {
                _element.m_durability.SetColor(Mathf.Sin(Time.time * 10.0f) > 0.0f
                    ? Color.red
                    : Color.clear);
            }
        }

        /// <summary>
        /// Builds display-only item data from the planned prefab. It returns null when ObjectDB,
        /// the prefab or its ItemDrop is missing.
        /// </summary>
        private static ItemDrop.ItemData? PrefabData(ItemRef item)
        {
            if (ObjectDB.instance == null) return null;
            var prefab = ObjectDB.instance.GetItemPrefab(item.PrefabName);
            if (prefab == null) return null;
            var itemDrop = prefab.GetComponent<ItemDrop>();
            if (itemDrop == null) return null;
            // Works on a clone, so changing quality, variant and durability leaves the shared
            // prefab data untouched.
            var data = itemDrop.m_itemData.Clone();
            // A quality below 1 is raised to 1. For example, a planned quality of 0 is shown as 1.
            data.m_quality = Math.Max(1, item.Quality);
            data.m_variant = item.Variant;
            data.m_durability = data.GetMaxDurability();
            return data;
        }
    }
}
