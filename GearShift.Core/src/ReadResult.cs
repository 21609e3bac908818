/*
 * Immutable carrier built only by SetSerializer.Read through the internal constructor. The
 * defaults of 0 and null fit the Empty path, Corrupt passes 0 and a message, and Ok and Newer pass
 * the parsed version.
 */
namespace GearShift.Core {
    /// <summary>
    /// Outcome of deserializing a persisted set-state string. <see cref="Status"/> is the single authoritative
    /// branch point; <see cref="Store"/> is always non-null (empty on <see cref="ReadStatus.Empty"/> or
    /// <see cref="ReadStatus.Corrupt"/>, a read-only store on <see cref="ReadStatus.Newer"/>); <see cref="Version"/>
    /// is the blob's self-reported version when one was readable, else 0; <see cref="Error"/> carries the
    /// line-tagged message for <see cref="ReadStatus.Corrupt"/> and stays null otherwise.
    /// </summary>
    public sealed class ReadResult {
        internal ReadResult(ReadStatus status, SetStore store, int version = 0, string error = null) {
            Status = status;
            Store = store;
            Version = version;
            Error = error;
        }

        public ReadStatus Status { get; }
        public SetStore Store { get; }
        public int Version { get; }
        public string Error { get; }
    }
}
