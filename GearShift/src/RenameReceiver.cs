/*
 * Receives text from the game's text input dialog and applies it as a set name. It remembers the
 * store and index it was created for, and it writes the name only if that same store is still the
 * one loaded for the current player. After a successful rename, it saves and flags the window for
 * a rebuild.
 */
using System;
using GearShift.Core;

namespace GearShift
{
    /// <summary>
    /// Renames a set from the text input dialog. The rename is dropped when the sets it was opened
    /// for are no longer the loaded ones.
    /// </summary>
    internal sealed class RenameReceiver : TextReceiver
    {
        private readonly SetStore _store;
        private readonly int _index;

        public RenameReceiver(SetStore store, int index)
        {
            _store = store;
            _index = index;
        }

        public string GetText()
        {
            // An index out of range shows an empty name instead of throwing.
            if (_index >= 0 && _index < _store.Sets.Count)
            {
                return _store.Sets[_index].Name;
            }

            return string.Empty;
        }

        public void SetText(string text)
        {
            try
            {
                // Reference equality catches the case where a Load replaced the store while the
                // dialog was open, which prevents a name from landing in another character's sets.
                if (!PersistenceAdapter.IsLoaded || !ReferenceEquals(PersistenceAdapter.Store, _store))
                {
                    return;
                }

                // A null entry is passed as an empty string. Saving and refreshing happen only
                // when Rename reports that something was applied.
                if (_store.Rename(_index, text ?? string.Empty))
                {
                    PersistenceAdapter.Save();
                    GearShiftWindow.MarkDirty();
                }
            }
            catch (Exception exception)
            {
                Log.Error("Rename failed: " + exception);
            }
        }
    }
}
