/*
 * Edits the list of service entries kept as an XML string in the owning dialog's strServices. The
 * document's root holds a Services element of Service entries and a Types element of Type entries.
 * The constructor counts the entries, then loads either entry 0 (edit mode) or a blank entry with
 * no types ticked (add mode) through readXMLServicesintoForm, which fills the fields and calls
 * readXMLTypesintoForm to fill the grid. Each Next or Prev click first writes the form back into
 * the working copy with SaveLocalChanges and then loads the neighbouring entry. OK stores the
 * result of SaveLocalChanges or SaveNewService in the dialog; both rebuild the whole document from
 * the form, the grid and the other entries.
 */
namespace CALSARIX.Draw.StructureResolver
{
    using System;
    using System.IO;
    using System.ComponentModel;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Dialog for adding one service entry or stepping through and editing the existing ones.
    /// Results go back to Dialog.strServices only when OK is pressed.
    /// </summary>
    public class frmServices : Form
    {
        /// <summary>
        /// Index of the Service element shown in edit mode. It changes only through the Next and
        /// Prev handlers, and it tells SaveLocalChanges which entry to replace with the form's
        /// values.
        /// </summary>
        private int Position = 0;
        /// <summary>
        /// Number of Service elements when the form opened, or 0 for "No Data". It is not recounted
        /// later, which holds because navigation saves never add or remove entries.
        /// </summary>
        private int Count = 0;
        /// <summary>
        /// Chosen once in the constructor. It decides both how each entry is loaded and which save
        /// method OK calls.
        /// </summary>
        private bool EditMode;
        /// <summary>
        /// Working copy of the settings XML. Every Next or Prev click replaces it with the
        /// rewritten document, so edits to several entries add up here until OK hands the result
        /// back.
        /// </summary>
        public string strServices;
        /// <summary>
        /// Owner of the source XML. Its strServices is read on open and written only by
        /// btnOK_Click.
        /// </summary>
        private CALSARIX.Draw.Modules.Editor.Dialogs.StructureResolverDialog Dialog;
        private Button btnCancel;
        private Button btnNext;
        private Button btnOK;
        private Button btnPrev;
        private CheckBox chkPattern;
        private CheckBox chkUpdates;
        private ComboBox comboLocal;
        private IContainer components = null;
        private DataGridView dgvTypes;
        private DataGridViewCheckBoxColumn colChecked;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewTextBoxColumn colDesc;
        private Label ibiAssembly;
        private Label lblLocal;
        private Label lblName;
        private Label lblNameSpace;
        private Label lblProvider;
        private Label lblServiceToken;
        private Label lblServiceTypes;
        private TextBox txtAssembly;
        private TextBox txtNameSpace;
        private TextBox txtProvider;
        private TextBox txtServiceName;
        private TextBox txtToken;

        /// <summary>
        /// In edit mode the form opens on entry 0. Count bounds navigation, so Position stays
        /// within 0..Count-1.
        /// </summary>
        public frmServices(bool editMode, CALSARIX.Draw.Modules.Editor.Dialogs.StructureResolverDialog dialog)
        {
            // The dialog is stored before InitializeComponent runs, and strServices is copied from
            // it, so the working copy starts equal to Dialog.strServices.
            Dialog = dialog;
            strServices = Dialog.strServices;
            InitializeComponent();
            EditMode = editMode;
            // With "No Data", Count stays 0, so Next stays disabled and no entry is parsed.
            if (strServices != "No Data")
            {
                TextReader textReader = new StringReader(strServices);
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(textReader);
                // The path assumes the root element's child Services holds Service children. The
                // root's own name is never checked, and a missing Services element makes
                // SelectSingleNode return null and the chain fail.
                XmlNodeList serviceNodes = xDoc.DocumentElement.SelectSingleNode("Services").SelectNodes("Service");
                Count = serviceNodes.Count;
            }

            // With Count 0 or 1 there is no entry to step to, so Next keeps the disabled state it
            // gets in the designer. With Count 3, Next starts enabled and Prev disabled.
            if (editMode && Count > 1) //HAD TO do this logic because sometimes only one service had been defined and this errored out
            {
                // Prev starts disabled in the designer because Position starts at 0.
                btnNext.Enabled = true;
            }

            // firstload is true only here, so this is the one edit-mode call that creates grid
            // rows. Later calls reuse them.
            readXMLServicesintoForm(Dialog.strServices, editMode, Position, true);
        }

        /// <summary>
        /// Shows one entry. In edit mode it copies the Service element at position into the fields
        /// and the grid ticks, then applies the lock and update rules. In add mode it leaves the
        /// text fields as they are, sets the two checkboxes to defaults and fills the grid with
        /// every known type.
        /// </summary>
        private void readXMLServicesintoForm(string xmltext, bool editMode, int position, bool firstload)
        {
            if (editMode)
            {
                // "No Data" is the sentinel for having no settings document; in that case nothing
                // is loaded into the form.
                if (xmltext != "No Data")
                {
                    //XML in a string to XML parse to use attributes
                    TextReader textReader = new StringReader(xmltext);
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(textReader);

                    // position must lie in 0..Count-1. Item returns null for an index outside the
                    // list, and the attribute reads below would then fail.
                    XmlNodeList serviceNodes = xDoc.DocumentElement.SelectSingleNode("Services").SelectNodes("Service");

                    // All ten attributes are read directly, so a Service element missing any of
                    // them fails here.
                    txtServiceName.Text = serviceNodes.Item(position).Attributes.GetNamedItem("name").InnerText; //'Name
                    txtProvider.Text = serviceNodes.Item(position).Attributes.GetNamedItem("provider").InnerText; //'Provider
                    txtAssembly.Text = serviceNodes.Item(position).Attributes.GetNamedItem("assembly").InnerText; //'Assembly
                    txtNameSpace.Text = serviceNodes.Item(position).Attributes.GetNamedItem("namespace").InnerText; //'NameSpace
                    txtToken.Text = serviceNodes.Item(position).Attributes.GetNamedItem("token").InnerText; //'token
                    // Convert.ToBoolean accepts "True" or "False" in any letter case, which covers
                    // what the save methods write. Any other text throws a FormatException.
                    chkPattern.Checked = Convert.ToBoolean(serviceNodes.Item(position).Attributes.GetNamedItem("usepatternless").InnerText); //'UsePatternless
                    chkUpdates.Checked = Convert.ToBoolean(serviceNodes.Item(position).Attributes.GetNamedItem("userupdate").InnerText); //'AllowUserUpdate

                    // A locked entry disables the updates checkbox, so the user cannot tick it
                    // back on. SaveLocalChanges then keeps locked as "True" because the checkbox
                    // is disabled.
                    chkUpdates.Enabled = !Convert.ToBoolean(serviceNodes.Item(position).Attributes.GetNamedItem("locked").InnerText); //'IsLocked

                    // The combo is a drop-down list of "Local", "Intranet" and "Internet".
                    comboLocal.Text = serviceNodes.Item(position).Attributes.GetNamedItem("servicetype").InnerText;

                    // The stored list of selected type names, for example "alpha gamma", decides
                    // which grid rows are ticked.
                    var value = serviceNodes.Item(position).Attributes.GetNamedItem("types").InnerText;
                    // Types are read from Dialog.strServices, not the working copy, because only
                    // grid values for the current entry change and the type list itself is taken
                    // from the grid on save.
                    readXMLTypesintoForm(Dialog.strServices, value, editMode, firstload);


                    // This must come after readXMLTypesintoForm, which always leaves the grid
                    // editable. When user updates are not allowed, every field becomes read-only
                    // or disabled. Toggling chkUpdates later only changes the grid (see
                    // chkUpdates_CheckedChanged); the other fields keep these settings until the
                    // next entry is loaded.
                    dgvTypes.ReadOnly = !chkUpdates.Checked;
                    txtServiceName.ReadOnly = !chkUpdates.Checked;
                    txtProvider.ReadOnly = !chkUpdates.Checked;
                    txtAssembly.ReadOnly = !chkUpdates.Checked;
                    txtNameSpace.ReadOnly = !chkUpdates.Checked;
                    txtToken.ReadOnly = !chkUpdates.Checked;
                    chkPattern.Enabled = chkUpdates.Checked;
                    comboLocal.Enabled = chkUpdates.Checked;
                }
            }
            else
            {
                // Add mode reaches this branch only from the constructor, so the type rows below
                // are created exactly once.
                if (xmltext != "No Data")
                {
                    this.chkPattern.Checked = false;
                    // New entries allow user updates by default. Passing "" for the selection
                    // leaves every type unchecked.
                    this.chkUpdates.Checked = true; //Allowed by default
                    readXMLTypesintoForm(this.strServices, "", editMode, true);
                }
            }
        }

        /// <summary>
        /// In edit mode the checkboxes reflect strTypes. In add mode a fresh row is added per type
        /// with the checkbox left null.
        /// </summary>
        private void readXMLTypesintoForm(string xmltext, string strTypes, bool editMode, bool firstload)
        {
            // Edit mode sets every tick to true or false from strTypes. Add mode only appends rows
            // and sets name and description.
            if (editMode)
            {
                if (xmltext != "No Data")
                {
                    //XML in a string to XML parse to use attributes
                    TextReader textReader = new StringReader(xmltext);
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(textReader);

                    // Types is read from the root, the same as Services. The grid's row order
                    // follows the Type elements' document order.
                    XmlNodeList typeNodes = xDoc.DocumentElement.SelectSingleNode("Types").SelectNodes("Type");
                    for (int i = 0; i <= typeNodes.Count - 1; i++)
                    {
                        // Rows are added only on the first load. Later navigation reuses the same
                        // rows by index, so grid row i must stay paired with Type element i. This
                        // holds because both lists come from one document and the save methods
                        // write Types in grid order.
                        if (firstload)
                            dgvTypes.Rows.Add();

                        // "types" holds the selected type names joined by single spaces, as the
                        // save methods write them. A row is checked when its name is one of the
                        // space-separated names in that string.
                        if (Array.IndexOf(strTypes.Split(' '), typeNodes.Item(i).Attributes.GetNamedItem("name").InnerText) >= 0)
                            dgvTypes.Rows[i].Cells[0].Value = true;
                        else
                            dgvTypes.Rows[i].Cells[0].Value = false;

                        // Name and description are rewritten on every load. Row i therefore always
                        // shows Type element i of the document passed in.
                        dgvTypes.Rows[i].Cells[1].Value = typeNodes.Item(i).Attributes.GetNamedItem("name").InnerText;
                        dgvTypes.Rows[i].Cells[2].Value = typeNodes.Item(i).Attributes.GetNamedItem("description").InnerText;
                    }

                    // Toggling ReadOnly through true to false leaves the grid editable after the
                    // cell writes. The caller then sets its final state.
                    dgvTypes.ReadOnly = true;
                    dgvTypes.ReadOnly = false;
                }
            }
            else
            {
                if (xmltext != "No Data")
                {
                    //XML in a string to XML parse to use attributes
                    TextReader textReader = new StringReader(xmltext);
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(textReader);

                    XmlNodeList typeNodes = xDoc.DocumentElement.SelectSingleNode("Types").SelectNodes("Type");
                    // Each type becomes a new row whose tick cell stays null. SaveNewService later
                    // reads null as unticked.
                    for (int i = 0; i <= typeNodes.Count - 1; i++)
                    {
                        dgvTypes.Rows.Add();
                        dgvTypes.Rows[i].Cells[1].Value = typeNodes.Item(i).Attributes.GetNamedItem("name").InnerText;
                        dgvTypes.Rows[i].Cells[2].Value = typeNodes.Item(i).Attributes.GetNamedItem("description").InnerText;
                    }
                }
            }
        }

        /// <summary>
        /// Only the grid follows the checkbox as it changes. The text fields keep the read-only
        /// state set when the entry was loaded.
        /// </summary>
        private void chkUpdates_CheckedChanged(object sender, EventArgs e)
        {
            dgvTypes.ReadOnly = !chkUpdates.Checked;
        }

        /// <summary>
        /// Next is enabled only while Position is below Count-1, so the increment keeps Position
        /// inside the list.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // The save has to run before Position changes, because SaveLocalChanges writes the
            // form into the entry at the current Position. Saving after the increment would
            // overwrite the neighbouring entry.
            this.strServices = SaveLocalChanges(this.strServices);
            this.btnPrev.Enabled = true;
            this.Position++;
            readXMLServicesintoForm(this.strServices, this.EditMode, this.Position, false);
            // Example: with Count 3, moving from Position 1 to 2 reaches Count-1, so Next is
            // disabled at the last entry.
            if (this.Position == (this.Count - 1))
            {
                this.btnNext.Enabled = false;
            }
        }

        /// <summary>
        /// Mirror of btnNext_Click. It saves first, then steps back, and disables Prev when
        /// Position reaches 0.
        /// </summary>
        private void btnPrev_Click(object sender, EventArgs e)
        {
            this.strServices = SaveLocalChanges(this.strServices);
            btnNext.Enabled = true;
            Position -= 1;
            readXMLServicesintoForm(strServices, EditMode, Position, false);
            if (Position == 0)
            {
                this.btnPrev.Enabled = false;
            }
        }

        /// <summary>
        /// btnCancel returns Cancel through its designer DialogResult and form.CancelButton without
        /// this handler, so Dialog.strServices stays as it was.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Edit mode merges the current form into the working copy; add mode appends a new
            // entry. Cancel never writes back to Dialog.strServices.
            if (EditMode)
                Dialog.strServices = SaveLocalChanges(this.strServices);
            else
                Dialog.strServices = SaveNewService(this.strServices);

            // The caller of ShowDialog sees OK only when this handler finished and the new XML has
            // been stored in the dialog.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Rebuilds the whole settings document. The entry at Position is written from the form,
        /// the other entries are copied attribute by attribute, and Types is rewritten from the
        /// grid. Attributes or elements outside this fixed list are not carried over. The "No Data"
        /// sentinel is returned unchanged.
        /// </summary>
        private string SaveLocalChanges(string xmltext)
        {
            // The output is built in a MemoryStream with an XmlTextWriter and returned as a
            // string. The input string itself is only read.
            if (xmltext != "No Data")
            {
                //SaveMemory
                MemoryStream ms = new MemoryStream();
                XmlTextWriter xWriter = new XmlTextWriter(ms, Encoding.UTF8);
                xWriter.Formatting = Formatting.Indented;
                // The true argument adds standalone="yes" to the XML declaration.
                xWriter.WriteStartDocument(true);
                xWriter.WriteComment("Velnorio Draw Clipboard Assistant Settings");
                // The root name written here is not checked by any reader in this form, which only
                // uses DocumentElement.
                xWriter.WriteStartElement("VelnorioDrawStructureResolver");
                xWriter.WriteStartElement("Services");

                TextReader textReader = new StringReader(xmltext);
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(textReader);

                XmlNodeList serviceNodes = xDoc.DocumentElement.SelectSingleNode("Services").SelectNodes("Service");

                string newStrTypes = "";
                // The loop stops one row short because the grid still allows adding rows, so its
                // last row is the uncommitted new-row placeholder and never a real type.
                for (int i = 0; i < dgvTypes.RowCount - 1; i++)
                {
                    // Rows 0..RowCount-2 are the ones loaded from Types, so each carries the name
                    // later written into the "types" attribute.
                    if (dgvTypes.Rows[i] != null)
                    {
                        // A checkbox cell the user never touched holds null. Storing false here
                        // lets the ToString comparison below run for every row.
                        if (dgvTypes.Rows[i].Cells[0].Value == null)
                            dgvTypes.Rows[i].Cells[0].Value = false;

                        if (dgvTypes.Rows[i].Cells[0].Value.ToString() == "True")
                        {
                            // Checked rows named "alpha" and "gamma" yield "alpha gamma " here,
                            // which the Trim below turns into "alpha gamma".
                            newStrTypes += dgvTypes.Rows[i].Cells[1].Value + " ";
                        }
                    }
                }
                newStrTypes = newStrTypes.Trim();

                // A locked entry keeps chkUpdates disabled, so it stays locked. The prompt is only
                // offered for an entry that is not yet locked and has user updates unchecked.
                // Convert.ToString gives "True"/"False", the prompt gives "true", and
                // Convert.ToBoolean accepts both cases when reading them back.
                var locked = Convert.ToString(!chkUpdates.Enabled);
                // In add mode, and for entries that are not locked, chkUpdates stays enabled, so
                // only an unlocked entry with updates unticked reaches the prompt.
                if (!chkUpdates.Checked && chkUpdates.Enabled)
                {
                    if (MessageBox.Show("Prevent users from changing this service entry?", "Service Definition", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        locked = "true";
                }

                // Entry order is preserved, so Position still addresses the same entry after the
                // rewrite.
                for (int i = 0; i < serviceNodes.Count; i++)
                {
                    // Only the entry shown in the form is replaced. Every other Service element is
                    // rewritten from its own ten attributes.
                    if (i == this.Position)
                    {
                        xWriter.WriteStartElement("Service");
                        xWriter.WriteAttributeString("name", this.txtServiceName.Text);
                        xWriter.WriteAttributeString("provider", this.txtProvider.Text);
                        xWriter.WriteAttributeString("types", newStrTypes.Trim());
                        xWriter.WriteAttributeString("assembly", this.txtAssembly.Text);
                        xWriter.WriteAttributeString("namespace", this.txtNameSpace.Text);
                        xWriter.WriteAttributeString("usepatternless", this.chkPattern.Checked.ToString());
                        xWriter.WriteAttributeString("token", this.txtToken.Text);
                        xWriter.WriteAttributeString("servicetype", this.comboLocal.Text);
                        xWriter.WriteAttributeString("userupdate", this.chkUpdates.Checked.ToString());
                        xWriter.WriteAttributeString("locked", locked);
                        xWriter.WriteEndElement();
                    }
                    else
                    {
                        xWriter.WriteStartElement("Service");
                        xWriter.WriteAttributeString("name", serviceNodes.Item(i).Attributes.GetNamedItem("name").InnerText);
                        xWriter.WriteAttributeString("provider", serviceNodes.Item(i).Attributes.GetNamedItem("provider").InnerText);
                        xWriter.WriteAttributeString("types", serviceNodes.Item(i).Attributes.GetNamedItem("types").InnerText);
                        xWriter.WriteAttributeString("assembly", serviceNodes.Item(i).Attributes.GetNamedItem("assembly").InnerText);
                        xWriter.WriteAttributeString("namespace", serviceNodes.Item(i).Attributes.GetNamedItem("namespace").InnerText);
                        xWriter.WriteAttributeString("usepatternless", serviceNodes.Item(i).Attributes.GetNamedItem("usepatternless").InnerText);
                        xWriter.WriteAttributeString("token", serviceNodes.Item(i).Attributes.GetNamedItem("token").InnerText);
                        xWriter.WriteAttributeString("servicetype", serviceNodes.Item(i).Attributes.GetNamedItem("servicetype").InnerText);
                        xWriter.WriteAttributeString("userupdate", serviceNodes.Item(i).Attributes.GetNamedItem("userupdate").InnerText);
                        xWriter.WriteAttributeString("locked", serviceNodes.Item(i).Attributes.GetNamedItem("locked").InnerText);
                        xWriter.WriteEndElement();
                    }
                }
                // Closes Services. Types follows as a sibling under the root, which is where both
                // read methods look for it.
                xWriter.WriteEndElement();

                // The Type list comes from the grid, not the input document. Row order and text
                // therefore follow the grid, which is what keeps grid row i paired with Type
                // element i on the next load.
                xWriter.WriteStartElement("Types");
                for (int i = 0; i < dgvTypes.RowCount - 1; i++)
                {
                    if (dgvTypes.Rows[i] != null)
                    {
                        xWriter.WriteStartElement("Type");
                        // Name and description cells are filled on load for every real row, so
                        // ToString has a value here.
                        xWriter.WriteAttributeString("name", dgvTypes.Rows[i].Cells[1].Value.ToString());
                        xWriter.WriteAttributeString("description", dgvTypes.Rows[i].Cells[2].Value.ToString());
                        xWriter.WriteEndElement();
                    }
                }
                xWriter.WriteEndElement();

                // Closes the root. Flush then pushes all buffered output into ms before it is
                // read.
                xWriter.WriteEndElement();
                xWriter.Flush();
                // Flush first so the writer's buffered output reaches ms, then rewind so the
                // reader starts at the beginning. StreamReader detects and drops the UTF-8 byte
                // order mark that Encoding.UTF8 writes.
                ms.Position = 0;

                // Disposing the reader inside GetStringFromStream also closes ms.
                string newXML = GetStringFromStream(ms);

                xWriter.Close();
                return newXML;
            }
            // "No Data" goes in and comes out unchanged, so navigation or OK never turns the
            // sentinel into a document.
            return "No Data";
        }

        /// <summary>
        /// Builds the same layout as SaveLocalChanges, but it copies every existing entry and adds
        /// the form as a new last Service. Called only from btnOK_Click in add mode.
        /// </summary>
        private string SaveNewService(string xmltext)
        {
            if (xmltext != "No Data")
            {
                //SaveMemory
                MemoryStream ms = new MemoryStream();
                XmlTextWriter xWriter = new XmlTextWriter(ms, Encoding.UTF8);
                xWriter.Formatting = Formatting.Indented;
                xWriter.WriteStartDocument(true);
                xWriter.WriteComment("Velnorio Draw Clipboard Assistant Settings");
                xWriter.WriteStartElement("VelnorioDrawStructureResolver");
                xWriter.WriteStartElement("Services");

                //XML in a string to XML parse to use attributes
                TextReader textReader = new StringReader(xmltext);
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(textReader);

                XmlNodeList serviceNodes = xDoc.DocumentElement.SelectSingleNode("Services").SelectNodes("Service");

                //add the typeselection string
                string newStrTypes = "";
                // The same collection as in SaveLocalChanges. Ticked rows are joined with spaces
                // and trimmed, so two ticked rows "alpha" and "gamma" give "alpha gamma".
                for (int i = 0; i < dgvTypes.RowCount - 1; i++)
                {
                    if (dgvTypes.Rows[i] != null)
                    {
                        if (dgvTypes.Rows[i].Cells[0].Value == null)
                            dgvTypes.Rows[i].Cells[0].Value = false;

                        if (dgvTypes.Rows[i].Cells[0].Value.ToString() == "True")
                        {
                            newStrTypes += dgvTypes.Rows[i].Cells[1].Value + " ";
                        }
                    }
                }
                newStrTypes = newStrTypes.Trim();

                // A new entry starts unlocked. It is locked only if updates are unchecked and the
                // user answers Yes.
                string locked = "false";
                // Unlike SaveLocalChanges, there is no Enabled test here, because the add-mode
                // path never disables chkUpdates.
                if (!chkUpdates.Checked)
                {
                    if (MessageBox.Show(
                        "Prevent users from changing this service entry?",
                        "Service Definition",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes)
                        locked = "true";
                }

                // The loop runs one step past the last existing entry. That extra step appends the
                // new service, so it always ends up last.
                for (int i = 0; i <= serviceNodes.Count; i++)
                {
                    //Insert the new service
                    if (i == serviceNodes.Count)
                    {
                        xWriter.WriteStartElement("Service");
                        xWriter.WriteAttributeString("name", this.txtServiceName.Text);
                        xWriter.WriteAttributeString("provider", this.txtProvider.Text);
                        xWriter.WriteAttributeString("types", newStrTypes.Trim());
                        xWriter.WriteAttributeString("assembly", this.txtAssembly.Text);
                        xWriter.WriteAttributeString("namespace", this.txtNameSpace.Text);
                        xWriter.WriteAttributeString("usepatternless", this.chkPattern.Checked.ToString());
                        xWriter.WriteAttributeString("token", this.txtToken.Text);
                        xWriter.WriteAttributeString("servicetype", this.comboLocal.Text);
                        xWriter.WriteAttributeString("userupdate", this.chkUpdates.Checked.ToString());
                        xWriter.WriteAttributeString("locked", locked);
                        xWriter.WriteEndElement();
                    }
                    else
                    {
                        xWriter.WriteStartElement("Service");
                        xWriter.WriteAttributeString("name", serviceNodes.Item(i).Attributes.GetNamedItem("name").InnerText);
                        xWriter.WriteAttributeString("provider", serviceNodes.Item(i).Attributes.GetNamedItem("provider").InnerText);
                        xWriter.WriteAttributeString("types", serviceNodes.Item(i).Attributes.GetNamedItem("types").InnerText);
                        xWriter.WriteAttributeString("assembly", serviceNodes.Item(i).Attributes.GetNamedItem("assembly").InnerText);
                        xWriter.WriteAttributeString("namespace", serviceNodes.Item(i).Attributes.GetNamedItem("namespace").InnerText);
                        xWriter.WriteAttributeString("usepatternless", serviceNodes.Item(i).Attributes.GetNamedItem("usepatternless").InnerText);
                        xWriter.WriteAttributeString("token", serviceNodes.Item(i).Attributes.GetNamedItem("token").InnerText);
                        xWriter.WriteAttributeString("servicetype", serviceNodes.Item(i).Attributes.GetNamedItem("servicetype").InnerText);
                        xWriter.WriteAttributeString("userupdate", serviceNodes.Item(i).Attributes.GetNamedItem("userupdate").InnerText);
                        xWriter.WriteAttributeString("locked", serviceNodes.Item(i).Attributes.GetNamedItem("locked").InnerText);
                        xWriter.WriteEndElement();
                    }
                }
                // Closes Services, which now holds the old entries followed by the new one.
                xWriter.WriteEndElement();

                // The Types block is rewritten from the grid, the same as in SaveLocalChanges.
                xWriter.WriteStartElement("Types");
                for (int i = 0; i < dgvTypes.RowCount - 1; i++)
                {
                    if (dgvTypes.Rows[i] != null)
                    {
                        xWriter.WriteStartElement("Type");
                        xWriter.WriteAttributeString("name", dgvTypes.Rows[i].Cells[1].Value.ToString());
                        xWriter.WriteAttributeString("description", dgvTypes.Rows[i].Cells[2].Value.ToString());
                        xWriter.WriteEndElement();
                    }
                }
                xWriter.WriteEndElement();

                xWriter.WriteEndElement();
                xWriter.Flush();
                // Rewinds the stream so GetStringFromStream reads from the start. Reading starts
                // at the current position, which after writing is the end.
                ms.Position = 0;

                string newXML = GetStringFromStream(ms);

                xWriter.Close();
                return newXML;
            }

            // With no settings document there is nothing to append to, so the new entry is dropped
            // and the sentinel is returned.
            return "No Data";
        }

        /// <summary>
        /// Reads the stream from its current position to the end and decodes it as text. The using
        /// block disposes the reader and, with it, the stream.
        /// </summary>
        private string GetStringFromStream(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Shared KeyPress handler. Setting e.Handled stops the character from being entered.
        /// </summary>
        private void Event_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only letters, digits, backspace (char 8), '.' and '_' pass; spaces and other
            // punctuation are swallowed. This handler is attached to the name, provider, assembly
            // and namespace boxes but not the token box, and it only filters typed keys.
            if (!(char.IsLetterOrDigit(e.KeyChar) | (e.KeyChar == (char)8) | (e.KeyChar == '.') | (e.KeyChar == '.') | (e.KeyChar == '_')))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Disposes the designer's component container, if one was created, before the base Form
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The grid columns are added in the order tick, name, description, which
        /// is the Cells[0], Cells[1] and Cells[2] order used in the load and save methods. Next and
        /// Prev start disabled, and OK and Cancel are set as the form's accept and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.txtServiceName = new System.Windows.Forms.TextBox();
            this.txtProvider = new System.Windows.Forms.TextBox();
            this.lblProvider = new System.Windows.Forms.Label();
            this.txtToken = new System.Windows.Forms.TextBox();
            this.lblServiceToken = new System.Windows.Forms.Label();
            this.txtNameSpace = new System.Windows.Forms.TextBox();
            this.lblNameSpace = new System.Windows.Forms.Label();
            this.txtAssembly = new System.Windows.Forms.TextBox();
            this.ibiAssembly = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblServiceTypes = new System.Windows.Forms.Label();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnPrev = new System.Windows.Forms.Button();
            this.dgvTypes = new System.Windows.Forms.DataGridView();
            this.colChecked = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDesc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chkUpdates = new System.Windows.Forms.CheckBox();
            this.chkPattern = new System.Windows.Forms.CheckBox();
            this.comboLocal = new System.Windows.Forms.ComboBox();
            this.lblLocal = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTypes)).BeginInit();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(9, 32);
            this.lblName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(74, 13);
            this.lblName.TabIndex = 1;
            this.lblName.Text = "Service Name";
            // 
            // txtServiceName
            // 
            this.txtServiceName.Location = new System.Drawing.Point(94, 29);
            this.txtServiceName.Margin = new System.Windows.Forms.Padding(2);
            this.txtServiceName.Name = "txtServiceName";
            this.txtServiceName.Size = new System.Drawing.Size(290, 20);
            this.txtServiceName.TabIndex = 2;
            this.txtServiceName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Event_KeyPress);
            // 
            // txtProvider
            // 
            this.txtProvider.Location = new System.Drawing.Point(94, 52);
            this.txtProvider.Margin = new System.Windows.Forms.Padding(2);
            this.txtProvider.Name = "txtProvider";
            this.txtProvider.Size = new System.Drawing.Size(290, 20);
            this.txtProvider.TabIndex = 4;
            this.txtProvider.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Event_KeyPress);
            // 
            // lblProvider
            // 
            this.lblProvider.AutoSize = true;
            this.lblProvider.Location = new System.Drawing.Point(9, 54);
            this.lblProvider.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblProvider.Name = "lblProvider";
            this.lblProvider.Size = new System.Drawing.Size(85, 13);
            this.lblProvider.TabIndex = 3;
            this.lblProvider.Text = "Service Provider";
            // 
            // txtToken
            // 
            this.txtToken.Location = new System.Drawing.Point(94, 120);
            this.txtToken.Margin = new System.Windows.Forms.Padding(2);
            this.txtToken.Name = "txtToken";
            this.txtToken.Size = new System.Drawing.Size(290, 20);
            this.txtToken.TabIndex = 10;
            // 
            // lblServiceToken
            // 
            this.lblServiceToken.AutoSize = true;
            this.lblServiceToken.Location = new System.Drawing.Point(9, 123);
            this.lblServiceToken.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblServiceToken.Name = "lblServiceToken";
            this.lblServiceToken.Size = new System.Drawing.Size(77, 13);
            this.lblServiceToken.TabIndex = 9;
            this.lblServiceToken.Text = "Service Token";
            // 
            // txtNameSpace
            // 
            this.txtNameSpace.Location = new System.Drawing.Point(94, 98);
            this.txtNameSpace.Margin = new System.Windows.Forms.Padding(2);
            this.txtNameSpace.Name = "txtNameSpace";
            this.txtNameSpace.Size = new System.Drawing.Size(290, 20);
            this.txtNameSpace.TabIndex = 8;
            this.txtNameSpace.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Event_KeyPress);
            // 
            // lblNameSpace
            // 
            this.lblNameSpace.AutoSize = true;
            this.lblNameSpace.Location = new System.Drawing.Point(9, 100);
            this.lblNameSpace.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblNameSpace.Name = "lblNameSpace";
            this.lblNameSpace.Size = new System.Drawing.Size(66, 13);
            this.lblNameSpace.TabIndex = 7;
            this.lblNameSpace.Text = "NameSpace";
            // 
            // txtAssembly
            // 
            this.txtAssembly.Location = new System.Drawing.Point(94, 75);
            this.txtAssembly.Margin = new System.Windows.Forms.Padding(2);
            this.txtAssembly.Name = "txtAssembly";
            this.txtAssembly.Size = new System.Drawing.Size(290, 20);
            this.txtAssembly.TabIndex = 6;
            this.txtAssembly.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Event_KeyPress);
            // 
            // ibiAssembly
            // 
            this.ibiAssembly.AutoSize = true;
            this.ibiAssembly.Location = new System.Drawing.Point(9, 77);
            this.ibiAssembly.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.ibiAssembly.Name = "ibiAssembly";
            this.ibiAssembly.Size = new System.Drawing.Size(82, 13);
            this.ibiAssembly.TabIndex = 5;
            this.ibiAssembly.Text = "Assembly Name";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(308, 278);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 16;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(229, 278);
            this.btnOK.Margin = new System.Windows.Forms.Padding(2);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 15;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(btnOK_Click);
            // 
            // lblServiceTypes
            // 
            this.lblServiceTypes.AutoSize = true;
            this.lblServiceTypes.Location = new System.Drawing.Point(9, 164);
            this.lblServiceTypes.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblServiceTypes.Name = "lblServiceTypes";
            this.lblServiceTypes.Size = new System.Drawing.Size(75, 13);
            this.lblServiceTypes.TabIndex = 12;
            this.lblServiceTypes.Text = "Service Types";
            // 
            // btnNext
            // 
            this.btnNext.Enabled = false;
            this.btnNext.Location = new System.Drawing.Point(364, 2);
            this.btnNext.Margin = new System.Windows.Forms.Padding(2);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(19, 23);
            this.btnNext.TabIndex = 14;
            this.btnNext.Text = ">";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPrev
            // 
            this.btnPrev.Enabled = false;
            this.btnPrev.Location = new System.Drawing.Point(341, 2);
            this.btnPrev.Margin = new System.Windows.Forms.Padding(2);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(19, 23);
            this.btnPrev.TabIndex = 15;
            this.btnPrev.Text = "<";
            this.btnPrev.UseVisualStyleBackColor = true;
            this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
            // 
            // dgvTypes
            // 
            this.dgvTypes.AllowUserToDeleteRows = false;
            this.dgvTypes.AllowUserToResizeColumns = false;
            this.dgvTypes.AllowUserToResizeRows = false;
            this.dgvTypes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTypes.ColumnHeadersVisible = false;
            this.dgvTypes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colChecked,
            this.colName,
            this.colDesc});
            this.dgvTypes.Location = new System.Drawing.Point(94, 164);
            this.dgvTypes.Margin = new System.Windows.Forms.Padding(2);
            this.dgvTypes.Name = "dgvTypes";
            this.dgvTypes.RowTemplate.Height = 24;
            this.dgvTypes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgvTypes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvTypes.Size = new System.Drawing.Size(290, 109);
            this.dgvTypes.TabIndex = 13;
            // 
            // colChecked
            // 
            this.colChecked.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.colChecked.HeaderText = "Checked";
            this.colChecked.Name = "colChecked";
            this.colChecked.Width = 21;
            // 
            // colName
            // 
            this.colName.HeaderText = "Name";
            this.colName.Name = "colName";
            // 
            // colDesc
            // 
            this.colDesc.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colDesc.HeaderText = "Description";
            this.colDesc.Name = "colDesc";
            // 
            // chkUpdates
            // 
            this.chkUpdates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkUpdates.AutoSize = true;
            this.chkUpdates.Location = new System.Drawing.Point(11, 283);
            this.chkUpdates.Margin = new System.Windows.Forms.Padding(2);
            this.chkUpdates.Name = "chkUpdates";
            this.chkUpdates.Size = new System.Drawing.Size(184, 17);
            this.chkUpdates.TabIndex = 14;
            this.chkUpdates.Text = "Allow User to edit service settings";
            this.chkUpdates.UseVisualStyleBackColor = true;
            this.chkUpdates.CheckedChanged += new System.EventHandler(this.chkUpdates_CheckedChanged);
            // 
            // chkPattern
            // 
            this.chkPattern.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkPattern.AutoSize = true;
            this.chkPattern.Location = new System.Drawing.Point(11, 142);
            this.chkPattern.Margin = new System.Windows.Forms.Padding(2);
            this.chkPattern.Name = "chkPattern";
            this.chkPattern.Size = new System.Drawing.Size(149, 17);
            this.chkPattern.TabIndex = 11;
            this.chkPattern.Text = "Use with patternless types";
            this.chkPattern.UseVisualStyleBackColor = true;
            // 
            // comboLocal
            // 
            this.comboLocal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboLocal.FormattingEnabled = true;
            this.comboLocal.Items.AddRange(new object[] {
            "Local",
            "Intranet",
            "Internet"});
            this.comboLocal.Location = new System.Drawing.Point(263, 140);
            this.comboLocal.Name = "comboLocal";
            this.comboLocal.Size = new System.Drawing.Size(121, 21);
            this.comboLocal.TabIndex = 17;
            // 
            // lblLocal
            // 
            this.lblLocal.AutoSize = true;
            this.lblLocal.Location = new System.Drawing.Point(187, 143);
            this.lblLocal.Name = "lblLocal";
            this.lblLocal.Size = new System.Drawing.Size(70, 13);
            this.lblLocal.TabIndex = 18;
            this.lblLocal.Text = "Service Type";
            // 
            // frmServices
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(392, 309);
            this.Controls.Add(this.lblLocal);
            this.Controls.Add(this.comboLocal);
            this.Controls.Add(this.chkPattern);
            this.Controls.Add(this.chkUpdates);
            this.Controls.Add(this.dgvTypes);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.lblServiceTypes);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txtAssembly);
            this.Controls.Add(this.ibiAssembly);
            this.Controls.Add(this.txtNameSpace);
            this.Controls.Add(this.lblNameSpace);
            this.Controls.Add(this.txtToken);
            this.Controls.Add(this.lblServiceToken);
            this.Controls.Add(this.txtProvider);
            this.Controls.Add(this.lblProvider);
            this.Controls.Add(this.txtServiceName);
            this.Controls.Add(this.lblName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmServices";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Service Definition";
            ((System.ComponentModel.ISupportInitialize)(this.dgvTypes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
