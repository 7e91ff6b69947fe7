/*
 * Handles the editor's document tabs and several dialogs opened from the canvas. SandDock events
 * keep CurrentSMRC, the tab under the mouse (mouseOverTab) and the last activated tab (oldtab) in
 * step, so canvas event handlers, toolbar buttons, the molecular-weight label and the active tool
 * follow whichever tab is active. The tab context menu is rebuilt on every opening and each click
 * is dispatched by the item's Tag. Closing a tab asks whether to save, then detaches undo handlers
 * and cleans up that tab's editor, with separate teardown for the sequence-editing tab. Custom
 * sequence modifications are entered in a dialog, checked for name clashes against a lazily loaded
 * CMList and appended to it, and the chain info and chain edit dialogs are created once and
 * reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using Microsoft.Win32;
using TD.SandDock;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Interfaces;
using System.Linq;
using System.Security.Cryptography;
using Directory = System.IO.Directory;
using CALSARIX.Draw.Foundation;

//alert future editors, that you must
//not put methods in here that have anything
//to do with the integrator events

namespace CALSARIX.Draw.Modules.Editor
{
	public partial class EditorModule : GenericEditorModule, IEditor, IFolderKeeper, IMoleculeRendererHolder
    {
        /// <summary>
        /// Shows the reusable custom-modification dialog, then saves the molecule as a custom
        /// modification and writes the chosen name onto the edited sequence unit or units. Once the
        /// dialog has been disposed it is never recreated, so the method returns at once. Each
        /// return path yields DialogResult.Cancel, including the early exit when res is No and the
        /// user cancels.
        /// </summary>
        internal DialogResult OpenCustomModDialogAndSave(Molecule modifiedSequenceMol, Sgroup.SequenceVerificationEnum result, DialogResult res)
        {
            if (seqCustomDialog != null && seqCustomDialog.IsDisposed)
            {
                return DialogResult.Cancel;
            }
            if (seqCustomDialog == null)
            {
                seqCustomDialog = new SequenceCustomModDialog(Integrator as Form, "Custom Modification", this);
            }
            // The dialog is refreshed with the current unit(s) and verification result before the
            // visibility check, so an already visible dialog still shows current data.
            seqCustomDialog.UpdateInformation(SequenceStructureUnit, SequenceStructureUnits, result);
            if (!seqCustomDialog.Visible)
            {
                // res == Yes marks the dialog as being used for a structure update; any other
                // value clears that flag.
                if (res == DialogResult.Yes)
                {
                    seqCustomDialog.isForStructureUpdate = true;
                }
                else
                {
                    seqCustomDialog.isForStructureUpdate = false;
                }
                seqCustomDialog.NameTextBox.Text = "";
                DialogResult theResult = seqCustomDialog.ShowDialog(this);
                if (res == DialogResult.No && theResult == DialogResult.Cancel) return theResult;//not save in custom mod forms
                // The dialog is shown again until a non-empty name is entered, and then until
                // IsCustomNameUnique accepts it; only the result of the last showing decides
                // whether the modification is saved.
                while (seqCustomDialog.ModName.Length <= 0)
                {
                    _ = MessageBox.Show("Please fill in the Name field", "Invalid Name");
                    theResult = seqCustomDialog.ShowDialog();
                }
                while (!IsCustomNameUnique(SequenceStructureUnit, SequenceStructureUnits, seqCustomDialog.ModName))
                {
                    _ = MessageBox.Show("There is already a custom modification with the same name. Please use another name.", "Invalid Name");
                    theResult = seqCustomDialog.ShowDialog();
                }
                if (theResult == DialogResult.OK)
                {
                    SaveSequenceCustomModification(modifiedSequenceMol);
                }
                // A single SequenceStructureUnit takes precedence; the list of units is used only
                // when no single unit is set, and every unit in it gets the same name.
                if (SequenceStructureUnit != null)
                {
                    SequenceStructureUnit.ModificationDescription = seqCustomDialog.ModName;
                }
                else if (SequenceStructureUnits != null)
                {
                    foreach (SequenceUnit unit in SequenceStructureUnits)
                    {
                        unit.ModificationDescription = seqCustomDialog.ModName;
                    }
                }
            }
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Returns false when CMlist already holds an element with this Id whose targets and class
        /// match the given unit or units, and true otherwise, including when the list is empty. It
        /// calls LoadCMList first, so CMlist is populated before the loop.
        /// </summary>
        internal bool IsCustomNameUnique(SequenceUnit unit, List<SequenceUnit> units, string modName)
        {
            LoadCMList();
            if (CMlist != null)
            {
                foreach (CMElement el in CMlist.CMElements)
                {
                    // Single-unit case: the element must have exactly one target equal to the
                    // unit's display name, and its ClassName must end with the unit's superatom
                    // class.
                    if (unit != null
                        && el.Target != null 
                        && el.Target.Count == 1 
                        && (el.Target[0] as string).Equals(unit.RelatedAbbrev.DisplayName) 
                        && el.Id.Equals(modName)
                        && el.ClassName.EndsWith(unit.RelatedAbbrev.SuperatomClass))
                    {
                        return false;
                    }
                    else if (unit == null
                        && units != null
                        && el.Target != null 
                        && units.Count == el.Target.Count 
                        && el.Id.Equals(modName))
                    {
                        bool nameIsUnique = true;
                        for (int i = 0; i < units.Count; i++)
                        {
                            SequenceUnit u = units[i];
                            // The comparison is case-sensitive (ignoreCase is false), and each
                            // unit's superatom class must also end the element's ClassName.
                            if(string.Compare(u.RelatedAbbrev.DisplayName, (el.Target[i] as string), false) != 0 || !el.ClassName.EndsWith(u.RelatedAbbrev.SuperatomClass))
                            {
                                nameIsUnique = false;
                                break;
                            }
                        }
                        if (nameIsUnique) { return false; }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a CMElement from the molecule and the dialog fields and appends it to the
        /// in-memory CMlist; this method does not write the list back to a file.
        /// </summary>
        internal void SaveSequenceCustomModification(Molecule SequenceMol)
        {
            CMElement element = new CMElement();
            element.Molecule = SequenceMol.Copy;
            element.Id = seqCustomDialog.NameTextBox.Text;
            Sgroup mainAbbrev = SequenceMol.GetMainAbbrev();
            // The class name comes from the main abbreviation when it has a superatom class;
            // otherwise the first child Sgroup that is a sequence abbreviation supplies it, and
            // ClassName stays unset if none qualifies.
            if (mainAbbrev != null && mainAbbrev.SuperatomClass != null)
            {
                element.ClassName = mainAbbrev.SuperatomClass;
            }
            else
            {
                ArrayList abbrevs = SequenceMol.GetChildrenOfType(Sgroup.OTYPE);
              
                if (abbrevs != null)
                {
                    foreach (Sgroup sg in abbrevs)
                    {
                        if (sg.IsSequenceAbbreviation())
                        {
                            element.ClassName = sg.SuperatomClass;
                            break;
                        }
                    }
                }
            }

            ArrayList AllTarget = new ArrayList();
            // The target label lists one or more unit names joined by '-'; for example "Ala - Gly"
            // becomes the targets "Ala" and "Gly", while text with no dash is stored unchanged as
            // a single target.
            if (seqCustomDialog.label8.Text.IndexOf('-') >= 0)
            {
                string[] TargetSplit = seqCustomDialog.label8.Text.Trim().Split('-');
                foreach (string t in TargetSplit)
                {
                    AllTarget.Add(t.Trim());
                }
            }
            else
            {
                AllTarget.Add(seqCustomDialog.label8.Text);
            }
            element.Target = AllTarget;
            element.Keyword = seqCustomDialog.KeywordTextBox.Text;
            // Enum.Parse throws ArgumentException if the combo box text is not a PositionEnum
            // member name.
            element.Position_PP = (SequenceModificationElement.PositionEnum)Enum.Parse(typeof(SequenceModificationElement.PositionEnum), seqCustomDialog.LocationComboBox.Text);

            // LoadCMList is called again so CMlist is never null when the element is added.
            LoadCMList();
            CMlist.CMElements.Add(element);
        }

        /// <summary>
        /// Loads CMlist from the XML file in the application data folder on first use and leaves it
        /// alone on later calls. A missing file or any deserialization error leaves CMlist empty
        /// rather than throwing, because the catch block swallows the exception.
        /// </summary>
        internal void LoadCMList()
        {
            if (CMlist == null)
            {
                string filename = DrawUtil.ApplicationDataPathString + CMListfilename;
                if (File.Exists(filename))
                {
                    StreamReader sr = null;
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(CMList));
                        sr = new StreamReader(filename);
                        CMlist = (CMList)serializer.Deserialize(sr);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The reader is closed in finally so the file handle is released even when
                        // deserialization fails.
                        if (sr != null)
                        {
                            sr.Close();
                            sr.Dispose();
                        }
                    }
                }
            }
            // Falls back to an empty list so callers can always use CMlist.CMElements.
            if (CMlist == null)
            {
                CMlist = new CMList();
            }
        }
		
		/// <summary>
		/// initialize tabs context menu strip
		/// </summary>
		///

		private void tabsmenustrip_Opening(object sender, CancelEventArgs e)
		{
			// The menu is rebuilt on every opening because its items depend on the tab under the
			// mouse, the file's state on disk and whether the integrator is standalone.
			tabsmenustrip.Items.Clear();
			e.Cancel = false;
			if(mouseOverTab!=null)
			{
				// Activating the tab first makes the Save, Save As and Rename actions operate on
				// the tab that was right-clicked.
				mouseOverTab.Activate();
				string filename = mouseOverTab.Text;
				string filepath = (mouseOverTab.Controls[0] as ScrollableMoleculeRendererContainer)._editor.FileName.Filename;
				// Save is enabled only for a file that exists and is not read-only; Rename is also
				// allowed for a document that has never been written to disk.
				bool fileWritable = File.Exists(filepath) && ((File.GetAttributes(filepath) & FileAttributes.ReadOnly) == 0);
				ToolStripItem saveItem = new ToolStripMenuItem(savemenuitem +  filename);
				// Item text includes the file name, so the Tag holds the bare constant that
				// TabContextMenuClick compares against. Save As shares the Save text prefix but
				// carries its own tag.
				saveItem.Tag = savemenuitem;
				saveItem.Enabled = fileWritable;
				saveItem.Click +=new EventHandler(TabContextMenuClick);

				ToolStripItem saveAsItem = new ToolStripMenuItem(savemenuitem +  filename + " as...");
				saveAsItem.Tag = saveasmenuitem;
				saveAsItem.Click +=new EventHandler(TabContextMenuClick);
						
				ToolStripItem renameItem = new ToolStripMenuItem(renamemenuitem + filename + "...");
				renameItem.Enabled =  fileWritable || !File.Exists(filepath);
				renameItem.Tag = renamemenuitem;
				renameItem.Click +=new EventHandler(TabContextMenuClick);
				tabsmenustrip.Items.Add(saveItem);
				tabsmenustrip.Items.Add(saveAsItem);
				tabsmenustrip.Items.Add(renameItem);

				// Close items and New Tab are offered only when the editor runs standalone.
				if (Integrator.IsStandalone)
				{
					ToolStripItem closeItem = new ToolStripMenuItem(closemenuitem);
					closeItem.Tag = closemenuitem;
					closeItem.Click +=new EventHandler(TabContextMenuClick);

					ToolStripItem closeAllButThisItem = new ToolStripMenuItem(closeallbutthismenuitem);
					closeAllButThisItem.Tag = closeallbutthismenuitem;
					closeAllButThisItem.Click +=new EventHandler(TabContextMenuClick);

					ToolStripItem closeAllItem = new ToolStripMenuItem(closeallmenuitem);
					closeAllItem.Tag = closeallmenuitem;
					closeAllItem.Click +=new EventHandler(TabContextMenuClick);

					tabsmenustrip.Items.Add(closeItem);
					tabsmenustrip.Items.Add(closeAllButThisItem);
					tabsmenustrip.Items.Add(closeAllItem);
					tabsmenustrip.Items.Add("-");

					ToolStripItem newTabItem = new ToolStripMenuItem(newtabmenuitem);
					newTabItem.Tag = newtabmenuitem;
					newTabItem.Click +=new EventHandler(TabContextMenuClick);
					tabsmenustrip.Items.Add(newTabItem);
				}
			}
			else if (Integrator.IsStandalone)
			{
				ToolStripItem newTabItem = new ToolStripMenuItem(newtabmenuitem);
				newTabItem.Tag = newtabmenuitem;
				newTabItem.Click +=new EventHandler(TabContextMenuClick);
				tabsmenustrip.Items.Add(newTabItem);

				tabsmenustrip.Items.Add("-");
				ToolStripItem closeAllItem = new ToolStripMenuItem(closeallmenuitem);
				closeAllItem.Tag = closeallmenuitem;
				closeAllItem.Click +=new EventHandler(TabContextMenuClick);
				tabsmenustrip.Items.Add(closeAllItem);
				closeAllItem.Enabled = HasTabs;
			}
			else e.Cancel = true;
		}

		/// <summary>
		/// Dispatches a context-menu click by the string in the item's Tag; tags that match none of
		/// the known constants are only logged.
		/// </summary>
		private void TabContextMenuClick(object sender, EventArgs e)
		{
			string s = ((ToolStripMenuItem)sender).Tag as string;
            if (savemenuitem.Equals(s))
            {
                (GetAction(typeof(SaveStructureAction)) as SaveStructureAction).SaveFile();
            }
            else if (saveasmenuitem.Equals(s))
            {
                (GetAction(typeof(SaveStructureAsAction)) as SaveStructureAsAction).PerformAction(sender, e);
            }
            else if (closemenuitem.Equals(s))
            {
                mouseOverTab.Close();
            }
            else if (renamemenuitem.Equals(s))
            {
                (GetAction(typeof(RenameAction), true) as RenameAction).PerformAction(sender, e);
            }
            else if (closeallbutthismenuitem.Equals(s))
            {
                // Each other tab is activated before it is closed so that the save prompt in
                // doc_Closing refers to it. Close returns false when closing was cancelled, and
                // the loop then stops without touching the remaining tabs.
                DockControl[] visibletabs = SandDockManager.GetDockControls(DockSituation.Document);
                if (visibletabs != null && visibletabs.Length > 0)
                {
                    foreach (TabbedDocument tab in visibletabs)
                    {
                        if (tab != mouseOverTab)
                        {
                            tab.Activate();
                            if (!tab.Close())
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else if (closeallmenuitem.Equals(s))
            {
                // Closes all document tabs in order and stops at the first one whose closing is
                // cancelled.
                DockControl[] visibletabs = SandDockManager.GetDockControls(DockSituation.Document);
                if (visibletabs != null && visibletabs.Length > 0)
                {
                    foreach (DockControl tab in visibletabs)
                    {
                        if (!(tab as TabbedDocument).Close())
                        {
                            break;
                        }
                    }
                }
            }
            else if (opencontainingfoldermenuitem.Equals(s))
            {
                Console.WriteLine("open containing folder");
            }
            // new tab menu items
            else if (newtab1menuitem.Equals(s))
            {
                // Inserts the new tab at the hovered tab's index, which places it before that tab;
                // the next branch adds one to place it after.
                int tabindex = mouseOverTab.LayoutSystem.Controls.IndexOf(mouseOverTab);
                CreateNewTab(tabindex);
            }
            else if (newtab2menuitem.Equals(s))
            {
                int tabindex = mouseOverTab.LayoutSystem.Controls.IndexOf(mouseOverTab);
                tabindex += 1;
                CreateNewTab(tabindex);
            }
            else if (newtab3menuitem.Equals(s))
            {
                CreateNewTab();
            }
            else if (newtabmenuitem.Equals(s))
            {
                CreateNewTab();
            }
            else
            {
                Console.WriteLine("default");
            }
		}

		/// <summary>
		/// Tracks which tab the pointer is over so the context menu and close commands act on that
		/// tab. A window that is not a TabbedDocument yields null through the as cast.
		/// </summary>
		private void container_MouseMove(object sender, MouseEventArgs e)
		{
			DockControl doc = (sender as DockContainer).GetWindowAt(e.Location);
			if (doc != null)
			{
				mouseOverTab = doc as TabbedDocument;
			}
			else
			{
				mouseOverTab = null;
			}
		}

		/// <summary>
		/// Moves the AfterMouseRelease subscription from the previously active tab's canvas to the
		/// newly active one and switches CurrentSMRC to the control stored in the tab's Tag.
		/// </summary>
		private void SandDockManager_DockControlActivated(object sender, DockControlEventArgs e)
		{
			// Unhooking only when the tab really changes, and hooking only inside the matching
			// check below, keeps each canvas subscribed at most once however often the same tab is
			// reactivated.
			if (oldtab != null && oldtab != e.DockControl)
			{
				if ((oldtab.Controls != null) && (oldtab.Controls.Count > 0))
				{
					ScrollableMoleculeRendererContainer container = oldtab.Controls[0] as ScrollableMoleculeRendererContainer;
					if (container != null)
					{
						container.DrawingPanel.RendererCanvas.AfterMouseRelease -= new AfterMouseReleaseEventHandler(RendererCanvas_AfterMouseRelease);
					}
				}
			}
            ScrollableMoleculeRendererContainer oldSMRC = CurrentSMRC;

			ScrollableMoleculeRendererContainer newSMRC = e.DockControl.Tag as ScrollableMoleculeRendererContainer;

			if (oldSMRC != newSMRC)
			{
				CurrentSMRC = newSMRC;
			}

			if (oldtab != e.DockControl)
			{
                // The label is filled from the canvas's stored weight only while no background
                // weight calculation is running, so a result still being computed is not
                // overwritten; an empty stored value leaves the label as it was.
                if (prefs.ShowMolWeightInStatusBar && !_ShowMolWeightWorker.IsBusy)
                {
                    CanvasContainer container = (((e.DockControl as TabbedDocument).Controls[0]) as ScrollableMoleculeRendererContainer)._editor.DrawingPanel;
                    Canvas canvas = container.RendererCanvas;
                    if (canvas != null && !String.IsNullOrEmpty(canvas.MolecularWeight))
                    {
                        MolWeightValueStatusStripLabel.Text = canvas.MolecularWeight;
                    }
                }
				oldtab = e.DockControl as TabbedDocument;
				// This runs after CurrentSMRC has been updated above, so DrawingPanel here refers
				// to the newly active tab.
				DrawingPanel.RendererCanvas.AfterMouseRelease +=new AfterMouseReleaseEventHandler(RendererCanvas_AfterMouseRelease);
			}
		}

		/// <summary>
		/// Decides whether a tab may close and, if so, releases its editor. The drag handlers are
		/// removed from DrawingPanel before any prompt, so they stay detached even when closing is
		/// then cancelled.
		/// </summary>
		private void doc_Closing(Object sender, DockControlClosingEventArgs e)
		{
            // release all editor event handlers for closing editor
            if (DrawingPanel != null)
            {
                DrawingPanel.RendererCanvas.DragEnterFileEvent -= new EventHandler<DragEventArgs>(RendererCanvas_DragEnterFileEvent);
                DrawingPanel.RendererCanvas.DragDropFileEvent -= new EventHandler<DragEventArgs>(RendererCanvas_DragDropFileEvent);
            }

            TabbedDocument doc = e.DockControl as TabbedDocument;
            bool IsCancel;

            bool toClose = true;
            // Ordinary tabs go through the save prompt; the sequence-editing tab has its own
            // closing check and clears the shared sequence-editing fields.
            if (SequenceEditTab == null || SequenceEditTab != doc)
            {
                toClose = NeedToSaveTab(toClose, doc, out IsCancel);
                if (IsCancel)
                {
                    e.Cancel = true;
                }
                else
                {
                    // Removing both StateChanged handlers before nulling the undo manager and
                    // calling Cleanup stops the closed editor from raising undo-queue or
                    // needs-saving updates. Removal with a new delegate works because delegates
                    // with the same target and method compare equal.
                    MoleculeRendererContainer editor = (doc.Tag as ScrollableMoleculeRendererContainer).DrawingPanel;
                    editor.UndoManager.StateChanged -= new StateChangedEventHandler(UndoManager_StateChanged);
                    editor.UndoManager.StateChanged -= new StateChangedEventHandler(UpdateNeedsSavingState);
                    editor.UndoManager = null;
                    editor.Cleanup();
                }
            }
            else
            {
                if (!SequenceEditTabClosing()) e.Cancel = true;
                else if (SequenceEditTab != null)
                {
                    SequenceEditTab = null;
                    SequenceStructureTab = null;
                    SequenceStructureUnit = null;
                    OriginalLayoutSystemOnMouseDown = null;
                    MoleculeRendererContainer editor = (doc.Tag as ScrollableMoleculeRendererContainer).DrawingPanel;
                    editor.UndoManager.StateChanged -= new StateChangedEventHandler(UndoManager_StateChanged);
                    editor.UndoManager.StateChanged -= new StateChangedEventHandler(UpdateNeedsSavingState);
                    editor.UndoManager = null;
                    editor.Cleanup();
                }
            }


            // The weight label is reset whether or not the close was cancelled.
            if (MolWeightValueStatusStripLabel != null)
            {
                MolWeightValueStatusStripLabel.Text = "0.0";
            }
        }

		/// <summary>
		/// Brings shared UI state in line with the newly active tab: cursor, meso check, toolbar
		/// button states, the text tool, the needs-saving state, the formatting toolbar and the
		/// grid.
		/// </summary>
		private void SandDockManager_ActiveTabbedDocumentChanged(object sender, EventArgs e)
		{
            if (SandDockManager.ActiveTabbedDocument != null)
            {
                if (CurrentSMRC != null && CurrentSMRC.DrawingPanel != null)
                {
                    CurrentSMRC.DrawingPanel.Cursor = EditorCursor;

                    // The meso check is skipped for sequence molecules.
                    if (Molecule != null && !Molecule.IsSequenceMolecule())
                    {
                        Molecule.CheckForMesoMolecule();
                    }
                    Renderer.Refresh();
                }

                // Only mtbButtonSave is checked for null, yet all four controls are set together.
                if (mtbButtonSave != null)
                {
                    mtbButtonClearAll.Enabled = mtbButtonPrint.Enabled = mtbButtonSave.Enabled = ExtendCanvasSwitch.Enabled = true;
                }
            }
            else
            {
                // With no active document CurrentSMRC is cleared, so the remaining handlers see no
                // current editor and the toolbar buttons are disabled.
                CurrentSMRC = null;

                if (mtbButtonSave != null)
                {
                    mtbButtonClearAll.Enabled = mtbButtonPrint.Enabled = mtbButtonSave.Enabled = ExtendCanvasSwitch.Enabled = false;
                }
                InvalidateMainPanel();
            }
            // A text tool, alone or inside a MultiTool, is cleaned up and reinitialised so it does
            // not carry editing state from the previous tab into the new one.
            if (GenericTool is TextTool || (GenericTool is MultiTool && ((GenericTool as MultiTool).FindTool(typeof(TextTool))!=null)))
            {
                GenericTool.CleanUp();
                GenericTool.Init();
            }
			UpdateNeedsSavingState(null, null);
            HideFormattingToolbar();
            InitGrid();
        }

		private void cms_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			MessageBox.Show(sender.ToString() + "not implemented yet");
		}

		#region property handlers

		/// <summary>
		/// notifies undo queue listeners and updates the molecular weight shown in the status bar
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void UndoManager_StateChanged(object sender, StateChangedEventArgs e)
		{
			if(UndoQueueChange!=null)
				UndoQueueChange(sender, new EventArgs());
			
			// recalact molecular weight of the molecule shown in the Draw Window
            if (GenericTool != null && !IsLoadingFile && prefs.ShowMolWeightInStatusBar)
            {
                // Only one weight calculation runs at a time; a change that arrives while the
                // worker is busy only sets the stale flag.
                if (!_ShowMolWeightWorker.IsBusy)
                {
                    // Sequences longer than 250 units, or a running calculator, show "Not
                    // Available" instead of starting a calculation.
                    if ((Molecule.HasSequence() && Molecule.SequenceCount > 250) || IsCalculatorRunning)
                    {
                        MolWeightValueStatusStripLabel.Text = "Not Available";
                    }
                    else if (MolWeightToolLabel != null && MolWeightValueStatusStripLabel != null)
                    {
                        MolWeightToolLabel.Visible = true;
                        MolWeightValueStatusStripLabel.Visible = true;
                        Molecule molToExamine = Molecule.Copy;
                        // When a selection tool is active and something is selected, only the
                        // selection is weighed; otherwise the whole molecule is. The Copy property
                        // supplies the molecule handed to the worker.
                        if (Selection.Count > 0 && IsAnySelectionToolActive())
                        {
                            molToExamine = GetSelectionAsMolecule(Selection).Copy;
                        }
                        _ShowMolWeightWorker.RunWorkerAsync(molToExamine);
                    }
                }
                else _molWeightStale = true; // weighed again when the running calculation ends
            }
            else if (!prefs.ShowMolWeightInStatusBar && MolWeightToolLabel!= null && MolWeightValueStatusStripLabel != null)
            {
                MolWeightToolLabel.Visible = false;
                MolWeightValueStatusStripLabel.Visible = false;
            }
        }
		#endregion
		/// <summary>
		/// Remembers the index of the tab being left and the tool active at that moment, so
		/// TabControl_Selected can restore the tool.
		/// </summary>
		private void TabControl_Deselected(object sender, TabControlEventArgs e) 
		{ 
			deselectedtab=e.TabPageIndex; 
			_oldtool=GenericTool; 
		} 

		/// <summary>
		/// handles update of "cut","copy","paste" menu items
		/// </summary>
		public event System.EventHandler UndoQueueChange;
		
		/// <summary>
		/// Restores the tool saved on deselection if the active tool changed in between, then
		/// notifies undo listeners and refreshes the needs-saving state for the newly selected tab.
		/// </summary>
		private void TabControl_Selected(object sender, TabControlEventArgs e)
		{ 
			if(_oldtool!=GenericTool)
				GenericTool=_oldtool; 
			if(UndoQueueChange!=null)
				UndoQueueChange(this,new EventArgs());
			UpdateNeedsSavingState(null,null);
		} 
		#region TabProperties


		/// <summary>
		/// A tab is considered open whenever DrawingPanel is non-null.
		/// </summary>
		public bool HasTabs
		{
			get
			{
				return (DrawingPanel != null);
			}
		}

		/// <summary>
		/// False when there is no tab, so an editor with no tabs does not count as empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return HasTabs && DrawingPanel.IsCanvasEmpty;
			}
		}


		/// <summary>
		/// Getter returns the active tab's position among document tabs, or -1 when there are no
		/// tabs or the active one is not among them. The setter activates the tab at that position
		/// and ignores out-of-range values; with three tabs, a value of 3 or -1 does nothing.
		/// </summary>
		internal int ActiveTabIndex
		{
			get
			{
				TabbedDocument active = SandDockManager.ActiveTabbedDocument as TabbedDocument;
				DockControl[] visibletabs = SandDockManager.GetDockControls(DockSituation.Document);

				if (visibletabs != null && visibletabs.Length > 0)
				{
					for (int i = 0; i < visibletabs.Length; i++)
					{
						if (visibletabs[i] == active)
							return i;
					}
				}
				return -1;
			}
			set
			{
				DockControl[] visibletabs = SandDockManager.GetDockControls(DockSituation.Document);
				if (visibletabs != null && value >= 0 && value < visibletabs.Length)
				{
					(visibletabs[value] as TabbedDocument).Activate();
				}
			}
		}
		#endregion
        /// <summary>
        /// Adds the folder only when no equal folder is already present and TemplGroupSelector
        /// exists, and returns true only in that case. The collection is created on first call even
        /// when nothing is added.
        /// </summary>
        public bool AddFolder(Folder folder)
		{
			if (SequenceFolders == null)
			{
				SequenceFolders = new FolderArrayListCollection();
			}
			bool newFolder = true;
			foreach (object fold in SequenceFolders)
			{
				// Duplicates are found with Equals rather than by reference.
				if (fold.Equals(folder))
				{
					newFolder = false;
				}
			}
			if (newFolder && TemplGroupSelector != null)
			{
				SequenceFolders.Add(folder);
				return true;
			}
			return false;
		}

		public void RemoveFolder(Folder folder)
		{
			if (SequenceFolders != null && SequenceFolders.Contains(folder))
			{
				SequenceFolders.Remove(folder);
			}
		}

		/// <summary>
		/// Delegates saving to the template group selector; with no selector there is nothing to
		/// save and true is returned.
		/// </summary>
		public bool SaveFolder()
		{
			TemplateGroupSelector selector = TemplGroupSelector;
			if (selector != null)
			{
				return selector.SaveFolder();
			}
			return true;
		}

		/// <summary>
		/// Shows the reusable information dialog for a chain. Once that dialog has been disposed it
		/// is never recreated, and temporary chains are ignored.
		/// </summary>
		internal void OpenChainInfoDialog(Chain chain, MouseEventArgs e)
		{
			if (chainInfoDialog != null && chainInfoDialog.IsDisposed)
			{
				return;
			}
			if (chain.IsTemporaryType)
				return;
			if (chainInfoDialog == null)
			{
				chainInfoDialog = new InformationDialog();
			}
			// Title, text and position are updated only when a different chain is shown, so
			// repeated calls for the same chain leave the dialog where it is. A type such as
			// "CHAIN:Heavy" is shown as "Heavy".
			if (chainInfoDialog.Tag != chain)
			{
				chainInfoDialog.Text = chain.Type.StartsWith("CHAIN:") ? chain.Type.Substring("CHAIN:".Length) : chain.Type;
				chainInfoDialog.InformationText = chain.Name;
				chainInfoDialog.Tag = chain;
				// The dialog is placed 24 pixels right of and 80 pixels above the mouse pointer.
				chainInfoDialog.Location = new Point(System.Windows.Forms.Control.MousePosition.X + 24, System.Windows.Forms.Control.MousePosition.Y - 80);
			}
			if (!chainInfoDialog.Visible)
			{
				// Shown modeless and owned by the integrator form, so the canvas stays usable
				// while it is open.
				chainInfoDialog.Show(Integrator as Form);
			}
		}
		/// <summary>
		/// Collects the canvas objects of the chain's sequence that render this chain, used to
		/// clear their highlight; returns an empty list when the chain has no sequence.
		/// </summary>
		public ArrayList FindChainObjects(Chain chain)
		{
			ArrayList objs = new ArrayList();
			Sequence sequence = chain.Sequence;
			if (sequence != null)
			{
				List<CanvasObject> objsForSeq = Renderer.GetCanvasObjectsForNode(sequence);
				if (objsForSeq != null)
				{
					foreach (CanvasObject theObject in objsForSeq)
					{
						if (theObject.RealRenderedObject == chain)
						{
							objs.Add(theObject);
						}
					}
				}
			}
			return objs;
		}

		/// <summary>
		/// Shows the chain edit dialog modally and applies the result within an undo block: OK
		/// updates the chain's range, type, name and colour, while Yes destroys the chain.
		/// </summary>
		internal void OpenChainEditDialog(Chain chain, MouseEventArgs e)
		{
			if (chainEditDialog != null && chainEditDialog.IsDisposed)
			{
				return;
			}
			if (chain == null)
			{
				return;
			}
			// The dialog is created on first use with the chain's sequence class, and an empty
			// class aborts without a dialog; later calls refresh the existing dialog for the given
			// chain.
			if (chainEditDialog == null)
			{
				string sequenceClass = Chain.SequenceClassForChainTools(chain);
				if (sequenceClass.Equals(""))
				{
					return;
				}
				chainEditDialog = new ChainEditDialog(Integrator as Form, sequenceClass);
			}
			else
			{
				chainEditDialog.UpdateChainEditDialog(chain);
			}
			if (chainEditDialog.Tag != chain)
			{
				chainEditDialog.UpdateChain(chain);
				chainEditDialog.Tag = chain;
				chainEditDialog.Location = new Point(System.Windows.Forms.Control.MousePosition.X + 24, System.Windows.Forms.Control.MousePosition.Y - 80);
			}
			if (!chainEditDialog.Visible)
			{
				DialogResult result = DialogResult.OK;
				result = chainEditDialog.ShowDialog();
				if (result == DialogResult.OK)
				{
					BeginUndoBlock("edit chain");
					Sequence sequence = chain.Sequence;
					if (sequence != null)
					{
						// StartNum and StopNum are 1-based positions, so a StartNum of 1 selects
						// SequenceList[0].
						chain.Start = sequence.SequenceList[chainEditDialog.StartNum - 1];
						chain.Stop = sequence.SequenceList[chainEditDialog.StopNum - 1];
					}
					// typeListUI holds display names and typeList the stored "CHAIN:"-prefixed
					// names at the same indices, which lets an index found in one be read from the
					// other; new types are appended to both to keep them aligned.
					int typeValueIndex = Chain.typeListUI.IndexOf(chainEditDialog.TypeValue);
					if (typeValueIndex < 0)
					{
						typeValueIndex = chainEditDialog.AddANewChainType;
						string newType = chainEditDialog.TypeValue;
						chain.Type = "CHAIN:" + newType;
						Chain.typeListUI.Add(newType);
						Chain.typeList.Add("CHAIN:" + newType);
						// The new type is also added to one family list, chosen by the first
						// matching bit of typeListStatus_curr, checked in the order amino acid,
						// DNA, RNA.
						if ((Chain.typeListStatus_curr & Chain.SEQUENCE_TYPE_AA) == Chain.SEQUENCE_TYPE_AA)
						{
							Chain.typeListUI_AA.Add(newType);
							Chain.typeList_AA.Add("CHAIN:" + newType);
						}
						else if ((Chain.typeListStatus_curr & Chain.SEQUENCE_TYPE_DNA) == Chain.SEQUENCE_TYPE_DNA)
						{
							Chain.typeListUI_DNA.Add(newType);
							Chain.typeList_DNA.Add("CHAIN:" + newType);
						}
						else if ((Chain.typeListStatus_curr & Chain.SEQUENCE_TYPE_RNA) == Chain.SEQUENCE_TYPE_RNA)
						{
							Chain.typeListUI_RNA.Add(newType);
							Chain.typeList_RNA.Add("CHAIN:" + newType);
						}
					}
					else
					{
						chain.Type = (string)Chain.typeList[typeValueIndex];
					}
					chain.Name = chainEditDialog.NameValue;
					chain.Color = chainEditDialog.ColorValue;
					EndUndoBlock();
				}
				else if (result == DialogResult.Yes)
				{
					BeginUndoBlock("edit chain");
					chain.Destroy();
					EndUndoBlock();
				}
				// Highlights on the chain's canvas objects are cleared and the renderer refreshed
				// whatever the dialog returned, including Cancel.
				ArrayList objs = FindChainObjects(chain);
				if (objs != null && objs.Count > 0)
				{
					foreach (CanvasObject canvasObject in objs)
					{
						canvasObject.Highlight = false;
					}
				}
                Renderer.Refresh();
			}
		}
	}

}
