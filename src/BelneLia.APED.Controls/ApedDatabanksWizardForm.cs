/*
 * Runs one of three databank tasks on a database and reports success to its caller. The
 * constructor indexes the database's databanks by name and lists them. EnableRadioButtons and
 * SetDatabankToMergeData narrow the tasks and can fix the target. On Finish, ReadScript parses the
 * script file into sections, the target databank is found or created, and ApplyScript copies
 * values into it from each source databank the script lists through CopyDatabankValues. Success
 * raises FinishClicked and closes with OK; any exception shows a message and leaves the wizard
 * open.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using BelneLia.APED.ApedDataProvider;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Wizard that creates databanks in a database, or adds data to one (merge mode, from a
    /// data transfer script). EnableRadioButtons takes boxed ints (ManageAPEDState) or a boxed
    /// ApedGlobal.DMWizardLaunchState.
    /// The tasks: create a new databank (name, description, kinds of data), optionally filled from
    /// a script; add data from a script to an existing databank (in merge mode the databank that
    /// SetDatabankToMergeData gave); migrate data with a script into the databank that the
    /// script's options name (created when missing). A script (.aprdts, as the databank node's
    /// "Create Databank Script File..." writes it) names the source databanks (Alias.Name, in
    /// order of preference), the properties and the compounds (by an identifier) whose values are
    /// copied, and whether values already in the target are overwritten.
    /// </summary>
    public class ApedDatabanksWizardForm : System.Windows.Forms.Form
    {
        #region Private members
        private GroupBox gbTask;
        private RadioButton rbCreateDBStructure;
        private RadioButton rbAddAndChangeDatabanks;
        private RadioButton rbMigrateFromLegacyFiles;
        private Label lblName;
        private TextBox txtName;
        private Label lblDescription;
        private TextBox txtDescription;
        private CheckBox chkPure;
        private CheckBox chkBinary;
        private Label lblDatabank;
        private ComboBox cboDatabank;
        private Label lblScriptFile;
        private TextBox txtScriptFile;
        private Button btnBrowse;
        private Button btnFinish;
        private Button btnCancel;

        /// <summary>
        /// The database the wizard works on. New databanks are created in it, and source databanks
        /// with its alias are read from it.
        /// </summary>
        private IDatabase myDatabase = null;
        /// <summary>
        /// Registered databases keyed by alias, each an IApedDatabase, used to find source
        /// databases of other aliases. It may be null.
        /// </summary>
        private SortedList myApedDatabases = null;
        /// <summary>
        /// Maps databank name to IDatabank for the target database. It is filled once in the
        /// constructor, and databanks created later are not added.
        /// </summary>
        private SortedList myDatabanks = new SortedList();
        /// <summary>
        /// When set, the add task always uses this databank and the databank combo stays disabled.
        /// </summary>
        private IDatabank myMergeToDbank = null;
        private string myUserPassword = "";
        /// <summary>
        /// Set when any CopyDatabankValues call returns true, and read through bCompoundsChanged.
        /// </summary>
        private bool mybCompoundsChanged = false;
        #endregion

        #region Constructors

        public ApedDatabanksWizardForm(IDatabase database, SortedList apedDatabases)
        {
            myDatabase = database;
            myApedDatabases = apedDatabases;
            InitializeComponent();

            IDatabankCollection databanks = null;
            myDatabase.EnumerateDatabanks(ref databanks);
            foreach (IDatabank databank in databanks)
            {
                // Assigning by key means a repeated name keeps the last databank, while the combo
                // lists the name once per databank.
                myDatabanks[databank.Name] = databank;
                cboDatabank.Items.Add(databank.Name);
            }
            // Create is the checked task until EnableRadioButtons picks another.
            rbCreateDBStructure.Checked = true;
            UpdateControls();
        }

        private void InitializeComponent()
        {
            this.gbTask = new GroupBox();
            this.rbCreateDBStructure = new RadioButton();
            this.rbAddAndChangeDatabanks = new RadioButton();
            this.rbMigrateFromLegacyFiles = new RadioButton();
            this.lblName = new Label();
            this.txtName = new TextBox();
            this.lblDescription = new Label();
            this.txtDescription = new TextBox();
            this.chkPure = new CheckBox();
            this.chkBinary = new CheckBox();
            this.lblDatabank = new Label();
            this.cboDatabank = new ComboBox();
            this.lblScriptFile = new Label();
            this.txtScriptFile = new TextBox();
            this.btnBrowse = new Button();
            this.btnFinish = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            this.gbTask.Location = new Point(12, 8);
            this.gbTask.Name = "gbTask";
            this.gbTask.Size = new Size(456, 96);
            this.gbTask.Text = "Task";

            this.rbCreateDBStructure.Location = new Point(12, 18);
            this.rbCreateDBStructure.Name = "rbCreateDBStructure";
            this.rbCreateDBStructure.Size = new Size(430, 22);
            this.rbCreateDBStructure.Text = "&Create a new databank";
            this.rbCreateDBStructure.CheckedChanged += new EventHandler(this.rbTask_CheckedChanged);

            this.rbAddAndChangeDatabanks.Location = new Point(12, 42);
            this.rbAddAndChangeDatabanks.Name = "rbAddAndChangeDatabanks";
            this.rbAddAndChangeDatabanks.Size = new Size(430, 22);
            this.rbAddAndChangeDatabanks.Text = "&Add data to a databank using a script file";
            this.rbAddAndChangeDatabanks.CheckedChanged += new EventHandler(this.rbTask_CheckedChanged);

            this.rbMigrateFromLegacyFiles.Location = new Point(12, 66);
            this.rbMigrateFromLegacyFiles.Name = "rbMigrateFromLegacyFiles";
            this.rbMigrateFromLegacyFiles.Size = new Size(430, 22);
            this.rbMigrateFromLegacyFiles.Text = "&Migrate data into the databank that a script file names";
            this.rbMigrateFromLegacyFiles.CheckedChanged += new EventHandler(this.rbTask_CheckedChanged);

            this.gbTask.Controls.Add(this.rbCreateDBStructure);
            this.gbTask.Controls.Add(this.rbAddAndChangeDatabanks);
            this.gbTask.Controls.Add(this.rbMigrateFromLegacyFiles);

            this.lblName.Location = new Point(12, 117);
            this.lblName.Name = "lblName";
            this.lblName.Size = new Size(110, 20);
            this.lblName.Text = "Databank &name:";

            this.txtName.Location = new Point(126, 114);
            this.txtName.Name = "txtName";
            this.txtName.Size = new Size(342, 20);

            this.lblDescription.Location = new Point(12, 145);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new Size(110, 20);
            this.lblDescription.Text = "&Description:";

            this.txtDescription.Location = new Point(126, 142);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new Size(342, 20);

            this.chkPure.Location = new Point(126, 168);
            this.chkPure.Name = "chkPure";
            this.chkPure.Size = new Size(110, 22);
            this.chkPure.Text = "&Pure data";

            this.chkBinary.Location = new Point(240, 168);
            this.chkBinary.Name = "chkBinary";
            this.chkBinary.Size = new Size(228, 22);
            this.chkBinary.Text = "&Interaction parameters";

            this.lblDatabank.Location = new Point(12, 203);
            this.lblDatabank.Name = "lblDatabank";
            this.lblDatabank.Size = new Size(110, 20);
            this.lblDatabank.Text = "Add data &to:";

            this.cboDatabank.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboDatabank.Location = new Point(126, 200);
            this.cboDatabank.Name = "cboDatabank";
            this.cboDatabank.Size = new Size(342, 21);

            this.lblScriptFile.Location = new Point(12, 235);
            this.lblScriptFile.Name = "lblScriptFile";
            this.lblScriptFile.Size = new Size(110, 20);
            this.lblScriptFile.Text = "&Script file:";

            this.txtScriptFile.Location = new Point(126, 232);
            this.txtScriptFile.Name = "txtScriptFile";
            this.txtScriptFile.Size = new Size(261, 20);

            this.btnBrowse.Location = new Point(393, 230);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(75, 24);
            this.btnBrowse.Text = "&Browse...";
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);

            this.btnFinish.Location = new Point(312, 272);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new Size(75, 24);
            this.btnFinish.Text = "&Finish";
            this.btnFinish.Click += new EventHandler(this.btnFinish_Click);

            this.btnCancel.Location = new Point(393, 272);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 24);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

            this.AcceptButton = this.btnFinish;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(480, 308);
            this.Controls.Add(this.gbTask);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.chkPure);
            this.Controls.Add(this.chkBinary);
            this.Controls.Add(this.lblDatabank);
            this.Controls.Add(this.cboDatabank);
            this.Controls.Add(this.lblScriptFile);
            this.Controls.Add(this.txtScriptFile);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApedDatabanksWizardForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Manage Databanks";
            ApedApplication.SetApplicationIcon(this);
            this.ResumeLayout(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with null event arguments just before the wizard closes with OK.
        /// </summary>
        public event ApedClickEventHandler FinishClicked;

        #endregion

        #region Properties

        /// <summary>
        /// The user's password when the node knows it; the wizard works on the database's own
        /// connection.
        /// </summary>
        public string UserPassword
        {
            set { myUserPassword = value; }
        }

        /// <summary>
        /// True when a script added compounds to the database.
        /// </summary>
        public bool bCompoundsChanged
        {
            get { return mybCompoundsChanged; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The databank that data is added to (merge mode); null for none.
        /// </summary>
        public void SetDatabankToMergeData(IDatabank databank)
        {
            myMergeToDbank = databank;
            if (databank != null)
            {
                // Shows the merge target in the combo, and UpdateControls then keeps the combo
                // disabled.
                cboDatabank.SelectedItem = databank.Name;
            }
        }

        /// <summary>
        /// Enables the tasks of the states listed (ManageAPEDState values; DBANK_NODE_MERGE_ADD
        /// enables adding data to the merge databank only) and checks the first of them.
        /// </summary>
        public void EnableRadioButtons(ArrayList radioButtons)
        {
            RadioButton[] tasks = { rbCreateDBStructure, rbAddAndChangeDatabanks, rbMigrateFromLegacyFiles };
            foreach (RadioButton task in tasks)
            {
                // All tasks start disabled, so only those listed become available.
                task.Enabled = false;
            }
            foreach (object state in radioButtons)
            {
                // Each entry is unboxed to an int, and tasks[i] is enabled. After the merge
                // mapping below, the value must lie from 0 to 2 or the indexing throws.
                int i = (int)state;
                // The merge state enables the same task as ManageAPEDState.AddAndChangeDatabanks.
                if (i == (int)ApedGlobal.DMWizardLaunchState.DBANK_NODE_MERGE_ADD)
                {
                    i = (int)ManageAPEDState.AddAndChangeDatabanks;
                }
                tasks[i].Enabled = true;
            }
            // Checks the first enabled task in the order create, add, migrate. With none enabled,
            // the checked task stays as it was.
            foreach (RadioButton task in tasks)
            {
                if (task.Enabled)
                {
                    task.Checked = true;
                    break;
                }
            }
            UpdateControls();
        }

        /// <summary>
        /// Enables the fields of the checked task.
        /// </summary>
        private void UpdateControls()
        {
            bool create = rbCreateDBStructure.Checked;
            txtName.Enabled = create;
            txtDescription.Enabled = create;
            chkPure.Enabled = create;
            chkBinary.Enabled = create;
            // The databank combo serves only the add task, and it stays disabled when a merge
            // databank fixes the target.
            cboDatabank.Enabled = rbAddAndChangeDatabanks.Checked && myMergeToDbank == null;
        }

        /// <summary>
        /// The sections of a script file: section name to its lines (comments and blank lines
        /// left out). Lines of the options section are "name=value".
        /// </summary>
        private static Hashtable ReadScript(string path)
        {
            Hashtable sections = new Hashtable();
            ArrayList lines = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                // Lines are trimmed first, so indented lines starting with ';' are skipped too.
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                // A closing tag ends the current section whatever its name, and lines after it and
                // before the next opening tag are dropped.
                if (line.StartsWith("</"))
                {
                    lines = null;
                }
                else if (line.StartsWith("<") && line.EndsWith(">"))
                {
                    lines = new ArrayList();
                    // Section names are keyed in lower case without the brackets, so <Options>
                    // becomes options. A section given twice keeps only its last lines.
                    sections[line.Substring(1, line.Length - 2).ToLowerInvariant()] = lines;
                }
                else if (lines != null)
                {
                    lines.Add(line);
                }
            }
            // All four sections must exist, even if empty. A missing one throws a
            // GatewayException, which btnFinish_Click shows.
            foreach (string section in new string[] { "options", "database.databanks", "properties", "compounds" })
            {
                if (!sections.Contains(section))
                    throw new GatewayException("The script file " + path + " has no <" + section + "> section.");
            }
            return sections;
        }

        /// <summary>
        /// The value of an option of the script (in its options section unless another is
        /// named); "" when it is not given.
        /// </summary>
        private static string ScriptOption(Hashtable script, string name, string section = "options")
        {
            // A missing section gives "" rather than an error.
            if (!script.Contains(section))
                return "";
            foreach (string line in (ArrayList)script[section])
            {
                int i = line.IndexOf('=');
                // The key before the first '=' is trimmed and lower-cased before comparing, so
                // name must be given in lower case, and a line starting with '=' is skipped. The
                // first matching line wins; for example, "Overwrite-Data = Yes" matches
                // overwrite-data and returns Yes.
                if (i > 0 && line.Substring(0, i).Trim().ToLowerInvariant() == name)
                    return line.Substring(i + 1).Trim();
            }
            return "";
        }

        /// <summary>
        /// Copies the values that the script lists from its source databanks to the target.
        /// With overwrite-data=yes the sources are taken from the least preferred to the most,
        /// so the preferred one's values stay; with no, from the most preferred on, and values
        /// already in the target are kept. With transfer-reaction-data=yes (section reactions)
        /// the sources' reactions are copied too, by the same rules.
        /// </summary>
        private void ApplyScript(Hashtable script, IDatabank target)
        {
            bool overwrite = ScriptOption(script, "overwrite-data").ToLowerInvariant() == "yes";
            bool reactions = ScriptOption(script, "transfer-reaction-data", "reactions").ToLowerInvariant() == "yes";
            // Compounds are matched by the first line of the identifier section, or by ALIAS when
            // that section is missing or empty.
            string identifier = script.Contains("identifier") && ((ArrayList)script["identifier"]).Count > 0 ? (string)((ArrayList)script["identifier"])[0] : "ALIAS";
            // A copy, so reversing it leaves the script's own list in its preferred order.
            ArrayList sources = new ArrayList((ArrayList)script["database.databanks"]);
            if (overwrite)
            {
                sources.Reverse();
            }
            foreach (string source in sources)
            {
                int i = source.IndexOf('.');
                // Splits at the first '.', so DB1.Bank.A gives alias DB1 and databank Bank.A. With
                // no '.', i is -1, so the alias is empty and the whole line is the databank name.
                string alias = i > 0 ? source.Substring(0, i) : "";
                string databankName = source.Substring(i + 1);

                IDatabase sourceDatabase = null;
                // A source in the target database is read through myDatabase itself, and any other
                // alias must be found in myApedDatabases.
                if (alias == myDatabase.Alias)
                {
                    sourceDatabase = myDatabase;
                }
                else if (myApedDatabases != null && myApedDatabases[alias] != null)
                {
                    sourceDatabase = ((IApedDatabase)myApedDatabases[alias]).Database;
                }
                if (sourceDatabase == null)
                    throw new GatewayException("The database " + alias + " named in the script file is not registered.");

                IDatabankCollection databanks = null;
                sourceDatabase.EnumerateDatabanks(ref databanks);
                IDatabank sourceDatabank = null;
                // The loop does not stop at a match, so if names repeat, the last match is used.
                foreach (IDatabank databank in databanks)
                {
                    if (databank.Name == databankName)
                        sourceDatabank = databank;
                }
                // A missing source stops the loop with an exception, and sources handled before it
                // have already been copied.
                if (sourceDatabank == null)
                    throw new GatewayException("The databank " + databankName + " was not found in database " + alias + ".");

                // CopyDatabankValues returns true when it added compounds, and one true among all
                // the sources is enough to set the flag.
                if (((Database)myDatabase).CopyDatabankValues(sourceDatabank, target, (ArrayList)script["properties"], identifier,
                    (ArrayList)script["compounds"], overwrite, reactions))
                {
                    mybCompoundsChanged = true;
                }
            }
        }

        #endregion

        #region Event handlers

        private void rbTask_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Data transfer script files (*.aprdts)|*.aprdts";
                // The dialog opens in the folder of the default configuration file.
                dialog.InitialDirectory = Path.GetDirectoryName(GlobalControl.defaultConfigurationFilePath);
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txtScriptFile.Text = dialog.FileName;
                }
            }
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            string scriptFile = txtScriptFile.Text.Trim();
            // The add and migrate tasks need a script. Create may run without one, making an empty
            // databank.
            if (scriptFile == "" && !rbCreateDBStructure.Checked)
            {
                MessageBox.Show("Please select a data transfer script file (.aprdts).", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // The script is parsed before the task checks, so a malformed file is reported
                // even for create.
                Hashtable script = scriptFile == "" ? null : ReadScript(scriptFile);
                IDatabank target = null;
                string name = "";
                string description = "";
                if (rbCreateDBStructure.Checked)
                {
                    name = txtName.Text.Trim();
                    description = txtDescription.Text.Trim();
                    if (name == "")
                    {
                        MessageBox.Show("Please enter a name for the new databank.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // Names are checked against the databanks read when the wizard opened.
                    if (myDatabanks.Contains(name))
                    {
                        MessageBox.Show("Databank " + name + " already exists in Database " + myDatabase.Alias + ".", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                else if (rbAddAndChangeDatabanks.Checked)
                {
                    // The merge databank takes precedence over the combo, and an empty or unknown
                    // combo text gives null.
                    target = myMergeToDbank != null ? myMergeToDbank : (IDatabank)myDatabanks[cboDatabank.Text];
                    if (target == null)
                    {
                        MessageBox.Show("Please select the databank to add data to.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                else
                {
                    // script is not null here, since every task but create required a script file
                    // above.
                    name = ScriptOption(script, "new-databank-name");
                    description = ScriptOption(script, "new-databank-description");
                    if (name == "")
                    {
                        MessageBox.Show("The script file names no new databank (new-databank-name).", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // An existing databank of that name receives the data; otherwise target stays
                    // null and is created below.
                    target = (IDatabank)myDatabanks[name];
                }

                if (target == null)
                {
                    // The Pure and Binary boxes are enabled only for the create task, so a
                    // databank created for migration gets both flags false.
                    target = ((Database)myDatabase).CreateDatabank(name, description, chkPure.Checked && chkPure.Enabled, chkBinary.Checked && chkBinary.Enabled);
                }
                if (script != null)
                {
                    // For create with a script, the new databank is filled right after it is made.
                    ApplyScript(script, target);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including file errors from ReadScript, keeps the wizard open
                // without raising FinishClicked.
                MessageBox.Show("An error occurred managing the databanks: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (FinishClicked != null)
            {
                FinishClicked(this, null);
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Escape also comes here, since btnCancel is the CancelButton. Closing by the title
            // bar does not set this flag.
            ApedGlobal.bAbort = true;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion
    }
}
