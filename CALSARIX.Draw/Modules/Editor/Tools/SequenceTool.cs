using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using TD.SandBar;
namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SequenceTool : SequenceToolBase
	{
		/// <summary>
		/// Kept in the mode field through SetMode and read through IsModeThree; Three makes lookups
		/// use the multi-letter DisplayNames lists, while the other values use
		/// OneLetterDisplayNames.
		/// </summary>
		internal enum Mode {
			NonThree,
			Three,
			SequenceEditor
		}
		/// <summary>
		/// Result codes of AddTemplate, ReplaceAbbrev and CreateChainWithTemplate.
		/// TemplateError2Msg gives text only for NotFound, NoAbbrev and AttachError; AddingDelayed
		/// means the template was handed to the template tool to be placed by a later click.
		/// </summary>
		public enum TemplateErrorEnum {
			NotFound=1,
			NoAbbrev=2,
			AttachError=3,
			AddingDelayed=4,
			OtherError=5,
			Success=6
		}
		/// <summary>
		/// Node types this tool reports through HandledObjectTypes.
		/// </summary>
		private readonly static NodeProperty[] toolObjectTypes=new NodeProperty[]{
			CALSARIX.Draw.Chemistry.Sgroup.OTYPE,
			CALSARIX.Draw.Chemistry.Atom.OTYPE,
			CALSARIX.Draw.Chemistry.Bond.OTYPE
		};
		/// <summary>
		/// Backing value of Editing. DesignToolBar writes it directly so the setter's call to
		/// EndDelegate2TemplateTool does not run during setup.
		/// </summary>
		protected bool isEditing;
		private bool isDelegatingToTemplateTool;
		/// <summary>
		/// Editor three-letter mode recorded by DesignToolBar and put back by CleanUp.
		/// </summary>
		private bool bOldEditorThreeLetterModeVal;
		/// <summary>
		/// Toolbar button remembered while a template is delegated; EndDelegate2TemplateTool
		/// unchecks it and drops it.
		/// </summary>
		private ButtonItemBase tbBtn;
		/// <summary>
		/// Filled once from Editor.TemplateStore by InitTemplateStore; SearchTemplate and
		/// SearchProtectingTemplate read it through FindTemplateInToolbar.
		/// </summary>
		internal TemplateStore templateStore;
		/// <summary>
		/// Text-box anchor. In sequence view it is in text-layout coordinates, so structure
		/// placement uses dXdownStruct/dYdownStruct instead.
		/// </summary>
		internal double dXdown;
		internal double dYdown;
		/// <summary>
		/// Structure-space point handed to AddTemplate as the position of the next residue.
		/// </summary>
		internal double dXdownStruct;
		internal double dYdownStruct;
		/// <summary>
		/// Canvas the latest event came from; StartEditing falls back to Editor.Renderer when it is
		/// null.
		/// </summary>
		protected Canvas theCanvas;
		/// <summary>
		/// Created once by DesignToolBar; StartEditing adds it to the molecule and draws it,
		/// EndEditing removes it and clears its Text, which holds the characters typed so far.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		protected TempTextBox textbox;
		/// <summary>
		/// While set, DesignToolBar keeps the cursor and text box, and CleanUp skips ending
		/// delegation and editing.
		/// </summary>
		internal bool IsInternalClosing;
		/// <summary>
		/// Residue that follows the insertion point; the next inserted residue is bonded in front
		/// of it.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		protected Sgroup _currentAbbrevToConnect;
		/// <summary>
		/// Residue that precedes the insertion point; Backspace on an empty box removes it, and in
		/// sequence view the text box is placed after its unit.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		protected Sgroup _previousAbbrev;
		/// <summary>
		/// Sequence bond the cursor sits on, or the atom sprouted by '+', in which case typed text
		/// is treated as a protecting-group name.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		protected ChemObject _currentObject;
		/// <summary>
		/// Column of the insertion point in its row; KeyPressed wraps when it reaches
		/// SequenceGroupWrapSize and AdjustAllAfterAddingTemplate widens the gap when it is a
		/// multiple of SequenceGroupBlockSize.
		/// </summary>
		protected int currentColNum;
		/// <summary>
		/// Set after '+' sprouts bonds so that UndoBondSprout rolls the sprout back on the next
		/// action unless a protecting group was placed on it.
		/// </summary>
		protected bool isSprouting;
		private readonly string strErrTitte="Error";
		private readonly string strErrToolbarLoad="Failed to initialize the toolbar '{0}'.\nPlease contact your system administrator to check your installation.";
		private double _lineWidth=1.0;
		private SequenceTool.Mode mode;
		/// <summary>
		/// Display names searched by exact IndexOf in SearchStandardAbbreviations and by prefix in
		/// its non-exact pass.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		private ArrayList lookIn=new ArrayList();
		/// <summary>
		/// Abbreviation toolbar contents searched in order; the first one that yields an
		/// abbreviation wins.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		private ArrayList atcList=new ArrayList();
		/// <summary>
		/// Built in the constructor from the same editor and widget; receives mouse events while
		/// DelegatingToTemplateTool is true.
		/// </summary>
		private TemplateTool privateTemplateTool;
		/// <summary>
		/// Set by MoveEditToNextLine; while set, StartEditing returns at once and
		/// AdjustAllAfterAddingTemplate keeps the clicked x. EndEditing clears it.
		/// </summary>
		private bool onNextLine;
		/// <summary>
		/// Toolbars hidden by HideTemplatesToolStrips and shown again by ShowTemplatesToolStrips.
		/// </summary>
		private List<ResizableToolbar> toolbars;
		/// <summary>
		/// True between the first linker click and the end of AddLinkerToStructure or
		/// CancelLinking.
		/// </summary>
		internal bool AddingLinker;
		/// <summary>
		/// Copy of the linker template taken on the first click; it is added to the document only
		/// when both attachment points are chosen.
		/// </summary>
		internal Molecule LinkerMolecule;
		internal Sgroup FirstResidueToLink; //this is the abbrev that the user clicks on first
		internal Molecule TemporaryMoleculeDuringLinking; // holds linking manipulator and user's highlighted structures 
		/// <summary>
		/// Single-character display names, stored as chars; CollectDisplayNames fills it and
		/// SequenceLoaded, ParseSequence and PasteSequence test whether it or the multi-letter list
		/// has entries.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		private ArrayList _oneLetterDisplayNames;
		/// <summary>
		/// Display names of two or more characters, stored as strings.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		private ArrayList _multiLetterDisplayNames;
		protected ChemObject currentObject {
			get {
				// The cached object is dropped if it has since left the document, so callers never
				// see a deleted node.
				if( _currentObject!=null && !this.Editor.Molecule.HasChild(_currentObject))
					_currentObject=null;
				return _currentObject;
			}
			set {
				_currentObject=value;
			}
		}
		/// <summary>
		/// Same pruning as currentObject: a residue no longer in Editor.Molecule reads as null.
		/// </summary>
		protected Sgroup currentAbbrevToConnect {
			get {
				if( _currentAbbrevToConnect!=null && !this.Editor.Molecule.HasChild(_currentAbbrevToConnect))
					_currentAbbrevToConnect=null;
				return _currentAbbrevToConnect;
			}
			set {
				_currentAbbrevToConnect=value;
			}
		}
		/// <summary>
		/// Same pruning rule, applied to the residue before the cursor.
		/// </summary>
		protected Sgroup previousAbbrev {
			get {
				if( _previousAbbrev!=null && !this.Editor.Molecule.HasChild(_previousAbbrev))
					_previousAbbrev=null;
				return _previousAbbrev;
			}
			set {
				_previousAbbrev=value;
			}
		}
		/// <summary>
		/// KeyDown and KeyPressed type into the box only while this is true, apart from actions on
		/// selected residues.
		/// </summary>
		public bool Editing {
			get {
				return isEditing;
			}
			set {
				bool oldValue= isEditing;
				isEditing=value;
				// Only switching from off to on ends template delegation.
				if( !oldValue && isEditing)
					this.EndDelegate2TemplateTool();
			}
		}
		/// <summary>
		/// While true, mouse presses, releases and drags go to privateTemplateTool;
		/// StartDelegate2TemplateTool sets it and EndDelegate2TemplateTool clears it.
		/// </summary>
		public bool DelegatingToTemplateTool {
			get {
				return isDelegatingToTemplateTool;
			}
			set {
				isDelegatingToTemplateTool=value;
			}
		}
		/// <summary>
		/// The widget's "mode" attribute is parsed case-insensitively into Mode, so a name that is
		/// not an enum member makes Enum.Parse throw. A non-empty "path" attribute sets the static
		/// Sgroup.ConfigPath, which all instances share.
		/// </summary>
		public SequenceTool(GenericEditorModule editor,Widget w):base(editor,w)
		{
			string attrMode=w.GetAttributeValue("mode");
			if( attrMode!=null && attrMode.Length>0)
				this.SetMode((Mode)(Enum.Parse(typeof(Mode),attrMode,true)));

			string attrPath=w.GetAttributeValue("path");
			if( attrPath!=null && attrPath.Length>0)
				Sgroup.ConfigPath=attrPath;
			this.privateTemplateTool=new TemplateTool(editor,w);
		}
		internal Mode GetMode()
		{
			return mode;
		}
		internal void SetMode(Mode aMode)
		{
			mode=aMode;
		}
		/// <summary>
		/// Records only the toolbars that are visible now, hiding each one.
		/// </summary>
		private void HideTemplatesToolStrips()
		{
			// The list is reused and cleared, so a second call forgets the toolbars hidden by the
			// first.
			if( toolbars==null)
				toolbars=new List<ResizableToolbar>();
			else
				toolbars.Clear();
			// Only toolbars that were visible are stored, so ShowTemplatesToolStrips brings back
			// exactly those.
			foreach( ResizableToolbar toolbar in Editor.TemplatesToolStrips)
			{
				// need to remember 'visible' toolbars only. Other will stay intact
				if( toolbar.Visible)
				{
					toolbars.Add(toolbar);
					toolbar.Hide();
				}
			}
		}
		/// <summary>
		/// Shows each recorded toolbar that is still hidden; the list is kept, so calling it twice
		/// does nothing more.
		/// </summary>
		private void ShowTemplatesToolStrips()
		{
			if( toolbars!=null)
			{
				foreach( ResizableToolbar toolbar in toolbars)
				{
					if( !toolbar.Visible)
						toolbar.Show();
				}
			}
		}
		
		public override bool ReInit()
		{
			return base.ReInit();
		}

		/// <summary>
		/// True only when at least one one-letter display name was collected; a list with only
		/// multi-letter names gives false.
		/// </summary>
		public bool SequenceLoaded()
		{
			try
			{
				if( this._oneLetterDisplayNames!=null && this._oneLetterDisplayNames.Count>0)
					return true;
				else
					return false;
			}
			catch(System.Exception)
			{
				return false;
			}
			
		}/*SequenceLoaded()*/
		
		/// <summary>
		/// Runs Initialize(string) and lets its exceptions reach the caller. Unlike Init(), it does
		/// not switch the sequence view off first.
		/// </summary>
		public bool Init(string SequenceType)
		{
			try
			{
				return (Initialize(SequenceType));
			}
			catch(System.Exception excp)
			{
				throw excp;
			}
		}
		
		/// <summary>
		/// Turns sequence view off and refreshes before building; returns false when Initialize
		/// caught and logged an exception.
		/// </summary>
		public override bool Init()
		{
			this.Editor.Renderer.prefs.ShowSequenceView = false;
			this.Editor.Refresh();
			return(Initialize());
		}
		//the Initialize functions needed to be different b/w SequenceTools and SequenceEditorTools
		protected bool Initialize(string SequenceType)
		{
			bool bResult=true;
			try
			{
				// Order matters: DesignToolBar sets up the box and cursor,
				// UpdateStandardAbbreviations fills atcList, and CollectDisplayNames reads
				// atcList. The wait cursor is disposed by the using block even when an exception
				// propagates.
				using (new CWaitCursor())
				{
					DesignToolBar();
					this.UpdateStandardAbbreviations(SequenceType);
					CollectDisplayNames();	
				}
			}
			catch(Exception e)
			{
				bResult=false;
				throw e;
			}
			return bResult;
		}
		protected bool Initialize()
		{			
			bool bResult=true;

			try
			{
				// Same three steps as the overload with a sequence type, but the abbreviations
				// come from the default folders, errors are logged instead of thrown, and the
				// editor gets focus.
				using (new CWaitCursor())
				{
	
					DesignToolBar();

					// load list of standard abbreviations to be used
					UpdateStandardAbbreviations();
					CollectDisplayNames();	
					this.Editor.SetFocus();
				}
			}
			catch(Exception e)
			{
				Log.Error(e);
				bResult=false;
			}
			return bResult;
		}/*Initialize()*/
		private void DesignToolBar()
		{						
			// During an internal restart, editing state and the text box are kept.
			bool isRestarting=this.IsInternalClosing;
			// A fresh start clears the cursor and anchors and creates the text box once; it is
			// reused on later starts.
			if(!isRestarting)
			{
				if( this.textbox==null)
					textbox=new TempTextBox(this);
				this.dXdown=dYdown=0;
				this.dXdownStruct=dYdownStruct=0;
				currentAbbrevToConnect=null;
				currentColNum=0;
				currentObject=null;
				previousAbbrev=null;
				isEditing=false;

			}
			
			// Mode three forces the editor into three-letter mode before its value is recorded.
			if( IsModeThree)
				this.Editor.ThreeLetterMode=true;
			// The value saved here, after mode three has been applied, is what CleanUp puts back.
			bOldEditorThreeLetterModeVal=this.Editor.ThreeLetterMode;
			// With tabs on a fresh start, typing begins at once at a point from
			// GetPointInOpenQuadrant (2, 6 and 0.7 passed as given). Editing=true here ends any
			// delegation, because isEditing was just set false.
			if( this.Editor.HasTabs && !isRestarting)
			{
				theCanvas=this.Editor.Renderer;
				Point3d pointInQ=theCanvas.GetPointInOpenQuadrant(2,6,0.7);
				dXdown=pointInQ.x;
				dYdown=pointInQ.y;
				dXdownStruct=dXdown;
				dYdownStruct=dYdown;			
				Editing=true;
				currentAbbrevToConnect=null;
				currentColNum=0;
				currentObject=null;
				this.previousAbbrev=null;
				this.StartEditing();
				theCanvas.Refresh();
			}
		}/*DesignToolBar()*/

		/// <summary>
		/// Order: stop delegation and typing unless closing internally, refresh, restore
		/// three-letter mode, show hidden toolbars, then drop a pending sprout preview.
		/// </summary>
		public override void CleanUp()
		{
			// do work here to restore canvas to pick mode
			if( !IsInternalClosing)
			{
				this.EndDelegate2TemplateTool();
				this.EndEditing();
			}
			if( this.Editor.HasTabs)
				this.Editor.Renderer.Refresh();
			this.Editor.ThreeLetterMode=this.bOldEditorThreeLetterModeVal;
			ResetToolbar();
			UndoBondSprout();
		}

		public override bool MousePressed(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
		{
			// Every press first undoes a sprout preview left by '+'.
			UndoBondSprout();
			// A right click ends typing and returns false so the press is not consumed.
			if (e.Button == MouseButtons.Right) 
			{
				this.EndEditing();
				Editing=false;
				return false;
			}
			
			theCanvas = canvasObject.TheCanvas;			
			// While delegating, a click on a bond goes to the template tool with the canvas; any
			// other click goes to it with the object only when no residue was hit or the hit
			// residue can sprout. Clicks on residues that cannot sprout fall through to the normal
			// handling below.
			if( DelegatingToTemplateTool && this.privateTemplateTool!=null)
			{
				Bond pickedBondTest = canvasObject.GetRenderedBond();				
				if( ( pickedBondTest != null ) )
				{
					return privateTemplateTool.MousePressed(e, this.theCanvas);
				}
				else if( this.privateTemplateTool!=null)
				{
					SequenceUnit seqU=canvasObject.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
					if(seqU==null)
					{
						Sgroup sg=canvasObject.GetRenderedOfType(typeof(Sgroup)) as Sgroup;
						if(sg!=null)
							seqU=sg.RelatedSeqUnit;
					}
					// sprout is allowed only from a residue with full attachment point info
					if( (seqU==null || seqU.RelatedAbbrev!=null && seqU.RelatedAbbrev.SequenceCanBeSpouted()))
						return(privateTemplateTool.MousePressed( e, canvasObject));
				}
			}
			// A click on a sequence bond puts the cursor between the two residues it joins and
			// moves the box to the bond midpoint.
			Bond pickedBond=canvasObject.GetRenderedBond();
				
			if( ( pickedBond != null ) && pickedBond.IsSequenceBond())
			{
				currentObject=pickedBond;
				currentAbbrevToConnect=GetAbbrevAfter(pickedBond);
				// Column is one less than the following residue's, since the cursor sits before
				// it.
				currentColNum=GetColNum(currentAbbrevToConnect)-1;
				previousAbbrev=GetAbbrevBefore(pickedBond);
				// Reversed-direction sequences cannot be edited, so the cursor is set but typing
				// is not started.
				if( Sgroup.IsReverseDirectionalSequence(this.currentAbbrevToConnect))
				{
					WarnEditingReversed();
					return false;
				}
				dXdown = pickedBond.MidPoint().x;
				dYdown = pickedBond.MidPoint().y;
				dXdownStruct = dXdown;
				dYdownStruct = dYdown;			
				Editing=true;
				return false;
			}
			Atom pickedAtom=canvasObject.GetRenderedAtom();
			Sgroup pickedSgroup= canvasObject.GetRenderedSgroup();
			Fragment pickedFragment=canvasObject.GetRenderedFragment();
			// A click on an atom or an Sgroup ends typing and clears the cursor; the press point
			// is still recorded below.
			if( pickedAtom != null || pickedSgroup != null)
			{
				currentAbbrevToConnect=null;
				currentColNum=0;
				currentObject=null;				
				this.previousAbbrev=null;
				EndEditing();
				Editing=false;
			}
			else if( pickedFragment != null)
			{
				// A click near an existing residue ends typing; a click on open space in a
				// fragment starts it.
				if(this.AbbreviationExistsWithin(this.Editor.Renderer.Molecule,new Point3d(theCanvas.objectx(e.X),theCanvas.objecty(e.Y)),this.Editor.Renderer.ObjectLength))
				{
					Editing=false;
				}
				else
				{
					Editing=true;
				}

				theCanvas = TheCanvas;
				currentAbbrevToConnect=null;
				currentColNum=0;
				currentObject=null;
				this.previousAbbrev=null;
			}
			// The press point in object coordinates becomes the new anchor for both the box and
			// the structure, on every path that reaches here.
			if( theCanvas!=null && e!=null)
			{
				dXdown = theCanvas.objectx(e.X);
				dYdown = theCanvas.objecty(e.Y);
				dXdownStruct = dXdown;
				dYdownStruct = dYdown;			
			}
			return false;
		}/*MousePressed()*/

		/// <summary>
		/// Prefers the residue of a clicked sequence unit, then a clicked Sgroup; either must be
		/// able to sprout, otherwise null.
		/// </summary>
		private Sgroup FindAbbreviationPressed(CanvasObject canvasObject)
		{
			Sgroup sgp=null;
			SequenceUnit seqU=canvasObject.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
			if( seqU!=null && seqU.RelatedAbbrev!=null && seqU.RelatedAbbrev.SequenceCanBeSpouted())
				return (seqU.RelatedAbbrev);
			sgp = canvasObject.GetRenderedSgroup();
			if( sgp!=null && sgp.SequenceCanBeSpouted())
				return sgp;
			return null;
		}
		
		/// <summary>
		/// True when any SUP Sgroup's data point is strictly closer than distance. For example,
		/// with distance 1.0 a residue 0.6 away returns true and one exactly 1.0 away does not.
		/// </summary>
		private bool AbbreviationExistsWithin(Molecule mol,Point3d p,double distance)
		{
			ArrayList sgroups=mol.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
			if( sgroups!=null)
			{
				foreach( Sgroup sg in sgroups)
				{
					if( sg.Type.Equals("SUP"))
					{
						if( p.Distance(sg.DataCoord)<distance)
							return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Finds the residue the bond enters through its first attachment point: that point's
		/// attachment atom and its second atom must both be on the bond. A bond into a leaving
		/// group is matched by the LGRP fallback; null for a null bond or no match.
		/// </summary>
		private Sgroup GetAbbrevAfter(Bond seqBond)
		{
			if( seqBond==null)
				return null;
			ArrayList parentSgroups=seqBond.GetParentsOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
			if( parentSgroups!=null)
			{
				foreach( Sgroup s in parentSgroups)
				{
					if( "SUP".Equals(s.Type))
					{
						// Attachment point 1 is the residue's entry side, so the residue owning it
						// lies after the bond.
						AttachmentPointSgroup at=s.GetNthAttachSgroup(1);
						if( at!=null && at.AtomCount>1)
						{
							Atom second=(Atom)at.Atoms[1];
							if( seqBond.HasChild(at.AttachmentAtom) && seqBond.HasChild(second))
								return s;
						}
					}
				}
				// check leaving group
				foreach( Sgroup s in parentSgroups)
				{
					if( "LGRP".Equals(s.SuperatomClass))
						return s;
				}
			}
			return null;
		}
		/// <summary>
		/// Mirror of GetAbbrevAfter using attachment point 2, the exit side, so it returns the
		/// residue before the bond.
		/// </summary>
		protected Sgroup GetAbbrevBefore(Bond seqBond)
		{
			if( seqBond==null)
				return null;
			ArrayList parentSgroups=seqBond.GetParentsOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
			if( parentSgroups!=null)
			{
				foreach( Sgroup s in parentSgroups)
				{
					if( "SUP".Equals(s.Type))
					{
						AttachmentPointSgroup at=s.GetNthAttachSgroup(2);
						if( at!=null && at.AtomCount>1)
						{
							Atom second=(Atom)at.Atoms[1];
							if( seqBond.HasChild(at.AttachmentAtom) && seqBond.HasChild(second))
								return s;
						}
					}
				}
				// check leaving group
				foreach( Sgroup s in parentSgroups)
				{
					if( "LGRP".Equals(s.SuperatomClass))
						return s;
				}
			}
			return null;
		}

		/// <summary>
		/// A press on empty canvas. Unlike the object overload, a right click here returns true.
		/// </summary>
		public override bool MousePressed(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			UndoBondSprout();
			
			// Right click ends typing, as in the object overload.
			if (e.Button == MouseButtons.Right) 
			{
				this.EndEditing();
				Editing=false;
				return true;
			}
			
			dXdown = canvas.objectx(e.X);
			dYdown = canvas.objecty(e.Y);
			dXdownStruct = dXdown;
			dYdownStruct = dYdown;			
			
			// Clicking empty canvas starts a new chain unless a non-linker template is waiting to
			// be placed.
			if( !this.DelegatingToTemplateTool || this.privateTemplateTool==null || privateTemplateTool.templateMolecule.IsSequenceLinker())
			{
				Editing=true;
				theCanvas = canvas;

				currentAbbrevToConnect=null;
				currentObject=null;
				previousAbbrev=null;
				currentColNum=0;
			}

			return false;
		}/*MousePressed()*/
		
		/// <summary>
		/// Only the delegating path is handled here; otherwise the canvas overload restarts typing.
		/// </summary>
		public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
		{
			if( DelegatingToTemplateTool && privateTemplateTool!=null)
			{
				if( e.Button == MouseButtons.Right) 
					return false;
				// Handles the first click of a linker template; other template placements continue
				// further down.
				SequenceUnit seqU=canvasObject.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;

				// The first click with a linker template records the first residue;
				// AddLinkerToStructure finishes the link.
				if( privateTemplateTool.templateMolecule.IsSequenceLinker())
				{
					// A sequence unit without a free attachment point cancels the link attempt.
					if( seqU !=null)
					{
						if(seqU.RelatedAbbrev==null || !seqU.RelatedAbbrev.SequenceCanBeSpouted())
						{
							MessageBox.Show(this.Editor.Integrator as Form,"There is no available attachment point to link", "Linking failed", MessageBoxButtons.OK,MessageBoxIcon.None);
							if( this.AddingLinker)
								this.AddingLinker=false;
							return false;
						}
					
					}
					Sgroup sg=canvasObject.GetRenderedSgroup();
					if( sg!=null && !sg.SequenceCanBeSpouted()) 
					{
						MessageBox.Show(this.Editor.Integrator as Form,"There is no available attachment point to link", "Linking failed", MessageBoxButtons.OK,MessageBoxIcon.None);
						if( this.AddingLinker)
							this.AddingLinker=false;
						return false;
					}
					if( sg==null && seqU!=null && seqU.RelatedAbbrev!=null)
						sg=seqU.RelatedAbbrev;
					// On the first click the linker is copied, the residue recorded and a
					// rubber-band preview drawn. If a link is already under way, or nothing
					// residue-like was hit, control falls through and the linking state is cleared
					// below.
					if( sg!=null) 
					{
						if( !this.AddingLinker)
						{
							this.AddingLinker=true;
							this.LinkerMolecule=privateTemplateTool.templateMolecule.Copy;
							this.FirstResidueToLink=sg;
							AddLinkerAtFirst(sg,privateTemplateTool.templateMolecule,canvasObject);						
							return true;
						}
					}
				}
				// Clears all linking state before treating the click as an ordinary template
				// placement.
				this.AddingLinker=false;
				if( LinkerMolecule!=null)
				{
					LinkerMolecule.RemoveAllChildren();
					LinkerMolecule=null;
				}
				this.FirstResidueToLink=null;
				if( this.TemporaryMoleculeDuringLinking!=null)
				{
					this.TemporaryMoleculeDuringLinking.DestroyAllChildren();
					TemporaryMoleculeDuringLinking=null;
				}
				// A hit Sgroup stands in for its sequence unit.
				if( seqU==null)
				{
					
					Sgroup sg=canvasObject.GetRenderedOfType(typeof(Sgroup)) as Sgroup;
					if( sg!=null)
						seqU=sg.RelatedSeqUnit;
				}
				// Placement is refused on a residue that cannot sprout.
				if( (seqU!=null && (seqU.RelatedAbbrev==null || !seqU.RelatedAbbrev.SequenceCanBeSpouted() )))
					return false;
				bool bResult=privateTemplateTool.MouseReleased(e,canvasObject);
				if( bResult)
				{
					// The template add is reopened so the modification note on the sequence unit
					// goes into the same undo step.
					this.Editor.ReOpenUndoBlock("added Template");
					if( seqU!=null)
					{
						seqU.SetModified();
						// Descriptions accumulate with " / ". For example, description "A" and
						// template name "B" give "A / B".
						if( seqU.ModificationDescription.Length>0)
							seqU.ModificationDescription+=" / "+privateTemplateTool.templateMolecule.Name;
						else
							seqU.ModificationDescription=privateTemplateTool.templateMolecule.Name;
					}
					this.Editor.EndUndoBlock();
				}
				return bResult;
			}
			// Not delegating: the canvas overload restarts typing at the current anchor.
			return MouseReleased(e,canvasObject.TheCanvas);
		}
		
		/// <summary>
		/// Ends delegation after one release, so the next key goes back to typing.
		/// </summary>
		public override bool MouseReleased(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			if( DelegatingToTemplateTool && privateTemplateTool!=null)
			{
				// While delegating, a right release goes to the editor's menu tool.
				if( e.Button == MouseButtons.Right) 
					return this.Editor.Control.MenuTool.MouseReleased(e,canvas);
				// A linker is not placed by a release on empty canvas; bResult stays false.
				bool bResult=false;
				if( !privateTemplateTool.templateMolecule.IsSequenceLinker())
					bResult=privateTemplateTool.MouseReleased(e,canvas);
				
				
				// Delegation lasts for one placement; then typing resumes.
				EndDelegate2TemplateTool();
				Editing=true;
				this.StartEditing();
				return bResult;
			}
			// Without delegation, each release reopens the text box at the current anchor and
			// reports handled.
			this.StartEditing();
			return true;
		}/*MouseReleased()*/

		/// <summary>
		/// Drags are forwarded only while delegating; right drags and other drags return false. The
		/// object overload below follows the same rule.
		/// </summary>
		public override bool MouseDragged(MouseEventArgs e, Canvas d)
		{
			if( e.Button == MouseButtons.Right) 
				return false;
			if( DelegatingToTemplateTool && this.privateTemplateTool!=null)
				return (privateTemplateTool.MouseDragged(e,d));
			else 
				return false;
		}
		public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
		{
			if( e.Button == MouseButtons.Right) 
				return false;
			if( DelegatingToTemplateTool && this.privateTemplateTool!=null)
				return (privateTemplateTool.MouseDragged(e,o));
			else 
				return false;
		}
		public override bool KeyDown(KeyEventArgs e, Canvas canvas)
		{
			// Computed for the current target; it is recomputed after each cursor move below.
			bool bLastTypedResidueIsReverse=Sgroup.IsReverseDirectionalSequence(this.currentAbbrevToConnect);
			if( this.Editing)
			{
				theCanvas=canvas;
				// Backspace: with text, the last character is removed and the box redrawn; with an
				// empty box, the residue before the cursor may be removed. It reports handled in
				// both cases.
				if (e.KeyData.Equals(Keys.Back)) 
				{// backspace
					if( bLastTypedResidueIsReverse)
					{
						WarnEditingReversed();
						return false;
					}
					if( textbox.Text.Length<=0)
					{
						// Backspace on an empty box deletes the residue before the cursor, but
						// only when the ID order shows it is really upstream.
						if( previousAbbrev!=null && this.previousAbbrev.IsSequenceAbbreviation()&& ( this.previousAbbrev.SequenceID<=0 || this.currentAbbrevToConnect==null || this.currentAbbrevToConnect.SequenceID<=0 ||  this.previousAbbrev.SequenceID<this.currentAbbrevToConnect.SequenceID))
							RemoveChain(previousAbbrev,true);
					}
					else
					{
						textbox.Text=textbox.Text.Substring(0,textbox.Text.Length-1);
						textbox.Draw(this.Editor.Renderer,dXdown,dYdown,Editor.Renderer.Preferences.LabelHeight);
					}
					this.Editor.Renderer.Refresh();				
					return true;
				}
				else if (e.KeyData.Equals(Keys.Delete)) 
				{
					// Delete removes the residue after the cursor and does not reopen its text;
					// with no target it falls through and returns false.
					if( currentAbbrevToConnect!=null)
					{
						this.RemoveChain(currentAbbrevToConnect,false);
						return true;
					}
				}
				else if( e.KeyData.Equals(Keys.Left)) 
				{
					// Left moves one residue back: the residue before the current bond becomes the
					// target, the bond in front of it becomes currentObject, and its predecessor
					// becomes previousAbbrev. The local previousAbbrev hides the property, which
					// is written through this.
					if( currentAbbrevToConnect!=null && currentObject!=null && currentObject is Bond)
					{
						Sgroup previousAbbrev=GetAbbrevBefore(currentObject as Bond);
						if( previousAbbrev!=null)
						{
							Bond bondPrevious=GetBondPrevious(previousAbbrev);
							if( bondPrevious!=null)
							{
								currentObject=bondPrevious;
								currentAbbrevToConnect=previousAbbrev;
								currentColNum=GetColNum(currentAbbrevToConnect);								
								this.previousAbbrev=previousAbbrev.GetAbbrevPrevious();
								bLastTypedResidueIsReverse=Sgroup.IsReverseDirectionalSequence(this.currentAbbrevToConnect);
								if( bLastTypedResidueIsReverse)
								{
									WarnEditingReversed();
									return false;
								}
								StartEditing();
								return true;
							}
						}
					}
				}
				else if( e.KeyData.Equals(Keys.Right)) 
				{
					// Right needs three lookups to succeed (next residue, its outgoing bond, the
					// residue after that), so at the chain end nothing moves.
					if( currentAbbrevToConnect!=null && currentObject!=null && currentObject is Bond)
					{
						Sgroup nextSgroup=GetAbbrevAfter(currentObject as Bond);
						if( nextSgroup!=null)
						{
							Bond bondNext=GetBondNext(nextSgroup);
							if( bondNext!=null)
							{
								Sgroup nextAbbrev=GetAbbrevAfter(bondNext);
								if( nextAbbrev!=null)
								{
									currentObject=bondNext;
									currentAbbrevToConnect=nextAbbrev;
									currentColNum=GetColNum(currentAbbrevToConnect);
									this.previousAbbrev=nextAbbrev.GetAbbrevPrevious();
									bLastTypedResidueIsReverse=Sgroup.IsReverseDirectionalSequence(this.currentAbbrevToConnect);
									if( bLastTypedResidueIsReverse)
									{
										WarnEditingReversed();
										return false;
									}
									StartEditing();
									return true;
								}
							}
						}
					}
				}
				else if( (textbox==null || textbox.Text.Length<=0) && ( e.KeyData.Equals(Keys.Enter) || e.KeyData.Equals(Keys.Return))) 
				{
					// Enter on an empty box moves typing to a new row; the method then returns
					// false.
					if( bLastTypedResidueIsReverse)
					{
						WarnEditingReversed();
						return false;
					}
					this.MoveEditToNextLine();
				}
			}
			else
			{
				// Not typing: keys act on selected residues. Backspace removes all of them,
				// checking direction on the first only; Left and Right act only with exactly one
				// selected.
				ArrayList selectedResidues=this.GetSelectedResidue(canvas);
				if( selectedResidues!=null)
				{
					if( e.KeyData.Equals(Keys.Back)) 
					{
						bLastTypedResidueIsReverse=selectedResidues.Count>0 && Sgroup.IsReverseDirectionalSequence(selectedResidues[0] as Sgroup);
						if( bLastTypedResidueIsReverse)
						{
							WarnEditingReversed();
							return false;
						}
						this.RemoveChain(selectedResidues);
					}
					else if(selectedResidues.Count==1)
					{
						if( e.KeyData.Equals(Keys.Left))
						{
							// Left places the cursor in front of the selected residue: the bond
							// into it becomes currentObject.
							Sgroup previousSgroup=selectedResidues[0] as Sgroup;
							if( previousSgroup!=null)
							{
								Bond bondPrevious=GetBondPrevious(previousSgroup);
								if( bondPrevious!=null)
								{
									currentObject=bondPrevious;
									currentAbbrevToConnect=previousSgroup;
									currentColNum=GetColNum(currentAbbrevToConnect);								
									this.previousAbbrev=previousSgroup.GetAbbrevPrevious();
									bLastTypedResidueIsReverse=Sgroup.IsReverseDirectionalSequence(this.currentAbbrevToConnect);
									if( bLastTypedResidueIsReverse)
									{
										WarnEditingReversed();
										return false;
									}
									// In sequence view the box position comes from the sequence
									// unit's layout, with layout sizes read from the
									// SequenceEditorTool subclass; only the box anchor changes
									// there, not the structure anchor.
									if( this.Editor.Renderer.prefs.ShowSequenceView)
									{
										SequenceUnit seqU=previousSgroup.RelatedSeqUnit;
										if(seqU!=null)
										{
											Point3d seqUnitPos=this.Editor.Renderer.GetSequenceUnitPosition(seqU,seqU.Sequence,(this as SequenceEditorTool).textWidth,(this as SequenceEditorTool).spacing,(this as SequenceEditorTool).blockSpacing,(this as SequenceEditorTool).lineSpacing);
											this.dXdown=seqUnitPos.x+(this as SequenceEditorTool).spacing;
											this.dYdown=seqUnitPos.y+(this as SequenceEditorTool).textWidth*0.8;
										}
									}
									else
									{
										this.dXdown = (this.currentObject as Bond).MidPoint().x;
										this.dYdown = (this.currentObject as Bond).MidPoint().y;
										this.dXdownStruct = this.dXdown;
										this.dYdownStruct = this.dYdown;					
									}
									// The selection is cleared so further keys go to the text box.
									this.Editor.UnselectAll();
									this.Editing=true;
									StartEditing();
									return true;
								}
							}
						}
						else if( e.KeyData.Equals(Keys.Right)) 
						{
							// Right places the cursor after the selected residue, in front of the
							// residue that follows it.
							Sgroup nextSgroup=selectedResidues[0] as Sgroup;
							if( nextSgroup!=null)
							{
								Bond bondNext=GetBondNext(nextSgroup);
								if( bondNext!=null)
								{
									Sgroup nextAbbrev=GetAbbrevAfter(bondNext);
									if( nextAbbrev!=null)
									{
										currentObject=bondNext;
										currentAbbrevToConnect=nextAbbrev;
										currentColNum=GetColNum(currentAbbrevToConnect);								
										this.previousAbbrev=nextAbbrev.GetAbbrevPrevious();
										bLastTypedResidueIsReverse=Sgroup.IsReverseDirectionalSequence(this.currentAbbrevToConnect);
										if( bLastTypedResidueIsReverse)
										{
											WarnEditingReversed();
											return false;
										}
										if( this.Editor.Renderer.prefs.ShowSequenceView)
										{
											SequenceUnit seqU=nextAbbrev.RelatedSeqUnit;
											if(seqU!=null)
											{
												Point3d seqUnitPos=this.Editor.Renderer.GetSequenceUnitPosition(seqU,seqU.Sequence,(this as SequenceEditorTool).textWidth,(this as SequenceEditorTool).spacing,(this as SequenceEditorTool).blockSpacing,(this as SequenceEditorTool).lineSpacing);
												this.dXdown=seqUnitPos.x+(this as SequenceEditorTool).spacing;
												this.dYdown=seqUnitPos.y+(this as SequenceEditorTool).textWidth*0.8;
											}
										}
										else
										{
											this.dXdown = (this.currentObject as Bond).MidPoint().x;
											this.dYdown = (this.currentObject as Bond).MidPoint().y;
											this.dXdownStruct = this.dXdown;
											this.dYdownStruct = this.dYdown;					
										}
										this.Editor.UnselectAll();
										this.Editing=true;
										StartEditing();
										return true;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}/*KeyDown()*/

		public override bool KeyPressed(KeyPressEventArgs e, Canvas canvas)
		{
			ArrayList selSequence=GetSelectedResidue(canvas);
			// Typing works while editing or while residues are selected.
			if( selSequence!=null || this.Editing)
			{
				// Only '!' to '~' are taken, so space and control characters are left to other
				// handlers.
				if( e.KeyChar>='!' && e.KeyChar<='~')
				{
					// printable ASCII (letters/numbers/sprout key)
					char a=e.KeyChar;
					theCanvas=canvas;
					// '+' with residues selected and no typed text sprouts bonds instead of adding
					// a letter.
					if( e.KeyChar=='+' && selSequence!=null && this.textbox.Text.Length<=0)
					{
						ArrayList result=this.SproutBondFromResidue(selSequence);
						if( result==null ||result.Count<=0)
						{
							MessageBox.Show(this.Editor.Integrator as Form,"You cannot sprout a structure from this abbreviation.\nIt does not have open attachment point.", "Sprout Failed", MessageBoxButtons.OK, MessageBoxIcon.None);
							return false;
						}
						this.isSprouting=true;
						this.Editor.Renderer.Refresh();
						return true;
					}
					
					// else adding letter
					textbox.Text=textbox.Text+char.ToString(a);
					// A sprouted atom is current, so the text names a protecting group for it.
					if( this.currentObject is Atom)
					{
						ReplaceSelectedAtomWithTemplate(textbox.Text);
						this.Editor.Renderer.Refresh();
					}
					else if( selSequence==null )
					{
						// When the column reaches the wrap size, the next residue starts on a new
						// row.
						if( this.Editor.Renderer.prefs.SequenceGroupWrapSize>0 && currentColNum>=this.Editor.Renderer.prefs.SequenceGroupWrapSize)
							this.MoveEditToNextLine();
						this.CreateChain(textbox.Text);
						this.Editor.Renderer.Refresh();
					}
					else
					{
						// Setting Editing may end delegation through the setter.
						if( !Editing)
							Editing=true;
						if( this.currentAbbrevToConnect==null && selSequence.Count>0)
							currentAbbrevToConnect =selSequence[0] as Sgroup;
						ReplaceChain(selSequence,textbox.Text);

					}
					return true;
				}
			}
			return false;
		}/*KeyPressed()*/

		/// <summary>
		/// Shown wherever an edit would touch a reversed-direction residue.
		/// </summary>
		protected void WarnEditingReversed()
		{
			MessageBox.Show(this.Editor.Integrator as Form,"Editing is disabled in sequence with reversed direction. Please change direction before try editing.", "Editing Disabled", MessageBoxButtons.OK, MessageBoxIcon.None);
		}
		/// <summary>
		/// Both object overloads run the canvas versions with the object's canvas.
		/// </summary>
		public override bool KeyPressed(KeyPressEventArgs e, CanvasObject canvasObject)
		{
			return (this.KeyPressed(e,canvasObject.TheCanvas));
		}/*KeyPressed()*/
		public override bool KeyDown(KeyEventArgs e, CanvasObject canvasObject)
		{
			return (this.KeyDown(e,canvasObject.TheCanvas));
		}/*KeyDown()*/
		
		/// <summary>
		/// Control.ModifierKeys reads the current modifier state; without Control, entering an
		/// unselected fragment turns highlighting off before the base handling.
		/// </summary>
		public override bool ObjectEntered(System.Windows.Forms.MouseEventArgs e, CALSARIX.Draw.Rendering.CanvasObject canvasObject)
		{
			if( canvasObject!=null && (Control.ModifierKeys&Keys.Control)==0 && canvasObject.GetRenderedFragment()!=null && !canvasObject.Selected)
				this.Highlighting=false;
			return(base.ObjectEntered(e,canvasObject));
		}

		/// <summary>
		/// The prefix test depends on the "sprout bond" undo block name used in
		/// SproutBondFromResidue; renaming one without the other stops the preview from being
		/// rolled back.
		/// </summary>
		private void UndoBondSprout()
		{
			if( this.Editor.UndoManager!=null)
			{
				string undoPresString=this.Editor.UndoManager.UndoPresentationName;
				// A previewed sprout bond is undone again on the next action, but only while it is
				// the top undo entry.
				if( isSprouting && undoPresString.StartsWith("Undo sprout bond") && this.Editor.UndoManager.CanUndo)
				{
					this.Editor.UndoManager.Undo();
					this.Editor.Renderer.Refresh();
					isSprouting=false;
				}
			}
		}
		/// <summary>
		/// Sprouts one bond per selected residue in a single undo block. The bond end outside the
		/// residue becomes currentObject and is selected, so the last new atom is current
		/// afterwards. When nothing sprouts the block is aborted and an empty list returned; null
		/// input gives null.
		/// </summary>
		private ArrayList SproutBondFromResidue(ArrayList selectedResidues)
		{
			if( selectedResidues!=null)
			{
				this.Editor.BeginUndoBlock("sprout bond");
				Bond newBond=null;
				ArrayList arrAtoms=new ArrayList();
				foreach( Sgroup sg in selectedResidues)
				{
					// 6 is handed to SproutBond as given.
					newBond=sg.SproutBond(this.Editor.Molecule,6);
					if( newBond!=null)
					{
						// The atom not owned by the residue is the free end that typed text will
						// replace.
						if( sg.HasChild(newBond.GetAtom(0)))
							this.currentObject=newBond.GetAtom(1);
						else
							this.currentObject=newBond.GetAtom(0);
						arrAtoms.Add(currentObject);
					}				
				}
				if( arrAtoms.Count<=0)
				{
					this.Editor.AbortUndoBlock();
					return arrAtoms;
				}
				this.Editor.Renderer.Refresh();
				foreach( Atom a in arrAtoms)
					this.Editor.SelectObject(a);
				
				Editing=true;
				StartEditing();
				this.Editor.EndUndoBlock();
				return arrAtoms;
			}
			return null;
		}/*SproutBondFromResidue()*/
		
		/// <summary>
		/// Before a sequence bond is deleted, the leaving groups of the residues it joins are put
		/// back and any cross-link record between them is destroyed; sgroupToDelete is skipped
		/// because it is being removed.
		/// </summary>
		public void RemoveSequenceBond(Bond deleteBond, Sgroup sgroupToDelete)
		{
			// Collects SUP residues with a non-empty superatom class other than LGRP that own the
			// bond.
			ArrayList parentSgroups=deleteBond.GetParentsOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
			ArrayList residuesToCheck=null;
			bool bIsCrossSequenceBond=Sgroup.IsCrossSequenceBond(deleteBond);
			if( parentSgroups!=null)
			{
				//---------------------------
				// 1. get list of abbrev
				//
				foreach( CALSARIX.Draw.Chemistry.Sgroup s in parentSgroups)
				{
					if("SUP".Equals(s.Type))
					{
						string senseClass=s.SuperatomClass;
						if( senseClass!=null && senseClass.Length>0 && !senseClass.Equals("LGRP"))
						{
							if( residuesToCheck==null)
								residuesToCheck=new ArrayList(parentSgroups.Count);
							residuesToCheck.Add(s);
						}
					}
				}
				//--------------------------------------------
				// 1'. if deleting bond is a cross sequence bond, remove it from those residues
				//      because they may need to be free of bonds.
				if(bIsCrossSequenceBond)
				{
					// Cross-link bonds are detached from both residues before their leaving groups
					// are restored.
					for( int i=residuesToCheck.Count-1; i>=0; i--)
						(residuesToCheck[i] as Sgroup).RemoveChild(deleteBond);
				}
			}
			if( residuesToCheck!=null &&bIsCrossSequenceBond)
			{
				// A leaving group is restored only on an attachment point whose attachment atom
				// and second atom are both on the deleted bond; the offset is LabelHeight times
				// the sequence bond length.
				foreach( Sgroup residue in residuesToCheck)
				{
					if( residue!=sgroupToDelete)
					{
						//--------------------------------------------
						//2. clean-up attach-point's bond
						ArrayList attachPoints=residue.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
						if( attachPoints!=null)
						{
							foreach( AttachmentPointSgroup ap in attachPoints)
							{
								//3. for each attach point, get leaving-atom
								Atom aAtom=ap.AttachmentAtom;
								if( ap.AtomCount>1)
								{
									Atom lAtom=(Atom)ap.Atoms[1];
									if( aAtom.HasParent(deleteBond) && lAtom.HasParent(deleteBond))
									{
										//- have both attachment atom and leaving atom
										//- stop using leave-group 
										SequenceSupport.RestoreLeavingGroup(residue,ap,aAtom,this.Editor,null,this.Editor.Renderer.Preferences.LabelHeight*this.GetSequenceBondLength());	
									}
								}
							}						
						}
					}
				}
			}
			
			if( bIsCrossSequenceBond || Sgroup.IsWrappingSequenceBond(deleteBond,0,0) || Sgroup.IsSequenceBondBetweenOtherSequence(deleteBond))
			{
				// A cross-link joins exactly two residues; the Disulfide record naming both of
				// them is destroyed, and a crosslink flag is cleared on each residue that is not
				// being deleted.
				if( residuesToCheck!=null && residuesToCheck.Count==2)
				{
					Sgroup abbrev1=residuesToCheck[0] as Sgroup;
					Sgroup abbrev2=residuesToCheck[1] as Sgroup;
					if( abbrev1.RelatedSeqUnit!=null && abbrev2.RelatedSeqUnit!=null)
					{
						// Records are taken from the first unit's parents and matched by Start or
						// Stop against the second unit; the backward loop allows Destroy while
						// iterating, and only the first match is handled.
						ArrayList disulfides=abbrev1.RelatedSeqUnit.GetParentsOfType(CALSARIX.Draw.Chemistry.Disulfide.OTYPE);
						if( disulfides!=null)
						{
							for(int i=disulfides.Count-1; i>=0; i--)
							{
								Disulfide complexRecord=disulfides[i] as Disulfide;
								if( complexRecord.Start==abbrev2.RelatedSeqUnit || complexRecord.Stop==abbrev2.RelatedSeqUnit)
								{
									complexRecord.Destroy();
									if( abbrev1!=sgroupToDelete)
										abbrev1.RelatedSeqUnit.RemoveCrosslink();
									if( abbrev2!=sgroupToDelete)
										abbrev2.RelatedSeqUnit.RemoveCrosslink();									
									break;
								}
							}
						}
					}
				}
			}
			// Restoration for every kind of sequence bond, with the same atom test as above.
			if( residuesToCheck!=null)
			{
				foreach( Sgroup residue in residuesToCheck)
				{
					if( residue!=sgroupToDelete)
					{
						ArrayList attachPoints=residue.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
						if( attachPoints!=null)
						{
							foreach( AttachmentPointSgroup ap in attachPoints)
							{
								//3. for each attach point, get attach atom
								Atom aAtom=ap.AttachmentAtom;
								if( ap.AtomCount>1)
								{
									Atom lAtom=(Atom)ap.Atoms[1];
									if( aAtom.HasParent(deleteBond) && lAtom.HasParent(deleteBond))
									{
										//- have both attachment atom and leaving atom
										//- stop using leave-group 
										SequenceSupport.RestoreLeavingGroup(residue,ap,aAtom,this.Editor,null,this.Editor.Renderer.Preferences.LabelHeight*this.GetSequenceBondLength());	
									}
								}
							}						
						}
					}
				}
			}
		}/*RemoveSequenceBond()*/

		/// <summary>
		/// Rejoins the neighbours of a residue that is being deleted and closes the gap in the
		/// layout; nothing happens when either neighbour is missing.
		/// </summary>
		public void RestoreSequenceAfterDelete(Sgroup abbrevToDelete)
		{
			Sgroup previousAbrev=abbrevToDelete.GetAbbrevPrevious();
			Sgroup nextAbrev=abbrevToDelete.GetAbbrevAfter();
			if( previousAbrev==null || nextAbrev==null)
				return;
			// Two leaving groups on either side mean the gap is just end caps, which are removed.
			if( previousAbrev.SuperatomClass=="LGRP" && nextAbrev.SuperatomClass=="LGRP")
			{
				previousAbrev.Destroy();
				nextAbrev.Destroy();
				return;
			}
			// Second or right attachment atom of the residue before, first or left one of the
			// residue after; a bond between them replaces the deleted residue.
			Atom lastAtom=previousAbrev.GetSecondAttachPoint();
			if( lastAtom==null)
				lastAtom=previousAbrev.GetRightAttachPoint();
			Atom firstAtom=nextAbrev.GetFirstAttachPoint();
			if( firstAtom==null)
				firstAtom=nextAbrev.GetLeftAttachPoint();
			if( lastAtom!=null && firstAtom!=null)	
			{
				// After the new bond, each end's attachment point swaps its leaving atom from the
				// deleted residue for the atom at the other end.
				Bond newBond=Edit.AddBond(this.Editor.Molecule,lastAtom,firstAtom,Bond.BondTypeEnum.SINGLE);
				ReplaceLeavingAtom(lastAtom,firstAtom,abbrevToDelete);
				ReplaceLeavingAtom(firstAtom,lastAtom,abbrevToDelete);
				previousAbrev.UpdateConnectingBond();
				nextAbrev.UpdateConnectingBond();

				double bondLength=this.GetSequenceBondLength();
 				// Not the first residue: the chain is pulled back from its last item toward the
 				// gap.
 				if( nextAbrev.RelatedSeqUnit!=null && nextAbrev.RelatedSeqUnit.SequenceIndex>0)
 				{
 					Fragment fragOfAbbrev=nextAbrev.GetParent(Fragment.OTYPE) as Fragment;
 					if( fragOfAbbrev!=null)
 					{
 						Sgroup lastSeq=fragOfAbbrev.GetLastSeqence();
 						if( lastSeq!=null)
 						{
 							
 							// The last sequence item's neighbour starts the backward walk that
 							// closes the gap.
 							Sgroup prevSeq=(lastSeq.GetAbbrevPrevious().RelatedSeqUnit!=null)?lastSeq.GetAbbrevPrevious():lastSeq.GetAbbrevAfter();
 							// Walk state: seq2Shift is moved onto prevSeq's place each pass, and
 							// comparingSeq (the previous neighbour in a reversed sequence, the
 							// next one otherwise) ends the walk.
 							Sgroup seq2Shift=lastSeq;
 							Sgroup comparingSeq=Sgroup.IsReverseDirectionalSequence(seq2Shift)?previousAbrev:nextAbrev;
							while( prevSeq!=null && seq2Shift!=comparingSeq && prevSeq!=seq2Shift)
							{
								// Positions use centres, or the facing attachment atom of an
								// expanded residue.
								Point3d pos1=prevSeq.GetCenterPosition();
 								if( prevSeq.ExpandedFlag)
 								{
 									Atom abbrevAtom=(seq2Shift.GetAbbrevAfter()==prevSeq)?prevSeq.GetFirstAttachPoint():prevSeq.GetSecondAttachPoint();
 									if( abbrevAtom!=null)
 										pos1=abbrevAtom.Xyz;
 								}
 								Point3d pos2=seq2Shift.GetCenterPosition();
 								if( seq2Shift.ExpandedFlag)
 								{
 									Atom abbrevAtom=(seq2Shift.GetAbbrevPrevious()==prevSeq)?seq2Shift.GetFirstAttachPoint():seq2Shift.GetSecondAttachPoint();
 									if( abbrevAtom!=null)
 										pos2=abbrevAtom.Xyz;
 								}
 								// For example, prevSeq at (30,0) and seq2Shift at (40,0) give a
 								// shift of (-10,0).
 								double deltax=pos1.x-pos2.x;
 								double deltay=pos1.y-pos2.y;
 								if( seq2Shift.ExpandedFlag)
 								{
									ArrayList pickedAtomsTobeTranslated=seq2Shift.GetChildrenOfType(Atom.OTYPE);
 									if( pickedAtomsTobeTranslated!=null)
 									{
 										for( int i=0; i<pickedAtomsTobeTranslated.Count; i++)
 										{
 											Atom atomTranslated=(Atom)pickedAtomsTobeTranslated[i];
 											if( atomTranslated!=null)
 												atomTranslated.Translate(deltax,deltay,0);
 										}					
 									}
									seq2Shift.TranslateAttachedStructure(deltax,deltay,0,true);
 								}
 								else
 									seq2Shift.Translate(deltax,deltay);
								// Steps one item back along the chain.
								seq2Shift=prevSeq;
 								prevSeq=prevSeq.GetPreviousSequence();
 								// Same stop rule as in RemoveAbbrev: a rise in index ends the
 								// walk.
 								if( prevSeq!=null && prevSeq.RelatedSeqUnit!=null && seq2Shift.RelatedSeqUnit!=null && prevSeq.RelatedSeqUnit.SequenceIndex>seq2Shift.RelatedSeqUnit.SequenceIndex)
 									break;
							}
							// The walk reached the neighbour, so it takes the deleted residue's
							// centre.
							if( seq2Shift==comparingSeq)
							{
								
								Point3d pos1=abbrevToDelete.GetCenterPosition();
								Point3d pos2=comparingSeq.GetCenterPosition();
								if( comparingSeq.ExpandedFlag)
								{
									Atom abbrevAtom=Sgroup.IsReverseDirectionalSequence(comparingSeq)?comparingSeq.GetSecondAttachPoint():comparingSeq.GetFirstAttachPoint();
									if( abbrevAtom!=null)
										pos2=abbrevAtom.Xyz;
								}
								double deltax=pos1.x-pos2.x;
								double deltay=pos1.y-pos2.y;
								if( comparingSeq.ExpandedFlag)
								{
									ArrayList pickedAtomsTobeTranslated=comparingSeq.GetChildrenOfType(Atom.OTYPE);
									if( pickedAtomsTobeTranslated!=null)
									{
										for( int i=0; i<pickedAtomsTobeTranslated.Count; i++)
										{
											Atom atomTranslated=(Atom)pickedAtomsTobeTranslated[i];
											if( atomTranslated!=null)
												atomTranslated.Translate(deltax,deltay,0);
										}					
									}
									comparingSeq.TranslateAttachedStructure(deltax,deltay,0,true);
								}
								else
									comparingSeq.Translate(deltax,deltay);
							}
 						}
 					}
 				}
 				else if (!Sgroup.IsWrappingSequenceBond(newBond,0.7,0))
 				{
					// Shifts the following atoms left by the deleted label width plus one bond
					// length.
					double deltax=this.Editor.Renderer.Preferences.LabelHeight*bondLength*(abbrevToDelete.Text.Length*0.5) +bondLength;
					// For example, LabelHeight 1, bond length 8 and a 3-character label give
					// 1*8*1.5+8 = 20, so the atoms move by -20.
					TranslateConnectedAtom(firstAtom,newBond,-deltax,0,true);
 				}
				else if( previousAbrev!=null && nextAbrev!=null && nextAbrev.GetCenterPosition().x<previousAbrev.GetCenterPosition().x)
				{
					Point3d nextCenterPos=nextAbrev.GetCenterPosition();
					Point3d previousCenterPos=previousAbrev.GetCenterPosition();
					
					// Moves the next residue up only when it is below the previous one (diff<0).
					double diff=previousCenterPos.y-nextCenterPos.y;
					if( diff<0)
						TranslateConnectedAtom(firstAtom, newBond, 0, diff, false);
					TranslateConnectedAtom(firstAtom,newBond,abbrevToDelete.GetCenterPosition().x-nextCenterPos.x,0,true);

				}
				
				// The cursor goes onto the joining bond, in front of the next residue.
				if( textbox!=null && !Sgroup.IsReverseDirectionalSequence(previousAbrev))
				{
					currentObject=newBond;
					this.currentColNum=GetColNum(nextAbrev);
					currentAbbrevToConnect=nextAbrev;
					Editing=true;
					StartEditing();
				}
			}
		}/*RestoreSequenceAfterDelete()*/

		/// <summary>
		/// For each attachment point on attachmentAtom whose second atom belongs to the deleted
		/// residue, that atom is replaced by newLeavingAtom.
		/// </summary>
		private void ReplaceLeavingAtom(Atom attachmentAtom, Atom newLeavingAtom, Sgroup abbrevToDelete)
		{
			ArrayList parents=attachmentAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
			if( parents!=null)
			{
				foreach( AttachmentPointSgroup parent in parents)
				{
					if( parent.AttachmentAtom==attachmentAtom && parent.AtomCount>1)
					{
						Atom secondAtom=(Atom)parent.Atoms[1];
						if( abbrevToDelete.HasChild(secondAtom))
						{
							parent.RemoveChild(secondAtom);
							parent.AddChild(newLeavingAtom);
						}
					}
				}
			}
		}/*ReplaceLeavingAtom()*/
		
		/// <summary>
		/// A toolbar template choice goes through the same insert or delegate logic as typing.
		/// </summary>
		public override TemplateErrorEnum SetTemplate(Molecule template, ButtonItemBase btn)
		{
			return(CreateChainWithTemplate(template,btn));
		}/*SetTemplate()*/
		
		/// <summary>
		/// Looks up the upper-cased text among protecting-group templates and puts the match on the
		/// sprouted atoms.
		/// </summary>
		private void ReplaceSelectedAtomWithTemplate(string text)	
		{
			this.InitTemplateStore();
			Molecule mto = this.SearchProtectingTemplate(text.ToUpper(), true);
			if( mto!=null)
			{
				this.Editor.BeginUndoBlock("Sprout template");
				if( !(this.currentObject is Atom))
				{
						return;
				}
				TemplateErrorEnum error= this.ReplaceSelectedAtomWithTemplate(mto);
				if( error==TemplateErrorEnum.Success)
				{
					this.EndEditing();
				}
				else
				{
					this.EndEditing();
					MessageBox.Show(this.Editor.Integrator as Form,TemplateError2Msg(error,text), strErrTitte, MessageBoxButtons.OK, MessageBoxIcon.None);
					StartEditing();
				}
				// Clearing isSprouting keeps the sprouted bond, because UndoBondSprout now leaves
				// it alone.
				this.isSprouting=false;
				this.Editor.EndUndoBlock();
			}
			else
			{
				// Text that is a prefix of a protecting group keeps the box open; unknown text
				// drops the last typed character.
				if( this.SearchProtectingTemplate(text.ToUpper(),false)!=null)
					this.StartEditing(textbox.Text);
				else
				{
					MessageBox.Show(this.Editor.Integrator as Form,TemplateError2Msg(TemplateErrorEnum.NotFound,text)+"\nPlease use one of protecting group templates displayed in the current toolbar.", "Not found", MessageBoxButtons.OK, MessageBoxIcon.None);
					textbox.Text=textbox.Text.Substring(0,textbox.Text.Length-1);
				}
			}
		}/*ReplaceSelectedAtomWithTemplate()*/

		/// <summary>
		/// An exact match is inserted at the structure anchor in its own "add sequence" undo block,
		/// and the box reopens empty whether or not the insert succeeded.
		/// </summary>
		private void CreateChain(string text)
		{

			this.InitTemplateStore();
			Molecule mto=this.SearchStandardAbbreviations(text,true);
			if( mto!=null)
			{
				this.Editor.BeginUndoBlock("add sequence");
				TemplateErrorEnum error=this.AddTemplate(mto,dXdownStruct,dYdownStruct);
				if( error==TemplateErrorEnum.Success)
				{
					this.EndEditing();
					StartEditing();
				}
				else
				{
					this.EndEditing();
					MessageBox.Show(this.Editor.Integrator as Form,TemplateError2Msg(error,text), strErrTitte, MessageBoxButtons.OK, MessageBoxIcon.None);
					StartEditing();
				}
				this.Editor.EndUndoBlock();
			}
			else
			{
				// Exact miss but prefix hit keeps the typed text; no hit at all drops the last
				// key.
				if( this.SearchStandardAbbreviations(text,false)!=null)
					this.StartEditing(textbox.Text);
				else
				{
					MessageBox.Show(this.Editor.Integrator as Form,TemplateError2Msg(TemplateErrorEnum.NotFound,text), "Not found", MessageBoxButtons.OK, MessageBoxIcon.None);
					textbox.Text=textbox.Text.Substring(0,textbox.Text.Length-1);
				}
			}
		}/*CreateChain()*/
		
		/// <summary>
		/// Backspace passes true, so the removed residue's text reappears in the box; Delete passes
		/// false.
		/// </summary>
		private void RemoveChain(Sgroup abbrevToRemove,bool openTextBox)
		{
			string abbrevText=string.Empty;
			if( abbrevToRemove!=null)
			{
				abbrevText=abbrevToRemove.Text;
				this.Editor.BeginUndoBlock("remove sequence");
				this.RemoveAbbrev(abbrevToRemove);
				this.Editor.Renderer.Refresh();
				this.EndEditing();
				if( openTextBox)
					this.StartEditing(abbrevText);
				else
					this.StartEditing();
				this.Editor.EndUndoBlock();
			}		
		}/*RemoveChain()*/
		
		/// <summary>
		/// Removes every selected residue in one undo block and reopens an empty box.
		/// </summary>
		private void RemoveChain(ArrayList residueListToReplace)
		{
			
			if( residueListToReplace!=null)
			{			
				this.Editor.BeginUndoBlock("remove sequence");
				foreach( Sgroup residueToReplace in residueListToReplace)
				{
					this.RemoveAbbrev(residueToReplace);
				}
				this.Editor.Renderer.Refresh();
				this.EndEditing();
				if( !Editing)
					Editing=true;
				this.StartEditing();
				this.Editor.EndUndoBlock();
			}		
		}/*RemoveChain()*/

		/// <summary>
		/// A linker only clears the selection. Otherwise the template is looked up again by its
		/// main abbreviation text, with the case-sensitive flag set, so the standard abbreviation
		/// with that text replaces the residues.
		/// </summary>
		private void ReplaceChain(ArrayList residueListToReplace,Molecule mto)
		{
			this.InitTemplateStore();
			if( residueListToReplace!=null && residueListToReplace.Count>0 && mto!=null && mto.GetMainAbbrev()!=null)
			{
				Sgroup templateAbbrev=mto.GetMainAbbrev();
				if( mto.IsSequenceLinker())
				{
					Editor.UnselectAll();
					Editor.Refresh();
					return;
				}
				if( templateAbbrev.GetFirstAttachPoint()!=null && templateAbbrev.GetSecondAttachPoint()!=null)
					ReplaceChain(residueListToReplace,mto.GetMainAbbrev().Text,true);
			}		
		}/*ReplaceChain()*/
		
		private void ReplaceChain(ArrayList residueListToReplace,string text)
		{
			this.ReplaceChain(residueListToReplace,text,false);
		}/*ReplaceChain()*/
		
		/// <summary>
		/// Replaces each residue with the template found for text, in one "replace sequence" undo
		/// block.
		/// </summary>
		private void ReplaceChain(ArrayList residueListToReplace,string text,bool ignoreCaseSensitive)
		{
			this.InitTemplateStore();
			Molecule mto=this.SearchStandardAbbreviations(text,true,ignoreCaseSensitive);
			if( mto!=null)
			{
				// error keeps only the result of the last residue replaced.
				TemplateErrorEnum error=TemplateErrorEnum.Success;
				this.Editor.BeginUndoBlock("replace sequence");
				bool bErrorFromReverseSeq=false;
				foreach( Sgroup residueToReplace in residueListToReplace)
				{
					ArrayList attachPoints=residueToReplace.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
					ArrayList freeAttachGroupList=residueToReplace.GetFreeAttachmentGroups();
					bool skipCurrent=false;
					if( attachPoints!=null)
					{
						foreach( AttachmentPointSgroup ap in attachPoints)
						{
							if( ap.LeavingGroupPolarity==AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
							{
								//- attachment point info available, check to see if attach atom is free
								if( freeAttachGroupList==null || !freeAttachGroupList.Contains(ap))
									skipCurrent=true;
							}
						}
					}
					// Residues that were modified are never replaced, and neither are residues
					// whose fixed attachment point is already in use.
					if( residueToReplace.RelatedSeqUnit!=null && residueToReplace.RelatedSeqUnit.IsModified)
						skipCurrent=true;
					// A replacement in a reversed sequence still runs, but no message is shown or
					// editing resumed.
					bErrorFromReverseSeq=bErrorFromReverseSeq || Sgroup.IsReverseDirectionalSequence(residueToReplace);
					if( !skipCurrent)
						error = this.ReplaceAbbrev(residueToReplace,mto);
				}
				// With no exact match, a prefix match keeps the text; an unknown code clears the
				// whole box, unlike CreateChain, which drops one character.
				this.Editor.EndUndoBlock();
				this.Editor.Renderer.Refresh();
				if( !bErrorFromReverseSeq)
				{
					if( error==TemplateErrorEnum.Success)
					{
						this.EndEditing();
						StartEditing();
					}
					else
					{
						this.EndEditing();
						MessageBox.Show(this.Editor.Integrator as Form,TemplateError2Msg(error,text), strErrTitte, MessageBoxButtons.OK, MessageBoxIcon.None);
						StartEditing();
					}
				}
			}
			else
			{
				if( this.SearchStandardAbbreviations(text,false)!=null)
					this.StartEditing(textbox.Text);
				else
				{
					MessageBox.Show(this.Editor.Integrator as Form,TemplateError2Msg(TemplateErrorEnum.NotFound,text), "Not found", MessageBoxButtons.OK, MessageBoxIcon.None);
					textbox.Text="";
				}
			}
		}
		/// <summary>
		/// Puts a new residue from the template at the old residue's centre, moves the old one's
		/// links onto it, and leaves the cursor just after it.
		/// </summary>
		private TemplateErrorEnum ReplaceAbbrev(Sgroup residueToReplace,Molecule mto)
		{
			Sgroup abbrevTemplate=mto.GetMainAbbrev();
			if( abbrevTemplate==null)
			{
				return TemplateErrorEnum.NoAbbrev;
			}
			// Both template attachment points are needed for the replacement to fit into the
			// chain.
			Atom templateLeftAtom=abbrevTemplate.GetFirstAttachPoint();
			Atom templateRightAtom=abbrevTemplate.GetSecondAttachPoint();
			if( templateLeftAtom==null || templateRightAtom==null)
				return TemplateErrorEnum.AttachError;
			
			// check residueToReplace attach points for any that are "fixed";
			// any that are "fixed" need to be assured that they are still free
			ArrayList attachPoints=residueToReplace.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
			// for residueToReplace, get a list of "free" attachment points
			ArrayList freeAttachGroupList=residueToReplace.GetFreeAttachmentGroups();
			if( attachPoints!=null)
			{
				foreach( AttachmentPointSgroup ap in attachPoints)
				{
					if( ap.LeavingGroupPolarity==AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
					{
						//- attachment point info available, check to see if attach atom is free
						if( freeAttachGroupList==null || !freeAttachGroupList.Contains(ap))
							return TemplateErrorEnum.AttachError;
					}
				}
			}
			
			TemplateErrorEnum returnCode=TemplateErrorEnum.NotFound;
			// Both the instance and its abbreviation are centred on the old residue's centre.
			Point3d center=residueToReplace.GetCenterPosition();
			Molecule newMoltInst=TemplateSupport.AddTemplateToMolecule(this.Editor.Molecule,mto,center.x,center.y);
			if( newMoltInst!=null)
			{
				Sgroup newAbbrev=newMoltInst.GetMainAbbrev();
				if(newAbbrev==null )
				{
					return TemplateErrorEnum.NoAbbrev;
				}
				SequenceUnit seqU=residueToReplace.RelatedSeqUnit;
				newMoltInst.CenterAbbrevTo(center.x,center.y);
				// A residue in a reversed-direction sequence is rotated by 180 degrees to match.
				if( Sgroup.IsReverseDirectionalSequence(residueToReplace))
					newMoltInst.Rotate(newMoltInst.GetMainAbbrev().DataCoord, Math.PI);
				// Residues of more than one atom are converted by ConvertFullToInternalSequence,
				// others by ConvertToInternalSequence.
				residueToReplace.ReplaceWithOtherAbbreviation(newAbbrev);
				if(newAbbrev.AtomCount>1)
					newAbbrev=Sgroup.ConvertFullToInternalSequence(newAbbrev,this.Editor.Molecule);
				else
					newAbbrev=Sgroup.ConvertToInternalSequence(newAbbrev,this.Editor.Molecule);
				// The sequence unit is kept and pointed at the new residue, so numbering is
				// unchanged.
				if( seqU!=null && seqU.Sequence!=null)
				{
					seqU.RelatedAbbrev=newAbbrev;	
					string newName=newAbbrev.Text;
					// A name change marks the unit as mutated before the name is overwritten.
					if( string.Compare(newName,seqU.Name,true)!=0)
					{
						seqU.SetMutated(seqU.Name,string.Empty,true);
					}
					seqU.Name=newName;
				}
				// The cursor moves to the bond after the new residue; its column is one less than
				// the following residue's.
				currentObject = this.GetBondNext(newAbbrev);
				if( currentObject!=null)
				{
					currentAbbrevToConnect=this.GetAbbrevAfter(currentObject as Bond);
					this.currentColNum=GetColNum(currentAbbrevToConnect)-1;
				}
				this.previousAbbrev=newAbbrev;
				returnCode=TemplateErrorEnum.Success;
			}
			return returnCode;
		}
		/// <summary>
		/// Returns 0 for null, else counts back along the chain. For example, with residues on one
		/// row at x=10, 20 and 30, the one at 30 gets column 3; if the residue before it were at
		/// x=50, it would get 1.
		/// </summary>
		protected int GetColNum(Sgroup currentSeq)
		{
			if( currentSeq==null)
				return(0);
			int colNum=1;
			Sgroup previousAbbrev=currentSeq.GetAbbrevPrevious();
			// Counts how many residues to the left share this row; a predecessor further right
			// means a line wrap, and the count stops there.
			while(previousAbbrev!=null && previousAbbrev.IsSequenceAbbreviation() && previousAbbrev!=currentSeq)			
			{
				Point3d cp=previousAbbrev.GetCenterPosition();
				Point3d pp=currentSeq.GetCenterPosition();
				if(cp.x>pp.x)
					return(colNum);
				currentSeq=previousAbbrev;
				previousAbbrev=previousAbbrev.GetAbbrevPrevious();
				colNum++;
			}
			return(colNum);
		}/*GetColNum()*/
		
		/// <summary>
		/// The bond inside the residue whose preceding residue is this one, that is, the bond
		/// leaving through its exit side.
		/// </summary>
		private Bond GetBondNext(Sgroup abbrev)
		{
			if( abbrev==null)	return(null);
			ArrayList children = abbrev.GetChildrenOfType(Bond.OTYPE);
			if( children!=null)
			{

				foreach( Bond child in children)
				{
					if( this.GetAbbrevBefore(child)==abbrev)
						return(child);
				}
			}
			return(null);
		}

		/// <summary>
		/// The bond inside the residue whose following residue is this one, that is, the bond
		/// entering it.
		/// </summary>
		private Bond GetBondPrevious(Sgroup abbrev)
		{
			if( abbrev==null)	return(null);
			ArrayList children = abbrev.GetChildrenOfType(Bond.OTYPE);
			if( children!=null)
			{

				foreach( Bond child in children)
				{
					if( this.GetAbbrevAfter(child)==abbrev)
						return(child);
				}
			}
			return(null);
		}
		private void StartEditing(string text)
		{
			// After MoveEditToNextLine the box stays where it was moved until EndEditing clears
			// onNextLine.
			if( onNextLine)
				return;
			
			bool bAdjustedToSequenceView=false;
			// In sequence view the text box goes in text-layout coordinates next to the sequence
			// unit, while dXdownStruct/dYdownStruct stay in structure coordinates; both pairs are
			// updated separately for that reason.
			if( this.Editor.Renderer.prefs.ShowSequenceView)
			{
				bAdjustedToSequenceView=true;
				if( previousAbbrev!=null && previousAbbrev.RelatedSeqUnit!=null)
				{
					SequenceUnit seqU=previousAbbrev.RelatedSeqUnit;
					if(seqU!=null)
					{
						Point3d seqUnitPos=this.Editor.Renderer.GetSequenceUnitPosition(seqU,seqU.Sequence,(this as SequenceEditorTool).textWidth,(this as SequenceEditorTool).spacing,(this as SequenceEditorTool).blockSpacing,(this as SequenceEditorTool).lineSpacing);
						// The box goes to the right of the previous unit (+spacing); when only the
						// following residue is known it goes to the left of it (-spacing).
						this.dXdown=seqUnitPos.x+(this as SequenceEditorTool).spacing;
						this.dYdown=seqUnitPos.y+(this as SequenceEditorTool).textWidth*0.8;
					}
				}
				else if( currentAbbrevToConnect!=null && currentAbbrevToConnect.RelatedSeqUnit!=null)
				{
					SequenceUnit seqU=currentAbbrevToConnect.RelatedSeqUnit;
					if(seqU!=null)
					{
						Point3d seqUnitPos=this.Editor.Renderer.GetSequenceUnitPosition(seqU,seqU.Sequence,(this as SequenceEditorTool).textWidth,(this as SequenceEditorTool).spacing,(this as SequenceEditorTool).blockSpacing,(this as SequenceEditorTool).lineSpacing);
						this.dXdown=seqUnitPos.x-(this as SequenceEditorTool).spacing;
						this.dYdown=seqUnitPos.y+(this as SequenceEditorTool).textWidth*0.8;
					}
				}
			}
			// Placement priority: the current bond or sprouted atom, then the target residue, then
			// the clicked point kept inside the frame.
			if( currentObject!=null)
			{
				if( currentObject is Bond)
				{
					if( !bAdjustedToSequenceView)
					{
						dXdown = (currentObject as Bond).MidPoint().x;
						dYdown = (currentObject as Bond).MidPoint().y;
					}
					dXdownStruct = (currentObject as Bond).MidPoint().x;
					dYdownStruct = (currentObject as Bond).MidPoint().y;
					ChemObject cObject=currentObject as Bond;
					Atom aa=cObject.Atoms[0] as Atom;
					Atom bb=cObject.Atoms[1] as Atom;
					
					// check to see if bond is wrapping bond
					if( aa!=null && bb!=null)
					{
						// The residue on the left end of the bond is the one whose label width
						// shifts the insertion point.
						Sgroup sg=(aa.Xyz.x<bb.Xyz.x)?aa.GetAbbrevSgroupParent():bb.GetAbbrevSgroupParent();
						// On a contracted bond that wraps between rows, the box goes half a mode
						// bond length left of the left residue's centre.
						if( Sgroup.IsWrappingSequenceBondContracted(currentObject as Bond,0,0.7))
						{
							Point3d sgCenter=sg.GetCenterPosition();
							if( !bAdjustedToSequenceView)
							{
							dXdown=sgCenter.x-sg.Molecule.ModeBondLength*0.5;
							dYdown=sgCenter.y;
							}
							dXdownStruct=sgCenter.x-sg.Molecule.ModeBondLength*0.5;
							dYdownStruct=sgCenter.y;

						}
						else if( sg!=null && !sg.ExpandedFlag && sg.IsSequenceAbbreviation() && sg.Text.Length>1)
						{
							double textWidthObj=this.Editor.Renderer.Preferences.AbbreviationFontSize;
							double docScale=this.Editor.Renderer.ActualSizeScale;
							double textWidth=textWidthObj/docScale;
							if( !bAdjustedToSequenceView)
							{
								// Shifts right by half of the label's extra characters. For
								// example, a 3-letter label with textWidth 10 moves the box by
								// (3-1)*10*0.8/2 = 8.
								dXdown=dXdown+(sg.Text.Length-1)*textWidth*0.8/2.0;
							}
							dXdownStruct=dXdownStruct+(sg.Text.Length-1)*textWidth*0.8/2.0;
						}
					}
				}
				else if( currentObject is Atom)
				{
					// A sprouted atom gets the box to its left, at LabelHeight times the sequence
					// bond length.
					if( !bAdjustedToSequenceView)
					{
						dXdown = (currentObject as Atom).Xyz.x-this.Editor.Renderer.Preferences.LabelHeight*this.GetSequenceBondLength();
						dYdown = (currentObject as Atom).Xyz.y;
					}
					dXdownStruct = (currentObject as Atom).Xyz.x-this.Editor.Renderer.Preferences.LabelHeight*this.GetSequenceBondLength();
					dYdownStruct = (currentObject as Atom).Xyz.y;
				}
			}
			else if( currentAbbrevToConnect!=null)
			{
				// With no bond or atom, the box sits on the target residue's centre.
				Point3d abbrevPos =currentAbbrevToConnect.GetCenterPosition();
				if( !bAdjustedToSequenceView)
				{
					dXdown=abbrevPos.x;
					dYdown=abbrevPos.y;
				}
				dXdownStruct=abbrevPos.x;
				dYdownStruct=abbrevPos.y;


			}
 			else
 			{
				// keep the text box inside the visible frame
				double originXObj = this.Editor.DrawingPanel.RendererCanvas.XOriginObj - this.Editor.DrawingPanel.RendererCanvas.WidthObj / 2.0;
				double framewidthObj= this.Editor.DrawingPanel.RendererCanvas.XOriginObj +this.Editor.DrawingPanel.RendererCanvas.WidthObj / 2.0;
				// For example, XOriginObj 0 and WidthObj 100 give a visible range of -50 to 50; a
				// click at -49.5 is below -49.2 and moves to -48.7.
				if( dXdown<(originXObj+0.8))
				{
					if( !bAdjustedToSequenceView)
						dXdown+=0.8;
					dXdownStruct+=0.8;
				}

				else if( dXdown>(framewidthObj-0.8))
				{
					if( !bAdjustedToSequenceView)
						dXdown-=0.8;
					dXdownStruct-=0.8;
				}

 			}
			if( theCanvas==null)
				theCanvas=this.Editor.Renderer;
			
			// The box is added to the molecule and drawn only while editing; otherwise only the
			// anchors are updated.
			if( Editing)
			{
				this.Editor.Molecule.AddChild(textbox);
				textbox.Text=text;
				textbox.Draw(this.Editor.Renderer,dXdown,dYdown,Editor.Renderer.Preferences.LabelHeight);
			}
		}

		private void StartEditing()
		{
			this.StartEditing(string.Empty);
		}
		/// <summary>
		/// Without tabs nothing happens, so the box stays as it was.
		/// </summary>
		protected internal void EndEditing()
		{

			if( this.Editor.HasTabs)
			{
				// Removing the text box from the molecule may change Editing, so the value is
				// saved before and put back after.
				bool IsEditing=this.Editing;
				this.Editor.Molecule.RemoveChild(this.textbox);
				this.Editing=IsEditing;
				// Clearing onNextLine lets StartEditing place the box again.
				this.textbox.Text=string.Empty;
				this.textbox.Remove();
				this.onNextLine=false;
			}
		}/*EndEditing()*/

		/// <summary>
		/// Stored only; nothing in this class reads it.
		/// </summary>
		public double LineWidth
		{
			get
			{
				return(this._lineWidth);
			}
			set
			{
				this._lineWidth=value;
			}
		}
		/// <summary>
		/// Moves the box to the start of a new row below the current one and resets the column.
		/// </summary>
		private void MoveEditToNextLine()
		{
			// Needs the box, a target residue and that residue's fragment; otherwise nothing
			// changes.
			if( this.textbox!=null && this.currentAbbrevToConnect!=null && this.currentAbbrevToConnect.Fragment!=null)
			{
				//1. Iterate through all sequence abbrev to find min x y cloud
				ArrayList sequencedResidues=this.currentAbbrevToConnect.Fragment.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
				if( sequencedResidues!=null && sequencedResidues.Count>0)
				{
					Point3d topLeftmost=null;
					foreach( Sgroup sg in sequencedResidues)
					{
						if( sg.IsSequenceAbbreviation())
						{
							Point3d sgCenter=sg.GetCenterPosition();
							// A centre replaces the candidate only when it is both left of it and
							// above it, or level with it. For example, with candidate (10,5),
							// (0,3) replaces it but (0,8) does not.
							if( topLeftmost==null)
								topLeftmost=new Point3d(sgCenter);
							else if( topLeftmost.x>=sgCenter.x && topLeftmost.y>=sgCenter.y)
								topLeftmost=new Point3d(sgCenter);
						}
					}
					//2. Translate textBox x position to min x
					if( topLeftmost!=null)
					{
						// The next row sits one base sequence height below the current row's
						// deepest expanded residue, looking back over one wrap width of residues.
						double bondLength= CALSARIX.Draw.Chemistry.Sgroup.BaseSequenceHeight;
						int i_wrapsize = this.Editor.Renderer.prefs.SequenceGroupWrapSize;
						Sgroup preGroup = this.currentAbbrevToConnect;
						double maxHeightDiff=0;
						// Looks back at most wrap-size residues from the target for the deepest
						// expanded one.
						for(int i=0; i<i_wrapsize;i++)
						{
							if( preGroup!=null)
							{
								if(i>0)
									preGroup=preGroup.GetAbbrevPrevious();
								if( preGroup!=null && preGroup.ExpandedFlag)
								{
									double offset = preGroup.GetLowerHeightSequence();
									if (maxHeightDiff < offset) {
										maxHeightDiff = offset;
									}
								}
							}
						}
						maxHeightDiff+=bondLength;
						double newBaselineHeight=this.currentAbbrevToConnect.GetCenterPosition().y+maxHeightDiff;
						
						// For example, a deepest offset of 12 and target y 40 give a baseline of
						// 40 + 12 plus the base sequence height.
						double deltax=topLeftmost.x-this.dXdown;
						double deltay=newBaselineHeight-this.dYdown;
						
						this.textbox.Translate(deltax,deltay);
						this.dXdown=topLeftmost.x;
						this.dYdown=newBaselineHeight;
						this.dXdownStruct=this.dXdown;
						this.dYdownStruct=this.dYdown;
					}
					//3. 
					this.currentColNum=0;
					
				}
				// Set even when the fragment holds no residues, so StartEditing stays blocked
				// until EndEditing.
				this.onNextLine=true;
			}
		}
		
		/// <summary>
		/// Decides how a chosen template is used: linkers and templates that cannot be inserted are
		/// handed to the template tool, other templates are inserted at the cursor while editing.
		/// </summary>
		private TemplateErrorEnum CreateChainWithTemplate(Molecule template,ButtonItemBase btn)
		{
			TemplateErrorEnum error=TemplateErrorEnum.OtherError;
			bool bDelayedAdd=false;
			if( this.Editor.HasTabs)
			{
				if( template!=null)
				{
					
					// A linker is always placed by mouse, whether or not typing is active.
					if( template.IsSequenceLinker())
					{
						if(this.StartDelegate2TemplateTool(template,btn,false))
						{
							error=TemplateErrorEnum.AddingDelayed;
							bDelayedAdd=true;
						}
					}
					else if( Editing)
					{
						// Typing is active: the template is inserted at the structure anchor.
						this.Editor.BeginUndoBlock("add sequence");
						error=this.AddTemplate(template,dXdownStruct,dYdownStruct);
						// A template without two attachment points falls back to click-to-place
						// through the template tool.
						if(error==TemplateErrorEnum.AttachError || error==TemplateErrorEnum.NoAbbrev)
						{
							this.Editor.AbortUndoBlock();
							if(this.StartDelegate2TemplateTool(template,btn,false))
							{
								error=TemplateErrorEnum.AddingDelayed;
								bDelayedAdd=true;
							}
							else
								StartEditing();
						}
						else
						{
							this.EndEditing();
							this.WrapupChain(error,template.Name);
							StartEditing();
							this.Editor.EndUndoBlock();
							this.Editor.Renderer.Refresh();
						}
					}
					else
					{
						// Templates that are not valid sequence residues are placed by mouse
						// through the template tool.
						if(!this.MoleculeIsValidSequence(template))
						{
							if( this.DelegatingToTemplateTool)
								this.EndDelegate2TemplateTool();
							if(this.StartDelegate2TemplateToolNoMsg(template,btn))
							{
								error=TemplateErrorEnum.AddingDelayed;
								bDelayedAdd=true;
							}
						}
						else if( this.DelegatingToTemplateTool)
							this.EndDelegate2TemplateTool();
					}
				}
			}
			// The toolbar button stays pressed only while a delayed, click-to-place add is
			// pending.
			if( !bDelayedAdd && btn!=null)
				btn.Checked=false;
			return error;
		}/*CreateChainWithTemplate()*/
		
		/// <summary>
		/// After a success, the whole molecule is realigned when both wrap size and block size are
		/// positive.
		/// </summary>
		private void WrapupChain(TemplateErrorEnum error,string text)
		{
			if (error == TemplateErrorEnum.Success)
			{
				EndEditing();
				if( this.Editor.Renderer.prefs.SequenceGroupWrapSize>0 && this.Editor.Renderer.prefs.SequenceGroupBlockSize>0)
					this.Editor.Molecule.ReAlignSequence(this.Editor.Renderer.prefs.SequenceGroupWrapSize,this.Editor.Renderer.prefs.SequenceGroupBlockSize,GetSequenceBondLength(), CALSARIX.Draw.Chemistry.Sgroup.BaseSequenceHeight); 
				this.StartEditing();
			}
			else
			{
				EndEditing();
				MessageBox.Show(this.Editor.Integrator as Form,TemplateError2Msg(error,text), strErrTitte, MessageBoxButtons.OK, MessageBoxIcon.None);
				StartEditing();
			}
		}/*WrapupChain()*/
		
		/// <summary>
		/// Builds a preview of a bond from the first residue to the cursor: an atom named "C" at
		/// the residue (or its sequence unit's layout position) and one named after the linker, or
		/// "Linker", at the cursor.
		/// </summary>
		internal void AddLinkerAtFirst(Sgroup abbrev,Molecule mol,CanvasObject canvasObject)
		{
			Point3d p_CursorinCanvasWCP;
			this.TemporaryMoleculeDuringLinking =  new Molecule();
			Atom tempatom = new Atom();
			tempatom.Name = "C";
			SequenceUnit seqU=canvasObject.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
			if( seqU != null && seqU.Sequence!=null)
			{
				SequenceEditorTool seqTool=this as SequenceEditorTool;
				Point3d seqUnitPos=this.Editor.Renderer.GetSequenceUnitPosition(seqU,seqU.Sequence,seqTool.textWidth,seqTool.spacing,seqTool.blockSpacing,seqTool.lineSpacing);
				tempatom.Xyz=seqUnitPos;
			}
			else
				tempatom.Xyz= abbrev.DataCoord;
			Atom tempatomB = new Atom();
			// LinkerMolecule must be set before this call; the caller copies it just before.
			Sgroup mainAbbrev=LinkerMolecule.GetMainAbbrev();
			tempatomB.Name= (mainAbbrev!=null)?mainAbbrev.Text:"Linker";
			// position of the cursor in the drawing panel
			System.Drawing.Point p_CursorInWinCP = this.Editor.DrawingPanel.PointToClient(Control.MousePosition);
			// The cursor position is offset by (-5, -30) pixels to place the rubber-band linker
			// atom.
			double x = this.Editor.Renderer.objectx(p_CursorInWinCP.X-5);
			double y = this.Editor.Renderer.objecty(p_CursorInWinCP.Y-30);
			p_CursorinCanvasWCP = new Point3d(x, y);
			tempatomB.Xyz= p_CursorinCanvasWCP;
			
			this.TemporaryMoleculeDuringLinking.AddChild(tempatom);
			this.TemporaryMoleculeDuringLinking.AddChild(tempatomB);
			Edit.AddBond(this.TemporaryMoleculeDuringLinking,tempatom,tempatomB);
			// The preview molecule shows a bond from the first residue to the cursor, and a hover
			// tool drags it until the second click.
			this.TemporaryMoleculeDuringLinking = this.Editor.Molecule.AddMolecule(this.TemporaryMoleculeDuringLinking);		
			this.Editor.Renderer.Refresh();
			// The hover tool gets the previous generic tool, the preview, the atom to drag and
			// this tool, and replaces the editor's generic tool.
			GenericEditorTool est = this.Editor.GenericTool ;
			ArrayList atomList=new ArrayList();
			atomList.Add(tempatomB);
			SequenceStructureHoverTool ts = new SequenceStructureHoverTool(est,this.TemporaryMoleculeDuringLinking,atomList,p_CursorInWinCP.X,p_CursorInWinCP.Y,this);	
			this.Editor.GenericTool=ts;		
		}/*AddLinkerAtFirst()*/
		
		/// <summary>
		/// Completes a link once the second residue is clicked: asks for an attachment point on
		/// each residue, adds the linker, bonds it to both, and records the cross-links; cancelling
		/// either dialog leaves only the cleanup at the end.
		/// </summary>
		internal void AddLinkerToStructure(CanvasObject canvasObject)
		{
			if( this.LinkerMolecule!=null && FirstResidueToLink!=null)
			{
				SequenceUnit seqU=canvasObject.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
				// The same checks as the first click apply to the second residue.
				if( seqU !=null)
				{
					
					if(seqU.RelatedAbbrev==null || !seqU.RelatedAbbrev.SequenceCanBeSpouted())
					{
						MessageBox.Show(this.Editor.Integrator as Form,"There is no available attachment point to link", "Linking failed", MessageBoxButtons.OK,MessageBoxIcon.None);
						if( this.AddingLinker)
							this.AddingLinker=false;
						if( this.LinkerMolecule!=null)
						{
							LinkerMolecule.RemoveAllChildren();
							LinkerMolecule=null;
						}
						this.FirstResidueToLink=null;
						if( this.TemporaryMoleculeDuringLinking!=null)
						{
							this.TemporaryMoleculeDuringLinking.DestroyAllChildren();
							TemporaryMoleculeDuringLinking=null;
						}
						return;
					}
				}
				// A clicked Sgroup that cannot sprout cancels the link.
				Sgroup sg=canvasObject.GetRenderedSgroup();
				
				if( sg!=null && !sg.SequenceCanBeSpouted()) 
				{
					MessageBox.Show(this.Editor.Integrator as Form,"There is no available attachment point to link", "Linking failed", MessageBoxButtons.OK,MessageBoxIcon.None);
					if( this.AddingLinker)
						this.AddingLinker=false;
					if( this.LinkerMolecule!=null)
					{
						LinkerMolecule.RemoveAllChildren();
						LinkerMolecule=null;
					}
					this.FirstResidueToLink=null;
					if( this.TemporaryMoleculeDuringLinking!=null)
					{
						this.TemporaryMoleculeDuringLinking.DestroyAllChildren();
						TemporaryMoleculeDuringLinking=null;
					}
					return;
				}
				// A hit sequence unit stands in for its residue.
				if( sg==null && seqU!=null && seqU.RelatedAbbrev!=null)
					sg=seqU.RelatedAbbrev;
				int i_AttachPointChoice;
				// The first dialog picks the first residue's attachment point, the second the
				// clicked residue's.
				if( sg!=null && this.Editor.GetSequenceAttachment(this.FirstResidueToLink,out i_AttachPointChoice)==DialogResult.OK)
				{
					AttachmentPointSgroup A_id1 = this.FirstResidueToLink.GetAttachmentPointSgroup(i_AttachPointChoice);
					if( A_id1!=null)
					{
						if( this.Editor.GetSequenceAttachment(sg,out i_AttachPointChoice)==DialogResult.OK)
						{
							AttachmentPointSgroup A_id2 = sg.GetAttachmentPointSgroup(i_AttachPointChoice);
							if( A_id2!=null)
							{
								// The linking preview block is aborted so that the whole link
								// becomes one "create link" undo entry; the preview is removed
								// before the link is made and weighed.
								this.Editor.AbortUndoBlock();
								if( this.TemporaryMoleculeDuringLinking!=null)
								{
									this.TemporaryMoleculeDuringLinking.DestroyAllChildren();
									TemporaryMoleculeDuringLinking=null;
								}
								this.Editor.BeginUndoBlock("create link");
								// The linker is added and the internal sequence structure rebuilt
								// before the residues are expanded.
								LinkerMolecule = this.Editor.Molecule.AddMolecule(LinkerMolecule);
								this.Editor.Molecule.BuildInternalSequenceStructure();
								// Both residues are expanded to full atoms, and their attachment
								// points fetched again, because conversion replaces the objects.
								FirstResidueToLink=Sgroup.ConvertInternalToFullSequence(FirstResidueToLink,this.Editor.Molecule,LinkerMolecule.AverageBondLength);
								ArrayList attachmentAtoms = FirstResidueToLink.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
								if( attachmentAtoms !=null)
								{
									foreach(AttachmentPointSgroup ea in attachmentAtoms)
									{
										if( ea.LeavingAtom!=null)
										{
											Sgroup leavingSgroup=ea.LeavingAtom.GetLeavingSgroupParent();
											if(leavingSgroup!=null)
												leavingSgroup.ExpandedFlag=true;
										}
									}
								}
								FirstResidueToLink.ExpandedFlag=true;
								FirstResidueToLink.RepositionStructureOnExpandContract(true,this.Editor.Renderer.prefs.LabelHeight);
								// Fetched again by leaving-group ID because expansion replaced the
								// objects.
								A_id1=FirstResidueToLink.GetAttachmentPointSgroup(A_id1.LeavingGroupID);
								
								sg =Sgroup.ConvertInternalToFullSequence(sg,this.Editor.Molecule,LinkerMolecule.AverageBondLength);
								sg.ExpandedFlag=true;
								attachmentAtoms = sg.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
								if( attachmentAtoms !=null)
								{
									foreach(AttachmentPointSgroup ea in attachmentAtoms)
									{
										if( ea.LeavingAtom!=null)
										{
											Sgroup leavingSgroup=ea.LeavingAtom.GetLeavingSgroupParent();
											if(leavingSgroup!=null)
												leavingSgroup.ExpandedFlag=true;
										}
									}
								}
								sg.RepositionStructureOnExpandContract(true,this.Editor.Renderer.prefs.LabelHeight);
								A_id2=sg.GetAttachmentPointSgroup(A_id2.LeavingGroupID);
								
								Sgroup mainAbbrevOfLinkMolecule=LinkerMolecule.GetMainAbbrev();
								Point3d p1=A_id1.AttachmentAtom.Xyz;
								Point3d p2=A_id2.AttachmentAtom.Xyz;
								Point3d Mid=Point3d.Mid(p1,p2);
								// y_diff starts at the midpoint of the two attachment atoms.
								double y_diff = Mid.y;
								
								// bl is the linker's horizontal width, used to tell whether the
								// residues are too close for it.
								double bl = mainAbbrevOfLinkMolecule.GetRightmostAtom().Xyz.x - mainAbbrevOfLinkMolecule.GetLeftmostAtom().Xyz.x;
								// For residues in one fragment, the facing rightmost and leftmost
								// atoms are used to centre the linker between them.
								if( FirstResidueToLink.Fragment.equals(sg.Fragment))
								{
									if( p1.x < p2.x)
									{
										p1=FirstResidueToLink.GetRightmostAtom().Xyz;
										p2=sg.GetLeftmostAtom().Xyz;
									}
									else
									{
										p1=sg.GetRightmostAtom().Xyz;
										p2=FirstResidueToLink.GetLeftmostAtom().Xyz;
									}
								}
								// x_diff is the horizontal centre between the chosen points. For
								// example, p1.x 10, p2.x 14 and bl 6 count as close, since 4 is
								// less than 6.
								Mid=Point3d.Mid(p1,p2);
								double x_diff=Mid.x;
								// Residues closer than the linker's width get it placed above the
								// higher one, two bond lengths up.
								if( (p2.x-p1.x) < bl)  // the two abbrevs are very close
								{
									if (FirstResidueToLink.Fragment.equals(sg.Fragment)) {
										if( FirstResidueToLink.GetTopmostAtom().Xyz.y < sg.GetTopmostAtom().Xyz.y)
											y_diff=FirstResidueToLink.GetTopmostAtom().Xyz.y - this.GetSequenceBondLength()*2.0;
										else
											y_diff=sg.GetTopmostAtom().Xyz.y - this.GetSequenceBondLength()*2.0;
									} else {
										y_diff=Mid.y;
									}
								}
								
								// When neither attachment point is B_NOTATION_ONLY, the linker is
								// levelled with the lower of the two topmost atoms.
								if((A_id1.LeavingGroupPolarity!=AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
									&& (A_id2.LeavingGroupPolarity!=AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross))
								{
									if( FirstResidueToLink.GetTopmostAtom().Xyz.y < sg.GetTopmostAtom().Xyz.y)
										y_diff=sg.GetTopmostAtom().Xyz.y;
									else
										y_diff=FirstResidueToLink.GetTopmostAtom().Xyz.y;
								}

								// Moves the linker centre onto (x_diff, y_diff). For example,
								// centre (5,5) and target (12,3) give a move of (7,-2).
								Point3d centerOfElephant =LinkerMolecule.Center;
								LinkerMolecule.Translate(x_diff-centerOfElephant.x, y_diff-centerOfElephant.y);
								
								SequenceUnit seqU1=this.FirstResidueToLink.RelatedSeqUnit;
								SequenceUnit seqU2=sg.RelatedSeqUnit;
								if( seqU1!=null && seqU1.Sequence!=null && seqU2!=null && seqU2.Sequence!=null)
								{
									SequenceEditorTool seqTool=this as SequenceEditorTool;
									Point3d seqUnit1Pos=this.Editor.Renderer.GetSequenceUnitPosition(seqU1,seqU1.Sequence,seqTool.textWidth,seqTool.spacing,seqTool.blockSpacing,seqTool.lineSpacing);
									Point3d seqUnit2Pos=this.Editor.Renderer.GetSequenceUnitPosition(seqU2,seqU2.Sequence,seqTool.textWidth,seqTool.spacing,seqTool.blockSpacing,seqTool.lineSpacing);
									if( mainAbbrevOfLinkMolecule.RelatedSeqUnit!=null && mainAbbrevOfLinkMolecule.RelatedSeqUnit.Sequence!=null)
									{
										if( seqU1.Sequence!=seqU2.Sequence)
											mainAbbrevOfLinkMolecule.RelatedSeqUnit.Sequence.Xyz=Point3d.Mid(seqUnit1Pos,seqUnit2Pos);
										else
										{
											Sequence seq=seqU1.Sequence;
											Point3d cHeightToShow=Point3d.Mid(seqUnit1Pos,seqUnit2Pos);
											if( seq.GetLineNumber(seqU1,Editor.Renderer.prefs.SequenceGroupWrapSize)==1)
											{
												cHeightToShow.y-=this.GetSequenceBondLength();
												mainAbbrevOfLinkMolecule.RelatedSeqUnit.Sequence.Xyz=cHeightToShow;
											}
											else
											{
												cHeightToShow.y+=this.GetSequenceBondLength();
												mainAbbrevOfLinkMolecule.RelatedSeqUnit.Sequence.Xyz=cHeightToShow;
											}
										}
										
									}
								}
								
								// A linker in a fragment other than the first residue's, with the
								// residues close together, makes both fragments move vertically by
								// amounts derived from the linker's height.
								if( mainAbbrevOfLinkMolecule!=null && mainAbbrevOfLinkMolecule.Fragment!=this.FirstResidueToLink.Fragment)
								{
									Atom attachA=mainAbbrevOfLinkMolecule.GetAttachmentPointSgroup_A().AttachmentAtom;
									Atom attachB=mainAbbrevOfLinkMolecule.GetAttachmentPointSgroup_B().AttachmentAtom;
									if( attachA!=null && attachB!=null && (p2.x-p1.x) < bl)
									{
										double vertDiff=mainAbbrevOfLinkMolecule.GetBottomAtom().Xyz.y-mainAbbrevOfLinkMolecule.GetTopmostAtom().Xyz.y;
										double amountMove=vertDiff;
										// Very tall linkers move half their height.
										if( vertDiff>900)
											amountMove=vertDiff/2;
										if( attachA.Xyz.y<A_id1.AttachmentAtom.Xyz.y || attachA.Xyz.y>A_id1.AttachmentAtom.Xyz.y)
											amountMove*=2;
										// For example, vertDiff 40 with attachA at a different y
										// from A_id1 gives amountMove 80; with FirstResiY 100 and
										// SequY 20 the gap 80 exceeds 40, so the first fragment
										// moves by 53.3 and the other by -53.3.
										double FirstResiY=FirstResidueToLink.DataCoord.y;
										double SequY=sg.DataCoord.y;

										double moveA=0;
										double moveB=0;
										if( FirstResiY > SequY)
										{
											if( Math.Abs(FirstResiY-SequY)>SequY*2)
											{
												moveA=amountMove/1.5;
												moveB=-amountMove/1.5;
											}
											else
											{
												moveA=-amountMove*2;
												moveB=amountMove;
											}
											}
										else if( FirstResiY < SequY)
										{
											if( Math.Abs(SequY-FirstResiY)>FirstResiY*2)
											{
												moveA=-amountMove/1.25;
												moveB=amountMove/1.25;
											}
											else
											{
												moveA=-amountMove*1.5;
												moveB=amountMove;
											}
										}
										FirstResidueToLink.Fragment.Translate(0,moveA);
										sg.Fragment.Translate(0,moveB);
									}
								}
								if( mainAbbrevOfLinkMolecule!=null)
								{
									// Bonds residue 1 to linker point A and residue 2 to linker
									// point B, then updates all four attachment points.
									if( mainAbbrevOfLinkMolecule.GetAttachmentPointSgroup_A()!=null&&mainAbbrevOfLinkMolecule.GetAttachmentPointSgroup_B()!=null)
									{
										Bond newBond=Edit.AddBond(this.Editor.Molecule,A_id1.AttachmentAtom,mainAbbrevOfLinkMolecule.GetAttachmentPointSgroup_A().AttachmentAtom,Bond.BondTypeEnum.SINGLE);		
										Bond anotherBond=Edit.AddBond(this.Editor.Molecule,A_id2.AttachmentAtom,mainAbbrevOfLinkMolecule.GetAttachmentPointSgroup_B().AttachmentAtom,Bond.BondTypeEnum.SINGLE);
										mainAbbrevOfLinkMolecule.UpdateAttachmentInfo(mainAbbrevOfLinkMolecule.GetAttachmentPointSgroup_A(),newBond,true);
										mainAbbrevOfLinkMolecule.UpdateAttachmentInfo(mainAbbrevOfLinkMolecule.GetAttachmentPointSgroup_B(),anotherBond,true);
										FirstResidueToLink.UpdateAttachmentInfo(A_id1,newBond,true);
										sg.UpdateAttachmentInfo(A_id2,anotherBond,true);

										SequenceUnit tempSequencedResidue1 = mainAbbrevOfLinkMolecule.RelatedSeqUnit;
										if( seqU1!=null && seqU2!=null && tempSequencedResidue1!=null)
										{
											// The linker is recorded as two Disulfide links,
											// residue 1 to linker and linker to residue 2;
											// numbering is merged when renumbering on crosslinks
											// is enabled.
											Disulfide.CreateDisulfide( seqU1, tempSequencedResidue1, this.Editor.Molecule, false );
											//merge sequence detail->linker structure->tempSequencedResidue1
											if( this.Editor.Renderer.prefs.RenumberSequenceOnCrosslinking && seqU1.Sequence!=tempSequencedResidue1.Sequence)
												Sequence.MergeSequenceID(seqU1.Sequence,tempSequencedResidue1.Sequence,true);
											Disulfide.CreateDisulfide( tempSequencedResidue1, seqU2, this.Editor.Molecule, false );
											//merge sequence detail ->tempSequencedResidue1->third residue to attach
											if( this.Editor.Renderer.prefs.RenumberSequenceOnCrosslinking && tempSequencedResidue1.Sequence!=seqU2.Sequence)
												Sequence.MergeSequenceID(tempSequencedResidue1.Sequence,seqU2.Sequence,true);
											// Both residues are marked modified and given
											// cross-link markers using the standard bond length.
											seqU1.ModifiedFlag=true;
											seqU2.ModifiedFlag=true;
											FirstResidueToLink.SetSequenceCrosslink(this.Editor.Renderer.prefs.StandardBondLength);
											sg.SetSequenceCrosslink(this.Editor.Renderer.prefs.StandardBondLength);
										}
									}
								}
								
								this.Editor.EndUndoBlock();
							}
						}
					}
				}
			}
			// Linking state is always cleared at the end, whether the link was made or cancelled.
			if( this.LinkerMolecule!=null)
			{
				LinkerMolecule.RemoveAllChildren();
				LinkerMolecule=null;
			}
			this.FirstResidueToLink=null;
			this.AddingLinker=false;
			if( this.TemporaryMoleculeDuringLinking!=null)
			{
				this.TemporaryMoleculeDuringLinking.DestroyAllChildren();
				TemporaryMoleculeDuringLinking=null;
			}
			this.Editor.Renderer.Refresh();
		}/*AddLinkerToStructure()*/

		/// <summary>
		/// Abandons a link in progress: aborts the open undo block and clears all linking state,
		/// without refreshing the view.
		/// </summary>
		internal void CancelLinking()
		{
			this.Editor.AbortUndoBlock();
			if( LinkerMolecule!=null)
			{
				LinkerMolecule.RemoveAllChildren();
				LinkerMolecule=null;
			}
			FirstResidueToLink=null;
			this.AddingLinker=false;
			if( this.TemporaryMoleculeDuringLinking!=null)
			{
				this.TemporaryMoleculeDuringLinking.DestroyAllChildren();
				TemporaryMoleculeDuringLinking=null;
			}
		}/*CancelLinking()*/
		
		/// <summary>
		/// Ends typing and, after an optional OK/Cancel prompt, routes clicks to the template tool;
		/// callers in this file pass false, so no prompt is shown.
		/// </summary>
		private bool StartDelegate2TemplateTool(Molecule templ,ButtonItemBase btn,bool bWarnMsg)
		{
			string name=templ.Name;
			DialogResult ret=DialogResult.OK;
			bool bResult=false;
			this.EndEditing();
			if( bWarnMsg)
			{
				string warn0="Residue "+name+" does not have two attachment points.";
				string warn1="Click OK to continue and insert this residue by mouse click on canvas.";
				string warn2="Click Cancel to return to the program.";
				string warn=warn0+Environment.NewLine+warn1+Environment.NewLine+warn2;
				ret = MessageBox.Show(this.Editor.Integrator as Form,warn, "CALSARIX Draw", MessageBoxButtons.OKCancel,MessageBoxIcon.Asterisk);
			}
			// The base TemplateMolecule and the private tool's Template both get the template, and
			// the button is remembered for unchecking.
			if( ret==DialogResult.OK) 
			{ 
				TemplateMolecule=templ;
				this.tbBtn=btn; 
				DelegatingToTemplateTool=true;
				if( this.privateTemplateTool!=null)
					privateTemplateTool.Template=templ;
				bResult=true;
			} 
			return bResult;
		}/*StartDelegate2TemplateTool()*/

		private bool StartDelegate2TemplateToolNoMsg(Molecule templ,ButtonItemBase btn)
		{
			return StartDelegate2TemplateTool(templ,btn,false);
		}/*StartDelegate2TemplateToolNoMsg()*/
		
		/// <summary>
		/// Does nothing unless delegating; the strip text returns to the generic tool's button
		/// tooltip.
		/// </summary>
		private void EndDelegate2TemplateTool()
		{
			if(this.DelegatingToTemplateTool)
			{
				if( tbBtn!=null)
					tbBtn.Checked=false;
				DelegatingToTemplateTool=false;
				this.tbBtn=null;
				TemplateMolecule=null;
				this.Editor.CurrentToolStripText=this.Editor.GenericTool.Button.ToolTipText;
			}
		}/*EndDelegate2TemplateTool()*/
		
		/// <summary>
		/// Looks the text up in the current template group.
		/// </summary>
		private Molecule SearchTemplate(string text,bool exact)
		{
			Molecule template=null;
			// Mode three searches with the last argument true first and then false, filtering
			// pseudoatom-coded templates on the second search.
			if( this.IsModeThree)
			{
				if(this.templateGroupName!=null)
					template=templateStore.FindTemplateInToolbar(text,templateGroupName,exact,true);
				if(template==null)
				{
					template=templateStore.FindTemplateInToolbar(text,templateGroupName,exact,false);
					if( !exact)
					{
						// In three mode, non-exact search skips templates that carry a pseudoatom
						// code; exact search rejects them.
						while( template!=null && template.PseudoatomCode.Length>0)
							template=templateStore.FindNextTemplateInToolbar(templateGroupName,exact,false);
					}
					else
					{
						if( (template!=null) && (template.PseudoatomCode.Length>0))
							template=null;
					}
				}
			}
			else
			{
				// Other modes run a single search with the last argument false.
				if(this.templateGroupName!=null)
					template=templateStore.FindTemplateInToolbar(text,templateGroupName,exact,false);
			}
			return template;
		}	/*SearchTemplate()*/
		
		/// <summary>
		/// Rebuilds lookIn and atcList. A SequenceEditorTool with CurrentFolders gathers every
		/// folder; otherwise only the first folder is used.
		/// </summary>
		internal void UpdateStandardAbbreviations()
		{
			this.lookIn.Clear();
			this.atcList.Clear();
			AbbreviationToolbarContents atc = null;
			// Mode three collects DisplayNames, other modes OneLetterDisplayNames.
			if(this is CALSARIX.Draw.Modules.Editor.Tools.SequenceEditorTool
				&& ((this as CALSARIX.Draw.Modules.Editor.Tools.SequenceEditorTool).CurrentFolders !=null))
			{
				foreach(MolTypeGroup mtg in (this as CALSARIX.Draw.Modules.Editor.Tools.SequenceEditorTool).CurrentFolders)
				{
					atc = Sgroup.StandardAbbreviations.GetToolbarContents(mtg.MolType);
					if( atc!=null)
					{
						lookIn.AddRange(this.IsModeThree?atc.DisplayNames:atc.OneLetterDisplayNames);
						atcList.Add(atc);
					}
				}
			}
			else
			{
				atc = Sgroup.StandardAbbreviations.GetToolbarContents((Folders[0] as MolTypeGroup).MolType);
				if( atc!=null)
				{
					this.lookIn=this.IsModeThree?atc.DisplayNames:atc.OneLetterDisplayNames;
					atcList.Add(atc);
				}
			}
		}
		/// <summary>
		/// Same as the parameterless overload, except that outside the editor subclass the folder
		/// whose Name equals SequenceType is used.
		/// </summary>
		internal void UpdateStandardAbbreviations(string SequenceType)
		{
			try
			{
				this.lookIn.Clear();
				this.atcList.Clear();
				AbbreviationToolbarContents atc = null;
				if(this is SequenceEditorTool
					&& ((this as SequenceEditorTool).CurrentFolders !=null))
				{
					foreach(MolTypeGroup mtg in (this as SequenceEditorTool).CurrentFolders)
					{
						atc = Sgroup.StandardAbbreviations.GetToolbarContents(mtg.MolType);
						if( atc!=null)
						{
							lookIn.AddRange(this.IsModeThree?atc.DisplayNames:atc.OneLetterDisplayNames);
							atcList.Add(atc);
						}
					}
				}
				else
				{
					int k =0;
					for(int i=0;i<Folders.Count;i++)
					{
						if((Folders[i] as MolTypeGroup).Name == SequenceType)
						{
                           k=i;
							break;
						}
					}
					// When no folder matches SequenceType, k stays 0 and the first folder is used.
					atc = Sgroup.StandardAbbreviations.GetToolbarContents((Folders[k] as MolTypeGroup).MolType);
					if( atc!=null)
					{
						this.lookIn=this.IsModeThree?atc.DisplayNames:atc.OneLetterDisplayNames;
						atcList.Add(atc);
					}
				}
			}
			catch(Exception excp)
			{
				throw excp;
			} 
		}
		
		private Molecule SearchStandardAbbreviations(string text,bool exact)
		{
			return(this.SearchStandardAbbreviations(text,exact,false));
		}/*SearchStandardAbbreviations()*/
		
		/// <summary>
		/// Finds the template for a residue code: exact match in lookIn first, then a three-letter
		/// display lookup, then, when not exact, the first prefix match.
		/// </summary>
		private Molecule SearchStandardAbbreviations(string text,bool exact,bool ignoreCaseSensitive)
		{
			Molecule template = null;
			string displayName=null;
			if((Sgroup.StandardAbbreviations!=null)
				&& (Folders.Count>0) 
				&& (Folders[0] is MolTypeGroup)
				&& text!=null)
			{
				// In these calls ignoreCaseSensitive=true makes the lookup case-sensitive, and it
				// also skips the upper-casing of the text.
				bool bCaseSensitive=this.Editor.Renderer.prefs.MakeSequenceToolCaseSensitive | ignoreCaseSensitive;
				// For example, with case sensitivity off, "ala" is searched as "ALA".
				if( !ignoreCaseSensitive && !this.Editor.Renderer.prefs.MakeSequenceToolCaseSensitive)
					text=text.ToUpper();
				if( this.lookIn!=null && this.atcList!=null)
				{
					string testString=text;
					if( !ignoreCaseSensitive && !this.Editor.Renderer.prefs.MakeSequenceToolCaseSensitive)
						testString=testString.ToUpper();
					// The index only shows the code exists; the abbreviation is then taken from
					// the first toolbar contents that has it.
					int foundIndex=this.lookIn.IndexOf(testString);
					if(foundIndex>=0)
					{
						Abbreviation abb = null;
						foreach(AbbreviationToolbarContents atC in atcList)
						{				
							abb = this.IsModeThree?atC.GetAbbreviation(testString,bCaseSensitive):atC.GetAbbreviationByOneLetterDisplayName(testString,bCaseSensitive);
							if(abb!=null)
								break;
						}
						if(abb!=null)
						{
							template=abb.MolFileContent;
							if( template!=null)
								displayName=testString;
						}
					}
					else if( this.Editor.IsThreeLetterDisplay)
					{
						// In three-letter display a code missing from lookIn is still tried as a
						// display name in every toolbar.
						Abbreviation abb = null;
						foreach(AbbreviationToolbarContents atC in atcList)
						{
							abb = atC.GetAbbreviation(testString,bCaseSensitive);
							if(abb!=null)
								break;
						}
						if(abb!=null)
						{
							template=abb.MolFileContent;
							if( template!=null)
								displayName=testString;
						}
					}
					// Non-exact mode returns the first code that starts with the typed text;
					// callers use this to keep the text box open while the user is still typing a
					// partial code.
					if( template==null && !exact)
					{
						// For example, "AR" with lookIn "ALA" and "ARG" returns the template for
						// "ARG", with display name "ARG".
						foreach(string testItem in lookIn)
						{
							testString=testItem;
							if( !this.Editor.Renderer.prefs.MakeSequenceToolCaseSensitive)
								testString=testString.ToUpper();
							if(testString.StartsWith(text))
							{
								Abbreviation abb = null;
								foreach(AbbreviationToolbarContents atC in atcList)
								{							
									abb = this.IsModeThree?atC.GetAbbreviation(testItem,bCaseSensitive):atC.GetAbbreviationByOneLetterDisplayName(testItem,bCaseSensitive);
									if(abb!=null)
										break;
								}
								if(abb!=null)
								{
									template=abb.MolFileContent;
									if( template!=null)
									{
										displayName=testItem;
										break;
									}
								}
							}
						}
					}
				}
			}
			// The found template's main abbreviation is set to the current display style and its
			// text to the matched name.
			if(template!=null)
			{  // update for sequence fitting
				Sgroup s_abbrev=template.GetMainAbbrev();
				if(s_abbrev!=null)
				{
					s_abbrev.ThreeLetterDisplay=this.Editor.IsThreeLetterDisplay;
					if(displayName!=null)
					{
						s_abbrev.Text=displayName;
						// In three-letter display the visible text becomes the DisplayName.
						if(this.Editor.IsThreeLetterDisplay)
							s_abbrev.Text = s_abbrev.DisplayName;
					}
				}
			}
			return(template);
		}/*SearchStandardAbbreviations()*/
		
		/// <summary>
		/// Returns a protecting-group template: a match whose main abbreviation is a sequence
		/// residue is skipped on non-exact search, and rejected when exact.
		/// </summary>
		private Molecule SearchProtectingTemplate(string text,bool exact)
		{
			Molecule m = null;
			bool bIsProtectingGroup=false;
			if(this.templateGroupName!=null)
			{
				// The first search decides whether the non-exact loop below has to look further.
				m=templateStore.FindTemplateInToolbar(text,templateGroupName,exact,false);
				if(m!=null)
				{
					Sgroup mainAbbrev=m.GetMainAbbrev();
					if( mainAbbrev!=null && mainAbbrev.IsSequenceAbbreviation())
						bIsProtectingGroup=true;					
				}
				// Protecting-group search skips templates whose main abbreviation is a sequence
				// residue, and returns null if only such templates remain.
				if((m == null || bIsProtectingGroup) && !exact)
				{
					while( m!=null && bIsProtectingGroup)
					{
						bIsProtectingGroup=false;
						m=templateStore.FindNextTemplateInToolbar(templateGroupName,exact,false);
						if( m!=null)
						{
							Sgroup mainAbbrev=m.GetMainAbbrev();
							if( mainAbbrev!=null && mainAbbrev.IsSequenceAbbreviation())
								bIsProtectingGroup=true;	
						}
					}
				}
			}
			// If the last template looked at is still a residue, nothing is returned.
			if( bIsProtectingGroup)
				return null;
			else
				return m;
			
		}	/*SearchProtectingTemplate()*/
		
		public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs e,  CanvasObject canvasObject, Canvas canvas)
		{
			base.AddMenuItemsToPopup(currentMenuItems,e,canvasObject,canvas);
		}
		
		/// <summary>
		/// Molecule type of the first folder, or null when it is missing or not a MolTypeGroup.
		/// </summary>
		public string MolType
		{
			get
			{
				string molType=null;
				if( Folders!=null && Folders.Count>0 && Folders[0] is MolTypeGroup)
				{
					molType=(Folders[0] as MolTypeGroup).MolType;
				}
				return(molType);
			}
		}/*MolType.get()*/
		
		/// <summary>
		/// Rebuilds both display-name lists from atcList, trimming names and skipping empty ones;
		/// mode is read directly here.
		/// </summary>
		public void CollectDisplayNames()
		{
			if( this.atcList!=null)
			{
				this._oneLetterDisplayNames = new ArrayList();
				this._multiLetterDisplayNames = new ArrayList();
				
				foreach(AbbreviationToolbarContents atc in this.atcList)
				{
					// One-letter names are stored as chars and longer names as strings;
					// ProcessSequences depends on that difference in type when it reads a match.
					foreach(string displayName in (this.mode==Mode.Three)?atc.DisplayNames:atc.OneLetterDisplayNames)
					{
						if( displayName!=null)
						{
							string nextDisplayName=displayName.Trim();
							int pos = nextDisplayName.Length;
							if(pos !=0)
							{
								// One character goes in as a char, anything longer as a string.
								if(pos == 1)
								{								 
									this._oneLetterDisplayNames.Add(nextDisplayName[0]);
								}								 
								else
								{
									this._multiLetterDisplayNames.Add(nextDisplayName);
								}
							}
						}
					}
				}
			}
		}/*CollectDisplayNames()*/
		
		/// <summary>
		/// Null for a blank line, when no display names are loaded, or when the line produced no
		/// residues or failed to parse.
		/// </summary>
		public ArrayList ParseSequence(string theLine)
		{
			ArrayList sequences = null;		    
			if(theLine!=null && theLine.Trim().Length>0)
			{
				if(_oneLetterDisplayNames.Count>0 || this._multiLetterDisplayNames.Count>0)
				{
					sequences = ProcessSequences(theLine);
					if( sequences!=null && sequences.Count==0)
						sequences=null;
				}
			}

			return sequences;
		}/*ParseSequence()*/
		
		public override bool PasteSequence(ArrayList theLines)
		{
			return this.PasteSequence(theLines,false);
		}
		
		/// <summary>
		/// The list is copied to a string array; a non-string entry makes the copy throw, which is
		/// written to the console and gives false.
		/// </summary>
		public bool PasteSequence(ArrayList theLines, bool doAdjust)
		{
			try
			{
				string[] itemsToPaste=(string[]) theLines.ToArray(typeof(string));
				return(this.PasteSequence(itemsToPaste, doAdjust));
			}
			catch (Exception exc)
			{
				System.Console.Out.WriteLine(exc.Message);
				System.Console.Out.WriteLine(exc.StackTrace);
			}
			return false;
		}

		public  bool PasteSequence(string[] theLines)
		{
			return(this.PasteSequence(theLines,false));
		}/*PasteSequence()*/
		
		public bool PasteSequence(string[] theLines,bool doAdjust)
		{
			bool bResult=false;
			if(theLines !=null)
			{
				// Without display names nothing is pasted and false is returned.
				if(_oneLetterDisplayNames.Count>0 || this._multiLetterDisplayNames.Count>0)
				{			
					bResult=true;
					ArrayList moleculesTobeAdded=new ArrayList();
					// Every line is parsed before any is added, so a bad line leaves the document
					// unchanged.
					foreach(string theLine in theLines)
					{
						
						if( theLine.Trim().Length>0)
						{
							ArrayList sequenceMolecules = this.ParseSequence(theLine);
							
							if (sequenceMolecules !=null && sequenceMolecules.Count >0)
							{
								moleculesTobeAdded.Add(sequenceMolecules);
							}
							else
							{
								// a line could not be parsed, nothing is pasted
								moleculesTobeAdded=null;
								bResult=false;
								break;
							}
						}
					}
					if( moleculesTobeAdded!=null && moleculesTobeAdded.Count>0)
					{
						this.Editor.Molecule.IsEmpty();
						// The whole paste is one undo block.
						this.Editor.BeginUndoBlock("import external sequence");
						// speeds up the sequence drop: fragments are perceived once at the end
						Bond.DisableMaySplitFragment=true;
						this.Editor.Molecule.DisableFindRings=true;
						bool bCanStart=true;
						foreach(ArrayList arrayTobeAdded in moleculesTobeAdded)
						{
							// Each pasted line after the first starts on a new visual row.
							if( !bCanStart)
								this.MoveEditToNextLine();
							else
								bCanStart=false;
							foreach(Molecule molecule in arrayTobeAdded)
							{
								// Each residue goes in at the current structure anchor, which
								// AddTemplate moves along the chain.
								TemplateErrorEnum error=this.AddTemplate(molecule,dXdownStruct,dYdownStruct);
								if(error == TemplateErrorEnum.Success)
								{
									this.EndEditing();
									StartEditing();
								}
								else
								{
									this.EndEditing();
									MessageBox.Show(this.Editor.Integrator as Form,TemplateError2Msg(error,molecule.GetGuiName()), strErrTitte, MessageBoxButtons.OK, MessageBoxIcon.None);
									StartEditing();
								}
							}
						}
						// Fragment splitting is enabled again and fragments are worked out once
						// for the whole paste.
						Bond.DisableMaySplitFragment=false;
						Fragment.PerceiveFragments(this.Editor.Molecule);
						// Realigns when either wrap size or block size is positive; WrapupChain
						// requires both.
						if( this.Editor.Renderer.prefs.SequenceGroupWrapSize>0 || this.Editor.Renderer.prefs.SequenceGroupBlockSize>0)
							this.Editor.Molecule.ReAlignSequence(this.Editor.Renderer.prefs.SequenceGroupWrapSize,this.Editor.Renderer.prefs.SequenceGroupBlockSize,this.GetSequenceBondLength(), CALSARIX.Draw.Chemistry.Sgroup.BaseSequenceHeight); 
						if( doAdjust)
							this.Editor.AdjustStructureToDocument(this.Editor.Molecule,false,false);
						
						// hashH is 0.8 times ObjectLength, the same value as
						// GetSequenceBondLength.
						int blockSize=this.Editor.Renderer.prefs.SequenceGroupBlockSize;
						int wrapSize=this.Editor.Renderer.prefs.SequenceGroupWrapSize;
						double hashH=this.Editor.Renderer.ObjectLength*0.8;
						double blockH=Sgroup.BaseSequenceHeight; // anchor y base line.
						// Converts for sequence view when the molecule is in that view, or when it
						// has none and the preference asks for it.
						if( this.Editor.Molecule.SequenceView==Molecule.SequenceViewEnum.SequenceView || (this.Editor.Molecule.SequenceView==Molecule.SequenceViewEnum.None && this.Editor.Renderer.prefs.ShowSequenceView))
							this.Editor.Molecule.ConvertSequenceMoleculeForSequenceView(wrapSize, blockSize,  hashH,  blockH );
						// Ring finding is enabled again and run once at the end.
						this.Editor.Molecule.DisableFindRings=false;
						this.Editor.Molecule.FindRings();
						this.Editor.EndUndoBlock();
						// Objects created while undo recording was off get the undo manager
						// reattached, so later edits to them can be undone.
						this.ResetMoleculeUndoManager();
					}
				}
			}
			// The view is refreshed even when nothing was pasted.
			this.Editor.Renderer.UpdateContents();
			this.Editor.Refresh();
			
			return bResult;
		}/*PasteSequence()*/
		
		// manually register all objects in the molecule. Especially the ones who couldn't be found yet
		protected void ResetMoleculeUndoManager()
		{
			// Sets the editor's undo manager as listener on every atom, bond, fragment, Sgroup and
			// attachment point Sgroup in the molecule.
			if(this.Editor.UndoManager!=null && this.Editor.Molecule!=null)
			{
				if(this.Editor.Molecule.AtomCount>0)
				{
					foreach(Atom atom in this.Editor.Molecule.Atoms)
						atom.UndoableEditListener=this.Editor.UndoManager;
				}
				if(this.Editor.Molecule.BondCount>0)
				{
					foreach(Bond bond in this.Editor.Molecule.Bonds)
						bond.UndoableEditListener=this.Editor.UndoManager;
				}
				ArrayList fragments=this.Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
				if( fragments!=null && fragments.Count>0)
				{
					foreach(Fragment fragment in fragments)
						fragment.UndoableEditListener=this.Editor.UndoManager;
				}
				ArrayList residues=this.Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);
				if( residues!=null && residues.Count>0)
				{
					foreach(Sgroup residue in residues)
					{
						residue.UndoableEditListener=this.Editor.UndoManager;
					}
				}
				ArrayList attachmentPoints=this.Editor.Molecule.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
				if( attachmentPoints!=null && attachmentPoints.Count>0)
				{
					foreach(AttachmentPointSgroup attach in attachmentPoints)
					{
						attach.UndoableEditListener=this.Editor.UndoManager;
					}
				}
			}
		}/*ResetMoleculeUndoManager()*/
		
		// in: wasLine, string to be parsed
		// returns the list of residue templates, or null if the line cannot be parsed
		protected ArrayList ProcessSequences(string wasLine)
		{
			bool preUndoableStatus= Node.UNDOABLE;
			// Undo recording is switched off while the parse builds template molecules and is
			// restored in finally, so a failed parse leaves no undo entries and never leaves
			// recording switched off.
			Node.UNDOABLE=false;
			ArrayList parsedMols=new ArrayList();
			
			try
			{
				if( wasLine!=null && wasLine.Length>0 && this._oneLetterDisplayNames!=null && _multiLetterDisplayNames!=null)
				{
					if(_oneLetterDisplayNames.Count>0 || this._multiLetterDisplayNames.Count>0)
					{
						if( wasLine != null && wasLine.Trim().Length > 0)
						{
							// Padding with a space at each end means every residue code, including
							// the first and last, is preceded and followed by a space, which the
							// "value+space" prefix test and the currentLine[i-1] check rely on.
							string currentLine=" "+wasLine.Trim().Replace("\t"," ")+" ";
							if(!this.Editor.Renderer.prefs.MakeSequenceToolCaseSensitive)
								currentLine=currentLine.ToUpper();
							// Every character outside letters and digits becomes a space, so
							// separators such as dashes, dots or commas all act as word breaks;
							// the ignore-case flag keeps lowercase letters when the line was not
							// upper-cased.
							currentLine = System.Text.RegularExpressions.Regex.Replace(currentLine,"[^a-z0-9]"," ",System.Text.RegularExpressions.RegexOptions.IgnoreCase);
							// For example, "Ala-Gly" with case sensitivity off becomes " ALA GLY
							// ": "ALA" matches at index 1 and i jumps to 4, the loop moves to 5,
							// and "GLY" matches there.
							for( int i=0; i<currentLine.Length;i++)
							{
								// Spaces only separate codes and are skipped.
								if( currentLine[i]!=' ')
								{
									// sameLine is the rest of the line starting at the current
									// character.
									string sameLine=currentLine.Substring(i);
									ArrayList acceptableDataList=new ArrayList();
									foreach( string strValue in _multiLetterDisplayNames)
									{
										string value=strValue;
										if( !this.Editor.Renderer.prefs.MakeSequenceToolCaseSensitive)
											value=value.ToUpper();
										// A multi-letter code only matches as a whole word: it
										// must start right after a space and be followed by one.
										// For example, in " ALA GLY ", "ALA" matches at index 1,
										// but "LA" cannot match at index 2.
										if( sameLine.StartsWith(value+" ") && currentLine[i-1]==' ')
											acceptableDataList.Add(strValue);
									}
									// One-letter codes are tried only when no multi-letter code
									// matched at this position, so multi-letter names win over
									// single characters.
									if( acceptableDataList.Count==0)
									{
										foreach( char cc in _oneLetterDisplayNames)
										{
											if( sameLine[0]==cc)
												acceptableDataList.Add(cc);
										}
									}
									// For example, " 5ACD3 " has length 7 and trimmed length 5, so
									// '5' at index 1 and '3' at index 5 are the accepted end
									// positions.
									if( acceptableDataList.Count==0)
									{
										// only a 5' or 3' end marker is allowed at either end of the line
										string trimNext=currentLine.Trim();
										// An unmatched character is accepted only at the first
										// position (i==1, right after the padding space) or at the
										// last, and only when it is '5' or '3'. Any other unknown
										// token makes the whole line fail.
										if( i==1 || i == trimNext.Length)
										{
											if( sameLine[0]!='5' && sameLine[0]!='3')
												return null;
										}
										else	return null;
									}
									else if( acceptableDataList.Count>1)
									{
										// take the longest one
										int pos=0;
										// When several multi-letter codes fit, the longest one
										// wins. For example, with "AL" and "ALA" both listed, "
										// ALA " produces "ALA".
										for(int j=1; j<acceptableDataList.Count;j++)
										{
											if( acceptableDataList[j].ToString().Length>acceptableDataList[pos].ToString().Length)
												pos=j;
										}
										Molecule mol=SearchStandardAbbreviations(acceptableDataList[pos].ToString(),true);
										if( mol == null)
											return null;
										parsedMols.Add(mol); 
										// Skip past the matched code; the loop's own i++ then also
										// skips the trailing space.
										i+=acceptableDataList[pos].ToString().Length;
									}
									else if( acceptableDataList[0] is char)
									{
										// A one-letter match does not move i, so consecutive
										// letters such as "ACD" give three residues.
										Molecule mol=SearchStandardAbbreviations(acceptableDataList[0].ToString(),true);
										if( mol == null)
											return null;
										parsedMols.Add(mol); 
									}
									else
									{
										// A single multi-letter match skips its length, like the
										// longest-match case.
										Molecule mol=SearchStandardAbbreviations(acceptableDataList[0].ToString(),true);
										if( mol == null)
											return null;
										parsedMols.Add(mol);
										i+=acceptableDataList[0].ToString().Length;
									}




								}

							}
						}
					}
				}
			}
			finally
			{
				Node.UNDOABLE=preUndoableStatus;
			}
			return parsedMols;
		}/*ProcessSequences()*/
		
		
		/// <summary>
		/// Other codes give an empty string.
		/// </summary>
		public static string TemplateError2Msg(TemplateErrorEnum error, string text)
		{
			string errMsg=string.Empty;
			if( error==TemplateErrorEnum.NotFound)
			{
				errMsg="Residue "+ text +" is not found.";
			}
			else if ( error==TemplateErrorEnum.NoAbbrev)
			{
				errMsg="Template "+text+" does not have abbreviation with attachment point.";
			}
			else if ( error==TemplateErrorEnum.AttachError)
			{
				errMsg="Residue "+text+" does not have two attachment points.";
			}
			return errMsg;
		}/*TemplateError2Msg()*/

		/// <summary>
		/// Exact lookup, then the molecule overload; NotFound when no template matches.
		/// </summary>
		private TemplateErrorEnum AddTemplate(string text,double x,double y)
		{
			Molecule molt=SearchStandardAbbreviations(text,true);
			if( molt!=null)
			{
				return(AddTemplate(molt,x,y));
			}
			else return(TemplateErrorEnum.NotFound); // no matching residue for the text
		}/*AddTemplate()*/ 
		

		
		/// <summary>
		/// True only for Mode.Three.
		/// </summary>
		public bool IsModeThree
		{
			get
			{
				return (GetMode()==Mode.Three);
			}
		}

		/// <summary>
		/// In mode three, or with the three-letter peptide preference, an AA residue with a
		/// pseudoatom code shows it as three letters.
		/// </summary>
		protected override void AdjustNewTemplate(Molecule template)
		{
			bool bIsModeThree=false;
			Sgroup abbrev=null;
			if( template!=null)
				abbrev=template.GetMainAbbrev();
			if( abbrev==null)
				return;
			if( this.IsModeThree || this.Editor.Renderer.Preferences.ThreeLetterPeptideDisplay)
				bIsModeThree=true;
			if( bIsModeThree && abbrev.SuperatomClass.Equals("AA") && abbrev.PseudoatomCode.Length>0)
			{
				abbrev.ThreeLetterDisplay=true;
				// the closure label needs to be reflected as name
				if( abbrev.PseudoatomCode.IndexOf('[')<0 && abbrev.PseudoatomCode.IndexOf(']')<0)
				{
					// Text takes the code and the structure shifts by the length change. For
					// example, code length 3 and text length 1 give diff 2. Codes containing
					// brackets keep their text.
					int diff=abbrev.PseudoatomCode.Length-abbrev.Text.Length;
					abbrev.Text=abbrev.PseudoatomCode;
					abbrev.RepositionStructureOnTextChange(diff,this.Editor.Renderer.Preferences.LabelHeight*this.GetSequenceBondLength());
				}
			}
			
		}
		/// <summary>
		/// Runs after AddTemplate put the new residue in the document at (canvasX, canvasY): it is
		/// inserted in front of the target residue when one exists, otherwise it starts a new
		/// chain.
		/// </summary>
		protected override void AdjustAllAfterAddingTemplate(Molecule template, double canvasX, double canvasY)
		{
			base.AdjustAllAfterAddingTemplate (template, canvasX,  canvasY);
			if( template!=null)
			{
				Sgroup abbrev=template.GetMainAbbrev();
				if( abbrev==null)
					return;
				// A template without both attachment points is left where it was placed.
				Atom leftAtom=abbrev.GetFirstAttachPoint();
				Atom rightAtom=abbrev.GetSecondAttachPoint();
				if( leftAtom==null || rightAtom==null)
				{
					return;
				}
				template.CenterAbbrevTo(canvasX,canvasY);
				AdjustNewTemplate(template);
				// A target that has left the document is dropped, so a new chain is started.
				if( this.currentAbbrevToConnect!=null && !this.currentAbbrevToConnect.HasParent(this.Editor.Molecule))
					currentAbbrevToConnect=null;
				// Insert case: the new residue's right atom bonds to the target's left atom, and
				// the old link from the previous residue is moved onto the new residue's left
				// side.
				if( currentAbbrevToConnect!=null)
				{
					Point3d cursorPos=this.currentAbbrevToConnect.GetCenterPosition();
					// a new residue may be put at any location and snaps to the closest residue
					Atom metalRightAtom=abbrev.GetSecondAttachPoint();
					if( metalRightAtom==null)
						metalRightAtom=abbrev.GetRightAttachPoint();
					// For a leaving-group target, its single atom is the connection point.
					Atom otherLeftAtom=null;
					if( currentAbbrevToConnect.IsSequenceAbbreviation())
					{
						otherLeftAtom=currentAbbrevToConnect.GetFirstAttachPoint();
						if( otherLeftAtom==null)
							otherLeftAtom=currentAbbrevToConnect.GetLeftAttachPoint();
					}
					else if( currentAbbrevToConnect.SuperatomClass.Equals("LGRP"))
					{
						otherLeftAtom=(Atom)currentAbbrevToConnect.GetChild(Atom.OTYPE);
					}
					
					// An expanded target is measured from its left attachment atom rather than its
					// centre.
					if( currentAbbrevToConnect.ExpandedFlag)
					{
						cursorPos=otherLeftAtom.Xyz;
					}
					// A residue on the same baseline snaps to the x of the residue being connected
					// to; after a line wrap (onNextLine) the clicked x is kept.
					if( dYdown-Sgroup.BaseSequenceHeight!=cursorPos.y && !this.onNextLine)
						canvasX=cursorPos.x;
					template.CenterAbbrevTo(canvasX,canvasY);
					
					//  Disconnect abbreviation in front of selected residue and also
					//  disconnect leaving group in front of current template if any
					Sgroup preAbbrev=currentAbbrevToConnect.GetAbbrevPrevious();
					// Leaving groups on each end of the incoming template.
					Sgroup leaveGrp1=template.GetNthLeavingGroup(1);
					Sgroup leaveGrp2=template.GetNthLeavingGroup(2);
					// The incoming residue's right leaving group gives way to the existing chain.
					// If the target is itself a leaving group, it takes that group's text and atom
					// properties instead.
					if(leaveGrp2!=null)
					{
						
						if( currentAbbrevToConnect.IsLeavingGroup()) // RH leaving group, no need to increase template
						{
							currentAbbrevToConnect.Text=leaveGrp2.Text;
							if( currentAbbrevToConnect.AtomCount>0 && leaveGrp2.AtomCount>0)
								currentAbbrevToConnect.GetAtom(0).CopyProperties(leaveGrp2.GetAtom(0));
						}
						if( leaveGrp2.ExpandedFlag)
							leaveGrp2.ExpandedFlag=false;
						leaveGrp2.Destroy();
					}
					// Bonding the new residue's right attachment atom to the target's left one
					// inserts the new residue in front of currentAbbrevToConnect.
					Bond newBond=Edit.AddBond(this.Editor.Molecule,rightAtom,otherLeftAtom,Bond.BondTypeEnum.SINGLE);
					// The new bond becomes the cursor and the column moves one on.
					this.currentObject=newBond;
					this.currentColNum+=1;
					// The old bond to the previous residue is one of otherLeftAtom's bonds.
					ArrayList otherBonds=otherLeftAtom.Bonds;

					Atom firstAtom=abbrev.GetFirstAttachPoint();
					Bond bondToBeRemoved =null;
					// Finds the old bond between the previous residue and the target, which is cut
					// after the attachment points are rewired.
					if( otherBonds!=null && preAbbrev!=null)
					{
						foreach(Bond bond in otherBonds)
							if( preAbbrev.HasChild(bond))
								bondToBeRemoved=bond;
						// A leaving group in front of the target is destroyed; a real residue is
						// bonded to the new residue's left side instead.
						if( "LGRP".Equals(preAbbrev.SuperatomClass))
						{
							if( preAbbrev.ExpandedFlag)
								preAbbrev.ExpandedFlag=false;
							preAbbrev.Destroy();
						}
						else
						{
							Atom metalLeftAtom=preAbbrev.GetSecondAttachPoint();
							if( metalLeftAtom==null)
								metalLeftAtom=preAbbrev.GetRightAttachPoint();
							// The new residue's left atom is bonded to the previous residue's exit
							// atom.
							Bond metalBond=Edit.AddBond(this.Editor.Molecule,firstAtom,metalLeftAtom,Bond.BondTypeEnum.SINGLE);
							
							// An expanded residue is nudged so its leftmost atom sits at canvasX.
							if( abbrev.ExpandedFlag)
							{
								double nudge	= canvasX-abbrev.GetLeftmostAtom().Xyz.x;
								TranslateConnectedAtom(firstAtom,metalBond,nudge,0,true);
							}
							
							
							if( leaveGrp1!=null)
							{
								if(leaveGrp1.ExpandedFlag)
									leaveGrp1.ExpandedFlag=false;
								leaveGrp1.Destroy();
							}
							// Attachment point sgroups hold [attachment atom, leaving atom]. The
							// leaving atom slot of each end is repointed at the new neighbour atom
							// so the chain links stay consistent.
							AttachmentPointSgroup lSgroup=abbrev.GetNthAttachSgroup(1);
							if( lSgroup!=null)
							{
								if(lSgroup.AtomCount>=2)
								{
									Atom firstAPAtom=(Atom) lSgroup.Atoms[1];
									lSgroup.RemoveChild(firstAPAtom);
								}
								lSgroup.AddChild(metalLeftAtom);
							}
							// The previous residue's exit point leaving slot changes from the
							// target's atom to the new residue's left atom, or is filled if empty.
							AttachmentPointSgroup rSgroup=preAbbrev.GetNthAttachSgroup(2);
							if( rSgroup!=null)
							{
								if(rSgroup.AtomCount>=2)
								{
									Atom secondAPAtom=(Atom) rSgroup.Atoms[1];
									if( secondAPAtom.HasParent(currentAbbrevToConnect))
									{
										rSgroup.RemoveChild(secondAPAtom);
										rSgroup.AddChild(firstAtom);
									}
								}
								else
									rSgroup.AddChild(firstAtom);
							}
						}
					}
					// The new residue's exit leaving slot becomes the target's left atom.
					AttachmentPointSgroup rightSgroup=abbrev.GetNthAttachSgroup(2);
					if( rightSgroup!=null)
					{
						if(rightSgroup.AtomCount>=2)
						{
							Atom secondAPAtom=(Atom) rightSgroup.Atoms[1];
							rightSgroup.RemoveChild(secondAPAtom);
						}
						rightSgroup.AddChild(otherLeftAtom);
					}
					// The target's entry leaving slot becomes the new residue's right atom when it
					// pointed into the previous residue or was empty.
					AttachmentPointSgroup lastSgroup=currentAbbrevToConnect.GetNthAttachSgroup(1);
					if( lastSgroup!=null)
					{
						if(lastSgroup.AtomCount>=2 )
						{
							Atom secondAPAtom=(Atom) lastSgroup.Atoms[1];
							if( secondAPAtom.HasParent(preAbbrev))
							{
								lastSgroup.RemoveChild(secondAPAtom);
								lastSgroup.AddChild(rightAtom);
							}
						}
						else
							lastSgroup.AddChild(rightAtom);
					}
					
					// Connecting bonds are refreshed only after all slots are rewired.
					if( preAbbrev!=null)
					{
						preAbbrev.UpdateConnectingBond();
					}
					abbrev.UpdateConnectingBond();
					currentAbbrevToConnect.UpdateConnectingBond();

					// split the bond off from the fragments
					if( bondToBeRemoved!=null)
					{
						bondToBeRemoved.Destroy(false);
						bondToBeRemoved=null;
					}
					
					// Move bonded atoms of a given atom.
					double deltax=0;
					// Expanded residues push the target past their rightmost atom plus one bond
					// length; collapsed ones by label width.
					double deltay=0;
					double defBondLength=GetSequenceBondLength();
					if( abbrev.ExpandedFlag)
					{
						deltax=abbrev.GetRightmostAtom().Xyz.x-currentAbbrevToConnect.GetCenterPosition().x+defBondLength;
					}
					else                      
					{
						deltay=abbrev.GetCenterPosition().y-currentAbbrevToConnect.GetCenterPosition().y;
						// Collapsed residues shift by the label width (LabelHeight*bondLength*half
						// the text length) plus one bond length. For example, LabelHeight 1, bond
						// length 8 and a 3-character label give 1*8*1.5+8 = 20.
						deltax=this.Editor.Renderer.Preferences.LabelHeight*defBondLength*(abbrev.Text.Length*0.5)+defBondLength; //text width + balance space
						// When vertical misalignment is more than 10 units, the shift also covers
						// the gap to the x the residue was put at (snapped or kept above).
						if( deltay-0>10 || 0-deltay>10)
							deltax+=canvasX-currentAbbrevToConnect.GetCenterPosition().x;
					}
					
					int wrapSize = this.Editor.Renderer.prefs.SequenceGroupBlockSize;
					// An extra bond length is added at each block boundary. For example, with
					// block size 10, columns 10, 20, 30 and so on get a wider gap.
					if( wrapSize >0 && currentColNum%wrapSize == 0)
						deltax += defBondLength;
					// The horizontal move stops at row ends; the vertical one does not.
					TranslateConnectedAtom(otherLeftAtom, newBond, deltax, 0, true);
					TranslateConnectedAtom(otherLeftAtom, newBond, 0, deltay, false);

					// The new residue joins the previous residue's Sequence after its unit, and
					// its 1-based ID follows its index.
					Sgroup abbrevBefore=abbrev.GetAbbrevPrevious();
					if( abbrevBefore!=null && abbrevBefore.RelatedSeqUnit!=null)
					{
						Sequence preSequence=abbrevBefore.RelatedSeqUnit.Sequence;
						if( preSequence!=null)
						{
							preSequence.InsertSequenceUnit(abbrev,abbrevBefore.RelatedSeqUnit);
							// SequenceID is 1-based while SequenceIndex is 0-based.
							abbrev.SequenceID=abbrev.RelatedSeqUnit.SequenceIndex+1;
						}
					}
					else if( currentAbbrevToConnect!=null && currentAbbrevToConnect.RelatedSeqUnit!=null && currentAbbrevToConnect.RelatedSeqUnit.Sequence!=null)
					{
						// A target at index 0 gets the new residue in front of the whole Sequence.
						if( currentAbbrevToConnect.RelatedSeqUnit.SequenceIndex==0 && abbrev!=null)
						{
							currentAbbrevToConnect.RelatedSeqUnit.Sequence.InsertSequenceUnitFront(abbrev);
							abbrev.SequenceID=abbrev.RelatedSeqUnit.SequenceIndex+1;
						}
						else
						{
							// Target at index k>0 with no linked previous residue: the new residue
							// goes right after unit k-1.
							SequenceUnit prevSU=currentAbbrevToConnect.RelatedSeqUnit.Sequence.SequenceList[currentAbbrevToConnect.RelatedSeqUnit.SequenceIndex-1];
							if( prevSU!=null)
							{
								currentAbbrevToConnect.RelatedSeqUnit.Sequence.InsertSequenceUnit(abbrev,prevSU);
								abbrev.SequenceID=abbrev.RelatedSeqUnit.SequenceIndex+1;
							}
						}
					}
					
				}
				else
				{
					// New chain: the template's right leaving group becomes the target and its
					// bond the cursor, and the leaving group is pushed right to make room.
					this.currentAbbrevToConnect=template.GetNthLeavingGroup(2);
					if( currentAbbrevToConnect!=null)
					{
						Bond firstBond=null;
						Atom leavingAtom=null;
						ArrayList allBonds=abbrev.GetChildrenOfType(Bond.OTYPE);
						if( allBonds!=null)
						{
							foreach(Bond b in allBonds)
							{
								if( b.HasParent(currentAbbrevToConnect))
								{
									firstBond=b;
									currentObject=b;
									this.currentColNum+=1;
									leavingAtom = b.GetAtom(0).HasParent(currentAbbrevToConnect)?b.GetAtom(0):b.GetAtom(1);
									break;
								}
							}
						}
						// For example, block size 10 at column 10 turns a bond length of 8 into
						// 16.
						double deltax=0;
						double bondLength=GetSequenceBondLength();
						int wrapSize = this.Editor.Renderer.prefs.SequenceGroupBlockSize;
						// Doubles the gap at block boundaries.
						if( wrapSize >0 && currentColNum%wrapSize == 0)
							bondLength += bondLength;
						if( firstBond!=null && leavingAtom!=null)
						{
							if( abbrev.ExpandedFlag)
							{
								deltax=abbrev.GetRightmostAtom().Xyz.x-currentAbbrevToConnect.GetCenterPosition().x+bondLength;
							}
							else                      
							{
								deltax	= this.Editor.Renderer.Preferences.LabelHeight*bondLength*(abbrev.Text.Length*0.5)+abbrev.GetCenterPosition().x-currentAbbrevToConnect.GetCenterPosition().x+bondLength;//text width + balance space
							}
							TranslateConnectedAtom(leavingAtom, firstBond, deltax, 0, true);
						}
						AttachmentPointSgroup leftPoint=abbrev.GetLeftAttachmentPointSgroup();
						
						if( abbrev.ExpandedFlag==false && (leftPoint!=null) && leftPoint.LeavingAtom!=null && leftPoint.LeavingAtom.GetLeavingSgroupParent()!=null)
						{
							Atom attachPointGroupLeave=leftPoint.LeavingAtom;
							Sgroup surrgieryAbbrev=attachPointGroupLeave.GetLeavingSgroupParent();
							
							// An unexpanded left leaving group is moved left by its own label
							// width.
							deltax	= this.Editor.Renderer.Preferences.LabelHeight*bondLength *(surrgieryAbbrev.Text.Length*0.5)-abbrev.GetCenterPosition().x+surrgieryAbbrev.GetCenterPosition().x+bondLength;//text width + balance space
							TranslateConnectedAtom(attachPointGroupLeave,attachPointGroupLeave.Bonds[0] as Bond,-deltax,0,true);
						}
					}
					// No residue to connect to: the new residue starts its own Sequence, and its
					// SequenceID is its index plus one, so the first residue is 1.
					Sequence first_seq=new Sequence();
					Editor.Molecule.AddChild(first_seq);
					first_seq.Xyz=abbrev.DataCoord;
					first_seq.CreateSequenceUnit(abbrev);
					abbrev.SequenceID=abbrev.RelatedSeqUnit.SequenceIndex+1;
				}
				// The temporary template is destroyed, and the added residue is converted to the
				// internal compact form and becomes the anchor for the next insert.
				this.previousAbbrev=abbrev;
				// Leaves previousAbbrev on the compact form of the residue just added.
				template.Destroy();
				previousAbbrev=CALSARIX.Draw.Chemistry.Sgroup.ConvertFullToInternalSequence(previousAbbrev,Editor.Molecule);
			}
		}/*AdjustAllAfterAddingTemplate()*/
		
		
		/// <summary>
		/// Each selected atom is replaced by the template; returns Success without checking
		/// individual steps.
		/// </summary>
		private TemplateErrorEnum ReplaceSelectedAtomWithTemplate(Molecule mto)
		{
			// Selection is read from TheCanvas, not from the canvas the key came from.
			ArrayList selAtomList=GenericEditorTool.GetSelectedObjectsOfGivenType(this.TheCanvas,Atom.OTYPE);
			
			if( selAtomList!=null)
			{
				foreach(Atom a in selAtomList)
				{
					// Each selected atom is replaced by a template whose fuse atom takes over all
					// of the atom's bonds before the atom is destroyed.
					Molecule templateMol2Add=TemplateSupport.CreateTemplateAtAtom(this.Editor.Molecule,mto,a);
					templateMol2Add=this.Editor.Molecule.AddMolecule(templateMol2Add);
					ArrayList allBonds=a.Bonds;
					Atom fuseAtom=null;
					if( allBonds!=null)
					{
						// The backward loop allows the atom's bond list to change while bonds are
						// moved onto the fuse atom.
						for(int i=allBonds.Count-1; i>= 0; i--)
						{
							Bond b=allBonds[i] as Bond;
							// The fuse atom is fetched again for every bond.
							fuseAtom=TemplateSupport.GetFuseAtom(templateMol2Add);
							Sgroup.UpdateAttachAtomAtBond(b,a,fuseAtom);
							ArrayList parentSgroups=fuseAtom.GetParentsOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
							if( parentSgroups!=null)
							{
								foreach( CALSARIX.Draw.Chemistry.Sgroup s in parentSgroups)
									if( s.Type.Equals("SUP") && !s.HasChild(b))
										s.AddChild(b);
							}
						}
						
					}					
					// The template is centred on the replaced atom, and its fragment merged into
					// that atom's fragment before the atom is destroyed.
					templateMol2Add.CenterAbbrevTo(a.Xyz.x,a.Xyz.y);
					Fragment atomFrag=(Fragment) a.GetParent(Fragment.OTYPE);
					Fragment newAtomFrag=(Fragment) fuseAtom.GetParent(Fragment.OTYPE);
					if(atomFrag!=null)
						Fragment.AddFragment(atomFrag,newAtomFrag);
					a.Destroy();
				}
			}
			return(TemplateErrorEnum.Success);
		}/*ReplaceSelectedAtomWithTemplate()*/

		/// <summary>
		/// For example, an ObjectLength of 10 gives 8.
		/// </summary>
		public double GetSequenceBondLength()
		{
			// The sequence bond length is 80% of the renderer's object length. It is also used as
			// the unit for label-width offsets across this tool.
			return(this.Editor.Renderer.ObjectLength*0.8);
		}
		
		/// <summary>
		/// Adds a residue template at (x, y) and then fits it into the chain through
		/// AdjustAllAfterAddingTemplate.
		/// </summary>
		private TemplateErrorEnum AddTemplate(Molecule mto, double x, double y)
		{
			Sgroup abbrev=mto.GetMainAbbrev();
			// A main abbreviation with a superatom class is required.
			if(abbrev == null || abbrev.SuperatomClass.Length <= 0)
			{
				return(TemplateErrorEnum.NoAbbrev);

			}
			else
			{
				// On a contracted wrapping bond the insertion point is worked out from the two
				// residues' x positions.
				if( this.currentObject is Bond && Sgroup.IsWrappingSequenceBondContracted((this.currentObject as Bond),0.7,0))
				{
					Atom beEx1=(this.currentObject as Bond).Atoms[0] as Atom;
					Atom beEx2=(this.currentObject as Bond).Atoms[1] as Atom;
					if( beEx1!=null && beEx2!=null)
					{
						Sgroup abbrev1=beEx1.GetSequenceParent();
						Sgroup abbrev2=beEx2.GetSequenceParent();
						if( abbrev1!=null && abbrev2!=null)
						{
							Point3d seqPos1=abbrev1.GetCenterPosition();
							Point3d seqPos2=abbrev2.GetCenterPosition();
							// The residue further right is the one before the cursor and the one
							// further left is the target. For example, residues at x 90 and 10
							// make 10 the target, and the new residue goes at x 10 plus one bond
							// length.
							this.previousAbbrev=(seqPos1.x>seqPos2.x)?abbrev1:abbrev2;
							currentAbbrevToConnect=(seqPos1.x<seqPos2.x)?abbrev1:abbrev2;
							currentColNum=GetColNum(currentAbbrevToConnect);
							Point3d abbrevPos =currentAbbrevToConnect.GetCenterPosition();
							x=abbrevPos.x+this.GetSequenceBondLength();
							y=abbrevPos.y;
						}
					}
				}
				Atom leftAtom=abbrev.GetFirstAttachPoint();
				

				Atom rightAtom=abbrev.GetSecondAttachPoint();
				if( leftAtom==null || rightAtom==null)
				{
					return TemplateErrorEnum.AttachError;
				}
				TemplateErrorEnum returnCode=TemplateErrorEnum.NotFound;
				// The instance in the document is what gets adjusted, not the template.
				Molecule newMoltInst=this.AddSequenceTemplateToMolecule(this.Editor.Molecule,mto,x,y);
				if( newMoltInst!=null)
				{					
					if(newMoltInst.GetMainAbbrev() == null)
					{
						return TemplateErrorEnum.NoAbbrev;
					}
					
					AdjustAllAfterAddingTemplate(newMoltInst,x,y);
					returnCode = TemplateErrorEnum.Success;
				}
				return returnCode;
			}
		}
		/// <summary>
		/// Places a copy of a residue template in molecule at (px, py) and returns the new
		/// instance.
		/// </summary>
		public Molecule AddSequenceTemplateToMolecule(Molecule molecule,Molecule template,double px,double py)
		{
			Molecule newMolInst=null;
			if(template !=null)
			{
				Sgroup abbrev=template.GetMainAbbrev();
				// Plain standard residues are built as a lightweight one-atom "*" scaffold plus
				// leaving atoms. Cys, modified, or non-standard residues are copied in full from
				// the template instead.
				if( abbrev!=null && abbrev.IsSequenceAbbreviation() && !abbrev.IsCysSequence && !abbrev.IsSequenceModified && (this.SearchStandardAbbreviations(abbrev.Text,true)!=null))
				{
					newMolInst=new Molecule(this.Editor);
					Atom newAbbrevAtom=new Atom(this.Editor);
					//	residue scaffold atom
					newAbbrevAtom.Name="*";
					// Plain standard residues become one "*" atom under a new SUP Sgroup copied
					// from the template's abbreviation.
					newAbbrevAtom.Xyz=new Point3d(px,py);
					molecule.AddChild(newAbbrevAtom);
					newMolInst.AddChild(newAbbrevAtom);
					// create abbreviation for residue
					Sgroup newAbbrev=new Sgroup();
					newAbbrev.Type="SUP";
					newAbbrev.SuperatomClass=abbrev.SuperatomClass;
					newAbbrev.Text=abbrev.Text;
					newAbbrev.DisplayName=abbrev.DisplayName;
					newAbbrev.ThreeLetterDisplay=abbrev.ThreeLetterDisplay;
					newAbbrev.PseudoatomCode=abbrev.PseudoatomCode;
					newAbbrev.ExpandedFlag=false;
					newAbbrev.NatrePlace=abbrev.NatrePlace;
					newAbbrev.AddChild(newAbbrevAtom);
					molecule.AddChild(newAbbrev);
					newMolInst.AddChild(newAbbrev);

					// Handle right and left attachment points
					ArrayList allAP=template.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
					// Each attachment point is rebuilt around the scaffold atom, with the same
					// polarity and leaving-group ID.
					if( allAP!=null && allAP.Count>0)
					{
						foreach( AttachmentPointSgroup ap in allAP)
						{
							Atom leavingAtom=null;
							if( ap.LeavingAtom!=null)
							{
								// For example, template centre (5,5), leaving atom (6,5) and
								// scaffold (20,30) put the new leaving atom at (21,30).
								leavingAtom=new Atom(ap.LeavingAtom);
								// Leaving atoms keep their offset from the template's centre,
								// moved onto the new scaffold atom.
								Point3d newLocation = new Point3d(ap.LeavingAtom.Xyz);
								newLocation.Subtract(abbrev.GetCenterPosition());
								newLocation.Add(newAbbrevAtom.Xyz);
								leavingAtom.Xyz=newLocation;
								molecule.AddChild(leavingAtom);
								newMolInst.AddChild(leavingAtom);

							}
							// The new point holds the scaffold atom, then the leaving atom when
							// there is one.
							AttachmentPointSgroup newAP1=new AttachmentPointSgroup();
							molecule.AddChild(newAP1);
							newAbbrev.AddChild(newAP1);
							newAP1.AddChild(newAbbrevAtom);
							if( leavingAtom!=null)
								newAP1.AddChild(leavingAtom);

							newAP1.LeavingGroupPolarity=ap.LeavingGroupPolarity;
							newAP1.LeavingGroupID=ap.LeavingGroupID;
							
							newAbbrev.AddChild(newAP1);
							if( leavingAtom!=null)
							{
								
								// A leaving atom that belonged to a leaving group gets a new LGRP
								// Sgroup holding it and its bond.
								Sgroup leavingSgroup=ap.LeavingAtom.GetLeavingSgroupParent();
								Bond newBond=newMolInst.AddBond(newAbbrevAtom,leavingAtom,Bond.BondTypeEnum.SINGLE);
								molecule.AddChild(newBond);
								newMolInst.AddChild(newBond);
								newAbbrev.AddChild(newBond);
								if( leavingSgroup!=null)
								{
									Sgroup newLavingAbbrev=new Sgroup();
									newLavingAbbrev.Type="SUP";
									newLavingAbbrev.SuperatomClass="LGRP";
									newLavingAbbrev.Text=leavingSgroup.Text;
									//-- move attachment atoms over
									newLavingAbbrev.AddChild(leavingAtom);
									newLavingAbbrev.AddChild(newBond);
									//---------------------
									molecule.AddChild(newLavingAbbrev);
									newMolInst.AddChild(newLavingAbbrev);
								}
							}
						}
					}
					newMolInst=molecule.AddMolecule(newMolInst);
				}
				else
				{
					// Other residues are copied in full and scaled to the standard bond length
					// when it is positive.
					Molecule tempTemplate=template.Copy;
					double standardBondLength=this.Editor.Renderer.prefs.StandardBondLength;
					if( standardBondLength>0)
						tempTemplate.ScaleAverageBondLengthTo(standardBondLength);
					ArrayList seqUnitArray=tempTemplate.GetChildrenOfType(SequenceUnit.OTYPE);
					if( seqUnitArray!=null)
					{
						// SequenceUnits and Sequences are taken off the copy, so the caller
						// attaches the residue to the document's own sequence.
						for( int i =seqUnitArray.Count-1; i>=0; i--)
						{
							SequenceUnit seqU=seqUnitArray[i] as SequenceUnit;
							seqU.RelatedAbbrev=null;
							seqU.Destroy();
						}
					}
					ArrayList seqArray=tempTemplate.GetChildrenOfType(Sequence.OTYPE);
					if( seqArray!=null)
					{
						for( int i =seqArray.Count-1; i>=0; i--)
						{
							(seqArray[i] as Sequence).Destroy();
						}
					}
					newMolInst=TemplateSupport.AddTemplateToMolecule(molecule,tempTemplate,px,py);
				}
			}
			return(newMolInst);
		}
		
		/// <summary>
		/// Deletes a residue and joins its neighbours, moving the rest of the chain to close the
		/// gap and leaving the cursor between them.
		/// </summary>
		private void RemoveAbbrev(Sgroup abbrevToRemove)
		{
			AttachmentPointSgroup previousLeftAP=abbrevToRemove.GetNthAttachSgroup(1);
			AttachmentPointSgroup nextRightAP=abbrevToRemove.GetNthAttachSgroup(2);
			// A residue without both attachment points is left untouched.
			if( previousLeftAP==null || nextRightAP==null)
				return;
			// A leaving atom counts only when its attachment point has more than one atom.
			Atom previousLeftAtom=null;
			Atom nextRightAtom=null;
			if( previousLeftAP.AtomCount>1)
				previousLeftAtom=previousLeftAP.LeavingAtom;
			if( nextRightAP.AtomCount>1)
				nextRightAtom=nextRightAP.LeavingAtom;
			// Neighbours before and after the residue.
			Sgroup previousAbrev=abbrevToRemove.GetAbbrevPrevious();
			Sgroup nextAbrev=abbrevToRemove.GetAbbrevAfter();
			// A neighbour with no leaving atom to reconnect through blocks the removal.
			if( previousLeftAtom==null && previousAbrev!=null)
				return;
			if( nextRightAtom==null && nextAbrev!=null)
				return;
			// A residue with only leaving groups or nothing on both sides is removed together with
			// those leaving groups, and editing state is reset.
			if( previousAbrev==null || previousAbrev.SuperatomClass.Equals("LGRP") ) 
			{
				if( nextAbrev==null || nextAbrev.SuperatomClass.Equals("LGRP"))
				{
					if(this.Editor.Renderer.prefs.ShowSequenceView)
					{
						SequenceUnit seqU=abbrevToRemove.RelatedSeqUnit;
						if(seqU!=null)
						{
							Point3d seqUnitPos=this.Editor.Renderer.GetSequenceUnitPosition(seqU,seqU.Sequence,(this as SequenceEditorTool).textWidth,(this as SequenceEditorTool).spacing,(this as SequenceEditorTool).blockSpacing,(this as SequenceEditorTool).lineSpacing);
							this.dXdown=seqUnitPos.x+(this as SequenceEditorTool).spacing;
							this.dYdown=seqUnitPos.y+(this as SequenceEditorTool).textWidth*0.8;
						}
					}
					else
					{
						Point3d abbrevCenter=abbrevToRemove.GetCenterPosition();
						dXdown=abbrevCenter.x;
						dYdown=abbrevCenter.y;
						dXdownStruct=dXdown;
						dYdownStruct=dYdown;
					}
					if( abbrevToRemove.ExpandedFlag)
						abbrevToRemove.ExpandedFlag=false;
					SequenceUnit seqU1=abbrevToRemove.RelatedSeqUnit;
					if( seqU1!=null)
						seqU1.Destroy();
					abbrevToRemove.Destroy();
					if( previousAbrev!=null)
					{
						if( previousAbrev.ExpandedFlag)
							previousAbrev.ExpandedFlag=false;
						previousAbrev.Destroy();
					}
					if( nextAbrev!=null)
					{
						if(nextAbrev.ExpandedFlag)
							nextAbrev.ExpandedFlag=false;
						nextAbrev.Destroy();
					}
					this.previousAbbrev=null;
					this.currentAbbrevToConnect=null;
					this.currentObject=null;
					this.currentColNum=0;
					return;
				}
			}
			
			// bondToBeRemoved holds the new bond that joins the neighbours; it becomes
			// currentObject at the end.
			Bond bondToBeRemoved=null;
			
			// The two neighbours are joined directly, and each one's attachment point replaces its
			// leaving atom (from the removed residue) with the other neighbour's atom.
			if( previousLeftAtom!=null && nextRightAtom!=null)
				bondToBeRemoved=Edit.AddBond(this.Editor.Molecule,previousLeftAtom,nextRightAtom,Bond.BondTypeEnum.SINGLE);
			// Each neighbour's attachment point swaps the leaving atom from the removed residue
			// for the other neighbour's atom.
			if( previousLeftAtom!=null)
			{
				ArrayList attachmentSgroups=previousLeftAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
				if( attachmentSgroups!=null)
				{
					foreach( AttachmentPointSgroup s in attachmentSgroups)
					{
						if(s.AttachmentAtom==previousLeftAtom && s.AtomCount>1 && abbrevToRemove.HasChild(s.LeavingAtom))
						{
							s.RemoveChild(s.LeavingAtom);
							if( nextRightAtom!=null)
								s.AddChild(nextRightAtom);
						}
					}
				}
			}
			if( nextRightAtom!=null)
			{
				ArrayList attachmentSgroups=nextRightAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
				if( attachmentSgroups!=null)
				{
					foreach( AttachmentPointSgroup s in attachmentSgroups)
					{
						if(s.AttachmentAtom==nextRightAtom && s.AtomCount>1 && abbrevToRemove.HasChild(s.LeavingAtom))
						{
							s.RemoveChild(s.LeavingAtom);
							if( previousLeftAtom!=null)
								s.AddChild(previousLeftAtom);
						}
					}
				}
			}
			
			// Layout is fixed only when a joining bond was made.
			if( bondToBeRemoved!=null)
			{
				if( previousAbrev!=null)
					previousAbrev.UpdateConnectingBond();
				if( nextAbrev!=null)
					nextAbrev.UpdateConnectingBond();
				double nudge=0; double bondLength=this.GetSequenceBondLength();
				
				// The chain after the gap is pulled back residue by residue, from the last
				// sequence item down to the neighbour.
				if( nextAbrev.RelatedSeqUnit!=null && nextAbrev.RelatedSeqUnit.SequenceIndex>0)
				{
					Fragment fragOfAbbrev=nextAbrev.GetParent(Fragment.OTYPE) as Fragment;
					if( fragOfAbbrev!=null)
					{
						Sgroup lastSeq=fragOfAbbrev.GetLastSeqence();
						if( lastSeq!=null)
						{
							
							Sgroup prevSeq=(lastSeq.GetAbbrevPrevious().RelatedSeqUnit!=null)?lastSeq.GetAbbrevPrevious():lastSeq.GetAbbrevAfter();
							Sgroup seq2Shift=lastSeq;
							Sgroup comparingSeq=Sgroup.IsReverseDirectionalSequence(seq2Shift)?previousAbrev:nextAbrev;
							while( prevSeq!=null && seq2Shift!=comparingSeq && prevSeq!=seq2Shift)
							{
								Point3d pos1=prevSeq.GetCenterPosition();
								if( prevSeq.ExpandedFlag)
								{
									Atom abbrevAtom=(seq2Shift.GetAbbrevAfter()==prevSeq)?prevSeq.GetFirstAttachPoint():prevSeq.GetSecondAttachPoint();
									if( abbrevAtom!=null)
										pos1=abbrevAtom.Xyz;
								}
								Point3d pos2=seq2Shift.GetCenterPosition();
								if( seq2Shift.ExpandedFlag)
								{
									Atom abbrevAtom=(seq2Shift.GetAbbrevPrevious()==prevSeq)?seq2Shift.GetFirstAttachPoint():seq2Shift.GetSecondAttachPoint();
									if( abbrevAtom!=null)
										pos2=abbrevAtom.Xyz;
								}
								double deltax=pos1.x-pos2.x;
								double deltay=pos1.y-pos2.y;
								if( seq2Shift.ExpandedFlag)
								{
									ArrayList pickedAtomsTobeTranslated=seq2Shift.GetChildrenOfType(Atom.OTYPE);
									if( pickedAtomsTobeTranslated!=null)
									{
										for( int i=0; i<pickedAtomsTobeTranslated.Count; i++)
										{
											Atom atomTranslated=(Atom)pickedAtomsTobeTranslated[i];
											if( atomTranslated!=null)
												atomTranslated.Translate(deltax,deltay,0);
										}					
									}
									seq2Shift.TranslateAttachedStructure(deltax,deltay,0,true);
								}
								else
									seq2Shift.Translate(deltax,deltay);
								seq2Shift=prevSeq;
								prevSeq=prevSeq.GetPreviousSequence();
								// Stops when the walk reaches an item with a higher index, which
								// is where it would enter a different part of the chain.
								if( prevSeq!=null && prevSeq.RelatedSeqUnit!=null && seq2Shift.RelatedSeqUnit!=null && prevSeq.RelatedSeqUnit.SequenceIndex>seq2Shift.RelatedSeqUnit.SequenceIndex)
									break;
							}
							if( seq2Shift==comparingSeq)
							{
								
								Point3d pos1=abbrevToRemove.GetCenterPosition();
								Point3d pos2=comparingSeq.GetCenterPosition();
								if( comparingSeq.ExpandedFlag)
								{
									Atom abbrevAtom=Sgroup.IsReverseDirectionalSequence(comparingSeq)?comparingSeq.GetSecondAttachPoint():comparingSeq.GetFirstAttachPoint();
									if( abbrevAtom!=null)
										pos2=abbrevAtom.Xyz;
								}
								double deltax=pos1.x-pos2.x;
								double deltay=pos1.y-pos2.y;
								if( comparingSeq.ExpandedFlag)
								{
									ArrayList pickedAtomsTobeTranslated=comparingSeq.GetChildrenOfType(Atom.OTYPE);
									if( pickedAtomsTobeTranslated!=null)
									{
										for( int i=0; i<pickedAtomsTobeTranslated.Count; i++)
										{
											Atom atomTranslated=(Atom)pickedAtomsTobeTranslated[i];
											if( atomTranslated!=null)
												atomTranslated.Translate(deltax,deltay,0);
										}					
									}
									comparingSeq.TranslateAttachedStructure(deltax,deltay,0,true);
								}
								else
									comparingSeq.Translate(deltax,deltay);
							}
						}
					}
				}
				else if( nextAbrev!=null && nextAbrev.GetCenterPosition().x<abbrevToRemove.GetCenterPosition().x)
				{
					// With no previous residue the chain moves by minus one bond length
					// vertically, then to the removed residue's x.
					double diff=(previousAbrev!=null)?previousAbrev.GetCenterPosition().y-nextAbrev.GetCenterPosition().y:-bondLength;
					TranslateConnectedAtom(nextRightAtom,bondToBeRemoved,0,diff,false);
					TranslateConnectedAtom(nextRightAtom,bondToBeRemoved,abbrevToRemove.GetCenterPosition().x-nextAbrev.GetCenterPosition().x,0,true);
				}
				else
				{
					// Otherwise the rest of the row moves left by one bond length plus the removed
					// residue's width.
					if( abbrevToRemove.ExpandedFlag)
						nudge=-bondLength-(abbrevToRemove.GetRightmostAtom().Xyz.x-abbrevToRemove.GetLeftmostAtom().Xyz.x);
					else
						nudge=-bondLength-this.Editor.Renderer.Preferences.LabelHeight*bondLength*(abbrevToRemove.Text.Length*0.5);
					// For example, bond length 8, LabelHeight 1 and a 3-character label give a
					// nudge of -8-12 = -20.
					TranslateConnectedAtom(nextRightAtom,bondToBeRemoved,nudge,0,true);
				}
			}
				
			// Contracted first, then its sequence unit and the residue are destroyed, and the
			// cursor moves between the neighbours.
			if(abbrevToRemove.ExpandedFlag)
				abbrevToRemove.ExpandedFlag=false;
			SequenceUnit seqU2=abbrevToRemove.RelatedSeqUnit;
			if( seqU2!=null)
				seqU2.Destroy();
			abbrevToRemove.Destroy();
			this.previousAbbrev=previousAbrev;
			this.currentAbbrevToConnect=nextAbrev;
			this.currentObject=bondToBeRemoved;
			currentColNum=this.GetColNum(currentAbbrevToConnect);
		}/*RemoveAbbrev()*/
		
		/// <summary>
		/// Collapses the molecule's main abbreviation when it has one.
		/// </summary>
		private void ContractMainAbbrev(Molecule frag)
		{
			Sgroup abbrev=frag.GetMainAbbrev();
			if( abbrev!=null)
			{
				abbrev.ExpandedFlag=false;
			}
		}/*ContractMainAbbrev()*/
		
		/// <summary>
		/// Moves the atom and every atom reachable from it without crossing conBond.
		/// </summary>
		private static void TranslateConnectedAtom(Atom atom, Bond conBond, double deltax, double deltay, bool endAtLineEnd)
		{
			atom.Translate(deltax,deltay);
			// endAtLineEnd keeps the move to the current row.
			ArrayList pickedAtomsTobeTranslated = GetConnectedPartOfAtoms(conBond,(Fragment)atom.GetParent(Fragment.OTYPE), atom,endAtLineEnd);
			if (pickedAtomsTobeTranslated!=null) 
			{
				foreach(Atom atomTranslated in pickedAtomsTobeTranslated)
				{
					atomTranslated.Translate(deltax,deltay);
				}
			}
		}/*TranslateConnectedAtom()*/
		
		/// <summary>
		/// The walk starts from each neighbour of selectedAtom except across pickedBond; 100 is
		/// passed to IsSequenceBondBetweenLines as given.
		/// </summary>
		private static ArrayList GetConnectedPartOfAtoms(Bond pickedBond, Fragment frag, Atom selectedAtom,bool endAtLineEnd)
		{
			ArrayList atomToTranslate=new ArrayList();
			ArrayList bondOfSelectedAtom=selectedAtom.Bonds;
			if( bondOfSelectedAtom!=null)
			{
				for (int i = 0, l = bondOfSelectedAtom.Count; i < l; i++) 
				{
					Bond conBond=(Bond) bondOfSelectedAtom[i];
					// With endAtLineEnd, the walk does not cross sequence bonds that wrap between
					// lines, so only the current row moves.
					if( conBond!=pickedBond && ( !endAtLineEnd ||  !Sgroup.IsSequenceBondBetweenLines(conBond,100)))
						IncludeSamePartOfAtoms(conBond.GetOtherAtom(selectedAtom),atomToTranslate,conBond, pickedBond,endAtLineEnd);
				}

			}
			
			return atomToTranslate;
		}/*GetConnectedPartOfAtoms()*/
		
		/// <summary>
		/// Recursive step that adds the atom and continues through its bonds, skipping pickedBond
		/// and the bond just followed.
		/// </summary>
		private static ArrayList IncludeSamePartOfAtoms(Atom atom, ArrayList selectedAtoms,Bond cBond,Bond pickedBond,bool endAtLineEnd )
		{
			// Depth-first collection; atoms already collected, and atoms of the picked bond, are
			// excluded to stop cycles and keep the anchor side still.
			if (selectedAtoms.IndexOf(atom) < 0 && !atom.HasParent(pickedBond)) {
				selectedAtoms.Add(atom);
				// firstAtomParent is this atom's attachment point when it has a leaving slot and
				// its polarity is neither Right nor Left.
				ArrayList parents=atom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
				AttachmentPointSgroup firstAtomParent=null;
				if( parents!=null)
				{
					foreach( AttachmentPointSgroup parent in parents)
					{
						if( parent.AttachmentAtom == atom)
						{
							if( !parent.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right))
								if( !parent.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left))
									if( parent.AtomCount>1)
										firstAtomParent=parent;
						}
					}
				}
				ArrayList bondOfSelectedAtom=atom.Bonds;
				if( bondOfSelectedAtom!=null)
				{
					for (int i = 0, l = bondOfSelectedAtom.Count; i < l; i++) 
					{
						Bond conBond=(Bond) bondOfSelectedAtom[i];
						// The leaving-atom check applies only when the leaving atom has no
						// leaving-group parent.
						if( conBond != pickedBond && conBond != cBond) 
						{
							bool bSkipNext=false;
							// Does not follow a leaving-atom bond into a neighbouring sequence
							// residue, so a translation moves only this residue's own side.
							if(firstAtomParent!=null && firstAtomParent.Atoms[1]==conBond.GetOtherAtom(atom) &&  (firstAtomParent.Atoms[1] as Atom).GetLeavingSgroupParent()==null)
							{
								ArrayList partner=conBond.GetOtherAtom(atom).GetParentsOfType(Sgroup.OTYPE);
								if( partner!=null)
								{
									foreach( object o in partner)
									{
										if( (o as Sgroup).IsSequenceAbbreviation())
										{
											bSkipNext=true;
											break;
										}
									}
								}
							}
							if (!bSkipNext)
							{
								if( !endAtLineEnd || !Sgroup.IsSequenceBondBetweenLines(conBond, 100))
									IncludeSamePartOfAtoms(conBond.GetOtherAtom(atom), selectedAtoms, conBond, pickedBond,endAtLineEnd);
							}
						}
					}
				}
			}
			
			return selectedAtoms;
		}/*IncludeSamePartOfAtoms()*/

		
		/// <summary>
		/// Returns -1 for bad input, 0 when nothing is selected, otherwise the number selected, not
		/// the number actually replaced.
		/// </summary>
		public override int ReplaceSelectedResidues(Molecule template,Canvas canvas)
		{
			int count=-1;
			if(template!=null && template.GetMainAbbrev()!=null && canvas!=null)
			{
				count=0;
				ArrayList selectedResidues=GetSelectedResidue(canvas);
				if( selectedResidues!=null && selectedResidues.Count>0)
				{
					count=selectedResidues.Count;
					this.ReplaceChain(selectedResidues,template);
				}
			}
			return count;
		}/*ReplaceSelectedResidues()*/
		
		/// <summary>
		/// Selected contracted SUP Sgroups come first; selected sequence units are looked at only
		/// when no Sgroup is selected at all.
		/// </summary>
		private ArrayList GetSelectedResidue(Canvas canvas)
		{
			ArrayList sgroupList=GenericEditorTool.GetSelectedObjectsOfGivenType(canvas,Sgroup.OTYPE);
			if( sgroupList!=null && sgroupList.Count>0)
			{
				ArrayList ret=null;
				foreach(Sgroup s in sgroupList)
				{
					if( "SUP".Equals(s.Type) && !s.ExpandedFlag)
					{
						if( ret==null)
							ret=new ArrayList();
						ret.Add(s);
					}
				}
				// If Sgroups are selected but none qualify, this is null and sequence units are
				// not checked.
				return ret;
			}
			ArrayList seqUnits= GenericEditorTool.GetSelectedObjectsOfGivenType(canvas,SequenceUnit.OTYPE);
			if( seqUnits!=null && seqUnits.Count>0)
			{
				ArrayList ret=null;
				foreach(SequenceUnit s in seqUnits)
				{
					if(s.RelatedAbbrev!=null)
					{
						if( ret==null)
							ret=new ArrayList();
						ret.Add(s.RelatedAbbrev);
					}
				}
				return ret;
			}
			return null;
		}/*GetSelectedResidue()*/

		/// <summary>
		/// Runs before each template search.
		/// </summary>
		private void InitTemplateStore()
		{
			if( this.templateStore==null)
				this.templateStore=this.Editor.TemplateStore;
		}/*InitTemplateStore*/	
		
		public override NodeProperty[] HandledObjectTypes
		{
			get
			{
				return SequenceTool.toolObjectTypes;
			}
		}/*HandledObjectTypes.get()*/

		/// <summary>
		/// Shows the first folder in the template selector under a wait cursor and copies the
		/// editor's three-letter mode into the display preference.
		/// </summary>
		internal virtual bool DisplayToolbar()
		{
			TemplateGroupSelector templSelector=null;
			bool bDisplayedOK=false;
			if( (templSelector=this.Editor.TemplGroupSelector)!=null && Folders.Count>0)
			{
				Folder aFolder=(Folders[0] as Folder);
				if( aFolder!=null)
				{
					using (new CWaitCursor())
					{
						templSelector.DisplayFolder(aFolder as Group);
					}
					this.Editor.prefs.ThreeLetterPeptideDisplay=this.Editor.ThreeLetterMode;
					bDisplayedOK=true;
				}
				else
				{
					MessageBox.Show(string.Format(this.strErrToolbarLoad,(Folders[0] as Folder).Name),null,MessageBoxButtons.OK,MessageBoxIcon.Warning);
				}
			}
			return bDisplayedOK;
		}/*DisplayToolbar()*/

		/// <summary>
		/// Shows again the toolbars that HideTemplatesToolStrips hid.
		/// </summary>
		private void ResetToolbar()
		{
			this.ShowTemplatesToolStrips();
		}/*ResetToolbar()*/
		
	}/*-----SequenceTool-----*/
}/*CALSARIX.Draw.Modules.Editor.Tools*/
