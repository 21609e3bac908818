/*
 * Collects slot descriptors during setup and then serves them in display order. Register runs its
 * checks in a fixed order and records each accepted slot in a hash set for lookups and in a list
 * that keeps registration order. Lock freezes further registration. Slots rebuilds the sorted list
 * on every read, and SlotIds derives from it.
 */
using System;
using System.Collections.Generic;

namespace GearShift.Core {
    /// <summary>
    /// Slot vocabulary: registration, lock, lookup and sorted views.
    /// Sorted: vanilla first (canonical vanilla order), then extensions by (order, registration
    /// sequence). Registrations after Lock fail softly with <see cref="RegistrationResult.Locked"/>.
    /// </summary>
    public sealed class SlotRegistry {
        /// <summary>
        /// _registeredIds answers Contains and duplicate checks quickly, while _entries keeps the
        /// same slots in registration order with their vanilla flag and sequence.
        /// </summary>
        private readonly HashSet<string> _registeredIds = new HashSet<string>(StringComparer.Ordinal);
        private readonly List<SlotEntry> _entries = new List<SlotEntry>();
        /// <summary>
        /// Increments only on accepted registrations, so sequence numbers are unique and follow
        /// acceptance order.
        /// </summary>
        private int _sequenceCounter;
        public bool IsLocked { get; private set; }

        /// <summary>
        /// Attempt to register a slot. `isVanilla` reserves the `vanilla.*` prefix: only vanilla registrations may carry it.
        /// Returns an outcome; any non-Accepted result is a soft failure. Throws only for a null slot.
        /// </summary>
        public RegistrationResult Register(SlotDescriptor slot, bool isVanilla = false) {
            if (slot == null) throw new ArgumentNullException("slot");
            if (IsLocked) return RegistrationResult.Locked;
            if (!SlotIdRules.IsValid(slot.Id)) return RegistrationResult.InvalidId;
            // A vanilla registration must use an ID from VanillaSlotIds.All; any other ID is
            // reported as InvalidId, not ReservedPrefix.
            if (isVanilla && !IsVanillaSlotId(slot.Id)) return RegistrationResult.InvalidId;
            // Example: a non-vanilla registration of vanilla.head is refused with ReservedPrefix,
            // even if that ID is not in the canonical list.
            if (!isVanilla && slot.Id.StartsWith(VanillaSlotIds.ReservedPrefix, StringComparison.Ordinal)) return RegistrationResult.ReservedPrefix;
            if (string.IsNullOrEmpty(slot.DisplayNameToken)) return RegistrationResult.InvalidToken;
            // The duplicate check comes last, so a duplicate ID that also fails an earlier check
            // reports that earlier failure.
            if (_registeredIds.Contains(slot.Id)) return RegistrationResult.Duplicate;

            _registeredIds.Add(slot.Id);
            _entries.Add(new SlotEntry(slot, isVanilla, _sequenceCounter++));
            return RegistrationResult.Accepted;
        }

        /// <summary>
        /// Nothing in this class unlocks the registry again; Contains and the sorted views keep
        /// working after Lock.
        /// </summary>
        public void Lock() => IsLocked = true;
        public bool Contains(string slotId) => slotId != null && _registeredIds.Contains(slotId);

        /// <summary>
        /// All registered slots, sorted: vanilla (in canonical vanilla order) first,
        /// then extensions by (order hint, registration sequence).
        /// </summary>
        public IReadOnlyList<SlotDescriptor> Slots {
            get {
                List<SlotDescriptor> sorted = new List<SlotDescriptor>(_entries.Count);

                // Vanilla first: lookup in the canonical sequence.
                for (int i = 0; i < VanillaSlotIds.All.Count; i++) {
                    string vanillaId = VanillaSlotIds.All[i];
                    for (int j = 0; j < _entries.Count; j++) {
                        if (_entries[j].IsVanilla &&
                            string.Equals(_entries[j].Descriptor.Id, vanillaId, StringComparison.Ordinal)) {
                            sorted.Add(_entries[j].Descriptor);
                            break;
                        }
                    }
                }

                // Then extensions sorted by order then registration sequence.
                List<SlotEntry> extensions = new List<SlotEntry>();
                for (int i = 0; i < _entries.Count; i++) {
                    if (!_entries[i].IsVanilla) extensions.Add(_entries[i]);
                }
                // List.Sort is not stable, but Sequence is unique per entry, so equal order hints
                // still sort by registration order with a fixed result.
                extensions.Sort((a, b) => {
                    int orderCompare = a.Descriptor.Order.CompareTo(b.Descriptor.Order);
                    if (orderCompare != 0) return orderCompare;
                    return a.Sequence.CompareTo(b.Sequence);
                });

                for (int i = 0; i < extensions.Count; i++) sorted.Add(extensions[i].Descriptor);
                return sorted;
            }
        }

        /// <summary>
        /// Sorted slot IDs, in the same order as <see cref="Slots"/>.
        /// </summary>
        public IReadOnlyList<string> SlotIds {
            get {
                // Reuses Slots so the IDs follow exactly the same order; each access builds a new
                // array.
                IReadOnlyList<SlotDescriptor> sorted = Slots;
                string[] ids = new string[sorted.Count];
                for (int i = 0; i < sorted.Count; i++) ids[i] = sorted[i].Id;
                return ids;
            }
        }

        private static bool IsVanillaSlotId(string id) {
            for (int i = 0; i < VanillaSlotIds.All.Count; i++) {
                if (string.Equals(VanillaSlotIds.All[i], id, StringComparison.Ordinal)) return true;
            }
            return false;
        }

        private sealed class SlotEntry {
            public SlotEntry(SlotDescriptor descriptor, bool isVanilla, int sequence) {
                Descriptor = descriptor;
                IsVanilla = isVanilla;
                Sequence = sequence;
            }

            public SlotDescriptor Descriptor { get; }
            public bool IsVanilla { get; }
            public int Sequence { get; }
        }
    }
}
