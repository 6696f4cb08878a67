/*
 * Shows a compound node's identifiers and global property values in a grid whose Value column can
 * be edited. SetDatabase and SetGateway must be called before
 * PopulateGlobalPropertiesFromCompound, which casts the database to ISupportsCompounds and the
 * gateway to CompoundPropertyGateway. Cell edits only mark rows in myEditedRows.
 * CheckAnyPendingChanges turns those rows into ApedChangedProperty entries with a null databank,
 * so their keys start with "0.". Refilling the grid drops unrecorded edits, so
 * CheckAnyPendingChanges has to run before another compound is shown.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// Result pane of a compound node: the compound's identifiers and its global property values
	/// (read through the CompoundPropertyGateway). A value edited here sets ApedGlobal.bEdit;
	/// CheckAnyPendingChanges records the edits as pending changes of the database.
	/// </summary>
	public class ApedCompoundTabCtl : System.Windows.Forms.UserControl
	{
		#region Private members
		private IDatabase myDatabase = null;
		private IApedDatabase myApedDatabase = null;
		private ICompoundPropertyGateway myGateway = null;
		private IDbankCompound myDbankCompound = null;
		/// <summary>
		/// True while the grid is being filled, so the rows added then are not taken for user
		/// edits.
		/// </summary>
		private bool mybFilling = false;
		/// <summary>
		/// Rows edited since the last CheckAnyPendingChanges, each listed once.
		/// </summary>
		private ArrayList myEditedRows = new ArrayList();

		private Label lblIdentifiers;
		private ListView lvIdentifiers;
		private Label lblGlobalProperties;
		private DataGridView dgvGlobalProperties;
		#endregion

		#region Constructors

		public ApedCompoundTabCtl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblIdentifiers = new Label();
			this.lvIdentifiers = new ListView();
			this.lblGlobalProperties = new Label();
			this.dgvGlobalProperties = new DataGridView();
			this.SuspendLayout();

			this.lblIdentifiers.Location = new Point(8, 8);
			this.lblIdentifiers.Name = "lblIdentifiers";
			this.lblIdentifiers.Size = new Size(200, 16);
			this.lblIdentifiers.Text = "Identifiers";

			this.lvIdentifiers.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lvIdentifiers.FullRowSelect = true;
			this.lvIdentifiers.Location = new Point(8, 26);
			this.lvIdentifiers.Name = "lvIdentifiers";
			this.lvIdentifiers.Size = new Size(584, 110);
			this.lvIdentifiers.View = View.Details;
			this.lvIdentifiers.Columns.Add("Identifier", 120, HorizontalAlignment.Left);
			this.lvIdentifiers.Columns.Add("Value", 300, HorizontalAlignment.Left);

			this.lblGlobalProperties.Location = new Point(8, 144);
			this.lblGlobalProperties.Name = "lblGlobalProperties";
			this.lblGlobalProperties.Size = new Size(200, 16);
			this.lblGlobalProperties.Text = "Global Properties";

			this.dgvGlobalProperties.AllowUserToAddRows = false;
			this.dgvGlobalProperties.AllowUserToDeleteRows = false;
			this.dgvGlobalProperties.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dgvGlobalProperties.Location = new Point(8, 162);
			this.dgvGlobalProperties.Name = "dgvGlobalProperties";
			this.dgvGlobalProperties.Size = new Size(584, 226);
			this.dgvGlobalProperties.Columns.Add("Property", "Property");
			this.dgvGlobalProperties.Columns.Add("Element", "Element");
			this.dgvGlobalProperties.Columns.Add("Value", "Value");
			this.dgvGlobalProperties.Columns.Add("Unit", "Unit");
			this.dgvGlobalProperties.Columns["Property"].ReadOnly = true;
			this.dgvGlobalProperties.Columns["Element"].ReadOnly = true;
			this.dgvGlobalProperties.Columns["Unit"].ReadOnly = true;
			this.dgvGlobalProperties.CellValueChanged += new DataGridViewCellEventHandler(this.dgvGlobalProperties_CellValueChanged);

			this.Controls.Add(this.lblIdentifiers);
			this.Controls.Add(this.lvIdentifiers);
			this.Controls.Add(this.lblGlobalProperties);
			this.Controls.Add(this.dgvGlobalProperties);
			this.Name = "ApedCompoundTabCtl";
			this.Size = new Size(600, 396);
			this.ResumeLayout(false);
		}

		#endregion

		#region Methods

		public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
		{
			myDatabase = database;
			myApedDatabase = apedDatabase;
		}

		public void SetGateway(ICompoundPropertyGateway gateway)
		{
			myGateway = gateway;
		}

		/// <summary>
		/// Shows the compound's identifiers (those of apedDatabase.Identifiers) and the values of
		/// the global properties (apedDatabase.GlobalProperties), a row per element; a value with
		/// a pending change shows the changed value.
		/// </summary>
		public void PopulateGlobalPropertiesFromCompound(IDbankCompound dbankCompound)
		{
			myDbankCompound = dbankCompound;
			ICompound compound = dbankCompound.Compound;
			SortedList identifierValues = new SortedList();
			SortedList values = new SortedList();
			if (compound != null)
			{
				((ISupportsCompounds)myDatabase).CompoundManager.GetIdentifierValues(compound, ref identifierValues);
				((CompoundPropertyGateway)myGateway).GetGlobalPropertyValues(myDatabase, compound, out values);
			}

			// The properties may have been loaded by another node, without the identifiers.
			if (myApedDatabase.Identifiers == null)
				ApedUtils.GetAllIdentifiers(myDatabase, myApedDatabase);
			lvIdentifiers.BeginUpdate();
			lvIdentifiers.Items.Clear();
			foreach (IIdentifier identifier in myApedDatabase.Identifiers.Values)
				lvIdentifiers.Items.Add(new ListViewItem(new string[] { identifier.Name, (string)identifierValues[identifier.Name] ?? "" }));
			lvIdentifiers.EndUpdate();

			// Edits not yet recorded belong to the compound shown before, and are dropped here.
			mybFilling = true;
			myEditedRows.Clear();
			dgvGlobalProperties.Rows.Clear();
			foreach (IProperty property in myApedDatabase.GlobalProperties.Values)
			{
				for (int element = 1; element <= property.ElementCount; element++)
				{
					// Values are keyed "property id.element", and elements count from 1.
					string value = (string)values[property.Id + "." + element] ?? "";
					if (compound != null)
					{
						ApedChangedProperty change = (ApedChangedProperty)myApedDatabase.AllChangedProperties[NewChange(property, element, value, value).Key];
						if (change != null)
							value = change.NewValue;
					}
					int index = dgvGlobalProperties.Rows.Add(property.Name, element, value, property.Unit);
					dgvGlobalProperties.Rows[index].Tag = property;
					// The Value cell's Tag keeps the gateway's stored value rather than a pending
					// one, so OldValue stays the stored value however often the value is edited.
					dgvGlobalProperties.Rows[index].Cells["Value"].Tag = (string)values[property.Id + "." + element] ?? "";
				}
			}
			mybFilling = false;
		}

		/// <summary>
		/// Records each edited value as a pending change of the database (AllChangedProperties,
		/// under its key; a later edit of the same value replaces it).
		/// </summary>
		public void CheckAnyPendingChanges()
		{
			foreach (DataGridViewRow row in myEditedRows)
			{
				DataGridViewCell cell = row.Cells["Value"];
				// A cleared cell gives an empty new value, and an empty value means no value.
				ApedChangedProperty change = NewChange((IProperty)row.Tag, Convert.ToInt32(row.Cells["Element"].Value), (string)cell.Tag, Convert.ToString(cell.Value).Trim());
				myApedDatabase.AllChangedProperties[change.Key] = change;
			}
			// Clearing stops the same edits from being recorded again on the next call.
			myEditedRows.Clear();
		}

		/// <summary>
		/// Reads the compound's identifiers and values again.
		/// </summary>
		public void RefreshAll()
		{
			if (myDbankCompound != null)
				PopulateGlobalPropertiesFromCompound(myDbankCompound);
			Refresh();
		}

		private ApedChangedProperty NewChange(IProperty property, int element, string oldValue, string newValue)
		{
			return new ApedChangedProperty(property, null, new ICompound[] { myDbankCompound.Compound }, element, oldValue, newValue);
		}

		#endregion

		#region Events

		private void dgvGlobalProperties_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// A node without a compound shows empty values, and edits to it are not recorded.
			if (mybFilling || e.RowIndex < 0 || myDbankCompound.Compound == null)
				return;
			if (!myEditedRows.Contains(dgvGlobalProperties.Rows[e.RowIndex]))
				myEditedRows.Add(dgvGlobalProperties.Rows[e.RowIndex]);
			ApedGlobal.bEdit = true;
		}

		#endregion
	}
}
