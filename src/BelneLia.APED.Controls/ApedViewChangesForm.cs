/*
 * Shows, in a fixed-size dialog, the pending property and reaction changes held by an
 * IApedDatabase, one list row per change. The constructor does all the work: it builds the list
 * and the Close button, then walks AllChangedProperties and after it AllChangedReactions. Property
 * rows therefore come before reaction rows, and each group keeps its SortedList key order. The
 * rows are taken once, when the form is constructed, and are not refreshed afterwards.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Lists the pending (not yet submitted) property and reaction changes of a database
    /// (lvChanges: databank, compounds or reaction, property, old and new value).
    /// </summary>
    public class ApedViewChangesForm : System.Windows.Forms.Form
    {
        protected IDatabase myDatabase;
        protected IApedDatabase myApedDatabase;
        protected ListView lvChanges;
        protected Button btnClose;

        #region Constructors

        public ApedViewChangesForm(IDatabase database, IApedDatabase apedDatabase)
        {
            myDatabase = database;
            myApedDatabase = apedDatabase;
            this.lvChanges = new ListView();
            this.btnClose = new Button();
            this.SuspendLayout();

            this.lvChanges.Name = "lvChanges";
            this.lvChanges.Location = new Point(12, 12);
            this.lvChanges.Size = new Size(616, 300);
            this.lvChanges.View = View.Details;
            this.lvChanges.FullRowSelect = true;
            this.lvChanges.Columns.Add("Databank", 100);
            this.lvChanges.Columns.Add("Compounds or Reaction", 180);
            this.lvChanges.Columns.Add("Property", 120);
            this.lvChanges.Columns.Add("Old Value", 100);
            this.lvChanges.Columns.Add("New Value", 100);
            // Each value in both lists is cast to ApedChangedProperty by the foreach, so reaction
            // entries must be that type or derive from it, or an InvalidCastException is thrown.
            // Neither list may be null.
            foreach (SortedList changes in new SortedList[] { myApedDatabase.AllChangedProperties, myApedDatabase.AllChangedReactions })
            {
                foreach (ApedChangedProperty change in changes.Values)
                {
                    // The subject starts as the reaction name for a reaction change and as empty
                    // otherwise; each compound name is then appended, with " / " only when the
                    // subject already has text. Example: reaction R1 with compounds A and B gives
                    // "R1 / A / B", and a property change on A alone gives "A".
                    string subject = change is ApedChangedReaction ? ((ApedChangedReaction)change).ReactionName : "";
                    foreach (ICompound compound in change.Compounds)
                        subject += (subject == "" ? "" : " / ") + compound.Compound1Name;
                    // Only multi-element properties get the element index appended: a property TC
                    // with ElementCount 3 and ElementIndex 2 shows as "TC/2", while with
                    // ElementCount 1 it shows as "TC".
                    string property = change.Property.Name + (change.Property.ElementCount > 1 ? "/" + change.ElementIndex : "");
                    // A change with no databank gets an empty Databank cell instead of failing on
                    // the null.
                    this.lvChanges.Items.Add(new ListViewItem(new string[] { change.Databank == null ? "" : change.Databank.Name, subject, property, change.OldValue, change.NewValue }));
                }
            }

            this.btnClose.Location = new Point(553, 324);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 24);
            this.btnClose.Text = "Close";
            this.btnClose.Click += new EventHandler(this.btnClose_Click);

            // Pressing Escape clicks btnClose, so it also sets DialogResult to Cancel.
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(640, 360);
            this.Controls.Add(this.lvChanges);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApedViewChangesForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Pending Changes - " + myApedDatabase.Name;
            ApedApplication.SetApplicationIcon(this);
            this.ResumeLayout(false);
        }

        #endregion

        #region Events

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion
    }
}
