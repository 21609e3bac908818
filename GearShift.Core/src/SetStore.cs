/*
 * Owns the list of sets and the active index, and enforces the edit rules. Every public mutator
 * first returns early on a read-only store, then checks the index against the current set count,
 * and the slot-editing methods also check SlotIdRules. SetSerializer fills a store through the
 * internal AddLoadedSet and SetActiveUnchecked, which skip those checks.
 */
using System;
using System.Collections.Generic;

namespace GearShift.Core {
    /// <summary>
    /// Pure state container for the loadout sets: an ordered list of up to <see cref="MaxSets"/> <see cref="LoadoutSet"/>s,
    /// each a named map of remembered items keyed by slot ID, plus the active index. Renaming (<see cref="Rename"/>) keeps a
    /// set's stored entries.
    ///
    /// <see cref="SetEntry"/>/<see cref="ClearEntry"/>/<see cref="ClearSet"/> are the normal editing API and never touch
    /// <see cref="ActiveIndex"/>; loading uses <see cref="AddLoadedSet"/>/<see cref="SetActiveUnchecked"/> instead. A read-only
    /// store (the shape handed back for a newer-version blob) no-ops every mutation (<see cref="IsReadOnly"/>).
    /// </summary>
    public sealed class SetStore {
        /// <summary>Upper bound on stored sets.</summary>
        public const int MaxSets = 5;

        /// <summary>
        /// This class only adds sets and never removes or reorders them, so once an index exists it
        /// keeps pointing at the same set.
        /// </summary>
        private readonly List<LoadoutSet> _sets = new List<LoadoutSet>();

        public SetStore() {
            IsReadOnly = false;
            // Both constructors set -1 explicitly so ActiveIndex never starts at the default 0,
            // which would name a set that may not exist.
            ActiveIndex = -1;
        }

        private SetStore(bool isReadOnly) {
            IsReadOnly = isReadOnly;
            ActiveIndex = -1;
        }

        /// <summary>A store that no-ops every mutation (<see cref="IsReadOnly"/> true); <see cref="SetSerializer.Read"/> hands one back for a newer-version blob.</summary>
        public static SetStore CreateReadOnly() {
            return new SetStore(true);
        }

        /// <summary>True for a store whose every mutator silently no-ops — see <see cref="CreateReadOnly"/>.</summary>
        public bool IsReadOnly { get; }
        public IReadOnlyList<LoadoutSet> Sets => _sets;
        /// <summary>Index into <see cref="Sets"/> of the currently-active set, or <c>-1</c> when none is — see <see cref="SetActive"/>.</summary>
        public int ActiveIndex { get; private set; }

        /// <summary>
        /// Grows (never shrinks, never touches an existing set) the store to at least <paramref name="count"/> sets by adding
        /// empty ones. Clamped to <see cref="MaxSets"/>; no-op on a read-only store.
        /// </summary>
        public void EnsureCount(int count) {
            if (IsReadOnly) return;

            // Example: with 2 sets, EnsureCount(4) adds two empty-named sets, EnsureCount(9) stops
            // at 5, and a zero or negative count adds nothing.
            int target = Math.Min(count, MaxSets);
            while (_sets.Count < target) _sets.Add(new LoadoutSet(string.Empty));
        }

        /// <summary>Renames the set at <paramref name="index"/> — no-op on a read-only store or an out-of-range index; the name normalizes via <see cref="SetNameRules"/>.</summary>
        public bool Rename(int index, string name) {
            if (IsReadOnly) return false;
            if (index < 0 || index >= _sets.Count) return false;
            _sets[index].SetName(name);
            return true;
        }

        /// <summary>
        /// Stores <paramref name="item"/> under <paramref name="slotId"/> in the set at <paramref name="index"/> — no-op (false) on a
        /// read-only store, an out-of-range index, or an invalid slot ID. Throws for a null item. Never touches <see cref="ActiveIndex"/>.
        /// </summary>
        public bool SetEntry(int index, string slotId, ItemRef item) {
            // The null check comes before the read-only check, so a null item throws even on a
            // read-only store.
            if (item == null) throw new ArgumentNullException("item");
            if (IsReadOnly) return false;
            if (index < 0 || index >= _sets.Count) return false;
            // Slot IDs are validated here rather than in LoadoutSet, so entries added through this
            // method always have a dot-form ID. For example, a.b is accepted and a plain word is
            // refused.
            if (!SlotIdRules.IsValid(slotId)) return false;
            _sets[index].SetEntry(slotId, item);
            return true;
        }

        /// <summary>
        /// Removes the entry stored under <paramref name="slotId"/> from the set at <paramref name="index"/>, reporting whether one
        /// was actually there to remove. No-op (false) on a read-only store, an out-of-range index, or an invalid slot ID —
        /// same validity rule as <see cref="SetEntry"/>, and like it never touches <see cref="ActiveIndex"/>.
        /// </summary>
        public bool ClearEntry(int index, string slotId) {
            if (IsReadOnly) return false;
            if (index < 0 || index >= _sets.Count) return false;
            if (!SlotIdRules.IsValid(slotId)) return false;
            return _sets[index].RemoveEntry(slotId);
        }

        /// <summary>
        /// Clears every entry of the set at <paramref name="index"/> across <paramref name="slotIds"/> (null IDs are skipped).
        /// Never touches <see cref="ActiveIndex"/> — see <see cref="SetEntry"/>.
        /// </summary>
        public bool ClearSet(int index, IEnumerable<string> slotIds) {
            if (IsReadOnly) return false;
            if (index < 0 || index >= _sets.Count) return false;

            // Unlike SetEntry, this method does not validate IDs. Null IDs are skipped, invalid
            // ones simply match nothing, and a null list clears nothing but still returns true.
            if (slotIds != null) {
                foreach (string slotId in slotIds) {
                    if (slotId == null) continue;
                    _sets[index].RemoveEntry(slotId);
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the active set to <paramref name="index"/> (or <c>-1</c> for "none") and returns true, or returns false (and leaves
        /// <see cref="ActiveIndex"/> untouched) on a read-only store or an out-of-range index. An empty library has no valid
        /// index, so <c>SetActive(0)</c> on one returns false.
        /// </summary>
        public bool SetActive(int index) {
            if (IsReadOnly) return false;
            // -1 is allowed even with no sets, so clearing the active set always works on a
            // writable store. Any other value must name an existing set.
            if (index != -1 && (index < 0 || index >= _sets.Count)) return false;
            ActiveIndex = index;
            return true;
        }

        /// <summary>
        /// Skips both the read-only and MaxSets checks, so callers must enforce the limits
        /// themselves, as SetSerializer.Read does before each call.
        /// </summary>
        internal LoadoutSet AddLoadedSet(string name) {
            LoadoutSet set = new LoadoutSet(name);
            _sets.Add(set);
            return set;
        }

        /// <summary>
        /// No range check; the caller must pass -1 or an index that exists in Sets.
        /// </summary>
        internal void SetActiveUnchecked(int index) {
            ActiveIndex = index;
        }
    }
}
