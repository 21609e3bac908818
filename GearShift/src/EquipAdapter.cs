/*
 * Drives at most one set switch at a time through the game's minor action queue. TryStart checks
 * the store and the player, plans against an inventory snapshot, and queues a single
 * GearShiftSwitchAction timed by the slowest planned piece. The action and its player are kept in
 * static fields. BeforeQueue and AfterQueue look at the queue before and after the game processes
 * it. When the action was present before and gone after, Complete plans again on the live
 * inventory, equips what still fits, optionally takes off the previous set's pieces, and saves the
 * active index. Tick drops the switch when the player changes, reports a cancel when the action
 * vanished otherwise, and cancels on movement or damage.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using GearShift.Core;

namespace GearShift
{
    // Runs one set switch through the running game: plans it, queues the switch action for the
    // slowest piece, then puts on what still fits when the action leaves the queue, or cancels it.
    internal static class EquipAdapter
    {
        // Player.m_actionQueue: the game's queue of minor actions such as equipping.
        private static readonly AccessTools.FieldRef<Player, List<Player.MinorActionData>> ActionQueue =
            AccessTools.FieldRefAccess<Player, List<Player.MinorActionData>>("m_actionQueue");

        /// <summary>
        /// Non-null exactly while a switch is running. Complete, Reset and Cancel clear it.
        /// </summary>
        private static GearShiftSwitchAction _pending;
        private static Player _pendingPlayer;
        /// <summary>
        /// Compared with CombatTracker.LastDamageTime, so only damage taken after the switch
        /// started cancels it.
        /// </summary>
        private static float _pendingStartTime;

        public static bool IsSwitching => _pending != null;
        public static int PendingTargetIndex => _pending != null ? _pending.TargetIndex : -1;

        /// <summary>
        /// Clears only these references. The queue is not touched, so a caller that must also drop
        /// the queued action removes it first, as Cancel does.
        /// </summary>
        public static void Reset()
        {
            _pending = null;
            _pendingPlayer = null;
        }

        /// <summary>
        /// Matches by reference, so only this exact action instance counts, not another equip
        /// action for the same item.
        /// </summary>
        private static bool IsQueued(Player player, GearShiftSwitchAction action)
        {
            List<Player.MinorActionData> queue = ActionQueue(player);
            if (queue == null) return false;
            for (int i = 0; i < queue.Count; i++)
            {
                if (ReferenceEquals(queue[i], action)) return true;
            }
            return false;
        }

        // "Unequip previous set": the set being left, so a slot the new set leaves empty can be
        // emptied again. Null when the option is off, there is no active set, the active set is
        // being re-picked (nothing changes), or the index is out of range.
        internal static LoadoutSet LeavingSet(SetStore store, int targetIndex)
        {
            if (!GearShiftRuntime.Config.UnequipPreviousSet.Value) return null;
            if (store.ActiveIndex < 0 || store.ActiveIndex >= store.Sets.Count) return null;
            if (store.ActiveIndex == targetIndex) return null;
            return store.Sets[store.ActiveIndex];
        }

        /// <summary>
        /// Checks run in a fixed order: busy, store and index, player state, plan, queue, movement.
        /// Only a plan that passes all of them queues an action. The results are Busy, Blocked,
        /// AlreadyEquipped, NothingToEquip or Started.
        /// </summary>
        public static SwitchStartResult TryStart(Player player, int index)
        {
            if (IsSwitching) return SwitchStartResult.Busy;

            SetStore store = PersistenceAdapter.Store;
            if (!PersistenceAdapter.IsLoaded || store.IsReadOnly || index < 0 || index >= store.Sets.Count)
            {
                Log.Debug("Switch refused: no usable set " + (index + 1));
                return SwitchStartResult.Blocked;
            }
            // Refused mid-attack, mid-dodge, or while swimming without ground contact.
            if (player.InAttack() || player.InDodge() || (player.IsSwimming() && !player.IsOnGround()))
            {
                Notifier.Show(Notifier.Localize("$gearshift_msg_blocked"), MessageHud.MessageType.TopLeft);
                return SwitchStartResult.Blocked;
            }

            LoadoutSet target = store.Sets[index];
            string name = Notifier.DisplayName(target, index);
            InventorySnapshot snapshot = InventorySnapshot.Take(player);
            // A null leaving set means the planner only puts pieces on and never plans Unequip.
            SwitchPlan plan = SwitchPlanner.Plan(target, LeavingSet(store, index), GearShiftRuntime.ActiveSlotIds, snapshot.Items);
            SwitchSummary summary = SwitchSummary.From(plan);
            LogDoesNotFit(plan);

            // Nothing is queued in this case, yet the set still becomes active and is saved, so
            // the window and later cycling treat it as the current set.
            if (plan.Kind == PlanKind.AlreadyEquipped)
            {
                if (Log.DebugEnabled) Log.Debug("Switch not needed: set " + (index + 1) + " already equipped;" + DescribeSlots(plan));
                store.SetActive(index);
                PersistenceAdapter.Save();
                GearShiftWindow.MarkDirty();
                Notifier.Show(Notifier.Localize("$gearshift_msg_already", name), MessageHud.MessageType.TopLeft);
                return SwitchStartResult.AlreadyEquipped;
            }
            if (plan.Kind != PlanKind.Switch || plan.Slowest == null)
            {
                Notifier.Show(Notifier.Localize("$gearshift_msg_nothing", name), MessageHud.MessageType.TopLeft);
                Notifier.ShowProblems(summary, null);
                return SwitchStartResult.NothingToEquip;
            }

            // The planned piece is a snapshot. A null result means the snapshot cannot map it back
            // to a live item.
            ItemDrop.ItemData slowestItem = snapshot.Resolve(plan.Slowest.Handle);
            if (slowestItem == null)
            {
                Notifier.Show(Notifier.Localize("$gearshift_msg_nothing", name), MessageHud.MessageType.TopLeft);
                Notifier.ShowProblems(summary, null);
                return SwitchStartResult.NothingToEquip;
            }
            List<Player.MinorActionData> queue = ActionQueue(player);
            if (queue == null)
            {
                Log.Error("Player.m_actionQueue is null; switch not started.");
                return SwitchStartResult.Blocked;
            }
            // Reload entries do not count as other actions. They are removed just before queuing
            // instead.
            if (HasOtherAction(queue))
            {
                // Refuse while another action is queued.
                Notifier.Show(Notifier.Localize("$gearshift_msg_blocked"), MessageHud.MessageType.TopLeft);
                Log.Debug("Switch refused: another action is queued.");
                return SwitchStartResult.Blocked;
            }

            // With CancelOnMove, a switch is not even started while the player moves.
            if (GearShiftRuntime.Config.CancelOnMove.Value)
            {
                UnityEngine.Vector3 preMove = player.GetMoveDir();
                // A squared length above 0.01 means a move direction longer than 0.1.
                if (preMove.sqrMagnitude > 0.01f)
                {
                    Notifier.Show(Notifier.Localize("$gearshift_msg_blocked"), MessageHud.MessageType.TopLeft);
                    Log.Debug("Switch refused: moving with CancelOnMove.");
                    return SwitchStartResult.Blocked;
                }
            }

            // For example, an equip duration of 1.5 s with multiplier 2 gives 3 s. A multiplier of
            // 0 gives a zero-length switch.
            float duration = slowestItem.m_shared.m_equipDuration * GearShiftRuntime.Config.SwitchDurationMultiplier.Value;
            // The action shows the slowest vanilla piece being put on or, failing that, the
            // slowest vanilla piece being taken off as an Unequip. When only non-vanilla slots
            // change, m_item stays null with type Equip.
            ItemDrop.ItemData first = QueuedItem(plan, snapshot, SlotOutcome.Equip);
            Player.MinorActionData.ActionType type = Player.MinorActionData.ActionType.Equip;
            if (first == null)
            {
                ItemDrop.ItemData off = QueuedItem(plan, snapshot, SlotOutcome.Unequip);
                if (off != null)
                {
                    first = off;
                    type = Player.MinorActionData.ActionType.Unequip;
                }
            }
            var action = new GearShiftSwitchAction(index, name)
            {
                m_type = type,
                m_item = first,
                m_duration = duration,
                m_animation = "equipping",
                m_progressText = Notifier.Localize("$gearshift_progress", name)
            };
            // The vanilla equip start effect plays only for switches lasting at least one second.
            if (duration >= 1f) action.m_startEffect = player.m_equipStartEffects;

            // HasOtherAction has already confirmed that only Reload entries remain, so after this
            // removal the queue holds just the new action.
            RemoveReload(queue);
            queue.Add(action);
            _pending = action;
            _pendingPlayer = player;
            // LastDamageTime >= this value cancels, so damage recorded at the same Time.time as
            // the start also counts.
            _pendingStartTime = UnityEngine.Time.time;
            Log.Debug("Switch started: set " + (index + 1) + ", slowest " + slowestItem.m_shared.m_name + ", " + duration + " s");
            return SwitchStartResult.Started;
        }

        private static bool HasOtherAction(List<Player.MinorActionData> queue)
        {
            for (int i = 0; i < queue.Count; i++)
            {
                if (queue[i].m_type != Player.MinorActionData.ActionType.Reload) return true;
            }
            return false;
        }

        /// <summary>
        /// Walking backwards keeps RemoveAt from shifting entries that are not yet visited.
        /// </summary>
        private static void RemoveReload(List<Player.MinorActionData> queue)
        {
            for (int i = queue.Count - 1; i >= 0; i--)
            {
                if (queue[i].m_type == Player.MinorActionData.ActionType.Reload) queue.RemoveAt(i);
            }
        }

        // The slowest item in a vanilla slot with the requested outcome, or null.
        private static ItemDrop.ItemData QueuedItem(SwitchPlan plan, InventorySnapshot snapshot, SlotOutcome outcome)
        {
            ItemSnapshot best = null;
            for (int i = 0; i < plan.Slots.Count; i++)
            {
                PlannedSlot planned = plan.Slots[i];
                if (planned.Outcome != outcome || planned.Item == null || !SlotAdapter.IsVanilla(planned.SlotId)) continue;
                // Strict > keeps the first of several pieces with equal duration.
                if (best == null || planned.Item.EquipDuration > best.EquipDuration) best = planned.Item;
            }
            return best != null ? snapshot.Resolve(best.Handle) : null;
        }

        /// <summary>
        /// True only when our action for this same player is in the queue. The result is handed to
        /// AfterQueue as wasQueued.
        /// </summary>
        public static bool BeforeQueue(Player player)
        {
            GearShiftSwitchAction pending = _pending;
            if (pending == null || player != _pendingPlayer) return false;
            return IsQueued(player, pending);
        }

        /// <summary>
        /// Completion requires the action to be present before and absent after, so leaving the
        /// queue between the two calls is taken as finished. A Cancel clears _pending first, so a
        /// cancelled action never reaches Complete.
        /// </summary>
        public static void AfterQueue(Player player, bool wasQueued)
        {
            if (!wasQueued) return;
            GearShiftSwitchAction pending = _pending;
            if (pending == null || player != _pendingPlayer) return;
            if (IsQueued(player, pending)) return;
            Complete(player, pending);
        }

        private static void Complete(Player player, GearShiftSwitchAction action)
        {
            // Cleared before any other work, so Tick and TryStart see no running switch even if
            // this method returns early.
            _pending = null;
            _pendingPlayer = null;

            SetStore store = PersistenceAdapter.Store;
            // The stored index may no longer be in range, or the store may have become read-only
            // since the start.
            if (!PersistenceAdapter.IsLoaded || store.IsReadOnly || action.TargetIndex >= store.Sets.Count)
            {
                Log.Debug("Switch completion ignored: invalid store state.");
                return;
            }
            InventorySnapshot snapshot = InventorySnapshot.Take(player);
            SwitchPlan plan = SwitchPlanner.Plan(
                store.Sets[action.TargetIndex],
                LeavingSet(store, action.TargetIndex),
                GearShiftRuntime.ActiveSlotIds,
                snapshot.Items);
            SwitchSummary summary = SwitchSummary.From(plan);
            LogDoesNotFit(plan);

            // The plan is made again on the live inventory, since it may have changed meanwhile.
            var refused = new List<ItemRef>();
            int appliedCount = 0;
            for (int i = 0; i < plan.Slots.Count; i++)
            {
                PlannedSlot planned = plan.Slots[i];
                // Pieces already worn count as applied, so a set that was half on still counts as
                // put on.
                if (planned.Outcome == SlotOutcome.AlreadyWorn) { appliedCount++; continue; }
                if (planned.Outcome != SlotOutcome.Equip) continue;
                ItemDrop.ItemData item = planned.Item == null ? null : snapshot.Resolve(planned.Item.Handle);
                // An Equip that cannot be resolved or is refused by SlotAdapter.Equip is reported
                // through refused when the plan names a wanted item.
                if (item != null && SlotAdapter.Equip(player, item, planned.SlotId))
                    appliedCount++;
                else if (planned.Wanted != null)
                    refused.Add(planned.Wanted);
            }

            // For example, if both pieces of a two-piece set were dropped during the action, both
            // Equips fail, appliedCount stays 0, and the active index is left as it was.
            if (appliedCount == 0)
            {
                // Success is counted pieces in the target state. The active set stays untouched;
                // the window is still refreshed, since live slots may have changed.
                GearShiftWindow.MarkDirty();
                Notifier.Show(Notifier.Localize("$gearshift_msg_nothing", action.DisplayName), MessageHud.MessageType.TopLeft);
                Notifier.ShowProblems(summary, refused);
                Log.Debug("Switch completion put nothing on: set " + (action.TargetIndex + 1) + ", " + refused.Count + " refused at completion");
                return;
            }
            // "Unequip previous set": take off what the planner decided the previous set should
            // leave, as long as it is still equipped.
            for (int i = 0; i < plan.Slots.Count; i++)
            {
                PlannedSlot planned = plan.Slots[i];
                if (planned.Outcome != SlotOutcome.Unequip) continue;
                ItemDrop.ItemData off = planned.Item == null ? null : snapshot.Resolve(planned.Item.Handle);
                // Pieces already off, or missing from the live inventory, are skipped.
                if (off == null || !off.m_equipped) continue;
                SlotAdapter.Unequip(player, off);
                Log.Debug("Took off " + off.m_shared.m_name + " from " + planned.SlotId + " (previous set)");
            }

            // State changes first (active index, skip reset, save, window refresh), then the
            // messages, and the API event last, so handlers see the saved result.
            store.SetActive(action.TargetIndex);
            InputController.ResetSkip();
            PersistenceAdapter.Save();
            GearShiftWindow.MarkDirty();
            Notifier.Show(Notifier.Localize("$gearshift_msg_switched", action.DisplayName), MessageHud.MessageType.TopLeft);
            Notifier.ShowProblems(summary, refused);
            Log.Debug("Switch completed: set " + (action.TargetIndex + 1) + ", " + refused.Count + " refused at completion");
            GearShiftApi.RaiseSwitchCompleted(action.DisplayName);
        }

        public static void Tick()
        {
            try
            {
                // Reading the field into a local keeps one action for the whole tick, even if
                // Reset runs partway through.
                GearShiftSwitchAction pending = _pending;
                if (pending == null) return;
                Player player = _pendingPlayer;
                // The local player changed or is gone. The action belonged to the old player, so
                // it is only forgotten.
                if (player == null || player != Player.m_localPlayer)
                {
                    Reset();
                    Log.Debug("Switch dropped: player gone.");
                    return;
                }
                // A completed switch has already cleared _pending in Complete, so an action
                // missing here was removed by something else and is reported as cancelled.
                if (!IsQueued(player, pending))
                {
                    Reset();
                    Notifier.Show(Notifier.Localize("$gearshift_msg_cancelled", pending.DisplayName), MessageHud.MessageType.TopLeft);
                    Log.Debug("Switch cancelled.");
                    return;
                }
                GearShiftConfig config = GearShiftRuntime.Config;
                string reason = null;
                // Movement is checked before damage, so only one reason is reported.
                if (config.CancelOnMove.Value && player.GetMoveDir().sqrMagnitude > 0.01f)
                {
                    reason = "moved";
                }
                else if (config.CancelOnDamage.Value && CombatTracker.LastDamageTime >= _pendingStartTime)
                {
                    reason = "damaged";
                }
                if (reason != null) Cancel(player, pending, reason, MessageHud.MessageType.TopLeft);
            }
            catch (Exception ex)
            {
                // Any exception drops the pending switch, so a broken tick cannot repeat on every
                // call.
                Reset();
                Log.Error("Switch tick failed: " + ex);
            }
        }

        private static void Cancel(Player player, GearShiftSwitchAction pending, string reason, MessageHud.MessageType messageType)
        {
            List<Player.MinorActionData> queue = ActionQueue(player);
            if (queue != null) queue.Remove(pending); // only ours
            Reset();
            Notifier.Show(Notifier.Localize("$gearshift_msg_cancelled", pending.DisplayName), messageType);
            Log.Debug("Switch cancelled: " + reason + ".");
        }

        // Editing a set changes its meaning, so a running switch is abandoned on the spot.
        public static void CancelForEdit()
        {
            GearShiftSwitchAction pending = _pending;
            if (pending == null) return;
            Player player = _pendingPlayer;
            if (player == null)
            {
                Reset();
                return;
            }
            Cancel(player, pending, "set edited", MessageHud.MessageType.Center);
        }

        /// <summary>
        /// Each slot appends " slotId=Outcome", then " prefab" when an item is wanted, then ";".
        /// </summary>
        private static string DescribeSlots(SwitchPlan plan)
        {
            var text = new System.Text.StringBuilder();
            for (int i = 0; i < plan.Slots.Count; i++)
            {
                PlannedSlot planned = plan.Slots[i];
                text.Append(' ').Append(planned.SlotId).Append('=').Append(planned.Outcome);
                if (planned.Wanted != null) text.Append(' ').Append(planned.Wanted.PrefabName);
                text.Append(';');
            }
            return text.ToString();
        }

        /// <summary>
        /// Never cleared, so each slot and prefab pair warns once per process.
        /// </summary>
        private static readonly HashSet<string> LoggedDoesNotFit =
            new HashSet<string>(StringComparer.Ordinal);

        private static void LogDoesNotFit(SwitchPlan plan)
        {
            for (int i = 0; i < plan.Slots.Count; i++)
            {
                PlannedSlot planned = plan.Slots[i];
                if (planned.Outcome != SlotOutcome.DoesNotFit || planned.Wanted == null) continue;
                // Same condition every switch press: tell this once.
                string key = planned.SlotId + "|" + planned.Wanted.PrefabName;
                if (LoggedDoesNotFit.Add(key))
                    Log.Warning("Item " + planned.Wanted.PrefabName + " no longer fits slot " + planned.SlotId + "; it is skipped.");
            }
        }
    }
}
