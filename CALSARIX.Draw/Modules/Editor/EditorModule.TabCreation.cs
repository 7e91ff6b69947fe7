using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Interfaces;

using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;

using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;

using TD.SandDock;


namespace CALSARIX.Draw.Modules.Editor
{
	public partial class EditorModule : GenericEditorModule, IEditor, IFolderKeeper, IMoleculeRendererHolder {
		// This method appends the molecule to a newly created tab (if a tab with new molecule is not already opened).
		// Returns false to if it fails to append new molecule to the tab.
		public bool AppendStructureToEditor(IStructureHandle structure) {
			// Only Molecule instances are handled; any other structure handle, and null, fall
			// through and return false.
			if (structure is Molecule) {
				Molecule mol = (Molecule) structure;

				// Mark all the fragments
				Fragment.PerceiveFragments(mol);

				// The fragments are marked before the copy is taken, so the copy carries the
				// fragment marks while the caller's molecule is not placed on the canvas itself.
				mol = mol.Copy;

				// Append it..
				ArrayList pastedObjects;
				Point3d pastedCenter;
				// Returns false when nothing could be appended; in that case no translation or
				// tool swap happens and the method falls through to return false.
				bool appended = StructureHoverTool.AppendStructureToEditor(mol, this, out pastedObjects, out pastedCenter);
				if (appended) {
					Renderer.Refresh();
					Point mouseControlPoint = this.DrawingPanel.PointToClient(System.Windows.Forms.Control.MousePosition);
					// Converts the cursor from panel pixels to object coordinates, so the pasted
					// objects can be offset in the same units as pastedCenter.
					Point3d mousePoint = new Point3d(Renderer.objectx(mouseControlPoint.X), Renderer.objecty(mouseControlPoint.Y));
					Point3d translateRef = pastedCenter;
					double xoffset = translateRef.x;
					double yoffset = translateRef.y;
					// Moves the pasted objects so their center lands under the cursor. Example:
					// center (2,3) and cursor (5,1) shift everything by (3,-2). No single object
					// is given (null): the whole list moves.
					TranslateObjectTool.TranslateChemGraphicsObjects(pastedObjects, null, this, mousePoint.x - xoffset, mousePoint.y - yoffset);

					// Act as if start dragging...
					Renderer.Refresh();
					// The hover tool wraps the current tool and starts at the cursor position, so
					// the paste behaves like a drag already in progress.
					StructureHoverTool tool = new StructureHoverTool(GenericTool, mol, pastedObjects, mouseControlPoint.X, mouseControlPoint.Y);
					GenericTool = tool;
					return true;
				}
			}
			return false;
		}

		// This method is used primarily by external controls to populate the window...
		public bool AppendStructureToEditor(string molfileString) {
			// The parsed result goes straight to the overload, so a string that does not yield a
			// Molecule returns false from that overload's type check.
			Molecule mol = MolIO.ReadMoleculeFromString(molfileString);
			return AppendStructureToEditor(mol);
		}

		public void AdjustZoomToDefault() {
			//Do we have anything saved in the user key? This would be result of the last session's zoom mode, but DefaultZoom takes priority (so that scripting can override the mode)
			string lastmode = DrawUtil.GetUserKey("DefaultZoom", ZoomAction.Mode.ZoomFit.ToString());
			// Enum.Parse is case-insensitive here, but a stored value that names no mode throws
			// rather than falling back to ZoomFit.
			ZoomAction.Mode mode = (ZoomAction.Mode)Enum.Parse(typeof(ZoomAction.Mode), lastmode, true);

			// The zoom action is looked up once and cached in za for later calls.
			if (za == null)
				za = (ZoomAction)GetAction(typeof(ZoomAction), true);
			za.ZoomAndSet(mode, true);
		}


		public void AdjustZoomTo100Percent() {

			ZoomAction.Mode mode = ZoomAction.Mode.Zoom100percent;

			if (za == null)
				za = (ZoomAction)GetAction(typeof(ZoomAction), true);
			za.ZoomAndSet(mode, true);
		}

		public bool AdjustZoomToMakeWholeStructureVisible() {
			bool zoomSuccess = true;
			BoundingBox bounds = Renderer.GetStructureBoundingBox();
			//hack broken autozoom when image is too big:hideous hack and ugly code
			Renderer.MatrixHelper.ControlZoom = 1f;
			Renderer.MatrixHelper.ControlOrigin = PointF.Empty; // the checks below measure from the page origin
			// Measured at 100% from the page origin by the control scale: the zoom set above can resize the panel (the
			// scroll bars come or go) and its resize handler fits again, leaving its own zoom in place.
			Rectangle client = Renderer.MatrixHelper.ControlRectangle;
			RectangleF control = new RectangleF(0, 0, client.Width * Renderer.MatrixHelper.ControlScale, client.Height * Renderer.MatrixHelper.ControlScale);
			// An infinite Top is taken to mean an empty bounding box; the zoom then stays at 1.
			if (!double.IsInfinity(bounds.Top)) {
				// Adjust2 is the vertical scrollbar width in object units; it is kept free on the
				// right and bottom so the scrollbar does not cover the structure.
				float Adjust2 = this.ScrollableMoleculeRendererContainer.vscroll.Width * Renderer.MatrixHelper.ControlScale;

				float x = 1;
				double maxthing = Math.Max(bounds.Width, bounds.Right);
				if (maxthing > control.Right - Adjust2) {
					// Scale factor to fit. Example: usable width 90 and a largest extent of 180
					// gives x = 0.5. Needing any shrink makes the method return false.
					x = (float)((control.Right - Adjust2) / maxthing);
					zoomSuccess = false;
				}

				float y = 1;
				maxthing = Math.Max(bounds.Height, bounds.Top);
				if (maxthing > control.Bottom - Adjust2) {
					y = (float)((control.Bottom - Adjust2) / maxthing);
					zoomSuccess = false;
				}
				// The smaller factor is used so both directions fit; each factor is at most 1, so
				// this never zooms in.
				Renderer.MatrixHelper.ControlZoom = Math.Min(y, x);
			}//end hack

			PointF controlLowerLeft = Renderer.MatrixHelper.ObjectToControlCoordinate((float)bounds.Left, (float)bounds.Bottom);
			PointF controlTopRight = Renderer.MatrixHelper.ObjectToControlCoordinate((float)bounds.Right, (float)bounds.Top);

			PointF zoomOrigin = new PointF(0, 0);

			// The origin moves to the structure's left or bottom edge only in a direction where
			// the structure still falls outside the control; otherwise it stays at 0.
			if (controlLowerLeft.X < control.Left || controlTopRight.X > control.Right) {
				zoomOrigin.X = (float)bounds.Left;
			}
			if (controlLowerLeft.Y < control.Top || controlTopRight.Y > control.Bottom) {
				zoomOrigin.Y = (float)bounds.Bottom;
			}

			// Called before the origin changes, with no sender or arguments.
			UpdateNeedsSavingState(null, null);
			Renderer.MatrixHelper.ControlOrigin = zoomOrigin;
			Renderer.Refresh();

			return zoomSuccess;
		}

		public void RemoveOriginalCoords(ArrayList fragments) {
			//used when copy/paste so must also check node.hasModelAncestors, removing orig coords for only the containing fragment and not the whole molecule when a pose is active
			if (Molecule.IsAModel && fragments != null) {
				ArrayList postFragments = new ArrayList();

				foreach (Fragment frag in fragments)
					if (frag != null && frag.IsAModel)
						postFragments.Add(frag);

				//only when pasting a structure from a sketch, do the original coords need to be removed
				if (postFragments.Count <= 0)
					return;

				RemoveOriginalCoordsDialog modelDialog = new RemoveOriginalCoordsDialog();
				modelDialog.ShowDialog(this);
				switch (modelDialog.DialogResult) {
					case DialogResult.OK:
						foreach (Fragment frag in postFragments) {
							ArrayList allatoms = frag.AtomsAll;
							if (allatoms != null) {
								foreach (Atom at in allatoms) {
									at.OriginalCoords = null;
								}
							}
							// Clearing the flag per fragment lets the loop below decide whether
							// the molecule as a whole is still a model.
							frag.IsAModel = false;
						}

						ArrayList frags = Molecule.GetChildrenOfType(Fragment.OTYPE);
						bool leaveModel = false;
						foreach (Fragment frag in frags) {
							if (frag.IsAModel) {
								leaveModel = true;
								break;
							}
						}
						// The molecule stays a model while any of its fragments still is one.
						if (!leaveModel)
							Molecule.IsAModel = false;
						break;
					case DialogResult.Cancel:
						// Cancel closes any open undo block first, so the undo that follows
						// reverts the whole paste as one step.
						if (UndoManager.Running) {
							EndUndoBlock();
						}
						if (UndoManager.CanUndo) {
							UndoManager.Undo();
						}
						break;
				}

				Renderer.UpdateContents();
				this.Refresh();
			}
		}

		private Rectangle GetDockingArea(Control c) {
			Rectangle dockingArea = c.Bounds;
			if (c.Parent != null) {
				dockingArea = c.Parent.RectangleToScreen(dockingArea);
			}
			Rectangle clientRectangle = c.ClientRectangle;
			// Half the width difference between bounds and client area is taken as the border
			// thickness; the rest of the height difference is the title or caption area at the
			// top.
			int borderWidth = (dockingArea.Width - clientRectangle.Width) / 2;
			dockingArea.X += borderWidth;
			dockingArea.Y += dockingArea.Height - clientRectangle.Height - borderWidth;
			// Each visible docked child shrinks the free client area from its side; Fill and None
			// children are ignored.
			foreach (Control control in c.Controls) {
				if (control.Visible) {
					switch (control.Dock) {
						case DockStyle.Left:
							clientRectangle.X += control.Width;
							clientRectangle.Width -= control.Width;
							continue;
						case DockStyle.Top:
							clientRectangle.Y += control.Height;
							clientRectangle.Height -= control.Height;
							continue;
						case DockStyle.Right:
							clientRectangle.Width -= control.Width;
							continue;
						case DockStyle.Bottom:
							clientRectangle.Height -= control.Height;
							continue;
					}
				}
			}
			// The client-relative area is shifted into screen coordinates.
			clientRectangle.X += dockingArea.X;
			clientRectangle.Y += dockingArea.Y;
			return clientRectangle;
		}

		internal void ResetUI() {
			ResetUI("Default");
		}

		internal void ResetUI(string mode) {
			string mainWindowLocation;
			string toolBarLocation;
			if (String.Compare(mode, "classic", true) == 0) {
				mainWindowLocation = "Main Form:x=100,y=100,w=1400,h=793";
				toolBarLocation = classicToolbarsLocations;
				
				//need to force Group selection template at top of list for the "classic" view folders are only per drawing so we need to go through them...
				if (prefs.DefaultTemplateStyle == TemplatesDisplayStyle.Modern) {
					// Go though each and restore it...
					foreach (Group folder in TemplGroupSelector.UserFolders) {
						// In the classic view only the folder named Default stays shown; every
						// other user folder is hidden.
						if ("Default".Equals(folder.Name)) {
							TemplGroupSelector.DisplayFolder(folder);
						} else {
							TemplGroupSelector.HideFolder(folder);
						}
					}
				}
			} else { //default
				mainWindowLocation = "Main Form:x=100,y=100,w=1400,h=793";
				toolBarLocation = defaultToolbarsLocations;
			}

			RestoreWindowsAndToolbarsLocations(mainWindowLocation, toolBarLocation, /* reset? */ false);
		}

		internal void SetAtomColor(AtomicElement ae) {
			ColorDialog colorDlg = new ColorDialog();

			DialogResult result = colorDlg.ShowDialog();
			if (result == DialogResult.OK) {
				if (WarnColorSaving) {
					// warning...
					MsgBoxEx mb = new MsgBoxEx((Integrator as Form), "Color changes are saved in the preferences. You must save the preferences (Menu Options|Settings... , Save) for them to persist.", "Warning", MsgBoxEx.OK);
					mb.ShowDialog(this);
					// Ticking the box on the message turns off this warning for later colour
					// changes.
					WarnColorSaving = !mb.DontWarn;
				}
				Color color = colorDlg.Color;
				SetAtomColor(color, ae);
			}
		}

		internal void CreateNewTab() {
			CreateNewTab(-1);
		}

		public DisplayPreferences ResizePreferences {
			get {
				return _resizeprefs;
			}
			set {
				_resizeprefs = value;
			}
		}

		public DisplayPreferences Preferences {
			get {
				return prefs;
			}
			set {
				prefs = value;
			}
		}

		internal DisplayPreferences prefs {
			get {
				return _prefs;
			}
			set {
				// The handler is detached from the old preferences before the swap, so the old
				// object no longer sets PreferencesModified. A null value throws on the next line.
				if (this._prefs != null) {
					_prefs.PropertiesChangedEvent -= new EventHandler(_prefs_PropertiesChangedEvent);
				}
				_prefs = value;
				_prefs.PropertiesChangedEvent += new EventHandler(_prefs_PropertiesChangedEvent);

				// Pushes the new preferences into every open drawing tab; this reads the first
				// dock container and assumes each child is a TabbedDocument.
				foreach (Control c in SandDockManager.GetDockContainers()[0].Controls) {
					TabbedDocument doc = c as TabbedDocument;
					ScrollableMoleculeRendererContainer container = doc.Tag as ScrollableMoleculeRendererContainer;
					if (container != null) {
						container.DrawingPanel.Preferences = _prefs;
					}
				}
			}
		}

		void _prefs_PropertiesChangedEvent(object sender, EventArgs e) {
			PreferencesModified = true;
		}

		internal void CreateNewTab(int position) {
			// A null manager means this is the first tab; the manager is built here and the
			// previous tool and ruler are restored only on later calls.
			bool firstTime = (SandDockManager == null);
			GenericEditorTool oldTool = null;
			bool oldRulerVisible = false;

			if (SandDockManager == null) {
				SandDockManager.ActivateProduct("YOUR_SANDDOCK_LICENSE_KEY");
				SandDockManager = new SandDockManager();
				SandDockManager.EnableEmptyEnvironment = true;
				SandDockManager.IntegralClose = true;
				SandDockManager.DockControlActivated += new DockControlEventHandler(SandDockManager_DockControlActivated);
				SandDockManager.OwnerForm = (integrator as Form);
				SandDockManager.DockSystemContainer = FloatingWindowsDockingArea;
				SandDockManager.ActiveTabbedDocumentChanged += new System.EventHandler(SandDockManager_ActiveTabbedDocumentChanged);
			} else {
				oldTool = GenericTool;
				if (ScrollableMoleculeRendererContainer != null) {
					oldRulerVisible = ScrollableMoleculeRendererContainer.RulerVisible;
				} else {
					oldRulerVisible = _rulerVisible;
				}
			}

			Molecule mol = new Molecule(this);

			int mode = DrawUtil.GetPaperSizeRawByName(prefs.PaperKind);
			bool rotate = "L".Equals(prefs.PaperOrientation);
			mol.SetPaperKind(mode, rotate);
			mol.DisplaySinCys = prefs.DisplaySulfurInCysSequence;
			mol.ConvertRingBondIntoOneToMany = prefs.ConvertRingBondIntoOneToMany;

			MoleculeRendererContainer container = new MoleculeRendererContainer(mol, prefs, /* sketchMode */ true, this);

			(container.RendererCanvas as MoleculeRenderer).AfterContentsUpdate += new EventHandler(EditorModule_AfterContentsUpdate);
			(container.RendererCanvas as MoleculeRenderer).OnAfterPaint += new EventHandler(OnAfterPaintHandler);

			if (DrawUtil.GetLicense() == LicenseKey.License.BializeBeta) 
				(container.RendererCanvas as MoleculeRenderer).beta = true;

			container.SetSketchPropertiesToMol(mol, prefs);
			container.Dock = DockStyle.Fill;
			ScrollableMoleculeRendererContainer scroll = new ScrollableMoleculeRendererContainer(this, container);
			scroll.RulerVisible = false;
			scroll.Dock = DockStyle.Fill;

			TabbedDocument doc = new TabbedDocument();
			// Tabs can be closed only when the editor runs standalone.
			doc.AllowClose = integrator.IsStandalone;
			doc.Closing += new DockControlClosingEventHandler(doc_Closing);
			doc.Manager = SandDockManager;

			doc.Controls.Add(scroll);
			doc.Tag = scroll;

			//SequenceEditTab is created when editing the sequence, LayoutSystemOnMouseDown is the currently selected tab before the structure tab is created
			if (SequenceEditTab != null && OriginalLayoutSystemOnMouseDown != null) {	
				OriginalLayoutSystemOnMouseDown.Controls.Add(doc);
				doc.Activate();
				doc.Open();
			} else if (LayoutSystemOnMouseDown != null) { //needed in ChemDraw UI, default is added directly to center
				LayoutSystemOnMouseDown.Controls.Add(doc);
				doc.Activate();
				doc.Open();
			} else {	//default window flow
				doc.Open();
			}

			//controlis already added, position it
			if (position >= 0) {
				// With no position given the new tab goes last in its layout.
				doc.LayoutSystem.Controls.SetChildIndex(doc, position);
			} else {
				doc.LayoutSystem.Controls.SetChildIndex(doc, doc.LayoutSystem.Controls.Count - 1);
			}


			DockContainer master = SandDockManager.GetDockContainers()[0];

			// The tab-strip mouse handlers and the context menu are created only once, keyed on
			// the menu being null.
			if (tabsmenustrip == null) {
				master.MouseMove += new MouseEventHandler(container_MouseMove);
				master.MouseDown += new MouseEventHandler(container_MouseDown);
				master.MouseEnter += new EventHandler(container_MouseEnter);
				master.MouseLeave += new EventHandler(container_MouseLeave);

				tabsmenustrip = new ContextMenuStrip();
				tabsmenustrip.Opening += new System.ComponentModel.CancelEventHandler(tabsmenustrip_Opening);
				tabsmenustrip.Items.Add("test");
			}

			container.RendererCanvas.DocumentBorderDisplay = DocumentBorderDisplay;

			// Undo Manager...
			container.UndoManager = new DrawUndoManager2();
			// The undo manager starts stopped, so building the initial hierarchy below records no
			// undo steps.
			container.UndoManager.Running = false;
			container.UndoManager.StateChanged += new StateChangedEventHandler(UpdateNeedsSavingState);
			container.UndoManager.StateChanged += new StateChangedEventHandler(UndoManager_StateChanged);

			DrawingPanel.RendererCanvas.DragEnterFileEvent += new EventHandler<DragEventArgs>(RendererCanvas_DragEnterFileEvent);
			DrawingPanel.RendererCanvas.DragDropFileEvent += new EventHandler<DragEventArgs>(RendererCanvas_DragDropFileEvent);
			DrawingPanel.RendererCanvas.MouseWheelScrollZoomEvent += new EventHandler<MouseEventArgs>(RendererCanvas_MouseWheelScrollZoomEvent);

			//The tooltip of the close button of dialog used to interfere with the canvas for some reason.
			//Hooking the event again solved the issue. Not very clean...

			CalculatorAction calcAction = GetAction(typeof(CalculatorAction)) as CalculatorAction;
			if (calcAction != null && calcAction.dialog != null) {
				calcAction.dialog.HookEvents(this);
			}

			MSFragmentationAction action = GetAction(typeof(MSFragmentationAction)) as MSFragmentationAction;
			if (action != null && action.IsDialogVisible) {
				action.HookEvents(this);
			}

			// This makes the new tab the current one; later steps such as the undoable hierarchy
			// and tool restore act on it.
			ScrollableMoleculeRendererContainer = scroll;

			// Unfortunately, we can not use the weakevents here. I had a hard time trying to figure out why;
			// at one point, I thought we would no longer be able to clean up the object since
			// UndoManager gets new Undo add the WeakHandler (in a new object).
			MakeObjectHierarchyUndoable(mol, UndoManager);

			graphicsFGColor = (container.RendererCanvas as MoleculeRenderer).Preferences.ForeColor;
			graphicsBGColor = (container.RendererCanvas as MoleculeRenderer).Preferences.BackColor;

			if (!firstTime && DefaultTool != null) {
				QuietInitTool = true;
				// The old tool is reset around reassignment with QuietInitTool set, so switching
				// tabs keeps the previous tool without the usual init side effects.
				oldTool.ResetDuringInit(false);
				GenericTool = oldTool;

				oldTool.ResetDuringInit(true);
				QuietInitTool = false;

				scroll.RulerVisible = oldRulerVisible;
				if (oldRulerVisible) {
					RulerMargins = PageSettings.Margins;
					RefreshRulers(true);
				}

				if (Renderer != null) {
					InitGrid();
				}
				Refresh();
			}
			if (MolWeightValueStatusStripLabel != null) {
				MolWeightValueStatusStripLabel.Text = "0.0";
			}

			//New document need to be set FileName = null
			FileName = null;
			textControlModule.InitModule2();

			AdjustZoomToDefault();
		}

		void RendererCanvas_MouseWheelScrollZoomEvent(object sender, MouseEventArgs e) {
			// Negative wheel delta means scrolling toward the user, which zooms out.
			if (e.Delta < 0) {
				this.ZoomOut();
			} else {
				this.ZoomIn();
			}
		}

		void container_MouseDown(object sender, MouseEventArgs e) {
			LayoutSystemOnMouseDown = (sender as DocumentContainer).GetLayoutSystemAt(e.Location) as ControlLayoutSystem;
		}

		void container_MouseEnter(object sender, EventArgs e) {
			SandDockManager.GetDockContainers()[0].ContextMenuStrip = tabsmenustrip;
		}

		void container_MouseLeave(object sender, EventArgs e) {
			SandDockManager.GetDockContainers()[0].ContextMenuStrip = null;
		}

		internal bool IsSequenceStructureEditing {
			get {
				// True only while the sequence edit tab is the active document.
				return (SequenceEditTab != null && SequenceEditTab == SandDockManager.ActiveTabbedDocument);
			}
		}

		internal bool SequenceEditTabClosing() {
			ScrollableMoleculeRendererContainer fromContainer = SequenceEditTab.Tag as ScrollableMoleculeRendererContainer;
			MoleculeRendererContainer currentContainer = fromContainer.DrawingPanel;

			if (currentContainer != null) {
				//This only makes sense if some successful edit has been made
				if (currentContainer.UndoManager != null && currentContainer.UndoManager.NeedsSaving) {
					Molecule updatedMol = Molecule;
					if (SequenceStructureTab != null) {
						DockControl oldDoc = SandDockManager.ActiveTabbedDocument;

						ScrollableMoleculeRendererContainer toContainer = SequenceStructureTab.Tag as ScrollableMoleculeRendererContainer;
						MoleculeRendererContainer updatedContainer = toContainer.DrawingPanel;

						bool bAllowForSaveAs = false;
						Sgroup mainAbbrev = updatedMol != null ? updatedMol.GetMainAbbrev() : null;
						if (mainAbbrev != null && SequenceStructureUnit != null) {
							// When the edited structure matches the template, a modified unit is
							// offered a reset to standard; an unmodified unit simply closes.
							if (updatedContainer == null || !Sgroup.IsDifferentStructureFromTemplate(mainAbbrev, (updatedContainer.RendererCanvas as MoleculeRenderer).Molecule)) {
								if (SequenceStructureUnit.IsModified) {
									bAllowForSaveAs = true;
								} else {
									SequenceStructureTab.Activate();
									return true;
								}
							}
						}

						if (updatedContainer != null) {
							SequenceStructureTab.Activate();
							Molecule topMol = (updatedContainer.RendererCanvas as MoleculeRenderer).Molecule;
							
							// The update proceeds only if the sequence unit, or the first of
							// several units, is still in the target molecule.
							if (topMol != null && ((SequenceStructureUnit != null && topMol.HasChild(SequenceStructureUnit)) || (SequenceStructureUnits != null && topMol.HasChild(SequenceStructureUnits[0])))) {
								
								if (updatedContainer.UndoManager != null) {
									updatedContainer.UndoManager.Running = true;
								}

								Sgroup.SequenceVerificationEnum verifyResult = Sgroup.SequenceVerificationEnum.Other;
								// A throwing verification counts as Invalid and goes to the
								// invalid-change message.
								try {
									verifyResult = Sgroup.VerifySequenceStructure(updatedMol, SequenceStructureUnit, SequenceStructureUnits);
								} catch {
								}

								if (verifyResult == Sgroup.SequenceVerificationEnum.Valid ||
									verifyResult == Sgroup.SequenceVerificationEnum.NTerminalOnly ||
									verifyResult == Sgroup.SequenceVerificationEnum.CTerminalOnly) {	// the residue verified (first commit: NewStructure, NewModification, UnusualStructure)
									MsgBoxExThreeButton msgBox = new MsgBoxExThreeButton(Integrator as Form, "Do you want to update the sequence with modified structure?", "Edit Residue");
									DialogResult dr = msgBox.ShowDialog(this);

									if (dr == DialogResult.Yes) {
										try {
											BeginUndoBlock("Make modification");

											if (SequenceStructureUnit != null) {

												if (bAllowForSaveAs && mainAbbrev != null) {
													SequenceStructureUnit.RelatedAbbrev.RemoveAttachmentStructure(true);
													SequenceStructureUnit.RemoveModification(Renderer.prefs.LabelHeight, true);
												} else {
													SequenceStructureUnit.RelatedAbbrev.MakeSequenceModification(updatedMol, Renderer.prefs.StandardBondLength, Renderer.Preferences.LabelHeight, Molecule);
												}
											} else if (SequenceStructureUnits != null) {
												Sgroup.MakeMultipleSequenceModification(updatedMol, SequenceStructureUnits, Renderer.prefs.StandardBondLength, Renderer.Preferences.LabelHeight, Molecule);
											}

											EndUndoBlock();
										} catch {
											AbortUndoBlock();
											MsgBoxExSimple mb2 = new MsgBoxExSimple(Integrator as Form, "Structure update was unsuccessful. Please try again.", "Edit Residue", (int)MsgBoxExButType.OkCancel);
											mb2.ShowDialog(this);

											//Don't know why, it is necessary to set the tool to something else before putting the sequence tool back
											if (SequenceToolToReturn != null) {
												GenericTool = SequenceToolToReturn;
												SequenceToolToReturn = null;
											}


											return false;
										}
									} else if (dr == DialogResult.Cancel) {
										// Cancel returns to the edit tab and keeps it open.
										oldDoc.Activate();
										return false;
									}

									// The custom modification dialog is skipped when the unit was
									// just reset to standard.
									if (SequenceStructureUnit == null || (updatedMol.GetMainAbbrev() != null && !bAllowForSaveAs)) {
										OpenCustomModDialogAndSave(updatedMol, verifyResult, dr);
									}
								} else if (verifyResult == Sgroup.SequenceVerificationEnum.InvalideCrossLink) {
									MsgBoxExSimple mb2 = new MsgBoxExSimple(Integrator as Form, "To remove crosslink, please cancel this and then use \"Remove CrossLink\" or continue editing the structure.", "Edit Residue", (int)MsgBoxExButType.OkCancel);
									DialogResult dd = mb2.ShowDialog(this);
									if (dd == DialogResult.OK)
										return false;
								} else {
									MsgBoxExSimple mb3 = new MsgBoxExSimple(Integrator as Form, "There was invalid structure change. Please continue editing the structure or cancel this and try again.", "Edit Residue", (int)MsgBoxExButType.OkCancel);
									DialogResult dd = mb3.ShowDialog(this);
									if (dd == DialogResult.OK)
										return false;
								}
							} else {
								MsgBoxExSimple mb = new MsgBoxExSimple(Integrator as Form, "The original sequence structure cannot be found. Please try editing again.", "Edit Residue", (int)MsgBoxExButType.Ok);
								mb.ShowDialog(this);
							}

							// Need to make sure the sequence tool gets placed back.
							if (SequenceToolToReturn != null) {
								GenericTool = SequenceToolToReturn;
								SequenceToolToReturn = null;
							}

							//This forces shapes etc to be cleared off of the canvas
							Renderer.Refresh();
						}
					}
				}
			}
			return true;
		}

		internal DialogResult GetSequenceAttachment(Sgroup seq, out int leavingGroupID) {
			AttachmentPointSgroup apsg = seq.GetFreeAttachGroupWithLowestNum();
			// We use the leavingGroupID (which is rleme of the sequenceStructure) in SeqAttach tool to put a corresponding attachment point...
			leavingGroupID = apsg != null ? apsg.LeavingGroupID : -1;

			DialogResult res = DialogResult.OK;
			// A disposed dialog is never recreated; the call then returns OK with leavingGroupID
			// left as computed above.
			if (attachDialog != null && attachDialog.IsDisposed)
				return res;

			if (attachDialog == null) {
				attachDialog = new SequenceAttachmentDialog(integrator as Form, "Choose Attachment Atom", this);
				attachDialog.ControlBox = false;
			}

			if (!attachDialog.Visible) {
				Molecule dispMol = new Molecule();
				if (seq.ExpandedFlag) {
					dispMol.AddAbbrevSequence(seq);
					dispMol = dispMol.Copy;
				} else {
					dispMol = GetAbbrevExpandedStructure(seq, seq.RelatedSeqUnit);
					// The residue is re-read from the expanded copy so the dialog works on that
					// copy's objects.
					seq = dispMol != null ? dispMol.GetMainAbbrev() : null;
				}

				if (dispMol == null || seq == null) {
					return DialogResult.Cancel;
				}

				attachDialog.SeqResidue = seq;
				attachDialog.Molecule = dispMol;
				attachDialog.Text = "Choose Attachment Atom" + " - " + seq.Text + "(" + seq.DisplayName + ")";
				// The dialog opens 24 px right of and 200 px above the cursor.
				attachDialog.Location = new Point(System.Windows.Forms.Control.MousePosition.X + 24, System.Windows.Forms.Control.MousePosition.Y - 200);
				res = attachDialog.ShowDialog();
				// The dialog's choice overrides the default ID taken from the lowest free
				// attachment group.
				leavingGroupID = attachDialog.LeavingGroupID;

				return res;
			}
			// Probably no need to return anything here..
			return res;
		}
	}

}
