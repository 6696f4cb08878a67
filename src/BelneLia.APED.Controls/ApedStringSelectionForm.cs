/*
 * Declares a form for moving strings between an available and a selected list, but every member
 * throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Picks strings from an available list into a selected list.
    /// </summary>
    public class ApedStringSelectionForm : System.Windows.Forms.Form
    {
        #region Constructors

        /// <summary>
        /// Since the constructor throws, no instance is ever made, so the members below are never
        /// reached.
        /// </summary>
        public ApedStringSelectionForm()
        {
            throw new NotSupportedException("Selecting databanks to view (no job: no menu item starts it) is not implemented.");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Throws, like every member here.
        /// </summary>
        public ArrayList SelectedStrings
        {
            get { throw new NotSupportedException("Selecting databanks to view (no job: no menu item starts it) is not implemented."); }
        }

        public ArrayList UnSelectedStrings
        {
            get { throw new NotSupportedException("Selecting databanks to view (no job: no menu item starts it) is not implemented."); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Throws NotSupportedException before the item is used.
        /// </summary>
        public void AddAvailableString(string item)
        {
            throw new NotSupportedException("Selecting databanks to view (no job: no menu item starts it) is not implemented.");
        }

        public void AddSelectedString(string item)
        {
            throw new NotSupportedException("Selecting databanks to view (no job: no menu item starts it) is not implemented.");
        }

        #endregion
    }
}
