/*
 * The slot API as another mod uses it: a slot registered before the first spawn takes part in
 * planning, capturing and switching through its own callbacks, a late or incomplete one is turned
 * away with its reason logged, and finished switches are announced.
 */
using System;
using System.IO;
using HostStubs;
using UnityEngine;
using Xunit;

namespace GearShift.Tests.Plugin
{
    [Collection("Host")]
    public sealed class ApiTests
    {
        [Fact]
        public void ARegisteredSlotIsCapturedAndEquippedThroughItsCallbacks()
        {
            // Other mods reach the API from their own assemblies.
            Assert.True(typeof(GearShiftApi).IsPublic && typeof(GearShiftSlot).IsPublic);
            Player player = Host.Spawn();
            ItemDrop.ItemData sword = Host.Give(player, "SwordBronze");
            Host.Wear(player, "HelmetLeather");
            TestSlot.Worn = sword;
            int completed = 0;
            Action<string> faulty = name => throw new InvalidOperationException();
            Action<string> onCompleted = name => completed++;
            GearShiftApi.SwitchCompleted += faulty;
            GearShiftApi.SwitchCompleted += onCompleted;
            try
            {
                GameHost.RunFrame(KeyCode.J);
                Host.ClickWindowButton("Set 1");
                Host.ClickWindowButton("Copy equipped");
                Assert.Equal("SwordBronze", Host.Store.Sets[0].Get(TestSlot.Id).PrefabName);

                TestSlot.Worn = null;
                GameHost.RunFrame(KeyCode.H);
                GameHost.RunFor(0.6f);

                Assert.Same(sword, TestSlot.Worn);
                Assert.Equal(1, TestSlot.Equips);
                Assert.Equal(1, completed);
                GameHost.RunFrame(KeyCode.H);
                Assert.Equal(1, completed);
            }
            finally
            {
                GearShiftApi.SwitchCompleted -= faulty;
                GearShiftApi.SwitchCompleted -= onCompleted;
            }
        }

        [Fact]
        public void ARejectedRegistrationSaysWhy()
        {
            // The first spawn has locked the slots.
            Host.Spawn();
            TextWriter console = System.Console.Out;
            var log = new StringWriter();
            System.Console.SetOut(log);
            try
            {
                Assert.False(GearShiftApi.RegisterSlot(new GearShiftSlot { Id = "testmod.shield" }));
                Assert.False(GearShiftApi.RegisterSlot(new GearShiftSlot
                {
                    Id = "testmod.late", DisplayNameToken = "$late", Accepts = i => true, GetEquipped = p => null, Equip = (p, i) => true,
                }));
            }
            finally
            {
                System.Console.SetOut(console);
            }
            Assert.Contains("API slot testmod.shield rejected: missing required field or callback.", log.ToString());
            Assert.Contains("API slot testmod.late rejected: Locked.", log.ToString());
        }
    }
}
