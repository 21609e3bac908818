/*
 * Tests of the slot registry: sorted order, the reserved vanilla prefix, duplicates and the lock.
 */
using System.Collections.Generic;
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    /// <summary>
    /// Each test builds its own SlotRegistry, so registration order and the lock never carry over
    /// between tests.
    /// </summary>
    public class SlotRegistryTests {
        [Fact]
        public void VanillaComesFirstInCanonicalOrderThenByOrderAndRegistration() {
            var registry = new SlotRegistry();
            // Vanilla slots lead whatever Order they carry: Helmet, registered last with order 9,
            // comes before Chest with order -1, and both come before the modded slots.
            var expected = new List<string> { VanillaSlotIds.Helmet, VanillaSlotIds.Chest };
            registry.Register(new SlotDescriptor("x.late", "t", 5));
            registry.Register(new SlotDescriptor(VanillaSlotIds.Chest, "t", -1), isVanilla: true);
            // Enough equal orders that an unstable sort would shuffle them without the registration tiebreak.
            for (int i = 20; i > 0; i--) {
                // The ids are registered from x.s20 down to x.s1, so sorting by id would reverse
                // them; the expected list keeps registration order instead.
                registry.Register(new SlotDescriptor("x.s" + i, "t", 1));
                expected.Add("x.s" + i);
            }
            registry.Register(new SlotDescriptor(VanillaSlotIds.Helmet, "t", 9), isVanilla: true);
            // x.late was registered first but comes last, because its order of 5 is above the
            // others' order of 1.
            expected.Add("x.late");

            Assert.Equal(expected, registry.SlotIds);
        }

        [Theory]
        [InlineData("vanilla.head", false, RegistrationResult.ReservedPrefix)]
        // Only the canonical vanilla ids may be registered as vanilla.
        [InlineData("vanilla.head", true, RegistrationResult.InvalidId)]
        [InlineData("ring", false, RegistrationResult.InvalidId)]
        public void RegisterRefusesIdsOutsideItsPrefixRules(string id, bool isVanilla, RegistrationResult expected) {
            var registry = new SlotRegistry();
            Assert.Equal(expected, registry.Register(new SlotDescriptor(id, "t", 0), isVanilla));
            // A refused registration adds nothing, so the id stays unknown afterwards.
            Assert.False(registry.Contains(id));
        }

        [Fact]
        public void EmptyDisplayTokenIsRefused() {
            Assert.Equal(RegistrationResult.InvalidToken, new SlotRegistry().Register(new SlotDescriptor("mod.ring", "", 0)));
        }

        [Fact]
        public void DuplicateIdIsRefusedAndTheFirstStays() {
            var registry = new SlotRegistry();
            registry.Register(new SlotDescriptor("mod.ring", "first", 0));

            // The second registration is refused, and Slots still holds a single descriptor, the
            // first one with its own token.
            Assert.Equal(RegistrationResult.Duplicate, registry.Register(new SlotDescriptor("mod.ring", "second", 0)));
            Assert.Equal("first", Assert.Single(registry.Slots).DisplayNameToken);
        }

        [Fact]
        public void LockedRegistryRefusesNewSlotsButKeepsServingOldOnes() {
            var registry = new SlotRegistry();
            registry.Register(new SlotDescriptor("mod.ring", "t", 0));
            // After Lock, Register answers Locked instead of adding the slot, while slots
            // registered earlier can still be looked up.
            registry.Lock();

            Assert.Equal(RegistrationResult.Locked, registry.Register(new SlotDescriptor("mod.belt", "t", 0)));
            Assert.False(registry.Contains("mod.belt"));
            Assert.True(registry.Contains("mod.ring"));
        }
    }
}
