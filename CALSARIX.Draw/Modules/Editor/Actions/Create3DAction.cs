/*
 * Builds 3D features from the current selection through a Create3DDialog. UpdateSelectionStatus
 * counts selected reference positions, lines and planes into fields that IsAvailableType, the fill
 * methods, SetTypeAndBasis and MenuPopup all read, so it must run first for the counts to match
 * the selection. FillBasisList then collects the nodes the new feature is built on into
 * _basisList. Create3DFeature combines the dialog's type string, name and properties with that
 * list to add a Feature3D to the molecule, and needs the dialog that ActionPerformed creates.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Create3DAction : EditorAction, IMenuPopupListener
    {
	    #region variable declaration
        /// <summary>
        /// Type names matched against the dialog's type string in IsAvailableType, FillBasisList
        /// and SetTypeAndBasis; each switch compares the exact text.
        /// </summary>
        public const string ANGLE = "Angle";
        public const string ATOM = "Atom";
        public const string ATOM_PAIR = "Atom-Pair";
        public const string CENTROID = "Centroid";
        public const string DIHEDRAL = "Dihedral";
        public const string DISTANCE = "Distance";
        public const string EXC_SPHERE = "Exclusion Sphere";
        public const string LINE = "Line";
        public const string NORMAL = "Normal";
        public const string PLANE = "Plane";
        public const string POINT = "Point";

        /// <summary>
        /// Created on first use and again after disposal; otherwise the same instance is reused
        /// between invocations.
        /// </summary>
        private Dialogs.Create3DDialog dialog = null;        
        /// <summary>
        /// Counts of selected positions (atoms, point and centroid features), of line and normal
        /// vectors, and of plane vectors; reset and filled only by UpdateSelectionStatus.
        /// </summary>
        private int _positionNo;
        private int _lineNo;
        private int _planeNo;

        /// <summary>
        /// Nodes the next feature is built on, in the order the fill methods add them;
        /// SetTypeAndBasis attaches them as basis children in this order.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.ClearList)]
        private ArrayList _basisList = new ArrayList();
	    
	    #endregion // end of variable declaration

	    #region property declaration	    
	    public int PositionNo
	    {
	        get { return _positionNo; }	        
	    }	   
	    #endregion // end of property declaration
	
	    #region construction and initialization

        public Create3DAction(GenericEditorModule editor, Widget w) : base(editor, w)
		{
		}

	    #endregion // end of construction and initialization
	
	    #region function definitions
	
        /// <summary>
        /// Evokes 3D dialog box
        /// </summary>
        /// <param name="editor">sender of the event</param>
        /// <param name="action">3D creation action</param>
		public override void ActionPerformed(object editor, EventArgs action)
		{		    
		    // Rebuilds the dialog if it was never made or has been disposed, and hands it this
		    // action through Tool.
		    if ((dialog == null) || dialog.IsDisposed)
		    {
		        dialog = new Dialogs.Create3DDialog();
		        dialog.Tool = this;
		    }
		    // Every Feature3D child of the molecule goes to DefineFeatures before the dialog
		    // opens.
		    Chemistry.Feature3D.DefineFeatures(Editor.Molecule.GetChildrenOfType(Feature3D.OTYPE));
            // ShowDialog is modal, so this call returns only once the dialog closes, including
            // when Create3DFeature cancels it.
            dialog.ShowDialog(Editor.Integrator as Form);		    		        
        }

        public void UpdateSelectionStatus()
        {
            // Counters and basis are cleared first, so a null selection leaves all three counts at
            // zero and an empty basis.
            _positionNo = 0;
            _lineNo = 0;
            _planeNo = 0;
            _basisList.Clear();
            if (Editor.Selection != null)
            {
                foreach (Nodes.Node node in Editor.Selection)
                {
                    // Each node lands in at most one bucket, tested in this order; features of
                    // other types and non-feature nodes add to no count.
                    if (isReferencePosition(node))
                    {
                        _positionNo++;
                    }
                    else if ((node is Feature3D) && (((Feature3D)node).Type == Feature3D.TYPE_VECTOR_LINE || ((Feature3D)node).Type == Feature3D.TYPE_VECTOR_NORM))
                    {
                        _lineNo++;
                    }
                    else if ((node is Feature3D) && (((Feature3D)node).Type == Feature3D.TYPE_VECTOR_PLANE || ((Feature3D)node).Type == Feature3D.TYPE_VECTOR_PLANE_NORM))
                    {
                        _planeNo++;
                    }
                }
            }
        }

        /// <summary>
        /// Answers whether a type name fits the counts from the last UpdateSelectionStatus; unknown
        /// names give false. Example for PLANE: three atoms and no line pass the first branch, one
        /// atom with one line passes the second, and two atoms with one line fail both.
        /// </summary>
        public bool IsAvailableType(String text)
        {                     
            switch (text)
            {
                case ANGLE:
                    // Exactly three positions, or exactly two lines, or exactly two planes; the
                    // other counts are not checked, so three atoms plus two lines also pass.
                    return IsPosOfGivenNumber(3, false) || IsLineOfGivenNumber(2, false) || IsPlaneOfGivenNumber(2, false);
                case ATOM:
                    // Counts atoms, not positions, so one atom alongside point features still
                    // passes, but any line or plane blocks it.
                    return IsAtomOfGivenNumber(1) && IsLineOfGivenNumber(0, false) && IsPlaneOfGivenNumber(0, false);
                case ATOM_PAIR:
                    return IsAtomOfGivenNumber(2);
                case CENTROID:
                    // Two or more positions; lines and planes are not checked.
                    return IsPosOfGivenNumber(2, true);
                case DIHEDRAL:
                    return IsPosOfGivenNumber(4, false);
                case DISTANCE:
                    return IsValidForDistance();
                case EXC_SPHERE:
                    return IsPosOfGivenNumber(1, false) && IsLineOfGivenNumber(0, false) && IsPlaneOfGivenNumber(0, false);
                case LINE:
                    return IsPosOfGivenNumber(2, true);
                case NORMAL:
                    return IsValidForNormal();
                case PLANE:
                    return (IsPosOfGivenNumber(3, true) && IsLineOfGivenNumber(0, false)) || (IsPosOfGivenNumber(1, false) && IsLineOfGivenNumber(1, false));
                case POINT:
                    return IsValidForPoint();
                default:
                    return false;
            }
        }

        /// <summary>
        /// True for exactly two positions with any lines or planes, for one position with exactly
        /// one line and no plane, or for one position with exactly one plane and no line. Example:
        /// one atom, one line and one plane fail all three.
        /// </summary>
        private bool IsValidForDistance()
        {
            return IsPosOfGivenNumber(2, false) ||
                (IsPosOfGivenNumber(1, false) && IsLineOfGivenNumber(1, false) && IsPlaneOfGivenNumber(0, false)) ||
                (IsPosOfGivenNumber(1, false) && IsLineOfGivenNumber(0, false) && IsPlaneOfGivenNumber(1, false));
        }

        /// <summary>
        /// Exact match, or any larger count when allowMore is set: with 5 positions, (2, true) is
        /// true and (2, false) is false.
        /// </summary>
        private bool IsPosOfGivenNumber(int number, bool allowMore)
        {
            return ((_positionNo == number) || (allowMore && (_positionNo > number)));
        }

        private bool IsLineOfGivenNumber(int number, bool allowMore)
        {
            return ((_lineNo == number) || (allowMore && (_lineNo > number)));
        }

        private bool IsPlaneOfGivenNumber(int number, bool allowMore)
        {
            return ((_planeNo == number) || (allowMore && (_planeNo > number)));
        }

        /// <summary>
        /// Counts atoms in the live selection rather than a cached field, stopping early once the
        /// count passes the target. A null selection gives false even for a target of zero.
        /// </summary>
        private bool IsAtomOfGivenNumber(int number)
        {
            if (Editor.Selection != null)
            {
                int nAtom = 0;
                foreach (object obj in Editor.Selection)
                {
                    if (obj is Chemistry.Atom)
                    {
                        nAtom++;
                        if (nAtom > number)
                        {
                            return false;
                        }
                    }
                }
                if (nAtom == number)
                {
                    return true;
                }
            }                        
            return false;
        }

        /// <summary>
        /// A reference position is an atom or a Feature3D whose IsPoint or IsCentroid is true;
        /// these are what _positionNo counts and what the fill methods add first.
        /// </summary>
        private bool isReferencePosition(Nodes.Node node)
        {
            if (node is Chemistry.Atom)
            {
                return true;
            }
            else if (node is Chemistry.Feature3D)
            {
                if (((Chemistry.Feature3D)node).IsPoint || ((Chemistry.Feature3D)node).IsCentroid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Exactly one position and one plane; the line count is ignored.
        /// </summary>
        private bool IsValidForNormal()
        {
            return (_positionNo == 1 && _planeNo == 1);
        }

        /// <summary>
        /// Two positions suffice on their own. Otherwise the selection is scanned for features with
        /// IsNormal set, counted in a local separate from _planeNo, and exactly one position with
        /// exactly one such feature is needed.
        /// </summary>
        private bool IsValidForPoint()
        {
            if(IsPosOfGivenNumber(2, false)) 
            {
                return true;
            }
            if (Editor.Selection != null)
            {
                int planeNo = 0;
                foreach (Nodes.Node node in Editor.Selection)
                {
                    if ((node is Chemistry.Feature3D) && (((Chemistry.Feature3D)node).IsNormal))
                    {
                        planeNo++;
                    }
                }
                if (_positionNo == 1 && planeNo == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Closes the dialog if it is still showing, then builds the feature inside one undo block.
        /// The feature joins the molecule before its type and basis are set. Its color is chosen
        /// after SetTypeAndBasis because Get3DFeatureColor reads the Type just assigned.
        /// </summary>
        public void Create3DFeature()
        {
            if (dialog.Visible)
            {
                (Editor.Integrator as Form).Focus();
                dialog.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the editor disabled
                dialog.Hide();
            }
            Editor.BeginUndoBlock("create 3D feature");
            Feature3D newObj = new Feature3D();
            Editor.Molecule.AddChild(newObj);
            SetTypeAndBasis(newObj);
            // Called with the whole molecule once the new feature and its basis children are in
            // place.
            Fragment.Add3DToFragment(Editor.Molecule);
            newObj.Name = dialog.FeatureName;
            newObj.Color_3D = Get3DFeatureColor(newObj.Type);
            dialog.Set3DProperties(newObj);
            // UpdateContents runs inside the undo block and Refresh after it closes.
            Editor.Renderer.UpdateContents();            
            Editor.EndUndoBlock();
            Editor.Renderer.Refresh();
	    }

        /// <summary>
        /// Maps the dialog's type string to a Feature3D type constant, following the same
        /// priorities as the fill methods so type and basis agree. An unmatched string leaves the
        /// type at zero but still attaches the basis. Basis children are added before Type is set.
        /// </summary>
        private void SetTypeAndBasis(Feature3D newObj)
        {
            int featType = 0;
            switch (dialog.Type)
            {
                case ANGLE:
                    // Positions win over lines, and lines over planes: three atoms give
                    // TYPE_ANGLE_POSITION even if two lines are also selected.
                    featType = (_positionNo == 3) ? Feature3D.TYPE_ANGLE_POSITION : ((_lineNo == 2) ? Feature3D.TYPE_ANGLE_LINE : Feature3D.TYPE_ANGLE_PLANE);
                    break;
                case ATOM:
                    featType = Feature3D.TYPE_BASE_ATOM;
                    break;
                case ATOM_PAIR:
                    featType = Feature3D.TYPE_BASE_ATOM;
                    break;
                case CENTROID:
                    featType = Feature3D.TYPE_VECTOR_CENTROID;
                    break;
                case DIHEDRAL:
                    featType = Feature3D.TYPE_DIHEDRAL;
                    break;
                case DISTANCE:
                    // Two positions give TYPE_DISTANCE_POS. Otherwise one line gives
                    // TYPE_DISTANCE_LINE, and anything else the plane variant.
                    featType = (_positionNo == 2) ? Feature3D.TYPE_DISTANCE_POS : ((_lineNo == 1) ? Feature3D.TYPE_DISTANCE_LINE : Feature3D.TYPE_DISTANCE_PLANE);
                    break;
                case EXC_SPHERE:
                    featType = Feature3D.TYPE_DEFINED_SPHERE;
                    break;
                case LINE:
                    featType = Feature3D.TYPE_VECTOR_LINE;
                    break;
                case PLANE:
                    // More than two positions means a plane through positions; fewer means the
                    // one-position-one-line case that IsAvailableType allows.
                    featType = _positionNo > 2 ? Feature3D.TYPE_VECTOR_PLANE : Feature3D.TYPE_VECTOR_PLANE_NORM;
                    break;
                case NORMAL:
                    featType = Feature3D.TYPE_VECTOR_NORM;
                    break;
                case POINT:
                    // With two positions, a '%' after the first character of the dialog value
                    // picks a point on the line. '50%' has it at index 2, while '%' alone sits at
                    // index 0 and gives TYPE_DEFINED_POINT. Any other position count gives the
                    // point on a normal.
                    featType = (_positionNo == 2) ? (dialog.Value.IndexOf("%") > 0 ? Feature3D.TYPE_DEFINED_POINT_ON_LINE : Feature3D.TYPE_DEFINED_POINT) : Feature3D.TYPE_DEFINED_POINT_ON_NORM;
                    break;
                default:
                    break;
            }
              foreach (Nodes.Node node in _basisList)
              {
                  newObj.AddChild(Feature3DBasisObject.OTYPE, node);
              }
            newObj.Type = featType;
        }

        /// <summary>
        /// Returns the field itself, so callers see, and can change, the same list SetTypeAndBasis
        /// reads.
        /// </summary>
        public ArrayList BasisList
        {
            get
            {
                return _basisList;
            }
        }

        /// <summary>
        /// Types share values by group: points, centroids and base atoms; lines and normals;
        /// planes; distances, angles and dihedrals; spheres. Any other type gets 0.
        /// </summary>
        private int Get3DFeatureColor(int featureType)
        {
            switch (featureType)
            {
                case Feature3D.TYPE_VECTOR_CENTROID:
                case Feature3D.TYPE_DEFINED_POINT:
                case Feature3D.TYPE_DEFINED_POINT_ON_LINE:
                case Feature3D.TYPE_DEFINED_POINT_ON_NORM:
                case Feature3D.TYPE_BASE_ATOM:
                    return 15;
                case Feature3D.TYPE_VECTOR_NORM:
                case Feature3D.TYPE_VECTOR_LINE:
                    return 5;
                case Feature3D.TYPE_VECTOR_PLANE:
                case Feature3D.TYPE_VECTOR_PLANE_NORM:
                    return 2;
                case Feature3D.TYPE_DISTANCE_POS:
                case Feature3D.TYPE_DISTANCE_LINE:
                case Feature3D.TYPE_DISTANCE_PLANE:
                case Feature3D.TYPE_ANGLE_POSITION:
                case Feature3D.TYPE_ANGLE_LINE:
                case Feature3D.TYPE_ANGLE_PLANE:
                case Feature3D.TYPE_DIHEDRAL:
                    return 3;
                case Feature3D.TYPE_DEFINED_SPHERE:
                    return 9;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Always clears first, so an unknown type string leaves an empty basis. ATOM and ATOM_PAIR
        /// take only atoms; centroid, dihedral, sphere and line take every reference position.
        /// </summary>
        public void FillBasisList(String typeStr)
        {
            _basisList.Clear();
            switch (typeStr)
            {
                case Create3DAction.ANGLE:
                    FillBasisForAngle();
                    break;
                case Create3DAction.ATOM:
                    FillAtoms();
                    break;
                case Create3DAction.ATOM_PAIR:
                    FillAtoms();
                    break;
                case Create3DAction.CENTROID:
                    FillPositions();
                    break;
                case Create3DAction.DIHEDRAL:
                    FillPositions();
                    break;
                case Create3DAction.EXC_SPHERE:
                    FillPositions();
                    break;
                case Create3DAction.LINE:
                    FillPositions();
                    break;
                case Create3DAction.DISTANCE:
                    FillBasisForDistance();
                    break;
                case Create3DAction.NORMAL:
                    FillBasisForNormal();
                    break;
                case Create3DAction.PLANE:
                    FillBasisForPlane();
                    break;
                case Create3DAction.POINT:
                    FillBasisForPoint();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Follows the same priority as SetTypeAndBasis: three positions, else two lines, else two
        /// planes. Here a line is any feature with IsLine or IsNormal. With none of these counts
        /// nothing is added.
        /// </summary>
        private void FillBasisForAngle()
        {
            if (Editor.Selection != null)
            {
                if (_positionNo == 3)
                {
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if (isReferencePosition(node))
                        {
                            _basisList.Add(node);
                        }
                    }
                }
                else if (_lineNo == 2)
                {
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if ((node is Feature3D) && (((Feature3D)node).IsLine || ((Feature3D)node).IsNormal))
                        {
                            _basisList.Add(node);
                        }
                    }
                }
                else if (_planeNo == 2)
                {
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if ((node is Feature3D) && ((Feature3D)node).IsPlane)
                        {
                            _basisList.Add(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two positions alone take only the positions, even if lines or planes are also selected.
        /// Otherwise positions are added first and then any line, normal or plane feature, in two
        /// passes so positions lead whatever the selection order.
        /// </summary>
        private void FillBasisForDistance()
        {
            if (Editor.Selection != null)
            {
                if (IsPosOfGivenNumber(2, false))
                {
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if (isReferencePosition(node))
                        {
                            _basisList.Add(node);
                        }
                    }
                }                
                else
                {
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if (isReferencePosition(node))
                        {
                            _basisList.Add(node);
                        }
                    }
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if ((node is Feature3D) && (((Feature3D)node).IsLine || ((Feature3D)node).IsNormal || ((Feature3D)node).IsPlane))
                        {
                            _basisList.Add(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Positions first, then plane features, each pass in selection order.
        /// </summary>
        private void FillBasisForNormal()
        {
            if (Editor.Selection != null)
            {
                foreach (Nodes.Node node in Editor.Selection)
                {
                    if (isReferencePosition(node))
                    {
                        _basisList.Add(node);
                    }
                }
                foreach (Nodes.Node node in Editor.Selection)
                {
                    if ((node is Feature3D) && ((Feature3D)node).IsPlane)
                    {
                        _basisList.Add(node);
                    }
                }
            }            
        }

        /// <summary>
        /// The &gt;= 3 test matches the &gt; 2 test in SetTypeAndBasis. The else branch adds
        /// positions and then features with IsLine set; features that are only normals are not
        /// added here.
        /// </summary>
        private void FillBasisForPlane()
        {
            if (Editor.Selection != null)
            {
                if (_positionNo >= 3)
                {
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if (isReferencePosition(node))
                        {
                            _basisList.Add(node);
                        }
                    }
                }
                else
                {
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if (isReferencePosition(node))
                        {
                            _basisList.Add(node);
                        }
                    }
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if ((node is Feature3D) && ((Feature3D)node).IsLine)
                        {
                            _basisList.Add(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two positions give a basis of those positions. Otherwise positions are followed by
        /// features with IsNormal, the pairing IsValidForPoint accepts.
        /// </summary>
        private void FillBasisForPoint()
        {
            if (Editor.Selection != null)
            {
                if (IsPosOfGivenNumber(2,false))
                {
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if (isReferencePosition(node))
                        {
                            _basisList.Add(node);
                        }
                    }
                }                
                else
                {
                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if (isReferencePosition(node))
                        {
                            _basisList.Add(node);
                        }
                    }

                    foreach (Nodes.Node node in Editor.Selection)
                    {
                        if ((node is Feature3D) && ((Feature3D)node).IsNormal)
                        {
                            _basisList.Add(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only atoms, in selection order; point and centroid features are skipped.
        /// </summary>
        private void FillAtoms()
        {
            if (Editor.Selection != null)
            {
                foreach (Nodes.Node node in Editor.Selection)
                {
                    if (node is Atom)
                    {
                        _basisList.Add(node);
                    }
                }
            }
        }

        private void FillPositions()
        {
            if (Editor.Selection != null)
            {
                foreach (Nodes.Node node in Editor.Selection)
                {
                    if (isReferencePosition(node))
                    {
                        _basisList.Add(node);
                    }
                }
            }    
        }

        // implements IMenuPopupListener
        // triggered by Edit menu Popup, updates menu items state 
        private System.Windows.Forms.ToolStripMenuItem menuItem;

        public System.Windows.Forms.ToolStripMenuItem MenuItem
        {
            get
            {
                return menuItem;
            }
            set
            {
                menuItem = value;
            }
        }

        /// <summary>
        /// Recounts the selection, then applies three tests in order. Two or more positions with
        /// any line or plane disable the item, as does any mix of lines and planes. Otherwise one
        /// position, exactly two lines or exactly two planes enable it. Example: one atom plus one
        /// plane is enabled by the last test, while three lines alone fall through and disable it.
        /// </summary>
        public void MenuPopup(object sender, System.EventArgs e)
        {
            UpdateSelectionStatus();
            if (IsPosOfGivenNumber(2, true))
            {
                if (IsLineOfGivenNumber(1, true) || IsPlaneOfGivenNumber(1, true))
                {
                    MenuItem.Enabled = false;
                    return;
                }
            }

            if (IsLineOfGivenNumber(1, true) && IsPlaneOfGivenNumber(1, true))
            {
                MenuItem.Enabled = false;
                return;
            }

            if (IsPosOfGivenNumber(1, true) || IsLineOfGivenNumber(2, false) || IsPlaneOfGivenNumber(2, false))
            {
                MenuItem.Enabled = true;
                return;
            }            

            MenuItem.Enabled = false;
        }
    }
    #endregion // end of function definitions
}
