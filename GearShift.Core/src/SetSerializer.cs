/*
 * Converts a SetStore to and from a line-based text blob. Write emits the version and active
 * index, then each set followed by its entries in ordinal slot order. It escapes names and fields
 * so tabs and newlines inside them cannot break line or field boundaries. Read splits on LF,
 * handles CRLF, checks the two header lines, then walks the rest as a small state machine in which
 * current is the set that e= lines attach to. Any failure returns a fresh empty store, so a caller
 * gets either the whole parsed store or nothing of it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GearShift.Core {
    /// <summary>
    /// Versioned plain-text format for <see cref="SetStore"/>.
    /// <para>
    /// Format v1 grammar (LF-separated lines, at most one trailing newline, no blank or comment lines; a CR before LF is ignored):
    /// <code>
    /// v=1
    /// active=&lt;int&gt;
    /// set=&lt;name&gt;
    /// e=&lt;slotId&gt;\t&lt;prefabName&gt;\t&lt;quality&gt;\t&lt;variant&gt;\t&lt;crafterId&gt;   (zero or more, after each set)
    /// </code>
    /// Fields are escape-only (no quoting needed): <c>\\</c>→<c>\</c>, <c>\t</c>→TAB, <c>\n</c>→LF,
    /// <c>\r</c>→CR. Decimal ints/longs parse with <see cref="NumberStyles.AllowLeadingSign"/> only
    /// (no surrounding whitespace). Sets serialize in <see cref="SetStore.Sets"/> order (names may repeat);
    /// entries are sorted ordinally by slot ID.
    /// </para>
    /// </summary>
    public static class SetSerializer {
        /// <summary>
        /// Read parses versions 1 through this value and reports anything higher as Newer without
        /// parsing it.
        /// </summary>
        public const int CurrentVersion = 1;
        /// <summary>Per-set cap on <c>e=</c> entry lines; more is treated as corrupt.</summary>
        public const int MaxEntriesPerSet = 64;

        /// <summary>
        /// Serializes <paramref name="store"/> to the v1 format (<c>v=1</c>/<c>active=</c>/<c>set=</c>/<c>e=</c>*).
        /// Throws for a read-only store.
        /// </summary>
        public static string Write(SetStore store) {
            if (store == null) throw new ArgumentNullException("store");
            // Without this check, the placeholder store returned for a newer-version blob would
            // serialize as an empty v1 blob.
            if (store.IsReadOnly) throw new InvalidOperationException("Cannot serialize a read-only store.");

            StringBuilder builder = new StringBuilder();
            builder.Append("v=");
            builder.Append(CurrentVersion.ToString(CultureInfo.InvariantCulture));
            builder.Append('\n');
            builder.Append("active=");
            // Every later line is preceded by its own LF, so the output has no trailing newline. A
            // store with no sets writes only the v=1 and active= lines.
            builder.Append(store.ActiveIndex.ToString(CultureInfo.InvariantCulture));

            for (int i = 0; i < store.Sets.Count; i++) {
                LoadoutSet set = store.Sets[i];
                builder.Append('\n');
                builder.Append("set=");
                // An empty name still writes a bare set= line, which Read turns back into an
                // empty-named set instead of skipping it.
                builder.Append(Escape(set.Name));

                // Copying and sorting the keys makes the output independent of dictionary
                // enumeration order, so the same store always writes the same text.
                List<string> slotIds = new List<string>(set.Entries.Keys);
                slotIds.Sort(StringComparer.Ordinal);
                for (int j = 0; j < slotIds.Count; j++) {
                    string slotId = slotIds[j];
                    ItemRef item = set.Entries[slotId];
                    builder.Append('\n');
                    builder.Append("e=");
                    builder.Append(Escape(slotId));
                    builder.Append('\t');
                    // Only string fields are escaped. Numbers use invariant culture, so a leading
                    // minus is the only non-digit, matching the AllowLeadingSign parsing in Read.
                    builder.Append(Escape(item.PrefabName));
                    builder.Append('\t');
                    builder.Append(item.Quality.ToString(CultureInfo.InvariantCulture));
                    builder.Append('\t');
                    builder.Append(item.Variant.ToString(CultureInfo.InvariantCulture));
                    builder.Append('\t');
                    builder.Append(item.CrafterId.ToString(CultureInfo.InvariantCulture));
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Parses <paramref name="raw"/> into a <see cref="ReadResult"/>. Never throws: returns <see cref="ReadStatus.Empty"/>
        /// for a null/empty input, <see cref="ReadStatus.Newer"/> for a blob whose self-reported version is greater than
        /// <see cref="CurrentVersion"/> (with a fresh read-only store), and <see cref="ReadStatus.Corrupt"/> — with the line-tagged
        /// message as <c>Error</c> — for everything that fails the grammar (missing version or active line, unparseable numbers,
        /// bad escapes, entries before any set, duplicate slot IDs within a set, too many sets or entries). An <c>active=</c> index
        /// out of range is recovered as -1 rather than corrupt. The returned store never holds a partial fragment of a corrupt blob.
        /// </summary>
        public static ReadResult Read(string raw) {
            try {
                // Null and empty text both mean nothing was saved, which is Empty rather than
                // Corrupt.
                if (raw == null || raw.Length == 0) return new ReadResult(ReadStatus.Empty, new SetStore());

                // Splitting on LF alone works because Write escapes every LF and CR inside fields,
                // so each physical line is one record.
                string[] lines = raw.Split('\n');
                int lineCount = lines.Length;
                // Strip one trailing '\r' per line so CRLF input reads the same as LF input.
                for (int i = 0; i < lineCount; i++) {
                    string line = lines[i];
                    if (line.Length > 0 && line[line.Length - 1] == '\r') lines[i] = line.Substring(0, line.Length - 1);
                }
                // A single trailing '\n' leaves one final empty line, which is dropped; any other empty line is corrupt.
                if (lineCount > 0 && lines[lineCount - 1].Length == 0) lineCount--;
                // Reached only when the single line was empty after CR stripping, for example raw
                // text that is just a CR.
                if (lineCount == 0) return new ReadResult(ReadStatus.Empty, new SetStore());

                string versionLine = lines[0];
                if (!versionLine.StartsWith("v=", StringComparison.Ordinal)) return CorruptResult(1, "Line 1 must start with v=");
                // Substring(2) drops the v= prefix. Without whitespace flags, v= 1 and v=1.0 fail,
                // while v=+1 parses as 1.
                if (!int.TryParse(versionLine.Substring(2), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int version)) {
                    return CorruptResult(1, "Invalid version format");
                }
                if (version < 1) return CorruptResult(1, "Version must be >= 1");
                // The newer check comes before any other line is inspected, so a newer blob is
                // never judged by v1 rules and its content is not parsed at all.
                if (version > CurrentVersion) return new ReadResult(ReadStatus.Newer, SetStore.CreateReadOnly(), version, null);

                if (lineCount < 2) return CorruptResult(2, "Missing active index line");
                string activeLine = lines[1];
                if (!activeLine.StartsWith("active=", StringComparison.Ordinal)) return CorruptResult(2, "Line 2 must start with active=");
                // The active value is parsed now but range-checked only after all sets are read,
                // because the set count is not known yet.
                if (!int.TryParse(activeLine.Substring(7), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int activeIndex)) {
                    return CorruptResult(2, "Invalid active index format");
                }

                SetStore store = new SetStore();
                LoadoutSet current = null;
                int currentEntryCount = 0;
                // current, currentEntryCount and currentSlotIds describe the set being filled and
                // are reset together on every set= line.
                HashSet<string> currentSlotIds = new HashSet<string>(StringComparer.Ordinal);

                for (int i = 2; i < lineCount; i++) {
                    // number is the 1-based line used in error messages; the loop starts at index
                    // 2 because the first two lines were the headers.
                    int number = i + 1;
                    string line = lines[i];
                    if (line.Length == 0) return CorruptResult(number, "Unexpected empty line");

                    if (line.StartsWith("set=", StringComparison.Ordinal)) {
                        // The limit is checked before adding, so with MaxSets 5 the sixth set=
                        // line is the one reported.
                        if (store.Sets.Count >= SetStore.MaxSets) return CorruptResult(number, "Exceeded maximum sets limit");

                        string nameEscaped = line.Substring(4);
                        string name = Unescape(nameEscaped, out bool nameValid);
                        if (!nameValid) return CorruptResult(number, "Invalid character escaping in set name");

                        // AddLoadedSet skips the public API's checks and normalizes the name, so a
                        // loaded name may differ from the text in the blob.
                        current = store.AddLoadedSet(name);
                        currentEntryCount = 0;
                        currentSlotIds.Clear();
                    } else if (line.StartsWith("e=", StringComparison.Ordinal)) {
                        if (current == null) return CorruptResult(number, "Entry defined before any set");

                        string body = line.Substring(2);
                        string[] fields = body.Split('\t');
                        // Raw tabs can only be separators because Write escapes tabs inside
                        // values. Four tabs give five fields, and an empty trailing field still
                        // counts, so a line ending in a tab passes here but fails crafter ID
                        // parsing.
                        if (fields.Length != 5) return CorruptResult(number, "Entry line must contain exactly 5 tab-separated fields");

                        string slotId = Unescape(fields[0], out bool slotIdValid);
                        if (!slotIdValid || !SlotIdRules.IsValid(slotId)) return CorruptResult(number, "Invalid slot ID");
                        // Duplicates are rejected before the other fields are parsed, so a
                        // repeated slot ID is reported even when the rest of the line is also bad.
                        if (!currentSlotIds.Add(slotId)) return CorruptResult(number, "Duplicate slot ID in set");

                        string prefabName = Unescape(fields[1], out bool prefabValid);
                        // An empty prefab name is rejected here because the ItemRef constructor
                        // would throw on it.
                        if (!prefabValid || prefabName.Length == 0) return CorruptResult(number, "Invalid prefab name");

                        string qualityRaw = Unescape(fields[2], out bool qualityValid);
                        if (!qualityValid || !int.TryParse(qualityRaw, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int quality)) {
                            return CorruptResult(number, "Invalid quality value");
                        }

                        string variantRaw = Unescape(fields[3], out bool variantValid);
                        if (!variantValid || !int.TryParse(variantRaw, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int variant)) {
                            return CorruptResult(number, "Invalid variant value");
                        }

                        string crafterRaw = Unescape(fields[4], out bool crafterValid);
                        if (!crafterValid || !long.TryParse(crafterRaw, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long crafterId)) {
                            return CorruptResult(number, "Invalid crafter ID value");
                        }

                        // Counted only after the line fully parses. With MaxEntriesPerSet 64, the
                        // 65th valid entry of a set is the one reported, while an invalid 65th
                        // line reports its own error.
                        if (currentEntryCount >= MaxEntriesPerSet) return CorruptResult(number, "Exceeded maximum entries per set");

                        ItemRef item = new ItemRef(prefabName, quality, variant, crafterId);
                        current.SetEntry(slotId, item);
                        currentEntryCount++;
                    } else {
                        return CorruptResult(number, "Unrecognized line format");
                    }
                }
                // An out-of-range active index is recovered as none instead of failing the blob.
                // Example: active=3 with two sets loads with ActiveIndex -1.
                int targetActive = activeIndex >= 0 && activeIndex < store.Sets.Count ? activeIndex : -1;
                // The unchecked setter is enough here because the value was just range-checked
                // against this newly built store.
                store.SetActiveUnchecked(targetActive);

                return new ReadResult(ReadStatus.Ok, store, version, null);
            } catch (Exception e) {
                return CorruptResult(1, e.Message);
            }
        }

        private static ReadResult CorruptResult(int lineNumber, string message) {
            // Each corrupt result gets its own new empty store and version 0, so sets parsed
            // before the bad line are discarded.
            return new ReadResult(ReadStatus.Corrupt, new SetStore(), 0, string.Format("Corrupt at line {0}: {1}", lineNumber, message));
        }

        private static string Escape(string value) {
            // Null and empty both write nothing, so a null value reads back as an empty string.
            if (value == null || value.Length == 0) return string.Empty;
            StringBuilder builder = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++) {
                char c = value[i];
                // Backslash must be escaped too, or a literal backslash followed by t in a name
                // would read back as a tab.
                switch (c) {
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    case '\t':
                        builder.Append("\\t");
                        break;
                    case '\n':
                        builder.Append("\\n");
                        break;
                    case '\r':
                        builder.Append("\\r");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }

        private static string Unescape(string input, out bool isValid) {
            // Empty input and input without a backslash come back unchanged without allocating a
            // builder.
            if (input.Length == 0) {
                isValid = true;
                return string.Empty;
            }
            if (input.IndexOf('\\') < 0) {
                isValid = true;
                return input;
            }

            StringBuilder builder = new StringBuilder(input.Length);
            for (int i = 0; i < input.Length; i++) {
                char c = input[i];
                if (c == '\\') {
                    // A backslash as the last character is invalid because no escape letter
                    // follows it.
                    if (i + 1 >= input.Length) {
                        isValid = false;
                        return string.Empty;
                    }
                    char next = input[i + 1];
                    switch (next) {
                        case '\\':
                            builder.Append('\\');
                            break;
                        case 't':
                            builder.Append('\t');
                            break;
                        case 'n':
                            builder.Append('\n');
                            break;
                        case 'r':
                            builder.Append('\r');
                            break;
                        // Any other letter after a backslash makes the field invalid instead of
                        // being kept literally, so Read reports it as corrupt.
                        default:
                            isValid = false;
                            return string.Empty;
                    }
                    // Skips the escape letter just handled so it is not appended again on the next
                    // pass.
                    i++;
                } else {
                    builder.Append(c);
                }
            }
            isValid = true;
            return builder.ToString();
        }
    }
}
