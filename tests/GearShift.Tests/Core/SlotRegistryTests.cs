/*
 * Tests of the slot registry: sorted order, the reserved vanilla prefix, duplicates and the lock.
 */
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class SlotRegistryTests {
        [Fact]
        public void VanillaComesFirstInCanonicalOrderThenByOrderAndRegistration() {
            var registry = new SlotRegistry();
            registry.Register(new SlotDescriptor("x.late", "t", 5));
            registry.Register(new SlotDescriptor("x.b", "t", 1));
            registry.Register(new SlotDescriptor(VanillaSlotIds.Chest, "t", 99), isVanilla: true);
            registry.Register(new SlotDescriptor("x.a", "t", 1));
            registry.Register(new SlotDescriptor(VanillaSlotIds.Helmet, "t", 99), isVanilla: true);

            // x.b was registered before x.a with the same order, so it stays ahead of it.
            Assert.Equal(new[] { VanillaSlotIds.Helmet, VanillaSlotIds.Chest, "x.b", "x.a", "x.late" }, registry.SlotIds);
        }

        [Theory]
        [InlineData("vanilla.head", false, RegistrationResult.ReservedPrefix)]
        // Only the canonical vanilla ids may be registered as vanilla.
        [InlineData("vanilla.head", true, RegistrationResult.InvalidId)]
        [InlineData("ring", false, RegistrationResult.InvalidId)]
        public void RegisterRefusesIdsOutsideItsPrefixRules(string id, bool isVanilla, RegistrationResult expected) {
            var registry = new SlotRegistry();
            Assert.Equal(expected, registry.Register(new SlotDescriptor(id, "t", 0), isVanilla));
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

            Assert.Equal(RegistrationResult.Duplicate, registry.Register(new SlotDescriptor("mod.ring", "second", 0)));
            Assert.Equal("first", Assert.Single(registry.Slots).DisplayNameToken);
        }

        [Fact]
        public void LockedRegistryRefusesNewSlotsButKeepsServingOldOnes() {
            var registry = new SlotRegistry();
            registry.Register(new SlotDescriptor("mod.ring", "t", 0));
            registry.Lock();

            Assert.Equal(RegistrationResult.Locked, registry.Register(new SlotDescriptor("mod.belt", "t", 0)));
            Assert.False(registry.Contains("mod.belt"));
            Assert.True(registry.Contains("mod.ring"));
        }
    }
}
