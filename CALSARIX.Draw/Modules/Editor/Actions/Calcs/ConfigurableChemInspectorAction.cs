using System.ComponentModel;
using System;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
	/// <summary>
	/// Class to handle inspection action.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ConfigurableChemInspectorAction : ChemistryAction
	{

		public static string VALCNTSCRPT = "CALSARIXDrawValenceCheck(\"\");\n";
		public static string VALEXPTSCRPT = "CALSARIXDrawValenceCheck(\"export\");\n";

		public static string OLATOMCNTSCRPT = "CALSARIXDrawOverlappingAtomsCountAux(TRUE, \"\");\n";
		public static string OLATOMEXPTSCRPT = "CALSARIXDrawOverlappingAtomsCountAux(TRUE, \"export\");\n";
		public static string OLBONDCNTSCRPT = "CALSARIXDrawOverlappingBondsCountAux(TRUE, \"\");\n";
		public static string OLBONDEXPTSCRPT = "CALSARIXDrawOverlappingBondsCountAux(TRUE, \"export\");\n";

		public static string QUERYCHECKSCRPT = "CALSARIXDrawCheckQuery();\n";
		public static string RCGCHECKSCRPT = "CALSARIXDrawCheckRegister();\n";
		public static string TRANSFORMSCRPT = "CALSARIXDrawCheckTransform();\n";
		public static string DIRECT2DSCRPT = "CALSARIXDrawCheckDirect2D();\n";
		public static string DIRECT3DSCRPT = "CALSARIXDrawCheckDirect3D();\n";
		public static string DIRECTRXNSCRPT = "CALSARIXDrawCheckDirectRxn();\n";

    //V3000 RELATED CONSTANTS
    public static string V3000CHECKSCRIPT="CALSARIXDrawChceckV3000();\n";
    public static string V3000CHECKRETURNSCRIPT="CALSARIXDrawChceckV3000Return();\n";

    // Constants
    /// <summary>
    /// RxnWithRgroup check name
    /// </summary>
    public const string RXNWITHRGROUP ="RxnWithRgroup";
    /// <summary>
    /// Valence check name
    /// </summary>
    public const string VALENCECHECK = "Valence Check";
    /// <summary>
    /// Atom overlap check name
    /// </summary>
    public const string ATOMOVERLAP = "Atom Overlap";
    /// <summary>
    /// Bond overlap check name
    /// </summary>
    public const string BONDOVERLAP = "Bond Overlap";
    /// <summary>
    /// Default Cheshire check name
    /// </summary>
    public const string CHECK = "Check";
		/// <summary>
		/// V3000 Cheshire check name
		/// </summary>
		public const string V30CHECK = "V3000Check";
    /// <summary>
    /// SSS Query Check
    /// </summary>
    public const string SSSQUERY = "SSSQUERY";
    /// <summary>
    /// RCG Specific 3D Check
    /// </summary>
    public const string RCG_SPECIFIC = "RCG_SPECIFIC";
    /// <summary>
    /// Transform 3D Check
    /// </summary>
    public const string TRANSFORM = "TRANSFORM";
    /// <summary>
    /// Direct 2D Check
    /// </summary>
    public const string DIRECT_SPECIFIC_2D = "DIRECT_SPECIFIC_2D";
    /// <summary>
    /// Direct 3D Check
    /// </summary>
    public const string DIRECT_SPECIFIC_3D  = "DIRECT_SPECIFIC_3D";
    /// <summary>
    /// Direct Check
    /// </summary>
    public const string DIRECT_RXN = "DIRECT_REACTION";
    /// <summary>
    /// Temporary data field
    /// </summary>
    public const string TEMPDATAFIELD = "VELNORIO_DRAW_CHECK_TEMP";

    // members
    ConfigurableCheshireAction conCheshireAction;
    internal bool CheckTypeListChanged = false;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="editor">RenvirixED from which this action object is called</param>
    /// <param name="w">Widget of the window</param>
    public ConfigurableChemInspectorAction(GenericEditorModule editor, Widget w)
      : base(editor, w)
    {

    }

    internal override void OnCleanupForcibly()
    {
      _molfileString = null;
    }


    /// <summary>
    /// DefaultCheckType property.
    /// </summary>
    public string DefaultCheckType
    {
      get { return SSSQUERY; }
    }

    // Members
    CALSARIX.Draw.Modules.Editor.Dialogs.RunChemCheck.RunChemCheckDialog dialog;

    string _molfileString;

		[CleanupHint(CleanupHint.Hint.SetNull)]
    ArrayList originalHighlightedAtoms;
		[CleanupHint(CleanupHint.Hint.SetNull)]
    ArrayList originalHighlightedBonds;

    int currentStep;
    bool problemFound;
    bool problemFoundInCurrentStep;

    /// <summary>
    /// moleculeString property.
    /// </summary>
    internal string molfileString
    {
      get { return _molfileString; }
      set { _molfileString = value; }
    }

		[CleanupHint(CleanupHint.Hint.SetNull)]
    ArrayList highlightedObjects;
    internal bool RemoveCollectionOnCheck = false;
    internal bool StructureHasCollection = false;


    /// <summary>
    /// Inspection action handler called when RenvirixED1 > Run Check.
    /// </summary>
    /// <param name="editor">RenvirixED object</param>
    /// <param name="action">Event</param>
    public override void ActionPerformed(object editor, EventArgs action)
    {
      if (Editor.Molecule.IsEmpty())
      {
        return;
      }

      MessageBox.Show("Please use new Run Chem Check XML Entries !!",
        "Run chem Check",
        System.Windows.Forms.MessageBoxButtons.OK,
        System.Windows.Forms.MessageBoxIcon.Asterisk);
    }

    #region Methods to execute check

    /// <summary>
    /// Close window.
    /// </summary>
    public void CloseDialog()
    {
      if (dialog != null)
      {
        ((Form)Editor.Integrator).Focus();
        dialog.Hide();
      }

      // dialog is assumed not to be null here. When no document is active, the method returns
      // before highlights are restored or the view is refreshed.
      if (Editor != null && Editor.SandDockManager != null && Editor.SandDockManager.ActiveTabbedDocument == null)
      {
        dialog.Hide();
        return;
      }

      if (highlightedObjects != null && highlightedObjects.Count > 0)
        RemoveHighlight(highlightedObjects);

      // Normally the highlights captured before the check are restored. When collections are being
      // removed, their pen colors and HighlightInfo parents are cleared instead.
      if (!RemoveCollectionOnCheck)
      {
        if (originalHighlightedAtoms != null && originalHighlightedAtoms.Count > 0)
          AddHighlight(originalHighlightedAtoms);
        if (originalHighlightedBonds != null && originalHighlightedBonds.Count > 0)
          AddHighlight(originalHighlightedBonds);
      }
      else
      {
        if (originalHighlightedAtoms != null)
          foreach (Atom atom in originalHighlightedAtoms)
          {
            atom.PenColor = Color.Empty;
          }
        if (originalHighlightedBonds != null)
          foreach (Bond bond in originalHighlightedBonds)
          {
            bond.PenColor = Color.Empty;
          }

        HighlightInfo hi;
				hi = (HighlightInfo)Editor.Molecule.GetChild(HighlightInfo.OTYPE);
        if (hi != null)
        {
          hi.Destroy();
        }

        if (originalHighlightedAtoms != null)
          foreach (Atom atom in originalHighlightedAtoms)
          {
					  hi = (HighlightInfo)atom.GetParent(HighlightInfo.OTYPE);
            if (hi != null)
            {
              hi.Destroy();
            }
          }

        if (originalHighlightedBonds != null)
          foreach (Bond bond in originalHighlightedBonds)
          {
					  hi = (HighlightInfo)bond.GetParent(HighlightInfo.OTYPE);
					  if (hi !=null)
					  {
						  hi.Destroy();
					  }
          }
      }


      // AgeUp is called on every original atom and bond on both paths, presumably so the renderer
      // picks up the change.
      if (originalHighlightedAtoms != null)
        foreach (Atom atom in originalHighlightedAtoms)
        {
          atom.AgeUp();
        }
      if (originalHighlightedBonds != null)
        foreach (Bond bond in originalHighlightedBonds)
        {
          bond.AgeUp();
        }

      if (Editor.Renderer.Preferences.AtomHighlightDotWidth > 0)
        Editor.Renderer.Preferences.AtomHighlightDotWidth = 0;



      Editor.Renderer.Refresh();
    }

    /// <summary>
    /// Initialize for inspection.
    /// </summary>
    internal void InitializeCheck()
    {
      problemFound = false;
      problemFoundInCurrentStep = false;
      currentStep = 0;
      dialog.checkBox1.Checked = false;
    }

    /// <summary>
    /// Rechek the next step when highlighted.
    /// </summary>
    public void ReCheck(string checkType)
    {
      // The step counter is moved back one so that Check runs the current step again instead of
      // the next one.
      currentStep--;
      if (problemFoundInCurrentStep) Editor.Renderer.Preferences.AtomHighlightDotWidth = 0;
      problemFoundInCurrentStep = false;
      Check(checkType);

    }

    /// <summary>
    /// Check & Cleanup
    /// </summary>
    public void Check(string checkType)
    {
      if (checkType == string.Empty)
      {
        dialog.ResultString = "Please choose check type(s) you want to run in Settings tab.";
        dialog.Invalidate();
        return;
      }

      // Check resumes at currentStep and stops at the first failing step. The dialog calls it
      // again to go on, and problemFound collects failures across those calls.
      if (Editor.CheckKindList != null && Editor.CheckKindList.Count > 0)
      {
        bool isValid = true;
        string resultString = string.Empty;
        bool checkedFlag = false;


        // The result of the previous step is added to problemFound before the flag is reset, so
        // the final summary knows about earlier failures.
        problemFound |= problemFoundInCurrentStep;
        if (highlightedObjects != null && highlightedObjects.Count > 0)
        {
          RemoveHighlight(highlightedObjects);
        }

        for (int i = currentStep; i < Editor.CheckKindList.Count; i++)
        {
          currentStep++;
          if (problemFoundInCurrentStep) Editor.Renderer.Preferences.AtomHighlightDotWidth = 0;
          problemFoundInCurrentStep = false;
          CheckKind checkKind = Editor.CheckKindList[i] as CheckKind;

          if (checkKind.Include)
          {
            checkedFlag = true;
            // The molfile is read again for each included step, because an earlier step may have
            // changed the structure.
            molfileString = Editor.MolfileString;

            switch (checkKind.Command)
            {
              case RXNWITHRGROUP:
                {
                  isValid = CheckRxnWithRgroup(out resultString);
                  break;
                }
              case VALENCECHECK:
                {
                  isValid = ValenceCheck(out resultString, true);
                  break;
                }
              case ATOMOVERLAP:
                {
                  isValid = AtomOverlapCheck(out resultString, true);
                  break;
                }
              case BONDOVERLAP:
                {
                  isValid = BondOverlapCheck(out resultString, true);
                  break;
                }
              case CHECK:
                {
                  // The false argument makes Cheshire messages come out as a numbered list.
                  isValid = CheshireCheck(out resultString, dialog.CurrentCheckType, false);
                  break;
                }
							case V30CHECK:
								{
									isValid = V3000Check(out resultString,true);
									break;
								}
              default:
                {
                  isValid = CustomCheck(checkKind, out resultString);
                  break;
                }
				
            }
          }
          else
          {
            // An excluded step always passes, without running anything.
            isValid = true;
          }
          if (isValid == false)
          {
            problemFoundInCurrentStep = true;
            dialog.ResultString = checkKind.Text + ":\n\n";
            dialog.ResultString += resultString;
            dialog.ProgressCheck();

						// For a V3000 failure caused by a kept collection, the checkbox is shown
						// so the user can choose to remove the collection.
						if (checkKind.Command.Equals(V30CHECK))
						{
							if (StructureHasCollection && !RemoveCollectionOnCheck)
							{
								dialog.checkBox1.Visible = true;
							}
						}

            dialog.Invalidate();
            return;
          }
        }

          // This point is reached only after every remaining step has passed in this call.
          dialog.CompleteCheck();
          if (problemFound)
          {
            dialog.ResultString = "Check completed";
          }
          else
          {
            // When no step was included in any call, the user sees a warning instead of a result.
            if (!checkedFlag)
            {
              WarnNoCheck();
              return;
            }
            dialog.ResultString = "Structure is Valid";
          }
          dialog.Invalidate();
        
      }
      else
      {
        WarnNoCheck();
      }
    }

    /// <summary>
    /// Warns that no check was selected.
    /// </summary>
    private void WarnNoCheck()
    {
      dialog.ResultString = "Please choose check(s) you want to run in Settings tab.";
      dialog.Invalidate();

    }

		/// <summary>
		/// Removes highlight
		/// </summary>
		/// <param name="objectList">Objects to remove from highlight</param>
		private void RemoveHighlight(ArrayList objectList)
		{
			if (objectList == null || objectList.Count <= 0)
			{
				return;
			}
			HighlightInfo hi;
			hi = (HighlightInfo)Editor.Molecule.GetChild(HighlightInfo.OTYPE);
			if (hi != null)
			{
				// Objects are removed from the molecule's HighlightInfo only. When there is no
				// HighlightInfo, nothing is done.
				for (int i = objectList.Count - 1; i >= 0; i--)
				{
					ChemObject chemObject = objectList[i] as ChemObject;
					hi.RemoveChild(chemObject);
				}
			}
		}

		/// <summary>
		/// Adds highlight
		/// </summary>
		/// <param name="objectList">Objects to add highlight</param>
		private void AddHighlight(ArrayList objectList)
		{
			if (objectList == null || objectList.Count <= 0)
			{
				return;
			}
			HighlightInfo hi;
			hi = (HighlightInfo)Editor.Molecule.GetChild(HighlightInfo.OTYPE);
			// A HighlightInfo is created on first use. Adding an object twice depends on how
			// AddChild handles duplicates.
			if (hi == null)
			{
				hi = new HighlightInfo();
				Editor.Molecule.AddChild(hi);
			}
			for (int i = objectList.Count - 1; i >= 0; i--)
			{
				ChemObject chemObject = objectList[i] as ChemObject;
				hi.AddChild(chemObject);
			}
		}

		#endregion

		#region checks

		/// <summary>
		/// Checks Rxn with R-group.
		/// </summary>
		/// <param name="resultString">result string from script</param>
		/// <returns>true if valid, false if invalid</returns>
		internal bool CheckRxnWithRgroup(out string resultString)
		{
			if (Editor.Molecule.IsReaction() && Editor.Molecule.HasRgroup())
			{
				resultString = "This reaction has Rgroup definition";
				return false;
			}
			resultString = string.Empty;
			return true;
		}


		/// <summary>
		/// Makes the valence check.
		/// </summary>
		/// <param name="resultString">result string from script</param>
		/// <param name="ShowResult">Whether show the number or not</param>
		/// <returns>true if valid, false if invalid</returns>
		internal bool ValenceCheck(out string resultString, bool ShowResult)
		{
			bool ret = Editor.EditorCheshireAccess.calcStructureInstance(VALCNTSCRPT, molfileString, out resultString);
			// The script result is expected to begin with a count followed by a space, e.g. "3
			// atoms" gives 3. When there is no space, the whole result is parsed as the count.
			string subString = (resultString != null && resultString.IndexOf(" ") >= 0) ? resultString.Substring(0, resultString.IndexOf(" ")) : resultString;
			int count = 0;
			if (int.TryParse(subString, out count) && count > 0)
			{
				resultString = "Valence exceeded at " + count + " atom(s).";
				if (ShowResult)
				{
					//create temporary numbering
					CreateTemporaryNumbering(Editor.Molecule, Atom.OTYPE);
					//export the molecule
					string modifiedMolecule = Editor.MolfileString;
					// The export script works on a fresh copy of the editor molfile, which now
					// carries the temporary numbering. The molfile used for counting was captured
					// before the numbering was added.
					ret = Editor.EditorCheshireAccess.modStructureInstance(VALEXPTSCRPT, ref modifiedMolecule);
					if (ret)
					{
						//import to molecule
						highlightedObjects = HighlightObjects(modifiedMolecule, Atom.OTYPE);
						//remove temporary numbering
						RemoveTemporaryNumbering(Editor.Molecule);
						// A nonzero dot width marks that a step has shown a highlight. Check and
						// ReCheck reset it to 0 when they move past a step that found a problem.
						Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1;
					}
					else
					{
						//remove temporary numbering
						RemoveTemporaryNumbering(Editor.Molecule);
					}
				}
				// A positive count always fails the step, even when the export script fails and
				// nothing is highlighted.
				return false;
			}
			// A count of zero or an unparsable count still fails when the count script itself
			// reported failure.
			if (!ret)
				return false;
			return true;
		}

		/// <summary>
		/// Creates temporary numbering.
		/// </summary>
		/// <param name="mol">Molecule object</param>
		/// <param name="type">Type</param>
		private void CreateTemporaryNumbering(Molecule mol, NodeProperty type)
		{
			ArrayList objList = mol.GetChildrenOfType(type);
			if (objList != null && objList.Count > 0)
			{
				for (int i = 0; i < objList.Count; i++)
				{
					ChemObject chemObject = objList[i] as ChemObject;
					// Each atom or bond gets its zero-based position in the child list as a DAT
					// Sgroup value, e.g. the third atom gets "2". This value is the only link
					// between the exported copy and the live molecule.
					AddToData(chemObject, TEMPDATAFIELD, i.ToString(), mol);
				}
			}

		}

		/// <summary>
		/// Removes temporary numbering.
		/// </summary>
		/// <param name="mol">Molecule object</param>
		private void RemoveTemporaryNumbering(Molecule mol)
		{
			ArrayList objList = mol.GetChildrenOfType(Sgroup.OTYPE);
			if (objList != null)
			{
				for (int i = objList.Count - 1; i >= 0; i--)
				{
					Sgroup sgr = objList[i] as Sgroup;
					// Only DAT Sgroups with the temporary field name are destroyed, and the case
					// of both is ignored. The loop runs backwards because Destroy may remove
					// entries from the molecule's child list while it is being walked.
					if (string.Compare(sgr.Type, "DAT", true) == 0 && string.Compare(sgr.FieldDescription, TEMPDATAFIELD, true) == 0)
					{
						sgr.Destroy();
					}
				}
			}
		}

		/// <summary>
		/// Get object to highlight based on molstring.
		/// </summary>
		/// <param name="molString">molfile string</param>
		/// <param name="type">type</param>
		/// <returns>List of objects to highlight</returns>
		private ArrayList HighlightObjects(string molString, NodeProperty type)
		{
			// The exported string is parsed into a separate molecule. Its objects are never
			// highlighted directly; they are only used to look up their numbering.
			Molecule mol = Editor.MolIO.ReadMoleculeFromString(molString);
			HighlightInfo hi;
			hi = (HighlightInfo)mol.GetChild(HighlightInfo.OTYPE);

			if (hi != null)
			{
				ArrayList objList = hi.GetChildrenOfType(type);
				if (objList != null && objList.Count > 0)
				{
					// A null return means nothing was highlighted. Callers then see
					// highlightedObjects as null, not as an empty list.
					return TransferHighlight(objList, type);
				}
			}
			return null;
		}

		/// <summary>
		/// Transfers highlight based on temporary data field.
		/// </summary>
		/// <param name="objList">Object list to trasfer</param>
		/// <param name="type">Type</param>
		/// <returns>List of objects to highlight</returns>
		private ArrayList TransferHighlight(ArrayList objList, NodeProperty type)
		{
			ArrayList fObjList = new ArrayList();
			foreach (ChemObject mobj in objList)
			{
				ArrayList sgrList = mobj.GetParentsOfType(Sgroup.OTYPE);
				if (sgrList != null)
				{
					foreach (Sgroup sgr in sgrList)
					{
						if (string.Compare(sgr.Type, "DAT", true) == 0 && string.Compare(sgr.FieldDescription, TEMPDATAFIELD, true) == 0)
						{
							// The DAT text from the exported copy is looked up among the live
							// molecule's Sgroups, and the child of that Sgroup becomes the
							// highlighted object.
							ChemObject fObj = FindCurrentObject(Editor.Molecule, sgr.DataText, type);
							if (fObj != null)
							{
								fObjList.Add(fObj);
							}
						}
					}
				}
			}
			if (fObjList.Count > 0)
			{
				// The highlight is applied here as a side effect, and the same objects are
				// returned so a later step can remove them again.
				AddHighlight(fObjList);
			}
			return fObjList;
		}

		/// <summary>
		/// Find object of current Molecule based on temporary data.
		/// </summary>
		/// <param name="molecule">Molecule</param>
		/// <param name="dataText">Temporary data</param>
		/// <param name="type">Type</param>
		/// <returns></returns>
		private ChemObject FindCurrentObject(Molecule molecule, string dataText, NodeProperty type)
		{
			ArrayList sgrList = molecule.GetChildrenOfType(Sgroup.OTYPE);
			foreach (Sgroup sgr in sgrList)
			{
				// The first matching Sgroup wins. Numbering is unique per type, but atoms and
				// bonds would share values if both were numbered at once.
				if (string.Compare(sgr.Type, "DAT", true) == 0 &&
					string.Compare(sgr.FieldDescription, TEMPDATAFIELD, true) == 0 &&
					string.Compare(sgr.DataText, dataText, true) == 0)
				{
					// This returns null when that Sgroup has no child of the requested type.
					return sgr.GetChild(type) as ChemObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds as DAT field of Sgroup,
		/// if the given object is Sgroup, the DAT Sgroup is added as child.
		/// if not, the give object is added as child of DAT Sgroup.
		/// </summary>
		/// <param name="chemObject">Object to add to the DAT field</param>
		/// <param name="fieldname">Field name</param>
		/// <param name="data">Data</param>
		/// <param name="mol">Molecule</param>
		private void AddToData(ChemObject chemObject, string fieldname, string data, Molecule mol)
		{
			Sgroup dat = new Sgroup();
			// The Sgroup is attached to the molecule before any fields are set. A zero coordinate
			// is used because the data is never meant to be shown.
			mol.AddChild(dat);
			dat.Type = "DAT";
			dat.FieldDescription = fieldname;
			dat.DataText = data;
			dat.DataCoord = new Point3d();

			if (chemObject is Sgroup)
			{
				chemObject.AddChild(dat);
			}
			else
			{
				dat.AddChild(chemObject);
			}
		}


		/// <summary>
		/// Makes the overlapping atom check.
		/// </summary>
		/// <param name="resultString">result string from script</param>
		/// <param name="ShowResult">Whether show the number or not</param>
		/// <returns>true if valid, false if invalid</returns>
		internal bool AtomOverlapCheck(out string resultString, bool ShowResult)
		{
			bool ret = Editor.EditorCheshireAccess.calcStructureInstance(OLATOMCNTSCRPT, molfileString, out resultString);
			string subString = (resultString != null && resultString.IndexOf(" ") >= 0) ? resultString.Substring(0, resultString.IndexOf(" ")) : resultString;
			int count = 0;
			if (int.TryParse(subString, out count) && count > 0)
			{
				resultString = "Overlapping at " + count + " atom(s).";
				if (ShowResult)
				{
					//create temporary numbering
					CreateTemporaryNumbering(Editor.Molecule, Atom.OTYPE);
					//export the molecule
					string modifiedMolecule = Editor.MolfileString;
					ret = Editor.EditorCheshireAccess.modStructureInstance(OLATOMEXPTSCRPT, ref modifiedMolecule);
					if (ret)
					{
						//import to molecule
						highlightedObjects = HighlightObjects(modifiedMolecule, Atom.OTYPE);
						//remove temporary numbering
						RemoveTemporaryNumbering(Editor.Molecule);
						Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1;
					}
					else
					{
						//remove temporary numbering
						RemoveTemporaryNumbering(Editor.Molecule);
					}
				}
				return false;
			}
			if (!ret)
				return false;
			return true;
		}

		/// <summary>
		/// Makes the overlapping bond check
		/// </summary>
		/// <param name="resultString">result string from script</param>
		/// <param name="ShowResult">Whether show the number or not</param>
		/// <returns>true if valid, false if invalid</returns>
		internal bool BondOverlapCheck(out string resultString, bool ShowResult)
		{
			// Bond overlap is skipped for 3D structures and counts as a pass.
			if (Editor.Molecule.IsThreeDStructure)
			{
				resultString = string.Empty;
				return true;
			}
			bool ret = Editor.EditorCheshireAccess.calcStructureInstance(OLBONDCNTSCRPT, molfileString, out resultString);
			string subString = (resultString != null && resultString.IndexOf(" ") >= 0) ? resultString.Substring(0, resultString.IndexOf(" ")) : resultString;
			int count = 0;
			if (int.TryParse(subString, out count) && count > 0)
			{
				resultString = "Overlapping at " + count + " bond(s).";
				if (ShowResult)
				{
					//create temporary numbering
					CreateTemporaryNumbering(Editor.Molecule, Bond.OTYPE);
					//export the molecule
					string modifiedMolecule = Editor.MolfileString;
					ret = Editor.EditorCheshireAccess.modStructureInstance(OLBONDEXPTSCRPT, ref modifiedMolecule);
					if (ret)
					{
						//import to molecule
						highlightedObjects = HighlightObjects(modifiedMolecule, Bond.OTYPE);
						//remove temporary numbering
						RemoveTemporaryNumbering(Editor.Molecule);
						Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1;
					}
					else
					{
						//remove temporary numbering
						RemoveTemporaryNumbering(Editor.Molecule);
					}
				}
				return false;
			}
			if (!ret)
				return false;
			return true;
		}

		/// <summary>
		/// Cheshire check
		/// </summary>
		/// <param name="resultString">result string from script</param>
		/// <param name="checkType">either query check, registration 3d check or 
		/// transform 3d check</param>
    /// <returns>true if valid, false if invalid</returns>
		internal bool CheshireCheck(out string resultString, CheckType checkType, bool forQueryCheck)
		{
			if (checkType == null)
			{
				resultString = "Please choose check type(s) you want to run in Checm Check Settings tab.";
				return false;
			}

      string scriptString, ret;
      switch (checkType.Type)
      {
        case SSSQUERY:
          scriptString = QUERYCHECKSCRPT;
          break;
        case RCG_SPECIFIC:
          scriptString = RCGCHECKSCRPT;
          break;
        case TRANSFORM:
          scriptString = TRANSFORMSCRPT;
          break;
        case DIRECT_SPECIFIC_2D:
          scriptString = DIRECT2DSCRPT;
          break;
        case DIRECT_SPECIFIC_3D:
          scriptString = DIRECT3DSCRPT;
          break;
        case DIRECT_RXN:
          scriptString = DIRECTRXNSCRPT;
          break;
        default:
          scriptString = QUERYCHECKSCRPT;
          break;
      }

      // The success flag is ignored here. Only the text decides the outcome: null or empty text
      // passes, and any other text fails.
      Editor.EditorCheshireAccess.calcStructureInstance(scriptString, molfileString, out ret);

      if (ret == null || ret.Length <= 0)
      {
        resultString = ret;
        return true;
      } 
      else if (Editor.Molecule.Has3dFeature())
      {
        resultString = "Check does not support 3D features";
      }
      else if (ret.StartsWith("error"))
      {
        resultString = ret;
      }
      else
      {
        ret = ChemInspectorAction.Parse(ret);

        if (forQueryCheck)
        {
          resultString = ret;
        }
        else
        {
          char[] delimiters = new char[] { '/' };
          // Messages separated by "/" are numbered one per paragraph, e.g. "a/b" becomes " 1) a",
          // a blank line, then " 2) b".
          string[] retA = ret.Split(delimiters);
          int cnt = 0;
          resultString = string.Empty;
          foreach (string messageEach in retA)
          {
            cnt++;
            if (cnt == 1)
            {
              resultString = " " + cnt + ") " + messageEach;
            }
            else
            {
              resultString += "\n\n";
              resultString += " " + cnt + ") " + messageEach;
            }
          }
        }
      }
      return false;
		}



		/// <summary>
		/// V3000 check to determine collections present in struture 
		/// </summary>
		/// <param name="resultString">result string from script</param>
		/// <returns>true if valid, false if invalid</returns>
		internal bool V3000Check(out string resultString,bool ShowResult)
		{

      string ret;
      Editor.EditorCheshireAccess.calcStructureInstance(V3000CHECKSCRIPT, molfileString, out ret);
      // This passes only when the script returns nothing and no persistent collection is being
      // kept. A kept collection fails the step even with empty script output.
      if ((!StructureHasCollection || RemoveCollectionOnCheck) && (ret == null || ret.Length <= 0))
      {
          resultString = ret;
          return true;
      }
		  resultString = string.Empty;
		  // With ShowResult set, the text lists each detected feature. It can still end up empty
		  // while the method returns false.
		  if (ShowResult)
		  {
        if (StructureHasCollection && !RemoveCollectionOnCheck)
        {
          resultString += "Structure has persistent collection\n";
        }
		    if (Editor.Molecule.HasV3000Stereo)
		    {
			    resultString += "Structure has V3000 specific stereochemistry - Or/Mixed\n";
		    }
		    if (Editor.Molecule.HasV3000ItemNumber)
		    {
			    resultString += "Structure has more than 999 atoms or bonds or sgroups\n";
		    }
		  }
		  else
		  {
			  resultString = "Structure has V3000-specific features";
		  }
      return false;
		}

		/// <summary>
		/// Handles the custom check
		/// </summary>
		/// <param name="checkkind">The given CheckKind</param>
		/// <param name="resultString">A result to output</param>
		/// <returns>To indicate whether the check is succeeded or not</returns>
		internal bool CustomCheck(CheckKind checkkind, out string resultString)
		{
			if (Editor.CheckKindActionList == null)
			{
				Editor.CheckKindActionList = new Hashtable();
			}
			// Actions are cached per CheckKind. A cached action is given the current molfile on
			// each later run.
			if (!Editor.CheckKindActionList.Contains(checkkind))
			{
				if (checkkind.loadString.Length > 0 && checkkind.execString.Length > 0)
				{
					conCheshireAction = new ConfigurableCheshireAction(checkkind, molfileString, Editor);
					Editor.CheckKindActionList.Add(checkkind, conCheshireAction);
				}
				else
				{
					conCheshireAction = null;
				}
			}
			else
			{
				conCheshireAction = (ConfigurableCheshireAction)Editor.CheckKindActionList[checkkind];
				if (conCheshireAction != null)
				{
					conCheshireAction.molfileString = molfileString;
				}
			}

			if (conCheshireAction != null)
			{
				conCheshireAction.ActionPerformed(Editor, null);
				resultString = conCheshireAction.ResultString;
			}
			else
			{
				resultString = "Check \"" + checkkind.Text + "\" was not defined with load/exec attribute.\n" +
					"Please contact administrator.";
			}
			// Any non-empty text, including a plain message from a successful script, counts as a
			// failed check.
			if (resultString.Length > 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		#endregion
	}



	#region internal classes

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class CheckType
	{
		internal bool Include;		
		internal string Text = string.Empty;	
		internal string Type = string.Empty;	


		internal CheckType(string type, string text, bool include)
		{
			Text = text;
			Type = type;
			Include = include;
		}

	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class CheckKind
	{
		internal bool Include;
		internal string Command = string.Empty;
		internal string Text = string.Empty;
		internal string loadString = string.Empty;
		internal string execString = string.Empty;
		

		internal CheckKind(string command, string text, string load, string exec, bool include)
		{
			Command = command;
			Text = text;
			Include = include;
			loadString = load;
			execString = exec;
		}

	}

	/// <summary>
	/// ConfigurableCheshireAction
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ConfigurableCheshireAction : CheshireAction
	{
		private string _resultString = string.Empty;
		internal string molfileString = string.Empty;
		internal string CheckText = string.Empty;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="checkkind">The given CheckKind</param>
		/// <param name="molString">The given Molecule string</param>
		/// <param name="editor">The given RenvirixED</param>
		public ConfigurableCheshireAction(CheckKind checkkind, string molString, GenericEditorModule editor)
			: base(editor)
		{
			loadString = checkkind.loadString;
			execFileName = checkkind.execString;
			molfileString = molString;
			CheckText = checkkind.Text;
		}
		/// <summary>
		/// ResultString property
		/// </summary>
		public string ResultString
		{
			get
			{
				return _resultString;
			}
			set
			{
				_resultString = value;
			}
		}
		/// <summary>
		/// Handles action performed when constructing
		/// </summary>
		/// <param name="editor">The given RenvirixED</param>
		/// <param name="action">Event arguments</param>
		public override void ActionPerformed(object editor, EventArgs action)
		{
			runonce();
			// execString is preferred. A file-based script is used only when execString is null.
			if (execString != null)
			{
				script = execString;
			}
			else if (fileName != null)
			{
				script = scriptString;
			}
			else
			{
				script = null;
			}
			RunScript();
		}

		/// <summary>
		/// Runs the given script
		/// </summary>
		private void RunScript()
		{
			string resultString = string.Empty;
			if (script != null)
			{
				// Setting the target and running the script happen under one lock, so another
				// caller cannot change the target in between.
				lock (Editor.EditorCheshireAccess.SyncRootInstance)
				{
					// When the target cannot be set, ResultString keeps its previous value, which
					// may be left over from an earlier run.
					if (Editor.EditorCheshireAccess.SetTargetInstance(molfileString))
					{
						if (Editor.EditorCheshireAccess.RunScriptInstance(script, out resultString))
							ResultString = resultString;
						else
							ResultString = "Check \"" + CheckText + "\" failed : " + resultString;
					}
				}
			}
			else
			{
				ResultString = "Check \"" + CheckText + "\" does not have valid load/exec attribute defined. \n" +
					"Please contact administrator.";
			}
		}
	}
	#endregion
}
