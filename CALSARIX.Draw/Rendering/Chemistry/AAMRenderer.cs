/*
 * Builds the atom-atom mapping labels for atoms. ShouldRender decides for each atom from the
 * display mode preference, and GetCanvasObjects builds a text object showing the mapping number
 * between dots, placed in the emptiest spot near the atom. In reaction-center mode, the mapping
 * numbers found on reacting bonds are collected from the molecule of the first atom that needs
 * them and cached in mappingAtoms. PreRenderHook drops that cache so that the next pass collects a
 * fresh set; without it, numbers from an earlier pass would be reused.
 */
using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering.Chemistry;
using CALSARIX.Draw.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace CALSARIX.Draw.Rendering.Chemistry
{
  /// <summary>
  /// Responsible for rendering Atom-Atom Mapping (AAM) labels.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  class AAMRenderer : ObjectRenderer
  {
    /// <summary>
    /// Boxed int mapping numbers of reaction-center atoms, or null until a pass first needs them;
    /// one cache serves every atom checked during the pass.
    /// </summary>
    protected ArrayList mappingAtoms;
    public const string ATOM_RENDER_TAG_AAM = "atom_render_aam";

    public AAMRenderer() : base(Atom.OTYPE)
    {
      mappingAtoms = null;
    }

    public override bool ShouldRender(Node node)
    {
      bool shouldRender = false;

      AtomAtomMappingDisplayMode displayFlag = prefs.AtomAtomDisplayMode;


      if (displayFlag != AtomAtomMappingDisplayMode.Off)
      {

        Atom atom = node as Atom;

        if ((atom != null) && (!atom.Ring_Atom) && (!Sgroup.ObjectInContractedAbbrev(atom, prefs.DisplaySulfurInCysSequence)))
        {
          shouldRender = atom.HasProperty(Atom.ATOMATOMMAPPINGNUMBER);

          // In reaction-center mode, an atom with a mapping number is shown only if its number
          // appears on a reacting bond, and a number of 0 is never shown.
          if (shouldRender && (displayFlag == AtomAtomMappingDisplayMode.SolelyAtReactionCenter))
          {
            shouldRender = false;
            if (mappingAtoms == null)
            {
              mappingAtoms = CollectReactionCenterAtoms(atom.Molecule);
            }
            if (mappingAtoms != null)
            {
              int mappingNumber = atom.AtomAtomMappingNumber;
              if (mappingNumber != 0)
                shouldRender = mappingAtoms.Contains(mappingNumber);
            }
          }
        }
        // Atoms inside a sequence shown in sequence view get no label, overriding the decision
        // above; this is checked only when the mode is not Off.
        if ((atom != null) && (atom.GetSequenceParent() != null) && prefs.ShowSequenceView && (!prefs.TemporaryTurnOffSequenceView))
        {
          return false;
        }
      }

      return shouldRender;
    }

    /// <summary>
    /// This function renders all tagged Atom-Atom Map text.
    /// </summary>
    /// <param name="font_height"> in points. </param>
    private CanvasText DrawAtomNumOrMap(Atom a, Color drawColor, string atomNum, double font_height)
    {
      // The label is three quarters of the atom label size, so a 10-point setting gives 7.5
      // points.
      font_height *= 0.75;
      BoundingBox box = new BoundingBox();
      CanvasText canvasText = molRenderer.GetText(a, this, a.Xyz.x, a.Xyz.y, (float)font_height, atomNum, MoleculeRenderer.CENTER_JUSTIFY_LABEL, drawColor, box);
      // The text is hidden while the best location is searched and made visible again before it is
      // moved from the atom's position to that location.
      canvasText.Visible = false;
      Point3d mostEmptySpace = molRenderer.FindBestLocationForBoxNearAtom(a, canvasText.Width, canvasText.Height, molRenderer.Preferences.StandardBondLength);
      canvasText.Visible = true;
      canvasText.Translate(mostEmptySpace.x - a.Xyz.x, mostEmptySpace.y - a.Xyz.y);
      canvasText.AddTag(ATOM_RENDER_TAG_AAM);
      box.IncorporateBoundingBox(canvasText.Points[0], canvasText.Points[2]);
      return canvasText;
    }

    /// <summary>
    /// This function returns a list of objects to be drawn on the canvas.  These objects may contain or be children of other canvas objects.
    /// </summary>
    public override List<CanvasObject> GetCanvasObjects(Node node)
    {
      List<CanvasObject> obs = new List<CanvasObject>();
      Atom atom = (Atom)node;
      molRenderer.ValidateFoundationObject(atom);
      ArrayList bonds = atom.Bonds;
      if (bonds != null)
      {
        foreach (Bond b in bonds)
          molRenderer.ValidateFoundationObject(b);
      }
      // Color precedence: the atom's pen color, else the foreground preference; a highlight parent
      // overrides it with its own color or the highlight preference; attachment points are always
      // red.
      Color drawColor = atom.PenColor;
      if (drawColor == Color.Empty)
      {
        drawColor = molRenderer.prefs.ForeColor;
      }
      HighlightInfo hinf = node.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
      if (hinf != null)
      {
        Color overrideColor = hinf.HighlightColor;
        if (overrideColor == Color.Empty)
        {
          overrideColor = prefs.HighlightColor;
        }
        if (overrideColor != Color.Empty)
        {
          drawColor = overrideColor;
        }
      }
      if (atom.AttachmentPoint)
      {
        drawColor = Color.Red;
      }

      int font_points = prefs.AtomLabelFontSize * 10;
      FontFamily font_family = prefs.ChemLabelFont.FontFamily;
      atom.GetFontFamilyAndSize(ref font_family, ref font_points);
      double chem_font_height = prefs.AtomLabelFontSize;

      int aam = atom.AtomAtomMappingNumber;
      // Only positive mapping numbers get a label; for example, mapping 5 renders as ".5.".
      if (aam > 0)
      {
        string atomMapping = ".".ToString() + aam.ToString() + ".";
        CanvasText cTmap = DrawAtomNumOrMap(atom, drawColor, atomMapping, chem_font_height);
        if (cTmap != null)
          obs.Add(cTmap);
      }

      return obs;
    }

    public override void PreRenderHook()
    {
      base.PreRenderHook();
      if (mappingAtoms != null)
        mappingAtoms.Clear();
      mappingAtoms = null;
    }

    /// <summary>
    /// Collect a list of all the reaction center atoms in a molecule.
    /// </summary>
    /// <returns> an ArrayList of Integers ! </returns>
    protected ArrayList CollectReactionCenterAtoms(Molecule mol)
    {
      ArrayList mappingAtoms = new ArrayList();

      // A null molecule or one without bonds yields an empty list, so in reaction-center mode no
      // atom of it gets a label.
      if (mol != null && mol.BondCount > 0)
      {
        foreach (Bond b in mol.Bonds)
        {
          int rcStatus = b.ReactingCenterStatus;
          // Bonds with status 0 or 2 are skipped and any other status counts as reacting; each
          // nonzero mapping number of their atoms is added once, so bonds mapped 3–4 and 4–7 give
          // [3, 4, 7].
          if (rcStatus != 0 && rcStatus != 2)
          {
            foreach (object o  in b.Atoms)
            {
              Atom atom = (Atom)o;
              int mappingNumber = atom.AtomAtomMappingNumber;
              if (mappingNumber != 0)
              {
                if (!mappingAtoms.Contains(mappingNumber))
                  mappingAtoms.Add(mappingNumber);
              }
            }
          }
        }
      }
      return mappingAtoms;
    }

  }

}
