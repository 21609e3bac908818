/*
 * Wraps a gear-set switch as a Player.MinorActionData, carrying the index of the target set and
 * the name to show for it.
 */
namespace GearShift
{
    internal sealed class GearShiftSwitchAction : Player.MinorActionData
    {
        public int TargetIndex { get; }
        public string DisplayName { get; }

        public GearShiftSwitchAction(int targetIndex, string displayName)
        {
            TargetIndex = targetIndex;
            DisplayName = displayName;
        }
    }
}
