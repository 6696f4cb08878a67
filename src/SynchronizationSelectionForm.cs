/*
 * Lets the user pick a source database, a target database and a synchronization mode. The caller
 * sets Databases, which fills both combo boxes. After ShowDialog returns OK, the caller reads
 * SourceDatabase and TargetDatabase, which are the combo texts captured on OK, and
 * SynchronizationType: 1 for a full copy, 2 for changes, 3 for a new database. Each "..." button
 * opens RegisteredDatabaseForm, connects a new SqlServerDatabase, adds its alias to the matching
 * combo and exposes it through AddedDatabase. Choosing the create-new mode disables the target
 * combo and its add button.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelneLia.APED.ApedDataProvider;

namespace BelneLia.APED.ApedDataManager
{
	#region class SynchronizationSelectionForm

	public class SynchronizationSelectionForm : System.Windows.Forms.Form
	{
		#region Controls

		private System.Windows.Forms.Button btnOkay;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// 1 is a full copy, 2 copies changes, 3 creates a new database.
		/// </summary>
		private int syncType;
		private string sourceDatabase;
		private string targetDatabase;
		private System.Collections.ArrayList myDatabases;
		/// <summary>
		/// Holds only the most recently connected database; a second add replaces the first.
		/// </summary>
		private IDatabase addedDatabase;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lblSource;
		private System.Windows.Forms.Label lblTarget;
		private System.Windows.Forms.RadioButton radioSyncCopyCreateNew;
		private System.Windows.Forms.RadioButton radioSyncCopyTo;
		private System.Windows.Forms.RadioButton radioSyncCopyChangesTo;
		private System.Windows.Forms.ComboBox cmbSource;
		private System.Windows.Forms.ComboBox cmbTarget;
		private System.Windows.Forms.Button btnAddTargetDatabase;
		private System.Windows.Forms.Button btnAddSourceDatabase;
        private System.ComponentModel.Container components = null;

		#endregion
		#region Constructors/Dispose

		public SynchronizationSelectionForm()
		{
			InitializeComponent();
			// Starts at 1 to match radioSyncCopyTo, which the designer checks by default.
			this.SynchronizationType = 1;
			addedDatabase = null;

			System.Windows.Forms.ToolTip addToolTip = new ToolTip();
			System.Windows.Forms.ToolTip addToolTip2 = new ToolTip();
			addToolTip.SetToolTip(this.btnAddSourceDatabase, "Add database");
			addToolTip2.SetToolTip(this.btnAddTargetDatabase, "Add database");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#endregion
		#region Windows Form Designer generated code
        private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SynchronizationSelectionForm));
            this.btnOkay = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnAddSourceDatabase = new System.Windows.Forms.Button();
            this.btnAddTargetDatabase = new System.Windows.Forms.Button();
            this.radioSyncCopyCreateNew = new System.Windows.Forms.RadioButton();
            this.radioSyncCopyTo = new System.Windows.Forms.RadioButton();
            this.radioSyncCopyChangesTo = new System.Windows.Forms.RadioButton();
            this.lblTarget = new System.Windows.Forms.Label();
            this.lblSource = new System.Windows.Forms.Label();
            this.cmbTarget = new System.Windows.Forms.ComboBox();
            this.cmbSource = new System.Windows.Forms.ComboBox();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOkay
            // 
            this.btnOkay.Location = new System.Drawing.Point(184, 240);
            this.btnOkay.Name = "btnOkay";
            this.btnOkay.Size = new System.Drawing.Size(80, 24);
            this.btnOkay.TabIndex = 18;
            this.btnOkay.Text = "OK";
            this.btnOkay.Click += new System.EventHandler(this.btnOkay_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(296, 240);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 20;
            this.btnCancel.Text = "Cancel";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnAddSourceDatabase);
            this.groupBox2.Controls.Add(this.btnAddTargetDatabase);
            this.groupBox2.Controls.Add(this.radioSyncCopyCreateNew);
            this.groupBox2.Controls.Add(this.radioSyncCopyTo);
            this.groupBox2.Controls.Add(this.radioSyncCopyChangesTo);
            this.groupBox2.Controls.Add(this.lblTarget);
            this.groupBox2.Controls.Add(this.lblSource);
            this.groupBox2.Controls.Add(this.cmbTarget);
            this.groupBox2.Controls.Add(this.cmbSource);
            this.groupBox2.Location = new System.Drawing.Point(8, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(376, 216);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Select Databases";
            // 
            // btnAddSourceDatabase
            // 
            this.btnAddSourceDatabase.Location = new System.Drawing.Point(184, 48);
            this.btnAddSourceDatabase.Name = "btnAddSourceDatabase";
            this.btnAddSourceDatabase.Size = new System.Drawing.Size(32, 24);
            this.btnAddSourceDatabase.TabIndex = 1;
            this.btnAddSourceDatabase.Text = "...";
            this.btnAddSourceDatabase.Click += new System.EventHandler(this.btnAddSourceDatabase_Click);
            // 
            // btnAddTargetDatabase
            // 
            this.btnAddTargetDatabase.Location = new System.Drawing.Point(184, 104);
            this.btnAddTargetDatabase.Name = "btnAddTargetDatabase";
            this.btnAddTargetDatabase.Size = new System.Drawing.Size(32, 23);
            this.btnAddTargetDatabase.TabIndex = 3;
            this.btnAddTargetDatabase.Text = "...";
            this.btnAddTargetDatabase.Click += new System.EventHandler(this.btnAddTargetDatabase_Click);
            // 
            // radioSyncCopyCreateNew
            // 
            this.radioSyncCopyCreateNew.Location = new System.Drawing.Point(16, 192);
            this.radioSyncCopyCreateNew.Name = "radioSyncCopyCreateNew";
            this.radioSyncCopyCreateNew.Size = new System.Drawing.Size(200, 16);
            this.radioSyncCopyCreateNew.TabIndex = 6;
            this.radioSyncCopyCreateNew.Text = "Create new Database to Copy To";
            this.radioSyncCopyCreateNew.Click += new System.EventHandler(this.radioSyncCopyCreateNew_Click);
            // 
            // radioSyncCopyTo
            // 
            this.radioSyncCopyTo.Checked = true;
            this.radioSyncCopyTo.Location = new System.Drawing.Point(16, 144);
            this.radioSyncCopyTo.Name = "radioSyncCopyTo";
            this.radioSyncCopyTo.Size = new System.Drawing.Size(200, 16);
            this.radioSyncCopyTo.TabIndex = 4;
            this.radioSyncCopyTo.TabStop = true;
            this.radioSyncCopyTo.Text = "Copy full Database";
            this.radioSyncCopyTo.Click += new System.EventHandler(this.radioSyncCopyTo_Click);
            // 
            // radioSyncCopyChangesTo
            // 
            this.radioSyncCopyChangesTo.Location = new System.Drawing.Point(16, 168);
            this.radioSyncCopyChangesTo.Name = "radioSyncCopyChangesTo";
            this.radioSyncCopyChangesTo.Size = new System.Drawing.Size(200, 16);
            this.radioSyncCopyChangesTo.TabIndex = 5;
            this.radioSyncCopyChangesTo.Text = "Copy Database Changes";
            this.radioSyncCopyChangesTo.Click += new System.EventHandler(this.radioSyncCopyChangesTo_Click);
            // 
            // lblTarget
            // 
            this.lblTarget.Location = new System.Drawing.Point(24, 80);
            this.lblTarget.Name = "lblTarget";
            this.lblTarget.Size = new System.Drawing.Size(112, 16);
            this.lblTarget.TabIndex = 3;
            this.lblTarget.Text = "Target Database";
            // 
            // lblSource
            // 
            this.lblSource.Location = new System.Drawing.Point(24, 24);
            this.lblSource.Name = "lblSource";
            this.lblSource.Size = new System.Drawing.Size(112, 16);
            this.lblSource.TabIndex = 2;
            this.lblSource.Text = "Source Database";
            // 
            // cmbTarget
            // 
            this.cmbTarget.Location = new System.Drawing.Point(24, 104);
            this.cmbTarget.Name = "cmbTarget";
            this.cmbTarget.Size = new System.Drawing.Size(144, 21);
            this.cmbTarget.TabIndex = 2;
            // 
            // cmbSource
            // 
            this.cmbSource.Location = new System.Drawing.Point(24, 48);
            this.cmbSource.Name = "cmbSource";
            this.cmbSource.Size = new System.Drawing.Size(144, 21);
            this.cmbSource.TabIndex = 0;
            // 
            // SynchronizationSelectionForm
            // 
            this.AcceptButton = this.btnOkay;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(394, 280);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOkay);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SynchronizationSelectionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Database Synchronization";
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		#endregion
		#region OK/Cancel Events
		#region btnOkay_Click
		/// <summary>
		/// Uses Text rather than SelectedItem, so typed names count too. The target text is still
		/// captured when the create-new mode has disabled its combo.
		/// </summary>
		private void btnOkay_Click(object sender, System.EventArgs e)
		{
			sourceDatabase = cmbSource.Text;
			targetDatabase = cmbTarget.Text;
			DialogResult = DialogResult.OK;
		}
		#endregion
		#region Radio Buttons
		#region radioSyncCopyTo_Click

		/// <summary>
		/// Radio buttons are already checked when Click fires, so CheckComboBox sees the new
		/// choice.
		/// </summary>
		private void radioSyncCopyTo_Click(object sender, System.EventArgs e)
		{
			CheckComboBox();
			syncType = 1;
		}

		#endregion
		#region radioSyncCopyChangesTo_Click

		private void radioSyncCopyChangesTo_Click(object sender, System.EventArgs e)
		{
			CheckComboBox();
			syncType = 2;
		}

		#endregion
		#region radioSyncCopyCreateNew_Click

		private void radioSyncCopyCreateNew_Click(object sender, System.EventArgs e)
		{
			CheckComboBox();
			syncType = 3;
		}

		#endregion
		#endregion
		#region Properties

		public IDatabase AddedDatabase
		{
			get{return addedDatabase;}
		}
		/// <summary>
		/// The setter appends to the combos without clearing them, so assigning twice lists every
		/// name twice.
		/// </summary>
		public System.Collections.ArrayList Databases
		{
			get {return myDatabases;}
			set 
			{
				myDatabases = value;
				AddDatabasesToComboBoxes();
			}
		}

		public int SynchronizationType
		{
			get {return syncType;}
			set {syncType = value;}
		}

		public string SourceDatabase
		{
			get {return sourceDatabase;}
		}
		public string TargetDatabase
		{
			get {return targetDatabase;}
		}

		#endregion
		#region Event Handlers
		#region AddDatabasesToComboBoxes
		/// <summary>
		/// The target preselects the second entry so the defaults differ. With two databases the
		/// source is index 0 and the target index 1; with only one, the target has no selection.
		/// </summary>
		private void AddDatabasesToComboBoxes()
		{
			for(int i=0; i < myDatabases.Count; i++)
			{
				cmbSource.Items.Add(myDatabases[i]);
				cmbTarget.Items.Add(myDatabases[i]);
			}
			if(cmbSource.Items.Count > 0)
				cmbSource.SelectedIndex = 0;
			if(cmbTarget.Items.Count > 1)
				cmbTarget.SelectedIndex = 1;
		}
		#endregion
		#region CheckComboBox
		private void CheckComboBox()
		{
			if(radioSyncCopyCreateNew.Checked)
			{
				cmbTarget.Enabled = false;
				btnAddTargetDatabase.Enabled = false;
			}
			else
			{
				cmbTarget.Enabled = true;
				btnAddTargetDatabase.Enabled = true;
			}
		}
		#endregion
		#endregion
		#region Messages
		#region Connect and Add Source or Target Database
		private void btnAddTargetDatabase_Click(object sender, System.EventArgs e)
		{
			AddDatabase(false);
		}
		/// <summary>
		/// Only a SQL Server choice makes a connection. For any other type, dbName stays "" and
		/// that empty string is added to the combo.
		/// </summary>
		private void AddDatabase(bool IsSource)
		{
			try
			{
				RegisteredDatabaseForm dbPropForm = new RegisteredDatabaseForm();
				if(dbPropForm.ShowDialog() == DialogResult.OK)
				{
					string dbName = "";
					string uName = null;
					string pswd = null;

					// An empty username leaves uName and pswd null, which goes to Connect as a
					// connection without credentials.
					if(dbPropForm.Username != "")
					{
						uName = dbPropForm.Username;
						pswd = dbPropForm.Password;
					}

					if(dbPropForm.DatabaseType == RegisteredDatabaseForm.DatabaseTypes.SqlServer)
					{
            SqlServerDatabase newSqlServerDB = new SqlServerDatabase();
            // Uses only the first alias and first catalog entries. An empty list throws, and that
            // error lands in the catch below, like any failure from Connect.
            newSqlServerDB.Connect(dbPropForm.DatabaseAlias[0].ToString(), dbPropForm.ServerName, uName, pswd, dbPropForm.InitialCatalog[0].ToString());
            addedDatabase = newSqlServerDB;
            dbName = newSqlServerDB.Alias;
					}
					if(IsSource)
					{
						cmbSource.Items.Add(dbName);
						// Selects the entry just added, which is the last item.
						cmbSource.SelectedIndex = cmbSource.Items.Count- 1;
					}
					else
					{
						cmbTarget.Items.Add(dbName);
						cmbTarget.SelectedIndex = cmbTarget.Items.Count - 1;
					}
				}
				dbPropForm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show("There was an error adding the database. " + ex.Message, "APED", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}
		private void btnAddSourceDatabase_Click(object sender, System.EventArgs e)
		{
			AddDatabase(true);
		}
		#endregion
		#endregion
	}
	#endregion
}
