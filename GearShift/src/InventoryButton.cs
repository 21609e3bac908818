/*
 * The tab docked at the left edge of the inventory's player panel. A click toggles the set window.
 * Its label names the active set, orange while that set is still fully worn and beige once it is
 * not. The offset settings move it at once.
 */
using System.Collections.Generic;
using GearShift.Core;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace GearShift
{
    internal static class InventoryButton
    {
        private const float Width = 130f;
        private const float Height = 30f;

        private static GameObject _button;
        private static Text _label;
        /// <summary>The offset handlers are added once and always move the latest tab.</summary>
        private static bool _hooked;

        public static GameObject Create(InventoryGui gui)
        {
            GearShiftConfig config = GearShiftRuntime.Config;
            Transform panel = gui.m_player != null ? gui.m_player : gui.transform;
            // Anchored to the panel's top-left corner and standing just outside its left edge.
            _button = GUIManager.Instance.CreateButton(Notifier.Localize("$gearshift_window_title"), panel,
                new Vector2(0f, 1f), new Vector2(0f, 1f), Position(), Width, Height);
            _button.name = "GearShiftTab";
            GearShiftWindow.MuteSelectSound(_button);
            _label = _button.GetComponentInChildren<Text>();
            Button button = _button.GetComponent<Button>();
            if (button != null) button.onClick.AddListener(GearShiftWindow.Toggle);

            if (!_hooked)
            {
                _hooked = true;
                config.InventoryButtonOffsetX.SettingChanged += (s, e) => ApplyPosition();
                config.InventoryButtonOffsetY.SettingChanged += (s, e) => ApplyPosition();
            }
            return _button;
        }

        private static Vector2 Position()
        {
            GearShiftConfig config = GearShiftRuntime.Config;
            return new Vector2(-Width / 2f + config.InventoryButtonOffsetX.Value, -Height + config.InventoryButtonOffsetY.Value);
        }

        private static void ApplyPosition()
        {
            if (_button != null) ((RectTransform)_button.transform).anchoredPosition = Position();
        }

        public static void Refresh(SetStore store, IReadOnlyList<string> activeSlotIds, InventorySnapshot snapshot)
        {
            if (_label == null) return;
            int active = store.ActiveIndex;
            if (active < 0 || active >= store.Sets.Count)
            {
                _label.text = Notifier.Localize("$gearshift_window_title");
                _label.color = GUIManager.Instance.ValheimBeige;
                return;
            }

            LoadoutSet set = store.Sets[active];
            _label.text = Notifier.DisplayName(set, active);
            // Fully worn means a switch to it now would have nothing left to do.
            bool worn = snapshot != null &&
                SwitchPlanner.Plan(set, activeSlotIds, snapshot.Items).Kind == PlanKind.AlreadyEquipped;
            _label.color = worn ? GUIManager.Instance.ValheimOrange : GUIManager.Instance.ValheimBeige;
        }
    }
}
