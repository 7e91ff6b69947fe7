#if !__IOS__
using Canvas = CALSARIX.Draw.Rendering.Canvas;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Summary description for LassoImplTool.
    /// Implements rubberband selection
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class LassoImplTool : EditorTool
    {
        /// <summary>
        /// controls what objects are selected by the tool - everything by default
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        public NodeProperty[] toolObjectTypes = SelectAllButRings;

        public static readonly NodeProperty[] SelectAllButRings = 
                                        {Atom.OTYPE,
                                        Bond.OTYPE, 
                                        Rgroup.OTYPE, 
                                        RgroupFragmentInfo.OTYPE, 
                                        RgroupLogicItem.OTYPE, 
                                        ReactionArrow.OTYPE,
                                        ReactionPlus.OTYPE,
                                        FragmentStereo.OTYPE,
                                        MoleculeStereo.OTYPE, 
                                        Feature3D.OTYPE, 
                                        Feature3DBasisObject.OTYPE, 
                                        ChemObject.OTYPE_STEXT,
                                        RgroupLogicInfo.OTYPE,
                                        NoStruct.OTYPE,
                                        ReagentText.OTYPE,
                                        ChemObject.OTYPE_STEREO_PURITY,
                                        Sgroup.OTYPE,
                                        ChemText.OTYPE,
                                        ConfigLabel.OTYPE,
                                        SequenceUnit.OTYPE,
                                        Sequence.OTYPE,
                                        Fragment.OTYPE, 
                                        FragmentGroup.OTYPE,
                                        GraphicsRectangle.OTYPE,
                                        GraphicsEllipse.OTYPE,
                                        GraphicsRoundedRectangle.OTYPE,
                                        GraphicsLine.OTYPE,
                                        GraphicsSpline.OTYPE,
                                        GraphicsArc.OTYPE,
                                        GraphicsCircularArc.OTYPE,
        			GraphicsBracketRect.OTYPE,
                                        GraphicsPolygon.OTYPE,
                                        GraphicsSkText.OTYPE,
                                        SketchMetafile.OTYPE,
                                        OleObj.OTYPE,
                                        GraphicsRectanglePictureBox.OTYPE
                                        };        
        public static readonly NodeProperty[] SelectNone = new NodeProperty[] { };

        public static readonly NodeProperty[] SelectAllButFrags =
                                        {
                                        Atom.OTYPE,
                                        Bond.OTYPE, 
                                        RgroupFragmentInfo.OTYPE, 
                                        RgroupLogicItem.OTYPE, 
                                        ReactionArrow.OTYPE,
                                        ReactionPlus.OTYPE,
                                        MoleculeStereo.OTYPE,
                                        FragmentStereo.OTYPE,
                                        Feature3D.OTYPE,
                                        Feature3DBasisObject.OTYPE, 
                                        ChemObject.OTYPE_STEXT,
                                        RgroupLogicInfo.OTYPE,
                                        Sgroup.OTYPE,
                                        ChemText.OTYPE,
                                        ConfigLabel.OTYPE,
                                        SequenceUnit.OTYPE,
                                        Sequence.OTYPE,
                                        Fragment.OTYPE, 
                                        FragmentGroup.OTYPE,
                                        GraphicsRectangle.OTYPE,
                                        SketchMetafile.OTYPE,
                                        OleObj.OTYPE,
                                        Feature3D.OTYPE
                                        };
        public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes
        {
            get
            {
                return this.toolObjectTypes;
            }
        }

        private void SetHandledObjectTypes(NodeProperty[] types)
        {
            this.toolObjectTypes = types;
        }

	[CleanupHint(CleanupHint.Hint.SetNull)]
        internal CanvasPolygon lasso = null;
	
	[CleanupHint(CleanupHint.Hint.ClearList)]
	internal ArrayList lastSelectedObjects = new ArrayList();


        public LassoImplTool(GenericEditorModule editor, Widget w) : base (editor, w)
        {
        }
        public override bool MousePressed(MouseEventArgs e, Canvas d)
        {
            this.Editor.BeginUndoBlock("selection");

            Highlighting = false;
            d.Cursor = Cursors.Cross;

            if (e.Button != MouseButtons.Right && (Control.ModifierKeys & Keys.Shift) == 0)
                this.Editor.UnselectAll();

	    lastSelectedObjects.Clear();

		if (lasso != null && d != null)
		{
		    d.Remove(lasso);
		    lasso = null;
		}
	    
                lasso = new CanvasPolygon(Color.Empty, d.ContrastingColor);
                lasso.Selectable = false;
                d.Add(lasso);
                lasso.AddPoint(d.objectx(e.X), d.objecty(e.Y));
                lasso.AddPoint(d.objectx(e.X), d.objecty(e.Y));
            
            return false;
        }

        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            bool objectHandled = base.MousePressed(e, canvasObject);

            Canvas d = canvasObject.TheCanvas;
            bool canvasHandled = d != null ? MousePressed(e, d) : false;
            return objectHandled || canvasHandled;
        }

        public override bool IsSnap2GridEnabled()
        {
            return false;
        }
        public override bool MouseDragged(MouseEventArgs e, Canvas d)
        {
            if (lasso != null)
            {
	    	//Graphical objects don't have atoms belowing to them, hence disabled for them.
		SetHandledObjectTypes(SelectNone);

                lasso.AddPoint(d.objectx((e.X > 0) ? e.X : 0), d.objecty((e.Y > 0) ? e.Y : 0));
		ArrayList objs= d.FindObjectsContainedBy(lasso, true);
		if (objs != null && objs.Count > 0)
		{
			for (int i=objs.Count-1;i>=0;i--)
			{
                                CanvasObject o = objs[i] as CanvasObject;
                                Ring ring = (Ring)o.GetRenderedOfType(typeof(Ring));
				if(ring != null )
				objs.RemoveAt(i);
			}
		}
		
		if (objs != null && objs.Count > 0)
		{
			for (int i=objs.Count-1;i>=0;i--)
			{
                                CanvasObject o = objs[i] as CanvasObject;
                                Atom atom = o.GetRenderedAtom();
                                if (atom != null)
                                {
                                	if (this.Editor != null && this.Editor.Renderer != null)
	                                   {
	                                      List<CanvasObject> xcos = this.Editor.Renderer.GetCanvasObjectsForNode(atom);
	                                      if (xcos != null && xcos.Count > 1)
	                                         {
	                                            foreach (CanvasObject xco in xcos)
	                                               {
	                                                  if (!objs.Contains(xco))
	                                                     {
	                                                        objs.Add(xco);
	                                                     }
	                                               }
	                                         }
	                                   }
                               }
                        }
                }

		if (lastSelectedObjects!= null)
		{
			for (int lso=0;lso<lastSelectedObjects.Count;lso++)
			{
			   CanvasObject o=(CanvasObject)lastSelectedObjects[lso];
			   if (!objs.Contains(o))
			   {
				o.Unselect();
			   }
			}
		}
		CheckGraphicalObjectsSingleSelection(objs);
	   	d.Select(objs);
		
	   if ((Control.ModifierKeys & Keys.Shift) != 0 && lastSelectedObjects!=null)
	   {
		if (objs != null)
		for (int i=0,n=objs.Count;i<n;i++)
		{
		    CanvasObject o=(CanvasObject)objs[i];
		    if (o!=null && lastSelectedObjects.IndexOf(o) < 0)
		    lastSelectedObjects.Add(o);						    
		}		
	   }
	   else
		lastSelectedObjects=objs;

                return true;
            }
            return false;
        }

        public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
        {
            Canvas d = canvasObject.TheCanvas;
            return MouseDragged(e, d);
        }

        public override bool MouseReleased(MouseEventArgs e, Canvas d)
        {
            return this.MouseReleasedImpl(e, d);
        }

        private bool MouseReleasedImpl(MouseEventArgs e, Canvas d)
        {
	   Highlighting = true;
            if (lasso != null)
            {
		if (d != null)
		{
		    d.Remove(lasso);
		    lasso = null;
		}
 	    }

            if (lastSelectedObjects != null)
            {
                this.Editor.SelectObjects(this.UnselectNonFragObject(lastSelectedObjects,this.Editor));
	     }
	/*Enable the object types again for other tools*/
	SetHandledObjectTypes(SelectAllButRings);        
	
        this.Editor.EditorCursor = Cursors.Default;
            this.Editor.EndUndoBlock();

        if (this.Editor.Selection != null && this.Editor.Selection.Count > 0)
        {
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                this.Editor.UpdateFormattingToolStrip();
            }
            else
            {
                this.Editor.ShowFormattingToolbar();
            }
        }
        else
        {
            this.Editor.HideFormattingToolbar();
        }
            
        return true;
    }
    
	/// <summary>
	/// Unselects Fragment objects if not all child objects are selected.
	/// Also unselects all child objects of a fragment which are selected.
	/// </summary>
	/// <param name="lastSelectedObjects">List of Atoms and Bonds that were selected by lasso</param>
	public ArrayList UnselectNonFragObject(ArrayList lastSelectedObjects, EditorModule editor)
	{
		ArrayList fragmentList = new ArrayList();
		ArrayList selectedObjList = editor.Selection.Clone() as ArrayList;
	foreach(object canvasObject in lastSelectedObjects)
	{
			Fragment frag = GetFragParent((CanvasObject)canvasObject);
			
			if(frag != null && !fragmentList.Contains(frag))
			{
				fragmentList.Add(frag);
			}
		}
		foreach(Node node in selectedObjList)
		{
			Fragment frag = node.GetParent(Fragment.OTYPE) as Fragment;
			if(frag != null && !fragmentList.Contains(frag))
			{
				fragmentList.Add(frag);
			}
		}
		foreach(Fragment frag in fragmentList)
		{
			if(!frag.Selected)
			{
				ArrayList atoms = frag.GetChildrenOfType(Atom.OTYPE);
				if(isAllSelected(atoms))
				{
					editor.SelectObject(frag);
					if(!selectedObjList.Contains(frag))
					{
						selectedObjList.Add(frag);
					}
				}
			}
			if(frag.Selected)
			{
				ArrayList atoms = frag.GetChildrenOfType(Atom.OTYPE);
				ArrayList bonds = frag.GetChildrenOfType(Bond.OTYPE);
				ArrayList sgroup = frag.GetChildrenOfType(Sgroup.OTYPE);
				ArrayList rings = frag.GetChildrenOfType(Ring.OTYPE);
				ArrayList features = frag.GetChildrenOfType(Feature3D.OTYPE);
				ArrayList confLabels = frag.GetChildrenOfType(ConfigLabel.OTYPE);
				ArrayList nodes = new ArrayList();
				if(frag.StereoFlag != null)
				{
					nodes.Add(frag.StereoFlag);
				}
				if(atoms != null)
				{
					nodes.AddRange(atoms);
					foreach(Atom atom in atoms)
					{
						ChemText text = (ChemText)atom.GetParent(ChemText.OTYPE);
						if (text != null)
						{
							nodes.Add(text);
						}
					}
				}
				if(bonds != null)
				{
					nodes.AddRange(bonds);
				}
				if(rings != null)
				{
					nodes.AddRange(rings);
				}
				if(features != null)
				{
					nodes.AddRange(features);
				}
				if(confLabels != null)
				{
					nodes.AddRange(confLabels);
				}
				if(sgroup!= null)
				{
				     nodes.AddRange(sgroup);
				    foreach(Sgroup child in sgroup)
				    {
				    	System.Collections.ArrayList childSg = child.GetChildrenOfType(Sgroup.OTYPE);
				    	if (childSg != null && childSg.Count > 0)
				    	{
				    		nodes.AddRange(childSg);
				    	}
				    }
				}
				foreach(Node node in nodes)
				{
					editor.UnselectObject(node);
					selectedObjList.Remove(node);
				}
			}
		}
		
		//this is taking care of fragments which are only inside sequence
		ArrayList seqs = this.Editor.Molecule.GetChildrenOfType(Sequence.OTYPE);
		if(seqs != null)
		{
			foreach(Sequence seq in seqs)
			{
				ArrayList seqUnits = seq.GetChildrenOfType(SequenceUnit.OTYPE);

				//Selecting sequence objects
				if (!seq.Selected && isAllSelected(seqUnits))
                {
                    editor.SelectObject(seq);
                }
				
				//Selecting sequenceUnit objects
				if (seq.Selected)
				{
					if (seqUnits != null)
					{
						foreach (SequenceUnit seqUnit in seqUnits)
						{
						    editor.UnselectObject(seqUnit);
						}
					}
				}
				
			}
		}
		//This is taking care of select-ability of fragments which are part of Fragment grouping,
		// choose any select any other object in Fragment grouping, resize etc options are getting hided
		ArrayList retainedFrag = null;
		
		foreach(Fragment frag in fragmentList)
		{
			CanvasObject cob = editor.Renderer.GetFirstCanvasObjectForNode(frag);
			if (cob != null && cob.Selected)
			{
				FragmentGroup fragGrp = frag.GetFragmentGroup();
                if (fragGrp != null)
                {
					ArrayList fragsInFragGrp = fragGrp.GetChildrenOfType(Fragment.OTYPE);
					if (isAllSelected(fragsInFragGrp))
					{
						foreach(Fragment childFrag in fragsInFragGrp)
						{
						   editor.UnselectObject(childFrag);
						   if(selectedObjList.Contains(childFrag))
						   {
							  selectedObjList.Remove(childFrag);
						    }
						}
						editor.SelectObject(fragGrp);
						if(!selectedObjList.Contains(fragGrp))
						{
						   selectedObjList.Add(fragGrp);
						}
					}
				}
					ArrayList childFrags = frag.GetChildrenOfType(Fragment.OTYPE);
					if(childFrags != null)
					{
						foreach(Fragment childFrag in childFrags)
						{
							if(retainedFrag == null)
							{
								retainedFrag=new ArrayList();
							}

							if (!retainedFrag.Contains(childFrag))
							{
								retainedFrag.Add(childFrag);
							}
						}
					}
				
			}
		}
		if(retainedFrag!=null)
		{
			foreach(Fragment childFrag in retainedFrag)
			{
				editor.UnselectObject(childFrag);
				if(selectedObjList.Contains(childFrag))
				{
					selectedObjList.Remove(childFrag);
				}
			}
		}
		return selectedObjList;
	}
	
	/// <summary>
	/// Gets Parent object
	/// Parent of objects can be one of sketch, Fragment, Sequence unit
	/// Returns the parent Fragment, if parent is a Sequence unit we will return Null,
	/// Since sequence object is not a type of Fragment
	/// </summary>
	/// <param name="canvObj">CanvasObject, Can be any of atom, Bond, Sgroup, etc</param>
	/// <returns>Fragment</returns>
	public static Fragment GetFragParent(CanvasObject canvObj)
	{
          Atom atom = canvObj.GetRenderedAtom();
          Bond bond = canvObj.GetRenderedBond();
          Sgroup sg = canvObj.GetRenderedSgroup();
          Ring rng = (Ring) canvObj.GetRenderedOfType(typeof(Ring));
          ChemText tx = (ChemText) canvObj.GetRenderedOfType(typeof(ChemText));
          Fragment frag = canvObj.GetRenderedFragment();			  
		  
		  Fragment fp = null;
		  
		if(atom != null)
		{
			fp = (Fragment)atom.GetParent(Fragment.OTYPE);
		}
		else if(bond != null)
		{
			fp = (Fragment)bond.GetParent(Fragment.OTYPE);
		}
		else if (rng != null)
		{
		    fp = (Fragment)rng.GetParent(Fragment.OTYPE);
		}
		else if (sg != null)
		{
			string id = sg.GetStringProperty(Sgroup.TYPE);
				fp = (Fragment)sg.GetParent(Fragment.OTYPE);
						
			if (fp == null)
			{
		    	Sgroup parentSg = (Sgroup) sg.GetParent(Sgroup.OTYPE);
		    	if (parentSg != null)
		    	{
		    	  fp = (Fragment)parentSg.GetParent(Fragment.OTYPE); 
		    	}
		    }
			
		}
		else if (tx != null)
		{
			atom = (Atom)tx.GetChild(Atom.OTYPE);
			if (atom != null)
			{
			   fp = (Fragment)atom.GetParent(Fragment.OTYPE);
			}
		}
		else if (frag != null)
		{
			fp = (Fragment)frag.GetParent(Fragment.OTYPE); 
			if (fp != null)
			{
				if (((ReactionArrow)fp.GetParent(ReactionArrow.OTYPE)) != null)
				{
					fp = null;
				}
			}
		}
		return fp;
	}
	
	/// <summary>
	/// Checks if all the objects are selected
	/// </summary>
	private bool isAllSelected(ArrayList objs)
	{
		if (objs != null)
		{
			for(int i = 0, n = objs.Count; i < n; i++)
			{
				ChemObject node = (ChemObject)objs[i];
				ArrayList sgAbbrevParents = node.GetAbbrevSgroupParents();
                if (sgAbbrevParents != null)
                {
                    bool continueWithNextNode = false;
                    foreach (Sgroup tsg in sgAbbrevParents)
                    {
                        if (tsg.IsInternalLeavingGroup(false) || tsg.IsLeavingGroup()) 
                        {
                            continueWithNextNode = true;
                            break;
                        }
                        else if (!tsg.ExpandedFlag) 
                        {
							continueWithNextNode = true;
							CanvasObject cob = this.TheCanvas.GetFirstCanvasObjectForNode(tsg);
							if(cob!=null && cob.Selected)
							     break;
							return false;
							
                        }
                    }
                    if (continueWithNextNode) continue;
			     }
				
				CanvasObject cob2 = this.Editor.Renderer.GetFirstCanvasObjectForNode(node);
				
				if (cob2 == null || !cob2.Selected)
				{
					return false;
				}
			}
		}
		return true;
		
	}

        public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
        {
	    	bool b = base.MouseReleased(e, canvasObject);
			if (lasso == null)
				{
                        Highlighting = true;
                        this.Editor.SelectObject(GetChildObjectFromCanvasObject(canvasObject));
                        this.Editor.EndUndoBlock();
                        return b;
				}
			else if (canvasObject != null)
				{
					return this.MouseReleasedImpl(e, canvasObject.TheCanvas) | b;
				}
				else
				{
			    	Highlighting = true;
			    	this.Editor.EndUndoBlock();
				}
	    	return true;
		}   

        }
    }
#endif
