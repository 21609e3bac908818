namespace GearShift.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Slot ids owned by vanilla itself. All of them live under <see cref="ReservedPrefix"/>.
    /// </summary>
    public static class VanillaSlotIds
    {
        /// <summary>Prefix shared by every vanilla slot id.</summary>
        public const string ReservedPrefix = "vanilla.";

        /// <summary>Armour — head.</summary>
        public const string Helmet = "vanilla.helmet";

        /// <summary>Armour — torso.</summary>
        public const string Chest = "vanilla.chest";

        /// <summary>Armour — legs.</summary>
        public const string Legs = "vanilla.legs";

        /// <summary>Armour — back.</summary>
        public const string Cape = "vanilla.cape";

        /// <summary>Utility.</summary>
        public const string Utility = "vanilla.utility";

        /// <summary>Trinket.</summary>
        public const string Trinket = "vanilla.trinket";

        /// <summary>Every vanilla slot.</summary>
        public static IReadOnlyList<string> All { get; } = new[]
        {
            Helmet,
            Chest,
            Legs,
            Cape,
            Utility,
            Trinket,
        };
    }
}
