/*
 * Exposes slot registration, switch state and a switch-completed event to other mods. RegisterSlot
 * rejects a null slot or missing fields, then registers the descriptor with the registry. ApiSlots
 * stores the callbacks only after the registry answers Accepted. EquipAdapter calls
 * RaiseSwitchCompleted at the end of a completed switch.
 */
using System;
using GearShift.Core;

namespace GearShift
{
    // API for registering extra slots and following set switches. Everything here runs on
    // the main thread and answers synchronously.
    public static class GearShiftApi
    {
        // Version of this surface.
        public const int ApiVersion = 1;

        // True while a set switch is running.
        public static bool IsSwitching => EquipAdapter.IsSwitching;

        // --- registration ---------------------------------------------------

        // Registers a slot; false if the slot is rejected. Rejections are logged.
        public static bool RegisterSlot(GearShiftSlot slot)
        {
            if (slot == null)
            {
                Log.Warning("API slot null rejected: slot is null.");
                return false;
            }
            // Used only in log text, so a rejection message can still name the slot.
            string id = slot.Id ?? "null";
            // DisplayNameToken is required because it goes into the SlotDescriptor. ApiSlots keeps
            // only the three callbacks.
            if (slot.Id == null || slot.DisplayNameToken == null || slot.Accepts == null
                || slot.GetEquipped == null || slot.Equip == null)
            {
                Log.Warning("API slot " + id + " rejected: missing required field or callback.");
                return false;
            }
            RegistrationResult result = GearShiftRuntime.Registry.Register(
                new SlotDescriptor(slot.Id, slot.DisplayNameToken, slot.Order), false);
            // Any result other than Accepted leaves ApiSlots unchanged, so a rejected id gets no
            // callbacks.
            if (result != RegistrationResult.Accepted)
            {
                Log.Warning("API slot " + id + " rejected: " + result + ".");
                return false;
            }
            ApiSlots.Add(slot);
            Log.Info("API slot " + id + " registered.");
            return true;
        }

        // --- switch result event ---------------------------------------------

        // Raised once per finished switch that put a set on, after state, files and the visible
        // result; the argument is the set's display name. Not raised for re-picking the active
        // set or for an outcome where nothing was put on. A throwing handler is logged and the
        // others still run.
        public static event Action<string> SwitchCompleted;

        internal static void RaiseSwitchCompleted(string setName)
        {
            // The local copy fixes the subscriber list for this raise, so subscribing or
            // unsubscribing from inside a handler affects only later raises.
            Action<string> handlers = SwitchCompleted;
            if (handlers == null) return;
            Delegate[] delegates = handlers.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                try { ((Action<string>)delegates[i]).Invoke(setName); }
                catch (Exception ex) { Log.Warning("SwitchCompleted handler threw: " + ex.Message); }
            }
        }
    }
}
