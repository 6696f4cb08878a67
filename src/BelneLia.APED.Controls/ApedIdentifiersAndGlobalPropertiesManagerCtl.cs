/*
 * Shows a database's compound identifiers and its properties of kind "GLOBAL" on two tabs.
 * SetDatabase must be called before any list or button is used, because every action casts
 * myDatabase to ISupportsCompounds or ISupportsProperties. Selecting a row copies its values into
 * the text boxes. Add, Change and Delete call the compound manager at once through Change. Change
 * shows a GatewayException as a message, reloads the affected list, and flags the IApedDatabase
 * entry whether or not the call succeeded.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// Manages the compound identifiers and global properties of a database: each is listed, and
	/// Add, Change and Delete act on the database at once. A change marks the globals of the
	/// database's entry to be loaded again (bGlobals, bProperties).
	/// </summary>
	public class ApedIdentifiersAndGlobalPropertiesManagerCtl : System.Windows.Forms.UserControl
	{
		#region Private members
		/// <summary>
		/// Set only by SetDatabase. Every list and action reads the database through it.
		/// </summary>
		private IDatabase myDatabase = null;
		/// <summary>
		/// Its bGlobals and bProperties flags are set after each change attempt.
		/// </summary>
		private IApedDatabase myApedDatabase = null;

		private TabControl tcManager;
		private TabPage tpIdentifiers;
		private ListView lvIdentifiers;
		private Label lblIdentifier;
		private TextBox txtIdentifier;
		private Button btnAddIdentifier;
		private Button btnChangeIdentifier;
		private Button btnDeleteIdentifier;
		private TabPage tpGlobalProperties;
		private ListView lvGlobalProperties;
		private Label lblPropertyName;
		private TextBox txtPropertyName;
		private Label lblPropertyDescription;
		private TextBox txtPropertyDescription;
		private Button btnAddProperty;
		private Button btnChangeProperty;
		private Button btnDeleteProperty;
		#endregion

		#region Constructors

		public ApedIdentifiersAndGlobalPropertiesManagerCtl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.tcManager = new TabControl();
			this.tpIdentifiers = new TabPage();
			this.lvIdentifiers = new ListView();
			this.lblIdentifier = new Label();
			this.txtIdentifier = new TextBox();
			this.btnAddIdentifier = new Button();
			this.btnChangeIdentifier = new Button();
			this.btnDeleteIdentifier = new Button();
			this.tpGlobalProperties = new TabPage();
			this.lvGlobalProperties = new ListView();
			this.lblPropertyName = new Label();
			this.txtPropertyName = new TextBox();
			this.lblPropertyDescription = new Label();
			this.txtPropertyDescription = new TextBox();
			this.btnAddProperty = new Button();
			this.btnChangeProperty = new Button();
			this.btnDeleteProperty = new Button();
			this.SuspendLayout();

			this.lvIdentifiers.FullRowSelect = true;
			this.lvIdentifiers.HideSelection = false;
			this.lvIdentifiers.Location = new Point(8, 8);
			this.lvIdentifiers.MultiSelect = false;
			this.lvIdentifiers.Name = "lvIdentifiers";
			this.lvIdentifiers.Size = new Size(468, 240);
			this.lvIdentifiers.View = View.Details;
			this.lvIdentifiers.Columns.Add("Identifier", 200, HorizontalAlignment.Left);
			this.lvIdentifiers.SelectedIndexChanged += new EventHandler(this.lvIdentifiers_SelectedIndexChanged);

			this.lblIdentifier.Location = new Point(8, 260);
			this.lblIdentifier.Name = "lblIdentifier";
			this.lblIdentifier.Size = new Size(80, 20);
			this.lblIdentifier.Text = "&Identifier:";

			this.txtIdentifier.Location = new Point(96, 256);
			this.txtIdentifier.Name = "txtIdentifier";
			this.txtIdentifier.Size = new Size(380, 20);

			this.btnAddIdentifier.Location = new Point(240, 288);
			this.btnAddIdentifier.Name = "btnAddIdentifier";
			this.btnAddIdentifier.Size = new Size(75, 24);
			this.btnAddIdentifier.Text = "&Add";
			this.btnAddIdentifier.Click += new EventHandler(this.btnAddIdentifier_Click);

			this.btnChangeIdentifier.Location = new Point(321, 288);
			this.btnChangeIdentifier.Name = "btnChangeIdentifier";
			this.btnChangeIdentifier.Size = new Size(75, 24);
			this.btnChangeIdentifier.Text = "&Change";
			this.btnChangeIdentifier.Click += new EventHandler(this.btnChangeIdentifier_Click);

			this.btnDeleteIdentifier.Location = new Point(402, 288);
			this.btnDeleteIdentifier.Name = "btnDeleteIdentifier";
			this.btnDeleteIdentifier.Size = new Size(75, 24);
			this.btnDeleteIdentifier.Text = "&Delete";
			this.btnDeleteIdentifier.Click += new EventHandler(this.btnDeleteIdentifier_Click);

			this.tpIdentifiers.Controls.Add(this.lvIdentifiers);
			this.tpIdentifiers.Controls.Add(this.lblIdentifier);
			this.tpIdentifiers.Controls.Add(this.txtIdentifier);
			this.tpIdentifiers.Controls.Add(this.btnAddIdentifier);
			this.tpIdentifiers.Controls.Add(this.btnChangeIdentifier);
			this.tpIdentifiers.Controls.Add(this.btnDeleteIdentifier);
			this.tpIdentifiers.Name = "tpIdentifiers";
			this.tpIdentifiers.Text = "Identifiers";

			this.lvGlobalProperties.FullRowSelect = true;
			this.lvGlobalProperties.HideSelection = false;
			this.lvGlobalProperties.Location = new Point(8, 8);
			this.lvGlobalProperties.MultiSelect = false;
			this.lvGlobalProperties.Name = "lvGlobalProperties";
			this.lvGlobalProperties.Size = new Size(468, 212);
			this.lvGlobalProperties.View = View.Details;
			this.lvGlobalProperties.Columns.Add("Name", 120, HorizontalAlignment.Left);
			this.lvGlobalProperties.Columns.Add("Description", 260, HorizontalAlignment.Left);
			this.lvGlobalProperties.Columns.Add("Unit", 80, HorizontalAlignment.Left);
			this.lvGlobalProperties.SelectedIndexChanged += new EventHandler(this.lvGlobalProperties_SelectedIndexChanged);

			this.lblPropertyName.Location = new Point(8, 232);
			this.lblPropertyName.Name = "lblPropertyName";
			this.lblPropertyName.Size = new Size(80, 20);
			this.lblPropertyName.Text = "&Name:";

			this.txtPropertyName.Location = new Point(96, 228);
			this.txtPropertyName.Name = "txtPropertyName";
			this.txtPropertyName.Size = new Size(380, 20);

			this.lblPropertyDescription.Location = new Point(8, 260);
			this.lblPropertyDescription.Name = "lblPropertyDescription";
			this.lblPropertyDescription.Size = new Size(80, 20);
			this.lblPropertyDescription.Text = "D&escription:";

			this.txtPropertyDescription.Location = new Point(96, 256);
			this.txtPropertyDescription.Name = "txtPropertyDescription";
			this.txtPropertyDescription.Size = new Size(380, 20);

			this.btnAddProperty.Location = new Point(240, 288);
			this.btnAddProperty.Name = "btnAddProperty";
			this.btnAddProperty.Size = new Size(75, 24);
			this.btnAddProperty.Text = "&Add";
			this.btnAddProperty.Click += new EventHandler(this.btnAddProperty_Click);

			this.btnChangeProperty.Location = new Point(321, 288);
			this.btnChangeProperty.Name = "btnChangeProperty";
			this.btnChangeProperty.Size = new Size(75, 24);
			this.btnChangeProperty.Text = "&Change";
			this.btnChangeProperty.Click += new EventHandler(this.btnChangeProperty_Click);

			this.btnDeleteProperty.Location = new Point(402, 288);
			this.btnDeleteProperty.Name = "btnDeleteProperty";
			this.btnDeleteProperty.Size = new Size(75, 24);
			this.btnDeleteProperty.Text = "&Delete";
			this.btnDeleteProperty.Click += new EventHandler(this.btnDeleteProperty_Click);

			this.tpGlobalProperties.Controls.Add(this.lvGlobalProperties);
			this.tpGlobalProperties.Controls.Add(this.lblPropertyName);
			this.tpGlobalProperties.Controls.Add(this.txtPropertyName);
			this.tpGlobalProperties.Controls.Add(this.lblPropertyDescription);
			this.tpGlobalProperties.Controls.Add(this.txtPropertyDescription);
			this.tpGlobalProperties.Controls.Add(this.btnAddProperty);
			this.tpGlobalProperties.Controls.Add(this.btnChangeProperty);
			this.tpGlobalProperties.Controls.Add(this.btnDeleteProperty);
			this.tpGlobalProperties.Name = "tpGlobalProperties";
			this.tpGlobalProperties.Text = "Global Properties";

			this.tcManager.Controls.Add(this.tpIdentifiers);
			this.tcManager.Controls.Add(this.tpGlobalProperties);
			this.tcManager.Dock = DockStyle.Fill;
			this.tcManager.Name = "tcManager";

			this.Controls.Add(this.tcManager);
			this.Name = "ApedIdentifiersAndGlobalPropertiesManagerCtl";
			this.Size = new Size(492, 348);
			this.ResumeLayout(false);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Fills both lists, so it replaces whatever was shown for an earlier database.
		/// </summary>
		public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
		{
			myDatabase = database;
			myApedDatabase = apedDatabase;
			ShowIdentifiers();
			ShowGlobalProperties();
		}

		/// <summary>
		/// Cast on every use. A database without ISupportsCompounds throws InvalidCastException
		/// here.
		/// </summary>
		private ICompoundManager CompoundManager
		{
			get { return ((ISupportsCompounds)myDatabase).CompoundManager; }
		}

		private void ShowIdentifiers()
		{
			ICollection identifiers = null;
			// The manager fills the collection through the ref parameter.
			CompoundManager.GetAllIdentifiers(ref identifiers);
			// Cleared before refilling, so the list shows only what the database now returns.
			lvIdentifiers.Items.Clear();
			foreach (IIdentifier identifier in identifiers)
			{
				ListViewItem item = new ListViewItem(identifier.Name);
				item.Tag = identifier;
				lvIdentifiers.Items.Add(item);
			}
		}

		private void ShowGlobalProperties()
		{
			ICollection properties = null;
			((ISupportsProperties)myDatabase).PropertyManager.GetAllProperties(null, false, ref properties);
			lvGlobalProperties.Items.Clear();
			foreach (IProperty property in properties)
			{
				// Only kind "GLOBAL" is listed, compared case-sensitively. Other property kinds
				// are skipped.
				if (property.Kind != "GLOBAL")
					continue;
				// Fills the Name, Description and Unit columns. Tag keeps the IProperty so
				// SelectedProperty can return it.
				ListViewItem item = new ListViewItem(new string[] { property.Name, property.Description, property.Unit });
				item.Tag = property;
				lvGlobalProperties.Items.Add(item);
			}
		}

		/// <summary>
		/// Runs a change on the database, then lists again what it changed and marks the
		/// database's globals to be loaded again; a refusal of the database is shown.
		/// </summary>
		private void Change(MethodInvoker change, MethodInvoker show)
		{
			try
			{
				// A refused change is reported, not rethrown, so the list is still reloaded and
				// the flags still set.
				change();
			}
			catch (GatewayException ex)
			{
				MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			// Reloading after failure too keeps the list matching the database rather than the
			// attempted edit.
			show();
			myApedDatabase.bGlobals = true;
			myApedDatabase.bProperties = true;
		}

		private IIdentifier SelectedIdentifier
		{
			// MultiSelect is off, so at most one row is selected. Returns null when none is.
			get { return lvIdentifiers.SelectedItems.Count == 0 ? null : (IIdentifier)lvIdentifiers.SelectedItems[0].Tag; }
		}

		private IProperty SelectedProperty
		{
			get { return lvGlobalProperties.SelectedItems.Count == 0 ? null : (IProperty)lvGlobalProperties.SelectedItems[0].Tag; }
		}

		#endregion

		#region Events

		private void lvIdentifiers_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing the selection leaves the last name in the box.
			if (SelectedIdentifier != null)
				txtIdentifier.Text = SelectedIdentifier.Name;
		}

		private void btnAddIdentifier_Click(object sender, EventArgs e)
		{
			string name = txtIdentifier.Text.Trim();
			// A blank name is ignored silently.
			if (name != "")
				Change(delegate { CompoundManager.AddIdentifier(name); }, ShowIdentifiers);
		}

		private void btnChangeIdentifier_Click(object sender, EventArgs e)
		{
			IIdentifier identifier = SelectedIdentifier;
			string name = txtIdentifier.Text.Trim();
			// Needs both a selected row and a non-blank new name; otherwise nothing happens.
			if (identifier != null && name != "")
				Change(delegate { CompoundManager.RenameIdentifier(identifier, name); }, ShowIdentifiers);
		}

		private void btnDeleteIdentifier_Click(object sender, EventArgs e)
		{
			IIdentifier identifier = SelectedIdentifier;
			if (identifier != null)
				Change(delegate { CompoundManager.RemoveIdentifier(identifier); }, ShowIdentifiers);
		}

		private void lvGlobalProperties_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (SelectedProperty != null)
			{
				txtPropertyName.Text = SelectedProperty.Name;
				txtPropertyDescription.Text = SelectedProperty.Description;
			}
		}

		private void btnAddProperty_Click(object sender, EventArgs e)
		{
			string name = txtPropertyName.Text.Trim();
			// The description is trimmed when the delegate runs, which Change does at once. No
			// unit is given here.
			if (name != "")
				Change(delegate { CompoundManager.AddGlobalProperty(name, txtPropertyDescription.Text.Trim()); }, ShowGlobalProperties);
		}

		private void btnChangeProperty_Click(object sender, EventArgs e)
		{
			IProperty property = SelectedProperty;
			string name = txtPropertyName.Text.Trim();
			if (property != null && name != "")
				Change(delegate { CompoundManager.ChangeGlobalProperty(property, name, txtPropertyDescription.Text.Trim()); }, ShowGlobalProperties);
		}

		private void btnDeleteProperty_Click(object sender, EventArgs e)
		{
			IProperty property = SelectedProperty;
			// Removes the selected property from the database. Nothing happens when no row is
			// selected.
			if (property != null)
				Change(delegate { CompoundManager.RemoveGlobalProperty(property); }, ShowGlobalProperties);
		}

		#endregion
	}
}
