/*
 * Immutable description of one slot that SlotRegistry stores and sorts. The constructor only
 * rejects nulls and leaves ID syntax and empty tokens to SlotRegistry.Register.
 */
using System;

namespace GearShift.Core {
    /// <summary>
    /// A vocabulary entry's identity: stable dot-form id, display-name token,
    /// and an order hint (tiebreak among equal orders = registration sequence).
    /// </summary>
    public sealed class SlotDescriptor {
        public SlotDescriptor(string id, string displayNameToken, int order) {
            Id = id ?? throw new ArgumentNullException("id");
            DisplayNameToken = displayNameToken ?? throw new ArgumentNullException("displayNameToken");
            Order = order;
        }

        public string Id { get; }
        public string DisplayNameToken { get; }
        public int Order { get; }
    }
}
