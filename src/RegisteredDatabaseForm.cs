/*
 * Shows a RegisteredDatabaseControl in a fixed dialog, where the user enters or views a registered
 * database's alias, server, user, password, catalog and type. The three constructors set the mode.
 * Given an existing IDatabase, the form hides OK and relabels Cancel as "Close". Given a last
 * server and user, it clears GlobalControl.bRegister and may prefill those fields. The
 * parameterless one only sets the SQL Server type. Nearly every public property forwards to the
 * control, so a caller reads the entered values after ShowDialog returns. OK sets
 * GlobalControl.bRegister only after the control's ValidateInput passes, and Cancel clears it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using BelneLia.APED.Controls;

namespace BelneLia.APED.ApedDataManager
{
	#region class RegisteredDatabaseForm

	internal class RegisteredDatabaseForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Holds every field value; apart from bEdit's backing flag, the form keeps no copies of
        /// its own, so property reads always reflect the control's current state.
        /// </summary>
        private BelneLia.APED.Controls.RegisteredDatabaseControl registeredDatabaseControl1;
		private System.Windows.Forms.Button btnOkay;
		private System.Windows.Forms.Button btnCancel;
        private System.ComponentModel.Container components = null;
        private IDatabase myDatabase = null;
        private SortedList myApedDatabases = null;

        #region Constructors/Dispose

        public RegisteredDatabaseForm(SortedList apedDatabases, IDatabase database)
		{
			InitializeComponent();
            myApedDatabases = apedDatabases;
            myDatabase = database;
            // OK is hidden, so the dialog can only end through the relabeled Cancel button, which
            // yields DialogResult.Cancel.
            btnOkay.Visible = false;
            btnCancel.Text = "Close";
            this.registeredDatabaseControl1.DatabaseType = RegisteredDatabaseControl.DatabaseTypes.SqlServer;
            this.registeredDatabaseControl1.SetApedDatabases(myApedDatabases, myDatabase);
		}
        public RegisteredDatabaseForm(SortedList apedDatabases,string lastServerName, string lastUserName)
        {
            InitializeComponent();
            myApedDatabases = apedDatabases;
            // Cleared up front so that a caller checking GlobalControl.bRegister after the dialog
            // sees true only when OK passed validation.
            GlobalControl.bRegister = false;
            this.registeredDatabaseControl1.DatabaseType = RegisteredDatabaseControl.DatabaseTypes.SqlServer;
            this.registeredDatabaseControl1.SetApedDatabases(myApedDatabases);
            // Prefills only a non-empty server name that contains none of the case-sensitive
            // substrings "pipe", "tsql" or "query". A remembered name containing "pipe" leaves
            // both fields blank, and so does an empty or null server name.
            if (!String.IsNullOrEmpty(lastServerName) && !lastServerName.Contains("pipe") && !lastServerName.Contains("tsql")
                && !lastServerName.Contains("query"))
                this.registeredDatabaseControl1.SetLastServerAndUserName(lastServerName, lastUserName);
        }
        /// <summary>
        /// Passes no database list to the control; SynchronizationSelectionForm.AddDatabase opens
        /// the dialog this way.
        /// </summary>
        public RegisteredDatabaseForm()
        {
            InitializeComponent();
            this.registeredDatabaseControl1.DatabaseType = RegisteredDatabaseControl.DatabaseTypes.SqlServer;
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

		#region Methods

		#region Enums

		/// <summary>
		/// Form-level mirror of RegisteredDatabaseControl.DatabaseTypes; the DatabaseType property
		/// converts between the two.
		/// </summary>
		public enum DatabaseTypes
		{
			SqlServer = 0,
			Oracle = 1
		}
		#endregion

		#endregion

		#region Windows Form Designer generated code

        #region InitializeComponent
        
        /// <summary>
        /// OK is the AcceptButton and Cancel is the CancelButton, so Enter and Escape map to those
        /// buttons.
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegisteredDatabaseForm));
            this.registeredDatabaseControl1 = new BelneLia.APED.Controls.RegisteredDatabaseControl();
            this.btnOkay = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // registeredDatabaseControl1
            // 
            this.registeredDatabaseControl1.AliasIsReadOnly = false;
            this.registeredDatabaseControl1.bEdit = false;
            this.registeredDatabaseControl1.Location = new System.Drawing.Point(8, 8);
            this.registeredDatabaseControl1.Name = "registeredDatabaseControl1";
            this.registeredDatabaseControl1.Size = new System.Drawing.Size(360, 354);
            this.registeredDatabaseControl1.TabIndex = 0;
            // 
            // btnOkay
            // 
            this.btnOkay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOkay.Location = new System.Drawing.Point(192, 370);
            this.btnOkay.Name = "btnOkay";
            this.btnOkay.Size = new System.Drawing.Size(80, 24);
            this.btnOkay.TabIndex = 1;
            this.btnOkay.Text = "OK";
            this.btnOkay.Click += new System.EventHandler(this.btnOkay_Click);
            this.btnOkay.MouseEnter += new System.EventHandler(this.btnOkay_MouseEnter);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(288, 370);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnCancel.MouseEnter += new System.EventHandler(this.btnCancel_MouseEnter);
            // 
            // RegisteredDatabaseForm
            // 
            this.AcceptButton = this.btnOkay;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(376, 401);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOkay);
            this.Controls.Add(this.registeredDatabaseControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisteredDatabaseForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Registered Properties Databases";
            this.Load += new System.EventHandler(this.RegisteredDatabaseForm_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            this.ResumeLayout(false);
        }

        #endregion
        
        #region RegisteredDatabaseForm_Load

        /// <summary>
        /// Puts focus in the control's first input once the form is shown.
        /// </summary>
        private void RegisteredDatabaseForm_Load(object sender, System.EventArgs e)
        {
            this.registeredDatabaseControl1.SetFocus1();
   
        }
        
        #endregion

        #region OnKeyPress

        private void OnKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
        }

        #endregion

        #region OnKeyDown
        /// <summary>
        /// Tab or Return handled at the form level sends focus back into the control; the KeyPress
        /// handler above does nothing.
        /// </summary>
        private void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Tab || e.KeyCode == Keys.Return)
            {
                registeredDatabaseControl1.SetFocus();
            }
        }
        #endregion
        #endregion
       
        #region Page Custom Events

        #region btnOkay_MouseEnter

        /// <summary>
        /// Static flag set true when the pointer enters OK and false when it enters Cancel, so it
        /// records which button was entered last.
        /// </summary>
        private void btnOkay_MouseEnter(object sender, System.EventArgs e)
        {
            ApedGlobal.bCheck = true; 
        }

        #endregion

        #region btnOkay_Click

        /// <summary>
        /// A failed validation leaves the dialog open and bRegister unchanged. On success, setting
        /// DialogResult ends the modal dialog.
        /// </summary>
        private void btnOkay_Click(object sender, System.EventArgs e)
        {
            if (this.registeredDatabaseControl1.ValidateInput())
            {
                GlobalControl.bRegister = true;
                this.DialogResult = DialogResult.OK;
            }
        }
        #endregion btnOkay_Click

        #region btnCancel_MouseEnter
        private void btnCancel_MouseEnter(object sender, System.EventArgs e)
        {
            ApedGlobal.bCheck = false; 
        }
        #endregion 

        #region btnCancel_Click
        /// <summary>
        /// Clears bRegister on every cancel, whichever constructor opened the form.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            GlobalControl.bRegister = false;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
       }

        #endregion

        #endregion

        #region Properties

        private bool mybEdit;
        /// <summary>
        /// Setting true puts the control into edit mode and calls SetEditStatus. Setting false only
        /// stores the flag and leaves the control as it was.
        /// </summary>
        public bool bEdit
        {
            get { return this.mybEdit; }
            set
            {
                mybEdit = value;
                if (mybEdit == true)
                {
                    this.registeredDatabaseControl1.bEdit = true;
                    this.registeredDatabaseControl1.SetEditStatus(); 
                }
            }
        }
        public ArrayList DatabaseAlias
        {
            get { return this.registeredDatabaseControl1.DatabaseAlias; }
            set { this.registeredDatabaseControl1.DatabaseAlias = value; }
        }

        public SortedList IDatabaseList
        {
            get { return this.registeredDatabaseControl1.IDatabaseList; }
            set {  this.registeredDatabaseControl1.IDatabaseList = value; }
        }

		/// <summary>
		/// Anything the control reports other than SqlServer reads as Oracle, and any value other
		/// than SqlServer is written as Oracle.
		/// </summary>
		public DatabaseTypes DatabaseType
		{
			get
			{
                if (registeredDatabaseControl1.DatabaseType == RegisteredDatabaseControl.DatabaseTypes.SqlServer)
                    return DatabaseTypes.SqlServer;
                else
                    return DatabaseTypes.Oracle;
             }
			set
			{
				if (value == DatabaseTypes.SqlServer)
				{
                    this.registeredDatabaseControl1.DatabaseType = RegisteredDatabaseControl.DatabaseTypes.SqlServer;
				}
				else
				{
                    this.registeredDatabaseControl1.DatabaseType = RegisteredDatabaseControl.DatabaseTypes.Oracle;
				}
			}
		}

		public string ServerName
		{
			get
			{ return this.registeredDatabaseControl1.ServerName; }
			set
			{ this.registeredDatabaseControl1.ServerName = value; }
		}

        public ArrayList DatabaseName
        {
            get { return this.registeredDatabaseControl1.DatabaseName; }
            set { this.registeredDatabaseControl1.DatabaseName = value; }
        }

		public string Username
		{
            get { return this.registeredDatabaseControl1.Username; }
            set { this.registeredDatabaseControl1.Username = value; }
		}

	    /// <summary>
	    /// No setter, so a password cannot be preset through the form.
	    /// </summary>
	    public string Password
        {
            get { return this.registeredDatabaseControl1.Password; }
        }

        public ArrayList InitialCatalog
        {
            get { return this.registeredDatabaseControl1.InitialCatalog; }
            set { this.registeredDatabaseControl1.InitialCatalog = value; }
        }
        public bool PasswordChanged
        {
            get { return this.registeredDatabaseControl1.PasswordChanged; }
        }

        public bool AliasIsReadOnly
        {
            get { return this.registeredDatabaseControl1.AliasIsReadOnly; }
            set { this.registeredDatabaseControl1.AliasIsReadOnly = value; }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Shows a required-alias message and returns false only when the control's alias list is
        /// null; an empty but non-null list passes.
        /// </summary>
        private bool validateInput()
        {
            bool bValid = true;
            if (this.registeredDatabaseControl1.DatabaseAlias == null)
            {
                MessageBox.Show("The database alias is required.", null, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                bValid = false;
            }
            return bValid;
        }

        #endregion
	}
    #endregion RegisteredDatabaseForm
}
