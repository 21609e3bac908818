/*
 * Adds a window-key hint and a next-set hint to the game's key hint bars, and keeps them in step
 * with config, language and screen space. Tick is the only entry point. When it sees a new
 * KeyHints instance, it clears its state and clones an existing single-key entry into the
 * "Keyboard" child of the inventory, inventory-with-container and combat bars, recording each
 * success as a Bar. Every later call shows or hides the clones by config, rewrites their texts
 * only when the language or a binding changed, and at most every half second scales each bar down
 * to fit its parent frame, restoring the saved layout once it fits again. Any exception stops all
 * further work.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GearShift
{
    /// <summary>
    /// Adds GearShift's key indicators to the vanilla hint bars at bottom right of the HUD.
    /// KeyHints exposes no hook for that, so the bars are cloned from their own children.
    /// </summary>
    internal static class KeyHintInjector
    {
        /// <summary>Name of the window key entry, added to the inventory bars only.</summary>
        private const string SetsEntryName = "GearShiftSets";
        /// <summary>Name of the next-set entry, added to every bar.</summary>
        private const string NextSetEntryName = "GearShiftNextSet";

        /// <summary>How often the bars are fitted to their frames.</summary>
        private const float FitIntervalSeconds = 0.5f;

        /// <summary>The smallest scale a bar is shrunk to.</summary>
        private const float MinFitScale = 0.6f;

        /// <summary>Scale changes below this are ignored.</summary>
        private const float ScaleEpsilon = 0.001f;

        /// <summary>KeyHints handles only mouse0, "Key" and return, so the keys GearShift ships need names.</summary>
        private static readonly Dictionary<KeyCode, string> KeyTokens = new Dictionary<KeyCode, string>
        {
            { KeyCode.Mouse0, "$button_mouse0" },
            { KeyCode.Mouse1, "$button_mouse1" },
            { KeyCode.Mouse2, "$button_mouse2" },
            { KeyCode.Space, "$button_space" },
            { KeyCode.Return, "$button_return" },
            { KeyCode.LeftShift, "$button_lshift" },
            { KeyCode.RightShift, "$button_rshift" },
            { KeyCode.LeftAlt, "$button_lalt" },
            { KeyCode.RightAlt, "$button_ralt" },
            { KeyCode.LeftControl, "$button_lctrl" },
            { KeyCode.RightControl, "$button_rctrl" },
        };

        /// <summary>
        /// One record per successfully injected bar. Reset clears it when the HUD changes, and
        /// Refresh drops a record once its bar or next-set entry is destroyed.
        /// </summary>
        private static readonly List<Bar> Bars = new List<Bar>();

        /// <summary>
        /// The HUD instance that the records in Bars belong to. Tick compares it by reference to
        /// notice a replacement HUD.
        /// </summary>
        private static KeyHints _injectedInto;
        /// <summary>
        /// Set after the first exception in Tick. Reset never clears it, so injection stays off for
        /// the rest of the session.
        /// </summary>
        private static bool _broken;
        /// <summary>
        /// While false, RefreshTexts writes every label even when the language and keys match the
        /// cached values. This is how bars injected after Reset get their first texts.
        /// </summary>
        private static bool _textsWritten;
        /// <summary>
        /// The language and keys last written to the labels. RefreshTexts compares them on each
        /// call to skip rewriting unchanged texts.
        /// </summary>
        private static string _lastLanguage;
        private static KeyCode _lastWindowKey;
        private static KeyCode _lastCycleKey;
        /// <summary>
        /// Unscaled time before which FitBars does nothing. Reset sets it to zero so a fresh HUD is
        /// fitted on its first refresh.
        /// </summary>
        private static float _nextFitTime;

        /// <summary>Injects into a new HUD and keeps the hints current.</summary>
        public static void Tick()
        {
            // Everything runs inside one try block so that a failure in cloning, text or layout
            // code is logged once and then disables the injector, instead of throwing on every
            // call.
            try
            {
                if (_broken)
                {
                    return;
                }

                // KeyHints.instance is null while no HUD exists, for example before a world is
                // loaded.
                KeyHints current = KeyHints.instance;
                if (current == null)
                {
                    // The HUD is gone; forget its bars.
                    if (Bars.Count > 0)
                    {
                        Reset();
                    }

                    _injectedInto = null;
                    return;
                }

                // A different instance means the HUD was rebuilt. The old records point at
                // destroyed objects, so they are dropped before injecting into the new bars.
                if (!ReferenceEquals(current, _injectedInto))
                {
                    // A new HUD: the old bars went with the old one.
                    Reset();
                    _injectedInto = current;
                    Inject(current);
                }

                // Refresh also runs right after Inject, so new entries get their visibility, texts
                // and fit on the same call.
                Refresh();
            }
            catch (Exception exception)
            {
                Log.Error("Key hint injection failed: " + exception);
                _broken = true;
            }
        }

        /// <summary>
        /// Only the records and caches are cleared. The cloned objects are not destroyed here
        /// because they live under the old HUD. Setting the cached keys to None together with
        /// _textsWritten false forces a full text write for the new bars.
        /// </summary>
        private static void Reset()
        {
            Bars.Clear();
            _textsWritten = false;
            _lastLanguage = null;
            _lastWindowKey = KeyCode.None;
            _lastCycleKey = KeyCode.None;
            _nextFitTime = 0f;
        }

        /// <summary>
        /// The two inventory bars receive both entries, while the combat bar receives only the
        /// next-set entry, so its Bar.Sets stays null.
        /// </summary>
        private static void Inject(KeyHints hints)
        {
            InjectBar(hints.m_inventoryHints, includeSets: true);
            InjectBar(hints.m_inventoryWithContainerHints, includeSets: true);

            // The combat bar carries the next-set hint only.
            InjectBar(hints.m_combatHints, includeSets: false);
        }

        /// <summary>
        /// Only the child named "Keyboard" is changed. A bar without it, or without a usable
        /// template, is skipped and not recorded, so the rest of the code never sees it. A bar is
        /// recorded only when every entry it needs was cloned. If the next-set clone fails, the
        /// sets clone made just before it is destroyed, which leaves no half-injected bar behind.
        /// </summary>
        private static void InjectBar(GameObject bar, bool includeSets)
        {
            if (bar == null)
            {
                return;
            }

            RectTransform mode = bar.transform.Find("Keyboard") as RectTransform;
            if (mode == null)
            {
                return;
            }

            // The template is taken from the bar's own children, so the clones inherit its fonts,
            // padding and layout components.
            Transform template = FindTemplate(mode);
            if (template == null)
            {
                Log.Debug("Key hint bar " + bar.name + " skipped: no single-key entry");
                return;
            }

            Entry setsEntry = null;
            if (includeSets)
            {
                setsEntry = CloneEntry(template, mode, SetsEntryName);
                if (setsEntry == null)
                {
                    return;
                }
            }

            // A null result means CloneEntry has already destroyed its own clone.
            Entry nextSet = CloneEntry(template, mode, NextSetEntryName);
            if (nextSet == null)
            {
                if (setsEntry != null)
                {
                    UnityEngine.Object.Destroy(setsEntry.Root.gameObject);
                }

                return;
            }

            Bars.Add(new Bar(bar, mode, setsEntry, nextSet));
            Log.Debug("Added key hints to " + bar.name);
        }

        /// <summary>
        /// Scans the children in order and returns the first one with exactly one "Key" label and
        /// at least one "Text" label, counting inactive labels as well. For example, a child with
        /// two "Key" labels (a key combination) is skipped. Excluding our own entry names keeps a
        /// clone from being chosen as a template if this runs on a bar that already holds one.
        /// </summary>
        private static Transform FindTemplate(RectTransform mode)
        {
            for (int index = 0; index < mode.childCount; index++)
            {
                Transform child = mode.GetChild(index);
                string childName = child.name;

                // Our own entries are never used as a template.
                if (childName == SetsEntryName || childName == NextSetEntryName)
                {
                    continue;
                }

                TMP_Text[] labels = child.GetComponentsInChildren<TMP_Text>(true);
                int keys = 0;
                int texts = 0;
                for (int l = 0; l < labels.Length; l++)
                {
                    string name = labels[l].gameObject.name;
                    if (name == "Key")
                    {
                        keys++;
                    }
                    else if (name == "Text")
                    {
                        texts++;
                    }
                }

                // A single-key entry has exactly one "Key" and at least one "Text".
                if (keys == 1 && texts >= 1)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Instantiates the template under its parent so copies of the padding and layout come free,
        /// then finds the two labels.
        /// </summary>
        private static Entry CloneEntry(Transform template, RectTransform mode, string entryName)
        {
            // Instantiating under the same parent appends the clone as the last sibling. Because
            // the sets entry is cloned first, the next-set hint ends up last in the bar.
            GameObject clone = UnityEngine.Object.Instantiate(template.gameObject, mode);
            clone.name = entryName;
            // The template may be inactive. Refresh sets the real visibility later.
            clone.SetActive(true);

            TMP_Text text = null;
            TMP_Text key = null;
            // The last "Key" label and the first "Text" label found are used. For a template
            // chosen by FindTemplate, there is only one "Key" label.
            foreach (TMP_Text label in clone.GetComponentsInChildren<TMP_Text>(true))
            {
                string name = label.gameObject.name;
                if (name == "Key")
                {
                    key = label;
                }
                else if (name == "Text" && text == null)
                {
                    text = label;
                }
            }

            // Without both labels there is nothing to write to, so the clone is removed and the
            // caller abandons the bar.
            if (text == null || key == null)
            {
                UnityEngine.Object.Destroy(clone);
                return null;
            }

            // The template's fixed text width would not suit the new label, so it is cleared.
            LayoutElement fixedWidth = text.GetComponent<LayoutElement>();
            if (fixedWidth == null)
            {
                // The layout element may sit on the child named "Text" rather than on the label.
                Transform named = clone.transform.Find("Text");
                if (named != null)
                {
                    fixedWidth = named.GetComponent<LayoutElement>();
                }
            }

            if (fixedWidth != null)
            {
                // In a Unity LayoutElement, a negative preferred width means "not set", so the
                // label's width comes from its own text instead of the template's.
                fixedWidth.preferredWidth = -1f;
            }

            return new Entry(clone.transform, text, key);
        }

        /// <summary>
        /// Reads the config on every call, so a rebinding or a switching toggle takes effect on the
        /// next tick without any event.
        /// </summary>
        private static void Refresh()
        {
            if (Bars.Count == 0)
            {
                return;
            }

            GearShiftConfig config = GearShiftRuntime.Config;
            KeyCode windowKey = config.WindowKey.Value;
            KeyCode cycleKey = config.CycleKey.Value;

            // An unbound key hides its hint; the next-set hint also needs switching to be allowed.
            bool showSets = windowKey != KeyCode.None;
            bool showNext = cycleKey != KeyCode.None && config.AllowSwitching.Value;

            // Iterating backwards lets RemoveAt drop a dead record without skipping the one after
            // it.
            for (int index = Bars.Count - 1; index >= 0; index--)
            {
                Bar bar = Bars[index];
                // A destroyed Unity object compares equal to null. A missing next-set entry
                // discards the whole record, but a missing sets entry only clears Bar.Sets and
                // keeps the bar.
                if (bar.Object == null || bar.Mode == null || !IsAlive(bar.NextSet))
                {
                    // The bar or its entry was destroyed.
                    Bars.RemoveAt(index);
                    continue;
                }

                if (bar.Sets != null)
                {
                    if (!IsAlive(bar.Sets))
                    {
                        bar.Sets = null;
                    }
                    else
                    {
                        SetActiveIfChanged(bar.Sets, showSets);
                    }
                }

                SetActiveIfChanged(bar.NextSet, showNext);
            }

            // If every record was just removed, there is nothing left to write or fit.
            if (Bars.Count == 0)
            {
                return;
            }

            // Texts are written before fitting so that the measured preferred width includes the
            // current labels.
            RefreshTexts(windowKey, cycleKey);
            FitBars();
        }

        /// <summary>
        /// An entry is usable only while its root and both labels still exist.
        /// </summary>
        private static bool IsAlive(Entry entry)
        {
            return entry.Root != null && entry.Label != null && entry.Key != null;
        }

        /// <summary>
        /// This runs on every tick, so SetActive is called only when the state actually differs.
        /// </summary>
        private static void SetActiveIfChanged(Entry entry, bool active)
        {
            GameObject obj = entry.Root.gameObject;
            if (obj.activeSelf != active)
            {
                obj.SetActive(active);
            }
        }

        /// <summary>
        /// The two hint types are tracked separately. A language change rewrites both, while a
        /// changed window key or cycle key rewrites only its own entries. For example, if only the
        /// cycle key changes, the sets labels are left untouched. Labels are written even on hidden
        /// entries, so they are already correct when shown. The caches are updated only after
        /// writing, and nothing is written before Localization exists.
        /// </summary>
        private static void RefreshTexts(KeyCode windowKey, KeyCode cycleKey)
        {
            // Without localization the texts wait for a later frame.
            if (Localization.instance == null)
            {
                return;
            }

            string language = Localization.instance.GetSelectedLanguage();
            // The comparison is ordinal, so any difference in the language string counts as a
            // change.
            bool languageChanged = !_textsWritten || !string.Equals(language, _lastLanguage, StringComparison.Ordinal);
            bool bindingChanged = languageChanged || windowKey != _lastWindowKey;
            bool cycleChanged = languageChanged || cycleKey != _lastCycleKey;
            if (!bindingChanged && !cycleChanged)
            {
                return;
            }

            if (bindingChanged)
            {
                // The label and key name are computed once and shared by every bar.
                string label = Notifier.Localize("$gearshift_hint_sets");
                string keyName = DescribeKey(windowKey);
                for (int index = 0; index < Bars.Count; index++)
                {
                    Entry entry = Bars[index].Sets;
                    if (entry != null)
                    {
                        entry.Label.text = label;
                        entry.Key.text = keyName;
                    }
                }
            }

            if (cycleChanged)
            {
                string label = Notifier.Localize("$gearshift_hint_next_set");
                string keyName = DescribeKey(cycleKey);
                for (int index = 0; index < Bars.Count; index++)
                {
                    Entry entry = Bars[index].NextSet;
                    entry.Label.text = label;
                    entry.Key.text = keyName;
                }
            }

            // The caches are stored after both loops, so a language change that rewrote both
            // entries leaves all three caches matching what is on screen.
            _lastLanguage = language;
            _lastWindowKey = windowKey;
            _lastCycleKey = cycleKey;
            _textsWritten = true;
        }

        /// <summary>
        /// Names a key: the game's localized button name where there is one, else ZInput's display
        /// name, else the enum name.
        /// </summary>
        internal static string DescribeKey(KeyCode code)
        {
            // An unbound key has no name. Refresh hides the matching entry in that case.
            if (code == KeyCode.None)
            {
                return string.Empty;
            }

            // An untranslated token comes back marked "MISSING KEY".
            string token;
            // Only keys listed in KeyTokens try the game's translation. For example, Mouse1
            // becomes the localized "$button_mouse1" text, while a letter key goes straight to
            // ZInput.
            if (KeyTokens.TryGetValue(code, out token) && Localization.instance != null)
            {
                string localized = Localization.instance.Localize(token);
                if (localized != null && localized.Length > 0 && !localized.Contains("MISSING KEY"))
                {
                    return localized;
                }
            }

            // ZInput reports an unknown key with an error text instead of a name.
            string name = ZInput.KeyCodeToDisplayName(code);
            // An empty or null name, or ZInput's "no corresponding" error text, falls back to the
            // enum name, so a key never shows up blank or as an error message.
            if (name == null || name.Length == 0 || name.Contains("did not have corresponding"))
            {
                return code.ToString();
            }

            return name;
        }

        /// <summary>
        /// Throttled to once per FitIntervalSeconds. Unscaled time keeps advancing while the game's
        /// time scale is zero, so fitting still happens when time is paused.
        /// </summary>
        private static void FitBars()
        {
            float now = Time.unscaledTime;
            if (now < _nextFitTime)
            {
                return;
            }

            _nextFitTime = now + FitIntervalSeconds;

            for (int index = 0; index < Bars.Count; index++)
            {
                FitBar(Bars[index]);
            }
        }

        /// <summary>
        /// Measures the "Keyboard" child's preferred width against its parent frame's width. When
        /// the content is wider, it scales the child down with a right-edge pivot and widens its
        /// rect so the scaled rect still spans the frame. For example, with a 300-wide frame and
        /// 400 preferred, fit = 0.75 and sizeDelta.x = 300 / 0.75 − 300 = 100. That gives a
        /// 400-wide rect shown at 300 and flush to the right. If the content is 600 wide, fit is
        /// clamped from 0.5 up to 0.6.
        /// </summary>
        private static void FitBar(Bar bar)
        {
            // Hidden bars are not measured. Their fit is recomputed the next time they are active
            // when an interval elapses.
            if (!bar.Object.activeInHierarchy)
            {
                return;
            }

            RectTransform frame = bar.Mode.transform.parent as RectTransform;
            if (frame == null)
            {
                return;
            }

            float available = frame.rect.width;

            float preferred = LayoutUtility.GetPreferredWidth(bar.Mode);

            // Shrink to fit the frame, but never below MinFitScale.
            float fit = available > 0f && preferred > available
                ? Mathf.Max(MinFitScale, available / preferred)
                : 1f;

            // Skips the work when neither the scale nor the frame width has moved.
            // AppliedAvailable starts at −1, so the first fit of a bar normally goes through.
            if (Mathf.Abs(fit - bar.AppliedScale) <= ScaleEpsilon && Mathf.Abs(available - bar.AppliedAvailable) <= 0.5f)
            {
                return;
            }

            if (fit < 1f)
            {
                // The original layout is captured once, before the first change. Later shrinks are
                // computed from the saved values, not the already-scaled ones, so scales never
                // compound.
                if (!bar.HasSavedLayout)
                {
                    // Only a stretched layout with no offsets is resized; anything else is left alone.
                    if (bar.Mode.anchorMin != Vector2.zero || bar.Mode.anchorMax != Vector2.one ||
                        bar.Mode.sizeDelta != Vector2.zero || bar.Mode.anchoredPosition != Vector2.zero)
                    {
                        return;
                    }

                    bar.SavedPivot = bar.Mode.pivot;
                    bar.SavedSizeDelta = bar.Mode.sizeDelta;
                    bar.SavedLocalScale = bar.Mode.localScale;
                    bar.HasSavedLayout = true;
                }

                // Pivot on the right edge and widen the bar so it still spans the frame once scaled.
                bar.Mode.pivot = new Vector2(1f, 0.5f);
                // The saved height offset is kept. Only the width is stretched to make up for the
                // scale.
                bar.Mode.sizeDelta = new Vector2(available / fit - available, bar.SavedSizeDelta.y);
                bar.Mode.localScale = new Vector3(
                    bar.SavedLocalScale.x * fit,
                    bar.SavedLocalScale.y * fit,
                    bar.SavedLocalScale.z);
            }
            else if (bar.HasSavedLayout)
            {
                // Once the content fits, the saved layout is restored. HasSavedLayout stays true,
                // so a later shrink reuses the same saved values.
                bar.Mode.pivot = bar.SavedPivot;
                bar.Mode.sizeDelta = bar.SavedSizeDelta;
                bar.Mode.localScale = bar.SavedLocalScale;
            }

            // Recorded only after a change was applied or restored, so the comparison above
            // reflects what is on screen.
            bar.AppliedScale = fit;
            bar.AppliedAvailable = available;
        }

        /// <summary>
        /// The cloned root together with the two labels that RefreshTexts writes: the action text
        /// and the key name.
        /// </summary>
        private sealed class Entry
        {
            public readonly Transform Root;
            public readonly TMP_Text Label;
            public readonly TMP_Text Key;

            public Entry(Transform root, TMP_Text label, TMP_Text key)
            {
                Root = root;
                Label = label;
                Key = key;
            }
        }

        /// <summary>
        /// Bookkeeping for one injected bar. Sets is null for the combat bar, and it also becomes
        /// null after its entry is destroyed. NextSet is present for as long as the record stays in
        /// Bars.
        /// </summary>
        private sealed class Bar
        {
            public readonly GameObject Object;
            public readonly RectTransform Mode;
            public Entry Sets;
            public readonly Entry NextSet;

            /// <summary>
            /// The saved fields are meaningful only once HasSavedLayout is true. They hold the
            /// layout from before the first shrink.
            /// </summary>
            public bool HasSavedLayout;
            public Vector2 SavedPivot;
            public Vector2 SavedSizeDelta;
            public Vector3 SavedLocalScale;

            /// <summary>
            /// Scale 1 and a negative width mean nothing has been applied yet.
            /// </summary>
            public float AppliedScale = 1f;
            public float AppliedAvailable = -1f;

            public Bar(GameObject obj, RectTransform mode, Entry sets, Entry nextSet)
            {
                Object = obj;
                Mode = mode;
                Sets = sets;
                NextSet = nextSet;
            }
        }
    }
}
