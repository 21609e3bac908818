namespace GearShift.Core
{
    /// <summary>Result of a slot-registration attempt.</summary>
    public enum RegistrationResult
    {
        /// <summary>The slot was admitted.</summary>
        Accepted,

        /// <summary>The slot id is not a dotted identifier ("vanilla.helmet"), or a vanilla registration names no vanilla slot.</summary>
        InvalidId,

        /// <summary>A slot that is not vanilla uses the reserved "vanilla." prefix.</summary>
        ReservedPrefix,

        /// <summary>The slot has no display-name token.</summary>
        InvalidToken,

        /// <summary>A slot with the same id is already registered.</summary>
        Duplicate,

        /// <summary>The registry is locked; no new slots are admitted.</summary>
        Locked,
    }

    /// <summary>Status of reading stored data.</summary>
    public enum ReadStatus
    {
        /// <summary>Nothing was stored.</summary>
        Empty,

        /// <summary>The data was read.</summary>
        Ok,

        /// <summary>The data was written by a newer version.</summary>
        Newer,

        /// <summary>The data could not be read.</summary>
        Corrupt,
    }

    /// <summary>What happens to one planned slot when a set is applied.</summary>
    public enum SlotOutcome
    {
        /// <summary>The slot is left as it is.</summary>
        Untouched,

        /// <summary>The wanted item is already worn in its slot.</summary>
        AlreadyWorn,

        /// <summary>The wanted item will be put on.</summary>
        Equip,

        /// <summary>No usable copy of the wanted item was found.</summary>
        Missing,

        /// <summary>A matching copy was found, but it is not usable.</summary>
        Refused,

        /// <summary>Copies of the wanted item exist, but none fits this slot.</summary>
        DoesNotFit,

        /// <summary>The cleared vanilla slot will be emptied (slot missing from the set).</summary>
        Unequip,
    }

    /// <summary>Overall kind of a switch, resolved in precedence order; the announcement matches it.</summary>
    public enum PlanKind
    {
        /// <summary>The set wants nothing in any active slot.</summary>
        EmptySet,

        /// <summary>Everything wanted is already worn; nothing to equip.</summary>
        AlreadyEquipped,

        /// <summary>Nothing of the set can be worn right now.</summary>
        NothingToEquip,

        /// <summary>One or more slots will move; the only kind that announces and equips.</summary>
        Switch,
    }
}
