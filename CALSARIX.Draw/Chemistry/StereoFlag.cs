using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// StereoFlag corresponds to a "stop" sign that's attached to a molecule or fragment.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class StereoFlag : ChemObject
	{
		/// <summary>
		/// Represents possible stereo modes.
		/// </summary>
		public enum StereoModeEnum { Empty = 0, Abs = 1, And = 2, Or = 3, Mixed = 4}
		/// <summary>
		/// Starts as Empty so a flag with no stereo groups reports no mode until UpdateStereoMode
		/// assigns one.
		/// </summary>
		private StereoModeEnum _stereoMode = StereoModeEnum.Empty;
		/// <summary>
		/// Gets or sets the stereo mode (<see cref="StereoModeEnum"/>).
		/// </summary>
		public StereoModeEnum StereoMode
		{
			get { return _stereoMode; }
			set
			{
				// AgeUp runs only on a real change, so setting the same mode again does not mark
				// the object as modified.
				if (_stereoMode != value)
				{
					_stereoMode = value;
					AgeUp();
				}
			}
		}
		/// <summary>
		/// Destroy the stereo flag.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}
		private StereoModeEnum _rgStereoMode = StereoModeEnum.Empty;
		/// <summary>
		/// Gets or sets the stereo mode for the residue group
		/// </summary>
		/// <remarks> For a Molecule stereo flag returns the Fragment-only stereo mode. </remarks>
		public StereoModeEnum RgStereoMode
		{
			get { return _rgStereoMode; }
			set
			{
				if (_rgStereoMode != value)
				{
					_rgStereoMode = value;
					AgeUp();
				}
			}
		}
		/// <summary>
		/// A new flag starts hidden; the setter below can only turn visibility on, so a fragment
		/// flag shows and a molecule flag stays hidden.
		/// </summary>
		private bool _visible = false;
		/// <summary>
		/// Gets or sets if the stereo flag is visible or not (atom only).
		/// </summary>
		public bool Visible
		{
			get { return _visible; }
			set
			{
				// Relocate runs before the flag is marked visible, so the position it would show
				// at is cleared and recomputed first.
				if (!_visible && value)
				{
					Relocate();
					_visible = value;
					AgeUp();
					// A fragment flag also ages its parent fragment, so the fragment is redrawn
					// with the newly shown marker.
					if (this is FragmentStereo)
						if (GetParent(Fragment.OTYPE) is Fragment it_parent)
							it_parent.AgeUp();
				}
			}
		}
		/// <summary>
		/// Instantiate a new <see cref="StereoFlag"/>.
		/// </summary>
		public StereoFlag(NodeProperty type)
			: base(type)
		{
			// Stereo flags are derived from stereo groups, so they are kept out of the sketch
			// output.
			writeToSketch = false;
		}
		/// <summary>
		/// Duplicate the StereoFlag properties in newObj.
		/// </summary>
		public override void CopyProperties(Node newObj)
		{
			base.CopyProperties(newObj);
			// Copies the source position as a new point, so moving the copy does not move the
			// original.
			if (newObj is ChemGraphicsObject && ((ChemGraphicsObject)newObj).Xyz != null)
				this.Xyz = new Point3d(((ChemGraphicsObject)newObj).Xyz);
		}
		#region Move and size

		/// <summary>
		/// Move by the given distances.
		/// </summary>
		public override void Translate(double dx, double dy)
		{
			Point3d point = this.Xyz;
			// A flag with no position yet is moved from a fresh default point, which then becomes
			// its position.
			if (point == null)
				point = new Point3d();
			if (point != null)
			{
				point.Translate(dx, dy);
				// fire event
				if (UNDOABLE && Undoable)
					undoManager.FireTranslationEvent(this, dx, dy, 0);
				this.Xyz = point;
			}
		}
		/// <summary>
		/// Move by the given distances.
		/// </summary>
		public override void Translate(double dx, double dy, double dz)
		{
			Point3d point = this.Xyz;
			if (point == null)
				point = new Point3d();
			if (point != null)
			{
				point.Translate(dx, dy, dz);
				// fire event
				if (UNDOABLE && Undoable)
					undoManager.FireTranslationEvent(this, dx, dy, dz);
				this.Xyz = point;
			}
		}
		/// <summary>
		/// Rotate around an axis defined by a point.
		/// </summary>
		public override void Rotate(Point3d centerOfRotation, double theta)
		{
			// A zero or NaN angle returns early, so no AgeUp happens and no undo event is
			// recorded.
			if (theta == 0 || double.IsNaN(theta)) return;

			Point3d point = this.Xyz;
			if (point != null)
			{
				// Rotate
				point.RotateAround(centerOfRotation, theta);
				AgeUp();

				// fire event
				if (UNDOABLE && Undoable)
					undoManager.FireRotateEvent(this, centerOfRotation, theta);
			}
		}
		/// <summary>
		/// Resize to position about the given origin by the given ratios.
		/// </summary>
		public override void Resize(double originx, double originy, double ratiox, double ratioy)
		{
			Point3d pos = this.Xyz;
			if (pos != null)
			{
				// Moves the point to origin + ratio * (point - origin); for example origin 0,
				// ratio 2 and x 3 gives dx 3, so x becomes 6.
				double dx = originx - ratiox * (originx - pos.x) - pos.x;
				double dy = originy - ratioy * (originy - pos.y) - pos.y;
				pos.Translate(dx, dy);
				bool tmpRunning = false;
				if (undoManager != null)
				{
					// The undo manager is paused while the position is assigned, so the resize is
					// recorded once, through FireResizeEvent below, and not also as a position
					// change.
					tmpRunning = undoManager.Running;
					undoManager.Running = false;
				}
				this.Xyz = pos;
				if (undoManager != null)
					undoManager.Running = tmpRunning;
				if (Math.Abs(ratiox - ratioy) < .01) //user expects aspect ratio to be conserved; don't reduce size otherwise
				{
					// adjust size
					this.Size = (int)(ratiox * this.Size);
				}


				// fire event
				if (UNDOABLE && Undoable)
					undoManager.FireResizeEvent(this, originx, originy, ratiox, ratioy);
			}
		}
		#endregion

		public virtual void UpdateStereoMode()
		{
		}

		// Destroy and regenerate the stereo flag
		public virtual void Relocate()
		{
		}
	}

	/// <summary>
	/// MoleculeStereo is molfile's "method 2" referent to "stop".  It
	/// is conceptually similar to the StereoFlag object, and is rendered
	/// in a way similar to StereoFlags.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class MoleculeStereo : StereoFlag
	{
		/// <summary>
		/// When false, FragmentStereo.UpdateStereoMode skips its recount, so group edits can be
		/// batched and counted once later.
		/// </summary>
		public bool UpdateNeeded
		{
			get => _updateNeeded;
			set => _updateNeeded = value;
		}
		private bool _updateNeeded = true;
		/// <summary>
		/// Node type for the mol stereo representation.
		/// </summary>
		public new static NodeProperty OTYPE = NodeProperty.Create("molecule stereo flag");
		/// <summary>
		/// Instantiate a new MoleculeStereo.
		/// </summary>
		public MoleculeStereo() : base(OTYPE) { Visible = false; }

		/// <summary>
		/// Deep copy.
		/// </summary>
		public override object Clone()
		{
			MoleculeStereo newObj = new MoleculeStereo();
			newObj.CopyProperties(this);
			return newObj;
		}
		/// <summary>
		/// Remove a given child.
		/// </summary>
		public override void RemoveChild(Node estrangedChild)
		{
			base.RemoveChild(estrangedChild);
		}

		/// <summary>
		/// Set the StereoMode based on values of the child FragmentStereos. Only
		/// considers portions of the molecule that have not been assigned to an Rgroup;
		/// if the molecule stereo is part of an Rgroup it can overriden by a new stereo group if so specified in the
		/// definition of the R-group.
		/// </summary>
		public override void UpdateStereoMode()
		{
			// The molecule mode is Empty with no children, the shared mode when every set child
			// agrees, and Mixed otherwise; Empty children are ignored. For example Abs and Abs
			// give Abs, while Abs and Or give Mixed.
			StereoModeEnum tmpStereoMode = StereoModeEnum.Empty;
			StereoModeEnum tmpRgStereoMode = StereoModeEnum.Empty;
			ArrayList stereos = GetChildrenOfType(FragmentStereo.OTYPE);
			if (stereos != null)
			{
				foreach (FragmentStereo stereo in stereos)
				{
					Node par = stereo.Fragment;
					if (par != null)
					{
						if ((stereo.StereoMode != StereoModeEnum.Empty) && (tmpStereoMode != stereo.StereoMode))
						{
							if (tmpStereoMode == StereoModeEnum.Empty)
								tmpStereoMode = stereo.StereoMode;
							else
								tmpStereoMode = StereoModeEnum.Mixed;
						}
						// RgStereoMode counts only fragments outside any Rgroup, so an R-group
						// definition can supply its own stereo group.
						if (par.GetParent(Rgroup.OTYPE) == null && (stereo.StereoMode != StereoModeEnum.Empty) && (tmpRgStereoMode != stereo.StereoMode))
						{
							if (tmpRgStereoMode == StereoModeEnum.Empty)
								tmpRgStereoMode = stereo.StereoMode;
							else
								tmpRgStereoMode = StereoModeEnum.Mixed;
						}
					}
				}
				if (tmpStereoMode == StereoModeEnum.Or || tmpStereoMode == StereoModeEnum.And)
				{
					// -100 marks that no group number has been seen yet. A first stereo with a
					// negative number leaves it unset, so the next stereo becomes the reference.
					int orAndNumber = -100;
					foreach (FragmentStereo stereo in stereos)
					{
						if (stereo.Fragment != null)
						{
							if (orAndNumber < 0)
								orAndNumber = stereo.OrAndNumber;
							else if (orAndNumber != stereo.OrAndNumber)
							{
								// Only a nonnegative differing number forces Mixed; a fragment
								// with no assigned number, such as int.MinValue, does not.
								if (stereo.OrAndNumber >= 0)
								{
									tmpStereoMode = StereoModeEnum.Mixed;
									break;
								}
							}
						}
					}
				}
				if (tmpRgStereoMode == StereoModeEnum.Or || tmpRgStereoMode == StereoModeEnum.And)
				{
					int orAndNumber = -100;
					foreach (FragmentStereo stereo in stereos)
					{
						Node par = stereo.Fragment;
						if (par != null && par.GetParent(Rgroup.OTYPE) == null && stereo.StereoMode != StereoModeEnum.Empty)
						{
							if (orAndNumber < 0)
								orAndNumber = stereo.OrAndNumber;
							else if (orAndNumber != stereo.OrAndNumber)
							{
								// Fragments with no stereo groups are skipped, as in the mode count
								// above; any other differing number gives Mixed here.
								tmpRgStereoMode = StereoModeEnum.Mixed;
								break;
							}
						}
					}
				}
			}
			StereoMode = tmpStereoMode;
			RgStereoMode = tmpRgStereoMode;
			//tell child chemtexts to update appearance
			AgeUpChemTexts();
		}

		private void AgeUpChemTexts()
		{
			// Returns early while the molecule has DisableAgeUp set, so bulk edits do not redraw
			// every stereo label.
			if (Molecule != null && Molecule.DisableAgeUp)
				return;

			ArrayList stereos = GetChildrenOfType(FragmentStereo.OTYPE);
			if (stereos != null)
			{
				foreach (FragmentStereo stereo in stereos)
				{
					ArrayList chms = stereo.GetChildrenOfType(ChemText.OTYPE);
					if (chms != null)
					{
						foreach (ChemText text in chms)
							text.AgeUp();
					}
				}
			}
		}

		// Before a file is written out, we need to ensure the stereo modes
		// are up to date.  This is lazy; a better approach would be to ensure
		// these are up to date at any time it is possible for them to be out
		// of date, but this is not necessary for a simple file-read and write.
		public void ForceUpdateStereoMode()
		{
			ArrayList stereos = GetChildrenOfType(FragmentStereo.OTYPE);
			if (stereos != null)
			{
				foreach (FragmentStereo stereo in stereos)
				{
					// Recounts every fragment even when UpdateNeeded is false, which the ordinary
					// UpdateStereoMode path would skip.
					stereo.UpdateStereoModeFragOnly();
				}
			}
		}

		public override void Relocate()
		{
			// Clearing the position makes the flag be placed again beside its fragment.
			this.Xyz = null;
		}
	};

	/// <summary>
	/// FragmentStereo is molfile's "method 2" referent to "stop" within
	/// fragments.  It is conceptually similar to StereoFlag and often
	/// is rendered as that object, but the difference is important to
	/// know when dealing with stereo within fragments, as opposed to
	/// the entire molecule.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FragmentStereo : StereoFlag
	{
		/// <summary>
		/// Node type for the new class.
		/// </summary>
		public new static NodeProperty OTYPE = NodeProperty.Create("fragment stereo flag");

		/// <summary>
		/// int.MinValue means no And/Or group number has been assigned yet.
		/// </summary>
		private int _orAndNumber = int.MinValue;
		public int OrAndNumber
		{
			get => _orAndNumber;
			set => _orAndNumber = value;
		}
		/// <summary>
		/// Instantiate a new FragmentStereo
		/// </summary>
		public FragmentStereo() : base(OTYPE) { Visible = true; }

		/// <summary>
		/// Deep copy.
		/// </summary>
		public override object Clone()
		{
			FragmentStereo newObj = new FragmentStereo();
			newObj.CopyProperties(this);
			return newObj;
		}
		/// <summary>
		/// Re-set the parent's StereoMode.
		/// </summary>
		public override void AddChild(Node newChild)
		{
			base.AddChild(newChild);
			// Adding or removing a child ChemText can change the fragment mode, so it is counted
			// again.
			UpdateStereoMode();
		}
		/// <summary>
		/// Destroy.
		/// </summary>
		public override void RemoveChild(Node estrangedChild)
		{
			base.RemoveChild(estrangedChild);
			UpdateStereoMode();
		}
		/// <summary>
		/// Remove the parent.
		/// </summary>
		public override void RemoveParent(Node estrangedParent)
		{
			base.RemoveParent(estrangedParent);
			// The flag is destroyed only when it has lost its last fragment and has no ChemText
			// left to describe.
			if (estrangedParent is Fragment)
				if (GetParent(Fragment.OTYPE) == null)
					if (GetChild(ChemText.OTYPE) == null)
						Destroy();
		}

		/// <summary>
		/// Update the mode based on ChemText's attached.
		/// </summary>
		public override void UpdateStereoMode()
		{
			// Skips the recount when there is no MoleculeStereo parent or when its UpdateNeeded is
			// false.
			if (((MoleculeStereo)GetParent(MoleculeStereo.OTYPE))?.UpdateNeeded == true)
				UpdateStereoModeFragOnly();
		}

		/// <summary>
		/// Update the mode based on ChemText's attached.
		/// </summary>
		public void UpdateStereoModeFragOnly()
		{
			StereoModeEnum tmpStereoMode = StereoModeEnum.Empty;
			ArrayList chms = GetChildrenOfType(ChemText.OTYPE);
			Fragment fragment;
			if (chms != null)
			{
				foreach (ChemText text in chms)
				{
					StereoGroup sg = (StereoGroup)text.GetParent(StereoGroup.OTYPE);
					if (sg != null)
					{
						if (sg.Type == StereoGroup.StereoGroupType.Absolute)
							tmpStereoMode = (tmpStereoMode == StereoModeEnum.Empty || tmpStereoMode == StereoModeEnum.Abs) ? StereoModeEnum.Abs : StereoModeEnum.Mixed;
						else if (sg.Type == StereoGroup.StereoGroupType.Or)
							tmpStereoMode = (tmpStereoMode == StereoModeEnum.Empty || tmpStereoMode == StereoModeEnum.Or) ? StereoModeEnum.Or : StereoModeEnum.Mixed;
						else if (sg.Type == StereoGroup.StereoGroupType.And)
							tmpStereoMode = (tmpStereoMode == StereoModeEnum.Empty || tmpStereoMode == StereoModeEnum.And) ? StereoModeEnum.And : StereoModeEnum.Mixed;
					}
				}

				if (tmpStereoMode == StereoModeEnum.Or || tmpStereoMode == StereoModeEnum.And)
				{
					// The number is written only for a pure Or or And result; for Abs, Mixed or
					// Empty the previous OrAndNumber is kept.
					int i_orAndNumber = -100;
					foreach (ChemText text in chms)
					{
						StereoGroup sg = (StereoGroup)text.GetParent(StereoGroup.OTYPE);
						if (sg != null)
						{
							if (i_orAndNumber < 0)
								i_orAndNumber = sg.Number;
							else if (i_orAndNumber != sg.Number)
							{
								// Or or And groups with different numbers are separate stereo
								// groups, so the fragment counts as Mixed.
								tmpStereoMode = StereoModeEnum.Mixed;
								break;
							}
						}
					}
					OrAndNumber = i_orAndNumber;
				}
			}
			fragment = this.Fragment;
			if (fragment != null && fragment.HasSequence() && fragment.Sgroups != null)
			{
				// Expand abbreviations to look for attached stereocenters
				ArrayList  sgroups = (ArrayList)fragment.Sgroups.Clone();
				foreach (Sgroup sg in sgroups)
				{
					// Only collapsed sequence abbreviations holding at most one atom are looked
					// up, because their stereocenters are not among the fragment's own children.
					if (sg.IsSequenceAbbreviation() && !sg.ExpandedFlag && sg.AtomCount <= 1)
					{
						Utils.Abbreviations.Abbreviation abbrev = Sgroup.GetAbbreviationWithDisplayName(sg.Text, sg.SuperatomClass, true, sg.Molecule);
						if (abbrev == null)
							abbrev = Sgroup.GetAbbreviationWithOneLetterDisplayName(sg.Text, sg.SuperatomClass, true, sg.Molecule);
						if (abbrev != null)
						{
							Molecule abbrevMol = abbrev.MolFileContent;

							if (abbrevMol != null)
							{
								Fragment.PerceiveFragments(abbrevMol);
								// Perceiving fragments and rebuilding stereo on the abbreviation
								// molecule gives its first fragment a stereo flag whose mode can
								// be merged here.
								abbrevMol.RebuildAndUpdateStereo(true);

								// We need to rebuild the fragment cache; this has the
								// side effect of creating stereo flags for the
								// fragment.
								Node tmpfrag = abbrevMol.GetChild(Fragment.OTYPE);
								if (tmpfrag is Fragment && ((Fragment)tmpfrag).StereoFlag != null)
								{
									StereoModeEnum fragMode = ((Fragment)tmpfrag).StereoFlag.StereoMode;
									if (fragMode == StereoModeEnum.Abs)
										tmpStereoMode = (tmpStereoMode == StereoModeEnum.Empty || tmpStereoMode == StereoModeEnum.Abs) ? StereoModeEnum.Abs : StereoModeEnum.Mixed;
									else if (fragMode == StereoModeEnum.Or)
										tmpStereoMode = (tmpStereoMode == StereoModeEnum.Empty || tmpStereoMode == StereoModeEnum.Or) ? StereoModeEnum.Or : StereoModeEnum.Mixed;
									else if (fragMode == StereoModeEnum.And)
										tmpStereoMode = (tmpStereoMode == StereoModeEnum.Empty || tmpStereoMode == StereoModeEnum.And) ? StereoModeEnum.And : StereoModeEnum.Mixed;
								}
							}
						}
					}
				}
			}

			StereoMode = tmpStereoMode;
		}

		// Destroy and regenerate the stereo flag
		public override void Relocate()
		{
			this.Xyz = null;
		}

		/// <summary>
		/// Get new lower right position.
		/// </summary>
		public Point3d GetPosition(double offset)
		{
			Fragment parent = (Fragment)GetParent(Fragment.OTYPE);
			Point3d pt = GetUpperRightPos(parent);
			if (pt != null)
				pt.Translate(-offset, -offset / 2);
			return pt;
		}

		/// <summary>
		/// Recursively search the parentage up to molecule level for
		/// the upper right-hand atom, or sgroup.
		/// </summary>
		/// <param name="parent">The stereo flag's parent for which to search.</param>
		private Point3d GetUpperRightPos(Fragment parent)
		{
			// Invalid parent.
			if (parent == null) return null;

			// Search parentage for maximum
			Point3d size = null;
			ArrayList atoms = parent.GetChildrenOfType(Atom.OTYPE);
			if (atoms != null)
				foreach (Atom atom in atoms)
				{
					// Atoms hidden inside a contracted superatom are skipped; the superatom's own
					// coordinate is used below instead.
					if (atom.GetContractedSuperParent() == null)
					{
						Point3d p = atom.Xyz;
						if (size == null)
							size = new Point3d(p);
						if (size.x < p.x) size.x = p.x;
						// Keeps the largest x and the smallest y. In these coordinates that point
						// is taken as the upper right corner.
						if (size.y > p.y) size.y = p.y;
					}
				}

			ArrayList sgroups = parent.GetChildrenOfType(Sgroup.OTYPE);
			if (sgroups != null)
				foreach (Sgroup sg in sgroups)
				{
					// Only contracted superatom groups add their label position.
					if ("SUP".Equals(sg.Type) && !sg.ExpandedFlag)
					{
						Point3d p = sg.Coordinate;
						if (size == null)
							size = new Point3d(p);
						if (size.x < p.x) size.x = p.x;
						if (size.y > p.y) size.y = p.y;
					}
				}

			// Returns null when the fragment has no visible atoms and no contracted superatoms.
			return size;
		}
	};
}
