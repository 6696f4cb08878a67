/*
 * Shows a database's properties and parameters as tabbed lists, one page per kind, each row giving
 * name, description, unit and element count. SetDatabase only stores the database objects, so it
 * must come before SetTabPages, which reads PropertiesAndParameters from the stored IApedDatabase
 * and rebuilds every page on each call. A kind's page appears whenever its flag is true, even if
 * no property of that kind exists.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of the Properties and Parameters node: one tab per available kind, listing the
    /// properties and parameters of that kind with their units.
    /// </summary>
    public class ApedPropertiesAndParametersTabCtl : System.Windows.Forms.UserControl
    {
        private IDatabase myDatabase;
        private IApedDatabase myApedDatabase;
        private TabControl tabKinds;

        #region Constructors

        public ApedPropertiesAndParametersTabCtl()
        {
            this.tabKinds = new TabControl();
            this.tabKinds.Name = "tabKinds";
            this.tabKinds.Dock = DockStyle.Fill;
            this.Controls.Add(this.tabKinds);
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
        {
            myDatabase = database;
            myApedDatabase = apedDatabase;
        }

        /// <summary>
        /// One page (tabPure, tabBinary, tabTernary, tabPair with its list lvPure, ...) for each
        /// kind that is shown, from the database's PropertiesAndParameters.
        /// </summary>
        public void SetTabPages(bool unary, bool binary, bool ternary, bool pair)
        {
            // The three arrays are parallel: index i ties a flag to the Kind string matched
            // against IProperty.Kind and to the title used for the tab text and control names; for
            // example, i = 3 gives kind "PAIR", page "tabPair" and list "lvPair".
            bool[] shown = { unary, binary, ternary, pair };
            string[] kinds = { "PURE", "BINARY", "TERNARY", "PAIR" };
            string[] titles = { "Pure", "Binary", "Ternary", "Pair" };
            // Clearing first lets repeated calls replace the pages instead of adding duplicates.
            tabKinds.TabPages.Clear();
            for (int i = 0; i < kinds.Length; i++)
            {
                if (!shown[i])
                    continue;
                ListView list = new ListView();
                list.Name = "lv" + titles[i];
                list.Dock = DockStyle.Fill;
                list.View = View.Details;
                list.FullRowSelect = true;
                list.Columns.Add("Name", 150);
                list.Columns.Add("Description", 300);
                list.Columns.Add("Unit", 100);
                list.Columns.Add("Elements", 70);
                foreach (IProperty property in myApedDatabase.PropertiesAndParameters.Values)
                {
                    // The match is an exact, case-sensitive comparison, so a property whose kind
                    // is none of the four strings appears on no page.
                    if (property.Kind == kinds[i])
                        list.Items.Add(new ListViewItem(new string[] { property.Name, property.Description, property.Unit, property.ElementCount.ToString() }));
                }
                TabPage page = new TabPage(titles[i]);
                page.Name = "tab" + titles[i];
                page.Controls.Add(list);
                tabKinds.TabPages.Add(page);
            }
        }

        #endregion
    }
}
