/*
 * Turns typed characters into chemistry on the drawing: atoms with isotope, charge, radical or
 * hydrogen notation, R-group labels, atom lists, and named templates that become superatom
 * sgroups. Typing over a hovered atom or abbreviation builds currentstring and edits that object
 * in place through CreateOrUpdateAtom. Other typing goes through HandleKeyboardInput, which opens
 * one dialog per editor integrator and resets the session state; each dialog text change then
 * calls TextChanged. TextChanged and Next_Click step through searchStatus, and each candidate they
 * add first undoes the previous one, so only one preview is in the molecule at a time.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using Preferences = CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Display Keyboard searches for a piece of structure information and displays it on the canvas.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class KeyboardTool : AtomAddingTool
    {
        // Declarations
        // types used by switches
        public const int NONE = 0;
        /// <summary>
        /// Search states shared by TextChanged and Next_Click. Each Next click moves forward from
        /// the stored state: ATOMMATCH tries an exact template next, TEMPMATCH builds the
        /// guessed-element list, ATOMSEARCH uses up that list, and TEMPSEARCH walks the template
        /// store. One click can pass through several states in a row until something is added.
        /// </summary>
        public const int ATOMMATCH = 1;
        public const int TEMPMATCH = 2;
        public const int ATOMSEARCH = 3;
        public const int TEMPSEARCH = 4;

        // static hashtable to keep track of dialogues for each Form
        private static System.Collections.Hashtable _abbrevDialogHashTable = new System.Collections.Hashtable();

        /// <summary>
        /// When true, input with nothing selected still opens the dialog, and new atoms, templates
        /// or R labels go at the last click point (objX, objY), or at the renderer origin if there
        /// was no click.
        /// </summary>
        private bool _addToCanvas;

        /// <summary>
        /// Always empty, and HandledObjectTypes returns it.
        /// </summary>
        internal static readonly NodeProperty[] toolObjectTypes = new NodeProperty[0];
        /// <summary>
        /// Matches a whole string made of one or more digits. IsInteger uses it to accept the count
        /// after an H, so "2" in a suffix such as "H2" is read as a hydrogen count.
        /// </summary>
        private static System.Text.RegularExpressions.Regex _isNumber = new System.Text.RegularExpressions.Regex(@"^\d+$");

        /// <summary>
        /// Rebuilt from the canvas selection on every handled key press. It is null when nothing
        /// qualifies, and the Add methods then fall back to the AddToCanvas branch. AddAtom,
        /// AddMolecule and AddRgroup apply the candidate to each entry in turn, and ValenceCheck
        /// reads it when the dialog closes.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)] internal ArrayList selectedAtomsAndAbbreviations;
        /// <summary>
        /// Set by HandleKeyboardInput when the dialog was opened with '+'. The Add methods then
        /// bond new content onto each target atom instead of relabelling or replacing it, and
        /// CreateSGroup leaves one template atom (the anchor) out of its atom count.
        /// </summary>
        internal bool isSprout = false;
        /// <summary>
        /// Chooses which dialog class HandleKeyboardInput creates the first time a dialog is needed
        /// for an integrator.
        /// </summary>
        private bool simple = true;
        /// <summary>
        /// Whether newly added abbreviations show their expanded structure. AbbrevPrefInitFrom sets
        /// it from the display preference when a session starts, Check_Changed flips it when the
        /// checkbox changes, and CreateSGroup and FinalizeMoleculeAddition stamp it onto each new
        /// sgroup.
        /// </summary>
        internal bool isExpanded = true;
        /// <summary>
        /// Current step of the candidate search, one of the constants above. TextChanged sets the
        /// starting value for new text, and Next_Click reads it to decide what kind of candidate to
        /// try next.
        /// </summary>
        internal int searchStatus;
        /// <summary>
        /// Superatom sgroups created by AddMolecule in the current session. Check_Changed rewrites
        /// their expanded flag, and KeepOrDeleteSgroup destroys them when the dialog is left
        /// unchecked. HandleUndo clears the list because undoing the addition removes those
        /// sgroups.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.ClearList)] internal ArrayList lastSgroupsAdded = new ArrayList(10);
        /// <summary>
        /// History of candidates shown for the current text. Entries are template Molecules or
        /// boxed int atom types, matching the two kinds AddNextEntry and AddPreviousEntry can
        /// replay. TextChanged clears it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.ClearList)] internal ArrayList templatesAdded = new ArrayList();
        /// <summary>
        /// Index in templatesAdded of the candidate now in the drawing; -1 means none yet. Previous
        /// and Next move it by one and replay the entry it points to.
        /// </summary>
        internal int templatesAddedIndex = -1;
        /// <summary>
        /// Index of the newest candidate found by searching. While the user replays history with
        /// Next, reaching this index disables the Next button.
        /// </summary>
        internal int lastTemplatesIndex = -1;
        /// <summary>
        /// Template whose name, up to its first '.', equalled the typed text. The template-search
        /// steps compare against it so the same template is not shown twice in a row.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)] private Node matchTemplate;
        /// <summary>
        /// First template returned by a lookup that was not an exact name match. The next
        /// template-search step shows it before asking the store for further results.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)] private Node firstTemplate;
        /// <summary>
        /// Text most recently given to TextChanged. Next_Click repeats its lookups with this text.
        /// </summary>
        internal string fieldText = String.Empty;
        /// <summary>
        /// True once a candidate has been committed inside an undo block. The next AddAtom,
        /// AddMolecule or AddRgroup, an empty text, or Cancel then call HandleUndo so the earlier
        /// preview is removed first.
        /// </summary>
        internal bool molHasBeenAdded;
        /// <summary>
        /// Object-space x of the last canvas press. double.MaxValue means no press yet, and the Add
        /// methods then use the renderer's XOriginObj.
        /// </summary>
        internal double objX = double.MaxValue;
        /// <summary>
        /// Template prefetched from the store after the one just shown. Next_Click shows it next,
        /// and a null here disables the Next button.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)] internal Node nextFoundObject;
        /// <summary>
        /// Object-space y of the last canvas press, with the same double.MaxValue sentinel as objX.
        /// </summary>
        internal double objY = double.MaxValue;
        /// <summary>
        /// Fetched from the editor on first use by InitTemplateStore. FindNextTemplateInTree takes
        /// no query, so its result depends on the lookups made before it, and the order of calls in
        /// the search code matters.
        /// </summary>
        internal TemplateStore templateStore;
        /// <summary>
        /// Atom types still to offer from the element guesser for the current text. Each step that
        /// uses one removes the front entry, and an empty list moves the search to templates only.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)] private ArrayList types;

        /// <summary>
        /// Last non-empty text given to TextChanged. An Enter on the canvas passes it to
        /// TextChanged again.
        /// </summary>
        private string lastText = String.Empty;

        /// <summary>
        /// Number of additions made since the dialog opened. HandleUndo only undoes while it is
        /// positive, so edits made before the session are never rolled back by a new candidate.
        /// </summary>
        internal int counter = 0;
        /// <summary>
        /// Id of the object the pointer last left, or 0 after any mouse move. On entering an
        /// object, a different id resets currentstring.
        /// </summary>
        private int currentobject;
        /// <summary>
        /// Id of an atom or sgroup just created to replace the hovered one, set by
        /// ConvertAbbreviationIntoAtom and the six-argument CreateSGroup. On the next exit it
        /// becomes currentobject, so typing on the replacement carries on with the same string.
        /// </summary>
        private int newObject;
        /// <summary>
        /// Atom under the pointer at the last key press. It is null when the pointer is over
        /// something else or over empty canvas.
        /// </summary>
        private Atom currentatom;
        /// <summary>
        /// Pointer position in object space at the last object entry. CreateOrUpdateAtom places new
        /// atoms and abbreviations here when it has no existing target.
        /// </summary>
        private Point3d currentPos;
        /// <summary>
        /// Abbreviation sgroup under the pointer at the last key press, excluding sequence
        /// abbreviations and leaving groups. UpdateAtom, CreateAbbrev and AddTemplate turn it into
        /// a plain atom first and then set it to null.
        /// </summary>
        private Sgroup pickedAbbrev;
        /// <summary>
        /// Characters typed over the hovered atom or abbreviation since entering it. Each change is
        /// applied at once by CreateOrUpdateAtom.
        /// </summary>
        private string currentstring = String.Empty;

        #region Construction

        public KeyboardTool(GenericEditorModule editor, Widget w) : base(editor, w) { }

        #endregion

        #region Abstract event methods
        public override NodeProperty[] HandledObjectTypes
        {
            get { return KeyboardTool.toolObjectTypes; }
        }

        public bool AddToCanvas
        {
            set
            {
                _addToCanvas = value;
            }
            get
            {
                return _addToCanvas;
            }
        }

        /// <summary>
        /// The dialog is stored in a static table keyed by the editor's Integrator, so every tool
        /// instance on the same integrator shares one dialog. The getter yields null when no entry
        /// is stored or the stored object is not a KeyboardDialogSimple.
        /// </summary>
        private KeyboardDialogSimple abbrevDialog
        {
            get
            {
                return _abbrevDialogHashTable[this.Editor.Integrator] as KeyboardDialogSimple;
            }
            set
            {
                _abbrevDialogHashTable[this.Editor.Integrator] = value;
            }
        }

        #region CanvasObject Methods

        /// <summary>
        /// Records the click in object coordinates for later placement. If a dialog exists, a click
        /// on the canvas closes the keyboard session: focus goes back to the editor form, the
        /// dialog is hidden and cleared, and ValenceCheck runs on the atoms the session edited. It
        /// always returns false.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
            objX = canvas.objectx(e.X);
            objY = canvas.objecty(e.Y);
            if (abbrevDialog != null)
            {
                Form editorForm = this.Editor.Integrator as Form;
                editorForm.Focus();
                abbrevDialog.Hide();
                abbrevDialog.textBox1.Clear();
                ValenceCheck();
            }
            return false;
        }

        /// <summary>
        /// Clicks on a drawn object are handled the same way as clicks on empty canvas, using that
        /// object's canvas.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, CanvasObject co)
        {
            return MousePressed(e, co.TheCanvas);
        }

        /// <summary>
        /// Called on entry to a canvas object. Entries closer than 0.2 object units in both x and y
        /// to the last recorded position are ignored, so small pointer jitter keeps both the
        /// position and the typed string. For example, last (1.0, 1.0) and new (1.1, 1.15) returns
        /// at once, while new (1.3, 1.0) records a new position.
        /// </summary>
        public void KeyboardToolObjectEntered(MouseEventArgs e, CanvasObject o)
        {

            MoleculeRenderer renderer = (MoleculeRenderer)o.TheCanvas;
            if (currentPos != null && Math.Abs(currentPos.x - renderer.objectx(e.X)) < 0.2 && Math.Abs(currentPos.y - renderer.objecty(e.Y)) < 0.2)
            {
                return;
            }
            currentPos = new Point3d(renderer.objectx(e.X), renderer.objecty(e.Y));

            // Entering an object whose id differs from the one last left starts a new in-place
            // string. Re-entering the same object, or the replacement recorded through newObject,
            // keeps what was typed.
            if (o.RenderedObject != null && currentobject != o.RenderedObject.Id)
            {
                currentstring = String.Empty;
            }
        }

        public override bool ObjectEntered(MouseEventArgs e, CanvasObject o)
        {

            KeyboardToolObjectEntered(e, o);

            return base.ObjectEntered(e, o);
        }

        public void KeyboardToolObjectExited(MouseEventArgs e, CanvasObject o)
        {
            // A replacement object created by an in-place edit takes priority, so after an atom
            // turns into an abbreviation (or back) the string continues on the new object. The
            // pending id is used once and then cleared.
            if (newObject != 0)
            {
                currentobject = newObject;
                newObject = 0;
            }
            else
            {
                // An exit from an object with no rendered chemistry records 0.
                currentobject = o.RenderedObject != null ? o.RenderedObject.Id : 0;
            }

        }

        public override bool ObjectExited(MouseEventArgs e, CanvasObject o)
        {

            KeyboardToolObjectExited(e, o);

            return base.ObjectExited(e, o);
        }

        public override bool MouseMoved(MouseEventArgs e, CanvasObject o)
        {
            // Any move over an object clears the remembered id, so an entry that follows compares
            // against 0 unless an exit has recorded an id in between.
            currentobject = 0; // force currentstring to be reset
            return base.MouseMoved(e, o);
        }

        public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
        {
            currentobject = 0; // force currentstring to be reset
            return base.MouseMoved(e, canvas);
        }
        /// <summary>
        /// Handles a key typed while the pointer is over a canvas object, in order: bond-tool
        /// selections go to the canvas overload, bond keys change a hovered bond, editing keys
        /// change a hovered atom or abbreviation in place, and anything else that qualifies opens
        /// the dialog. It returns true only when the key was fully handled here.
        /// </summary>
        public override bool KeyPressed(KeyPressEventArgs ev, CanvasObject o)
        {
            // ignore ctrl and alt modified keys
            if (((Control.ModifierKeys & (Keys.Control | Keys.Alt)) != 0))
            {
                // Control and Alt combinations are left to other handlers.
                return false;
            }

            // When the bond tool is active and the selection holds any bond, the key goes to the
            // canvas-level overload, which works from the selection instead of from the hovered
            // object.
            if (this.Editor.Selection.Count > 0 && this.Editor.GetBondToolIfActive() != null)
            {
                foreach (Node node in this.Editor.Selection)
                {
                    if (node is Bond)
                    {
                        Canvas c = this.Editor.Renderer;

                        this.KeyPressed(ev, c);
                        return true;
                    }
                }
            }

            char typedKey = ev.KeyChar;

            if ((o.RenderedObject != null) && (o.RenderedObject is Bond))
            {
                // if we pressed the w or h key, change bond to wedge or hash (this is so that we
                // stay consistent with the dialogbox for keyboarding -- which allows wedging and hashing
                // keyboard-only)
                if ((typedKey == 'w') || (typedKey == 'h') || (typedKey == '1') || (typedKey == '2') || (typedKey == '3'))
                {
                    // Five keys act on a hovered bond: w and h set wedge or hash stereo, and 1, 2
                    // and 3 set the bond order. Any of them returns true even when the bond does
                    // not change.
                    Bond bond = o.RenderedObject as Bond;

                    Bond.StereoBondTypeEnum bondStereo = bond.Stereo;
                    Bond.BondTypeEnum bondOrder = bond.Order;

                    bool isW = (typedKey == 'w');
                    bool isH = (typedKey == 'h');
                    bool is1 = (typedKey == '1');
                    bool is2 = (typedKey == '2');
                    bool is3 = (typedKey == '3');

                    // 'w' always takes the stereo branch. 'h' takes it only while stereo is Empty,
                    // UP or DOWN; on a bond with any other stereo value, 'h' matches neither
                    // branch and the key is used up with no change.
                    if ((isW) || (isH && (bondStereo == Bond.StereoBondTypeEnum.Empty || bondStereo == Bond.StereoBondTypeEnum.UP || bondStereo == Bond.StereoBondTypeEnum.DOWN)))
                    {
                        switch (bondStereo)
                        {
                            case Bond.StereoBondTypeEnum.Empty:
                                if (isW)
                                {
                                    bond.Stereo = Bond.StereoBondTypeEnum.UP;
                                }
                                else if (isH)
                                {
                                    bond.Stereo = Bond.StereoBondTypeEnum.DOWN;
                                }
                                break;
                            case Bond.StereoBondTypeEnum.UP:
                                if (isW)
                                {
                                    // Pressing w on a bond that is already UP calls Swap(true,
                                    // false) instead of setting the same stereo again. Pressing h
                                    // on a DOWN bond is handled the same way.
                                    bond.Swap(true, false);
                                }
                                else if (isH)
                                {
                                    bond.Stereo = Bond.StereoBondTypeEnum.DOWN;
                                }
                                break;
                            case Bond.StereoBondTypeEnum.DOWN:
                                if (isH)
                                {
                                    bond.Swap(true, false);
                                }
                                else if (isW)
                                {
                                    bond.Stereo = Bond.StereoBondTypeEnum.UP;
                                }
                                break;
                        }
                        // Wedge and hash are applied to single bonds, so any other order is reset
                        // to SINGLE. For example, w on a double bond with Empty stereo gives a
                        // single bond with UP stereo.
                        if (bondOrder != Bond.BondTypeEnum.SINGLE)
                        {
                            bond.Order = Bond.BondTypeEnum.SINGLE;
                        }
                    }
                    else if ((is1 || is2) || (is3 && (bondOrder == Bond.BondTypeEnum.SINGLE || bondOrder == Bond.BondTypeEnum.DOUBLE || bondOrder == Bond.BondTypeEnum.TRIPLE || bondOrder == Bond.BondTypeEnum.AROMATIC)))
                    {
                        // '1' and '2' always reach this switch, and '3' only when the order is
                        // SINGLE, DOUBLE, TRIPLE or AROMATIC. A key equal to the current order
                        // leaves the order alone, and other orders have no case, so nothing
                        // changes for them.
                        switch (bondOrder)
                        {
                            case Bond.BondTypeEnum.AROMATIC:
                                if (is1)
                                {
                                    bond.Order = Bond.BondTypeEnum.SINGLE;
                                }
                                else if (is2)
                                {
                                    bond.Order = Bond.BondTypeEnum.DOUBLE;
                                }
                                else if (is3)
                                {
                                    bond.Order = Bond.BondTypeEnum.TRIPLE;
                                }
                                break;
                            case Bond.BondTypeEnum.SINGLE:
                                if (is2)
                                {
                                    bond.Order = Bond.BondTypeEnum.DOUBLE;
                                }
                                else if (is3)
                                {
                                    bond.Order = Bond.BondTypeEnum.TRIPLE;
                                }

                                break;
                            case Bond.BondTypeEnum.DOUBLE:
                                if (is1)
                                {
                                    bond.Order = Bond.BondTypeEnum.SINGLE;
                                }
                                else if (is3)
                                {
                                    bond.Order = Bond.BondTypeEnum.TRIPLE;
                                }
                                break;
                            case Bond.BondTypeEnum.TRIPLE:
                                if (is1)
                                {
                                    bond.Order = Bond.BondTypeEnum.SINGLE;
                                }
                                else if (is2)
                                {
                                    bond.Order = Bond.BondTypeEnum.DOUBLE;
                                }
                                break;
                        }
                        // Stereo is cleared after any key in this branch, even if the order did
                        // not change. For example, pressing 1 on a single UP bond leaves a plain
                        // single bond.
                        bond.Stereo = Bond.StereoBondTypeEnum.Empty;
                    }
                    return true;
                }
            }

            // From here on, only atoms and abbreviation sgroups are edited in place.
            currentatom = o.RenderedObject as Atom;
            pickedAbbrev = null;

            // If there is no rendered atom, check the rendered object for a rendered sgroup. If that
            // sgroup is an abbrevation, it is pickedAbbrev
            if (currentatom == null)
            {
                // Sequence abbreviations and leaving groups are never picked here. They are left
                // to the sequence tool, and the dialog path below refuses them with a message.
                Sgroup renderedSgroup = o.GetRenderedSgroup();

                if (renderedSgroup != null && (!renderedSgroup.IsSequenceAbbreviation()) && (!renderedSgroup.IsLeavingGroup()))
                {
                    pickedAbbrev = renderedSgroup;
                }
            }

            // if currentatom is not null or pickedAbbrev is not null, we are editing an existing
            // atom or expanded abbreviation
            if (currentatom != null || pickedAbbrev != null)
            {
                // Backspace (char 8) removes the last typed character. Letters, digits and '-',
                // '*', ':', '.', '^' are appended. '+' is appended only after something has been
                // typed, so a leading '+' falls through to sprout handling. For example, typing N,
                // H, 2 over an atom applies "N", then "NH", then "NH2".
                bool stringChanged = false;

                if (ev.KeyChar == 8)
                {
                    if (currentstring.Length > 0)
                    {
                        currentstring = currentstring.Substring(0, currentstring.Length - 1);
                        stringChanged = true;
                    }
                }
                else
                    if ((Char.IsLetterOrDigit(typedKey)) || (typedKey == '-') || (typedKey == '+' && !string.IsNullOrEmpty(currentstring)) || typedKey == '*' || typedKey == ':' || (typedKey == '.' || typedKey == '^'))
                {
                    string keyString = new String(typedKey, 1);
                    currentstring = currentstring + keyString;
                    stringChanged = true;
                }

                // When nothing changed (backspace on an empty string, or a key outside the editing
                // set), the key falls through to the dialog checks below.
                if (stringChanged)
                {
                    // An existing atom already has "Next" functionality
                    isExpanded = false;
                    // Each change to the string is applied at once, so the drawing shows the
                    // current text after every key.
                    CreateOrUpdateAtom();
                    return true;
                }
            }

            // if ev.keyChar is not alpha key "delete" or "+", don't handle this keypress.
            if (!(Char.IsLetterOrDigit(typedKey) || typedKey == '+' || typedKey == 8 || typedKey == '*'))
            {
                // Only letters, digits, '+', backspace and '*' open or feed the dialog. Other
                // characters are returned unhandled.
                return false;
            }
            // The selection is read again for every key. A single selected sequence abbreviation
            // or leaving group stops here with a message instead of opening the dialog.
            selectedAtomsAndAbbreviations = GetVectorOfSelectedAtomsAndAbbreviations(o.TheCanvas);

            if (selectedAtomsAndAbbreviations != null && selectedAtomsAndAbbreviations.Count == 1)
            {
                if (selectedAtomsAndAbbreviations[0] is Sgroup)
                {
                    Sgroup sgroup = selectedAtomsAndAbbreviations[0] as Sgroup;

                    if (sgroup.IsSequenceAbbreviation() || sgroup.IsLeavingGroup())
                    {
                        MessageBox.Show(this.Editor.Integrator as Form, "Use Sequence Tool to edit sequence structure.", "Sequence");
                        return false;
                    }
                }
            }
            // The return is false even after the dialog is shown.
            HandleKeyboardInput(ev, o.TheCanvas);

            return false;
        }

        public override bool KeyDown(KeyEventArgs ev, CanvasObject o)
        {
            return false;
        }

        /// <summary>
        /// Handles keys typed with no canvas object under the pointer. Except for the Enter replay,
        /// it runs the same filtering and sequence-abbreviation check as the object overload before
        /// passing the key to HandleKeyboardInput.
        /// </summary>
        public override bool KeyPressed(KeyPressEventArgs ev, Canvas canvas)
        {
            // ignore ctrl and alt modified keys
            if (((Control.ModifierKeys & (Keys.Control | Keys.Alt)) != 0))
            {
                return false;
            }

            char typedKey = ev.KeyChar;
            // an undo has been performed and the user hit return
            if (typedKey == '\r' && lastText.Length > 0)
            {
                // Replays lastText only when something is selected. molHasBeenAdded is cleared
                // before the call so the earlier addition is not undone, and cleared again after
                // it so the next text change does not undo the replay.
                selectedAtomsAndAbbreviations = GetVectorOfSelectedAtomsAndAbbreviations(canvas);
                if (selectedAtomsAndAbbreviations != null && selectedAtomsAndAbbreviations.Count > 0)
                {
                    molHasBeenAdded = false;
                    TextChanged(lastText);
                    molHasBeenAdded = false;
                }

                // Enter is reported as handled whether or not anything was selected.
                return true;
            }

            // if ev.keyChar is not alpha key "delete" or "+", don't handle this keypress.
            if (!(Char.IsLetterOrDigit(typedKey) || typedKey == '+' || typedKey == 8 || typedKey == '*'))
            {
                return false;
            }

            selectedAtomsAndAbbreviations = GetVectorOfSelectedAtomsAndAbbreviations(canvas);

            if (selectedAtomsAndAbbreviations != null && selectedAtomsAndAbbreviations.Count == 1)
            {
                if (selectedAtomsAndAbbreviations[0] is Sgroup)
                {
                    Sgroup sgroup = selectedAtomsAndAbbreviations[0] as Sgroup;

                    if (sgroup.IsSequenceAbbreviation() || sgroup.IsLeavingGroup())
                    {
                        MessageBox.Show(this.Editor.Integrator as Form, "Use Sequence Tool to edit sequence structure.", "Sequence");
                        return false;
                    }
                }
            }
            HandleKeyboardInput(ev, canvas);
            return false;
        }

        public override bool KeyDown(KeyEventArgs ev, Canvas canvas)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Closes the dialog the same way a canvas click does, but without the valence check.
        /// </summary>
        public override void CleanUp()
        {
            if (abbrevDialog != null)
            {
                Form editorForm = this.Editor.Integrator as Form;
                editorForm.Focus();
                abbrevDialog.Hide();
                abbrevDialog.textBox1.Clear();
            }
        }

        #endregion

        #region Instance methods which operate on instance data

        // when the user types characters, this method parses the string.
        // in some circumstancesAtoms are added, in other circumstances templates
        // are added.  Template strings generally have a back up (second) match string.
        // for example, the string Tos has the second match string ph;
        // If the textstring does exactly match with the main text, a special switching
        // aktion takes place with the second string and the second string itself.

        public void TextChanged(string text)
        {
            if (text != null && text.Length > 0)
            {
                // Empty text is not stored, so lastText keeps the last real input for the Enter
                // replay on the canvas.
                lastText = text;
            }

            abbrevDialog.textBox1.Focus();

            // ignore these chars
            if (text.Equals("\n") || text.Equals("?"))
            {
                // A newline or a question mark returns before any state is reset, so the current
                // candidate and history stay as they were.
                return;
            }

            // Every other text change starts a new search: the state goes back to NONE, history
            // and cached templates are dropped, Next is enabled and Previous disabled.
            fieldText = text;
            searchStatus = NONE;
            matchTemplate = null;
            firstTemplate = null;
            nextFoundObject = null;
            abbrevDialog.Next.Enabled = true;
            abbrevDialog.Previous.Enabled = false;
            templatesAdded.Clear();
            templatesAddedIndex = -1;
            lastTemplatesIndex = -1;
            types = null;
            bool isPriorityTemplate = false;

            // Strings in the editor's exceptional list are tried as templates before the atom
            // interpretation below, but only where a leading atom name is parsed out of them.
            if ((this.Editor.TemplatesExceptional != null) && (IsPriorityTemplateString(text)))
            {
                isPriorityTemplate = true;
            }

            // if the last character was delete remove either one of the elements added or the current match, or do nothing
            if (text == null || text.Equals(String.Empty))
            {

                // Deleting all the text removes the current preview with one undo, provided the
                // dialog is visible and a candidate was committed. Nothing is added in its place.
                if (abbrevDialog.Visible && molHasBeenAdded)
                {
                    HandleUndo(this.Editor.Molecule);
                    this.Editor.Renderer.Refresh();
                }
                return;
            }

            // handle atom typed entries
            if ((text.StartsWith("R")) || (text.StartsWith("r")))
            {
                // An R-group label is R or r followed by up to three characters. The second and
                // third characters must be digits or absent, and the number must be below 1000.
                // For example, "R12" gives AddRgroup(12), while "R1234" (five characters) and "Rb"
                // are handled as ordinary labels.
                int n = text.Length;
                if (n <= 4)
                {
                    // init these in case the user doesn't type a third digit
                    char c = 'a';
                    // 'a' marks a position that was not typed. A fourth character is never
                    // checked, so "R12x" reaches int.Parse, which throws; the error is logged, and
                    // the text continues as an ordinary label.
                    char d = 'a';
                    if (n > 2)
                    {
                        d = text[2];
                    }
                    if (n > 1)
                    {
                        c = text[1];
                    }

                    if (Char.IsDigit(c))
                    {
                        if ((d == 'a') || (Char.IsDigit(d)))
                        {
                            // quick bag of tricks to guarentee that int.parse will succeed
                            try
                            {
                                int rnum = int.Parse(text.Substring(1, n - 1));
                                if (rnum < 1000)
                                {
                                    // if we are defining an attachment point rgroup (one with only an atom type of R{#
                                    // , with no charge, radical, or isotope, go ahead and parse this.  If there are any
                                    // other entries that look like "uncalled for" atom isotype entries, ignore them - treat
                                    // this like any other label
                                    AddRgroup(rnum);

                                    // An R label counts as a template match, so the next Next
                                    // click moves on to the element guesses.
                                    searchStatus = TEMPMATCH;
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex);
                                // continue
                            }
                        }
                    }
                }
            }

            // The parse helpers below share these fields. As used here, each helper returns the
            // position just after what it consumed, and that position is where the next helper
            // starts. The charge and radical values also feed the Add methods.
            isotope = 0;
            charge = 0;
            radical = 0;
            atomNam = String.Empty;

            var firstChar = text[0];
            int length = 0;

            // get optional isotope:
            if (Char.IsDigit(firstChar))
            {
                // A leading digit is read as an isotope prefix before the atom name. For example,
                // in "13C..." the digits are consumed first and the name parse starts at the
                // position HandleIsotope returns.
                if (text.Length > length)
                {
                    length = HandleIsotope(text, 0);
                }
            }
            // get required atom type:
            if (text.Length > length)
            { // has more than just the isotop.
                length = HandleAtomName(text, length);
            }

            // if the atom type is less than the text, there
            //  is something else to check...
            if (atomNam.Length > 0)
            {
                // get optional charge:
                if (text.Length > length)
                {
                    // Radical notation is read both before and after the charge, so either order
                    // of the two marks after the atom name is consumed.
                    length = HandleRadical(text, length);
                }
                if (text.Length > length)
                {
                    length = HandleCharge(text, length);
                }
                if (text.Length > length)
                {
                    length = HandleRadical(text, length);
                }

                // If the enterd text is not the optional atom
                if ((String.Intern(text) != String.Intern(atomNam)))
                {
                    // if there an is an isotop or a charge or a radical...
                    if (isotope != 0 || charge != 0 || radical != 0)
                    {
                        // 	Try template....
                        InitTemplateStore();
                        // When the text carries isotope, charge or radical notation, a template
                        // with exactly that name, ignoring case, wins over the decorated atom.
                        // Template names are compared only up to their first '.'.
                        Node possible = templateStore.FindTemplateInTree(text, true, false, false);
                        if (possible != null)
                        {
                            String od = possible.GetStringProperty(Molecule.NAME);
                            int ii = od.IndexOf('.');
                            if (ii >= 0)
                            {
                                od = od.Substring(0, ii);
                            }
                            if (String.Intern((text.ToUpper())) == String.Intern((od.ToUpper())))
                            {
                                matchTemplate = possible;
                                AddMolecule((Molecule)possible);
                                UpdateNewEntry(possible);
                                if (abbrevDialog != null)
                                {
                                    abbrevDialog.EnableCheckBox(true);
                                }
                                return;
                            }
                            // check if, even if it isn't an exact match it is the first returned template
                            firstTemplate = possible;
                        }
                        text = atomNam;
                    }
                }

                // A priority string is always looked up as a template first. It is used only when
                // its name matches the text exactly; otherwise the text is reduced to the parsed
                // atom name.
                if (isPriorityTemplate)
                {
                    // 	Try template....
                    InitTemplateStore();
                    Node possible = templateStore.FindTemplateInTree(text, true, true, false);
                    if (possible != null)
                    {
                        String od = possible.GetStringProperty(Molecule.NAME);
                        int ii = od.IndexOf('.');
                        if (ii >= 0)
                        {
                            od = od.Substring(0, ii);
                        }
                        if (String.Intern((text.ToUpper())) == String.Intern((od.ToUpper())))
                        {
                            matchTemplate = possible;
                            AddMolecule((Molecule)possible);
                            UpdateNewEntry(possible);
                            if (abbrevDialog != null)
                            {
                                abbrevDialog.EnableCheckBox(true);
                            }
                            return;
                        }
                        // check if, even if it isn't an exact match it is the first returned template
                        firstTemplate = possible;
                    }
                    text = atomNam;
                }
            }

            // Try to match the atom class.
            int atomType = InterpreteAtomProperties(text);

            // InterpreteAtomProperties returns a type only for decorated forms such as a hydrogen
            // suffix or isotope notation. Plain symbols return -1 and are looked up directly in
            // the periodic table. It resets isotope, atom name and hydrogen count, but not charge
            // or radical.
            if (atomType < 0)
            {
                atomType = this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(text);
            }

            // A recognised atom is used unless its type is 270 or the text is "PH" in any case.
            // This way "Ph" goes to template lookup instead of becoming the element.
            if ((atomType != -1) && (atomType != 270) && (String.Compare(text, "PH", true) != 0))
            {
                searchStatus = ATOMMATCH;
                // The atom goes into the drawing and into the history, where Previous and Next can
                // find it again.
                AddAtom(atomType);
                UpdateNewEntry(atomType);
                if (abbrevDialog != null)
                {
                    abbrevDialog.EnableCheckBox(false);
                }
                return;
            }

            // 	Try template....
            InitTemplateStore();
            // An exact template lookup. Templates with no atoms are discarded.
            Node tNode = templateStore.FindTemplateInTree(text, true, true, false);

            if ((tNode != null) && ((tNode as Molecule).AtomCount <= 0))
            {
                tNode = null;
            }

            if (tNode != null)
            {
                // as a work around. sometime the templates have suffix like ".number"
                String nam = tNode.GetStringProperty(Molecule.NAME);
                int idx = nam.IndexOf('.');
                if (idx >= 0)
                {
                    nam = nam.Substring(0, idx);
                }
                // Exact, case-insensitive name equality (after dropping any ".suffix") makes this
                // template the match and ends the search for this text.
                if (String.Intern((text.ToUpper())) == String.Intern((nam.ToUpper())))
                {
                    matchTemplate = tNode;
                    AddMolecule((Molecule)tNode);
                    UpdateNewEntry(tNode);
                    searchStatus = TEMPMATCH;
                    if (abbrevDialog != null)
                    {
                        abbrevDialog.EnableCheckBox(true);
                    }
                    return;
                }
                // check if, even if it isn't an exact match it is the first returned template
                firstTemplate = tNode;
            }

            // Try the missing element guesser.
            types = this.Editor.EditorModulePtable.InstanceGetAtomTypeVectorFromSymbol(text);
            // Candidates from the element guesser are filtered before use. The list is kept so
            // later Next clicks can offer the rest.
            types = RemoveInvalidTypes(types);
            if (types.Count > 0)
            {
                searchStatus = ATOMSEARCH;

                int ntype = (int)types[0];
                string ntext = this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(ntype);

                // A guess whose symbol equals the text is not offered, because the direct atom
                // lookup above already handled that text. In that case the search goes straight to
                // templates.
                if (String.Intern((text.ToUpper())) != String.Intern((ntext.ToUpper())))
                {
                    AddAtom(ntype);
                    UpdateNewEntry(ntype);
                    types.RemoveAt(0);
                    // Once the guesses run out, later Next clicks only search templates.
                    if (types.Count <= 0)
                    {
                        searchStatus = TEMPSEARCH; // so all further searches are only for templates
                    }
                    if (abbrevDialog != null)
                    {
                        abbrevDialog.EnableCheckBox(false);
                    }
                    return;
                }
            }
            // From here on, TextChanged always searches templates, so the following test is always
            // true.
            searchStatus = TEMPSEARCH; // so all further searches are only for templates

            // if no matching atom was found, search the template library
            // (when the guesser returns an exact match in the middle of a check, the system
            // seems to miss a template just in front of it)
            if (searchStatus == TEMPSEARCH)
            {
                // The template to show is taken from firstTemplate if a lookup above saved one.
                // Otherwise it is the next store result, skipping entries with no atoms.
                Node foundObject = null;

                InitTemplateStore();

                if (firstTemplate != null)
                {
                    foundObject = firstTemplate;
                    firstTemplate = null;
                }
                else
                {
                    foundObject = templateStore.FindNextTemplateInTree(true, false);

                    while ((foundObject != null) && ((foundObject as Molecule).AtomCount <= 0))
                    {
                        foundObject = templateStore.FindNextTemplateInTree(true, false);
                    }
                }

                // for some reason, the tree at times returns what has previously been selected
                // in this case, run the iterator again, instead of adding an equal object twice
                if (foundObject != null && foundObject == matchTemplate)
                {
                    // The loop advances only while the current entry has no atoms.
                    while ((foundObject != null) && ((foundObject as Molecule).AtomCount <= 0))
                    {
                        foundObject = templateStore.FindNextTemplateInTree(true, false);
                    }
                }
                else
                    if (matchTemplate != null && foundObject != null && text.ToUpper().Equals((foundObject as Molecule).Name.ToUpper()))
                {
                    // A store result whose name equals the text becomes the new exact match.
                    matchTemplate = foundObject;
                }
                else
                {
                    if (matchTemplate != null)
                    {
                        if (foundObject != null)
                        {
                            // if a match template was already set, you are currently stepping through the m toTemplate with <next...
                            // so you search through the list until the first occurence of a non matching element.
                            do
                            {
                                foundObject = templateStore.FindNextTemplateInTree(true, false);
                            } while (foundObject != null && !fieldText.ToUpper().Equals((foundObject as Molecule).Name.ToUpper()));

                            if (foundObject != null)
                            {
                                matchTemplate = foundObject;
                            }

                        }
                        // When iterating past the old match runs out, the search restarts from the
                        // field text with a fresh lookup, and the match is forgotten.
                        if (foundObject == null && matchTemplate != null)
                        {
                            foundObject = templateStore.FindTemplateInTree(fieldText, true, false, false);
                            matchTemplate = null;
                        }
                    }
                    // Results whose name still equals the text are skipped, so what is shown is
                    // the first result with a different name.
                    if (foundObject != null && text.ToUpper().Equals((foundObject as Molecule).Name.ToUpper()))
                    {
                        // being here incicates that either firstTemplate and/or matchTemplate == null.
                        // Goal now is to fire up the tempnext to fetch more templates and evaluate
                        // if it is still the same as in text.
                        do
                        {
                            foundObject = templateStore.FindNextTemplateInTree(true, false);
                        } while (foundObject != null && text.ToUpper().Equals((foundObject as Molecule).Name.ToUpper()));
                    }
                }

                // check if this was exact matching
                if (foundObject != null)
                {
                    // The chosen template is added and recorded, and the next result is fetched at
                    // once so the Next button state reflects whether more exist. A prefetched
                    // entry equal to the exact match is skipped.
                    AddMolecule((Molecule)foundObject);
                    UpdateNewEntry(foundObject);
                    nextFoundObject = templateStore.FindNextTemplateInTree(true, false);
                    if (nextFoundObject != null && nextFoundObject == matchTemplate)
                    {
                        nextFoundObject = templateStore.FindNextTemplateInTree(true, false);
                    }
                    if (abbrevDialog != null)
                    {
                        abbrevDialog.EnableCheckBox(true);
                    }
                }

                // With nothing left to prefetch, Next is disabled until the text changes.
                if (nextFoundObject == null)
                {
                    if (abbrevDialog != null)
                    {
                        abbrevDialog.Next.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the text with each entry of the editor's exceptional template list, ignoring
        /// case. It returns false when the list is null or has no equal entry.
        /// </summary>
        private bool IsPriorityTemplateString(String text)
        {
            if (this.Editor.TemplatesExceptional != null)
            {
                foreach (String tempExc in this.Editor.TemplatesExceptional)
                {
                    if (tempExc.ToUpper() == text.ToUpper())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // when add the rgroup def, put it off in the middle of nowhere
        public virtual Rgroup AddRgroupDefinition(int rgroupNumber, int attachmentsCount, Point3d position, Molecule mtm)
        {
            // Creates the R-group definition for rgroupNumber with the given attachment count and
            // places it at the given point. If the molecule has an RgroupFragmentInfo child, its
            // LAYOUT flag is set to false. The new definition is returned.
            Rgroup rgroup = mtm.CreateRgroup(rgroupNumber, attachmentsCount);
            rgroup.SetProperty(ChemGraphicsObject.XYZ, position);

            Node otypes = mtm.GetChild(RgroupFragmentInfo.OTYPE);
            if (otypes != null)
            {
                otypes.SetBooleanProperty(RgroupFragmentInfo.LAYOUT, false);
            }

            return rgroup;
        }

        /// <summary>
        /// Keeps the R-group logic item for rgroupNumber in line with the number of atoms labelled
        /// with it. It does nothing when the molecule has no R-group info or no definition for that
        /// number. An existing logic item is changed only in Ixlarix mode; a missing one is created
        /// only when the label appears on more than one atom.
        /// </summary>
        public virtual void UpdateRLogic(Molecule mtm, int rgroupNumber)
        {
            // some data collection
            Node rgroupInfo = mtm.GetChild(RgroupFragmentInfo.OTYPE);
            if (rgroupInfo == null)
            {
                // this means you don't need to deal with logic in this case
                return;
            }
            Rgroup rgroup = RGroupSupport.GetRgroupNum(rgroupInfo, rgroupNumber);
            // all cases should have an rgroup by this point...
            if (rgroup == null)
            {
                return;
            }
            RgroupLogicItem rgroupLogic = ((RgroupLogicItem)rgroup.GetChild(RgroupLogicItem.OTYPE));
            MoleculeRenderer renderer = this.Editor.Renderer;
            // two different cases at this point.  One fragment rgroup should have a condition for frequency is 1
            if (rgroupLogic != null)
            {
                if (renderer.Mode == Preferences.ApplicationMode.Ixlarix)
                {
                    // In Ixlarix mode, a logic item for a label used on at most one atom is
                    // destroyed.
                    int occurence = GetOccurenceOfRgroupLabels(mtm, rgroupNumber);
                    if (occurence <= 1)
                    {
                        rgroupLogic.Destroy();
                        return;
                    }

                    string currentFrequency = rgroupLogic.GetStringProperty(RgroupLogicItem.FREQUENCY);

                    // A frequency of "*" gets its occurrence recounted. An empty frequency is set
                    // to "*" and its occurrence is left unchanged.
                    if (currentFrequency != null && currentFrequency.Equals("*"))
                    {
                        rgroupLogic.RemoveProperty(RgroupLogicItem.OCCURENCE);
                        int frequency = GetOccurenceOfRgroupLabels(mtm, rgroupNumber);
                        // Concatenating with string.Empty stores the count as text, for example
                        // "3".
                        rgroupLogic.SetProperty(RgroupLogicItem.OCCURENCE, string.Empty + frequency);
                        return;
                    }
                    else if (string.Empty.Equals(currentFrequency))
                    {
                        rgroupLogic.SetProperty(RgroupLogicItem.FREQUENCY, "*");
                        return;
                    }
                }

                return;
            }
            // if logic item is not defined.
            int attachmentNumber = rgroup.AttachmentCount;
            int occurenceFreq = GetOccurenceOfRgroupLabels(mtm, rgroupNumber);
            // A new logic item is made only when the label is on more than one atom, and, in
            // Ixlarix mode, only when the definition has exactly one attachment. For example, R1
            // on three atoms in Ixlarix mode gets Frequency "*" and Occurence "3"; in any other
            // mode it gets Occurence ">0".
            if (occurenceFreq > 1)
            {
                if (renderer.Mode != Preferences.ApplicationMode.Ixlarix || attachmentNumber == 1)
                {
                    // if molecule havs undefined stuff in it, and there is only one element attachment.     

                    RgroupLogicInfo logicInfo = ((RgroupLogicInfo)mtm.GetChild(RgroupLogicInfo.OTYPE));
                    // you don't have rgrouplogicinfo..(mtm is completly brand new molecule)
                    if (logicInfo == null)
                    {
                        logicInfo = new RgroupLogicInfo();
                        mtm.AddChild(logicInfo);
                    }
                    // Ready to go to make new Rule.
                    rgroupLogic = new RgroupLogicItem();
                    rgroupLogic.RgroupNumber = rgroupNumber;
                    if (renderer.Mode == Preferences.ApplicationMode.Ixlarix)
                    {
                        rgroupLogic.Frequency = "*";
                        rgroupLogic.Occurence = occurenceFreq.ToString();
                    }
                    else
                    {
                        rgroupLogic.Occurence = ">0";
                    }
                    // The item is added as a child of the logic info, the molecule and the R-group
                    // definition.
                    logicInfo.AddChild(rgroupLogic);
                    mtm.AddChild(rgroupLogic);
                    rgroup.AddChild(rgroupLogic);
                }
            }
        }

        /** return the number of atoms with rgroupLabel == rgroupNumber */
        public virtual int GetOccurenceOfRgroupLabels(Molecule mtm, int rgroupNumber)
        {
            // Counts atoms, not labels: the break stops at the first match, so an atom that lists
            // the same number twice is counted once. For example, label lists [1,2], [1] and [3]
            // give 2 for R-group 1.
            int count = 0;
            ArrayList atoms = mtm.Atoms;
            int numAtoms = atoms.Count;
            for (int atomIndex = 0; atomIndex < numAtoms; atomIndex++)
            {
                ArrayList visitedNumbers = ((Atom)atoms[atomIndex]).GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
                if (visitedNumbers != null)
                {
                    int numLabels = visitedNumbers.Count;
                    for (int i = 0; i < numLabels; i++)
                    {
                        if (DrawUtil.GetIntFromArrayList(visitedNumbers, i) == rgroupNumber)
                        {
                            count++;
                            break;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Removes the current preview with one undo if a candidate was committed, hides and clears
        /// the dialog if it is visible, and redraws.
        /// </summary>
        public void Cancel_Click()
        {
            abbrevDialog.textBox1.Focus();
            if (molHasBeenAdded)
            {
                HandleUndo(this.Editor.Molecule);
            }
            if (abbrevDialog.Visible)
            {
                Form editorForm = this.Editor.Integrator as Form;
                editorForm.Focus();
                abbrevDialog.Hide();
                abbrevDialog.textBox1.Clear();
            }
            this.Editor.Renderer.Refresh();
        }

        /// <summary>
        /// Undoes one step, only when the top undo entry's presentation name starts with "Undo
        /// adding" and counter shows an addition from this session. AddAtom, AddMolecule and
        /// AddRgroup open their undo blocks with names starting with "adding", so other edits are
        /// not undone.
        /// </summary>
        private void HandleUndo(Molecule mol)
        {
            if (this.Editor.UndoManager.UndoPresentationName.StartsWith("Undo adding") && counter > 0)
            {
                counter--;
                if (this.Editor.UndoManager.CanUndo)
                {
                    this.Editor.UndoManager.Undo();
                }

                // these are now undefined
                if (lastSgroupsAdded != null)
                {
                    // Clearing the list stops Check_Changed and KeepOrDeleteSgroup from touching
                    // sgroups that the undo removed.
                    lastSgroupsAdded.Clear();
                }
            }
        }

        /// <summary>
        /// A checked box means abbreviated display. The choice becomes the new display preference
        /// and is written to the preferences file before the sgroups are changed.
        /// </summary>
        public void Check_Changed(object sender, EventArgs e)
        {
            isExpanded = !abbrevDialog.Checked;
            abbrevDialog.textBox1.Focus();

            AbbrevPrefUpdateEditor();
            AbbrevPrefSaveChanges();

            // Reopens the last undo block, so the expanded-flag change on this session's SUP
            // sgroups is recorded with the addition instead of as a separate step. Only sgroups of
            // type "SUP" are changed.
            if (counter > 0 && lastSgroupsAdded.Count > 0)
            {
                this.Editor.ReOpenUndoBlock("House keeping: update expanded frag on abbreviation sgroups.");
                for (int i = 0; i < lastSgroupsAdded.Count; i++)
                {
                    // set expanded flag.
                    Sgroup currentlyAddedSGroup = (Sgroup)lastSgroupsAdded[i];
                    if (currentlyAddedSGroup.Type.Equals("SUP"))
                    {
                        currentlyAddedSGroup.SetProperty(Sgroup.EXPANDEDFLAG, isExpanded);
                    }
                }
                this.Editor.EndUndoBlock();
            }

            this.Editor.Renderer.Refresh();

            // When the preference asks for it, each added sgroup, its atoms and every bond on
            // those atoms are selected again after the redraw.
            if (this.Editor.Renderer.Preferences.SelectLastDrawnItems)
            {
                for (int j = 0, max = lastSgroupsAdded.Count; j < max; j++)
                {
                    Sgroup s = (Sgroup)lastSgroupsAdded[j];
                    this.Editor.SelectObject(s);
                    ArrayList atoms = s.GetChildrenOfType(Atom.OTYPE);
                    if (atoms != null)
                    {
                        for (int k = 0; k < atoms.Count; k++)
                        {
                            Atom a = (Atom)atoms[k];
                            this.Editor.SelectObject(a);
                            ArrayList bonds = a.GetParentsOfType(Bond.OTYPE);
                            if (bonds != null)
                            {
                                for (int l = 0; l < bonds.Count; l++)
                                {
                                    Bond b = (Bond)bonds[l];
                                    this.Editor.SelectObject(b);
                                }
                            }
                        }
                    }
                }
                this.Editor.Renderer.Refresh();
            }
        }

        /// <summary>
        /// Appends the entry and points both the current and the newest index at it. For example,
        /// after three candidates both indexes are 2.
        /// </summary>
        private void UpdateNewEntry(Object entry)
        {
            templatesAdded.Add(entry);
            templatesAddedIndex = templatesAdded.Count - 1;
            lastTemplatesIndex = templatesAddedIndex;
        }

        /// <summary>
        /// Replays the entry after the current one. AddMolecule and AddAtom each undo the shown
        /// preview before adding. Previous is enabled whether or not an entry was replayed.
        /// </summary>
        private void AddNextEntry()
        {
            if (templatesAddedIndex + 1 < templatesAdded.Count)
            {
                Object entry = templatesAdded[templatesAddedIndex + 1];
                if (entry is Molecule)
                {
                    AddMolecule(entry as Molecule);
                }
                else if (entry is int)
                {
                    AddAtom((int)entry);
                }
                templatesAddedIndex++;
            }

            if (abbrevDialog != null && !abbrevDialog.Previous.Enabled)
            {
                abbrevDialog.Previous.Enabled = true;
            }
        }

        /// <summary>
        /// Replays the entry before the current one, if there is one. Button states are set by
        /// Previous_Click.
        /// </summary>
        private void AddPreviousEntry()
        {
            if (templatesAddedIndex > 0)
            {
                Object entry = templatesAdded[templatesAddedIndex - 1];
                if (entry is Molecule)
                {
                    AddMolecule(entry as Molecule);
                }
                else if (entry is int)
                {
                    AddAtom((int)entry);
                }
                templatesAddedIndex--;
            }
        }

        /// <summary>
        /// Previous is disabled once the first entry is shown. The second test holds for any index
        /// below the history length plus one, so Next is re-enabled after each step back.
        /// </summary>
        public void Previous_Click(object sender, EventArgs e)
        {
            AddPreviousEntry();
            if (templatesAddedIndex <= 0 && abbrevDialog != null)
            {
                abbrevDialog.Previous.Enabled = false;
            }
            if (templatesAddedIndex - 1 < templatesAdded.Count && abbrevDialog != null)
            {
                abbrevDialog.Next.Enabled = true;
            }
        }

        /** If the user presses <Next> */
        public void Next_Click(object sender, EventArgs e)
        {
            // Next does nothing while the dialog text is empty.
            if (String.IsNullOrEmpty(abbrevDialog.textBox1.Text))
            {
                return;
            }
            abbrevDialog.textBox1.Focus();
            if (abbrevDialog != null && !abbrevDialog.Previous.Enabled)
            {
                abbrevDialog.Previous.Enabled = true;
            }
            // If the user stepped back, Next replays history before searching again. For example,
            // with history [C, Cl, template] and index 0 after two Previous clicks, Next shows Cl
            // and then the template. At that point the index reaches lastTemplatesIndex and Next
            // is disabled.
            if (templatesAddedIndex + 1 < templatesAdded.Count)
            {
                AddNextEntry();
                if (templatesAddedIndex > 0 && abbrevDialog != null)
                {
                    abbrevDialog.Previous.Enabled = true;
                }
                if (templatesAddedIndex >= lastTemplatesIndex && abbrevDialog != null)
                {
                    abbrevDialog.Next.Enabled = false;
                }
                return;
            }
            // From NONE, the field text is tried as an atom. Type -1 and type 270 are not offered.
            if (searchStatus == NONE)
            {
                int atomType = InterpreteAtomProperties(fieldText);
                if (atomType < 0)
                {
                    atomType = this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(fieldText);
                }

                if ((atomType != -1) && (atomType != 270))
                {
                    AddAtom(atomType);
                    UpdateNewEntry(atomType);
                    searchStatus = ATOMMATCH;
                    if (abbrevDialog != null)
                    {
                        abbrevDialog.EnableCheckBox(false);
                    }
                }
            }
            else
                if (searchStatus == ATOMMATCH)
                {
                    // From ATOMMATCH, an exact template is tried, and only if no exact match has
                    // been shown yet. A non-exact result is kept and the click goes on to the next
                    // state.
                    searchStatus = TEMPMATCH;
                    InitTemplateStore();
                    Node tNode = templateStore.FindTemplateInTree(fieldText, true, true, false);
                    if (tNode != null)
                    {
                        // as a work around. sometime the templates have suffix like ".number"
                        String nam = tNode.GetStringProperty(Molecule.NAME);
                        int idx = nam.IndexOf('.');
                        if (idx >= 0)
                        {
                            nam = nam.Substring(0, idx);
                        }
                        if (matchTemplate == null && String.Intern((fieldText.ToUpper())) == String.Intern((nam.ToUpper())))
                        {
                            AddMolecule((Molecule)tNode);
                            UpdateNewEntry(tNode);
                            matchTemplate = tNode;
                            if (abbrevDialog != null)
                            {
                                abbrevDialog.EnableCheckBox(true);
                            }
                            return;
                        }
                        // check if, even if it isn't an exact match it is the first returned template
                        firstTemplate = tNode;
                    }
                }

            // From TEMPMATCH, the guessed-element list is built. Decorated text is guessed from
            // its bare atom name, and anything else from the whole field text.
            if (searchStatus == TEMPMATCH)
            {
                searchStatus = ATOMSEARCH; // so all further searches are only for atoms
                if (String.Intern(fieldText) != String.Intern(atomNam))
                {
                    if (isotope != 0 || charge != 0 || radical != 0)
                    {
                        types = this.Editor.EditorModulePtable.InstanceGetAtomTypeVectorFromSymbol(atomNam);
                        types = RemoveInvalidTypes(types);
                    }
                    else
                    {
                        types = this.Editor.EditorModulePtable.InstanceGetAtomTypeVectorFromSymbol(fieldText);
                        types = RemoveInvalidTypes(types);
                    }
                }
                else
                {
                    types = this.Editor.EditorModulePtable.InstanceGetAtomTypeVectorFromSymbol(fieldText);
                    types = RemoveInvalidTypes(types);
                }

                if (types.Count > 0)
                {
                    int ntype = (int)types[0];
                    string ntext = this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(ntype);
                    if (String.Intern((fieldText.ToUpper())) != String.Intern((ntext.ToUpper())))
                    {
                        AddAtom(ntype);
                        UpdateNewEntry(ntype);
                        types.RemoveAt(0);
                        if (types.Count <= 0)
                        {
                            searchStatus = TEMPSEARCH; // so all further searches are only for templates
                        }
                        if (abbrevDialog != null)
                        {
                            abbrevDialog.EnableCheckBox(false);
                        }
                        return;
                    }
                    // A first guess equal to the field text is dropped without being shown. The
                    // state then depends on whether guesses remain.
                    types.RemoveAt(0);
                    if (types.Count <= 0)
                    {
                        searchStatus = TEMPSEARCH; // so all further searches are only for templates
                    }
                    else
                    {
                        searchStatus = ATOMSEARCH;
                    }
                }
                else
                {
                    searchStatus = TEMPSEARCH; // so all further searches are only for templates
                }
            }
            // From ATOMSEARCH, the front guess is shown unless it equals the field text.
            if (searchStatus == ATOMSEARCH)
            {
                if (types.Count > 0)
                {
                    int ntype = (int)types[0];
                    string ntext = this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(ntype);
                    if (String.Intern((fieldText.ToUpper())) != String.Intern((ntext.ToUpper())))
                    {
                        AddAtom(ntype);
                        UpdateNewEntry(ntype);
                        types.RemoveAt(0);
                        if (types.Count <= 0)
                        {
                            searchStatus = TEMPSEARCH; // so all further searches are only for templates
                        }
                        if (abbrevDialog != null)
                        {
                            abbrevDialog.EnableCheckBox(false);
                        }
                        return;
                    }
                }
            }
            InitTemplateStore();

            // From TEMPSEARCH, the template comes from firstTemplate, then from the prefetched
            // next result, and otherwise from the store iterator, skipping templates with no
            // atoms.
            if (searchStatus == TEMPSEARCH)
            {
                Node foundObject = null;
                if (firstTemplate != null)
                {
                    foundObject = firstTemplate;
                    firstTemplate = null;
                }
                else
                    if (nextFoundObject != null)
                    {
                        foundObject = nextFoundObject;
                    }
                    else
                    {
                        foundObject = templateStore.FindNextTemplateInTree(true, false);

                        while ((foundObject != null) && ((foundObject as Molecule).AtomCount <= 0))
                        {
                            foundObject = templateStore.FindNextTemplateInTree(true, false);
                        }
                    }

                // for some reason, the tree at times returns what has previously been selected
                // in this case, run the iterator again, instead of adding an equal object twice
                if (foundObject != null && foundObject == matchTemplate)
                {
                    // A result equal to the shown exact match is replaced by the following store
                    // result.
                    foundObject = templateStore.FindNextTemplateInTree(true, false);
                }
                else
                    if (matchTemplate != null && foundObject != null && fieldText.ToUpper().Equals((foundObject as Molecule).Name.ToUpper()))
                {
                    matchTemplate = foundObject;
                }
                else
                {
                    if (matchTemplate != null)
                    {
                        if (foundObject != null)
                        {
                            // if a match template was already set, you are currently stepping through the m toTemplate with <next...
                            // so you search through the list until the first occurence of a non matching element.
                            do
                            {
                                foundObject = templateStore.FindNextTemplateInTree(true, false);

                            } while (foundObject != null && !fieldText.ToUpper().Equals((foundObject as Molecule).Name.ToUpper()));

                            if (foundObject != null)
                            {
                                matchTemplate = foundObject;
                            }

                        }
                        if (foundObject == null)
                        {
                            foundObject = templateStore.FindTemplateInTree(fieldText, true, false, false);
                            matchTemplate = null;
                        }
                    }
                    // Only when no exact match is held are results named like the field text
                    // skipped, so the first differently named template is shown.
                    if (foundObject != null && matchTemplate == null && fieldText.ToUpper().Equals((foundObject as Molecule).Name.ToUpper()))
                    {
                        // being here incicates that either firstTemplate and/or matchTemplate == null.
                        // Goal now is to fire up the tempnext to fetch more templates and evaluate
                        // if it is still the same as in text.
                        do
                        {
                            foundObject = templateStore.FindNextTemplateInTree(true, false);
                        } while (foundObject != null && fieldText.ToUpper().Equals((foundObject as Molecule).Name.ToUpper()));
                    }
                }

                // check if this was exact matching
                if (foundObject != null)
                {
                    AddMolecule((Molecule)foundObject);
                    UpdateNewEntry(foundObject);
                    nextFoundObject = templateStore.FindNextTemplateInTree(true, false);
                    if (nextFoundObject != null && nextFoundObject == matchTemplate)
                    {
                        nextFoundObject = templateStore.FindNextTemplateInTree(true, false);
                    }
                    if (abbrevDialog != null)
                    {
                        abbrevDialog.EnableCheckBox(true);
                    }
                }

                if (nextFoundObject == null)
                {
                    if (abbrevDialog != null)
                    {
                        abbrevDialog.Next.Enabled = false;
                    }
                    // When the store runs out, the current index becomes the end of history, which
                    // the replay branch above uses to disable Next.
                    lastTemplatesIndex = templatesAddedIndex;
                }
            }
        }

        /// <summary>
        /// Backspace deletes the selected objects through DeleteAction and redraws. Any other key
        /// starts a keyboard session, but only when AddToCanvas is set or something is selected.
        /// </summary>
        public virtual void HandleKeyboardInput(KeyPressEventArgs ev, Canvas canvas)
        {
            char keyChar = ev.KeyChar;
            if (ev.KeyChar == 8)
            {
                ((DeleteAction)this.Editor.GetAction(typeof(DeleteAction))).DeleteSelectedObjects();
                this.Editor.Renderer.Refresh();
                return;
            }

            if (abbrevDialog != null)
            {
                // The dialog is shared per integrator, so it is pointed at this tool instance
                // before it is used.
                abbrevDialog.Handler = this;
            }

            selectedAtomsAndAbbreviations = GetVectorOfSelectedAtomsAndAbbreviations(canvas);

            if (_addToCanvas || selectedAtomsAndAbbreviations != null)
            {
                if (!simple && abbrevDialog == null)
                {
                    abbrevDialog = new KeyboardDialog(this.Editor.Integrator as DrawApp, "KeyboardDialog", this);
                    abbrevDialog.Handler = this;
                }
                else if (simple && abbrevDialog == null)
                {
                    abbrevDialog = new KeyboardDialogSimple(this.Editor.Integrator as DrawApp, "KeyboardDialog", this);
                    abbrevDialog.Handler = this;
                }

                // Starting a session resets the display mode from preferences, clears the
                // session's sgroups and undo count, and marks nothing as added. The first
                // candidate therefore does not undo earlier work.
                AbbrevPrefInitFrom();

                molHasBeenAdded = false;

                abbrevDialog.Next.Enabled = true;

                lastSgroupsAdded.Clear();
                counter = 0;

                isSprout = false;
                // '+' opens an empty "Sprout" dialog. If any selected sequence abbreviation has no
                // free attachment group, the method returns without showing anything.
                if (keyChar == '+')
                {
                    if (selectedAtomsAndAbbreviations != null)
                    {
                        foreach (Object o in selectedAtomsAndAbbreviations)
                        {
                            if (o is Sgroup)
                            {
                                Sgroup selectedSgroup = o as Sgroup;
                                if (selectedSgroup.IsSequenceAbbreviation())
                                {
                                    ArrayList freeAttachs = selectedSgroup.GetFreeAttachmentGroups();
                                    if (freeAttachs == null || freeAttachs.Count == 0)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    abbrevDialog.Text = "Sprout";
                    abbrevDialog.textBox1.Clear();
                    isSprout = true;
                }
                else
                {
                    abbrevDialog.Text = "Add";
                    // For an ordinary key, the dialog opens with that character already in its
                    // text box.
                    abbrevDialog.textBox1.Text = Char.ToString(keyChar);
                }

                Point3d atomBottomPosition;

                atomBottomPosition = GetAtomPositionTop(selectedAtomsAndAbbreviations);

                Point formLocation = (this.Editor.Integrator as DrawApp).Location;

                int offsetX = this.Editor.DrawingPanel.Left + this.Editor.Location.X + formLocation.X;
                int offsetY = this.Editor.DrawingPanel.Top + this.Editor.Location.Y + formLocation.Y;
                // The dialog is placed 30 pixels to the right of the screen position of the
                // highest selected atom, or of the click point, with x capped at the form's x plus
                // the editor width minus 180. For example, a screen x of 500 with 100 of offsets
                // gives 630; a form at 0 with width 600 caps it at 420.
                abbrevDialog.Location = new Point(
                (int)Math.Min((canvas.screenx(atomBottomPosition.x) + offsetX + 30), (float)(formLocation.X + this.Editor.Width - 180)),
                (int)canvas.screeny(atomBottomPosition.y) + offsetY);
                abbrevDialog.Show();
            }
        }

        /// <summary>
        /// Runs valence handling on the atoms edited in this session. Atoms that are no longer in
        /// the editor's molecule, such as atoms recreated by undo or redo, are matched to a
        /// molecule atom with the same type, charge, isotope, valence and radical, less than 0.001
        /// squared distance away.
        /// </summary>
        protected void ValenceCheck()
        {
            ICollection exceededValance = null;
            ArrayList atoms = new ArrayList();

            // atom added to this drawing, undo/redo may cause its re-creation.
            // Only check exceeded valance on atoms which are transient to other, mol, e.g 1-ethyl-pyridine..get a nice picture of Et on canvas
            // then hit <enter>
            if (selectedAtomsAndAbbreviations != null && selectedAtomsAndAbbreviations.Count > 0)
            {
                foreach (object o in selectedAtomsAndAbbreviations)
                {
                    if (o is Atom)
                    {
                        Atom a = (o as Atom);
                        if (a.Molecule != this.Editor.Molecule && this.Editor.Molecule.Atoms != null)
                        {
                            foreach (Atom mola in this.Editor.Molecule.Atoms)
                            {
                                if (mola.Type == a.Type && mola.Charge == a.Charge &&
                                mola.Isotope == a.Isotope && mola.Valence == a.Valence &&
                                mola.Radical == a.Radical && mola.Xyz.Distancesq(a.Xyz) < 0.001)
                                {
                                    atoms.Add(mola);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            atoms.Add(a);
                        }
                    }
                }
            }
            // When any atom was matched, atoms that exceed their valence go to the editor's
            // valence change and the method ends.
            if (atoms.Count > 0)
            {
                exceededValance = this.Editor.GetExceededValenceAtoms(atoms);
                if (exceededValance != null)
                {
                    this.Editor.Refresh();
                    this.Editor.DoValenceChange(exceededValance);
                    return;
                }
            }
            else
                if (selectedAtomsAndAbbreviations != null && selectedAtomsAndAbbreviations.Count > 0)
            {
                // Reached only when no selected atom was matched. Each selected atom whose type is
                // not 7 and whose ValenceCheck(false) returns true then gets ValenceCheck(true).
                foreach (object o in selectedAtomsAndAbbreviations)
                {
                    if (o is Atom)
                    {
                        Atom a = (o as Atom);
                        if (a.Type != 7 && a.ValenceCheck(false))
                        {
                            a.ValenceCheck(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hook to handle the keyboard person pressing <Enter> By default, it will commit what has been input and close
        /// the keyboard box. Must be public as it is used by inheritors.
        /// </summary>
        public virtual void HandleEnterKey()
        {
            // The default commit only runs the valence check on the selection.
            ValenceCheck();
        }

        /// <summary>
        /// Returns the object-space point used to place the dialog. With no selection it is a new
        /// point translated by the last click position. Otherwise it is the selected atom with the
        /// largest y. For example, atoms at y 1.0, 2.5 and 0.3 give 2.5. Sgroup entries are
        /// ignored.
        /// </summary>
        private Point3d GetAtomPositionTop(ArrayList atoms)
        {
            Point3d pos = new Point3d();

            // if there are no atoms, place the display in the upper middle of the drawing area
            if (atoms == null || atoms.Count <= 0)
            {
                pos.Translate(objX, objY);
                return pos;
            }

            // otherwise, parse all the atoms and take the position of the top atom
            bool posSet = false;

            foreach (Object o in atoms)
            {
                if (o is Atom)
                {
                    Atom a = o as Atom;
                    if (!posSet)
                    {
                        pos.Set(a.Xyz);
                        posSet = true;
                    }
                    else
                    {
                        if (a.Xyz.y > pos.y)
                        {
                            pos = a.Xyz;
                        }
                    }
                }
            }

            return pos;
        }

        /// <summary>
        /// The checkbox shows the inverse of isExpanded, so a checked box means abbreviated.
        /// </summary>
        protected internal void AbbrevPrefInitFrom()
        {
            if (this.Editor.Renderer.Preferences.TypeInAbbreviationInitialDisplay == Preferences.AbbreviationDisplayMode.Abbreviated)
            {
                isExpanded = false;
            }
            else
            {
                isExpanded = true;
            }
            abbrevDialog.Checked = !isExpanded;
        }

        /// <summary>
        /// Writes the checkbox state back to the shared display preferences; AbbrevPrefSaveChanges
        /// then stores them.
        /// </summary>
        protected internal void AbbrevPrefUpdateEditor()
        {
            Preferences.DisplayPreferences dp = this.Editor.Renderer.Preferences;
            if (abbrevDialog.Checked)
            {
                dp.TypeInAbbreviationInitialDisplay = Preferences.AbbreviationDisplayMode.Abbreviated;
            }
            else
            {
                dp.TypeInAbbreviationInitialDisplay = Preferences.AbbreviationDisplayMode.Expanded;
            }
        }

        /// <summary>
        /// The serializer is locked while writing because it comes from a shared source. Any error
        /// is logged and not rethrown.
        /// </summary>
        protected internal void AbbrevPrefSaveChanges(Stream s)
        {
            // Declarations
            // gadget to write out preferences
            XmlSerializer ser = Preferences.PreferenceConverter.GetXmlSerializer();

            // Code
            try
            {
                lock (ser)
                {
                    ser.Serialize(s, this.Editor.Renderer.Preferences);
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error while saving preferences");
            }
        }

        /// <summary>
        /// Nothing is written when the editor has no preferences path or the file is read-only.
        /// FileMode.Create replaces an existing file.
        /// </summary>
        protected internal void AbbrevPrefSaveChanges()
        {
            // stream for writing preferences
            string fileName = this.Editor.PreferencesPathFileName;

            if (fileName != null)
            {
                if (!File.Exists(fileName) ||
                    ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) == 0))
                {
                    using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        AbbrevPrefSaveChanges(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a template for each selected target, or at the click point when there is no
        /// selection and AddToCanvas is set. The whole addition is one undo block, so the next
        /// candidate can remove it with a single undo. Null templates, reactions and templates
        /// containing R-groups are ignored.
        /// </summary>
        public virtual void AddMolecule(Molecule template)
        {
            if (template == null || template.IsReaction() || template.HasRgroup())
            {
                return;
            }
            // as a work around. sometime the templates have suffix like ".number"
            String nam = template.GetStringProperty(Molecule.NAME);
            int idx = nam.IndexOf('.');
            if (idx >= 0)
            {
                nam = nam.Substring(0, idx);
            }
            Molecule mol = this.Editor.Molecule;

            // Collects atoms created by SproutTemplate. CreateSGroup uses it to leave those atoms
            // out of the superatom.
            ArrayList newObjects = System.Collections.ArrayList.Synchronized(new ArrayList(10));

            // we will always reset this pointer, as it might be set to another object in the mol
            // by a superclass (particularly the superclass which handles atom lists, etc...)
            // as we've already gone and added the atom, forget any pointers stored from previously

            if (molHasBeenAdded)
            {
                HandleUndo(mol);
            }

            // The rest of the method works on template.Copy and not on the template passed in. The
            // copy is scaled to the preferred standard bond length, and its highlight info child
            // is removed.
            template = template.Copy;
            double scale = this.Editor.Renderer.Preferences.StandardBondLength;
            template.ScaleModeBondLengthTo(scale);

            Node h = template.GetChild(HighlightInfo.OTYPE);
            if (h != null)
            {
                h.Destroy();
            }
            if (this.Editor != null)
            {
                // The block name begins with "adding", which HandleUndo checks before undoing this
                // addition.
                this.Editor.BeginUndoBlock("adding " + template.Name);
            }

            counter++;

            ArrayList bondAndAtomList = new ArrayList(10);

            Sgroup sgroup = null;
            if (selectedAtomsAndAbbreviations != null)
            {
                for (int i = 0; i < selectedAtomsAndAbbreviations.Count; i++)
                {
                    ChemObject o = (ChemObject)selectedAtomsAndAbbreviations[i];
                    Atom templateTargetAtom = null;

                    if (o is Sgroup)
                    {
                        // An abbreviation with attachment info is targeted at the atom of its
                        // lowest-numbered free attachment group. Any other abbreviation is first
                        // replaced by a single atom.
                        if ((o as Sgroup).IsAbbreviationWithAttachmentInfo())
                        {
                            AttachmentPointSgroup freeAG = ((Sgroup)o).GetFreeAttachGroupWithLowestNum();
                            if (freeAG != null)
                            {
                                templateTargetAtom = freeAG.AttachmentAtom;
                            }
                        }
                        else
                        {
                            templateTargetAtom = ConvertAbbreviationIntoAtom(o as Sgroup);
                        }
                    }
                    else if (o is Atom)
                    {
                        templateTargetAtom = o as Atom;
                    }


                    if (templateTargetAtom != null)
                    {
                        Molecule newObject = null;

                        if (isSprout)
                        {
                            this.abbrevDialog.Text = "Sprout " + nam;

                            newObject = TemplateSupport.SproutTemplate(mol, template, templateTargetAtom, newObjects);
                            // for expanded form submission, it may need to be the last atom.
                            if (o is Sgroup && (o as Sgroup).IsAbbreviationWithAttachmentInfo())
                            {
                                // When sprouting from an abbreviation with attachment info, the
                                // sprouted copy's last atom and its first bond are removed. The
                                // atom on the other end of that bond is then attached to the
                                // abbreviation with a single bond, and the copy's fragment moves
                                // into the drawing molecule.
                                sgroup = CreateSGroup(newObject, mol, templateTargetAtom, newObjects, template);

                                Atom lastAtom = newObject.GetAtom(newObject.AtomCount - 1);
                                Bond lastBond = (Bond)lastAtom.Bonds[0];
                                Atom bondAtom = lastBond.GetOtherAtom(lastAtom);
                                lastBond.Destroy();

                                lastAtom.Destroy();
                                if (bondAtom != null)
                                {
                                    Fragment f = (Fragment)newObject.GetChild(Fragment.OTYPE);
                                    newObject.RemoveChild(f);
                                    mol.AddChild(f);

                                    Bond attachedBond = (o as Sgroup).Attach(bondAtom, Bond.BondTypeEnum.SINGLE);

                                    if (attachedBond != null)
                                    {
                                        bondAndAtomList.Add(attachedBond);
                                        bondAndAtomList.Add(newObject);
                                    }

                                    // Atoms of the new sgroup and every bond on them are gathered
                                    // for selection. A bond whose other end lies outside the
                                    // sgroup is added to it as a crossing bond unless it is
                                    // already a child.
                                    ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
                                    if (atoms != null)
                                    {
                                        for (int j = 0; j < atoms.Count; j++)
                                        {
                                            Atom a = (Atom)atoms[j];
                                            bondAndAtomList.Add(a);
                                            ArrayList bonds = a.GetParentsOfType(Bond.OTYPE);

                                            if (bonds != null)
                                            {
                                                for (int k = 0; k < bonds.Count; k++)
                                                {
                                                    Bond bond = (Bond)bonds[k];
                                                    bondAndAtomList.Add(bond);

                                                    if (!bond.GetOtherAtom(a).HasParent(sgroup) && !sgroup.HasChild(bond))
                                                    {
                                                        sgroup.AddChild(bond);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Clearing the reference keeps the cleanup below from destroying
                                // this copy.
                                newObject = null;
                            }
                            else
                            {
                                sgroup = CreateSGroup(newObject, mol, templateTargetAtom, newObjects, template);
                                bondAndAtomList.AddRange(FinalizeMoleculeAddition(newObject, sgroup, templateTargetAtom));
                            }
                        }
                        else
                        {
                            // Multi-end parents of the target are read before the template
                            // replaces it. Every atom of the new sgroup is then made a child of
                            // each of those parents.
                            ArrayList anyParents = templateTargetAtom.MultiEndAtomAnyParents;
                            this.abbrevDialog.Text = "Add " + nam;
                            newObject = TemplateSupport.CreateTemplateAtAtom(mol, template, templateTargetAtom);
                            newObject = mol.AddMolecule(newObject);
                            sgroup = CreateSGroup(newObject, mol, templateTargetAtom, null, template);
                            bondAndAtomList.AddRange(FinalizeMoleculeAddition(newObject, sgroup, templateTargetAtom));

                            if (anyParents != null)
                            {
                                foreach (Atom a in anyParents)
                                {
                                    foreach (Atom newA in sgroup.Atoms)
                                    {
                                        a.AddChild(newA);
                                    }
                                }
                            }
                        }

                        // The temporary template molecule is emptied of children before it is
                        // destroyed. The atoms and bonds it carried now belong to mol.
                        if (newObject != null)
                        {
                            newObject.RemoveAllChildren();
                            newObject.Destroy();
                            newObject = null;
                        }

                        lastSgroupsAdded.Add(sgroup);
                        if (sgroup != null)
                        {
                            ArrayList atomTargets = (sgroup).GetChildrenOfType(Atom.OTYPE);

                            if (atomTargets != null)
                            {
                                templateTargetAtom = (Atom)atomTargets[0];

                                if (templateTargetAtom != null)
                                {
                                    // The sgroup is made a child of the fragment that holds its
                                    // first atom.
                                    newObject = (Fragment)templateTargetAtom.GetParent(Fragment.OTYPE);

                                    if (newObject != null)
                                    {
                                        newObject.AddChild(sgroup);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // check if an oldTemplate (either recreated if after an undo state or the same template if first adding) is
            // available as a fuse target, or if a toTemplate exists in the canvas, or if neither of those is true, add a new one!

            else if (AddToCanvas)
            {

                Molecule newObject = null;

                // With no click recorded yet, content is placed at the renderer origin.
                if (objX == double.MaxValue || objY == double.MaxValue)
                {
                    MoleculeRenderer renderer = this.Editor.Renderer;

                    objX = renderer.XOriginObj;
                    objY = renderer.YOriginObj;
                }
                newObject = null;

                if (isSprout)
                {
                    this.abbrevDialog.Text = "Sprout " + nam;

                    // A stand-alone anchor atom at the click point gives SproutTemplate something
                    // to grow from when nothing is selected.
                    Atom a1 = new Atom(this.Editor);
                    a1.Xyz = new Point3d(objX, objY, 0.0);

                    newObject = TemplateSupport.SproutTemplate(mol, template, a1, newObjects);
                    sgroup = CreateSGroup(newObject, mol, a1, newObjects, template);

                    bondAndAtomList = FinalizeMoleculeAddition(newObject, sgroup, null);
                }
                else
                {
                    this.abbrevDialog.Text = "Add " + nam;

                    newObject = TemplateSupport.AddTemplateToMolecule(mol, template, objX, objY);
                    sgroup = CreateSGroup(newObject, mol, null, null, template);
                    bondAndAtomList = FinalizeMoleculeAddition(newObject, sgroup, null);
                }
                if (newObject != null)
                {
                    newObject.RemoveAllChildren();
                    newObject.Destroy();

                    newObject = null;
                }
                lastSgroupsAdded.Add(sgroup);

                ArrayList atomTargets = (sgroup).GetChildrenOfType(Atom.OTYPE);
                if (atomTargets != null)
                {
                    Atom a = (Atom)atomTargets[0];

                    if (a != null)
                    {
                        newObject = (Fragment)a.GetParent(Fragment.OTYPE);

                        if (newObject != null)
                        {
                            newObject.AddChild(sgroup);
                        }
                    }
                }
            }
            if (this.Editor != null)
            {
                this.Editor.EndUndoBlock();
            }

            // Marks the preview as committed, so the next candidate or Cancel will undo it.
            molHasBeenAdded = true;

            MoleculeRenderer rndrr = this.Editor.Renderer;

            this.Editor.Renderer.Refresh();

            // When the preference asks for it, the new atoms, bonds and sgroups are selected after
            // the redraw.
            if (rndrr.Preferences.SelectLastDrawnItems)
            {
                if (bondAndAtomList != null)
                {
                    for (int j = 0, max = bondAndAtomList.Count; j < max; j++)
                    {
                        ChemObject o = (ChemObject)bondAndAtomList[j];

                        this.Editor.SelectObject(o);
                    }
                }
                this.Editor.Renderer.Refresh();
            }
        }

        internal void KeepOrDeleteSgroup()
        {
            // An unchecked (expanded) dialog keeps the added atoms as plain structure. The
            // session's sgroups are destroyed inside the reopened undo block, newest first.
            if (!abbrevDialog.Checked)
            {
                this.Editor.ReOpenUndoBlock("house keeping: delete sgroups.");
                if (lastSgroupsAdded != null)
                {
                    for (int i = lastSgroupsAdded.Count - 1; i >= 0; i--)
                    {
                        Sgroup sg = lastSgroupsAdded[i] as Sgroup;
                        if (sg != null)
                            sg.Destroy();
                    }
                }
                this.Editor.EndUndoBlock();
            }
        }

        /// <summary>
        /// Adds a feattachment point with the rgroup label, rgroupNum
        /// </summary>
        /// <param name="rgroupNum">
        /// the number of the rgruop label we want to add
        /// </param>
        private void AddRgroup(int rgroupNum)
        {
            // declarations

            Molecule mol = this.Editor.Molecule;

            // The previous preview is undone first, and the R label goes into its own "adding
            // rgroup" undo block so HandleUndo can remove it later.
            if (molHasBeenAdded)
            {
                HandleUndo(mol);
            }
            if (this.Editor != null)
            {
                this.Editor.BeginUndoBlock("adding rgroup " + rgroupNum.ToString());
            }
            counter++;
            double bondLength = this.Editor.Renderer.ObjectLength;

            if (selectedAtomsAndAbbreviations != null)
            {
                // need to parse the selection.  currently not supporting select atoms and then adding a feattachment to those atoms
                for (int i = 0; i < selectedAtomsAndAbbreviations.Count; i++)
                {
                    // Abbreviations become single atoms first. Atoms are used as they are.
                    ChemObject o = (ChemObject)selectedAtomsAndAbbreviations[i];
                    Atom templateTargetAtom = null;

                    if (o is Sgroup)
                    {
                        templateTargetAtom = ConvertAbbreviationIntoAtom(o as Sgroup);
                    }
                    else if (o is Atom)
                    {
                        templateTargetAtom = o as Atom;
                    }


                    if (templateTargetAtom != null)
                    {
                        // Sprouting adds a new atom named R plus the number at the best sprout
                        // position, adds it to the target's fragment and the molecule, and bonds
                        // it to the target with a single bond.
                        if (isSprout)
                        {
                            this.abbrevDialog.Text = "Sprout R" + rgroupNum;
                            Atom sproutAtom = new Atom(this.Editor);
                            sproutAtom.SetProperty(Atom.NAME, "R" + rgroupNum);

                            Point3d position = mol.GetBestSproutPosition(templateTargetAtom, bondLength);
                            sproutAtom.Xyz = position;
                            Fragment parent = (Fragment)templateTargetAtom.GetParent(Fragment.OTYPE);
                            if (parent != null)
                            {
                                parent.AddChild(sproutAtom);
                            }
                            mol.AddChild(sproutAtom);
                            mol.AddBond(templateTargetAtom, sproutAtom, Bond.BondTypeEnum.SINGLE);
                        }
                        else
                        {
                            this.abbrevDialog.Text = "Add R" + rgroupNum;
                            // Without sprouting, the target itself is relabelled after its old
                            // R-group label locations are removed.
                            templateTargetAtom.RemoveProperty(Atom.RGROUP_LABELLOCATION);
                            templateTargetAtom.SetProperty(Atom.NAME, "R" + rgroupNum);
                            // On a target with exactly two bonds, the bond to the neighbour with
                            // the higher index in mol.Atoms is flagged as the second attachment.
                            // For example, neighbours at indexes 4 and 9 flag the bond to atom 9.
                            if (templateTargetAtom.BondCount == 2)
                            {
                                // make sure more than one rgroup attachment option can't be specified off
                                // the same atom - set the flag on the last attached bond that this is the second
                                // rgroup.
                                ArrayList bonds = templateTargetAtom.Bonds;
                                ArrayList atoms = mol.Atoms;
                                if (bonds != null)
                                {
                                    int highestAtomLoc = -1;
                                    Bond highestAtomLocBond = null;
                                    for (int j = 0, m = bonds.Count; j < m; j++)
                                    {
                                        Bond currentBond = (Bond)bonds[j];
                                        Atom currentAtom = currentBond.GetOtherAtom(templateTargetAtom);
                                        int currentAtomLocVal = atoms.IndexOf(currentAtom);
                                        if (highestAtomLoc < currentAtomLocVal)
                                        {
                                            highestAtomLoc = currentAtomLocVal;
                                            highestAtomLocBond = currentBond;
                                        }
                                    }
                                    if (highestAtomLocBond != null)
                                    {
                                        highestAtomLocBond.Rgroup_Second_Attach_Flag = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // check if an oldTemplate (either recreated if after an undo state or the same toTemplate if first adding) is
            // available as a fuse target, or if a toTemplate exists in the canvas, or if neither of those is true, add a new one!
            else if (AddToCanvas)
            {
                if (objX == double.MaxValue || objY == double.MaxValue)
                {
                    MoleculeRenderer renderer = this.Editor.Renderer;

                    objX = renderer.XOriginObj;
                    objY = renderer.YOriginObj;
                }

                // On empty canvas, sprouting makes an anchor atom at the click point plus an R
                // atom bonded to it in a new fragment. Otherwise a single R atom goes in a new
                // fragment.
                if (isSprout)
                {
                    this.abbrevDialog.Text = "Sprout R" + rgroupNum;
                    Atom a = new Atom(this.Editor);
                    a.Xyz = new Point3d(objX, objY, 0.0);
                    Atom a1 = new Atom(this.Editor);
                    a1.SetProperty(Atom.NAME, "R" + rgroupNum);

                    Point3d position = mol.GetBestSproutPosition(a, bondLength);

                    a1.Xyz = position;

                    Fragment newFrag = new Fragment();
                    mol.AddChild(newFrag);
                    newFrag.AddChild(a);
                    newFrag.AddChild(a1);
                    mol.AddChild(a1);
                    mol.AddChild(a);
                    mol.AddBond(a, a1, Bond.BondTypeEnum.SINGLE);
                }
                else
                {
                    this.abbrevDialog.Text = "Add R" + rgroupNum;

                    Atom a = new Atom(this.Editor);
                    a.Xyz = new Point3d(objX, objY, 0.0);
                    a.SetProperty(Atom.NAME, "R" + rgroupNum);

                    Fragment newFrag = new Fragment();
                    mol.AddChild(newFrag);
                    newFrag.AddChild(a);
                    mol.AddChild(a);
                }
            }

            MoleculeRenderer r = this.Editor.Renderer;

            // The first use of a number also creates its definition. Contents are updated first,
            // so the open-quadrant search works on the current drawing.
            if (!(mol.IsRgroupDefined(rgroupNum)))
            {
                r.UpdateContents();
                Point3d point = r.GetPointInOpenQuadrant(2, 6, 0.7);
                int numBonds = 0;
                // The attachment count is 1 when sprouting. Otherwise it is the number of bonds of
                // the first selected sgroup or the bond count of the first selected atom, and 0
                // when nothing is selected.
                if (isSprout)
                {
                    numBonds = 1;
                }
                else
                    if (selectedAtomsAndAbbreviations != null && selectedAtomsAndAbbreviations.Count > 0)
                {
                    ChemObject firstSel = (ChemObject)selectedAtomsAndAbbreviations[0];
                    if (firstSel is Sgroup)
                    {
                        ArrayList bondList = firstSel.GetChildrenOfType(Bond.OTYPE);
                        if (bondList == null)
                        {
                            numBonds = 0;
                        }
                        else
                        {
                            numBonds = bondList.Count;
                        }
                    }
                    else
                        if (firstSel is Atom)
                    {
                        numBonds = (firstSel as Atom).BondCount;

                    }
                }

                this.AddRgroupDefinition(rgroupNum, numBonds, point, mol);

            }
            // The logic item is brought up to date whether or not the definition was just created.
            this.UpdateRLogic(mol, rgroupNum);

            r.UpdateContents();
            if (this.Editor != null)
            {
                this.Editor.EndUndoBlock();
            }

            molHasBeenAdded = true;

            this.Editor.Renderer.Refresh();
        }

        // returns the current added atom or null
        private Atom ConvertAbbreviationIntoAtom(Sgroup abbrev)
        {
            // Replaces an abbreviation with one new atom at its centre and returns it. The atom's
            // id goes into newObject so typing carries on over it after the next exit.
            Atom a = new Atom(this.Editor);
            newObject = a.Id;
            Molecule m = (Molecule)abbrev.GetParent(Molecule.OTYPE);

            if (m != null)
            {
                m.AddChild(a);
            }

            Fragment frag = (Fragment)abbrev.GetParent(Fragment.OTYPE);
            if (frag != null)
            {
                frag.AddChild(a);
            }

            // Each bond of the abbreviation is rebuilt between the new atom and the atom outside
            // it, keeping order and properties. The inside end is the atom that belongs to the
            // abbreviation. The new bond also joins every other sgroup the old bond belonged to.
            ArrayList bonds = abbrev.GetChildrenOfType(Bond.OTYPE);

            if (bonds != null)
            {
                foreach (Bond b in bonds)
                {
                    Atom otheratom;
                    Bond newbond;
                    if ((b.GetAtom(0)).HasParent(abbrev))
                    {
                        otheratom = b.GetAtom(1);
                        newbond = CALSARIX.Draw.Chemistry.Edit.AddBond(m, a, otheratom, b.Order);
                    }
                    else
                    {
                        otheratom = b.GetAtom(0);
                        newbond = CALSARIX.Draw.Chemistry.Edit.AddBond(m, otheratom, a, b.Order);
                    }
                    newbond.CopyProperties(b);
                    ArrayList parents = b.GetParentsOfType(Sgroup.OTYPE);

                    if (parents != null)
                    {
                        foreach (Sgroup commonsgroup in parents)
                        {
                            if (commonsgroup != abbrev)
                            {
                                commonsgroup.AddChild(newbond);
                            }
                        }
                    }
                }
            }
            Point3d center = abbrev.GetCenterPosition();
            a.Xyz = center;

            // The abbreviation is destroyed only after its bonds have been copied.
            abbrev.Destroy();

            return a;
        }

        // if we start form scratch, fuse is the template with which we fuse.
        // newObjects has both the bonds and the atoms in it, all 'new objects'.
        // the sgroup has both atoms and bonds in it: get only the atoms and the bonds to the outside
        // to add to the newObjects datastructure for selection.
        // should return the new objects created, this might have a positive effect on several
        // tools which only work by selection.
        public virtual ArrayList FinalizeMoleculeAddition(Molecule template, Sgroup sgroup, Atom fuseAtom)
        {
            // Fuses the template's atoms into the drawing molecule at fuseAtom, or free when
            // fuseAtom is null. It then fills the sgroup with the resulting atoms and its crossing
            // bonds, and returns the atoms, bonds and sgroup for selection. Rings are perceived
            // and aromatised even when template is null.
            Molecule mol = this.Editor.Molecule;

            // if we want to align with the old template, or bond between added template and old
            // method which fuses the two molecules together.
            ArrayList newObjects = new ArrayList(10);
            ArrayList finalObjects = new ArrayList(10);

            if (template != null)
            {
                // origin becomes the last template atom outside the sgroup, and finish the last
                // template atom bonded to origin.
                ArrayList children = template.GetChildrenOfType(Atom.OTYPE);
                Atom origin = null;
                Atom finish = null;
                if (children != null)
                {
                    for (int i = 0; i < children.Count; i++)
                    {
                        Atom at = (Atom)children[i];
                        if (at != null && sgroup != null && !at.HasParent(sgroup))
                        {
                            origin = at;
                        }
                    }
                    for (int i = 0; i < children.Count; i++)
                    {
                        Atom ad = (Atom)children[i];
                        if (ad != null && ad.HasBondToAtom(origin))
                        {
                            finish = ad;
                        }
                    }

                    // After fusing, each resulting atom not bonded to finish joins the sgroup
                    // unless it is already a member.
                    mol.FuseMolecule(children, -1, newObjects, true, fuseAtom, true);
                    for (int i = 0; i < newObjects.Count; i++)
                    {
                        Atom at = (Atom)newObjects[i];
                        if (at != null && (finish == null || !at.HasBondToAtom(finish)))
                        {
                            if (!at.HasParent(sgroup))
                            {
                                sgroup.AddChild(at);
                            }
                        }
                    }
                    ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
                    if (atoms != null)
                    {
                        for (int i = 0; i < atoms.Count; i++)
                        {
                            Atom atom = (Atom)atoms[i];
                            finalObjects.Add(atom);
                            ArrayList bonds = atom.GetParentsOfType(Bond.OTYPE);

                            if (bonds != null)
                            {
                                for (int j = 0; j < bonds.Count; j++)
                                {
                                    Bond bond = (Bond)bonds[j];
                                    finalObjects.Add(bond);
                                    if (!bond.GetOtherAtom(atom).HasParent(sgroup) && !sgroup.HasChild(bond))
                                    {
                                        sgroup.AddChild(bond);
                                    }
                                }
                            }
                        }
                    }
                }

                // The sgroup gets the session's display mode and is the last item in the returned
                // list.
                sgroup.SetProperty(Sgroup.EXPANDEDFLAG, isExpanded);

                finalObjects.Add(sgroup);
            }
            mol.FindRings();
            mol.MakeRingsAromatic();
            this.Editor.Renderer.Refresh();

            return finalObjects;
        }

        /// <summary>
        /// Returns the superatom sgroup for a template placed into canvasMol, or null when template
        /// is null. A SUP sgroup already inside the template is reused when it covers all template
        /// atoms, or all but the sprout anchor when sprouting. The reused sgroup gets the display
        /// mode and the original template's name.
        /// </summary>
        public virtual Sgroup CreateSGroup(Molecule template, Molecule canvasMol, Atom targetAtom, ArrayList newAtoms, Molecule origTemplate)
        {
            Sgroup sgroup = null;

            if (template != null)
            {
                ArrayList oldSgroup = template.GetChildrenOfType(Sgroup.OTYPE);

                if (oldSgroup != null)
                {
                    foreach (Sgroup abbrev in oldSgroup)
                    {
                        if (abbrev.Type == "SUP")
                        {
                            int numAtoms = isSprout ? template.AtomCount - 1 : template.AtomCount;
                            if (abbrev.AtomCount >= numAtoms)
                            {
                                abbrev.ExpandedFlag = isExpanded;
                                if (!canvasMol.HasChild(abbrev))
                                {
                                    canvasMol.AddChild(abbrev);
                                }
                                if ((origTemplate.Name != null) && origTemplate.Name.Length > 0)
                                {
                                    abbrev.Text = origTemplate.Name;
                                }
                                return abbrev;
                            }
                        }
                    }
                }

                // A new sgroup is numbered one past the number of sgroups already in the molecule.
                // For example, three existing sgroups give number 4.
                ArrayList oldSgroups = canvasMol.GetChildrenOfType(Sgroup.OTYPE);
                int sgroupNum = 1;

                if (oldSgroups != null)
                {
                    sgroupNum = oldSgroups.Count + 1;
                }
                sgroup = new Sgroup(sgroupNum);

                canvasMol.AddChild(sgroup);

                sgroup.SetProperty(Sgroup.TYPE, "SUP"); // type superatom
                // The label is the original template's name up to its first '.'.
                string sgroupName = origTemplate.GetStringProperty(Molecule.NAME);
                int ii = sgroupName.IndexOf('.');
                if (ii >= 0)
                {
                    sgroupName = sgroupName.Substring(0, ii);
                }
                sgroup.SetProperty(Sgroup.TEXT, sgroupName); // display as "CBZ"!

                sgroup.ExpandedFlag = isExpanded;

                ArrayList children = template.GetChildrenOfType(Atom.OTYPE);

                if (children != null)
                {
                    for (int i = 0; i < children.Count; i++)
                    {
                        Atom a = (Atom)children[i];
                        // Atoms listed in newAtoms are left out of the sgroup. A bond joins the
                        // sgroup when its other atom is outside the template or is one of
                        // newAtoms.
                        if (newAtoms == null || !newAtoms.Contains(a))
                        {
                            sgroup.AddChild(a);
                        }

                        ArrayList bonds = a.GetParentsOfType(Bond.OTYPE);
                        if (bonds != null)
                        {
                            for (int j = 0; j < bonds.Count; j++)
                            {
                                Bond b = (Bond)bonds[j];
                                Atom other = b.GetOtherAtom(a);
                                if (!other.HasParent(template) || (newAtoms != null) && newAtoms.Contains(other))
                                {
                                    if (!sgroup.HasChild(b))
                                    {
                                        sgroup.AddChild(b);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return sgroup;
        }

        // we are careful to return selected atoms in the same order theyce been added
        private ArrayList GetVectorOfSelectedAtomsAndAbbreviations(Canvas canvas)
        {
            // Returns null, not an empty list, when nothing qualifies, and callers treat null as
            // no selection. Entries appear in canvas object order with no duplicates.
            ArrayList ov = null;
            ArrayList canvasObjects = canvas.CanvasObjects;
            if (canvasObjects != null)
            {
                int objectCount;
                if ((objectCount = canvasObjects.Count) > 0)
                {
                    for (int i = 0; i < objectCount; i++)
                    {
                        CanvasObject o = (CanvasObject)canvasObjects[i];
                        if ((o != null) && o.Selected)
                        {
                            Atom a = o.GetRenderedAtom();
                            if (a != null)
                            {
                                if (ov == null)
                                {
                                    ov = System.Collections.ArrayList.Synchronized(new ArrayList(10));
                                }
                                if (ov.IndexOf(a) < 0)
                                {
                                    ov.Add(a);
                                }
                                continue;
                            }

                            // if got here, might not have an atom, but it might be an abbreviation
                            if (o.RenderedObject is Fragment)
                            {
                                // A selected fragment adds its atoms, except those inside
                                // contracted abbreviations.
                                ArrayList sgroupAtoms = (o.RenderedObject as Fragment).GetChildrenOfType(Atom.OTYPE);
                                if (sgroupAtoms != null)
                                {
                                    for (int j = 0; j < sgroupAtoms.Count; j++)
                                    {
                                        if (ov == null)
                                        {
                                            ov = System.Collections.ArrayList.Synchronized(new ArrayList(10));
                                        }
                                        if (ov.IndexOf(sgroupAtoms[j]) < 0 && !Sgroup.ObjectInContractedAbbrev((Node)sgroupAtoms[j]))
                                        {
                                            ov.Add(sgroupAtoms[j]);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Any other selected object counts only when it renders an sgroup
                                // of type "SUP".
                                Sgroup s = o.GetRenderedSgroup();
                                if (s != null && "SUP".Equals(s.Type))
                                {
                                    if (ov == null)
                                    {
                                        ov = new ArrayList();
                                    }
                                    if (ov.IndexOf(s) < 0)
                                    {
                                        ov.Add(s);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ov;
        }

        /// <summary>
        /// Puts atom type atype into the drawing: it relabels or sprouts from each selected target,
        /// or places a new atom at the click point when nothing is selected and AddToCanvas is set.
        /// Isotope, charge, radical and hydrogen count come from the shared parse fields.
        /// Everything happens in one "adding atom" undo block.
        /// </summary>
        private void AddAtom(int atype)
        {
            bool needsOldtemplate = false;
            ArrayList newObjects = new ArrayList(10); // to return the new objects...
            string element = this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(atype);

            Molecule mol = this.Editor.Molecule;
            // we will always reset this pointer, as it might be set to another object in the mol
            // by a superclass (particularly the superclass which handles atom lists, etc...)
            // as we've already gone and added the atom, forget any pointers stored from previously

            if (molHasBeenAdded)
            {
                HandleUndo(mol);
            }

            double bondLength = this.Editor.Renderer.ObjectLength;

            if (this.Editor != null)
            {
                this.Editor.BeginUndoBlock("adding atom " + element);
            }

            counter++;

            if (selectedAtomsAndAbbreviations != null)
            {
                // need to parse the selection.  currently not supporting select atoms and then adding a ring to those atoms
                for (int i = 0; i < selectedAtomsAndAbbreviations.Count; i++)
                {
                    ChemObject o = (ChemObject)selectedAtomsAndAbbreviations[i];
                    Atom templateTargetAtom = null;

                    // Only sgroups with a data coordinate are handled. Sequence abbreviations and
                    // leaving groups are skipped.
                    if (o is Sgroup && (o as Sgroup).DataCoord != null)
                    {

                        if ((o as Sgroup).IsSequenceAbbreviation() || (o as Sgroup).IsLeavingGroup())
                            continue;

                        if ((o as Sgroup).IsAbbreviationWithAttachmentInfo())
                        {
                            if (!isSprout)
                            {
                                Sgroup abbrevS = (Sgroup)o;
                                // Without sprouting, an abbreviation with attachment info is
                                // replaced by a new atom at its data coordinate. The relabel
                                // branch below then gives that atom the element.
                                Point3d position = new Point3d(abbrevS.DataCoord);

                                this.abbrevDialog.Text = "Add " + element;
                                templateTargetAtom = new Atom(this.Editor);
                                templateTargetAtom.Xyz = position;
                                newObjects.Add(templateTargetAtom);
                                Molecule parentMol = o.GetParent(Molecule.OTYPE) as Molecule;
                                if (parentMol != null)
                                {
                                    parentMol.AddChild(templateTargetAtom);
                                }

                                ArrayList bonds = o.Bonds;

                                // connect up new added atom to the remaining external attach point.
                                if (bonds != null && bonds.Count > 0)
                                {
                                    bool added;

                                    // Each pass finds one bond linking an abbreviation atom to an
                                    // outside atom. It bonds the outside atom to the new atom with
                                    // a single bond, unless the outside atom has a leaving sgroup
                                    // parent, and destroys the old bond. Enumeration then restarts
                                    // until a pass finds none.
                                    do
                                    {
                                        added = false; // flags to false
                                        IEnumerator iEn = bonds.GetEnumerator();

                                        while (iEn.MoveNext())
                                        {
                                            Bond b = (Bond)iEn.Current;

                                            Atom intersectAtom = null;
                                            Atom outerAtom = null;

                                            if (abbrevS.Atoms.Contains(b.Atoms[0]))
                                            {
                                                if (!abbrevS.Atoms.Contains(b.Atoms[1]))
                                                {
                                                    intersectAtom = b.Atoms[0] as Atom;
                                                }
                                            }
                                            else if (abbrevS.Atoms.Contains(b.Atoms[1]))
                                            {
                                                if (!abbrevS.Atoms.Contains(b.Atoms[0]))
                                                {
                                                    intersectAtom = b.Atoms[1] as Atom;
                                                }
                                            }

                                            if (intersectAtom != null)
                                            {
                                                outerAtom = b.GetOtherAtom(intersectAtom);

                                                if (outerAtom != null)
                                                {
                                                    if (outerAtom.GetLeavingSgroupParent() == null)
                                                        CALSARIX.Draw.Chemistry.Edit.AddBond(parentMol, templateTargetAtom, outerAtom, Bond.BondTypeEnum.SINGLE);
                                                    b.Destroy();
                                                    added = true;
                                                    break;
                                                }
                                            }
                                        }

                                    } while (added);
                                }
                                o.Destroy();
                            }
                            else
                            {
                                AttachmentPointSgroup freeAttachGroup = ((Sgroup)o).GetFreeAttachGroupWithLowestNum();
                                if (freeAttachGroup != null)
                                {
                                    templateTargetAtom = freeAttachGroup.AttachmentAtom;
                                }
                            }
                        }
                        else
                        {
                            templateTargetAtom = ConvertAbbreviationIntoAtom(o as Sgroup);
                        }
                    }
                    else if (o is Atom)
                    {
                        templateTargetAtom = o as Atom;
                    }

                    // Multi-end atoms are never changed.
                    if (templateTargetAtom != null && !templateTargetAtom.MultiEndAtom)
                    {

                        if (isSprout)
                        {
                            this.abbrevDialog.Text = "Sprout " + element;
                            Atom a = new Atom(this.Editor);
                            a.Name = element;
                            a.Type = atype;
                            Point3d position = mol.GetBestSproutPosition(templateTargetAtom, bondLength);
                            // Sprouting from an abbreviation with attachment info uses its leaving
                            // atom's position, when there is one, and joins through Attach instead
                            // of a plain single bond.
                            if (o is Sgroup && ((Sgroup)o).IsAbbreviationWithAttachmentInfo())
                            {
                                AttachmentPointSgroup freeLgrp = ((Sgroup)o).GetFreeAttachGroupWithLowestNum();
                                if (freeLgrp != null && freeLgrp.LeavingAtom != null)
                                {
                                    position = new Point3d(freeLgrp.LeavingAtom.Xyz);
                                }
                            }
                            a.Xyz = position;
                            if (isotope != 0)
                            {
                                int minType = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atype);
                                SetIsotope(a, isotope, minType);
                            }
                            if (charge != 0)
                            {
                                a.SetProperty(Atom.CHARGE, charge);
                            }
                            if (radical != 0)
                            {
                                a.SetProperty(Atom.RADICAL, radical);
                            }
                            Fragment parent = (Fragment)templateTargetAtom.GetParent(Fragment.OTYPE);
                            if (parent != null)
                            {
                                parent.AddChild(a);
                            }
                            mol.AddChild(a);
                            newObjects.Add(a);
                            if (o is Sgroup && ((Sgroup)o).IsAbbreviationWithAttachmentInfo())
                            {
                                ((Sgroup)o).Attach(a, Bond.BondTypeEnum.SINGLE);
                            }
                            else
                            {
                                mol.AddBond(templateTargetAtom, a, Bond.BondTypeEnum.SINGLE);
                            }

                            // All hydrogens are shown when the text asked for a hydrogen count and
                            // the new atom's free valence equals it. For example, text parsed with
                            // hydrogen count 2 shows both hydrogens only when FreeValence returns
                            // 2.
                            if (hydrogenNum > 0 && a.FreeValence(atype) == hydrogenNum)
                            {
                                a.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                                a.HPosition = Atom.HPositionEnum.AUTO;
                            }
                            needsOldtemplate = true;
                        }
                        else
                        {
                            this.abbrevDialog.Text = "Add " + element;
                            // Relabelling removes any atom annotation and, for an atom with an
                            // R-group label, its second attachment.
                            AtomAnnotationTool.RemoveAtomAnnotation(this.TheCanvas, templateTargetAtom);
                            string rglab = templateTargetAtom.RGroupLabel;

                            if (rglab != null && rglab.Length > 0)
                            {
                                templateTargetAtom.DeleteSecondAttachment();
                            }
                            templateTargetAtom.Name = element;
                            templateTargetAtom.Type = atype;
                            newObjects.Add(templateTargetAtom);
                            if (isotope != 0)
                            {
                                int minType = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atype);
                                SetIsotope(templateTargetAtom, isotope, minType);
                            }
                            if (charge != 0)
                            {
                                templateTargetAtom.Charge = charge;
                            }
                            if (radical != 0)
                            {
                                templateTargetAtom.Radical = radical;
                            }
                            if (hydrogenNum > 0 && templateTargetAtom.FreeValence(atype) == hydrogenNum)
                            {
                                templateTargetAtom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                                templateTargetAtom.HPosition = Atom.HPositionEnum.AUTO;
                            }
                        }

                    }
                }
            }
            // check if an oldTemplate (either recreated if after an undo state or the same toTemplate if first adding) is
            // available as a fuse target, or if a toTemplate exists in the canvas, or if neither of those is true, add a new one!
            else if (AddToCanvas)
            {


                // With no click recorded yet, the renderer origin is used.
                if (objX == double.MaxValue || objY == double.MaxValue)
                {
                    MoleculeRenderer renderer = this.Editor.Renderer;

                    objX = renderer.XOriginObj;
                    objY = renderer.YOriginObj;
                }

                if (isSprout)
                {
                    this.abbrevDialog.Text = "Sprout " + element;
                    // On empty canvas, sprouting creates an anchor atom at the click point plus
                    // the element atom at the best sprout position from it, bonded in a new
                    // fragment.
                    Atom a1 = new Atom(this.Editor);
                    a1.Xyz = new Point3d(objX, objY, 0.0);
                    Atom a2 = new Atom(this.Editor);
                    a2.Name = element;
                    a2.Type = atype;
                    Point3d position = mol.GetBestSproutPosition(a1, bondLength);
                    a2.Xyz = position;
                    if (isotope != 0)
                    {
                        int minType = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atype);
                        SetIsotope(a2, isotope, minType);
                    }
                    if (charge != 0)
                    {
                        a2.Charge = charge;
                    }
                    if (radical != 0)
                    {
                        a2.Radical = radical;
                    }
                    Fragment newFrag = new Fragment();
                    mol.AddChild(newFrag);
                    newFrag.AddChild(a1);
                    newFrag.AddChild(a2);
                    mol.AddChild(a2);
                    mol.AddChild(a1);
                    mol.AddBond(a1, a2, Bond.BondTypeEnum.SINGLE);
                    newObjects.Add(a2);
                    needsOldtemplate = true;

                    if (hydrogenNum > 0 && a2.FreeValence(atype) == hydrogenNum)
                    {
                        a2.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                        a2.HPosition = Atom.HPositionEnum.AUTO;
                    }
                }
                else
                {
                    this.abbrevDialog.Text = "Add " + element;
                    Atom a1 = new Atom(this.Editor);
                    a1.Xyz = new Point3d(objX, objY, 0.0);
                    a1.Name = element;
                    a1.Type = atype;
                    if (isotope != 0)
                    {
                        int minType = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atype);
                        SetIsotope(a1, isotope, minType);
                    }
                    if (charge != 0)
                    {
                        a1.Charge = charge;
                    }
                    if (radical != 0)
                    {
                        a1.Radical = radical;
                    }
                    Fragment newFrag = new Fragment();
                    mol.AddChild(newFrag);
                    newFrag.AddChild(a1);
                    mol.AddChild(a1);
                    newObjects.Add(a1);

                    if (hydrogenNum > 0 && a1.FreeValence(atype) == hydrogenNum)
                    {
                        a1.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                        a1.HPosition = Atom.HPositionEnum.AUTO;
                    }
                }
            }
            this.Editor.Renderer.Refresh();
            if (this.Editor != null)
            {
                this.Editor.EndUndoBlock();
            }

            // Marks the preview as committed for the next HandleUndo.
            molHasBeenAdded = true;
            mol.FindRings();
            mol.MakeRingsAromatic();
            MoleculeRenderer r = this.Editor.Renderer;

            this.Editor.Renderer.Refresh();
            if (r.Preferences.SelectLastDrawnItems)
            {
                // When sprouting, the old targets are unselected so only the new atoms end up
                // selected.
                if (needsOldtemplate)
                {
                    if (selectedAtomsAndAbbreviations != null && selectedAtomsAndAbbreviations.Count > 0)
                    {
                        foreach (Node n in selectedAtomsAndAbbreviations)
                        {
                            this.Editor.UnselectObject(n);
                        }
                    }
                }
                for (int j = 0, max = newObjects.Count; j < max; j++)
                {
                    ChemObject o = (ChemObject)newObjects[j];
                    this.Editor.SelectObject(o);
                }
                this.Editor.Renderer.Refresh();
            }
        }

        public virtual void InitTemplateStore()
        {
            if (templateStore == null)
            {
                // The store is fetched once from the editor and reused afterwards, which keeps its
                // iteration position between calls.
                templateStore = this.Editor.TemplateStore;
            }
        }

        // calculates a vector of selected atoms in the order in
        // which the atoms have been rendered.
        public static ArrayList GetSelectedAtoms(Canvas canvas)
        {
            // declarations
            ArrayList atoms = canvas.CanvasObjects;
            // Returns selected rendered atoms in canvas object order. Unlike
            // GetVectorOfSelectedAtomsAndAbbreviations, it does not check for duplicates.
            var newAtoms = new ArrayList(10);

            // code
            for (int i = 0, max = atoms.Count; i < max; i++)
            {
                CanvasObject o = (CanvasObject)atoms[i];
                Atom a = o.GetRenderedAtom();
                if (a != null && o.Selected)
                {
                    newAtoms.Add(a);
                }
            }
            return newAtoms;
        }

        private void CreateOrUpdateAtom()
        {
            // Applies currentstring to the hovered atom or abbreviation: as an element, as a
            // template abbreviation, or as a new plain abbreviation label. Without a hovered
            // target it does the same at currentPos.
            MoleculeRenderer renderer = (MoleculeRenderer)this.TheCanvas;
            Atom createdOrChangedAtom = null;

            string typedText = this.currentstring;

            // Charge and radical are parsed afresh from the typed text for each in-place edit.
            charge = 0;
            radical = 0;

            // After deleting every typed character the target becomes carbon.
            if (typedText.Length == 0)
            {
                typedText = "C";
            }
            bool isPriorityTemplate = false;

            if ((this.Editor.TemplatesExceptional != null) && (IsPriorityTemplateString(typedText)))
            {
                isPriorityTemplate = true;
            }

            Sgroup sgroup = null;
            if (currentatom != null || pickedAbbrev != null)
            {
                // The text is compared with the atom's displayed label, including hydrogens,
                // charge and radical and ignoring case, or exactly with the abbreviation's text.
                // An unchanged label does nothing.
                if ((currentatom != null && GetAtomSymbol(currentatom).ToUpper().Equals(typedText.ToUpper()))
                    || (pickedAbbrev != null && pickedAbbrev.Text.Equals(typedText)))
                {
                    return;
                }

                // Priority strings skip the element attempt. If the text is not accepted as an
                // element, a template with that name is tried.
                if (isPriorityTemplate || !UpdateAtom(currentatom, typedText))
                {
                    sgroup = UpdateToAbbrev(currentatom, typedText);

                    // A template sgroup that would show expanded is destroyed in a reopened undo
                    // block, leaving its atoms as plain structure.
                    if (sgroup != null && sgroup.ExpandedFlag)
                    {
                        this.Editor.ReOpenUndoBlock("House keeping: Removing abbrevation");
                        sgroup.Destroy();
                        sgroup = null;
                        this.Editor.EndUndoBlock();
                    }
                    else if (sgroup == null)
                    {
                        // With no template, a priority string still falls back to an element, and
                        // any other text becomes a new contracted abbreviation with that label.
                        if (isPriorityTemplate)
                        {
                            UpdateAtom(currentatom, typedText);
                            createdOrChangedAtom = currentatom;
                        }
                        else
                        {
                            sgroup = CreateAbbrev(currentatom, typedText);
                        }
                    }
                }
                else
                {
                    createdOrChangedAtom = currentatom;
                }
            }

            else
            {
                if (isPriorityTemplate)
                {
                    createdOrChangedAtom = null;
                }
                else
                {
                    // At empty space the order is the same: atom first, then template, then a new
                    // abbreviation, with priority strings trying the template first.
                    createdOrChangedAtom = AddAtom(renderer, currentPos, typedText);
                }

                if (createdOrChangedAtom == null)
                {
                    sgroup = AddAbbrev(currentPos, typedText);

                    if (sgroup != null && sgroup.ExpandedFlag)
                    {
                        this.Editor.ReOpenUndoBlock("House keeping: Removing abbrevation");
                        sgroup.Destroy();
                        sgroup = null;
                        this.Editor.EndUndoBlock();

                    }
                    else if (sgroup == null)
                    {
                        if (isPriorityTemplate)
                        {
                            createdOrChangedAtom = AddAtom(renderer, currentPos, typedText);
                        }
                        else
                        {
                            sgroup = CreateAbbrev(currentPos, typedText);
                        }
                    }
                }
            }
            // Ring perception and aromaticity run after every in-place change.
            this.Editor.Molecule.FindRings();
            this.Editor.Molecule.MakeRingsAromatic();
            this.Editor.Renderer.Refresh();
        }

        private Sgroup AddAbbrev(Point3d pos, String text)
        {
            this.InitTemplateStore();
            // AddTemplate returns null when no template of that name exists.
            Molecule template = this.templateStore.FindTemplateInTree(text, true, true, false);

            return AddTemplate(template, pos, null);
        }

        private String GetAtomSymbol(Atom atom)
        {
            return GetAtomSymbol(atom, true);
        }

        /// <summary>
        /// Rebuilds the label a user would type for the atom, so CreateOrUpdateAtom can spot
        /// unchanged text. For example, if CalcMass gives 12 and the stored isotope is 1, the
        /// prefix is "13". An isotope of 100 or 200 uses CalcMass alone.
        /// </summary>
        private String GetAtomSymbol(Atom atom, bool includeHydrogens)
        {
            String label;
            String atyped = atom.Name;
            if (atom.AtomNameList != null)
            {
                // Atoms with a name list use the list label instead of the name.
                atyped = atom.AtomListLabel;
            }
            if (atom.Isotope != 0)
            {
                int isot = atom.Isotope;

                int theValue;

                if (isot == 100 || isot == 200)
                {
                    theValue = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atom.Type);

                    label = theValue.ToString();
                }
                else
                {
                    theValue = isot + this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atom.Type);

                    label = theValue.ToString();
                }

                label += atyped;
            }
            else
            {
                label = atyped;
            }
            if (includeHydrogens)
            {
                // Hydrogens are written as "H" with a count above one, as in "NH2", and only when
                // NeedsHydrogenLabel agrees.
                int hcount = atom.ImplicitHydrogenCount;
                if (hcount > 0 && NeedsHydrogenLabel(atom))
                {
                    label += "H";
                    if (hcount > 1)
                    {
                        label = label + hcount;
                    }
                }
            }
            if (atom.Charge != 0)
            {
                // The charge magnitude is written only above one, then the sign. For example, -2
                // gives "2-" and +1 gives "+".
                if ((atom.Charge > 1) || (atom.Charge < -1))
                {
                    label = label + Math.Abs(atom.Charge);
                }
                if (atom.Charge > 0)
                {
                    label += "+";
                }
                else
                {
                    label += "-";
                }
            }
            if (atom.Radical != 0)
            {
                int rad;
                // In Ixlarix mode radical values 1 and 3 add "2." and value 2 adds "1.". Otherwise
                // 1 adds ":", 2 adds ".", 3 adds "^^" and other values add ":".
                if (this.Editor.Renderer.Mode == Preferences.ApplicationMode.Ixlarix)
                {
                    rad = atom.Radical;

                    switch (rad)
                    {
                        case 1:
                        case 3:
                            label = label + "2.";
                            break;
                        case 2:
                            label = label + "1.";
                            break;
                        default:
                            label = (label + String.Empty) + (radical - 1) + ".";
                            break;
                    }
                }
                else
                {
                    rad = atom.Radical;

                    switch (rad)
                    {
                        case 1:
                            label = label + ":";
                            break;
                        case 2:
                            label = label + ".";
                            break;
                        case 3:
                            label = label + "^^";
                            break;
                        default:
                            label = label + ":";
                            break;
                    }
                }
            }
            return label;
        }

        /// <summary>
        /// Decides whether an atom's label shows its hydrogens. An explicit hydrogen count always
        /// does. The atom's own display setting comes next, then the renderer preference when the
        /// atom's setting is OFF.
        /// </summary>
        private bool NeedsHydrogenLabel(Atom a)
        {
            //implicit H count rules
            if (a.HydrogenCount != 0)
            {
                return true;
            }
            //unspecified h count rules.
            if (a.DisplayHydrogens != Atom.HDisplayEnum.OFF)
            {
                if	//even if zero implicit h count, we forcibly display H
                    (a.DisplayHydrogens == Atom.HDisplayEnum.ALL ||
                    //no implicit h,but this is a hetero atom and all heteroatom should be displayed with H
                    ((a.DisplayHydrogens == Atom.HDisplayEnum.HETERO ||
                    a.DisplayHydrogens == Atom.HDisplayEnum.HETEROTERMINAL)
                    && a.Type != PTable.C) ||
                    //no implicit h, hetero and terminal atom should be displayed
                    (a.DisplayHydrogens == Atom.HDisplayEnum.HETEROTERMINAL &&
                    a.BondCount < 2))
                {
                    return true;
                }
            }
            else //following preference if actually unspecified.
            {
                // Bit 1 of the preference shows hydrogens on non-carbon atoms, and bit 2 on atoms
                // with fewer than two bonds. A preference of All shows them on every atom.
                if (this.Editor.Renderer.prefs.HydrogenDisplayMode != Preferences.HydrogenDisplayMode.Off)
                {
                    if (this.Editor.Renderer.prefs.HydrogenDisplayMode == Preferences.HydrogenDisplayMode.All
                        //no implicit h,but this is a hetero atom and all heteroatom should be displayed with H
                        || (((int)this.Editor.Renderer.prefs.HydrogenDisplayMode &
                        1) == 1
                        && a.Type != PTable.C
                        ) ||
                        //no implicit h, hetero and terminal atom should be displayed
                        (((int)this.Editor.Renderer.prefs.HydrogenDisplayMode &
                        2) == 2 &&
                        a.BondCount < 2))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Wraps the atom and all its bonds in a new contracted SUP sgroup labelled with the typed
        /// text, in one undo block. A picked abbreviation is first replaced by a plain atom. The
        /// sgroup number is one past the current count, and fragments are perceived again
        /// afterwards.
        /// </summary>
        private Sgroup CreateAbbrev(Atom atom, String text)
        {
            ArrayList sgroups = this.Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);
            int sgroupNum = 1;
            if (sgroups != null)
            {
                sgroupNum = sgroups.Count + 1;
            }
            Sgroup template = new Sgroup(sgroupNum);

            string name = "add new abbreviation";
            this.Editor.BeginUndoBlock(name);
            this.Editor.Molecule.AddChild(template);
            template.Type = "SUP";
            template.Text = text;
            template.ExpandedFlag = false;

            if (pickedAbbrev != null)
            {
                atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
                pickedAbbrev = null;
            }
            template.AddChild(atom);
            atom.AgeUp();
            ArrayList bonds = atom.Bonds;
            if (bonds != null)
            {
                foreach (Bond bond in bonds)
                {
                    template.AddChild(bond);
                    bond.AgeUp();
                }
            }
            Fragment.PerceiveFragments(this.Editor.Molecule);
            this.Editor.EndUndoBlock();
            return template;
        }

        /// <summary>
        /// Creates a carbon atom at pos and wraps it in a new contracted SUP sgroup with the typed
        /// text, all in one undo block.
        /// </summary>
        private Sgroup CreateAbbrev(Point3d pos, String text)
        {
            string name = "add new abbreviation";
            this.Editor.BeginUndoBlock(name);

            Atom atom = Atom.AddAtom(this.Editor.Molecule, null, pos);
            atom.Type = PTable.C;

            ArrayList sgroups = this.Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);
            int sgroupNum = 1;
            if (sgroups != null)
            {
                sgroupNum = sgroups.Count + 1;
            }
            Sgroup template = new Sgroup(sgroupNum);

            this.Editor.Molecule.AddChild(template);
            template.Type = "SUP";
            template.Text = text;
            template.ExpandedFlag = false;
            template.AddChild(atom);

            Fragment.PerceiveFragments(this.Editor.Molecule);
            this.Editor.EndUndoBlock();

            return template;
        }

        /// <summary>
        /// Tries to set the typed symbol on the atom, or on a plain atom replacing the picked
        /// abbreviation. It returns true when the text was applied as an element or as an atom
        /// list. Type 270 is treated as unknown.
        /// </summary>
        private bool UpdateAtom(Atom atom, String symbol)
        {
            if (symbol.Length <= 0)
            {
                return false;
            }

            // return true if we can add atom...it is possible that the text doesn't look like an atom, and has charge notation
            int atomType = InterpreteAtomProperties(symbol);

            if (atomType < 0)
            {
                atomType = this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(symbol);
            }

            if (atomType == 270)
            {
                atomType = -1;
            }

            if (atomType >= 0)
            {
                // A requested hydrogen count must equal the free valence the new type would have.
                // For an atom, its stored charge, radical and valence are removed while the free
                // valence is computed and then put back. For an abbreviation, its bond count is
                // taken from the table valence.
                if (hydrogenNum >= 0)
                {
                    int hydrogen = 0;
                    if (atom != null)
                    {
                        int storedCharge = atom.Charge;
                        int storedRadical = atom.Radical;
                        int storedValence = atom.Valence;

                        atom.RemoveProperty(Atom.CHARGE);
                        atom.RemoveProperty(Atom.RADICAL);
                        atom.RemoveProperty(Atom.VALENCE);

                        hydrogen = atom.FreeValence(atomType);

                        atom.Charge = storedCharge;
                        atom.Radical = storedRadical;
                        atom.Valence = storedValence;

                    }
                    else if (pickedAbbrev != null)
                    {
                        int flg = 0;
                        hydrogen = PTable.Valence(atomType, 0, 0, pickedAbbrev.BondCount, 0, ref flg);
                        hydrogen -= pickedAbbrev.BondCount;
                    }

                    if (hydrogen != hydrogenNum)
                    {
                        return false;
                    }
                }

                // An isotope outside the type's table minimum and maximum rejects the text.
                if (isotope != 0)
                {
                    int minType = this.Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMin(atomType);
                    int maxType = this.Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMax(atomType);

                    if (isotope < minType || isotope > maxType)
                    {
                        return false;
                    }
                }

                if (charge != 0)
                {
                    // Positive charges are capped at the type number or 15, whichever is lower,
                    // and negative charges at -15. For example, type 8 with charge 9 is rejected.
                    int maxType = atomType < 15 ? atomType : 15;
                    if (charge > maxType || charge < -15)
                    {
                        return false;
                    }
                }

                string name = "change atom type";
                this.Editor.BeginUndoBlock(name);

                if (pickedAbbrev != null)
                {
                    atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
                    pickedAbbrev = null;
                }

                string rglab = atom.RGroupLabel;

                if (rglab != null && rglab.Length > 0)
                {
                    atom.DeleteSecondAttachment();
                }

                // The stored name is the table's symbol for the type, not the raw typed text. Any
                // atom-list data is removed.
                symbol = this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(atomType);
                atom.SetProperty(Atom.NAME, symbol);
                atom.SetProperty(Atom.TYPE, atomType);

                atom.RemoveProperty(Atom.ATOMLISTLOGIC);
                atom.RemoveProperty(Atom.ATOMNAMELIST);

                if (isotope != 0)
                {
                    int minType = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atomType);
                    SetIsotope(atom, isotope, minType);
                }
                else
                {
                    atom.Isotope = 0;
                }

                // Charge and radical are always written, so typing a bare symbol clears an old
                // charge; CreateOrUpdateAtom resets both before parsing.
                atom.Charge = charge;
                atom.Radical = radical;

                // A requested hydrogen count turns on display of all hydrogens.
                if (hydrogenNum >= 0)
                {
                    atom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                    atom.HPosition = Atom.HPositionEnum.AUTO;
                }

                this.Editor.EndUndoBlock();
                this.Editor.Renderer.ValidateFoundationObject(atom);

                //Very expensive operation.
                ICollection exceeded = this.Editor.GetExceededValenceAtoms(atom);

                // Contents are updated before the valence change so it works on the current
                // drawing.
                TheCanvas.UpdateContents();

                if (exceeded != null && exceeded.Count > 0)
                {
                    this.Editor.DoValenceChange(exceeded);
                }
            }
            else
            {
                // supports "not [O|C|N|S]" - whatever text proceeds the brackets as "not"
                // and anything inside the brackets as listable goodies...
                symbol = symbol.Trim();

                bool notLogic = false;

                // Atom-list syntax is an optional uppercase NOT followed by symbols in square
                // brackets separated by commas, for example "NOT [O,N]". Unknown symbols are
                // dropped, and a list with no known symbols rejects the text.
                if (symbol.StartsWith("NOT"))
                {
                    notLogic = true;
                    symbol = symbol.Substring(3).Trim();
                }
                if (symbol.StartsWith("[") && symbol.EndsWith("]"))
                {
                    symbol = symbol.Substring(1, symbol.Length - 2);
                    string[] parts = symbol.Split(new char[] { ',' });
                    ArrayList possAtoms = new ArrayList();
                    foreach (string part in parts)
                    {
                        string newType = part.Trim();
                        int intType = this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(newType);
                        if (intType > 0)
                        {
                            newType = this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(intType);
                            possAtoms.Add(newType);
                        }
                    }
                    if (possAtoms.Count > 0)
                    {
                        string name = "change atom type";
                        this.Editor.BeginUndoBlock(name);

                        if (pickedAbbrev != null)
                        {
                            atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
                            pickedAbbrev = null;
                        }
                        string rgroupLabel = atom.RGroupLabel;

                        if (rgroupLabel != null && rgroupLabel.Length > 0)
                        {
                            atom.DeleteSecondAttachment();
                        }

                        atom.SetProperty(Atom.ATOMLISTLOGIC, notLogic);
                        atom.SetProperty(Atom.ATOMNAMELIST, possAtoms);
                        // The atom becomes a list atom named "L", with the NOT flag kept in
                        // ATOMLISTLOGIC.
                        atom.SetProperty(Atom.NAME, "L");

                        this.Editor.EndUndoBlock();
                        this.Editor.Renderer.ValidateFoundationObject(atom);

                        symbol = atom.AtomListLabel;
                    }
                    else
                    {
                        symbol = null;
                    }
                }
                else
                {
                    symbol = null;
                }
            }
            return symbol != null;
        }

        /// <summary>
        /// Parses decorated atom text and returns its type, or -1 for plain or unrecognised text.
        /// It resets isotope, atom name and hydrogen count (to -1) before writing them.
        /// </summary>
        private int InterpreteAtomProperties(String symbol)
        {
            int returnInt = -1;

            char c = symbol[0];
            int i = 0;
            isotope = 0;
            atomNam = String.Empty;
            hydrogenNum = -1;
            if (Char.IsDigit(c))
            {
                if (symbol.Length > i)
                {
                    i = HandleIsotope(symbol, 0);
                }
                if (symbol.Length > i)
                {
                    i = HandleAtomName(symbol, i);
                }
                // Isotope-prefixed text followed by H clears the parsed isotope and name, so that
                // form gets no type here.
                if (symbol.Length > i && (symbol[i] == 'H' || symbol[i] == 'h'))
                {
                    isotope = 0;
                    atomNam = String.Empty;
                }
            }
            else
            {
                i = HandleAtomName(symbol, 0);
                // After a name, H alone means one hydrogen and H followed by digits gives that
                // count. For example, if the name ends at position 1 in "OH2", the count is 2 and
                // the type of the parsed name is returned. Any other following character clears
                // the name.
                if (atomNam.Length > 0 && symbol.Length >= (i + 1))
                {
                    // containing hydrogen num?
                    if (symbol[i] == 'H' || symbol[i] == 'h')
                    {
                        if (symbol.Length == (i + 1))
                        {
                            hydrogenNum = 1;
                            returnInt = this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(atomNam);
                        }
                        else if (IsInteger(symbol.Substring(i + 1)))
                        {
                            int possHydrogenCount = int.Parse(symbol.Substring(i + 1));
                            if (possHydrogenCount >= 0)
                            {
                                hydrogenNum = possHydrogenCount;
                                returnInt = this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(atomNam);
                            }
                        }
                    }
                    else
                    {
                        atomNam = String.Empty;
                    }

                }
            }

            // Charge and radical are parsed only when no hydrogen count was given and a name
            // remains. A type is returned only if the text is longer than the name and carries
            // isotope, charge or radical notation.
            if (hydrogenNum < 0 && atomNam.Length > 0)
            {
                if (symbol.Length > i)
                {
                    i = HandleRadical(symbol, i);
                }
                if (symbol.Length > i)
                {
                    i = HandleCharge(symbol, i);
                }
                if (symbol.Length > i)
                {
                    i = HandleRadical(symbol, i);
                }
                if ((symbol.Length != atomNam.Length))
                {
                    if (isotope != 0 || charge != 0 || radical != 0)
                    {
                        returnInt = this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(atomNam);
                    }
                }
            }
            return returnInt;

        }

        /// <summary>
        /// True only when the whole string is digits, so an empty string or a sign fails.
        /// </summary>
        public static bool IsInteger(string theValue)
        {
            Match m = _isNumber.Match(theValue);

            if (m.Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Places the named template at the atom or picked abbreviation. It returns null when no
        /// template has that name.
        /// </summary>
        private Sgroup UpdateToAbbrev(Atom atom, String text)
        {
            this.InitTemplateStore();
            Molecule template = this.templateStore.FindTemplateInTree(text, true, true, false);
            return AddTemplate(template, null, atom);
        }

        /// <summary>
        /// Same as the five-argument form, except that the display mode comes from the caller,
        /// sprouting does not change the atom count, the reused sgroup is always added to
        /// canvasMol, and a new sgroup's id goes into newObject for hover tracking.
        /// </summary>
        public virtual Sgroup CreateSGroup(Molecule template, Molecule canvasMol, Atom targetAtom, ArrayList newAtoms, Molecule origTemplate, bool isExpanded)
        {
            Sgroup sgroup = null;

            if (template != null)
            {
                ArrayList oldSgroup = template.GetChildrenOfType(Sgroup.OTYPE);

                if (oldSgroup != null)
                {
                    foreach (Sgroup abbrev in oldSgroup)
                    {
                        if (abbrev.Type == "SUP")
                        {
                            int numAtoms = template.AtomCount;
                            if (abbrev.AtomCount >= numAtoms)
                            {
                                abbrev.ExpandedFlag = isExpanded;
                                canvasMol.AddChild(abbrev);
                                if ((origTemplate.Name != null) && origTemplate.Name.Length > 0)
                                {
                                    abbrev.Text = origTemplate.Name;
                                }
                                return abbrev;
                            }
                        }
                    }
                }

                ArrayList oldSgroups = canvasMol.GetChildrenOfType(Sgroup.OTYPE);
                int sgroupNum = 1;

                if (oldSgroups != null)
                {
                    sgroupNum = oldSgroups.Count + 1;
                }
                sgroup = new Sgroup(sgroupNum);
                newObject = sgroup.Id;

                canvasMol.AddChild(sgroup);

                sgroup.Type = "SUP"; // type superatom
                string sgroupName = origTemplate.GetStringProperty(Molecule.NAME);
                int ii = sgroupName.IndexOf('.');
                if (ii >= 0)
                {
                    sgroupName = sgroupName.Substring(0, ii);
                }
                sgroup.Text = sgroupName; // display as "CBZ"!

                sgroup.ExpandedFlag = isExpanded;

                ArrayList children = template.GetChildrenOfType(Atom.OTYPE);

                if (children != null)
                {
                    for (int i = 0; i < children.Count; i++)
                    {
                        Atom a = (Atom)children[i];
                        if (newAtoms == null || !newAtoms.Contains(a))
                        {
                            sgroup.AddChild(a);
                        }

                        ArrayList bonds = a.GetParentsOfType(Bond.OTYPE);
                        if (bonds != null)
                        {
                            for (int j = 0; j < bonds.Count; j++)
                            {
                                Bond b = (Bond)bonds[j];
                                Atom other = b.GetOtherAtom(a);
                                if (!other.HasParent(template) || (newAtoms != null) && newAtoms.Contains(other))
                                {
                                    if (!sgroup.HasChild(b))
                                    {
                                        sgroup.AddChild(b);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return sgroup;
        }

        /// <summary>
        /// Adds a template copy at a point, or at an atom or picked abbreviation, as one undo
        /// block, and returns its superatom sgroup. Null, empty, reaction and R-group templates
        /// return null.
        /// </summary>
        public Sgroup AddTemplate(Molecule template, Point3d pos, Atom atom)
        {
            if (template == null || template.AtomCount <= 0 || template.IsReaction() || template.HasRgroup())
            {
                return null;
            }
            Molecule mol = this.Editor.Molecule;

            template = template.Copy;
            double scale = this.Editor.Renderer.Preferences.StandardBondLength;

            // The template is scaled to the drawing's mode bond length when the molecule has
            // bonds, and to the preferred standard length otherwise.
            if (mol.BondCount > 0)
            {
                // Amount to scale: The ratio of standard bond length to mode bond length
                scale = mol.ModeBondLength;
            }
            template.ScaleModeBondLengthTo(scale);

            Node h = template.GetChild(HighlightInfo.OTYPE);
            if (h != null)
            {
                h.Destroy();
            }
            string name = "add template";
            this.Editor.BeginUndoBlock(name);
            Molecule newObject = null;

            if (pos != null)
            {
                double x = pos.x;
                double y = pos.y;
                // A position left at the double.MaxValue sentinel is replaced by the renderer
                // origin.
                if (x == double.MaxValue || y == double.MaxValue)
                {
                    Canvas r = this.Editor.Renderer;

                    x = r.XOriginObj;
                    y = r.YOriginObj;
                }
                newObject = TemplateSupport.AddTemplateToMolecule(mol, template, x, y);
            }
            else
                if (atom != null || pickedAbbrev != null)
            {
                if (atom != null)
                {
                    newObject = TemplateSupport.CreateTemplateAtAtom(mol, template, atom);
                }
                else if (pickedAbbrev != null)
                {
                    Atom a = ConvertAbbreviationIntoAtom(pickedAbbrev);
                    newObject = TemplateSupport.CreateTemplateAtAtom(mol, template, a);
                    pickedAbbrev = null;
                }
                newObject = mol.AddMolecule(newObject);
            }

            // In-place edits take their display mode straight from the preference, not from the
            // dialog's isExpanded.
            bool expanded = this.Editor.Renderer.Preferences.TypeInAbbreviationInitialDisplay != Preferences.AbbreviationDisplayMode.Abbreviated;

            Sgroup sgroup = CreateSGroup(newObject, mol, atom, null, template, expanded);
            FinalizeMoleculeAddition(newObject, sgroup, atom);
            if (newObject != null)
            {
                newObject.RemoveAllChildren();
                newObject.Destroy();

                newObject = null;
            }

            if (sgroup != null)
            {
                ArrayList atomTargets = (sgroup).GetChildrenOfType(Atom.OTYPE);

                if (atomTargets != null && atomTargets.Count > 0)
                {
                    Atom a = (Atom)atomTargets[0];

                    if (a != null)
                    {
                        newObject = (Fragment)a.GetParent(Fragment.OTYPE);

                        if (newObject != null)
                        {
                            newObject.AddChild(sgroup);
                        }
                    }
                }
            }

            this.Editor.EndUndoBlock();

            return sgroup;
        }

        // if there are selections, this is at the focus of any selection, otherwise it is
        // at the canvas focus
        private Atom AddAtom(MoleculeRenderer renderer, Point3d position, String symbol)
        {
            // Places a new atom at position from the typed symbol, or returns null when the text
            // is not a valid atom or atom list. That null lets CreateOrUpdateAtom fall back to an
            // abbreviation. The symbol "L" skips the table lookup.
            if (symbol.Length <= 0) return null;
            int atomType = InterpreteAtomProperties(symbol);

            if (atomType < 0 && !("L".Equals(symbol)))
            {
                atomType = this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(symbol);
            }

            Atom a = null;
            if (atomType >= 0)
            {
                int den = 0;
                // With a requested hydrogen count, the table valence of the bare type, with no
                // charge, radical or bonds, must equal that count.
                if (hydrogenNum >= 0)
                {
                    if (PTable.Valence(atomType, 0, 0, 0, 0, ref den) != hydrogenNum)
                    {
                        return null;
                    }
                }
                if (isotope != 0)
                {
                    int minType = this.Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMin(atomType);
                    int maxType = this.Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMax(atomType);

                    if (isotope < minType || isotope > maxType)
                    {
                        return null;
                    }
                }

                // Uses the same charge bounds as UpdateAtom: up to the type number or 15, and down
                // to -15.
                if (charge != 0)
                {
                    int maxType = atomType < 15 ? atomType : 15;
                    if (charge > maxType || charge < -15)
                    {
                        return null;
                    }
                }

                string name = "insert atom";
                this.Editor.BeginUndoBlock(name);
                // The atom is created with the table symbol and type, then the parsed isotope,
                // charge and radical, all in one "insert atom" undo block.
                Atom finalAtom = a = Atom.AddAtom(this.Editor.Molecule, null, position);

                a.SetProperty(Atom.NAME, this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(atomType));
                a.SetProperty(Atom.TYPE, atomType);

                if (isotope != 0)
                {
                    int minType = this.Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atomType);
                    SetIsotope(a, isotope, minType);
                }
                if (charge != 0)
                {
                    a.Charge = charge;
                }
                if (radical != 0)
                {
                    a.Radical = radical;
                }
                if (hydrogenNum >= 0)
                {
                    a.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                    a.HPosition = Atom.HPositionEnum.AUTO;
                }

                renderer.ValidateFoundationObject(finalAtom);
                this.Editor.EndUndoBlock();
                //Very expensive operation.
                ICollection exceeded = this.Editor.GetExceededValenceAtoms(finalAtom);

                // Contents are updated before atoms over their valence are handed to the editor's
                // valence change.
                TheCanvas.UpdateContents();

                if (exceeded != null && exceeded.Count > 0)
                {
                    this.Editor.DoValenceChange(exceeded);
                }
            }
            else
            {
                // supports "not [O|C|N|S]" - whatever text proceeds the brackets as "not"
                // and anything inside the brackets as listable goodies...
                symbol = symbol.Trim();

                bool notLogic = false;

                if (symbol.StartsWith("NOT"))
                {
                    notLogic = true;
                    symbol = symbol.Substring(3).Trim();
                }
                // The atom-list syntax here matches UpdateAtom's and produces a new list atom
                // named "L".
                if (symbol.StartsWith("[") && symbol.EndsWith("]"))
                {
                    symbol = symbol.Substring(1, symbol.Length - 2);
                    string[] parts = symbol.Split(new char[] { ',' });
                    ArrayList possAtoms = new ArrayList();
                    foreach (string part in parts)
                    {
                        string newType = part.Trim();
                        int intType = this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(newType);
                        if (intType > 0)
                        {
                            newType = this.Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(intType);
                            possAtoms.Add(newType);
                        }
                    }
                    if (possAtoms.Count > 0)
                    {
                        string name = "insert atom";
                        this.Editor.BeginUndoBlock(name);
                        a = Atom.AddAtom(this.Editor.Molecule, null, position);

                        a.SetProperty(Atom.ATOMLISTLOGIC, notLogic);
                        a.SetProperty(Atom.ATOMNAMELIST, possAtoms);
                        a.SetProperty(Atom.NAME, "L");
                        renderer.ValidateFoundationObject(a);
                        this.Editor.EndUndoBlock();
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            return a;
        }
        #endregion
    }
}
