/*
 * Converts pseudoatoms in the editor's molecule into collapsed sequence-abbreviation superatom
 * Sgroups, using the toolbar abbreviations of one superatom class and an external script engine
 * reached through EditorCheshireAccess. ActionPerformed works on a clone. It wraps matching
 * pseudoatoms with ReplacePseudoatoms, which tries WrapAtomWithInternal, then
 * WrapAtomWithInternal2, then the directional variants. It then loads the abbreviation templates
 * into the engine with LoadAbbreviations, runs CreateAbbreviations, repairs the tagged SUP Sgroups
 * with ProcessSgroup, wraps pseudoatoms again, restores leaving groups and shows the result.
 * LoadAbbreviations must run before CreateAbbreviations, because the engine matches only the
 * templates loaded into it. The static fields (_lastConversion, _errors and the load cache) are
 * shared by every instance, and calls into the engine are serialized with a Monitor on
 * SyncRootInstance.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;
using EditorBrowsable = System.ComponentModel.EditorBrowsableAttribute;
using EditorBrowsableState = System.ComponentModel.EditorBrowsableState;

namespace CALSARIX.Draw.Modules.Editor.Actions {
    /// <summary>
    /// Editor action that turns pseudoatoms into sequence abbreviations. It reads its configuration
    /// from widget attributes, and the superatom class it names selects which toolbar abbreviations
    /// are used. EditorBrowsableState.Never hides the type from IntelliSense listings only; it does
    /// not restrict its use.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PerceiveSequenceAction : CheshireAction {
        /// <summary>
        /// Marker that ties the two halves of the conversion together. LoadAbbreviations writes it
        /// at the front of each template's sequence Sgroup Text. ActionPerformed looks for it at
        /// the start of SUP Sgroup text, and ProcessSgroup compares DAT Sgroup FieldDescription
        /// with it and strips exactly TAG_STRING.Length characters, so every side must agree on the
        /// same value.
        /// </summary>
        protected const string TAG_STRING = "FixSequence:";

        /// <summary>
        /// Taken from the "superatomclass" widget attribute. While it is null, both ActionPerformed
        /// and MenuPopup do nothing useful. It is also stamped onto every wrap Sgroup that
        /// MakeStarAtomSgroup creates.
        /// </summary>
        protected string _superatomClass;

        /// <summary>
        /// Set from the "oneletter" attribute. It selects the one-letter display-name lists, the
        /// one-letter lookups and the one-letter Sgroup text in place of the full names.
        /// </summary>
        protected bool _oneMode;

        /// <summary>
        /// Set from the "allowdirectionalinterpretation" attribute. Only when it is true does
        /// InnerReplacePseudoatoms fall through to the geometry-based
        /// WrapAtomWithInternalFromDirection passes.
        /// </summary>
        protected bool _allowDirectionalInterpretation;

        /// <summary>
        /// Non-null only when the constructor receives an EditorModule. Otherwise ActionPerformed
        /// returns after clearing its state and MenuPopup keeps the item disabled.
        /// </summary>
        protected EditorModule _editor;
        /// <summary>
        /// Tri-state cache filled lazily by MenuPopup. Its default value is UNKNOWN because that
        /// member is declared first in the enum.
        /// </summary>
        protected HasPseudoAtoms _hasPseudoAtoms;

        /// <summary>
        /// Maps the scripts folder through DrawUtil.MapDirectory and creates it if it is missing,
        /// so each read of this getter can touch the file system. The path keeps a trailing
        /// separator, so a Uri built from it denotes a directory.
        /// </summary>
        internal static string ScriptsPath {
            get {
                // The separator is appended before mapping, so the result ends with a separator.
                var scriptsDir = DrawUtil.MapDirectory("%MDLDRAW%CheshireScripts" + Path.DirectorySeparatorChar);
                var dirInfo = new DirectoryInfo(scriptsDir);

                // DirectoryInfo.Create does nothing when the directory already exists; the Exists
                // check only skips that call.
                if (!dirInfo.Exists)
                    dirInfo.Create();

                return scriptsDir;
            }
        }

        /// <summary>
        /// Counts, per original pseudoatom name, how many atoms were wrapped during one run.
        /// ClearWrapped resets it at the start of ActionPerformed, and ReportWrapped prints it
        /// afterwards.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.ClearList)]
        protected HybridDictionary _wrappedPseudoatoms = new HybridDictionary();

        /// <summary>
        /// The script directory is assigned only when the widget has a non-empty "load" attribute
        /// and the editor has no directory yet, so an existing setting is kept.
        /// InitializeFromWidget runs even when the editor is not an EditorModule.
        /// </summary>
        public PerceiveSequenceAction(GenericEditorModule editor, Widget w) : base(editor, w) {
            if (editor is EditorModule) {
                _editor = editor as EditorModule;
                var loadFile = w.GetAttributeValue("load");
                if ((loadFile != null) && (loadFile.Length > 0) && (_editor.CheshireScriptDirectory == null))
                    _editor.CheshireScriptDirectory = new Uri(ScriptsPath);
            }
            InitializeFromWidget(editor, w);
            // Runs only against an initialized engine instance and only when script source is
            // available. If the reset call reports failure, the whole
            // CheshireScripts.CALSARIXDrawPerceiveSequences source is run through the same engine
            // instead.
            if (Editor.EditorCheshireAccess.IsInitializedInstance && (CheshireScripts.CALSARIXDrawPerceiveSequences != null)) {
                var result =
                    Editor.EditorCheshireAccess.RunScriptInstance("CALSARIXSequenceAbbreviationReset();\n");

                if (!result)
                    Editor.EditorCheshireAccess.RunScriptInstance(CheshireScripts.CALSARIXDrawPerceiveSequences);
            }
        }

        /// <summary>
        /// A null widget leaves every field at its default. Each flag is only ever set to true here
        /// and is never reset to false. Values are compared in lower case, so "True" becomes "true"
        /// and turns the flag on, while "yes" or "0" leave it off.
        /// </summary>
        protected void InitializeFromWidget(GenericEditorModule editor, Widget w) {
            if (w == null)
                return;
            // An empty attribute value counts the same as a missing one and leaves _superatomClass
            // as it was.
            var sc = w.GetAttributeValue("superatomclass");

            if ((sc != null) && (sc.Length > 0))
                _superatomClass = sc;

            var oMode = w.GetAttributeValue("oneletter");

            if ((oMode != null) && (oMode.Length > 0)) {
                oMode = oMode.ToLower();

                if (oMode.Equals("1")
                    || oMode.Equals("t") || oMode.Equals("true"))
                    _oneMode = true;
            }

            var adInterpret = w.GetAttributeValue("allowdirectionalinterpretation");

            if ((adInterpret != null) && (adInterpret.Length > 0)) {
                adInterpret = adInterpret.ToLower();

                if (adInterpret.Equals("1")
                    || adInterpret.Equals("t") || adInterpret.Equals("true"))
                    _allowDirectionalInterpretation = true;
            }
        }

        /// <summary>
        /// The conversion pipeline. It first wraps pseudoatoms directly on a clone, then asks the
        /// engine to find sequences and collapse them, then wraps pseudoatoms again on the engine's
        /// output. The result opens in a new window when one can be created, and otherwise replaces
        /// the current molecule. When nothing suitable is found, or errors were recorded, a message
        /// box is shown instead.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs e) {
            base.ActionPerformed(sender, e);
            // Errors and wrap counts are static or per instance and accumulate, so both are reset
            // before each run; GetErrors and ReportWrapped then describe this run only.
            ClearErrors();
            ClearWrapped();
            // A superatom class that is not registered as a toolbar in StandardAbbreviations stops
            // the action before anything is cloned or changed.
            if ((_editor != null) && (_superatomClass != null) && (Sgroup.StandardAbbreviations != null) &&
                Sgroup.StandardAbbreviations.TypeInToolbar(_superatomClass)) {
                // All edits go to this clone, so the editor's molecule stays untouched until a
                // result is assigned at the end.
                var newInputs = _editor.Molecule.Clone() as Molecule;

                var tbc =
                    Sgroup.StandardAbbreviations.GetToolbarContents(_superatomClass);

                if ((tbc != null) && (tbc.Count > 0)) {
                    // Never null, but it may be empty. In that case both replacement passes are
                    // skipped and only the engine conversion runs.
                    var psNames = CollectInterestingPseudoatoms(tbc);

                    if ((psNames != null) && (psNames.Count > 0)) {
                        // some pseudoatoms need to be wrapped because they are part of a sgroup with
                        // an "owner", and others stay "exposed" because they have no sgroup

                        var altered = ReplacePseudoatoms(newInputs, psNames, tbc);

                        // ReplacePseudoatoms returns its input object when nothing was wrapped and
                        // a modified copy otherwise, so a reference comparison is enough to tell
                        // whether to adopt the result.
                        if (altered != newInputs)
                            newInputs = altered;
                    }

                    // The number of templates loaded into the engine. Zero skips the engine
                    // conversion entirely, leaving newInputs as it came out of the first pass.
                    var result = LoadAbbreviations(tbc);

                    if (result > 0) {
                        // CreateAbbreviations resets and then sets the static _lastConversion. A
                        // null molecule or an empty conversion text means nothing is adopted, and
                        // newInputs is kept as it was.
                        var alteredWorkspace = CreateAbbreviations(newInputs);

                        // if the conversion failed, don't destroy the structure with the
                        // abbreviations but, keep working on newInputs and emit an error

                        if ((alteredWorkspace != null) && (_lastConversion != null)
                            && (_lastConversion.Trim().Length > 0)) {
                            // the abbreviations' sgrouped structures in the conversion results
                            // lose their sgroup member atom chemistry in the order listed in
                            // the attachment points.  So, fix all those structures now
                            var al = alteredWorkspace.GetChildrenOfType(Sgroup.OTYPE);

                            // The name list chosen here must be the one LoadAbbreviations used for
                            // the same mode, because ProcessSgroup looks up the name that was
                            // embedded in the tag.
                            if ((al != null) && (al.Count > 0)) {
                                // some sgroups that are part of abbreviation logic
                                // are also preceded by a string that allows us to determine the
                                // name of the abbreviation that was wrapped...

                                var nameList = _oneMode ? tbc.OneLetterDisplayNames : tbc.DisplayNames;

                                // Walks from the end, so if processing removes entries at or after
                                // ci, the indices still to visit are unaffected.
                                for (var ci = al.Count - 1; ci >= 0; ci--) {
                                    if (al[ci] is Sgroup anSgroup) {
                                        // Only SUP Sgroups whose text carries the tag are treated.
                                        // These came from templates loaded by LoadAbbreviations;
                                        // any other Sgroup is left alone.
                                        if ((anSgroup.Type == "SUP") && (anSgroup.Text != null)
                                                                     && anSgroup.Text.StartsWith(TAG_STRING)) {
                                            ProcessSgroup(anSgroup, nameList);

                                            // full extended abbreviation notation stuff
                                            // collapsing is done now
                                            Sgroup.ConvertFullToInternalSequence(anSgroup, alteredWorkspace);
                                        }
                                    }
                                }
                            }

                            // From here on the engine's molecule replaces the clone for the second
                            // replacement pass and for display.
                            newInputs = alteredWorkspace;
                        }
                    }

                    // Second pass on the converted molecule. Atoms wrapped earlier were renamed to
                    // the star symbol by MakeStarAtomSgroup, and candidates inside a sequence
                    // parent are excluded, so they are not wrapped twice.
                    if (psNames != null && psNames.Count > 0) {
                        var altered = ReplacePseudoatoms(newInputs, psNames, tbc);

                        if (altered != newInputs)
                            newInputs = altered;
                    }
                }
                // Branch that shows the converted molecule; the else branch explains why nothing
                // was shown.
                if (_editor.Molecule != newInputs) {
                    var allSgroups = newInputs.GetChildrenOfType(Sgroup.OTYPE);

                    if (allSgroups != null)
                        foreach (Sgroup nextGroup in allSgroups) {
                            // if this sequence abbreviation has no Leaving Group,
                            //  go and have one be mapped onto each attachment point
                            var attsInAbbrev = nextGroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);

                            // Only sequence abbreviations with two or more attachment points are
                            // revisited. Each attachment point that lacks a leaving atom gets one
                            // from SequenceSupport.RestoreLeavingGroup, sized by the renderer's
                            // label height.
                            if (nextGroup.IsSequenceAbbreviation() && (attsInAbbrev != null) &&
                                (attsInAbbrev.Count > 1)) {
                                foreach (AttachmentPointSgroup att in attsInAbbrev)
                                    if (att.LeavingAtom == null)
                                        SequenceSupport.RestoreLeavingGroup(nextGroup, att,
                                            att.AttachmentAtom, Editor,
                                            null, Editor.Renderer.Preferences.LabelHeight);
                            }
                        }

                    // The engine's conversion text and the wrap report go to standard output, not
                    // to the user interface.
                    Console.Out.WriteLine(_lastConversion);
                    Console.Out.WriteLine(ReportWrapped());

                    // AddWindow may return null. The converted molecule then replaces the current
                    // editor's molecule instead.
                    var drawApp = Editor.Integrator as DrawApp;
                    var newWindow = drawApp.AddWindow();
                    if (newWindow != null) {
                        var peModule = newWindow.GetModule(typeof(EditorModule)) as EditorModule;
                        if (peModule != null) {
                            // Each destination receives its own clone, so later edits in the
                            // window do not touch newInputs.
                            peModule.Molecule = newInputs.Clone() as Molecule;
                        }

                        var rendy = peModule.Renderer;

                        // The fit call returns the box to center on, or null, in which case the
                        // molecule is only redrawn.
                        var fbox = rendy.FitCanvasToScreen(false);

                        if (fbox != null)
                            rendy.CenterMoleculeToScreen(fbox);

                        rendy.UpdateContents();
                        rendy.ParentComponent.Refresh();
                        newWindow.Show();
                    }
                    else {
                        _editor.Molecule = newInputs.Clone() as Molecule;

                        var fbox = _editor.Renderer.FitCanvasToScreen(false);

                        if (fbox != null)
                            _editor.Renderer.CenterMoleculeToScreen(fbox);

                        _editor.Refresh();
                    }
                }
                else {
                    // With no conversion text and no recorded errors, the user only sees "No
                    // appropriate sequence structures detected". In every other case the error
                    // text is shown, which may be empty when conversion text exists. Titles gain
                    // "(1)" in one-letter mode.
                    var errors = GetErrors();

                    if ((_lastConversion == null) || (_lastConversion.Trim().Length == 0)) {
                        if (errors.Length == 0) {
                            MessageBox.Show(_editor.Integrator as Form, "No appropriate sequence structures detected",
                                "No conversion done : " + _superatomClass + (_oneMode ? "(1)" : ""));

                            return;
                        }
                    }

                    MessageBox.Show(_editor.Integrator as Form,
                        "Errors encountered converting sequences\n\n" + errors,
                        "Errors in converting sequences : " + _superatomClass + (_oneMode ? "(1)" : ""));
                }
            }
        }

        /// <summary>
        /// Restores the name and attachment data of one tagged SUP Sgroup returned by the engine.
        /// Its text after the tag reads "name:display"; for example "FixSequence:X:Y" splits into
        /// ["X","Y"], so Text becomes "X" and DisplayName becomes "Y". When there is no second
        /// field, the name is used for both. Sgroups whose name is not in nameList are left
        /// completely unchanged.
        /// </summary>
        protected void ProcessSgroup(Sgroup toProcess, ArrayList nameList) {
            var chunks = toProcess.Text.Substring(TAG_STRING.Length).Split(SPLIT_DATA_TEXT_ON);
            var s = chunks[0];

            if (nameList.Contains(s)) {
                toProcess.Text = s;
                toProcess.DisplayName = chunks.Length > 1 ? chunks[1] : chunks[0];

                // now, try to find the alpha atom and attachment points it should use

                var atms = toProcess.Atoms;
                // For each member atom, DAT Sgroups whose FieldDescription equals the tag carry
                // the saved leaving-group data. Each one leads to at most one new attachment point
                // between that atom and a neighbour outside the Sgroup.
                foreach (Atom nextAtom in atms) {
                    var av = nextAtom.GetParentsOfType(Sgroup.OTYPE);

                    if ((av != null) && (av.Count > 0)) {
                        Sgroup dat = null;

                        // Parents are scanned from last to first, and every matching DAT Sgroup is
                        // handled, then emptied and destroyed.
                        for (var sb = av.Count - 1; sb >= 0; sb--) {
                            dat = av[sb] as Sgroup;

                            if ((dat.Type == "DAT") && (dat.FieldDescription == TAG_STRING)) {
                                // here is the Atom And one or more Sgroups

                                // First, get the attachments that were saved
                                // from the atom that is getting ready to be dismissed
                                var attachs = GetAttachmentPointSgroups(toProcess, nextAtom);

                                // now, get the alpha atoms
                                var alphaAtoms = GetAlphaAtomsNotInSgroup(toProcess, nextAtom);

                                if (alphaAtoms.Count > 0) {
                                    Atom lAtom = null;

                                    // The first neighbour that is not already the leaving atom of
                                    // one of this atom's attachment points is chosen. With no
                                    // attachment points at all, the first neighbour is taken. If
                                    // every neighbour is already used, no attachment point is
                                    // added.
                                    foreach (Atom nab in alphaAtoms) {
                                        if (attachs.Count > 0) {
                                            lAtom = nab;

                                            foreach (AttachmentPointSgroup theAP in attachs)
                                                if (theAP.LeavingAtom == nab)
                                                    lAtom = null;
                                        }
                                        else {
                                            lAtom = nab;
                                        }

                                        if (lAtom != null)
                                            break;
                                    }

                                    if (lAtom != null) {
                                        // The Sgroup's own atom is added first and the outside
                                        // neighbour second.
                                        var seqAttach = new AttachmentPointSgroup();
                                        seqAttach.AddChild(nextAtom);
                                        seqAttach.AddChild(lAtom);

                                        // DataText is split on ':' and needs at least four fields,
                                        // read from the end: the last field's first character is
                                        // the leaving-group ID, the one before it is the polarity
                                        // as an integer, and the third from last is an atom name.
                                        // For example "G:O:1:a" gives ID 'a', polarity value 1 and
                                        // name "O", and "G" becomes the new LGRP text. This is the
                                        // layout LoadAbbreviations appends to LGRP text.
                                        var arryText = dat.DataText.Split(SPLIT_DATA_TEXT_ON);

                                        if (arryText.Length >= 4) {
                                            seqAttach.LeavingGroupID =
                                                arryText[arryText.Length - 1][0];

                                            // The polarity is first set to the enum default, so a
                                            // field that does not parse as an integer leaves it
                                            // there. The exception is swallowed on purpose.
                                            seqAttach.LeavingGroupPolarity =
                                                default(AttachmentPointSgroup.LeavingGroupPolarityEnum);

                                            try {
                                                seqAttach.LeavingGroupPolarity = (AttachmentPointSgroup
                                                        .LeavingGroupPolarityEnum)int.Parse(
                                                    arryText[arryText.Length - 2]);
                                            }
                                            catch { }

                                            // at this point, must make sure this is an atom bonded to a single bond dangler that matches the atom symbol
                                            // and make it into an Sgroup of its very own.
                                            // but first, check for the existence of such a group
                                            var danglers = lAtom.GetParentsOfType(Bond.OTYPE);

                                            // The neighbour gets its own LGRP superatom, together
                                            // with its single bond, only when it is terminal, its
                                            // Name matches the saved atom name and it is in no
                                            // Sgroup yet.
                                            if ((danglers != null) && (danglers.Count == 1)
                                                                   && (lAtom.Name == arryText[arryText.Length - 3])
                                                                   && (lAtom.Sgroup == null)) {
                                                var danglingLGs = new Sgroup();
                                                danglingLGs.Type = "SUP";
                                                danglingLGs.SuperatomClass = "LGRP";

                                                danglingLGs.AddChild(lAtom);
                                                danglingLGs.AddChild(danglers[0] as Bond);

                                                danglingLGs.Text = arryText[0];
                                                danglingLGs.DisplayName = danglingLGs.Text;

                                                toProcess.Molecule.AddChild(danglingLGs);
                                            }

                                            // The attachment point is registered both with the
                                            // sequence Sgroup and with the molecule.
                                            toProcess.AddChild(seqAttach);
                                            toProcess.Molecule.AddChild(seqAttach);
                                        }
                                    }
                                }

                                // The DAT Sgroup is cleared and destroyed even when no attachment
                                // point could be made, so the tag data is used at most once.
                                dat.RemoveAllChildren();
                                dat.Destroy();
                            }
                        }
                    }
                }

                // Runs only for Sgroups whose name was found in nameList.
                toProcess.ClearSgroupChangedFlagExplicitely();
            }
        }

        /// <summary>
        /// Returns the attachment points of theSgroup anchored on attachAtom. The list is empty,
        /// never null, when there are none.
        /// </summary>
        protected ArrayList GetAttachmentPointSgroups(Sgroup theSgroup, Atom attachAtom) {
            var rtnV = new ArrayList();
            var av = theSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);

            if (av != null) {
                foreach (AttachmentPointSgroup asp in av)
                    if (asp.AttachmentAtom == attachAtom)
                        rtnV.Add(asp);
            }

            return rtnV;
        }

        /// <summary>
        /// Neighbours of fromAtom that are not members of theSgroup. Each one appears once, even
        /// when it is joined by more than one bond.
        /// </summary>
        protected ArrayList GetAlphaAtomsNotInSgroup(Sgroup theSgroup, Atom fromAtom) {
            var rtnV = new ArrayList();
            var av = fromAtom.GetParentsOfType(Bond.OTYPE);

            if ((av != null) && (av.Count > 0)) {
                foreach (Bond bx in av) {
                    var final = bx.GetOtherAtom(fromAtom);

                    if (!theSgroup.Atoms.Contains(final) && !rtnV.Contains(final))
                        rtnV.Add(final);
                }
            }

            return rtnV;
        }

        /// <summary>
        /// Instance form that uses this action's editor. It shares the static _lastConversion with
        /// every other caller.
        /// </summary>
        protected Molecule CreateAbbreviations(Molecule fromMol) {
            return CreateAbbreviations(fromMol, _editor);
        }

        /// <summary>
        /// Sends fromMol to the engine as its target and runs the creation script, whose text
        /// output is stored in the static _lastConversion. When the output is non-empty, the
        /// engine's target is read back as the result. It returns null for a null, reaction or
        /// empty molecule, for failed calls (which record the engine's result text as an error) and
        /// for empty output, which records no error.
        /// </summary>
        public static Molecule CreateAbbreviations(Molecule fromMol, EditorModule editor) {
            Molecule rtnMolecule = null;

            // Cleared first, so a skipped or failed call never leaves the previous run's text
            // behind for ActionPerformed to test.
            _lastConversion = null;
            var result = false;

            if ((fromMol != null) && !fromMol.IsReaction() && (fromMol.AtomCount > 0)) {
                var syncRoot = editor.EditorCheshireAccess.SyncRootInstance;
                var lockTaken = false;

                try {
                    // Setting the target, running the script and reading the target back happen
                    // under one lock, so no other engine user can change the target in between.
                    // The lockTaken pattern makes sure Exit runs only if Enter succeeded.
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);

                    result = editor.EditorCheshireAccess.SetTargetInstance(fromMol);

                    if (result) {
                        result = editor.EditorCheshireAccess.RunScriptInstance("CALSARIXSequenceAbbreviationCreateAbbreviations();\n",
                            out _lastConversion);

                        if (result) {
                            if (_lastConversion.Trim().Length > 0) {
                                rtnMolecule = editor.EditorCheshireAccess.GetTargetAsMoleculeInstance();

                                if (rtnMolecule == null)
                                    AddError(editor.EditorCheshireAccess.ScriptResultInstance);
                            }
                        }
                        else {
                            AddError(editor.EditorCheshireAccess.ScriptResultInstance);
                        }
                    }
                    else {
                        AddError(editor.EditorCheshireAccess.ScriptResultInstance);
                    }
                }
                finally {
                    if (lockTaken) System.Threading.Monitor.Exit(syncRoot);
                }
            }

            return rtnMolecule;
        }

        /// <summary>
        /// Collects the toolbar's pseudoatom names whose abbreviation exists and is not query-only.
        /// The result may be empty but is never null.
        /// </summary>
        protected ArrayList CollectInterestingPseudoatoms(Utils.Abbreviations.AbbreviationToolbarContents tbc) {
            var rtnV = new ArrayList();
            var contents = tbc.PseudoAtomNames;

            if ((contents != null) && (contents.Count > 0))
                foreach (string nextName in contents) {
                    var ab = tbc.GetAbbreviationByPseudoAtomName(nextName, true);

                    if (ab != null && !ab.IsQueryOnly)
                        rtnV.Add(nextName);
                }

            return rtnV;
        }

        /// <summary>
        /// Loads one sequence template per display name into the engine and returns how many were
        /// added. When the same class and mode were loaded last, the engine's loaded count is
        /// queried first, and a non-zero count is returned without reloading. A count that does not
        /// parse, a count of zero or a failed query all lead to a full reset and reload. This
        /// static form never updates the cache fields itself.
        /// </summary>
        public static int LoadAbbreviations(Utils.Abbreviations.AbbreviationToolbarContents tbc,
            string superatomClass, bool oneMode, EditorModule Editor) {
            var rtnV = 0;

            if (tbc != null && tbc.Count > 0) {
                if (_loadedSuperatomClass != null && _loadedSuperatomClass.Equals(superatomClass)
                                                  && _loadedOneMode == oneMode) {
                    // we have already loaded this set, so get the count

                    var result = Editor.EditorCheshireAccess.RunScriptInstance(
                        "CALSARIXSequenceAbbreviationCountLoaded();\n", out var cString);

                    if (result) {
                        try {
                            // A value that is not a valid integer leaves rtnV at 0, which forces
                            // the reload below.
                            rtnV = int.Parse(cString);
                        }
                        catch { }

                        if (rtnV != 0)
                            return rtnV;
                    }
                    else {
                        AddError(cString);
                    }
                }

                // Templates are always loaded into an emptied engine set, so the count returned
                // covers only this load.
                Editor.EditorCheshireAccess.RunScriptInstance("CALSARIXSequenceAbbreviationReset();\n");
                var names = oneMode ? tbc.OneLetterDisplayNames : tbc.DisplayNames;

                foreach (string nextName in names) {
                    var ab = oneMode ? tbc.GetAbbreviationByOneLetterDisplayName(nextName) : tbc.GetAbbreviation(nextName);
                    // Missing and query-only abbreviations are skipped silently and are not
                    // counted.
                    if (ab == null || ab.IsQueryOnly) continue;
                    // Works on a copy so the edits below do not alter the toolbar's stored
                    // template.
                    var currentMol = ab.MolFileContent.Copy;

                    var sgByProps = currentMol.GetChildrenOfType(Sgroup.OTYPE);

                    if ((sgByProps != null) && (sgByProps.Count > 0)) {
                        Sgroup sgbp = null;

                        // When several Sgroups are sequence abbreviations, the last one listed is
                        // used.
                        foreach (Sgroup nextSg in sgByProps)
                            if (nextSg.IsSequenceAbbreviation())
                                sgbp = nextSg;

                        // LGRP Sgroups get :atom name:LeavingGroupPolarity:LeavingChar appended
                        // and the matching attachment point is removed

                        if (sgbp != null) {
                            Sgroup oTemp;

                            for (var sn = sgByProps.Count - 1; sn >= 0; sn--) {
                                oTemp = sgByProps[sn] as Sgroup;

                                // Handles only LGRP Sgroups made of exactly one atom and one bond.
                                // The matching attachment point on the other bond end is folded
                                // into the LGRP text as ":atomName:polarity:leavingChar" and then
                                // destroyed. For example Text "G" with atom "O", polarity value 1
                                // and ID 'a' becomes "G:O:1:a". ProcessSgroup later reads this
                                // layout back.
                                if ((oTemp.SuperatomClass == "LGRP") && (oTemp.AtomCount == 1)
                                                                     && (oTemp.BondCount == 1)) {
                                    var theAtom = oTemp.Atoms[0] as Atom;
                                    var theBond = oTemp.Bonds[0] as Bond;
                                    Atom endy;

                                    if ((theBond != null)
                                        && ((endy = theBond.GetOtherAtom(theAtom)) != null)) {
                                        var apSg = sgbp.GetAttachmentPointSgroup(endy);

                                        if (apSg != null) {
                                            // Sg.Name, AtomName, #Polarity, LeavingChar
                                            oTemp.Text += ":" + theAtom.Name + ":" + (int) apSg.LeavingGroupPolarity +
                                                          ":" + (char) apSg.LeavingGroupID;
                                            oTemp.DisplayName = oTemp.Text;

                                            apSg.Destroy();
                                        }
                                    }
                                }
                            }

                            // a given abbreviation can only have one main Sgroup
                            sgbp.Text = TAG_STRING + nextName + ":" + sgbp.DisplayName;

                            // Setting the query variable and running the add script are kept under
                            // one lock so another engine user cannot replace the variable in
                            // between.
                            var syncRoot = Editor.EditorCheshireAccess.SyncRootInstance;
                            var lockTaken = false;

                            try {
                                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);

                                var result =
                                    Editor.EditorCheshireAccess.SetVariableInstance("calsarix_sequenceQueryMol",
                                        currentMol);

                                if (result) {
                                    result =
                                        Editor.EditorCheshireAccess.RunScriptInstance("CALSARIXSequenceAbbreviationAdd();\n");

                                    if (!result) {
                                        AddError("Failure to load molecule (" + nextName + "): " +
                                                 Editor.EditorCheshireAccess.ScriptResultInstance);
                                    }
                                    else {
                                        // Only templates the engine accepted are counted. Failures
                                        // are recorded with the template name and do not stop the
                                        // loop.
                                        rtnV++;
                                    }
                                }
                                else {
                                    AddError("Failure to load molecule : " +
                                             Editor.EditorCheshireAccess.ScriptResultInstance);
                                }
                            }
                            finally {
                                if (lockTaken)
                                    System.Threading.Monitor.Exit(syncRoot);
                            }
                        }
                    }
                }
            }

            return rtnV;
        }

        /// <summary>
        /// Records the class and mode as loaded only when at least one template was added. A failed
        /// load therefore cannot cause the next call to skip reloading.
        /// </summary>
        protected int LoadAbbreviations(Utils.Abbreviations.AbbreviationToolbarContents tbc) {
            var loadedOK =
                LoadAbbreviations(tbc, _superatomClass, _oneMode, Editor);

            if (loadedOK > 0) {
                _loadedSuperatomClass = _superatomClass;
                _loadedOneMode = _oneMode;
            }

            return loadedOK;
        }

        /// <summary>
        /// Wraps candidate pseudoatoms in a copy of workingMol. It returns the copy when at least
        /// one atom was wrapped, and the original object otherwise, which callers test by
        /// reference.
        /// </summary>
        protected Molecule ReplacePseudoatoms(Molecule workingMol, ArrayList pseudoatomNames,
            Utils.Abbreviations.AbbreviationToolbarContents tbc) {
            var newMolecule = workingMol.Copy;
            var hasProcessedOne = false;

            if (newMolecule.AtomCount > 0) {
                var candidateList = new HybridDictionary();

                // An atom becomes a candidate when its Name is in the list, its abbreviation has a
                // sequence main Sgroup with attachment points, it has no more bonds than that
                // Sgroup has attachment points, and it is not already inside a sequence parent.
                // The preference named MakeSequenceToolCaseSensitive is passed as the lookup flag
                // for this check.
                foreach (Atom nextOne in newMolecule.Atoms)
                    if (pseudoatomNames.Contains(nextOne.Name)) {
                        var testInvariant =
                            Editor.Renderer.prefs.MakeSequenceToolCaseSensitive;

                        var ab =
                            tbc.GetAbbreviationByPseudoAtomName(nextOne.Name, testInvariant);

                        if (ab != null) {
                            var abClone = ab.MolFileContent.GetMainAbbrev();

                            if (abClone != null && abClone.IsSequenceAbbreviation()) {
                                var attPoints =
                                    abClone.GetChildrenOfType(AttachmentPointSgroup.OTYPE);

                                if ((attPoints != null) && (attPoints.Count > 0)
                                                        && (nextOne.BondCount <= attPoints.Count)
                                                        && (nextOne.GetSequenceParent() == null))
                                    candidateList.Add(nextOne,
                                        tbc.GetAbbreviationByPseudoAtomName(nextOne.Name));
                            }
                        }
                    }

                // Unbonded candidates are wrapped first, one per pass. The foreach is left right
                // after each Remove, because changing a collection while enumerating it makes the
                // enumerator throw, and then the scan restarts.
                if (candidateList.Count > 0) {
                    var working = true;
                    while (working) {
                        working = false;

                        foreach (Atom nextOne in candidateList.Keys)
                            if (nextOne.BondCount == 0) {
                                // this one is unbonded, and can be wrapped and
                                // overlaid with its attachment points
                                WrapAtomWithInternal(newMolecule, nextOne, candidateList);
                                candidateList.Remove(nextOne);
                                working = true;
                                hasProcessedOne = true;
                                break;
                            }
                    }

                    if (candidateList.Count > 0) {
                        working = true;

                        // Each InnerReplacePseudoatoms call wraps at most one atom. Looping until
                        // a call reports no change lets an atom that became wrappable because of
                        // an earlier wrap be picked up later. For example, with three bonded
                        // candidates the loop runs at most four times.
                        while (working) {
                            working = InnerReplacePseudoatoms(newMolecule, candidateList);

                            if (working)
                                hasProcessedOne = true;
                        }
                    }
                }
            }

            if (hasProcessedOne)
                return newMolecule;

            return workingMol;
        }

        /// <summary>
        /// Wraps one candidate pseudoatom as a star-atom Sgroup and maps its neighbours onto the
        /// template's attachment points. An unbonded atom gets a dangling leaving atom for every
        /// attachment point. A bonded atom is handled by one of two matching strategies, depending
        /// on whether it is already the leaving atom of existing attachment points. It returns the
        /// new Sgroup, or null when no consistent mapping exists, in which case the molecule is
        /// left unchanged.
        /// </summary>
        protected Sgroup WrapAtomWithInternal(Molecule workIn, Atom toModify, IDictionary workFrom) {
            // Captured before MakeStarAtomSgroup renames the atom, so the wrap report shows the
            // original pseudoatom name.
            var pNam = toModify.Name;
            var useAbbrev = workFrom[toModify] as Utils.Abbreviations.Abbreviation;
            var rtnV = (Sgroup) null;

            Molecule useMolecule;

            if (useAbbrev != null && (useMolecule = useAbbrev.MolFileContent) != null) {
                var mainAbbrev = useMolecule.GetMainAbbrev();

                if ((mainAbbrev != null) && mainAbbrev.IsSequenceAbbreviation()) {
                    var useAttachs =
                        mainAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);

                    if (useAttachs != null && useAttachs.Count > 0)
                        if (toModify.BondCount == 0) {
                            rtnV = MakeStarAtomSgroup(workIn, toModify, useAbbrev);

                            // now, make each attachment a dangling leaving attachment
                            foreach (AttachmentPointSgroup ap in useAttachs)
                                Sgroup.AddLeavingAtom(workIn, toModify, rtnV, ap);
                        }
                        else if (toModify.BondCount > 0) {
                            // but what if this was created from another abbreviation ?
                            var previousBoundSgroup =
                                toModify.GetParentsOfType(AttachmentPointSgroup
                                    .OTYPE);

                            // Only the attachment points for which this atom is the leaving atom
                            // are kept. They come from a neighbour that was already wrapped and
                            // point at this atom.
                            if (previousBoundSgroup != null) {
                                // set the specific case right
                                for (var prdx = previousBoundSgroup.Count - 1;
                                    prdx >= 0;
                                    prdx--) {
                                    var oneAPoint =
                                        previousBoundSgroup[prdx] as
                                            AttachmentPointSgroup;

                                    if (oneAPoint.LeavingAtom != toModify)
                                        previousBoundSgroup.Remove(oneAPoint);
                                }
                            }
                            else
                                previousBoundSgroup = new ArrayList();

                            // Atoms are compared by Name throughout. Hydrogens are set apart
                            // because they may be dropped or turned into dangling leaving atoms
                            // rather than mapped.
                            var alphaAtoms = AlphaAtoms(toModify);
                            var isolatedAtoms = GetIsolated(alphaAtoms);
                            var nonHydAlphas = GetNonHydrogen(alphaAtoms);
                            var allLeaving = GatherLeavingAtoms(useAttachs);
                            var nonHydLeaving = GetNonHydrogen(allLeaving);

                            // there are at least two types of conversions we can do now :

                            // the number of isolated alpha atoms, the number
                            // of nonhydrogen alpha atoms and the number
                            // of nonhydrogen leaving groups match
                            // the number of alpha atoms match
                            // and, are in combinations of symbols that match  OR
                            // the new name being wrapped matches the pseudoatom
                            // and the number of leaving groups is 1
                            if ((previousBoundSgroup == null) || (previousBoundSgroup.Count == 0)) {
                                // First strategy, used when there are no previous attachment
                                // points. Every neighbour must be terminal, the non-hydrogen
                                // neighbours must match the template's non-hydrogen leaving atoms
                                // in number, and there must be no more neighbours than leaving
                                // atoms.
                                if ((alphaAtoms.Count == isolatedAtoms.Count)
                                    && (nonHydAlphas.Count == nonHydLeaving.Count)
                                    && (alphaAtoms.Count <= allLeaving.Count)) {
                                    // ok, since the alpha atoms and leaving atoms are
                                    // naturally matched in number, it's quite likely we
                                    // are just dealing with the explicit multivalence
                                    // case here
                                    // 
                                    // so, try to pair up what we have
                                    var used = new ArrayList();
                                    var availableAlphas = new HybridDictionary();

                                    // but in the multivalent case, we want to try to find a
                                    // name match first
                                    foreach (Atom oneOrig in nonHydAlphas)
                                    foreach (Atom oneLeave in nonHydLeaving)
                                        if (!used.Contains(oneLeave) && oneOrig.Name.Equals(oneLeave.Name))
                                            used.Add(oneLeave);

                                    // Continues only if every non-hydrogen neighbour found a
                                    // distinct leaving atom with the same name. The mapping is
                                    // then rebuilt from the full leaving list, hydrogens included.
                                    if (used.Count == nonHydAlphas.Count) {
                                        // if we found a complete matching, try to
                                        // rematch everything in sequential order first, then
                                        // search for the nearest by realignment

                                        used = new ArrayList(allLeaving);
                                        foreach (Atom oneOrig in alphaAtoms) {
                                            // so, matching atom symbols only and case

                                            Atom bestMatch = null;

                                            // When two leaving atoms share a name, the candidate's
                                            // offset from its attachment atom is moved onto the
                                            // pseudoatom, and whichever leaving atom lies closer
                                            // to that point wins. For example, a leaving atom at
                                            // (2,0) with its attachment atom at (1,0) and the
                                            // pseudoatom at (5,5) gives the point (6,5).
                                            foreach (Atom nextLeaving in used)
                                                if (oneOrig.Name.Equals(nextLeaving.Name)) {
                                                    if (bestMatch == null)
                                                        bestMatch = nextLeaving;
                                                    else {
                                                        // try to determine which will give the
                                                        // least arbitrary mapping
                                                        var trialHolder =
                                                            nextLeaving.GetParent(
                                                                AttachmentPointSgroup
                                                                    .OTYPE) as
                                                                AttachmentPointSgroup;

                                                        // so, take a Leaving atoms attachment point
                                                        var newPoint = new Point3d(nextLeaving.Xyz);

                                                        // remove the attachment point's attachment_atom x,y,z
                                                        newPoint.Subtract(trialHolder.AttachmentAtom.Xyz);

                                                        // add the pseudoatom's x,y,z
                                                        newPoint.Add(toModify.Xyz);

                                                        // compare both leaving atoms' distance to the newly
                                                        // proposed point, select the closer one

                                                        var fDist = newPoint.Distance(bestMatch.Xyz);
                                                        var cDist =
                                                            newPoint.Distance(nextLeaving.Xyz);

                                                        if (cDist < fDist)
                                                            bestMatch = nextLeaving;
                                                    }
                                                }

                                            if (bestMatch != null) {
                                                // Each leaving atom is used once, so two same-named
                                                // neighbours cannot claim the same attachment point.
                                                used.Remove(bestMatch);
                                                availableAlphas.Add(oneOrig,
                                                    (bestMatch.GetParent(
                                                        AttachmentPointSgroup.OTYPE) as
                                                        AttachmentPointSgroup));
                                            }
                                        }

                                        // ok, we have all the alpha atoms mapped onto promising
                                        // leaving atoms
                                        
                                        // now, verify that a leaving atom
                                        // for each alpha atom exists
                                        if (availableAlphas.Count >= nonHydAlphas.Count) {
                                            // so, go make the new abbreviation
                                            rtnV = MakeStarAtomSgroup(workIn, toModify, useAbbrev);

                                            if (rtnV != null) {
                                                var usedLeaving = new ArrayList();

                                                // Matched neighbours become real leaving atoms.
                                                // Template attachment points that nothing was mapped
                                                // onto still get dangling leaving atoms, so the
                                                // wrapped atom always carries every attachment
                                                // point.
                                                foreach (Atom nextOrigin in availableAlphas.Keys) {
                                                    var att = availableAlphas[nextOrigin] as AttachmentPointSgroup;
                                                    Sgroup.MakeLeavingAtom(workIn, toModify, nextOrigin, rtnV,
                                                        att);
                                                    usedLeaving.Add(att);
                                                }

                                                // just let any extra leaving groups dangle
                                                foreach (AttachmentPointSgroup att in useAttachs)
                                                    if (!usedLeaving.Contains(att))
                                                        Sgroup.AddLeavingAtom(workIn, toModify, rtnV, att);
                                            }
                                        }
                                    }
                                }
                            }
                            else {
                                // proceed to match up the previous Sgroup to this leaving groups
                                // and the alpha atoms

                                if (AttachmentsAreMatched(useAttachs, previousBoundSgroup)) {
                                    // the useAttachs must fit the Sgroups provided
                                    rtnV = MakeStarAtomSgroup(workIn, toModify, useAbbrev);

                                    if (rtnV != null) {
                                        // Second strategy, used when the existing and new
                                        // attachment points pair up exactly. Every new point is
                                        // linked to each previous point of complementary polarity
                                        // (Left with Right, Right with Left, Cross with Cross),
                                        // with the previous point's attachment atom as the leaving
                                        // atom.
                                        foreach (AttachmentPointSgroup newAP in useAttachs)
                                        for (var apx = previousBoundSgroup.Count - 1;
                                            apx >= 0;
                                            apx--) {
                                            var previousAP =
                                                previousBoundSgroup[apx] as
                                                    AttachmentPointSgroup;

                                            if (newAP.LeavingGroupPolarity ==
                                                AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                    .Left
                                                && previousAP.LeavingGroupPolarity ==
                                                AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                    .Right
                                                || (newAP.LeavingGroupPolarity ==
                                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                        .Right
                                                    && previousAP.LeavingGroupPolarity ==
                                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                        .Left ||
                                                    newAP.LeavingGroupPolarity ==
                                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                        .Cross
                                                    && previousAP.LeavingGroupPolarity ==
                                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                        .Cross)) {
                                                Sgroup.MakeLeavingAtom(workIn, toModify, previousAP.AttachmentAtom,
                                                    rtnV, newAP);
                                            }

                                            if (apx > previousBoundSgroup.Count)
                                                apx = previousBoundSgroup.Count;
                                        }
                                    }
                                }
                                else {
                                    // When the counts differ, the wrap is still attempted if each
                                    // previous point finds a complementary partner among the
                                    // template's points.
                                    var opposite = FindMatchedAttachments(useAttachs, previousBoundSgroup);

                                    if (opposite.Count == previousBoundSgroup.Count) {
                                        // we have strictly opposites in the mix here
                                        // so establish that the count of them matches the 
                                        // number of attachments

                                        // try to map the old attachments onto new
                                        // alphas as identities, and then do a reconciliation
                                        // by closeness as normal

                                        var proposedMatches = new HybridDictionary();
                                        var unMatched = new ArrayList(useAttachs);
                                        // Greedy pairing: each previous point takes the first
                                        // still-unmatched template point of complementary
                                        // polarity. The key is the previous point's attachment
                                        // atom.
                                        foreach (AttachmentPointSgroup old in previousBoundSgroup)
                                        foreach (AttachmentPointSgroup currAP in unMatched)
                                            if (currAP.LeavingGroupPolarity ==
                                                AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                    .Left
                                                && old.LeavingGroupPolarity ==
                                                AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                    .Right
                                                || (currAP.LeavingGroupPolarity ==
                                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                        .Right
                                                    && old.LeavingGroupPolarity ==
                                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                        .Left ||
                                                    currAP.LeavingGroupPolarity ==
                                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                        .Cross
                                                    && old.LeavingGroupPolarity ==
                                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                        .Cross)) {
                                                proposedMatches.Add(old.AttachmentAtom, currAP);
                                                unMatched.Remove(currAP);
                                                break;
                                            }

                                        if (proposedMatches.Count == previousBoundSgroup.Count) {
                                            // Terminal neighbours that are not already attachment
                                            // atoms of previous points still need leaving atoms.
                                            // Together with the previous points, they may not
                                            // outnumber the atom's bonds.
                                            var unmatchedAlphas = new ArrayList(isolatedAtoms);

                                            // matching the alphas back up to existing
                                            // attachments should use up all of them
                                            // distance is irrelevant here
                                            foreach (AttachmentPointSgroup existAP in previousBoundSgroup)
                                                if (unmatchedAlphas.Contains(existAP.AttachmentAtom))
                                                    unmatchedAlphas.Remove(existAP.AttachmentAtom);

                                            if (unmatchedAlphas.Count + previousBoundSgroup.Count <=
                                                toModify.BondCount) {
                                                // prefer exact matches of leaving atom symbols
                                                // by matching them up first
                                                foreach (AttachmentPointSgroup nextLeaving in unMatched) {
                                                    Atom exaMatch = null;

                                                    // Each remaining template point claims a terminal
                                                    // neighbour with the same name as its leaving atom.
                                                    // Ties are broken by distance, in the same way as in
                                                    // the first strategy.
                                                    foreach (Atom nextLeavingAtom in unmatchedAlphas)
                                                        if (nextLeavingAtom.Name.Equals(
                                                            nextLeaving.LeavingAtom.Name)) {
                                                            if (exaMatch == null)
                                                                exaMatch = nextLeavingAtom;
                                                            else {
                                                                // first, hypothesize where the atom in
                                                                // the middle between the two bonds will
                                                                // end up by mapping 
                                                                var proposedPoint =
                                                                    new Point3d(nextLeaving.LeavingAtom.Xyz);

                                                                proposedPoint.Subtract(nextLeaving
                                                                    .AttachmentAtom.Xyz);

                                                                proposedPoint.Add(toModify.Xyz);

                                                                var cDist =
                                                                    proposedPoint.Distance(exaMatch.Xyz);

                                                                var hDist =
                                                                    proposedPoint.Distance(nextLeavingAtom.Xyz);

                                                                if (hDist < cDist)
                                                                    exaMatch = nextLeavingAtom;
                                                            }
                                                        }

                                                    if (exaMatch != null) {
                                                        proposedMatches.Add(exaMatch, nextLeaving);
                                                        unmatchedAlphas.Remove(exaMatch);
                                                    }
                                                }

                                                foreach (Atom aa in proposedMatches.Keys)
                                                    unMatched.Remove(proposedMatches[aa]);


                                                var possibleChange = true;

                                                // search for alpha atoms that didn't match any Attachments
                                                var leavingAfterAttaching =
                                                    new HybridDictionary();

                                                // Every non-hydrogen neighbour must end up mapped.
                                                // One that matched nothing is accepted only if it is
                                                // itself a candidate pseudoatom and a Left or Right
                                                // template point is still free for it; otherwise the
                                                // whole conversion is abandoned.
                                                foreach (Atom nle in nonHydAlphas)
                                                    if (!proposedMatches.Contains(nle)) {
                                                        // this is a bad case, since the source Molecule clearly
                                                        // bonds a "leaving" atom to the attachment atom.
                                                        // but, that atom cannot be found among the abbreviation's
                                                        // attachment points.

                                                        // it must be one of the pseudoatoms being wrapped
                                                        if (!workFrom.Contains(nle)) {
                                                            possibleChange = false;

                                                            break;
                                                        }

                                                        // now, search the unmatched for
                                                        // a directional attachment point
                                                        // that matches its requirement
                                                        foreach (AttachmentPointSgroup nap in unMatched)
                                                            if (nap.LeavingGroupPolarity ==
                                                                AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                                    .Left
                                                                || nap.LeavingGroupPolarity ==
                                                                AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                                    .Right) {
                                                                leavingAfterAttaching.Add(
                                                                    nle, nap);

                                                                unMatched.Remove(nap);
                                                                break;
                                                            }

                                                        // since no attachment point was found
                                                        // we can't do the conversion
                                                        if (!leavingAfterAttaching.Contains(nle)) {
                                                            possibleChange = false;

                                                            break;
                                                        }
                                                    }

                                                // it's converted !
                                                if (possibleChange) {
                                                    // Terminal hydrogens are destroyed rather than
                                                    // mapped. Matched hydrogens become dangling leaving
                                                    // atoms instead of mapped ones, and any template
                                                    // points still unused dangle as well.
                                                    rtnV = MakeStarAtomSgroup(workIn, toModify,
                                                        useAbbrev);

                                                    // remove the isolated hydrogens
                                                    foreach (Atom oneh in isolatedAtoms)
                                                        if (oneh.Name.Equals("H"))
                                                            oneh.Destroy();

                                                    foreach (Atom nextAtom in proposedMatches.Keys) {
                                                        var oldAP =
                                                            proposedMatches[nextAtom] as
                                                                AttachmentPointSgroup;
                                                        if (nextAtom.Name.Equals("H"))
                                                            Sgroup.AddLeavingAtom(workIn, toModify, rtnV,
                                                                oldAP);
                                                        else
                                                            Sgroup.MakeLeavingAtom(workIn, toModify, nextAtom,
                                                                rtnV, oldAP);
                                                    }

                                                    foreach (Atom nextAtom in leavingAfterAttaching.Keys)
                                                        Sgroup.MakeLeavingAtom(workIn, toModify, nextAtom, rtnV,
                                                            leavingAfterAttaching[nextAtom] as
                                                                AttachmentPointSgroup);

                                                    foreach (AttachmentPointSgroup lastOne in unMatched)
                                                        Sgroup.AddLeavingAtom(workIn, toModify, rtnV,
                                                            lastOne);
                                                }
                                            }
                                        }

                                        // but, nothing changes here
                                    }
                                }
                            }
                        }
                }
            }

            // Every remaining bond of the wrapped atom is added to the new Sgroup, so connections
            // to neighbours pass through it.
            if (rtnV != null) {
                if (toModify.BondCount > 0)
                    foreach (Bond nextBond in toModify.Bonds)
                        rtnV.AddChild(nextBond);

                if (pNam != null && pNam.Length > 0)
                    AddWrapped(pNam);
            }

            return rtnV;
        }

        protected void ClearWrapped() {
            _wrappedPseudoatoms.Clear();
        }

        /// <summary>
        /// Counts repeated wraps of the same name. For example, two wraps of "A" leave the entry
        /// "A" with the value 2.
        /// </summary>
        protected void AddWrapped(string theName) {
            if (_wrappedPseudoatoms.Contains(theName)) {
                var count = (int) _wrappedPseudoatoms[theName];
                count++;
                _wrappedPseudoatoms[theName] = count;
            }
            else
                _wrappedPseudoatoms.Add(theName, 1);
        }

        /// <summary>
        /// Builds " name:count" pairs after a header, for example "Pseudoatoms mapped : A:2 B:1",
        /// or an empty string when nothing was wrapped. The order follows the dictionary's
        /// enumeration.
        /// </summary>
        protected string ReportWrapped() {
            var rtnString = _wrappedPseudoatoms.Count > 0 ? "Pseudoatoms mapped :" : "";

            foreach (string s in _wrappedPseudoatoms.Keys)
                rtnString += " " + s + ":" + _wrappedPseudoatoms[s];

            return rtnString;
        }

        /// <summary>
        /// Fallback used when WrapAtomWithInternal wraps nothing. The template must have exactly
        /// one non-hydrogen leaving atom. Among the atom's non-hydrogen neighbours, exactly one
        /// must be another candidate pseudoatom (the repeat) and exactly one must not be (the
        /// unique neighbour), and the unique neighbour's name must equal the leaving atom's name.
        /// Both are then mapped onto the template's directional attachment points without any other
        /// change to the input chemistry.
        /// </summary>
        protected Sgroup WrapAtomWithInternal2(Molecule workIn, Atom toModify, IDictionary workFrom) {
            var useAbbrev = workFrom[toModify] as Utils.Abbreviations.Abbreviation;
            var tAtom = toModify.Name;
            var rtnV = (Sgroup) null;
            Molecule useMolecule;

            if (useAbbrev != null && (useMolecule = useAbbrev.MolFileContent) != null) {
                var mainAbbrev = useMolecule.GetMainAbbrev();

                if ((mainAbbrev != null) && mainAbbrev.IsSequenceAbbreviation()) {
                    var useAttachs =
                        mainAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);

                    if (useAttachs != null && useAttachs.Count > 0) {
                        var alphaAtoms = AlphaAtoms(toModify);
                        var isolatedAtoms = GetIsolated(alphaAtoms);

                        var nonHydAlphas = GetNonHydrogen(alphaAtoms);
                        var allLeaving = GatherLeavingAtoms(useAttachs);
                        var nonHydLeaving = GetNonHydrogen(allLeaving);

                        // we can also attempt to wrap without changing any of the
                        // existing chemistry in the input structure, relying
                        // on the pseudo atom to indicate the insertability of
                        // a fragment in a given location

                        // one way to ensure a substitution is appropriate is to make
                        // sure there one -- only one atom being replaced, and one
                        // one unique name to the atom to be replaced.
                        if (nonHydLeaving.Count == 1) {
                            Atom uniqueAOriginal = null;
                            Atom repeatAOriginal = null;
                            var oCount = 0;

                            int rCount = 0;
                            
                            // Neighbours that are candidates themselves are counted as repeats,
                            // all others as unique. Hydrogens are already excluded.
                            foreach (Atom av in nonHydAlphas)
                                if (workFrom.Contains(av)) {
                                    repeatAOriginal = av;
                                    rCount++;
                                }
                                else {
                                    uniqueAOriginal = av;
                                    oCount++;
                                }

                            var leavingAtom = nonHydLeaving[0] as Atom;

                            // too in-depth analysis for now to choose to replace the repeats
                            if (rCount == 1) {
                                if (oCount == 1) {
                                    if (uniqueAOriginal.Name.Equals(leavingAtom.Name)) {
                                        AttachmentPointSgroup uniqueAttach = null;

                                        // The directional (Left or Right) point whose leaving atom
                                        // has the unique neighbour's name is matched to that
                                        // neighbour. The first such point wins.
                                        foreach (AttachmentPointSgroup ap in useAttachs)
                                            if ((ap.LeavingGroupPolarity ==
                                                 AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                     .Left
                                                 || ap.LeavingGroupPolarity ==
                                                 AttachmentPointSgroup.LeavingGroupPolarityEnum
                                                     .Right)
                                                && ap.LeavingAtom.Name.Equals(
                                                    uniqueAOriginal.Name)) {
                                                uniqueAttach = ap;
                                                break;
                                            }

                                        if (uniqueAttach != null) {
                                            AttachmentPointSgroup repeatAttach = null;
                                            var unmatchedAttachs =
                                                new ArrayList();
                                            // Of the other directional points, the last one listed
                                            // is given to the repeat neighbour. Non-directional
                                            // points are collected to dangle.
                                            foreach (AttachmentPointSgroup ap in useAttachs)
                                                switch (ap.LeavingGroupPolarity) {
                                                    case AttachmentPointSgroup
                                                            .LeavingGroupPolarityEnum
                                                            .Left:
                                                    case AttachmentPointSgroup
                                                            .LeavingGroupPolarityEnum
                                                            .Right:
                                                        if (ap != uniqueAttach)
                                                            repeatAttach = ap;
                                                        break;
                                                    default:
                                                        unmatchedAttachs.Add(ap);
                                                        break;
                                                }

                                            if (repeatAttach != null) {
                                                // at this point, we only have to remove the
                                                // leaving polarity attachments on the
                                                // unique original atom and its original neighbors

                                                rtnV = MakeStarAtomSgroup(workIn, toModify, useAbbrev);

                                                if (rtnV != null) {
                                                    // The unique neighbour and the repeat neighbour
                                                    // become real leaving atoms, terminal hydrogens are
                                                    // removed, and the collected non-directional points
                                                    // are added as dangling leaving atoms.
                                                    Sgroup.MakeLeavingAtom(workIn, toModify,
                                                        uniqueAOriginal, rtnV, uniqueAttach);

                                                    Sgroup.MakeLeavingAtom(workIn, toModify,
                                                        repeatAOriginal, rtnV, repeatAttach);

                                                    // remove the isolated hydrogens
                                                    foreach (Atom oneh in isolatedAtoms)
                                                        if (oneh.Name.Equals("H"))
                                                            oneh.Destroy();
                                                    // use any unmatched leaving points

                                                    foreach (AttachmentPointSgroup att in
                                                        unmatchedAttachs) {
                                                        Sgroup.AddLeavingAtom(workIn, toModify, rtnV,
                                                            att);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // As in WrapAtomWithInternal, the atom's bonds join the new Sgroup, and the original
            // name is counted.
            if (rtnV != null) {
                if (toModify.BondCount > 0)
                    foreach (Bond nextBond in toModify.Bonds)
                        rtnV.AddChild(nextBond);

                if (tAtom != null && tAtom.Length > 0)
                    AddWrapped(tAtom);
            }

            return rtnV;
        }

        // conversions extended from WrapAtomWithInternal2
        // all go from two bond dangler wraps to single bond dangler wraps, constrained by their direction
        protected Sgroup WrapAtomWithInternalFromDirection(Molecule workIn, Atom toModify, IDictionary workFrom,
            DirectionalEnum dirCase) {
            // Geometry-driven wrap for one DirectionalEnum case. fromOrigin is the neighbour that
            // maps onto the template's Left attachment point, and fromLeaving is the neighbour
            // that maps onto its Right point. Whichever is not found gets a dangling leaving atom.
            // It returns null when the case finds neither, when the template lacks a Left or Right
            // point, or when a terminal neighbour's name contradicts the template.
            Atom fromLeaving = null;
            Atom fromOrigin = null;
            var rtnV = (Sgroup) null;

            switch (dirCase) {
                // Used when the atom is the leaving atom of exactly one existing attachment point
                // and has two bonds. With Left polarity, the neighbour that is that point's
                // attachment atom becomes fromLeaving; with Right polarity it becomes fromOrigin.
                // The other neighbour takes the remaining role.
                case DirectionalEnum.AttachmentAndBond: {
                    var ap =
                        toModify.GetParentsOfType(AttachmentPointSgroup.OTYPE);

                    if ((ap != null) && (ap.Count == 1)
                                     && (ap[0] as AttachmentPointSgroup).LeavingAtom ==
                                     toModify && toModify.BondCount == 2) {
                        // so, does the direction go from left to right ?
                        var dirch = (toModify.Bonds[0] as Bond).GetOtherAtom(toModify);
                        var dirtw = (toModify.Bonds[1] as Bond).GetOtherAtom(toModify);

                        if (dirtw != null && dirch != null) {
                            var apsg = ap[0] as AttachmentPointSgroup;

                            switch (apsg.LeavingGroupPolarity) {
                                case AttachmentPointSgroup.LeavingGroupPolarityEnum
                                    .Left:
                                    if (apsg.AttachmentAtom == dirch) {
                                        fromLeaving = dirch;
                                        fromOrigin = dirtw;
                                    }
                                    else if (apsg.AttachmentAtom == dirtw) {
                                        fromLeaving = dirtw;
                                        fromOrigin = dirch;
                                    }

                                    break;
                                case AttachmentPointSgroup.LeavingGroupPolarityEnum
                                    .Right:
                                    if (apsg.AttachmentAtom == dirch) {
                                        fromLeaving = dirtw;
                                        fromOrigin = dirch;
                                    }
                                    else if (apsg.AttachmentAtom == dirtw) {
                                        fromLeaving = dirch;
                                        fromOrigin = dirtw;
                                    }

                                    break;
                            }
                        }
                    }
                }
                    break;
                case DirectionalEnum.AttachmentOnly: {
                    var ap =
                        toModify.GetParentsOfType(AttachmentPointSgroup.OTYPE);

                    if ((ap != null) && (ap.Count == 1)
                                     && (ap[0] as AttachmentPointSgroup).LeavingAtom ==
                                     toModify && toModify.BondCount == 1) {
                        // so, does the direction go from left to right ?
                        var dirch = (toModify.Bonds[0] as Bond).GetOtherAtom(toModify);

                        if (dirch != null) {
                            var apsg = ap[0] as AttachmentPointSgroup;

                            if (apsg.LeavingAtom == dirch) {
                                switch (apsg.LeavingGroupPolarity) {
                                    case AttachmentPointSgroup
                                        .LeavingGroupPolarityEnum
                                        .Left:
                                        fromLeaving = dirch;
                                        break;
                                    case AttachmentPointSgroup
                                        .LeavingGroupPolarityEnum
                                        .Right:
                                        fromOrigin = dirch;
                                        break;
                                }
                            }
                        }
                    }
                }
                    break;
                // Two bonds, where one neighbour lies to the right and the other to the left, each
                // within _tolerance of the horizontal. The right-hand neighbour becomes
                // fromLeaving and the left-hand one fromOrigin.
                case DirectionalEnum.BondsWithDirection:
                    if (toModify.BondCount == 2) {
                        // so, does the direction go from left to right ?
                        var dirch = (toModify.Bonds[0] as Bond).GetOtherAtom(toModify);
                        var dirtw = (toModify.Bonds[1] as Bond).GetOtherAtom(toModify);

                        if (dirtw != null && dirch != null) {
                            if (IsRight(toModify, dirch) && IsLeft(toModify, dirtw)) {
                                fromLeaving = dirch;
                                fromOrigin = dirtw;
                            }
                            else if (IsRight(toModify, dirtw) && IsLeft(toModify, dirch)) {
                                fromLeaving = dirtw;
                                fromOrigin = dirch;
                            }
                        }
                    }

                    break;
                // Looser test: only one neighbour needs to be clearly right or left of the atom,
                // and the other neighbour takes the opposite role. With a single bond, a
                // right-hand neighbour becomes fromLeaving and a left-hand one fromOrigin.
                case DirectionalEnum.BondWithDirection:
                    if (toModify.BondCount == 2) {
                        // so, does the direction go from left to right ?
                        var frAtom = (toModify.Bonds[0] as Bond).GetOtherAtom(toModify);
                        var toAtom = (toModify.Bonds[1] as Bond).GetOtherAtom(toModify);

                        if (toAtom != null && frAtom != null) {
                            if (IsRight(toModify, frAtom) && !IsRight(toModify, toAtom)) {
                                fromLeaving = frAtom;
                                fromOrigin = toAtom;
                            }
                            else if (IsRight(toModify, toAtom) && !IsRight(toModify, frAtom)) {
                                fromLeaving = toAtom;
                                fromOrigin = frAtom;
                            }
                            else if (IsLeft(toModify, frAtom) && !IsLeft(toModify, toAtom)) {
                                fromLeaving = toAtom;
                                fromOrigin = frAtom;
                            }
                            else if (IsLeft(toModify, toAtom) && !IsLeft(toModify, frAtom)) {
                                fromLeaving = frAtom;
                                fromOrigin = toAtom;
                            }
                        }
                    }
                    else if (toModify.BondCount == 1) {
                        // so, does the direction go from left to right ?
                        var frAtom = (toModify.Bonds[0] as Bond).GetOtherAtom(toModify);

                        if (frAtom != null) {
                            if (IsRight(toModify, frAtom))
                                fromLeaving = frAtom;
                            else if (IsLeft(toModify, frAtom))
                                fromOrigin = frAtom;
                        }
                    }

                    break;
                case DirectionalEnum.Done:
                    break;
            }

            // useAbbrev is read from the candidate map, so dataAtom must be one of its keys.
            if (fromOrigin != null || fromLeaving != null) {
                var useAbbrev =
                    workFrom[toModify] as Utils.Abbreviations.Abbreviation;

                Molecule useMolecule;

                if ((useMolecule = useAbbrev.MolFileContent) != null) {
                    var mainAbbrev = useMolecule.GetMainAbbrev();

                    if ((mainAbbrev != null) && mainAbbrev.IsSequenceAbbreviation()) {
                        var useAttachs =
                            mainAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);

                        if ((useAttachs != null) && useAttachs.Count > 0) {
                            AttachmentPointSgroup attachBeforeLeaving = null;
                            AttachmentPointSgroup attachAfterLeaving = null;

                            var unmatchedAttachs = new ArrayList();

                            // When several template points share a polarity, the last one listed
                            // wins. Cross or any other polarity goes to the dangling list.
                            foreach (AttachmentPointSgroup nextAttach in useAttachs) {
                                switch (nextAttach.LeavingGroupPolarity) {
                                    case AttachmentPointSgroup.LeavingGroupPolarityEnum
                                        .Left:
                                        attachBeforeLeaving = nextAttach;
                                        break;
                                    case AttachmentPointSgroup.LeavingGroupPolarityEnum
                                        .Right:
                                        attachAfterLeaving = nextAttach;
                                        break;
                                    default:
                                        unmatchedAttachs.Add(nextAttach);
                                        break;
                                }
                            }

                            // A terminal neighbour must carry the same name as the template
                            // leaving atom it replaces. Neighbours with more than one bond are
                            // accepted whatever their name.
                            if (attachBeforeLeaving != null && attachAfterLeaving != null) {
                                // before going further,
                                // verify that the hypothesis that there is a left-to-right or right-to-left
                                // possibility here

                                if (fromLeaving != null && fromLeaving.BondCount == 1
                                                        && !attachAfterLeaving.LeavingAtom.Name.Equals(
                                                            fromLeaving.Name))
                                    return null;

                                if (fromOrigin != null && fromOrigin.BondCount == 1
                                                       && !attachBeforeLeaving.LeavingAtom.Name.Equals(
                                                           fromOrigin.Name))
                                    return null;

                                // so, go make the new abbreviation
                                // the atom and its leaving A attach points
                                rtnV = MakeStarAtomSgroup(workIn, toModify, useAbbrev);

                                // A missing side gets a new dangling leaving atom from
                                // AddLeavingAtom, so the wrapped atom always has both directional
                                // points.
                                if (fromLeaving == null)
                                    fromLeaving = Sgroup.AddLeavingAtom(workIn, toModify, rtnV,
                                        attachAfterLeaving);
                                else
                                    Sgroup.MakeLeavingAtom(workIn, toModify, fromLeaving, rtnV,
                                        attachAfterLeaving);


                                if (fromOrigin == null)
                                    fromOrigin = Sgroup.AddLeavingAtom(workIn, toModify, rtnV,
                                        attachBeforeLeaving);
                                else
                                    Sgroup.MakeLeavingAtom(workIn, toModify, fromOrigin, rtnV,
                                        attachBeforeLeaving);

                                // use all the remaining attachment points
                                foreach (AttachmentPointSgroup next in unmatchedAttachs)
                                    Sgroup.AddLeavingAtom(workIn, toModify, rtnV, next);
                            }
                        }
                    }
                }
            }

            return rtnV;
        }

        // arrow direction assumed origin atom points to the right
        // direction is test relative to rightness of its origin
        protected bool IsRight(Atom from, Atom test) {
            // Tests whether the atom test lies to the right of from. A point one unit along +x is
            // built from from's position, and Point3d.Angle is asked for the angle with test.
            // Readings above 180 are folded, so 350 becomes 10. The result is true when the folded
            // value is below _tolerance (15): 10 counts as right, 30 does not.
            var rtnVal = false;

            if ((from != null) && (test != null)) {
                var frOrigin = from.Xyz;

                var moveSpot = new Point3d(frOrigin);

                moveSpot.x++;

                var deentSpot = frOrigin.Angle(moveSpot, test.Xyz);

                if (deentSpot > 180)
                    deentSpot = 360 - deentSpot;

                if (deentSpot < _tolerance)
                    rtnVal = true;
            }

            return rtnVal;
        }

        // direction is test relative to rightness of its origin
        protected bool IsLeft(Atom from, Atom test) {
            // Mirror of IsRight using a point one unit along -x. An atom that is neither right nor
            // left gives false from both tests.
            var abt = false;

            if ((from != null) && (test != null)) {
                var frOrigin = from.Xyz;

                var moveSpot = new Point3d(frOrigin);

                moveSpot.x--;

                var deentSpot = frOrigin.Angle(moveSpot, test.Xyz);

                if (deentSpot > 180)
                    deentSpot = 360 - deentSpot;

                if (deentSpot < _tolerance)
                    abt = true;
            }

            return abt;
        }

        /// <summary>
        /// Collects the entries of matchTwo that have a complementary polarity to some entry of
        /// matchOne (Left with Right, Right with Left, Cross with Cross). It returns an empty list
        /// as soon as one matchTwo entry would be matched twice, or when any matchOne entry has
        /// some other polarity. For example [Left, Right] against [Right, Left] gives both entries
        /// of the second list, while [Left, Left] against [Right] gives an empty list.
        /// </summary>
        protected ArrayList FindMatchedAttachments(ArrayList matchOne, ArrayList matchTwo) {
            var rtnV = new ArrayList();
            if ((matchOne != null) && (matchTwo != null)) {
                foreach (AttachmentPointSgroup first in matchOne)
                {
                    foreach (AttachmentPointSgroup next in matchTwo)
                    {
                        switch (first.LeavingGroupPolarity)
                        {
                            case AttachmentPointSgroup.LeavingGroupPolarityEnum
                                .Left:
                                if (next.LeavingGroupPolarity ==
                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                        .Right) {
                                    if (rtnV.Contains(next)) {
                                        rtnV.Clear();
                                        return rtnV;
                                    }

                                    rtnV.Add(next);
                                }

                                break;
                            case AttachmentPointSgroup.LeavingGroupPolarityEnum
                                .Right:
                                if (next.LeavingGroupPolarity ==
                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                        .Left) {
                                    if (rtnV.Contains(next)) {
                                        rtnV.Clear();
                                        return rtnV;
                                    }

                                    rtnV.Add(next);
                                }

                                break;
                            case AttachmentPointSgroup.LeavingGroupPolarityEnum
                                .Cross:
                                if (next.LeavingGroupPolarity ==
                                    AttachmentPointSgroup.LeavingGroupPolarityEnum
                                        .Cross) {
                                    if (rtnV.Contains(next)) {
                                        rtnV.Clear();
                                        return rtnV;
                                    }

                                    rtnV.Add(next);
                                }

                                break;
                            default:
                                rtnV.Clear();
                                return rtnV;
                        }
                    }
                }
            }

            return rtnV;
        }

        /// <summary>
        /// True only when both lists have the same length and every entry of matchTwo is matched
        /// exactly once. For example [Left, Right] against [Right, Left] gives true, and [Left,
        /// Cross] against [Right, Left] gives false.
        /// </summary>
        protected bool AttachmentsAreMatched(ArrayList matchOne, ArrayList matchTwo) {
            var rtnV = false;
            if ((matchOne != null) && (matchTwo != null) && matchOne.Count == matchTwo.Count) {
                var unMatched = FindMatchedAttachments(matchOne, matchTwo);

                rtnV = unMatched.Count == matchOne.Count;
            }

            return rtnV;
        }

        protected Sgroup MakeStarAtomSgroup(Molecule workIn, Atom theAtom, Utils.Abbreviations.Abbreviation useAbbrev) {
            // this Sgroup is just a wrapped atom whose name is substituted by
            // an abbreviation

            theAtom.Symbol = Editor.EditorModulePtable.InstanceGetAtomSymbolFromType((int)ELEMENTS.STAR);
            // The atom's symbol and name both become the star symbol from the periodic table. This
            // is why callers read the pseudoatom's Name before calling, and why a wrapped atom no
            // longer matches a pseudoatom name.
            theAtom.Name = theAtom.Symbol;
            var wrapSg = new Sgroup();
            wrapSg.AddChild(theAtom);
            wrapSg.DisplayName = useAbbrev.DisplayName;
            wrapSg.Text = useAbbrev.DisplayName;

            // In one-letter mode a non-empty one-letter name replaces Text, while DisplayName
            // keeps the full display name.
            if (_oneMode && useAbbrev.OneLetterDisplayName != null && useAbbrev.OneLetterDisplayName.Length > 0)
                wrapSg.Text = useAbbrev.OneLetterDisplayName;

            wrapSg.Type = "SUP";
            wrapSg.SuperatomClass = _superatomClass;
            wrapSg.ExpandedFlag = false;
            // The Sgroup is collapsed and registered both with the molecule being worked on and
            // with the atom's fragment.
            workIn.AddChild(wrapSg);
            theAtom.Fragment.AddChild(wrapSg);

            return wrapSg;
        }

        /// <summary>
        /// Entries that are not attachment points, and attachment points without a leaving atom,
        /// are skipped, so the result may be shorter than the input.
        /// </summary>
        protected ArrayList GatherLeavingAtoms(ArrayList attPointList) {
            var rtnAtoms = new ArrayList();

            if ((attPointList != null) && (attPointList.Count > 0))
                foreach (var next in attPointList)
                {
                    if (next is AttachmentPointSgroup && (next as AttachmentPointSgroup).LeavingAtom != null)
                        rtnAtoms.Add((next as AttachmentPointSgroup).LeavingAtom);
                }

            return rtnAtoms;
        }

        /// <summary>
        /// Only a Name exactly equal to "H" counts as hydrogen; the comparison is case-sensitive.
        /// </summary>
        protected ArrayList GetNonHydrogen(ArrayList workFrom) {
            var rtnAtoms = new ArrayList();
            if ((workFrom != null) && (workFrom.Count > 0))
                foreach (var next in workFrom)
                {
                    if (next is Atom && !(next as Atom).Name.Equals("H"))
                        rtnAtoms.Add(next);
                }

            return rtnAtoms;
        }

        /// <summary>
        /// Keeps atoms with exactly one bond, which are the terminal neighbours.
        /// </summary>
        protected ArrayList GetIsolated(ArrayList workFrom) {
            var rtnAtoms = new ArrayList();
            if ((workFrom != null) && (workFrom.Count > 0))
                foreach (var next in workFrom)
                {
                    if (next is Atom && (next as Atom).BondCount == 1)
                        rtnAtoms.Add(next);
                }

            return rtnAtoms;
        }

        /// <summary>
        /// Returns one neighbour per bond without removing duplicates, so a neighbour joined by two
        /// bonds appears twice.
        /// </summary>
        protected ArrayList AlphaAtoms(Atom workFrom) {
            var nTemp = new ArrayList();

            if ((workFrom != null) && (workFrom.BondCount > 0)) {
                var lBonds = workFrom.Bonds;
                foreach (Bond nBond in lBonds) 
                    nTemp.Add(nBond.GetOtherAtom(workFrom));
            }

            return nTemp;
        }

        /// <summary>
        /// One step of the bonded-candidate loop. It tries WrapAtomWithInternal on every candidate,
        /// then WrapAtomWithInternal2, then, if enabled, each directional case in turn, stopping at
        /// the first successful wrap. Each loop breaks right after its Remove, so no enumerator is
        /// used after the map changes. The return value tells ReplacePseudoatoms whether to call
        /// again.
        /// </summary>
        protected bool InnerReplacePseudoatoms(Molecule workOn, IDictionary workFrom) {
            var didChange = false;
            var newSg = (Sgroup) null;

            if (workFrom.Count > 0) {
                foreach (Atom dataAtom in workFrom.Keys) {
                    newSg = WrapAtomWithInternal(workOn, dataAtom, workFrom);

                    // sequence abbreviations that share atoms with
                    // their prevailing sequence abbreviation connectors
                    if (newSg != null) {
                        workFrom.Remove(dataAtom);
                        didChange = true;
                        break;
                    }
                }

                if (!didChange) {
                    foreach (Atom dataAtom in workFrom.Keys) {
                        newSg = WrapAtomWithInternal2(workOn, dataAtom, workFrom);

                        // sequence abbreviations that share atoms with
                        // their prevailing sequence abbreviation connectors
                        if (newSg != null) {
                            workFrom.Remove(dataAtom);
                            didChange = true;
                            break;
                        }
                    }
                }

                // Walks the DirectionalEnum values with ++ from AttachmentAndBond until Done,
                // which relies on Done being declared last. The loop stops at the first wrap, and
                // it does not run at all unless directional interpretation is enabled.
                for (var dirIterator = DirectionalEnum.AttachmentAndBond;
                    !didChange && _allowDirectionalInterpretation &&
                    dirIterator != DirectionalEnum.Done;
                    dirIterator++)
                foreach (Atom dataAtom in workFrom.Keys) {
                    newSg = WrapAtomWithInternalFromDirection(workOn, dataAtom, workFrom, dirIterator);

                    if (newSg != null) {
                        workFrom.Remove(dataAtom);
                        didChange = true;
                        break;
                    }
                }
            }

            return didChange;
        }

        /// <summary>
        /// Enables the menu item only when pseudoatoms exist, an editor, a superatom class and its
        /// toolbar are present, and the molecule has atoms.
        /// </summary>
        public override void MenuPopup(object sender, EventArgs e) {
            var testEnabled = false;

            // The pseudoatom check uses the "AA" toolbar whatever the configured class, and it is
            // cached. When that toolbar is listed but yields no contents, the value stays UNKNOWN
            // and is checked again on the next popup.
            if (_hasPseudoAtoms == HasPseudoAtoms.UNKNOWN) {
                if ((Sgroup.StandardAbbreviations != null) && Sgroup.StandardAbbreviations.TypeInToolbar("AA")) {
                    var tbc =
                        Sgroup.StandardAbbreviations.GetToolbarContents("AA");

                    if (tbc != null) {
                        var test = tbc.PseudoAtomNames;
                        _hasPseudoAtoms = test != null && test.Count > 0 ? HasPseudoAtoms.TRUE : HasPseudoAtoms.FALSE;
                    }
                }
                else
                    _hasPseudoAtoms = HasPseudoAtoms.FALSE;
            }

            if ((_hasPseudoAtoms == HasPseudoAtoms.TRUE) && (_editor != null)
                                                         && (_superatomClass != null)
                                                         && (Sgroup.StandardAbbreviations != null)
                                                         && Sgroup.StandardAbbreviations.TypeInToolbar(
                                                             _superatomClass)
                                                         && _editor.Molecule.AtomCount > 0)
                testEnabled = true;

            MenuItem.Enabled = testEnabled;
        }

        /// <summary>
        /// Appends one block per error to the shared list: a separator line (except before the
        /// first block), a fixed header, the name of a calling method and the message. Frame 0 is
        /// AddError and frame 1 its direct caller, so frame 2 names the caller's caller. For an
        /// error raised in the static CreateAbbreviations, that is the instance overload.
        /// </summary>
        protected static void AddError(string errorString) {
            if (_errors.Count > 0)
                _errors.Add("---------------------");

            _errors.Add("PerceiveSequenceAction");

            var ldp = new System.Diagnostics.StackTrace();

            if (ldp != null) {
                var ldt = ldp.GetFrame(2);

                if (ldt != null)
                    _errors.Add(ldt.GetMethod().Name);
            }

            _errors.Add(errorString);
        }

        /// <summary>
        /// Joins every stored line, each followed by a newline, and returns an empty string when
        /// nothing is recorded.
        /// </summary>
        protected static string GetErrors() {
            var rtnVal = "";

            foreach (string err in _errors)
                rtnVal += err + "\n";

            return rtnVal;
        }

        protected static void ClearErrors() {
            _errors.Clear();
        }

        /// <summary>
        /// Text output of the last creation script run. It is static and public, so every instance
        /// and any outside reader see the same value, and each CreateAbbreviations call resets it.
        /// </summary>
        public static string _lastConversion;

        /// <summary>
        /// Field separator for tagged Sgroup text and DAT data text.
        /// </summary>
        protected static char[] SPLIT_DATA_TEXT_ON = {':'};
        /// <summary>
        /// Class and mode of the last successful load. Because they are static, an action with a
        /// different class or mode sees a mismatch and reloads the engine.
        /// </summary>
        protected static string _loadedSuperatomClass;
        protected static bool _loadedOneMode;

        /// <summary>
        /// Error lines shared by all instances. ClearErrors at the start of ActionPerformed empties
        /// it for every instance at once.
        /// </summary>
        protected static ArrayList _errors = new ArrayList();

        // used to consider an arrow to the sequence left or right
        protected static double _tolerance = 15;

        /// <summary>
        /// Directional wrap cases, tried in declaration order by InnerReplacePseudoatoms. Done is
        /// the stop value and must stay last.
        /// </summary>
        protected enum DirectionalEnum {
            AttachmentAndBond,
            AttachmentOnly,
            BondsWithDirection,
            BondWithDirection,
            Done
        }

        /// <summary>
        /// UNKNOWN is listed first so a fresh field starts out unknown.
        /// </summary>
        protected enum HasPseudoAtoms {
            UNKNOWN,
            TRUE,
            FALSE
        }
    }
}
