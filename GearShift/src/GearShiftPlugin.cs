/*
 * Boots the mod. On load it creates the runtime config and wires config-change events to the set
 * store and the window. It then registers embedded translations and the standard slots, and
 * applies every Harmony patch in the assembly. Each frame it ticks the combat, input, equip,
 * window and key-hint components in that fixed order.
 */
using System;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using Jotunn.Managers;
using Jotunn.Utils;

namespace GearShift
{
    [BepInPlugin("com.Fenberia.GearShift", "GearShift", "1.0.0")]
    [BepInDependency(Jotunn.Main.ModGuid, BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.VersionCheckOnly, VersionStrictness.Minor)]
    [SynchronizationMode(AdminOnlyStrictness.Always)]
    public sealed class GearShiftPlugin : BaseUnityPlugin
    {
        private const string TranslationPrefix = "GearShift.Translations.";

        private void Awake()
        {
            Log.Init(Logger);
            Log.Info($"GearShift 1.0.0 loaded (Valheim {(global::Version.GetVersionString(false))}, Jotunn {BepInEx.Bootstrap.Chainloader.PluginInfos[Jotunn.Main.ModGuid].Metadata.Version})");

            // Must run before the event hooks below, because GearShiftRuntime.Config throws until
            // Init has stored a config.
            GearShiftRuntime.Init(new GearShiftConfig(Config));
            GearShiftRuntime.Config.SetCount.SettingChanged += (s, e) => OnSetCountChanged();
            // Key and switching-permission changes only mark the window for redraw, while the
            // position settings below reposition it directly.
            GearShiftRuntime.Config.CycleKey.SettingChanged += (s, e) => GearShiftWindow.MarkDirty();
            GearShiftRuntime.Config.WindowKey.SettingChanged += (s, e) => GearShiftWindow.MarkDirty();
            GearShiftRuntime.Config.AllowSwitching.SettingChanged += (s, e) => GearShiftWindow.MarkDirty();
            GearShiftRuntime.Config.WindowPositionX.SettingChanged += (s, e) => GearShiftWindow.ApplyPosition();
            GearShiftRuntime.Config.WindowPositionY.SettingChanged += (s, e) => GearShiftWindow.ApplyPosition();

            LoadTranslations();
            VanillaSlots.Register(GearShiftRuntime.Registry);

            // PatchAll applies every Harmony-annotated patch class in this assembly, so a new
            // patch class needs no extra registration here.
            new HarmonyLib.Harmony("com.Fenberia.GearShift").PatchAll(typeof(GearShiftPlugin).Assembly);
        }

        private void Update()
        {
            CombatTracker.Tick();
            InputController.Tick();
            EquipAdapter.Tick();
            GearShiftWindow.Tick();
            KeyHintInjector.Tick();
        }

        private static void OnSetCountChanged()
        {
            try
            {
                // The stored set list is resized only when the store is loaded and writable. The
                // window is marked dirty either way, and any exception is logged rather than
                // thrown back into the config event.
                if (PersistenceAdapter.IsLoaded && !PersistenceAdapter.Store.IsReadOnly)
                    PersistenceAdapter.Store.EnsureCount(GearShiftRuntime.Config.SetCount.Value);
                GearShiftWindow.MarkDirty();
            }
            catch (Exception e) { Log.Error("Set count change failed: " + e); }
        }

        private static void LoadTranslations()
        {
            foreach (string resource in typeof(GearShiftPlugin).Assembly.GetManifestResourceNames())
            {
                if (!resource.StartsWith(TranslationPrefix, StringComparison.Ordinal)) continue;
                if (!resource.EndsWith(".json", StringComparison.Ordinal)) continue;
                // Strips the prefix and the extension: for GearShift.Translations.English.json, 23
                // characters go from the front and 5 from the end, leaving English.
                string language = resource.Substring(TranslationPrefix.Length, resource.Length - TranslationPrefix.Length - ".json".Length);
                LoadLanguage(language);
            }
        }

        private static void LoadLanguage(string language)
        {
            using (Stream stream = typeof(GearShiftPlugin).Assembly.GetManifestResourceStream(TranslationPrefix + language + ".json"))
            {
                // A missing resource is logged and only this language is skipped.
                if (stream == null)
                {
                    Log.Error($"Embedded {language} translations are missing.");
                    return;
                }
                using (StreamReader reader = new StreamReader(stream))
                    LocalizationManager.Instance.GetLocalization().AddJsonFile(language, reader.ReadToEnd());
            }
        }
    }
}
