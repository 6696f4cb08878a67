/*
 * Extends the change list of ApedViewChangesForm with a Submit button that writes the pending
 * changes through CompoundPropertyGateway. Property changes go first, then reaction changes, and
 * each leaves its pending list only after its write returns. If a write throws, the message is
 * shown, the form stays open, and that change and those after it stay pending.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Submits the pending property and reaction changes of a database: lists them as
    /// ApedViewChangesForm does; Submit writes them to the database and clears them.
    /// </summary>
    public class ApedSubmitForm : ApedViewChangesForm
    {
        private Button btnSubmit;

        #region Constructors

        public ApedSubmitForm(IDatabase database, IApedDatabase apedDatabase) : base(database, apedDatabase)
        {
            this.btnSubmit = new Button();
            this.btnSubmit.Location = new Point(472, 324);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new Size(75, 24);
            this.btnSubmit.Text = "Submit";
            this.btnSubmit.Click += new EventHandler(this.btnSubmit_Click);
            // The inherited close button becomes Cancel, which leaves every change pending.
            this.btnClose.Text = "Cancel";
            this.Controls.Add(this.btnSubmit);
            // Enter submits.
            this.AcceptButton = this.btnSubmit;
            this.Name = "ApedSubmitForm";
            this.Text = "Submit Changes to Database - " + myApedDatabase.Name;
        }

        #endregion

        #region Events

        /// <summary>
        /// Writes each change; a written change leaves the pending ones.
        /// </summary>
        private void btnSubmit_Click(object sender, EventArgs e)
        {
            CompoundPropertyGateway gateway = new CompoundPropertyGateway();
            try
            {
                // Both lists are worked in turn, properties before reactions.
                foreach (SortedList changes in new SortedList[] { myApedDatabase.AllChangedProperties, myApedDatabase.AllChangedReactions })
                {
                    while (changes.Count > 0)
                    {
                        // Always takes the first entry and removes it only after its write: with
                        // three property changes and the second failing, the first is gone and the
                        // other two remain.
                        ApedChangedProperty change = (ApedChangedProperty)changes.GetByIndex(0);
                        // A reaction change is written by its ReactionId; any other change by
                        // databank and compounds.
                        if (change is ApedChangedReaction)
                            gateway.SetReactionValue(myDatabase, ((ApedChangedReaction)change).ReactionId, change.Property, change.ElementIndex, change.NewValue);
                        else
                            gateway.SetPropertyValue(myDatabase, change.Databank, change.Property, change.Compounds, change.ElementIndex, change.NewValue);
                        changes.RemoveAt(0);
                    }
                }
                // The edit flag is cleared only once both lists are empty.
                ApedGlobal.bEdit = false;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                // Any failed write lands here; changes already written are not put back.
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion
    }
}
