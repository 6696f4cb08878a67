/*
 * Adds new compounds to a database from a grid with a row per compound and a column per identifier
 * of the database. Finish adds each row through the compound manager and removes the row once
 * added, so pressing Finish again after an error adds only the rows left. Compounds added so far
 * stay in myNewCompounds across tries. They are copied into the database's NewCompounds even when
 * Finish stops early. Only a full pass raises FinishClicked and closes with OK.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// Adds compounds to a database: one row per new compound, one column per identifier of the
	/// database (NAME is required). Finish adds them; the database's entry in apedDatabases gets
	/// them as its NewCompounds (name to ICompound) and bCompoundsChanged is set.
	/// </summary>
	public class ApedCompoundsWizardForm : System.Windows.Forms.Form
	{
		#region Private members
		private IDatabase myDatabase = null;
		private SortedList myApedDatabases = null;
		private bool mybCompoundsChanged = false;
		/// <summary>
		/// Compounds added in this form, keyed by Compound1Name. A later compound with the same
		/// name replaces the earlier entry.
		/// </summary>
		private SortedList myNewCompounds = new SortedList();

		private Label lblMessage;
		private DataGridView dgvCompounds;
		private Button btnFinish;
		private Button btnCancel;
		#endregion

		#region Constructors

		public ApedCompoundsWizardForm(IDatabase database, SortedList apedDatabases)
		{
			myDatabase = database;
			myApedDatabases = apedDatabases;
			InitializeComponent();
			ICollection identifiers = null;
			((ISupportsCompounds)myDatabase).CompoundManager.GetAllIdentifiers(ref identifiers);
			foreach (IIdentifier identifier in identifiers)
				dgvCompounds.Columns.Add(identifier.Name, identifier.Name);
		}

		/// <summary>
		/// Started from a databank's node: the compounds are the database's all the same.
		/// </summary>
		public ApedCompoundsWizardForm(IApedDatabank apedDatabank, IDatabase database, SortedList apedDatabases)
			: this(database, apedDatabases)
		{
		}

		private void InitializeComponent()
		{
			this.lblMessage = new Label();
			this.dgvCompounds = new DataGridView();
			this.btnFinish = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			this.lblMessage.Location = new Point(12, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new Size(576, 20);
			this.lblMessage.Text = "Enter the identifiers of the new compounds, one compound a row (a name is required):";

			this.dgvCompounds.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dgvCompounds.Location = new Point(12, 36);
			this.dgvCompounds.Name = "dgvCompounds";
			this.dgvCompounds.Size = new Size(576, 232);
			this.dgvCompounds.TabIndex = 0;

			this.btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnFinish.Location = new Point(432, 280);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new Size(75, 24);
			this.btnFinish.Text = "&Finish";
			this.btnFinish.TabIndex = 1;
			this.btnFinish.Click += new EventHandler(this.btnFinish_Click);

			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.Location = new Point(513, 280);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 24);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(600, 316);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.dgvCompounds);
			this.Controls.Add(this.btnFinish);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.Name = "ApedCompoundsWizardForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Create New Compounds";
			ApedApplication.SetApplicationIcon(this);
			this.ResumeLayout(false);
		}

		#endregion

		#region Events

		public event ApedClickEventHandler FinishClicked;

		private void btnFinish_Click(object sender, EventArgs e)
		{
			// Commits a cell still being edited so that its text is read below.
			dgvCompounds.EndEdit();
			ICompoundManager compoundManager = ((ISupportsCompounds)myDatabase).CompoundManager;
			try
			{
				// The rows are copied because added rows are removed from the grid inside the
				// loop.
				foreach (DataGridViewRow row in new ArrayList(dgvCompounds.Rows))
				{
					if (row.IsNewRow)
						continue;
					SortedList identifierValues = new SortedList();
					foreach (DataGridViewColumn column in dgvCompounds.Columns)
						identifierValues[column.Name] = Convert.ToString(row.Cells[column.Index].Value).Trim();
					// For example, with three rows and an empty name in the second, the first
					// compound is added and the finally block still publishes it. The form stays
					// open with two rows.
					if ((string)identifierValues["NAME"] == "")
					{
						MessageBox.Show("Each new compound needs a name.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
					ICompound compound = null;
					compoundManager.AddCompound(identifierValues, ref compound);
					myNewCompounds[compound.Compound1Name] = compound;
					// Removing the row keeps a later Finish from adding this compound twice.
					dgvCompounds.Rows.Remove(row);
				}
			}
			catch (GatewayException ex)
			{
				MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			finally
			{
				// Runs on every exit, including the returns, so compounds already added reach the
				// database. The finally block clears NewCompounds and refills it with every
				// compound added in this form.
				if (myNewCompounds.Count > 0)
				{
					mybCompoundsChanged = true;
					// apedDatabases is keyed by the database alias.
					IApedDatabase apedDatabase = (IApedDatabase)myApedDatabases[myDatabase.Alias];
					apedDatabase.NewCompounds.Clear();
					foreach (DictionaryEntry entry in myNewCompounds)
						apedDatabase.NewCompounds[entry.Key] = entry.Value;
				}
			}
			if (FinishClicked != null)
				FinishClicked(this, myNewCompounds);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		#endregion

		#region Properties

		public bool bCompoundsChanged
		{
			get { return mybCompoundsChanged; }
		}

		/// <summary>
		/// The wizard adds compounds only: the database's databanks stay as they are.
		/// </summary>
		public bool bDatabaseChanged
		{
			get { return false; }
		}

		#endregion
	}
}
