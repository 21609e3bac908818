/*
 * Value-equality key for comparing remembered items with live ones. Equals, GetHashCode and the ==
 * operators all use the same four fields, with the name compared ordinally. That makes instances
 * usable as dictionary keys and in ItemMatcher's identity test.
 */
using System;

namespace GearShift.Core {
    /// <summary>
    /// Identity key for an inventory item, matched by (prefab name, quality, variant, crafter ID) — never a live instance
    /// handle. (position, durability, equip duration) are deliberately excluded from identity and carried on
    /// <see cref="ItemSnapshot"/>.
    /// </summary>
    public sealed class ItemRef : IEquatable<ItemRef> {
        public ItemRef(string prefabName, int quality, int variant, long crafterId) {
            // The non-empty name is an invariant that hashing relies on, because
            // StringComparer.Ordinal.GetHashCode throws on null.
            if (string.IsNullOrEmpty(prefabName)) {
                throw new ArgumentException("Prefab name cannot be null or empty.", "prefabName");
            }

            PrefabName = prefabName;
            Quality = quality;
            Variant = variant;
            CrafterId = crafterId;
        }

        public string PrefabName { get; }
        public int Quality { get; }
        public int Variant { get; }
        public long CrafterId { get; }

        public bool Equals(ItemRef other) {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(PrefabName, other.PrefabName, StringComparison.Ordinal)
                && Quality == other.Quality
                && Variant == other.Variant
                && CrafterId == other.CrafterId;
        }

        public override bool Equals(object obj) {
            return Equals(obj as ItemRef);
        }

        public override int GetHashCode() {
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing under
            // checked arithmetic. The multiply by 31 makes field order matter, so swapping the
            // Quality and Variant values changes the hash.
            unchecked {
                int hash = 17;
                hash = hash * 31 + StringComparer.Ordinal.GetHashCode(PrefabName);
                hash = hash * 31 + Quality.GetHashCode();
                hash = hash * 31 + Variant.GetHashCode();
                hash = hash * 31 + CrafterId.GetHashCode();
                return hash;
            }
        }

        public override string ToString() {
            // Readable text only; SetSerializer writes its own tab-separated form and does not use
            // this.
            return string.Format("{0} q{1} v{2} c{3}", PrefabName, Quality, Variant, CrafterId);
        }

        public static bool operator ==(ItemRef left, ItemRef right) {
            // The reference check makes two nulls equal, and a single null is unequal without
            // calling Equals on it.
            if (ReferenceEquals(left, right)) return true;
            if (left is null || right is null) return false;
            return left.Equals(right);
        }

        public static bool operator !=(ItemRef left, ItemRef right) {
            return !(left == right);
        }
    }
}
