/*
 * Implements the sequence editing tool. It builds abbreviation toolbars from widget configuration,
 * keeps the sequence template folders shown to the user, and routes mouse events to the base
 * sequence tool, to a companion SequenceChainTool, or to chain dialogs, depending on ToolType. The
 * constructor links the chain tool back to this instance, loads the abbreviation groups and
 * registers the tool on the editor. Init needs a renderer and caches text sizes once, prepares the
 * dock window, and either delegates to the chain tool (CHAIN) or rebuilds the folder list
 * (SEQUENCE). A press on a sequence unit in CHAIN mode sets isUnitPressed, which decides whether
 * the following drag and release also go to the chain tool.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor.EditorControl.dialogs;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// EditorBrowsable(Never) hides the class from editor member listings, but code can still use
    /// it.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class SequenceEditorTool : SequenceTool
    {
        /// <summary>
        /// Filled only by the ToolBarType setter, with each distinct comma-separated entry in
        /// first-seen order.
        /// </summary>
        internal ArrayList ToolBarTypeList;
        /// <summary>
        /// Guards the one-time computation of labelHeight and textWidth in Init, so later
        /// preference changes to label height are not picked up by this instance.
        /// </summary>
        private bool toolInitialized;
        internal double labelHeight;
        /// <summary>
        /// Derived in Init as labelHeight times 0.7 times SKETCH_UNITS_PER_ANGSTROM, so it is in
        /// sketch units while labelHeight keeps the preference value.
        /// </summary>
        internal double textWidth;
        /// <summary>
        /// These three values are recomputed by UpdateSettings on every mouse press, so they always
        /// reflect current renderer preferences in sketch units.
        /// </summary>
        internal double spacing;
        internal double blockSpacing;
        internal double lineSpacing;
        /// <summary>
        /// Rebuilt from scratch by UpdateFolder; it holds only groups that are both sequence groups
        /// and listed in the editor's tab tags.
        /// </summary>
        internal FolderArrayListCollection CurrentFolders;
        /// <summary>
        /// Receives mouse and init calls whenever ToolType is CHAIN; its SequenceTool field points
        /// back to this instance.
        /// </summary>
        public SequenceChainTool sequenceChainTool;
        internal ChemGraphicsObject objectUnderMouse;
        /// <summary>
        /// When set, OpenTemplateManager shows this existing dialog instead of building a new one.
        /// </summary>
        internal SequenceTemplateManager EditTemplateManager;
        internal SequenceTemplateManagerEx EditTemplateManagerEx;
        private string _toolBarType = string.Empty;
        /// <summary>
        /// True only while a press that landed on a sequence unit in CHAIN mode is in progress;
        /// every press clears it first.
        /// </summary>
        private bool isUnitPressed = false;

        internal string ToolBarType
        {
            get { return _toolBarType; }
            // Keeps the raw string and rebuilds the list from it. For example, "A,B,A" gives the
            // entries A and B. Whitespace is not trimmed, so "A, B" gives "A" and " B". An empty
            // string yields one empty entry, and a null value fails at Split.
            set
            {
                // reset it.
                _toolBarType = value;
                string[] types = _toolBarType.Split(',');
                if (types != null)
                {
                    if (ToolBarTypeList != null)
                    {
                        ToolBarTypeList.Clear();
                    }
                    else
                    {
                        ToolBarTypeList = new ArrayList();
                    }
                    foreach (string t in types)
                    {
                        if (!ToolBarTypeList.Contains(t))
                        {
                            ToolBarTypeList.Add(t);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the routing in the mouse handlers, Init and HandledObjectTypes. Only SEQUENCE,
        /// CHAIN and CHAINEDIT are tested in this class.
        /// </summary>
        internal SequenceToolTypeEnum ToolType = SequenceToolTypeEnum.SEQUENCE;

        public enum SequenceToolTypeEnum
        {
            SEQUENCE = 1,
            CHAIN = 2,
            BOND = 3,
            CHAINEDIT = 4,
            MODEDIT = 5,
            TEMPMANAGE = 6,
            OTHER = 20
        }

        public SequenceEditorTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            // The chain tool shares the editor and widget, and gets a back-reference so it can
            // reach this tool.
            sequenceChainTool = new SequenceChainTool(editor, w);
            sequenceChainTool.SequenceTool = this;
            string modeName = w.GetAttributeValue("mode");
            if (modeName != null && modeName.Length > 0)
            {
                // The "mode" attribute is matched to Mode case-insensitively. Enum.Parse throws
                // for an unknown name, so a bad attribute aborts construction.
                SetMode((Mode)Enum.Parse(typeof(Mode), modeName, true));
            }

            // load abbreviation pallet
            ArrayList abbrevGroups = w.GetChildrenOfType(XMLControls.ABBREVIATIONGROUP);
            if (abbrevGroups != null)
            {
                foreach (Widget w1 in abbrevGroups)
                {
                    // Each group widget gets a strip in its Component. Strips are added to the
                    // editor's list only when the editor is an EditorModule.
                    InitAbbreviationGroup(w1, editor);
                    if (w1.Component != null && w1.Component is CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip
                        && (editor is EditorModule))
                    {
                        (editor as EditorModule).AbbrevationToolbarList.Add(w1.Component as CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip);
                    }
                }
            }

            // The PTM list is built on a below-normal background thread so construction does not
            // wait for it. Editor.PTMList stays null until that thread assigns it.
            if (Editor.PTMList == null)
            {
                new Thread(new ThreadStart(() =>
                {
                    Editor.PTMList = new Chemistry.PTMList();
                })) { Name = "Creating PTMList", Priority = ThreadPriority.BelowNormal }.Start();
            }

            // Registers this instance on the editor so other code can reach the active sequence
            // tool.
            Editor.SequenceEditorToolInstance = this;
        }

        /// <summary>
        /// Each entry has the form library-folder. The folder is the text after the last '-' and
        /// the library is the text before the first '-'. For example, "Lib-Peptides" becomes the
        /// toolbar "Peptides (Lib)", and "A-B-C" becomes "C (A)". An entry without '-' makes
        /// Substring throw, because IndexOf returns -1.
        /// </summary>
        public void AddCentralLibraryToolbars()
        {
            foreach (List<string> toolBarTypes in SequenceModeEx.CentralLibToolbarTypes.Values)
            {
                foreach (string toolBarType in toolBarTypes)
                {
                    string folderName = toolBarType.Substring(toolBarType.LastIndexOf('-') + 1);
                    string libraryName = toolBarType.Substring(0, toolBarType.IndexOf('-'));
                    AddNewAbbreviationToolbar(folderName + " (" + libraryName + ")", Sgroup.ConfigPath, toolBarType);
                }
            }
        }

        /// <summary>
        /// Adds the new abbreviation toolbar with <paramref name="name"/>
        /// </summary>
        /// <param name="name">Toolbar name</param>
        /// <param name="path">Toolbar path format</param>
        /// <param name="toolbarType">Toolbat type with library and folder name seperated by '-'</param>
        private void AddNewAbbreviationToolbar(string name, string path, string toolbarType)
        {
            // Duplicate names are skipped, so calling AddCentralLibraryToolbars repeatedly adds
            // each toolbar only once.
            if (!IsToolbarExists(name))
            {
                // The group is flagged as selected and as a sequence group, with no extra
                // templates, matching the argument order used in InitAbbreviationGroup.
                MolTypeGroup group = new MolTypeGroup(name, path, true, true, false, toolbarType, string.Empty);
                if (this != null)
                {
                    (this as IFolderKeeper).AddFolder(group);

                    // Base, sugar and phosphate groups get a folder but no strip. Because
                    // UpdateFolder collects groups from strips, these groups never enter
                    // CurrentFolders.
                    if (!IsGranularTemplateGroup(name))
                    {
                        CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip strip = new CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip(Editor, null, group);

                        Editor.AbbrevationToolbarList.Add(strip);
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the name contains Base or Suagr, Phospate.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        ///   <c>true</c> if the name contains Base or Suagr, Phospate; otherwise, <c>false</c>.
        /// </returns>
        private bool IsGranularTemplateGroup(string name)
        {
            // The match is a case-sensitive substring test. "DNA BASE (Lib)" matches, but "Base
            // (Lib)" does not.
            if (name.Contains("BASE") || name.Contains("SUGAR") || name.Contains("PHOSPHATE"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether [is toolbar exists] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        ///   <c>true</c> if [is toolbar exists] [the specified name]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsToolbarExists(string name)
        {
            // A null or empty toolbar list means no match. Otherwise each strip's Text is compared
            // by exact, case-sensitive equality.
            if (Editor.AbbrevationToolbarList != null && Editor.AbbrevationToolbarList.Count > 0)
            {
                foreach (CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip strip in Editor.AbbrevationToolbarList)
                {
                    if (strip.Text.Equals(name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void InitAbbreviationGroup(Widget widget, GenericEditorModule ed)
        {
            // Attributes read here: name, path, selected and sequence (booleans via
            // StringToBoolean), toolbarType and extraTemplates.
            string na = widget.GetAttributeValue("name");

            string pa = widget.GetAttributeValue("path");

            string se = widget.GetAttributeValue("selected");

            string sq = widget.GetAttributeValue("sequence");

            string tt = widget.GetAttributeValue("toolbarType");

            string extraTemplates = widget.GetAttributeValue("extraTemplates");

            MolTypeGroup group = new MolTypeGroup(na, pa,
                DrawUtil.StringToBoolean(se), DrawUtil.StringToBoolean(sq), false, tt, extraTemplates);
            if (this != null)
            {
                (this as IFolderKeeper).AddFolder(group);
                CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip strip = new CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip(ed as EditorModule, widget, group);
                // The strip is stored on the widget so the constructor can find it in Component
                // and add it to the editor's toolbar list.
                widget.Component = strip;
            }

            if (pa != null)
            {
                // Standard abbreviations are loaded from a group's path only while none are
                // initialized.
                if (Sgroup.StandardAbbreviations == null || Sgroup.StandardAbbreviations.InitializedFrom == null)
                {
                    StandardAbbreviationLoader loader = new StandardAbbreviationLoader(pa);
                    // The loader is kept only if it reports a non-empty source. A failed load
                    // leaves the previous value, and the next group's path is then tried.
                    if (loader != null && loader.InitializedFrom != null && loader.InitializedFrom.Length > 0)
                    {
                        Sgroup.StandardAbbreviations = loader;
                    }
                }
            }
        }

        /// <summary>
        /// Groups are added in toolbar-list order. A group needs both its MolType in
        /// SequenceTabTagList and its Sequence flag set to be included.
        /// </summary>
        internal bool UpdateFolder()
        {
            if (CurrentFolders == null)
            {
                CurrentFolders = new FolderArrayListCollection();
            }
            CurrentFolders.Clear();

            bool templateChanged = false;

            // The tab tags are seeded from the first toolbar-button widget when none exist yet:
            // the sequence panel's Load sets them, and it has not run while the tool was
            // activated with the editor hidden (Sequence default tool, or a Renditor's SCSR data).
            if (Editor.SequenceTabTagList.Count == 0)
            {
                SetInitialSequenceTabTagList();
            }

            if (Editor.AbbrevationToolbarList != null
                && Editor.AbbrevationToolbarList.Count > 0)
            {
                foreach (CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip strip in Editor.AbbrevationToolbarList)
                {
                    if (Editor.SequenceTabTagList.Contains(strip.Group.MolType) && strip.Group.Sequence)
                    {
                        CurrentFolders.Add(strip.Group);
                    }
                }
            }
            return templateChanged;
        }

        private void SetInitialSequenceTabTagList()
        {
            // Only the first SEQUENCEEDITORTOOLBUTTON child is used; the loop breaks after it.
            ArrayList barInfoListWidget = SequenceModeEx.SeqToolBarInfoWidget.GetChildrenOfType(XMLControls.SEQUENCEEDITORTOOLBUTTON);
            if (barInfoListWidget != null)
            {
                foreach (Widget toolButtonWidget in barInfoListWidget)
                {
                    string toolBarType = toolButtonWidget.GetAttributeValue("toolbarType");
                    // Unlike the ToolBarType setter, duplicates are kept. For example, "A,B,A"
                    // yields three tags.
                    Editor.SequenceTabTagList = toolBarType.Split(',').ToList<String>();
                    break;
                }
            }
        }

        /// <summary>
        /// Call the seq-editor specific init.
        /// </summary>
        public void CallInit(string SequenceType)
        {
            try
            {
                this.Init(SequenceType);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Runs only when the centralized library and auto-sync preferences are on and the hub
        /// check has not yet been done for this editor.
        /// </summary>
        public void DownloadTemplatesFromHub(bool showcenterscreen = false)
        {
            if (Editor.prefs.SupportCentralizedLibrary && !Editor.IsTemplateDownloadFromHubChecked && Editor.prefs.AutoSyncMonomerLibarary)
            {
                string ServerName, username;
                string passWord = string.Empty;
                bool WindowsLogin = false;
                // The checked flag is set only inside this branch. With no hub library name, it
                // stays false and every Init repeats this test.
                if (!string.IsNullOrEmpty(Editor.prefs.SCSRHubLibraryName))
                {
                    ServerName = DrawUtil.GetUserKey("PipelinePilot.CentralLibrary.Endpoint.URL", "http://localhost:9944");
                    // The user name and password are read from stored user keys and decrypted
                    // before use.
                    username = DrawUtil.DecryptUserName(DrawUtil.GetUserKey("PipelinePilot.Endpoint.username", string.Empty));
                    passWord = DrawUtil.DecryptPassword(DrawUtil.GetUserKey("PipelinePilot.Endpoint.pass", string.Empty));
                    // Convert.ToBoolean accepts only "true" or "false" (any case), so other stored
                    // text throws FormatException.
                    WindowsLogin = Convert.ToBoolean(DrawUtil.GetUserKey("PipelinePilot.UseWinLogin", "false"));
                    // With both stored credentials present, the progress form downloads directly.
                    // Otherwise the download dialog is shown so the user can proceed from there.
                    if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(passWord))
                    {
                        DownloadTemplatesFromHubProgress downloadTemplatesFromHub = new DownloadTemplatesFromHubProgress();
                        downloadTemplatesFromHub.Editor = Editor;
                        downloadTemplatesFromHub.ServerName = ServerName;
                        downloadTemplatesFromHub.UserName = username;
                        downloadTemplatesFromHub.Password = passWord;
                        downloadTemplatesFromHub.UseWinLogin = WindowsLogin;
                        if (showcenterscreen)
                        {
                            downloadTemplatesFromHub.StartPosition = FormStartPosition.CenterScreen;
                        }
                        downloadTemplatesFromHub.ShowDialog();
                    }
                    else
                    {
                        DownloadTemplatesDialog coDBdialog = new DownloadTemplatesDialog();
                        coDBdialog.Editor = Editor;
                        if (showcenterscreen)
                        {
                            coDBdialog.StartPosition = FormStartPosition.CenterScreen;
                        }
                        coDBdialog.ShowDialog();
                    }
                    // Set after either modal dialog closes, whatever its outcome, so later Init
                    // calls skip the download.
                    Editor.IsTemplateDownloadFromHubChecked = true;
                }
            }
        }



        /// <summary>
        /// Returns false without a renderer. In CHAIN mode it returns the chain tool's result;
        /// otherwise it returns the base Initialize result.
        /// </summary>
        public override bool Init()
        {
            if (Editor.Renderer == null)
            {
                return false;
            }
            if (!toolInitialized)
            {
                // Computed only on the first successful Init; see toolInitialized.
                labelHeight = Editor.prefs.LabelHeight;
                textWidth = labelHeight * 0.7 * CALSARIX.Draw.Chemistry.IO.SkcWriter.SKETCH_UNITS_PER_ANGSTROM;

                UpdateSettings();
                toolInitialized = true;
            }

            // Selection is cleared and the view redrawn before the download dialog, which is
            // modal, can appear.
            Editor.UnselectAll();
            Editor.Refresh();

            DownloadTemplatesFromHub();

            // In Modern style the dock window is created only when its container is missing and is
            // not shown here. In other cases it is created if needed and then shown.
            if (Editor.prefs.DefaultTemplateStyle == TemplatesDisplayStyle.Modern && Editor.TemplatesAndSequenceDockContainer == null)
            {
                Editor.CreateSequenceDockWindow();
            }
            else
            {
                if (Editor.SequenceModeDockWindow == null)
                {
                    Editor.CreateSequenceDockWindow();
                }
                Editor.ShowSequenceDockWindow();
            }


            if (ToolType == SequenceToolTypeEnum.CHAIN)
            {
                // CHAIN mode returns here, so the folder update, renderer refresh and base
                // Initialize below are skipped.
                return sequenceChainTool.Init();
            }

            if (ToolType == SequenceToolTypeEnum.SEQUENCE)
            {
                // Only SEQUENCE mode rebuilds the template folders.
                UpdateFolder();
            }

            if (Editor.DrawingPanel != null)
            {
                Editor.Renderer.Refresh();
            }

            return Initialize();
        }

        private void prefs_PropertiesChangedEvent(object sender, EventArgs e)
        {
            // Re-runs the base Initialize without calling UpdateSettings or recomputing the cached
            // label sizes.
            Initialize();
        }

        public void OpenCustomModBrowser()
        {
            // The custom modification list is reloaded on each call. The browser opens only if at
            // least one element exists; otherwise a message box is shown.
            Editor.LoadCMList();
            if (Editor.CMlist != null && Editor.CMlist.CMElements.Count > 0)
            {
                CustomModificationBrowser cmbrowser = new CustomModificationBrowser(Editor);
                cmbrowser.ShowDialog();
            }
            else
            {
                MsgBoxExSimple msgboxEx = new MsgBoxExSimple(Editor.Integrator as Form, "There is no sequence custom modification defined.", "No Modification Defined", MessageBoxButtons.OKCancel);
                msgboxEx.ShowDialog(Editor);
            }
        }

        public void OpenTemplateManager()
        {
            if (EditTemplateManager == null)
            {
                SequenceTemplateManager tempDialog = new SequenceTemplateManager(Editor.Integrator as Form, "Sequence Template Manager", Editor, this);
                tempDialog.ShowDialog();
            }
            else
            {
                EditTemplateManager.ShowDialog();
            }
        }

        public void UpdateSettings()
        {
            // Each preference is converted to sketch units. For example, a SequenceSpacing of 2
            // gives a spacing of twice SKETCH_UNITS_PER_ANGSTROM.
            spacing = Editor.Renderer.prefs.SequenceSpacing * CALSARIX.Draw.Chemistry.IO.SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            blockSpacing = Editor.Renderer.prefs.SequenceBlockSpacing * CALSARIX.Draw.Chemistry.IO.SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            lineSpacing = Editor.Renderer.prefs.SequenceLineSpacing * CALSARIX.Draw.Chemistry.IO.SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
        }

        public override void CleanUp()
        {
            CleanUp(true);
        }

        /// <summary>
        /// The chain tool is cleaned only in CHAIN mode. Dialogs are closed before the base cleanup
        /// runs.
        /// </summary>
        public void CleanUp(bool hideseqtoolstrip)
        {
            if (ToolType == SequenceToolTypeEnum.CHAIN)
            {
                sequenceChainTool.CleanUp();
            }

            Editor.CloseSequenceViewDialog(false);
            Editor.CloseInformationDialog();
            base.CleanUp();
        }

        /// <summary>
        /// Default handled types, used in every mode except CHAIN and CHAINEDIT.
        /// </summary>
        private static readonly NodeProperty[] toolObjectTypes = new NodeProperty[]
		{Sgroup.OTYPE,
		 Atom.OTYPE,
		 Bond.OTYPE,
         Sequence.OTYPE,
         SequenceUnit.OTYPE,
		};

        /// <summary>
        /// CHAINEDIT handles only sequences and their units.
        /// </summary>
        private static readonly NodeProperty[] chainTypes = new NodeProperty[]
		{
         Sequence.OTYPE,
         SequenceUnit.OTYPE,
		};

        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
            // Cleared so that a canvas press is never treated as a unit press by later release
            // handling.
            isUnitPressed = false;
            // Refreshed on every press, so spacing changes in preferences take effect on the next
            // click.
            UpdateSettings();
            if (ToolType == SequenceToolTypeEnum.CHAIN)
            {
                return sequenceChainTool.MousePressed(e, canvas);
            }

            Editor.CloseSequenceViewDialog(true);
            Editor.CloseInformationDialog();
            return base.MousePressed(e, canvas);
        }

        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            isUnitPressed = false;
            // The pressed object counts as a unit press only if it renders a SequenceUnit.
            SequenceUnit sequenceUnit = canvasObject.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
            if (sequenceUnit != null)
            {
                // Pressing a unit discards any in-progress typing state and ends editing before
                // routing the event.
                currentAbbrevToConnect = null;
                currentColNum = 0;
                currentObject = null;
                previousAbbrev = null;
                EndEditing();
                Editing = false;

                UpdateSettings();
                if (ToolType == SequenceToolTypeEnum.CHAIN)
                {
                    // Marks the press so the matching drag and release are routed to the chain
                    // tool as well.
                    isUnitPressed = true;
                    return sequenceChainTool.MousePressed(e, canvasObject);
                }
            }
            Editor.CloseInformationDialog();
            // In CHAINEDIT mode a press opens the edit dialog for the unit's chain, or for a
            // pressed chain object, and returns true without calling the base handler.
            if (ToolType == SequenceToolTypeEnum.CHAINEDIT)
            {
                if (sequenceUnit != null)
                {
                    Chain c = FindChain(sequenceUnit);
                    if (c != null)
                    {
                        Editor.OpenChainEditDialog(c, e);
                    }
                }
                else if (canvasObject.RealRenderedObject != null && canvasObject.RealRenderedObject is Chain)
                {
                    Chain c = canvasObject.RealRenderedObject as Chain;
                    if (c != null)
                    {
                        Editor.OpenChainEditDialog(c, e);
                    }
                }
                return true;
            }

            // A right-click on a chain opens its edit dialog, and the event still reaches the base
            // handler.
            if (e.Button == MouseButtons.Right)
            {
                if (canvasObject.RealRenderedObject != null && canvasObject.RealRenderedObject is Chain)
                {
                    Chain c = canvasObject.RealRenderedObject as Chain;
                    if (c != null)
                    {
                        Editor.OpenChainEditDialog(c, e);
                    }
                }
            }
            return base.MousePressed(e, canvasObject);
        }

        public override bool MouseDragged(MouseEventArgs e, Canvas d)
        {
            return base.MouseDragged(e, d);
        }

        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            // A drag is forwarded only if the press started on a unit, and it is passed the
            // object's canvas.
            if (ToolType == SequenceToolTypeEnum.CHAIN && isUnitPressed)
            {
                return sequenceChainTool.MouseDragged(e, o.TheCanvas);
            }
            return base.MouseDragged(e, o);
        }

        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            if (ToolType == SequenceToolTypeEnum.CHAIN && isUnitPressed)
            {
                return sequenceChainTool.MouseReleased(e, canvas);
            }
            return base.MouseReleased(e, canvas);
        }

        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            if (ToolType == SequenceToolTypeEnum.CHAIN && isUnitPressed)
            {
                return sequenceChainTool.MouseReleased(e, o.TheCanvas);

            }
            // CHAINEDIT returns false and skips the base handler, matching the press that also
            // bypassed it.
            if (ToolType == SequenceToolTypeEnum.CHAINEDIT)
            {
                return false;
            }
            return base.MouseReleased(e, o);
        }

        public override bool KeyPressed(KeyPressEventArgs e, Canvas canvas)
        {
            return base.KeyPressed(e, canvas);
        }

        /// <summary>
        /// Scans the MoleculeButtons of visible strips in toolbar order and returns the first
        /// abbreviation whose one-letter name equals the key, or null if none. When
        /// case-insensitive, 'a' matches "A"; when case-sensitive, it does not.
        /// </summary>
        private Abbreviation SearchAbbreviation(char key)
        {
            string keyText = key.ToString();

            if (Editor.AbbrevationToolbarList != null)
            {
                foreach (CALSARIX.Draw.Modules.Editor.Dialogs.AbbreviationToolStrip strip in Editor.AbbrevationToolbarList)
                {
                    if (strip.Visible && strip.Items != null)
                    {
                        foreach (TD.SandBar.ToolbarItemBase ti in strip.Items)
                        {
                            if (ti is MoleculeButton)
                            {
                                Abbreviation a = (ti as MoleculeButton).Abbrev;

                                if (Editor.Renderer.prefs.MakeSequenceToolCaseSensitive && string.Compare(a.OneLetterDisplayName, keyText, false) == 0)
                                {
                                    return a;
                                }
                                else if (!Editor.Renderer.prefs.MakeSequenceToolCaseSensitive && string.Compare(a.OneLetterDisplayName, keyText, true) == 0)
                                {
                                    return a;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        public override bool KeyPressed(KeyPressEventArgs e, CanvasObject canvasObject)
        {
            return base.KeyPressed(e, canvasObject);
        }

        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
        {
            SequenceUnit sequenceUnit = canvasObject.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
            // In CHAINEDIT mode, hovering a unit highlights every object of its chain and shows
            // chain info unless the sequence view is open. It returns true without calling the
            // base handler only when chain objects were found.
            if (sequenceUnit != null && ToolType == SequenceToolTypeEnum.CHAINEDIT)
            {
                Chain c = FindChain(sequenceUnit);
                if (c != null)
                {
                    ArrayList chainObjects = Editor.FindChainObjects(c);
                    if (chainObjects != null && chainObjects.Count > 0)
                    {
                        foreach (CanvasObject node in chainObjects)
                        {
                            node.Highlight = true;
                        }

                        if (!Editor.IsSequeneViewOpen)
                            Editor.OpenChainInfoDialog(c, e);
                        return true;
                    }
                }
            }

            // Modified units open the expand-structure dialog and mutated units open the mutation
            // dialog. Both checks run, so a unit that is both triggers both calls.
            if (sequenceUnit != null && sequenceUnit.ModifiedFlag && !Editor.IsSequeneViewOpen)
            {
                Editor.OpenExpandStructureDialog(sequenceUnit, e);
            }

            if (sequenceUnit != null && sequenceUnit.MutatedLabel != string.Empty && !Editor.IsSequeneViewOpen)
            {
                Editor.OpenMutationDialog(sequenceUnit, e);
            }
            // Hovering a chain object highlights its members and shows info whether or not chain
            // objects were found.
            if (canvasObject.RealRenderedObject != null && canvasObject.RealRenderedObject is Chain)
            {
                Chain c = canvasObject.RealRenderedObject as Chain;
                if (c != null)
                {
                    ArrayList chainObjects = Editor.FindChainObjects(c);
                    if (chainObjects != null && chainObjects.Count > 0)
                    {
                        foreach (CanvasObject node in chainObjects)
                        {
                            node.Highlight = true;
                        }
                    }
                    if (!Editor.IsSequeneViewOpen)
                        Editor.OpenChainInfoDialog(c, e);
                }
            }
            // With Ctrl held over a unit, base highlighting is turned off before the base handler
            // runs.
            if (sequenceUnit != null && (Control.ModifierKeys & Keys.Control) != 0)
            {
                Highlighting = false;
            }
            return base.ObjectEntered(e, canvasObject);
        }

        public override bool ObjectExited(MouseEventArgs e, CanvasObject canvasObject)
        {
            // The information dialog is closed first, for every exit, and highlights are then
            // cleared for the same chain cases that ObjectEntered set.
            Editor.CloseInformationDialog();
            SequenceUnit sequenceUnit = canvasObject.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
            if (sequenceUnit != null && ToolType == SequenceToolTypeEnum.CHAINEDIT)
            {
                Chain c = FindChain(sequenceUnit);
                if (c != null)
                {
                    ArrayList chainObjects = Editor.FindChainObjects(c);
                    if (chainObjects != null && chainObjects.Count > 0)
                    {
                        foreach (CanvasObject node in chainObjects)
                        {
                            node.Highlight = false;
                        }
                        return true;
                    }
                }
            }

            if (canvasObject.RealRenderedObject != null && canvasObject.RealRenderedObject is Chain)
            {
                Chain c = canvasObject.RealRenderedObject as Chain;
                if (c != null)
                {
                    ArrayList chainObjects = Editor.FindChainObjects(c);
                    if (chainObjects != null && chainObjects.Count > 0)
                    {
                        foreach (CanvasObject node in chainObjects)
                        {
                            node.Highlight = false;
                        }
                    }
                }
            }
            return base.ObjectExited(e, canvasObject);
        }

        /// <summary>
        /// Finds every chain whose Start to Stop index range in the sequence contains the unit.
        /// Among main-type chains it picks the shortest, keeping the first on ties. If no main
        /// chain contains the unit, it returns the first containing chain; if none does, it returns
        /// null. For example, with the unit at index 5, main A [0..9], main B [3..6] and non-main C
        /// [4..5], it returns B.
        /// </summary>
        private Chain FindChain(SequenceUnit unit)
        {
            ArrayList retList = new ArrayList();
            Sequence curSequence = unit.Sequence;
            if (curSequence != null)
            {
                int index = curSequence.SequenceList.IndexOf(unit);
                ArrayList chains = curSequence.GetChildrenOfType(Chain.OTYPE);
                if (chains != null)
                {
                    foreach (Chain c in chains)
                    {
                        if (curSequence.SequenceList.IndexOf(c.Start) <= index
                            && curSequence.SequenceList.IndexOf(c.Stop) >= index)
                        {
                            retList.Add(c);
                        }
                    }
                }
                Chain returnChain = null;
                foreach (Chain tempcurrentchain in retList)
                {
                    if (tempcurrentchain.IsMainType)
                    {
                        if (returnChain == null)
                        {
                            returnChain = tempcurrentchain;
                        }
                        if (returnChain.Length > tempcurrentchain.Length)
                        {
                            returnChain = tempcurrentchain;
                        }
                    }
                }

                if (returnChain != null)
                {
                    return returnChain;
                }
            }
            if (retList.Count > 0)
            {
                return retList[0] as Chain;
            }
            return null;
        }

        #region Properties

        /// <summary>
		/// The datatypes that this tool understands.
		/// </summary>
		public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                // CHAIN mode defers to the chain tool's types, so the handled set changes whenever
                // ToolType changes.
                if (ToolType == SequenceToolTypeEnum.CHAIN)
                {
                    return sequenceChainTool.HandledObjectTypes;
                }
                else if (ToolType == SequenceToolTypeEnum.CHAINEDIT)
                {
                    return chainTypes;
                }
                return toolObjectTypes;
            }
        }
        #endregion
    }
}
