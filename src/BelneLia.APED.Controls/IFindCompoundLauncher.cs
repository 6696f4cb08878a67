using System;
using System.Collections;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// What the find-compounds dialog (DbankCompoundDialogBox) asks of the node that opens it:
    /// the database and the databanks to search, whether the databank lists may be changed and
    /// shown, whether filtering is offered, the initial search text; and where the picked
    /// compounds go (CompoundsAdded, an ArrayList of IDbankCompound).
    /// </summary>
    public interface IFindCompoundLauncher
    {
        IDatabase Database { get; }

        void CompoundsAdded(IList addedCompounds);

        bool CanModifyDatabankLists();

        bool CanShowDatabanksTab();

        void GetSelectedDatabanks(out IDatabankCollection selectedDbanks);

        void SetSelectedDatabanks(IDatabankCollection selectedDbanks);

        void GetAvailableDatabanks(out IDatabankCollection availableDbanks);

        void SetAvailableDatabanks(IDatabankCollection availableDbanks);

        bool FilterEnabled();

        string GetInitialSearchString();
    }
}
