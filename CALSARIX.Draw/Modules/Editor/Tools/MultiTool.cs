/*
 * Groups several editor tools behind one tool and passes each editor event on to the child tools
 * whose trigger lists match it. AddTool stores each child together with a list of trigger codes
 * parsed from a comma-separated string, so tools[i] and triggers[i] always belong together. Each
 * event handler walks the children in insertion order, filters them by trigger and mouse button,
 * and returns true if any child reports that it handled the event. Mouse events pass through
 * Event2ToolTransmitter, which refuses right-button events for shape and translate tools. When
 * this instance is the editor's menu tool, the press and release handlers also clean up reaction
 * layout, select the hit object and show the integrator's popup after the children have run. Init,
 * ReInit, CleanUp, Dispose and the before/after action hooks are relayed to the children the same
 * way.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Tools {
	/// <summary>
	/// MultiTool: A class which allows to combine several tools and 
	///            allows event filtering functionality.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]	
	public class MultiTool : GenericEditorTool {
		/// <summary>
		/// Trigger codes kept in each child's trigger list. ALWAYS (0) lets a child receive every
		/// event the handlers filter. Each other code names one event kind, with separate on-object
		/// and on-canvas variants for the same gesture.
		/// </summary>
		public const int ALWAYS = 0;
		public const int RIGHT_MOUSERELEASED_ON_OBJECT = 1;
		public const int LEFT_MOUSERELEASED_ON_OBJECT = 2;
		public const int KEYPRESSED_ON_OBJECT = 3;
		public const int KEYRELEASED_ON_OBJECT = 4;
		public const int RIGHT_MOUSEPRESSED_ON_OBJECT = 5;
		public const int LEFT_MOUSEPRESSED_ON_OBJECT = 6;
		public const int MOUSEMOVED_ON_OBJECT = 7;
		public const int MOUSEDRAGGED_ON_OBJECT = 8;
		public const int RIGHT_MOUSERELEASED_ON_CANVAS = 9;
		public const int LEFT_MOUSERELEASED_ON_CANVAS = 10;
		public const int KEYPRESSED_ON_CANVAS = 11;
		public const int KEYRELEASED_ON_CANVAS = 12;
		public const int RIGHT_MOUSEPRESSED_ON_CANVAS = 13;
		public const int LEFT_MOUSEPRESSED_ON_CANVAS = 14;
		public const int MOUSEMOVED_ON_CANVAS = 15;
		public const int MOUSEDRAGGED_ON_CANVAS = 16;
		public const int OBJECTENTERED = 17;
		public const int OBJECTEXITED = 18;
		public const int VIEWCHANGED = 19;
		public const int CONTENTSCHANGED = 20;
		public const int MOUSESTATIONARY_ON_OBJECT = 21;
		public const int MOUSESTATIONARY_ON_CANVAS = 22;
		public const int MOUSESTATIONARY_PRESSED_ON_OBJECT = 23;
		public const int MOUSESTATIONARY_PRESSED_ON_CANVAS = 24;
		public const int OBJECTISHANDLED = 25;
		public const int MOUSEDOUBLECLICK_ON_CANVAS = 26;
		public const int MOUSEDOUBLECLICK_ON_OBJECT = 27;
		/// <summary>
		/// Child tools in insertion order. Entries are typed object, and the forwarding loops only
		/// call those that are GenericEditorTool. Dispose sets this list to null, which the
		/// forwarding methods check before they loop.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		private ArrayList tools = null;
		/// <summary>
		/// Runs in step with tools: triggers[i] is the ArrayList of boxed int trigger codes for
		/// tools[i], or null when AddTool got an empty string. Handlers index both lists with the
		/// same i, so the two must only grow together through AddTool.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		private ArrayList triggers = null;
		/// <summary>
		/// Read only by the canvas release handler. While it is set, a non-right release stops the
		/// dispatch loop at the first child that is a MultiTool, and the flag is cleared there.
		/// </summary>
		private bool popupJustHidden = false;

		/// <summary>
		/// Object types reported by HandledObjectTypes. They are shared by every MultiTool instance
		/// through this static array rather than gathered from the children.
		/// </summary>
		internal static NodeProperty[] toolObjectTypes = new NodeProperty[]   {
		                                                                      	Sgroup.OTYPE,
		                                                                      	Atom.OTYPE,
		                                                                      	Bond.OTYPE,
		                                                                      	ChemText.OTYPE
		                                                                      };
		
		/// <summary>
		/// The attribute is optional: when it is missing or empty, the field default of true stays.
		/// bool.Parse accepts "True" or "False" in any case, with surrounding whitespace, and
		/// throws FormatException for any other text.
		/// </summary>
		public MultiTool(GenericEditorModule editor, Widget w) : base(editor, w) {
			tools = new ArrayList();
			triggers = new ArrayList();
			string strAllowReset = w.GetAttributeValue("AllowResetToSelectToolAfterUsingAnotherTool");
			if (!string.IsNullOrEmpty(strAllowReset)) {
				AllowResetToSelectTool = bool.Parse(strAllowReset);
			}
		}

		/// <summary>
		/// Children are disposed in insertion order before the base class disposes this tool.
		/// Setting tools to null afterwards makes the null checks in the forwarding methods skip
		/// their loops from then on.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (tools != null) {
				foreach (object tool in tools) {
					(tool as GenericEditorTool).Dispose(); 
				}
				tools = null;
			}
	        base.Dispose(disposing);
		}
		
		/// <summary>
		/// Field initialisers run before the constructor body, so this true is the default that the
		/// widget attribute can override.
		/// </summary>
		private bool AllowResetToSelectTool = true;
		public override bool CanResetToDefaultToolAfterUsingAnotherTool {
			get {
				return AllowResetToSelectTool;
			}
		}
		
		/// <summary>
		/// Runs the base hook first, then each child's hook in list order. Entries that are not a
		/// GenericEditorTool are skipped.
		/// </summary>
		public override void RunBeforeAction(object sender, EventArgs e) {
			base.RunBeforeAction(sender, e);
			
			if (this.tools != null) {
				for (int i = 0; i<this.tools.Count; i++) {
					object childTool = this.tools[i];
					if (childTool is GenericEditorTool) {
						(childTool as GenericEditorTool).RunBeforeAction(sender, e) ;
					}
				}
			}
		}

		/// <summary>
		/// Comparison is by reference. The search descends into nested MultiTools, so a tool held
		/// inside a child MultiTool also counts as contained.
		/// </summary>
		public bool ContainsTool(GenericEditorTool t) {
			if (this.tools != null) {
				for (int i = 0; i < this.tools.Count; i++) {
					object childTool = this.tools[i];
					if (childTool == t || (childTool is MultiTool && (childTool as MultiTool).ContainsTool(t)))
						return true;
				}
			}
			return false ;
		}
		
		/// <summary>
		/// Passes the flag to every child and does not call the base implementation.
		/// </summary>
		internal override  void ResetDuringInit(bool b) {
			if (this.tools != null) {
				for (int i = 0; i<this.tools.Count; i++) {
					(this.tools[i] as GenericEditorTool).ResetDuringInit(b);
				}
			}
		}
		
		/// <summary>
		/// Same order as RunBeforeAction: the base hook first, then each child's hook in list
		/// order.
		/// </summary>
		public override void RunAfterAction(object sender, EventArgs e) {
			base.RunAfterAction(sender, e);

			if (this.tools != null) {
				for (int i = 0; i<this.tools.Count; i++) {
					object childTool = this.tools[i];
					if (childTool is GenericEditorTool) {
						(childTool as GenericEditorTool).RunAfterAction(sender, e) ;
					}
				}
			}
		}
		
		/// <summary>
		/// Setting the editor pushes the same module into each child before storing it on this
		/// tool, so nested tools stay bound to the editor of their container. The getter is
		/// inherited unchanged.
		/// </summary>
		protected internal override GenericEditorModule GenericEditor {
		    set {
		        if (this.tools != null) {
		            for (int i = 0; i<this.tools.Count; i++) {
		                object childTool = this.tools[i];
		                if (childTool is GenericEditorTool) {
		                    (childTool as GenericEditorTool).GenericEditor = value;
		                }
		            }
		        }
		        base.GenericEditor = value;
		    }
		}
		
		public override NodeProperty[] HandledObjectTypes
		{
			get
			{
				return MultiTool.toolObjectTypes;
			}
		}

		/// <summary>
		/// True when no child has been added. It reads the child count directly.
		/// </summary>
		public bool IsEmpty {
			get {
				return (this.tools.Count <= 0);
			}
		}  
		
		/// <summary>
		/// Adds a new tool to this multitool.
		/// </summary>
		/// <param name="tool">The tool to add.</param>
		/// <param name="triggerString">Comma separated list of the triggers of the tool.</param>
		public virtual void AddTool(object tool, string triggerString) {
			// The tool is added even when no trigger parses, which keeps the indexes in line with
			// triggers. Example: "mp,rmp" gives [14, 13]. "mp,always,md" gives [0], because ALWAYS
			// clears the earlier codes and stops parsing. "foo" gives an empty list, which matches
			// no event. Parts are not trimmed, so " mp" with a leading space maps to -1 and is
			// dropped.
			this.tools.Add(tool);
			ArrayList triggerVal = null;
			if (!string.IsNullOrEmpty(triggerString)) {
				triggerVal = new ArrayList();
				string[] values = triggerString.Split(new char[] { ',' });
				foreach (string v in values) {
					int parsedTrigger = GetTriggerIntValue(v);
					if (parsedTrigger == MultiTool.ALWAYS) {
						triggerVal.Clear();
						triggerVal.Add(parsedTrigger);
						break;
					} else if (parsedTrigger >= 0) {
						triggerVal.Add(parsedTrigger);
					}
				}
			}
			// A null entry is still added for an empty or null string, so triggers[i] keeps lining
			// up with tools[i].
			this.triggers.Add(triggerVal);
		}

		/// <summary>
		/// Finds a tool by class.
		/// </summary>
		public virtual object FindTool(Type toolClass) {
			// A nested MultiTool is searched before its later siblings, so the result is the first
			// match in depth-first order. A child MultiTool can itself match when toolClass is
			// MultiTool or one of its base types. Returns null when nothing matches.
			for (int i = 0; i<this.tools.Count; i++) {
				object tool = this.tools[i];
				if (toolClass.IsInstanceOfType(tool)) 
					return tool;
				if (tool is MultiTool) {
					object innerTool = (tool as MultiTool).FindTool(toolClass);
					if (innerTool != null)
						return innerTool;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Determines if sub-tool is in first level tools.
		/// </summary>
		public bool ContainsToolInFirstLayer(Type toolClass) {
		    // Unlike FindTool, this checks only the direct children and does not descend into
		    // nested MultiTools.
		    for (int i = 0; i < this.tools.Count; i++) {
		        object tool = this.tools[i];
		        if (toolClass.IsInstanceOfType(tool))
		            return true;
		    }

		    return false;
		}
		
		/// <summary>
		/// Handles mousePressed events
		/// </summary>
		public override bool MousePressed(MouseEventArgs e, Canvas canvas) {
			// res becomes true if any child that received the press handled it. popupTool records
			// whether any GenericEditorTool child was reached at all, and that alone decides
			// whether the popup is shown.
			bool res = false;
			bool popupTool = false;
			
			// if this is the MenuTool and if we're pressing anywhere on the
			// canvas, we can be certain that this is NOT the CleanUpReaction
			// call! We have to eliminate empty rows if they exist...
			if (this == GenericEditor.Control.MenuTool){
				Molecule molecule = ((MoleculeRenderer)canvas).Molecule;
				if (molecule.IsReaction())
					molecule.CleanUpReaction();
			}
			
			// Dispatch runs only when the integrator implements IPopupMenu; otherwise no child
			// receives the press and false is returned. The popup is cleared before the children
			// run, and it is shown after the loop only for the menu tool.
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				IPopupMenu pp = (IPopupMenu)GenericEditor.Integrator;
				pp.ClearPopup();
            
				for (int i = 0; i<this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
                
					// A child qualifies when its list holds ALWAYS or either of the
					// press-on-canvas codes.
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.RIGHT_MOUSEPRESSED_ON_CANVAS)) ||
					    (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.LEFT_MOUSEPRESSED_ON_CANVAS))) {

						// Button filter: a list with only the left code takes left presses only,
						// and a list with only the right code takes right presses only. Both
						// codes, or ALWAYS alone, accept any button. Example: [14] with a right
						// press skips the child, while [13, 14] lets it through.
						if ((MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.LEFT_MOUSEPRESSED_ON_CANVAS)) &&
						    (!(MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.RIGHT_MOUSEPRESSED_ON_CANVAS)))) {
							if (e.Button != MouseButtons.Left) 
								continue;
						} else if ((!(MultiTool.HasTrigger((ArrayList) trigger, 
						                                   MultiTool.LEFT_MOUSEPRESSED_ON_CANVAS))) 
						           && (MultiTool.HasTrigger((ArrayList) trigger, 
						                                    MultiTool.RIGHT_MOUSEPRESSED_ON_CANVAS))) {
							if (e.Button != MouseButtons.Right) 
								continue;
						}
						// Each qualifying child is marked as a popup contributor before the
						// transmitter runs. So a child whose right press the transmitter blocks
						// still causes the popup to open.
						if (tool is GenericEditorTool) {
							popupTool = true;
							if (Event2ToolTransmitter.MousePressed((GenericEditorTool) tool, e, canvas))
								res = true;
						}
					}
				}
				
				// The non-short-circuit & still needs both sides to be true: the popup opens at
				// the cursor only when this is the menu tool and at least one child was reached.
				if (this == GenericEditor.Control.MenuTool & popupTool)
					pp.DisplayPopup(GenericEditor.DrawingPanel, e.X, e.Y);
			}
			return res;
		}
		
		/// <summary>
		/// Handles mouseReleased events.
		/// </summary>
		public override bool MouseReleased(MouseEventArgs e, Canvas canvas) {
			bool res = false;
			bool popupTool = false;
			
			// if this is the MenuTool and if we're releasing anywhere on the
			// canvas, we can be certain that this is NOT the CleanUpReaction
			// call! We have to eliminate empty rows if they exist...
			if (this == GenericEditor.Control.MenuTool){
				Molecule molecule =((MoleculeRenderer)canvas).Molecule;
				if (molecule.IsReaction())
					molecule.CleanUpReaction();
			}
			
			// Same gate and popup reset as the canvas press, but with the release-on-canvas codes
			// and the same left/right button filter.
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				IPopupMenu pp = (IPopupMenu)GenericEditor.Integrator;
				pp.ClearPopup();

				for (int i = 0; i < this.tools.Count; i++)
				{
					object tool = this.tools[i];
					object trigger = this.triggers[i];

					if ((MultiTool.HasTrigger((ArrayList) trigger, ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger, RIGHT_MOUSERELEASED_ON_CANVAS)) ||
					    (MultiTool.HasTrigger((ArrayList) trigger, LEFT_MOUSERELEASED_ON_CANVAS))) {

						if ((HasTrigger((ArrayList) trigger, LEFT_MOUSERELEASED_ON_CANVAS)) &&
						    (!(HasTrigger((ArrayList) trigger, RIGHT_MOUSERELEASED_ON_CANVAS)))) {
							if (e.Button != MouseButtons.Left) continue;

						} else if ((!(HasTrigger((ArrayList) trigger, LEFT_MOUSERELEASED_ON_CANVAS))) &&
						           (HasTrigger((ArrayList) trigger, RIGHT_MOUSERELEASED_ON_CANVAS))) {
							if (e.Button != MouseButtons.Right) continue;
						}

						GenericEditorTool getool;
						if ((getool = (tool as GenericEditorTool)) != null) {
							// While a popup was just hidden, a release that is not a right click
							// and reaches a child MultiTool clears the flag and ends the loop.
							// Neither that MultiTool nor any later child sees this release.
							if ((e.Button != MouseButtons.Right) && popupJustHidden && (tool is MultiTool)) {
								popupJustHidden = false;
								break;
							}
							popupTool = true;
							
							// Before dispatch, the child gets the canvas context stored on its
							// fields: no child object, because this is a canvas release, plus the
							// canvas and the event itself.
							getool.childObject = null;
							getool.TheCanvas = canvas;
							getool.event_Renamed = e;
							
							// If an earlier child already handled the release and this child is
							// the editor's menu tool, the panel is repainted and res is reset. The
							// final result then reflects only the menu tool and the children after
							// it.
							if (res == true && getool == GenericEditor.Control.MenuTool) {
								GenericEditor.DrawingPanel.Refresh();
								res = false;
							}
							if (Event2ToolTransmitter.MouseReleased((GenericEditorTool) tool, e, canvas))
								res = true;
							
							// A child can set StopMultiLoop to end dispatch after itself. The flag
							// is cleared here so it does not also cut short the next event's loop.
							if (getool.StopMultiLoop) {
								getool.StopMultiLoop = false;
								break;
							}
						}
					}
				}

				if (this == GenericEditor.Control.MenuTool & popupTool)
					pp.DisplayPopup(GenericEditor.DrawingPanel, e.X, e.Y);
			}
			return res;
		}
		
		/// <summary>
		/// Handles mouseMoved events.
		/// </summary>
		public override bool MouseMoved(MouseEventArgs e, Canvas canvas) {
			// Moves go to children with ALWAYS or MOUSEMOVED_ON_CANVAS, with no button filter at
			// this level. The popup is neither cleared nor shown.
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				IPopupMenu pp = (IPopupMenu)GenericEditor.Integrator;
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.MOUSEMOVED_ON_CANVAS))) {
						GenericEditorTool getool;
						if ((getool = (tool as GenericEditorTool)) != null) {
							if (Event2ToolTransmitter.MouseMoved((GenericEditorTool) tool, e, canvas))
								res = true;
						}
					}
				}
			}
			return res;
		}


		// added to run the snap2X in nav-ag view
		public override bool IsSnap2GridEnabled() {
			// Only the first child decides. The result is true when that child exists, is a
			// GenericEditorTool and reports snapping on; an empty or disposed MultiTool returns
			// false.
			return ((this.tools != null) && (this.tools.Count > 0) && (this.tools[0] is GenericEditorTool) && ((this.tools[0] as GenericEditorTool).IsSnap2GridEnabled()));				                
		}
		/// <summary>
		/// Handles mouseDoubleClick events.
		/// </summary>
		public override bool MouseDoubleClick(MouseEventArgs e, Canvas canvas) {
			// Each qualifying child goes through Event2ToolTransmitter, so right-button double
			// clicks never reach shape or translate tools, and the result stays false for them.
			bool res = false;
			if ((this.tools != null))
            {
				IPopupMenu pp = (IPopupMenu)GenericEditor.Integrator;
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) ||
					    (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.MOUSEDRAGGED_ON_CANVAS)))
                    {
						GenericEditorTool getool;
						if ((getool = (tool as GenericEditorTool)) != null) {
                            if (Event2ToolTransmitter.MouseDoubleClick((GenericEditorTool)tool, e, canvas))
								res = true;
                        }
                    }
                }
            }
			return res;
        }

		/// <summary>
		/// Handles mouseDragged events.
		/// </summary>
		public override bool MouseDragged(MouseEventArgs e, Canvas canvas) {
			// Every child with ALWAYS or MOUSEDRAGGED_ON_CANVAS receives the drag, even after an
			// earlier one handled it. The result is true if any of them did.
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,  MOUSEDRAGGED_ON_CANVAS))) {
						GenericEditorTool getool;
						if ((getool = (tool as GenericEditorTool)) != null) {
							if (Event2ToolTransmitter.MouseDragged((GenericEditorTool) tool, e, canvas))
								res = true;
						}
                    }
                }
            }
			return res;
        }
		
		/// <summary>
		/// Handles Mouse Leave event while dragging via empty space.
		/// </summary>
		public override bool MouseLeave(EventArgs events, Canvas canvas){
			// Leave events use the drag-on-canvas code, so only children subscribed to canvas
			// drags, or to ALWAYS, learn that the pointer left. They are called directly, without
			// the transmitter's right-button rule.
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.ALWAYS)
					    || MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.MOUSEDRAGGED_ON_CANVAS))
					{
						if (tool is GenericEditorTool) {
							if (((GenericEditorTool)tool).MouseLeave(events, canvas))
								res = true;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Handles keyPressed events.
		/// </summary>
		public override bool KeyPressed(KeyPressEventArgs ev, Canvas canvas) {
			// Character input goes directly to children with ALWAYS or KEYPRESSED_ON_CANVAS
			// ("kp"). No transmitter rule applies to keys.
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.ALWAYS)) 
					    || (MultiTool.HasTrigger((ArrayList) trigger, 
					                             MultiTool.KEYPRESSED_ON_CANVAS))) {
						if (tool is GenericEditorTool) {
							if (((GenericEditorTool)tool).KeyPressed(ev, canvas))
								res = true;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Handles keyDown events.
		/// </summary>
		public override bool KeyDown(KeyEventArgs e, Canvas canvas) {
			// Key-down uses the same key-pressed-on-canvas code, so a child subscribed with "kp"
			// receives both KeyDown and KeyPressed for one keystroke.
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger, 
					                          MultiTool.KEYPRESSED_ON_CANVAS))) {
						if (tool is GenericEditorTool) {
							if (((GenericEditorTool)tool).KeyDown(e, canvas))
								res = true;
						}
					}
				}
			}
			return res;
		}


		/// <summary>
		/// Handles keyUp events.
		/// </summary>
		public override bool KeyUp(KeyEventArgs e, Canvas canvas) {
			// Key-up is routed by KEYRELEASED_ON_CANVAS ("kr") or ALWAYS.
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.KEYRELEASED_ON_CANVAS))) {
						if (tool is GenericEditorTool) {
							if (((GenericEditorTool)tool).KeyUp(e, canvas))
								res = true;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Handles mousePressed events on an object.
		/// </summary>
		public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject) {
			// Same flow as the canvas press, but filtered by the on-object press codes ("mpo",
			// "rmpo"). The menu tool's renderer is reached through the hit object's canvas.
			bool res = false;
			bool popupTool = false;
			
			// if this is the MenuTool and if we're pressing on an object we can
			// be certain that this is NOT the CleanUpReaction call! We have to
			// eliminate empty rows if they exist...
			if (this == GenericEditor.Control.MenuTool){
				Molecule molecule = 
					((MoleculeRenderer)canvasObject.TheCanvas).Molecule;
				if (molecule.IsReaction())
					molecule.CleanUpReaction();
			}

			// The same left/right rule as the canvas press applies, here to the left and right
			// press-on-object codes.
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				IPopupMenu pp = (IPopupMenu)GenericEditor.Integrator;
				pp.ClearPopup();
				
				for (int i = 0; i < this.tools.Count; i++)
				{
					object tool = this.tools[i];
					object trigger = this.triggers[i];

					if ((MultiTool.HasTrigger((ArrayList) trigger, 
					                          MultiTool.ALWAYS)) 
					    || (MultiTool.HasTrigger((ArrayList) trigger, 
					                             MultiTool.RIGHT_MOUSEPRESSED_ON_OBJECT))
					    || (MultiTool.HasTrigger((ArrayList) trigger, 
					                             MultiTool.LEFT_MOUSEPRESSED_ON_OBJECT))) {

						if ((HasTrigger((ArrayList) trigger, 
						                LEFT_MOUSEPRESSED_ON_OBJECT)) &&
						    (!(HasTrigger((ArrayList) trigger, 
						                  RIGHT_MOUSEPRESSED_ON_OBJECT)))) {
							if (e.Button != MouseButtons.Left) 
								continue;
						} else if ((!(HasTrigger((ArrayList) trigger, 
						                         LEFT_MOUSEPRESSED_ON_OBJECT))) &&
						           (HasTrigger((ArrayList) trigger, 
						                       RIGHT_MOUSEPRESSED_ON_OBJECT))) {
							if (e.Button != MouseButtons.Right) 
								continue;
						}

						if (tool is GenericEditorTool) {
							popupTool = true;
							((GenericEditorTool) tool).event_Renamed = e;	// as on release: the popup tools read the event from this field
							if (Event2ToolTransmitter.MousePressed((GenericEditorTool) tool, e, canvasObject))
								res = true;
						}
					}
				}

				if (this == GenericEditor.Control.MenuTool & popupTool)
					pp.DisplayPopup(GenericEditor.DrawingPanel, e.X, e.Y);   
			}
			return res;
		}
		
		/// <summary>
		/// For the menu tool, this selects the hit object and cleans up the reaction before the
		/// normal release dispatch. The null trigger passed here makes selection independent of the
		/// button, unlike the per-child check inside MouseReleased.
		/// </summary>
		public bool MouseReleasedExt(MouseEventArgs mouseEvent,
		                          CanvasObject canvasObject) {
		    if (this == GenericEditor.Control.MenuTool) {
		        PerceiveAndSelectChildObject(canvasObject, null, mouseEvent);
		        MoleculeRenderer moleculeRenderer = canvasObject.TheCanvas as MoleculeRenderer;
		        if (moleculeRenderer != null) {
		            if (moleculeRenderer.Molecule.IsReaction())
		                moleculeRenderer.Molecule.CleanUpReaction();
		        }
		    }
		    return MouseReleased(mouseEvent, canvasObject);
		}
		
		/// <summary>
		/// Handles mouseReleased events.
		/// </summary>
		public override bool MouseReleased(MouseEventArgs mouseEvent,
		                                   CanvasObject canvasObject) {
			// Unlike the canvas release, this has no popupJustHidden or StopMultiLoop check, so
			// every matching child runs.
			bool res = false;
			bool popupTool = false;
			
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				IPopupMenu pp = (IPopupMenu)GenericEditor.Integrator;
				pp.ClearPopup();
            
				for (int i = 0; i < this.tools.Count; i++)
				{
					object tool = this.tools[i];
					object trigger = this.triggers[i];

					if ((MultiTool.HasTrigger((ArrayList) trigger,
					                          MultiTool.ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,
					                          MultiTool.RIGHT_MOUSERELEASED_ON_OBJECT)) ||
					    (MultiTool.HasTrigger((ArrayList) trigger,
					                          MultiTool.LEFT_MOUSERELEASED_ON_OBJECT))) {
						
						// The button filter uses the release-on-object codes: "mro" alone means
						// left only, "rmro" alone means right only.
						if ((HasTrigger((ArrayList) trigger, 
						                LEFT_MOUSERELEASED_ON_OBJECT))
						    && (!(HasTrigger((ArrayList) trigger, 
						                     RIGHT_MOUSERELEASED_ON_OBJECT)))) {
							if (mouseEvent.Button != MouseButtons.Left) 
								continue;
						} else if ((!(HasTrigger((ArrayList) trigger, 
						                         LEFT_MOUSERELEASED_ON_OBJECT)))
						           && (HasTrigger((ArrayList) trigger, 
						                          RIGHT_MOUSERELEASED_ON_OBJECT))) {
							if (mouseEvent.Button != MouseButtons.Right) 
								continue;
						}

						GenericEditorTool getool;
						if ((getool = (tool as GenericEditorTool)) != null) {
							// When the child is the menu tool, selection uses that child's trigger
							// list: for example, [1] selects only on a right release.
							// PerceiveAndSelectChildObject runs on this MultiTool, so the chosen
							// node lands in this.childObject.
							if (getool == GenericEditor.Control.MenuTool) {
								PerceiveAndSelectChildObject(canvasObject, 
								                             trigger, mouseEvent);
								MoleculeRenderer moleculeRenderer = 
									canvasObject.TheCanvas as MoleculeRenderer;
								if (moleculeRenderer != null) {
									if (moleculeRenderer.Molecule.IsReaction())
										moleculeRenderer.Molecule.CleanUpReaction();
								}
							} 
							popupTool = true;
							// Children receive this MultiTool's childObject, the value left by the
							// last PerceiveAndSelectChildObject call on this instance.
							getool.childObject = this.childObject;
							getool.TheCanvas = canvasObject.TheCanvas;
							getool.event_Renamed = mouseEvent;
							
							if (Event2ToolTransmitter.MouseReleased((GenericEditorTool) tool, mouseEvent, canvasObject))
								res = true;
						}
					}
				}
				
				// For the menu tool, an object-exited event is fired on the canvas before the
				// popup opens at the release point.
				if (this == GenericEditor.Control.MenuTool & popupTool) {
					canvasObject.TheCanvas.fireCanvasObjectExitedEvent(mouseEvent);
					pp.DisplayPopup(GenericEditor.DrawingPanel, mouseEvent.X, mouseEvent.Y);
				}
            }
			return res;
		}

		/// <summary>
		/// This method will demarcate the portion of a molecule requiring selection.
		/// </summary>
		private void PerceiveAndSelectChildObject(CanvasObject canvasObject,
		                                          	object trigger, 
		                                          	MouseEventArgs mouseEvent) {
			// Chooses what to select from the hit object. Rings are ignored. With Ctrl held, a
			// non-fragment is widened to its fragment-sequence parent when one exists. Without
			// Ctrl, a fragment counts only if its canvas object is already selected.
			childObject = canvasObject.RenderedObject;
			if (childObject is Ring)
			{
				childObject = null;
			}
			if ((Control.ModifierKeys & Keys.Control) != 0)
			{
				if (!(childObject is Fragment))
				{
					ChemObject parent = LassoTool.GetFragmentSequenceParent(canvasObject);
					if (parent != null)
						childObject = parent;
				}
			}
			else if (childObject is Fragment &&
			         !canvasObject.Selected)
			{
				childObject = null;
			}

			// Nothing changes when the hit object is already selected, when the chosen node has no
			// canvas object, or when that node's first canvas object is already selected.
			if (childObject != null)
			{
				if (canvasObject.Selected)
				{
					return;
				}
            
				// Looked up on this tool's TheCanvas, not on canvasObject.TheCanvas. Only the
				// first canvas object drawn for the node is considered.
				CanvasObject childCanvasObject = TheCanvas.GetFirstCanvasObjectForNode(childObject);

                if (childCanvasObject == null) 
                {
                    return;
                }
                if (childCanvasObject.Selected) 
                {
					return;
                }

				// Selection needs a matching trigger. A null trigger (from MouseReleasedExt) or
				// ALWAYS selects for any button; the right- or left-release-on-object code selects
				// only for its own button. Example: [2] with a right release leaves select false.
				bool select = false;
			
				if (trigger == null)
				{
					select = true;
				}
				else if (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.ALWAYS))
				{
					select = true;
				}
				else if (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.RIGHT_MOUSERELEASED_ON_OBJECT) 
				    && (mouseEvent.Button == MouseButtons.Right))
				{
					select = true;
				}
				else if (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.LEFT_MOUSERELEASED_ON_OBJECT)
				    && (mouseEvent.Button == MouseButtons.Left))
				{
					select = true;
				}
				if (select)
				{
					// Without Shift, the existing selection is cleared first, but only when the
					// editor is an EditorModule. The hit canvas object is then selected, not
					// childCanvasObject.
					if (((Control.ModifierKeys & Keys.Shift) == 0) && 
					    (GenericEditor is EditorModule))
					{
						(GenericEditor as EditorModule).UnselectAll();
					}
					canvasObject.Select();
				}
			}
		}
	
		/// <summary>
		/// Handles mouseMoved events.
		/// </summary>
		public override bool MouseMoved(MouseEventArgs e, CanvasObject canvasObject) {
			// Moves over an object go through the transmitter to children with ALWAYS or
			// MOUSEMOVED_ON_OBJECT ("mmo").
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,  MOUSEMOVED_ON_OBJECT))) {
						GenericEditorTool getool;
						if ((getool = (tool as GenericEditorTool)) != null) {
							if (Event2ToolTransmitter.MouseMoved((GenericEditorTool) tool, e, canvasObject))
								res = true;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Handles mouseDoubleClick events.
		/// </summary>
		public override bool MouseDoubleClick(MouseEventArgs e, CanvasObject canvasObject) {
			// Double clicks on an object reach children with ALWAYS or MOUSEDOUBLECLICK_ON_OBJECT,
			// and pass through the transmitter's right-button rule.
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu)))
            {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) ||
					    (MultiTool.HasTrigger((ArrayList) trigger,  MOUSEDOUBLECLICK_ON_OBJECT)))
                    {
						GenericEditorTool getool;
                        if ((getool = (tool as GenericEditorTool)) != null) {
                            if (Event2ToolTransmitter.MouseDoubleClick((GenericEditorTool)tool, e, canvasObject))
								res = true;
                        }
                    }
                }
            }
			return res;
		}

		/// <summary>
		/// Handles mouseDragged events.
		/// </summary>
		public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject) {
			// Drags on an object go to children with ALWAYS or MOUSEDRAGGED_ON_OBJECT ("mdo").
			// Every matching child runs, and the result is true if any handled the drag.
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,  MOUSEDRAGGED_ON_OBJECT))) {
						GenericEditorTool getool;
                        if ((getool = (tool as GenericEditorTool)) != null) {
                            if (Event2ToolTransmitter.MouseDragged((GenericEditorTool)tool, e, canvasObject))
								res = true;
                        }
                    }
                }
            }
			return res;
        }

		/// <summary>
		/// Handles dragEvents.
		/// </summary>
		public override bool MouseDragOver(DragEventArgs dragEvent, CanvasObject canvasObject) {
			// Drag-over on an object is handled as drag-over on that object's canvas, so children
			// only ever receive the canvas overload.
			return MouseDragOver(dragEvent, canvasObject.TheCanvas);
		}

		/// <summary>
		/// Handles dragEvents.
		/// </summary>
		public override bool MouseDragOver(DragEventArgs dragEvent, Canvas canvas) {
			// Children are called directly, without the transmitter's right-button rule. Every
			// matching child runs, and the result is true if any handled it.
			bool result = false;
			if ((tools != null) && (GenericEditor.Integrator is IPopupMenu)) {
				for (int i = 0; i < tools.Count; i++) {
					object tool = tools[i];
					object trigger = triggers[i];
					if ((HasTrigger((ArrayList)trigger, CALSARIX.Draw.Modules.Editor.Tools.MultiTool.ALWAYS)) ||
					    (HasTrigger((ArrayList)trigger, CALSARIX.Draw.Modules.Editor.Tools.MultiTool.MOUSEDRAGGED_ON_OBJECT))) {
						if (tool is GenericEditorTool) {
							if (((GenericEditorTool)tool).MouseDragOver(dragEvent, canvas))
								result = true;
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Handles ObjectEntered events.
		/// </summary>
		public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject) {
			// Entry events reach children with ALWAYS or OBJECTENTERED ("oen"). There is no button
			// filter.
			bool res = false;
			
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,  OBJECTENTERED))) {
						if (tool is GenericEditorTool) {
							if (((GenericEditorTool)tool).ObjectEntered(e, canvasObject))
								res = true;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Handles ObjectExited events.
		/// </summary>
		public override bool ObjectExited(MouseEventArgs e, CanvasObject canvasObject) {
			// Exit events reach children with ALWAYS or OBJECTEXITED ("oex").
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.ALWAYS)) ||
					    (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.OBJECTEXITED))) {
						if (tool is GenericEditorTool) {
							if (((GenericEditorTool)tool).ObjectExited(e, canvasObject))
								res = true;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Handles keyPressed events.
		/// </summary>
		public override bool KeyPressed(KeyPressEventArgs ev, CanvasObject canvasObject) {
			// Character input on an object goes to children with ALWAYS or KEYPRESSED_ON_OBJECT
			// ("kpo").
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,  MultiTool.KEYPRESSED_ON_OBJECT))) {
						if (tool is GenericEditorTool) {
							if (((GenericEditorTool)tool).KeyPressed(ev, canvasObject))
								res = true;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Handles keyDown events.
		/// </summary>
		public override bool KeyDown(KeyEventArgs e, CanvasObject canvasObject) {
			// Key-down on an object uses the key-pressed-on-object code, so "kpo" subscribes a
			// child to both KeyDown and KeyPressed.
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,  KEYPRESSED_ON_OBJECT))) {
						if (tool is GenericEditorTool) {
							if (((GenericEditorTool)tool).KeyDown(e, canvasObject))
								res = true;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Handles keyUp events.
		/// </summary>
		public override bool KeyUp(KeyEventArgs e, CanvasObject canvasObject) {
			// Key-up on an object is routed by KEYRELEASED_ON_OBJECT ("kro") or ALWAYS.
			bool res = false;
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
				for (int i = 0; i < this.tools.Count; i++)
                {
					object tool = this.tools[i];
					object trigger = this.triggers[i];
					if ((MultiTool.HasTrigger((ArrayList) trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger((ArrayList) trigger,  KEYRELEASED_ON_OBJECT))) {
						if (tool is GenericEditorTool) {
							if (((GenericEditorTool)tool).KeyUp(e, canvasObject))
								res = true;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Returns at the first qualifying child that claims the object, so later children are not
		/// asked. This query short-circuits, unlike the event handlers, which always run every
		/// matching child.
		/// </summary>
		public override bool ObjectIsHandled(CanvasObject canvasObject) {
			if ((this.tools != null) && ((GenericEditor.Integrator is IPopupMenu))) {
                for (int i = 0; i < this.tools.Count; i++) {
					object tool = this.tools[i];
                    ArrayList trigger = this.triggers[i] as ArrayList;
					if ((MultiTool.HasTrigger(trigger,  ALWAYS)) || 
					    (MultiTool.HasTrigger(trigger,  OBJECTISHANDLED))) {
						GenericEditorTool getool = tool as GenericEditorTool;	
						if (getool != null) {
							if (getool.ObjectIsHandled(canvasObject))
                                return true;
						}
					}
				}
			}
			return false;   
		}

		/// <summary>
		/// Stops at the first child whose Init returns false and returns false; children after it
		/// are not initialised. Non-tool entries leave res unchanged. The base Init is not called.
		/// </summary>
		public override bool Init() {
			bool res = true;
			if (this.tools != null) {
				for (int i = 0; ((i < this.tools.Count) & (res == true)); i++) {
					object childTool = this.tools[i];
					if (childTool is GenericEditorTool) {
						res = (childTool as GenericEditorTool).Init();
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Same early stop as Init: a false from one child's ReInit skips the rest and is returned.
		/// </summary>
		public override bool ReInit() {
			bool res = true;
			if (this.tools != null) {
				for (int i = 0; ((i < this.tools.Count) & (res == true)); i++) {
					object childTool = this.tools[i];
					if (childTool is GenericEditorTool) {
						res = (childTool as GenericEditorTool).ReInit();
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Cleans up every child with no early stop. The base CleanUp is not called.
		/// </summary>
		public override void CleanUp() {
			if (this.tools != null) {
				for (int i = 0; i < this.tools.Count; i++) {
					object childTool = this.tools[i];
					if (childTool is GenericEditorTool) {
						(childTool as GenericEditorTool).CleanUp();
					}
				}
			}
		}

		/// <summary>
		/// A null list returns false. Each element is unboxed as int, which matches the codes
		/// AddTool stores. The loop scans the whole list even after a match.
		/// </summary>
		public static bool HasTrigger(ArrayList trigger, int value) {
			bool  res = false;
			if (trigger != null) {
				for (int i = 0; i <= (trigger.Count - 1);  i++) {
					if ((int)trigger[i] == value)
						res = true;
				}
			}
			return res;
		}
		
		/// <summary>
		/// Maps the short codes of a trigger string to trigger constants. Matching is exact and
		/// case-sensitive, and any other text returns -1, which AddTool discards.
		/// </summary>
		private int GetTriggerIntValue(string triggerVal) {
			switch (triggerVal) {
				case "always":
					return MultiTool.ALWAYS;
				case "rmro":
					return MultiTool.RIGHT_MOUSERELEASED_ON_OBJECT;
				case "mro":
					return MultiTool.LEFT_MOUSERELEASED_ON_OBJECT;
				case "kpo":
					return MultiTool.KEYPRESSED_ON_OBJECT;
				case "kro":
					return MultiTool.KEYRELEASED_ON_OBJECT;
				case "rmpo":
					return MultiTool.RIGHT_MOUSEPRESSED_ON_OBJECT;
				case "mpo":
					return MultiTool.LEFT_MOUSEPRESSED_ON_OBJECT;
				case "mmo":
					return MultiTool.MOUSEMOVED_ON_OBJECT;
				case "mdo":
					return MultiTool.MOUSEDRAGGED_ON_OBJECT;
				case "rmr":
					return MultiTool.RIGHT_MOUSERELEASED_ON_CANVAS;
				case "mr":
					return MultiTool.LEFT_MOUSERELEASED_ON_CANVAS;
				case "kp":
					return MultiTool.KEYPRESSED_ON_CANVAS;
				case "kr":
					return MultiTool.KEYRELEASED_ON_CANVAS;
				case "rmp":
					return MultiTool.RIGHT_MOUSEPRESSED_ON_CANVAS;
				case "mp":
					return MultiTool.LEFT_MOUSEPRESSED_ON_CANVAS;
				case "mm":
					return MultiTool.MOUSEMOVED_ON_CANVAS;
				case "md":
					return MultiTool.MOUSEDRAGGED_ON_CANVAS;
				case "oen":
					return MultiTool.OBJECTENTERED;
				case "oex":
					return MultiTool.OBJECTEXITED;
				default:
					return -1;
			}
		}


		/// <summary>
		/// Gatekeeper for mouse events. Every method returns false without calling the tool when
		/// the button is Right and the tool is a GraphicsShapeTool or TranslateObjectTool;
		/// otherwise it calls the tool's matching overload and returns its result. Example: a right
		/// press on a TranslateObjectTool yields false, while a left press is passed through.
		/// </summary>
		class Event2ToolTransmitter {
			public static bool MouseDoubleClick(GenericEditorTool tool, MouseEventArgs e, Canvas canvas) {
                if (e.Button == MouseButtons.Right) {
		            if (tool is GraphicsShapeTool || tool is TranslateObjectTool) {
		                return false;
		            }
		        }

				return tool.MouseDoubleClick(e, canvas);
			}

			public static bool MouseDoubleClick(GenericEditorTool tool, MouseEventArgs e, CanvasObject co) {
				if (e.Button == MouseButtons.Right) {
		            if (tool is GraphicsShapeTool || tool is TranslateObjectTool) {
		                return false;
					}
			    }

				return tool.MouseDoubleClick(e, co);
			}

			public static bool MousePressed(GenericEditorTool tool, MouseEventArgs e, Canvas canvas) {
				if (e.Button == MouseButtons.Right) {
		            if (tool is GraphicsShapeTool || tool is TranslateObjectTool) {
		                return false;
		            }
		        }
		        
                return tool.MousePressed(e, canvas);
			}
			
			public static bool MousePressed(GenericEditorTool tool, MouseEventArgs e, CanvasObject co) {
		        if (e.Button == MouseButtons.Right) {
		            if ((tool is GraphicsShapeTool) || (tool is TranslateObjectTool)) {
		                return false;
		            }
		        }
				
                return tool.MousePressed(e, co);
			}
			
            /// <summary>
            /// Releases follow the same rule, so the MultiTool's release loops count a blocked
            /// right release as not handled, yet still let the popup open.
            /// </summary>
            public static bool MouseReleased(GenericEditorTool tool, MouseEventArgs e, Canvas canvas) 
            {
                if (e.Button == MouseButtons.Right) 
                {
                    if ((tool is GraphicsShapeTool) || (tool is TranslateObjectTool)) 
                    {
                        return false;
                    }
                }
				
                return tool.MouseReleased(e, canvas);
            }
            
			public static bool MouseReleased(GenericEditorTool tool, MouseEventArgs e, CanvasObject co) {
				if (e.Button == MouseButtons.Right) {
		            if ((tool is GraphicsShapeTool) || (tool is TranslateObjectTool)) {
		                return false;
		            }
		        }
				
                return tool.MouseReleased(e, co);
            }
            
            public static bool MouseDragged(GenericEditorTool tool, MouseEventArgs e, Canvas canvas) {
				if (e.Button == MouseButtons.Right) {
		            if ((tool is GraphicsShapeTool) || (tool is TranslateObjectTool)) {
		                return false;
		            }
		        }
				
                return tool.MouseDragged(e, canvas);
			}
			
            public static bool MouseDragged(GenericEditorTool tool, MouseEventArgs e, CanvasObject co) {
				if (e.Button == MouseButtons.Right) {
		            if ((tool is GraphicsShapeTool) || (tool is TranslateObjectTool)) {
		                return false;
		            }
		        }
                return tool.MouseDragged(e, co);
			}
			
            /// <summary>
            /// Moves are filtered by button too: a move made while the right button is held is
            /// blocked for these two tool types.
            /// </summary>
            public static bool MouseMoved(GenericEditorTool tool, MouseEventArgs e, Canvas canvas) {
				if (e.Button == MouseButtons.Right) {
		            if ((tool is GraphicsShapeTool) || (tool is TranslateObjectTool)) {
		                return false;
		            }
		        }
				return tool.MouseMoved(e, canvas);
			}
			
            public static bool MouseMoved(GenericEditorTool tool, MouseEventArgs e, CanvasObject co) {
				if (e.Button == MouseButtons.Right) {
		            if ((tool is GraphicsShapeTool) || (tool is TranslateObjectTool)) {
		                return false;
		            }
		        }
				return tool.MouseMoved(e, co);
			}
		}
	}
}
