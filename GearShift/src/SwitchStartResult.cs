/*
 * What EquipAdapter.TryStart did with a request to switch sets; InputController keeps or drops its
 * cycle-skip memory by it.
 */
namespace GearShift
{
    internal enum SwitchStartResult
    {
        /// <summary>A switch action was queued.</summary>
        Started,

        /// <summary>Another switch is already running.</summary>
        Busy,

        /// <summary>Refused: no usable set, the player can't switch now, or another action is queued.</summary>
        Blocked,

        /// <summary>Everything of the set is already worn; the set was made active.</summary>
        AlreadyEquipped,

        /// <summary>Nothing of the set can be put on.</summary>
        NothingToEquip,
    }
}
