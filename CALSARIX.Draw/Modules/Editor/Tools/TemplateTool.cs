using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// This tool is used to add a <code>Template</code> or <code>Molecule</code>, read 
	/// in from the chemical structure file, to the active molecule being editing.
	/// 
	/// </summary>
	/// <seealso cref="TranslateObjectTool">
	/// </seealso>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class TemplateTool : TemplateToolSupport, IGetSetFileName
	{
        internal static Rgroup pickedRgroup = null;
        protected internal string fileName;
		private string templateResourceName;
		internal KeyboardTool keyboardTool;

		private bool addedAromaticRing = false;

        internal static NodeProperty[] toolObjectTypes = new NodeProperty[]
            { Atom.OTYPE, Bond.OTYPE, Rgroup.OTYPE, Fragment.OTYPE, Sgroup.OTYPE, FragmentGroup.OTYPE };

		/// <summary> 
		/// </summary>
		public TemplateTool(GenericEditorModule editor, Widget w)
			: base(editor, w)
		{
		}

		/// <summary> Initializes the tool.   
		/// </summary>
		public override bool Init()
		{
            if (keyboardTool == null)
            {
                keyboardTool = new KeyboardTool(Editor, null);
            }
			return (true);
		}

		/// <summary> Returns the name of the template to use. If none exists, returns an 
		/// empty string.
		/// 
		/// </summary>
		/// <returns> path and name of the template (ctb) file to use.
		/// </returns>
		public virtual String TemplateResource
		{
            get { return templateResourceName; }

            set { templateResourceName = value; }
		}

		///
		/// <summary> 
		/// </summary>
		public virtual Molecule Template
		{
            set
            {
                if (value != null)
                {
                    this.templateMolecule = value;
                    // Fuse atom and bond belong to the previous template and are reset here.
                    FuseAtom = null;
                    FuseBond = null;

                    // The R-group fragment info of a new template is flagged for layout.
                    RgroupFragmentInfo fInfo = (RgroupFragmentInfo)templateMolecule.GetChild(RgroupFragmentInfo.OTYPE);
                    if (fInfo != null)
                        fInfo.Layout = true;
                }
            }
		}
		
		///
		/// <summary> FileName is used to set the template molecule. This isn't exactly right
		/// because you are not sure what type of object you are getting back.
		/// </summary>
		/// <returns>The name of the CALSARIX Molfile being used as a template. 
		/// </returns>
		public virtual String FileName
		{
			// Sets the template molecule
			set
			{
				try
				{
					// The prefix marks a path relative to the install directory. Its 9 characters
					// are removed before the path is resolved.
					if (value.StartsWith("%MDLDRAW%"))
					{
                        TemplateMolecule = Editor.MolIO.ReadMolecule(DrawUtil.GetInstallDirectoryFileOrFolder(value.Substring(9)));
					}
					else
					{
                        TemplateMolecule = Editor.MolIO.ReadMolecule(value);
                    }

                    this.fileName = value;
				}
				catch (System.IO.FileNotFoundException)
				{
                    // A missing file leaves an empty template, and the name is still kept. Other
                    // errors are logged and leave both the template and the name as they were.
                    TemplateMolecule = new Molecule(Editor);
                    this.fileName = value;

				}
				catch (System.Exception exception)
				{
					Log.Error(exception);
				}
			}
            get { return fileName; }
		}

        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return toolObjectTypes;
            }
        }
		
		#region Rgroup
		private RGroupTool RGroupTool
		{
			get
			{
				RGroupTool rgTool = null;
                if (this.Editor == null)
                {
                    return null;
                }
                
				try
				{
					// The tool is looked up by type name so an existing instance registered in the
					// editor can be reused. A new one is created only when none exists. On failure
					// this returns null, and callers check for that.
					Type rGroupToolType = Type.GetType("CALSARIX.Draw.Modules.Editor.Tools.RGroupTool");

					rgTool = (RGroupTool)this.Editor.GetTool(rGroupToolType);
					if (rgTool == null)
					{
						 object[] obs = new object[] { this.Editor, null };
						 rgTool = (RGroupTool)Activator.CreateInstance(rGroupToolType, obs);		
					}
				}
				catch(Exception ex)
				{
					Log.Error(ex, "Couldn't load RGroupTool");
				}

				return rgTool;
			}
		}
		#endregion

        #region MouseClicks

        /// <summary>
        /// This method is called when the mouse is pressed on an area of the canvas that
        /// has no "hot spot" for any objects.
        /// The default behavior is to do a rubber band selection.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, Canvas d)
        {
            // mimic behavior of Widget.MousePressed()
            if (e.Button == MouseButtons.Right)
                return false;
            else
                return CallOnMousePressed(e, d);
        }

        /// <summary>
        /// This method is called when the mouse is pressed on a canvas object.
        /// The default behavior for object is to select it and drag it. 
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, CanvasObject o)
        {
            if (o == null)
                return false;

            Canvas canvas = o.TheCanvas;
            if (o.RenderedObject == null)
                return MousePressed(e, canvas); // generic call

            // A non-left button clears the selection unless Shift is held, and then does nothing.
            if (e.Button != MouseButtons.Left)
            {
                if ((Control.ModifierKeys & Keys.Shift) == 0)
                    this.Editor.UnselectAll();
                return false;
            }
            this.Editor.UnselectAll();

            // if there is already a fragment there, send it to the translate tool
			if (o.RenderedObject is Fragment)
			{
				// Ctrl-press on a fragment hands the drag to the translate tool. Without Ctrl, a
				// fragment click behaves like a click on empty canvas.
				if ((Control.ModifierKeys & Keys.Control) != 0)
				{
					if (translateTool == null)
						translateTool = new TranslateObjectTool(Editor, null);
							
					isDragging = true;

					pickedFragment = (Fragment)o.RenderedObject;
					this.Highlighting = false;
					return translateTool.MousePressed(e, o);
				}
				else
				{
					return MousePressed(e, o.TheCanvas);
				}
			}
			else if (!isDragging)
			{
				if (Editor != null)
				{
					// undo processing
					Editor.BeginUndoBlock("add template");
				}

				xdown = e.X;
				ydown = e.Y;
				isDrag = false;
				pickedAtom = null;
				pickedBond = null;

				MoleculeRenderer renderer = (MoleculeRenderer)o.TheCanvas;
				molecule = renderer.Molecule;

				if (o.RenderedObject is Rgroup)
				{
					pickedRgroup = (Rgroup)o.RenderedObject;
					
					if (TemplateMolecule != null)
					{
						// A reaction or R-group template cannot be nested into an R-group. The
						// press is then swallowed and not handled as a canvas click.
						if (TemplateMolecule.IsReaction() || TemplateMolecule.HasRgroup())
						{
							return false;
						}
					}
                            
					Atom attachAtom = null;
					Fragment fragment = AddTemplateToFragment(molecule, xdown, ydown, out attachAtom);
					if (fragment == null)
						return false;
					Rgroup.AddAttachmentPointsToFrag(fragment, pickedRgroup.AttachmentCount, attachAtom);

					if (RGroupTool != null)
					{
						RGroupTool.ArrangeFragmentInRgroup(fragment, pickedRgroup);
					}

					Rgroup.AddFragmentToRgroup(pickedRgroup, fragment);
                            
					this.bAddedToRgroup = true;
				}
                else if (o.RenderedObject is Bond)
				{
					pickedBond = (Bond)o.RenderedObject;
					addedTemplate = null;

					if (TemplateMolecule != null)
					{
						if (TemplateMolecule.IsReaction() || TemplateMolecule.HasRgroup())
						{
							return MousePressed(e, o.TheCanvas);
						}
					}
							
					// if the tool doesn't have a fused bond, then skip it
					if (FuseBond == null)
					{
						return MousePressed(e, o.TheCanvas);
					}
							
					// Bonds with fewer than two atoms, or touching a multi-end atom, cannot be
					// fused and fall back to a canvas click.
					if (pickedBond != null && (pickedBond.AtomCount < 2 || pickedBond.GetAtom(0).MultiEndAtom || pickedBond.GetAtom(1).MultiEndAtom))
					{
						pickedBond = null;
						return MousePressed(e, o.TheCanvas);
					}
				}
				else if (o.RenderedObject is Atom || (o.RenderedObject is Sgroup && (o.RenderedObject as Sgroup).IsSingleAbbreviation()))
				{
                    // A single-atom abbreviation is treated as its one atom.
                    pickedAtom = o.RenderedObject is Atom ? o.RenderedObject as Atom : (o.RenderedObject as Sgroup).Atoms[0] as Atom;

					if (TemplateMolecule != null)
					{
						if (this.TemplateMolecule.IsReaction() || this.TemplateMolecule.HasRgroup())
						{
							return MousePressed(e, o.TheCanvas);
						}
					}
							
					if (pickedAtom != null && pickedAtom.MultiEndAtom)
					{
						pickedAtom = null;
						return MousePressed(e, o.TheCanvas);
					}
							
					// if the tool doesn't have a fused atom, then skip it
					if (FuseAtom == null)
					{
						return MousePressed(e, o.TheCanvas);
					}
							
					this.addedTemplate = CreateTemplateAtAtom(molecule, pickedAtom);															

					// For some reason, this is all done in 3D
					centerOfRotation.Set(pickedAtom.Xyz);
					// The rotation axis points along -z at the picked atom. The vertical reference
					// point is one unit above it, and the angle starts at 180 degrees.
					verticalPoint.Set(centerOfRotation.x, centerOfRotation.y + 1, 0);
					norm.Set(centerOfRotation.x, centerOfRotation.y, -1);
					theta = 180;
				}
				else if (o.RenderedObject is Sgroup || o.RenderedObject is SequenceUnit)
				{
                    Sgroup sgroup;
                    if (o.RenderedObject is SequenceUnit)
                        sgroup = (o.RenderedObject as SequenceUnit).RelatedAbbrev;
                    else
                        sgroup = o.RenderedObject as Sgroup;

                    if(sgroup == null)
                        return MousePressed(e, o.TheCanvas);

					// An abbreviation attaches at its free attachment point with the lowest
					// number, and only through an atom that belongs to the abbreviation itself.
					AttachmentPointSgroup attachPointSgroup = sgroup.GetFreeAttachGroupWithLowestNum();
					pickedAtom = null;

					// Identify the related atom to the point that the press has occured on
					if (attachPointSgroup != null && attachPointSgroup.AtomCount > 0)
					{
						foreach (Atom a in attachPointSgroup.Atoms)
						{
							if (sgroup.Atoms.Contains(a))
							{
								pickedAtom = a;
								break;
							}
						}
					}
					// In this case the Sgroup atoms should be the only ones that have an Sgroup attachment point
					if (pickedAtom == null)
					{
						return this.MousePressed(e, o.TheCanvas);
					}
							
					if (TemplateMolecule != null)
					{
						if (TemplateMolecule.IsReaction() || TemplateMolecule.HasRgroup())
						{
							return MousePressed(e, o.TheCanvas);
						}
					}
							
					// if the tool doesn't have a fused atom, then skip it
					if (FuseAtom == null)
					{
						return MousePressed(e, o.TheCanvas);
					}
							
					this.addedTemplate = this.CreateTemplateAtAtom(molecule, pickedAtom);															

					// For some reason, this is all done in 3D
					this.centerOfRotation.Set(pickedAtom.Xyz);
					this.verticalPoint.Set(this.centerOfRotation.x, this.centerOfRotation.y + 1, 0);
					this.norm.Set(this.centerOfRotation.x, this.centerOfRotation.y, -1);
					this.theta = 180;
				}

				return true;
			}
		
			// A press during an existing drag is not handled.
			return false;
		}

        /// <summary>
        /// This method is called when the mouse is dragged after having been pressed on an object.
        /// It mimics MousePressed().
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, Canvas d)
        {
            if (e.Button == MouseButtons.Right)
                return false;
            else
                return CallOnMouseDragged(e, d);
        }

        /// <summary>
        /// This method is called when the mouse is dragged after having been pressed on an
        /// object. It mimics MousePressed().
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            if (e.Button == MouseButtons.Right)
                return false;
            else
                return CallOnMouseDragged(e, o);
        }

        /// <summary>
        /// This method is called when the mouse is released after having been pressed on a
        /// rendered or non-rendered object.
        /// The default behavior is to cleanup or end what was start by mousePressed().
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, Canvas d)
        {
            if (e.Button == MouseButtons.Right)
                return this.Editor.Control.MenuTool.MouseReleased(e, d);
            else
                return CallOnMouseReleased(e, d);
        }

        /// <summary>
        /// This method is called when the mouse is released after having been pressed on a
        /// rendered object.
        /// The default behavior is to cleanup or end what was start by mousePressed().
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            if (e.Button != MouseButtons.Left)
                return this.Editor.Control.MenuTool.MouseReleasedExt(e, o);
            else
                return CallOnMouseReleased(e, o);
        }
        #endregion

        #region Enter / Exit
        /// <summary>
        /// This method is called when a rendered object is entered.
        /// </summary>
        public override bool ObjectEntered(MouseEventArgs e, CanvasObject o)
        {
            if (o != null && !this.isDragging && o.RenderedObject != null)
            {
                if (o.RenderedObject is Fragment || o.RenderedObject is FragmentGroup)
                {
                    if ((Control.ModifierKeys & Keys.Control) == 0)
                        this.Highlighting = false;
                    else
                        this.Editor.EditorCursor = Cursors.Hand;
                }

            }

            // o is dereferenced here even if the check above found it null.
            Atom atom = o.GetRenderedAtom();
            // Multi-end atoms are never highlighted, and they do not reach the keyboard tool.
            if (atom != null && atom.MultiEndAtom)
            {
                o.Highlight = false;
                return true;
            }

            keyboardTool.KeyboardToolObjectEntered(e, o);
            return (base.ObjectEntered(e, o));
        }

        /// <summary>
        /// This method is called when a rendered object is exited.
        /// </summary>
        public override bool ObjectExited(MouseEventArgs e, CanvasObject o)
        {
            if (o != null && !this.isDragging)
            {
                this.Highlighting = true;
                this.Editor.EditorCursor = Cursors.Default;
            }

            // After an R-group attachment, leaving the object may switch back to the select tool.
            // Holding Shift keeps this tool active.
            if (this.bAddedToRgroup)
            {
                this.bAddedToRgroup = false;
                o.Highlighted = false;
                if (this.Editor.Renderer.Preferences.AutoResetToSelectTool &&
                            Control.ModifierKeys != Keys.Shift)
                {
                    this.Editor.SwapTool(true);
                    this.Editor.Renderer.Refresh();
                }
                return true;
            }

            keyboardTool.KeyboardToolObjectExited(e, o);
            return (base.ObjectExited(e, o));
        }
        #endregion

        #region MouseMove

        public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
        {
            keyboardTool.MouseMoved(e, canvas);
            return base.MouseMoved(e, canvas);
        }

        public override bool MouseMoved(MouseEventArgs e, CanvasObject canvasObject)
        {
            keyboardTool.MouseMoved(e, canvasObject);
            return base.MouseMoved(e, canvasObject);
        }

        #endregion

        #region Keyboard

        public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObject)
		{
			// Holding Ctrl over a fragment shows the hand cursor that the Ctrl-drag in
			// MousePressed offers.
			if ((Control.ModifierKeys & Keys.Control) != 0)
			{
				Fragment frag = (Fragment)canvasObject.GetRenderedOfType(typeof(Fragment));
				if (frag != null)
				{
					this.Editor.EditorCursor = Cursors.Hand;
					return false;
				}
			}
			this.Editor.EditorCursor = Cursors.Default;

			Canvas c = canvasObject.TheCanvas;
			if (c != null)
			{
				return KeyDown(ev, c);
			}
			else
			{
				return base.KeyDown(ev, canvasObject);
			}
		}

        public override bool KeyDown(KeyEventArgs ev, Canvas canvas)
        {
            canvas.Cursor = Cursors.Default;
            // Arrow keys move the selection first. Other keys go to the base handler.
            return (this.Editor.MoveWithArrowKey(ev, canvas) || base.KeyDown(ev, canvas));
        }

        public override bool KeyPressed(KeyPressEventArgs ev, Canvas canvas)
        {
            // The keyboard tool is created lazily in case a key arrives before Init.
            if (keyboardTool == null)
            {
                keyboardTool = new KeyboardTool(Editor, null);
            }
            return keyboardTool.KeyPressed(ev, canvas);
        }

        public override bool KeyPressed(KeyPressEventArgs ev, CanvasObject canvasObject)
        {
            if (keyboardTool == null)
            {
                keyboardTool = new KeyboardTool(Editor, null);
            }
            return keyboardTool.KeyPressed(ev, canvasObject);
        }
        #endregion

        #region Template methods

        /// <summary>
		/// Called by this class.  Aligns the template to an atom and then adds it to the 
		/// Structure.
		/// This method takes into consideration whether the old structure and the template
		/// are two bonded atoms, two bonded double bonds or one bonded atom and one bonded
		/// double bond.
		/// </summary>
		public virtual Molecule CreateTemplateAtAtom(Molecule molecule, Atom targetAtom)
		{
			Molecule mtm = null;
			if (templateMolecule != null)
			{
				Atom attachmentAtom = FuseAtom;
				// If FuseAtom is not found in the template's atom list, the index stays 0 and the
				// first atom is used.
				int templateIndexOfAttachmentAtom = 0;
				Atom templateAttachmentAtom = null;
				ArrayList atoms = templateMolecule.Atoms;
				int atomCount = atoms.Count;
				for (int i = 0; i < atomCount; i++)
				{
					if (atoms[i] as Atom == attachmentAtom)
                    {
                        templateIndexOfAttachmentAtom = i;
                        break;
					}
				}
                // Work on a copy so the loaded template stays unchanged for later clicks. The
                // index found above is valid in the copy only if Copy keeps atom order.
                mtm = templateMolecule.Copy;
                // Atom size on the copy is set to match the target atom.
                ResetAtomProperties(mtm, targetAtom.Size);
                RemoveExtraAttachmentPointSgroups(mtm);
                // The initial value of 1 is always replaced on the next line.
                double templateMBL = 1;
                templateMBL = this.Editor.Renderer.ObjectLength;
				
                bool scaled = false;
                // When sprouting at standard bond length is off, the template follows the mode
                // bond length of the target's fragment. It uses the renderer's object length only
                // when the target has no fragment or bond list.
                if(!Editor.prefs.SproutBondsAtStandardBondLength)
                {
                    Fragment frag = targetAtom.Fragment;
                    if(frag != null && frag.Bonds != null)
                    {
                        mtm.ScaleModeBondLengthTo(frag.ModeBondLength);
                        scaled = true;
                    }
                }

                if(!scaled)
                    mtm.ScaleModeBondLengthTo(templateMBL);

                templateAttachmentAtom = mtm.GetAtom(templateIndexOfAttachmentAtom);

                int bondedAtoms1 = targetAtom.BondCount;
                int bondedAtoms2 = templateAttachmentAtom.BondCount;

				Point3d attachPoint1 = null;
				// Bonds run from the target's only neighbour straight out through the target atom
				// when it is a chain end meeting a branched template atom, or when either single
				// bond is triple. This keeps a triple bond linear. Other cases take the best
				// sprout position instead.
				if ((bondedAtoms1 == 1 && bondedAtoms2 > 1) ||
				     (bondedAtoms1 == 1 && bondedAtoms2 == 1 && 
					targetAtom.GetBond(0).Order == Bond.BondTypeEnum.TRIPLE) ||
				     (bondedAtoms1 == 1 && bondedAtoms2 == 1 &&
					(templateAttachmentAtom.GetBond(0)).Order == Bond.BondTypeEnum.TRIPLE))
				{
					// Point3d.Vector from neighbour to target, scaled to the bond length and added
					// to the target's position, gives the continuation point. For a neighbour at
					// (0,0), a target at (1,0) and a length of 1.5, the new point is (2.5,0),
					// assuming Vector returns a unit vector.
					attachPoint1 = Point3d.Vector(targetAtom.GetBond(0).GetOtherAtom(targetAtom).Xyz, targetAtom.Xyz);
					attachPoint1.Scale(templateMBL);
					attachPoint1.Add(targetAtom.Xyz);
				}
				else
				{
					attachPoint1 = molecule.GetBestSproutPosition(targetAtom, templateMBL);
				}

				Point3d attachPoint2 = null;
				if (bondedAtoms2 == 1)
				{
					Atom a = templateAttachmentAtom.GetBond(0).GetOtherAtom(templateAttachmentAtom); ;
					attachPoint2 = Point3d.Vector(templateAttachmentAtom.Xyz, a.Xyz);
					attachPoint2.Scale(templateMBL);
					attachPoint2.Add(templateAttachmentAtom.Xyz);
				}
				else // get point and then reflect
				{
					// The best sprout position for a branched template atom points away from its
					// ring. Reflecting it through the atom, as 2a - p, gives the direction the
					// target molecule must come from. For an atom at (1,1) and p = (2,1), the
					// reflection is (0,1).
					Point3d p = mtm.GetBestSproutPosition(templateAttachmentAtom, templateMBL);
					p = new Point3d((2 * templateAttachmentAtom.Xyz.x) - p.x, (2 * templateAttachmentAtom.Xyz.y) - p.y, 0);
					attachPoint2 = p;
				}

				// The temporary atom only marks attachPoint2 inside the copy so
				// AlignTemplateToPoints can map the pair (attachment atom, a2) onto (target atom,
				// attachPoint1). It is destroyed right after, so it never stays in the result.
				Atom a2 = new Atom(Editor);
                a2.Xyz.Set(attachPoint2);
				mtm.AddChild(a2);

				AlignTemplateToPoints(mtm, templateAttachmentAtom, targetAtom.Xyz, a2, attachPoint1);

				a2.Destroy();
			}

			Editor.Renderer.PutChildrenOnCanvas(molecule);

			return mtm;
		}


		/// <summary>
		/// Called by MousePressed. Aligns the template to an atom and then adds it to the Structure.
		/// </summary>
        public virtual Fragment AddTemplateToFragment(Molecule molecule, double px, double py, out Atom attachAtom)
        {
            Molecule mtm = null;
            attachAtom = null;
            if (TemplateMolecule != null)
            {
                Atom attachmentAtom = FuseAtom;
                Molecule templateExtracted = TemplateMolecule.Copy;
                ResetAtomProperties(templateExtracted, 0);
                // The result is stored so other code can tell whether rings were made aromatic on
                // the last placement.
                addedAromaticRing = templateExtracted.MakeRingsAromatic();
                RemoveExtraAttachmentPointSgroups(templateExtracted);
                double templateMBL = Editor.Renderer.ObjectLength;
                templateExtracted.ScaleModeBondLengthTo(templateMBL);

                if (attachmentAtom != null)
                {
                    templateExtracted.Translate(px - attachmentAtom.Xyz.x, py - attachmentAtom.Xyz.y);
                    // The attachment atom is found by its index in the original template, which
                    // relies on the copy keeping atom order. IndexOf returns -1 if FuseAtom is not
                    // in the template, which would make this indexer throw.
                    attachAtom = templateExtracted.Atoms[this.TemplateMolecule.Atoms.IndexOf(attachmentAtom)] as Atom;
                    mtm = molecule.AddMolecule(templateExtracted);
                }
                else
                {
                    // A template without a fuse atom is placed through the position of its
                    // NoStruct child. If it has neither, mtm stays null and null is returned.
                    NoStruct ns = (NoStruct)templateExtracted.GetChild(NoStruct.OTYPE);
                    if (ns != null)
                    {
                        Point3d xyz = (Point3d)ns.GetProperty(Fragment.XYZ);
                        templateExtracted.Translate(px - xyz.x, py - xyz.y);
                        mtm = molecule.AddMolecule(templateExtracted);
                    }
                }
            }

            if (mtm == null)
                return null;
            Fragment fragmentToSend = (Fragment)mtm.GetChild(Fragment.OTYPE);

            // The added molecule is used only to take out its fragment. Its children are detached
            // before it is destroyed, so destroying it does not destroy the fragment handed back.
            mtm.RemoveAllChildren();
            mtm.Destroy();
            return fragmentToSend;
        }


		/// <summary>
		/// Adds a whole template (ignoring any Rgroup and fragment organization) into the given molecule. 
		/// </summary>
		/// <param name="molecule">molecule to add to</param>
		/// <param name="dx">number to translate new structure (x)</param>
		/// <param name="dy">number to tranlate new sructure (y)</param>
		/// <returns>Fragment that was added</returns>
		public virtual Fragment AddWholeTemplateToMolecule(Molecule molecule, double dx, double dy)
		{
			double diffx;
			double diffy;
			Fragment fragment = null;
			if (TemplateMolecule != null)
			{
                // The fuse atom's position is the anchor, so (dx, dy) is where the fuse atom ends
                // up. FuseAtom must not be null here.
                Point3d p = FuseAtom.Xyz;
				diffx = dx - p.x;
				diffy = dy - p.y;

				fragment = new Fragment();
				Molecule templateCopy = templateMolecule.Copy;
				ArrayList childTypes = templateCopy.ChildrenTypes;
				for (int i = 0; i < childTypes.Count; i++)
				{
					NodeProperty type = (NodeProperty)childTypes[i];
					ArrayList children = templateCopy.GetChildrenOfType(type);
					for (int j = 0; j < children.Count; j++)
					{
						Node child = (Node)children[j];
                        Node newChild = null;
                        try
                        {
                            // Nodes come from a copy of the template, and each child gets
                            // added to both the fragment and the molecule.
                            newChild = child;
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "ERROR:  Unable to clone template molecule.");
                            break;
                        }
						fragment.AddChild(newChild);
						molecule.AddChild(newChild);
					}
				}

				fragment.Translate(diffx, diffy);
				// The fragment is added to the molecule only after translation. Its children were
				// already added above.
				molecule.AddChild(fragment);
			}

			return fragment;
		}		

        /// <summary>
        /// Removes all attachment points of atoms and bonds and sets the AttachmentPoint
        /// value to false for that atom or bond.
        /// </summary>
        /// <param name="mtm">the molecule to remove the attachment points from</param>
        public virtual void RemoveAttachmentPoints(Molecule mtm)
        {
            // mimic the deprecated java method Molecule.removeAttachmentPoints()
            // remove atom attachment point
            ArrayList children = mtm.GetChildrenOfType(Atom.OTYPE);
            if (children != null)
            {
                for (int i = 0; i < children.Count; i++)
                {
                    Atom atom = (Atom)children[i];
                    if (atom != null && atom.AttachmentPoint == true)
                    {
                        atom.AttachmentPoint = false;
                        // Only the first atom with an attachment point is cleared. The return
                        // below also stops after the first bond.
                        break;
                    }
                }
            }

            // remove Bond attachment point
            children = mtm.GetChildrenOfType(Bond.OTYPE);
            if (children != null)
            {
                for (int i = 0; i < children.Count; i++)
                {
                    Bond bond = (Bond)children[i];
                    if (bond != null && bond.AttachmentPoint == true)
                    {
                        bond.AttachmentPoint = false;
                        return;
                    }
                }
            }
        }
		#endregion
	}


    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TextMenuTool : EditorTool
    {
        public const string ALIGNMENT = "alignment";
        public const string STYLE = "style";
        public const string SIZE = "size";
        public const string NAME = "name";


        internal static NodeProperty[] toolObjectTypes = new NodeProperty[] { GraphicsSkText.OTYPE };

        /// <summary> Creates an editor tool, To instantiate this tool, you use the generic
        /// type method <code>GetTool</code> in editor.
        /// </summary>
        public TextMenuTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return toolObjectTypes;
            }
        }

        //
        // Methods for popup menu
        //
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
        }
    }
}
