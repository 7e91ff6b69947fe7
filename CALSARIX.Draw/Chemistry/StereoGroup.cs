using System;
using System.Collections;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry.IO;
using System.ComponentModel;
using System.Xml.Serialization;


namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Models a stereogroup, which holds ChemText children.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class StereoGroup : ChemObject
	{
		public static NodeProperty OTYPE = NodeProperty.Create("stereogroup");
		public static NodeProperty TYPE = NodeProperty.Create("stereo type");
		public static NodeProperty NUMBER = NodeProperty.Create("stereo number");
		public static NodeProperty PURITY = NodeProperty.Create("purity");
		public static NodeProperty EXCESSDATA = NodeProperty.Create("excess data");

		[XmlIgnore]
		public StereoGroupType Type
		{
			get
			{
				// Falls back to Empty when the stored value is missing or is not a
				// StereoGroupType; a bad cast is logged to the console rather than thrown.
				StereoGroupType result = StereoGroupType.Empty;
				Object o = GetProperty(StereoGroup.TYPE);
				try
				{
					result = (StereoGroupType)o;
				}
				catch (Exception)
				{
					if (o != null)
						Console.WriteLine("Exception in stereogroup type : set to " + o);
				}
				return result;
			}
			set
			{
				SetProperty(StereoGroup.TYPE, value);
			}
		}

		/// <summary>
		/// Copy all props.
		/// </summary>
		/// <returns></returns>
		public override Object Clone()
		{
			// Only properties are copied; children such as the ChemText labels are not carried
			// over to the clone.
			StereoGroup result = new StereoGroup();

			result.CopyProperties(this);

			return result;
		}

		[XmlIgnore]
		public int Number
		{
			get
			{
				return GetIntegerProperty(StereoGroup.NUMBER);
			}
			set
			{
				SetIntegerProperty(StereoGroup.NUMBER, value);
			}
		}

		[XmlIgnore]
		public StereoGroupPurity Purity
		{
			get
			{
				StereoGroupPurity result = StereoGroupPurity.Empty;
				Object o = GetProperty(StereoGroup.PURITY);
				try
				{
					if (o != null)
						result = (StereoGroupPurity)o;
				}
				catch (Exception)
				{
					if (o != null)
						Console.WriteLine("Exception in stereogroup purity : set to " + o);
				}
				return result;
			}
			set
			{
				SetProperty(StereoGroup.PURITY, value);
			}
		}

		[XmlIgnore]
		public String ExcessData
		{
			get
			{
				return GetStringProperty(StereoGroup.EXCESSDATA);
			}
			set
			{
				SetProperty(StereoGroup.EXCESSDATA, value);
			}
		}

		public enum StereoGroupType
		{
			// future-proofing the object
			init = -100,
			na = -1,
			Empty = 0,
			Absolute = 1,
			Or = 2,
			And = 3,
			Implicit = 4,
		}

		public enum StereoGroupPurity
		{
			Empty = 0,
			Unknown = 6,
			Pure = 7,
			Partial = 8,
			Racemic = 9,
		}

		// to identify them.
		private static int currentORNumber = 1;
		private static int currentANDNumber = 1;

		// bodge flag
		private static bool MERGE_CONFLICTS = true;

		public StereoGroup()
			: base(OTYPE)
		{
			writeToSketch = false;
		}

		/// <summary>
		/// When setting a new instance of this stereo group object
		/// do not use this ctor.
		/// Call ctor with setNumber, or set the number after construction
		/// </summary>
		/// <param name="type"></param>
		public StereoGroup(StereoGroupType type)
			: base(OTYPE)
		{
			Type = type;
			// The number comes from the static per-type counter, so two groups made this way
			// before the counter moves on get the same number. Types other than And and Or are
			// left unnumbered.
			if (type == StereoGroupType.And)
				Number = currentANDNumber;
			if (type == StereoGroupType.Or)
				Number = currentORNumber;
			writeToSketch = false;
		}

		/// <param name="type"></param>
		/// <param name="setNumber">set automatic numbering</param>
		public StereoGroup(StereoGroupType type, bool setNumber)
			: base(OTYPE)
		{
			Type = type;
			if (setNumber)
			{
				if (type == StereoGroupType.And)
					Number = currentANDNumber;
				if (type == StereoGroupType.Or)
					Number = currentORNumber;
			}
			writeToSketch = false;
		}

		/// <summary>
		/// Set the number based on the contents of the mol I'm on.
		/// The problem I have is that It's possible to load a sketch
		/// and avoid resolving the number problems by only first setting
		/// Type and then number.  In the read we need to resolve after these props
		/// are set.
		/// </summary>
		public void SetNumber()
		{
			// Runs only while the number is unset (zero or negative), so calling it again on a
			// numbered group changes nothing.
			if (Number <= 0)
			{
				// not been set.
				ArrayList stereoGroups = ((Molecule)GetParent(Molecule.OTYPE)).GetChildrenOfType(
					StereoGroup.OTYPE);
				int newNum = 1;
				if (stereoGroups != null)
				{
					for (int i = 0; i < stereoGroups.Count; i++)
					{
						StereoGroup sg = (StereoGroup)stereoGroups[i];
						if (sg != null && sg != this && sg.Type == this.Type)
						{
							int tmpNum = sg.Number;
							if (tmpNum > 0)
							{
								// Two implicit And groups share a number, so the new group takes
								// the first match and leaves the static counter alone.
								if (Type == StereoGroupType.And
									&& IsImplicitAndGroup()
									&& sg.IsImplicitAndGroup())
								{
									// then we have met none-alkane groups don't cross the streams...
									Number = tmpNum;
									return;
								}

								// Takes one past the highest number in use. With existing numbers
								// 1 and 3 this gives 4, not the gap at 2.
								if (newNum <= tmpNum)
									newNum = tmpNum + 1;
							}
						}
					}
				}
				Number = newNum;
				// Keeps the static counter one ahead of the number just handed out, so later
				// constructor calls do not reuse it.
				SetCurrentNumber(newNum + 1, Type);
			}
		}

		public static void SetCurrentNumber(int number, StereoGroupType groupType)
		{
			if (groupType == StereoGroupType.And)
			{
				currentANDNumber = number;
			}
			else if (groupType == StereoGroupType.Or)
			{
				currentORNumber = number;
			}
		}

		public static int GetCurrentNumber(StereoGroupType groupType)
		{
			if (groupType == StereoGroupType.And)
			{
				return currentANDNumber;
			}
			else if (groupType == StereoGroupType.Or)
			{
				return currentORNumber;
			}
			// Only And and Or groups are counted; every other type reports 0.
			return 0;
		}

		public static void ResetCurrentNumber(StereoGroupType groupType)
		{
			if (groupType == StereoGroupType.And)
			{
				currentANDNumber = 1;
			}
			else if (groupType == StereoGroupType.Or)
			{
				currentORNumber = 1;
			}
		}

		public override bool LostWillToLiveAfterLosingChild(Node lostChild)
		{
			// The group asks to be removed once its last ChemText child is gone. Losing any other
			// kind of child never removes it.
			if (lostChild.TypeName == ChemText.OTYPE)
			{
				ArrayList children = GetChildrenOfType(ChemText.OTYPE);
				if (children == null || children.Count <= 0)
				{
					return true;
				}
			}
			return false;
		}

		public override void SetProperty(NodeProperty propertyName, object newPropertyValue)
		{
			// Size changes are dropped, so a stereo group never stores a size.
			if (propertyName == ChemGraphicsObject.SIZE)
				return;
				
			if (newPropertyValue is String)
			{
				if (propertyName.Equals(TYPE))
				{
					// A string value, as read from a file, is parsed into the enum by name. An
					// unknown name makes Enum.Parse throw before anything is stored.
					newPropertyValue = Enum.Parse(typeof(StereoGroupType), (String)newPropertyValue);
				}
				else if (propertyName.Equals(PURITY))
				{
					newPropertyValue = Enum.Parse(typeof(StereoGroupPurity), (String)newPropertyValue);
				}
			}
			ArrayList children = GetChildrenOfType(ChemText.OTYPE);
			// Every property change flags all child texts as changed so their display is
			// refreshed.
			if (children != null) // mark all child text as changed.
				for (int i = 0; i < children.Count; i++)
				{
					((ChemText)children[i]).SetBooleanProperty(PROP_PROPERTIES_CHANGED, true);
				}
			base.SetProperty(propertyName, newPropertyValue);
		}

		public override void Destroy()
		{
			ArrayList children = GetChildrenOfType(ChemText.OTYPE);
			// Walks backwards because destroying a child can remove it from this group's child
			// list.
			if (children != null) // destroy all child text.
				for (int i = children.Count - 1; i >= 0; i--)
				{
					((ChemText)children[i]).Destroy();
				}
			base.Destroy();
		}

		/// <summary>
		/// Grab the array of numbers from the groups in a mol and
		/// return them as naturals.
		/// </summary>
		/// <param name="mtm"></param>
		/// <param name="groupType"></param>
		/// <returns></returns>
		public static Object[] GetGroupNumberList(Molecule mtm, StereoGroupType groupType)
		{
			ICollection groups = GetGroupList(mtm, groupType);
			// Returns null rather than an empty array when the molecule has no group of this type.
			Object[] result = null;
			if (groups != null && groups.Count > 0)
			{
				result = new object[groups.Count];
				int c = 0;
				foreach (StereoGroup group in groups)
				{
					result[c] = group.Number;
					c++;
				}
			}
			return result;
		}

		/// <summary>
		/// The current numbers are set to size+1 of the returned array, so
		/// be sure to reset it if you modify any of the numbers on these coming back.
		/// If you do request this list then you should cache the list and
		/// keep track of the current numbers that are set for each groupType.
		/// </summary>
		/// <param name="mtm"></param>
		/// <param name="groupType"></param>
		/// <returns></returns>
		public static ArrayList GetGroupList(Molecule mtm, StereoGroupType groupType)
		{
			ArrayList children = mtm.GetChildrenOfType(StereoGroup.OTYPE);
			ArrayList groups = null;
			if (children != null)
			{
				// Insertion sort by Number: each group goes in before the first one with a higher
				// number, so equal numbers end up next to each other, in the order they were
				// found.
				foreach (StereoGroup group in  children)
				{
					if (group != null && group.Type == groupType)
					{
						if (groups == null)
						{
							groups = new ArrayList();
							groups.Add(group);
						}
						else
						{
							int c = 0;
							for (; c < groups.Count; c++)
							{
								StereoGroup v = groups[c] as StereoGroup;
								if (v != null && v != group &&
									v.Number > group.Number)
									break;
							}
							groups.Insert(c, group);
						}
					}
				}
			}
			if (groups != null && groups.Count > 0)
			{
				// set the next number.
				int nextNumber = 1;
				StereoGroup group = null;
				foreach (StereoGroup g in groups)
				{
					group = g;
					if (nextNumber > g.Number)
						break;
					else if (nextNumber + 1 == g.Number)
						nextNumber++;
					else if (nextNumber + 1 < g.Number)
					{
						nextNumber++;
						break;
					}
				}

				// When the loop ends on a group that holds nextNumber, nextNumber is taken, so the counter moves
				// one past it.
				if (group.Number == nextNumber)
					nextNumber++;
				SetCurrentNumber(nextNumber, groupType);
			}
			else
			{
				// With no groups of this type the counter starts again at 1.
				ResetCurrentNumber(groupType);
			}
			return groups;
		}

		public static void ResolveStereoGroupConflicts(Molecule mol)
		{
			// And and Or numbers are separate sequences, so each type is resolved on its own.
			resolveOneTypeConflict(mol, StereoGroupType.And);
			resolveOneTypeConflict(mol, StereoGroupType.Or);
		}

		protected static void resolveOneTypeConflict(Molecule mol, StereoGroupType theType)
		{
			// keep checking all of them until they are all unique.
			ArrayList groups = GetGroupList(mol, theType);
			// A single group cannot clash with another, so only lists of two or more are checked.
			if (groups != null && groups.Count > 1)
			{
				if (groups != null)
					for (int i = groups.Count - 1; i >= 0; i--)
					{
						StereoGroup group = groups[i] as StereoGroup;
						if (group.Type != StereoGroupType.Absolute &&
							group.Number <= 0)
							group.SetNumber(); // complete it..
					}

				// this would be better if we rebuilt if an instance 
				// is updated as we go along...
				for (int i = 0; i < groups.Count - 1; i++)
				{
					StereoGroup group = groups[i] as StereoGroup;
					StereoGroup group2 = groups[i + 1] as StereoGroup;
					// Because the list is sorted, equal numbers are always next to each other, so
					// comparing neighbours finds every duplicate.
					if (group.Number == group2.Number || // Deal with several chains...
						group.IsImplicitAndGroup() && group2.IsImplicitAndGroup())
					{
						if (MERGE_CONFLICTS)
						{
							// delete group 2, move children over.
							// best thing would be to atomically sort
							// atom order in the group, but who cares it's
							// identified later in any case.
							ArrayList children = group2.GetChildrenOfType(Atom.OTYPE);
							if (children != null && children.Count > 0)
							{
								foreach (Atom ch in children)
								{
									group.AddChild(ch);
								}
							}
							ArrayList children1 = group2.GetChildrenOfType(ChemText.OTYPE);
							if (children1 != null && children1.Count > 0)
							{
								foreach (ChemText ct in children1)
								{
									group.AddChild(ct);
								}
							}
							// Children are moved to the first group before the second is
							// destroyed, so Destroy does not take the moved texts with it.
							group2.RemoveAllChildren();
							group2.Destroy();
						}
						else
						{
							group2.Number = GetCurrentNumber(theType);
						}
						// The list is rebuilt from the molecule after each merge, because the old
						// list still holds the destroyed group. The recursion stops when no
						// neighbouring pair clashes.
						resolveOneTypeConflict(mol, theType);
						return;

					}
				}
			}
		}

		public bool IsImplicitAndGroup()
		{
			return (Type == StereoGroupType.And &&
				this.GetChild(ChemText.OTYPE) != null &&
				!((ChemText)this.GetChild(ChemText.OTYPE)).Explicit);
		}

		/// <summary>
		/// static to go inline with the rest in chemistry.
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static StereoGroupType GetStereoGroupType(StereoFlag.StereoModeEnum mode)
		{
			switch (mode)
			{
				case StereoFlag.StereoModeEnum.Abs:
					return StereoGroupType.Absolute;
				case StereoFlag.StereoModeEnum.And:
					return StereoGroupType.And;
				case StereoFlag.StereoModeEnum.Or:
					return StereoGroupType.Or;
			}
			// Any mode not listed is treated as Absolute.
			return StereoGroupType.Absolute;
		}

		/// <summary>
		/// Remove all of a ChemText child's stereogroup parents first.
		/// </summary>
		/// <param name="newChild"></param>
		public override void AddChild(Node newChild)
		{
			if (newChild is ChemText)
			{
				// A ChemText keeps only one stereo group parent: it is detached from all earlier
				// ones before it is added here.
				ArrayList kids = newChild.GetParentsOfType(OTYPE);
				if (kids != null)
					for (int i = kids.Count - 1; i >= 0; i--)
					{
						StereoGroup sg = kids[i] as StereoGroup;
						if (sg != null)
							newChild.RemoveParent(sg);
					}

				Atom a = newChild.GetChild(Atom.OTYPE) as Atom;
				if (a != null)
					a.sgroupchanged = true;

			}
			base.AddChild(newChild);
		}
	}
}
