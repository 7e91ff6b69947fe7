/*
 * Keeps an Sgroup's bracket and data properties consistent when properties, children or parents
 * are removed, and works out where a data Sgroup's label is placed. RemoveChild trims the
 * bond-indexed bracket lists through two helpers that copy a list, edit the copy and store it back
 * with SetProperty. RemoveParent destroys a childless data group once it has no Sgroup parent
 * left. getLayoutPosition picks an anchor in this order: single-child placement, then the bracket
 * box of a sole parent Sgroup, then the mean of the child atoms. InitWrite numbers the
 * abbreviation's implied atom through a counter shared with the caller.
 */
using System;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using System.Collections;

namespace CALSARIX.Draw.Chemistry
{
  public partial class Sgroup: ChemObject
  {
    /// <summary>
    /// The change event is raised after the base removal, and only for the six structural
    /// properties tested below, so handlers see the property already gone.
    /// </summary>
    public override void RemoveProperty(NodeProperty propertyName)
    {
      base.RemoveProperty(propertyName);

      // The null test skips raising the event when nothing has subscribed, which would otherwise
      // throw.
      if (SgroupPropertyChangedEvent != null
        && (propertyName == TYPE || propertyName == SUBTYPE || propertyName == BRACKETSTYLE || propertyName == COMPONENTORDER || propertyName == CONNECTIVITY || propertyName == MULTIPLE_GROUP_MULTIPLIER))
      {
        SgroupPropertyChangedEventArgs e = new SgroupPropertyChangedEventArgs(propertyName);
        SgroupPropertyChangedEvent(this, e);
      }
    }

    public override void RemoveChild(Node estrangedChild)
    {
      base.RemoveChild(estrangedChild);

      // A data group whose field description is RESIDUE_ATTACHMENT_ORDER is detached from its
      // parents as soon as its last child is removed.
      if (!HasChild() && Type.Equals(TYPE_DATA))
      {
        string fieldDescription = GetStringProperty(FIELDDESCRIPTION);
        if (fieldDescription != null && fieldDescription.Equals(RESIDUE_ATTACHMENT_ORDER))
          RemoveFromParents();
      }

      // The two bracket point lists are trimmed at the position the bond had in the bracket bond
      // list, so that entries at the same position keep matching across the three lists.
      if (estrangedChild is Bond && GetArrayListProperty(BRACKETBONDS)!=null )
      {
        // The position is read before the removal, because removing shifts later entries down by
        // one.
        int bondIndex = GetArrayListProperty(BRACKETBONDS).IndexOf(estrangedChild);
        RemoveFromProperty(BRACKETBONDS,estrangedChild);
        // If the bond sat only inside a nested list, or was absent, IndexOf gave -1 and the point
        // lists are left as they are.
        if (bondIndex >= 0)
        {
          RemoveAtFromProperty(BRACKETPOINTLIST1,bondIndex);
          RemoveAtFromProperty(BRACKETPOINTLIST2,bondIndex);
        }
      }
    }

    /// <summary>
    /// An index at or past the end is ignored; callers pass only indexes of zero or more.
    /// </summary>
    private void RemoveAtFromProperty(NodeProperty prop,int index)
    {
      ArrayList list = GetArrayListProperty(prop);
      if (list!=null && index < list.Count)
      {
        // Working on a copy and storing it with SetProperty means the list object held by the
        // property is not edited in place.
        list = list.Clone() as ArrayList;
        list.RemoveAt(index);
        SetProperty(prop, list);
      }
    }

    /// <summary>
    /// Removes the first occurrence of the node from the top level of the list or, if it is not
    /// there, from the first nested ArrayList that holds it; the list is written back even when
    /// nothing was found.
    /// </summary>
    private void RemoveFromProperty(NodeProperty prop,Node estrangedChild)
    {
      ArrayList list = GetArrayListProperty(prop);
      if (list!=null)
      {
        list = list.Clone() as ArrayList;
        // Clone copies only the outer list, so nested lists are cloned too, so that removing from
        // one of them doesn't alter the lists of the old value.
        for (int i = 0; i < list.Count; i++)
        {
          object entry = list[i];
          if (entry is ArrayList)
            list[i] = (entry as ArrayList).Clone();
        }

        int index = list.IndexOf(estrangedChild);
        if (index < 0)
        {
          for (int i = 0; i < list.Count; i++)
          {
            object entry = list[i];
            if (entry is ArrayList)
            {
              index = (entry as ArrayList).IndexOf(estrangedChild);
              if (index >= 0)
              {
                (entry as ArrayList).RemoveAt(index);
                break;
              }
            }
          }
        }
        else
          list.RemoveAt(index);
        SetProperty(prop, list);
      }
    }

    public override void RemoveParent(Node estrangedParent)
    {
      base.RemoveParent(estrangedParent);

      // A data group with no children that has just lost an Sgroup parent is destroyed once no
      // Sgroup parent remains.
      if (Type.Equals(TYPE_DATA) && estrangedParent is Sgroup && !HasChild())
      {
        ArrayList sgroups = GetParentsOfType(Sgroup.OTYPE);
        if (sgroups == null || sgroups.Count <= 0)
          Destroy(); // if is no child Sgroup.DATA and is not in Sgroup.SOURCE...remove Node (Being the last one reference to it, now)
      }
    }

    /// <summary>
    /// With relative placement on, pos is an offset from a computed anchor; for example an anchor
    /// of (100,50) and pos (10,-5) give (110,45). With it off, pos is returned unchanged.
    /// </summary>
    private Point3d getLayoutPosition(Point3d pos)
    {
      if(DataRelativePlacementFlag)
      {
        ArrayList childObjects = GetSgroupChildren();

        
        // A single atom, bond or Sgroup child is placed by LayoutDataWithSingleChild, which adds
        // pos itself; a single fragment child falls through to the cases below.
        if (childObjects.Count == 1)
        {
          ChemObject child = (ChemObject)childObjects[0];
          if(child is Atom)
          {
            return LayoutDataWithSingleChild(pos.x, pos.y, childObjects);
          }
          else if (child is Bond)
          {
            return LayoutDataWithSingleChild(pos.x, pos.y, childObjects);
          }
          else if(child is Sgroup)
          {
            return LayoutDataWithSingleChild(pos.x, pos.y, childObjects);
          }
        }

        //test if can layout relative to parent
        ArrayList parents = GetParentsOfType(OTYPE);
        // The parent's bracket box is used only when there is exactly one parent Sgroup.
        if (parents != null && parents.Count == 1)
        {
          Point3d ret = (parents[0] as Sgroup).GetDecentPositionForDataSgroupOfSgroup();

          ret.x = ret.x + pos.x;
          ret.y= ret.y + pos.y;
          return ret;
        }

        Point3d retValue = getCenterPointOfChildren();
        retValue.x = retValue.x + pos.x;
        retValue.y = retValue.y + pos.y;
        return retValue;
      }
      else
        return pos;
    }

    /// <summary>
    /// Returns a point centred horizontally over the bounding box of both bracket point lists and
    /// raised above its top by 20% of its height; for x in 0..40 and y in 0..100 that is (20,120).
    /// Without bracket points the new Point3d is returned as created.
    /// </summary>
    private Point3d GetDecentPositionForDataSgroupOfSgroup()
    {
      Point3d ret = new Point3d();
      
      //Bracket points
      if(BracketPointList1!=null)
      {
        double lowestX = double.MaxValue;
        double lowestY = double.MaxValue;
        double highestX = double.MinValue;
        double highestY = double.MinValue;

        foreach(Point3d p in BracketPointList1)
        {
          if (p.x < lowestX)
            lowestX = p.x;
          if (p.x > highestX)
            highestX = p.x;
          if (p.y > highestY)
            highestY = p.y;
          if (p.y < lowestY)
            lowestY = p.y;
        }

        foreach (Point3d p in BracketPointList2)
        {
          if (p.x < lowestX)
            lowestX = p.x;
          if (p.x > highestX)
            highestX = p.x;
          if (p.y > highestY)
            highestY = p.y;
          if (p.y < lowestY)
            lowestY = p.y;
        }

        ret.x = (lowestX + highestX) / 2;
        ret.y = highestY + (highestY - lowestY) * 0.2;



      }
      return ret;
      
    }

    /// <summary>
    /// Gathers distinct atoms from the direct atom children, both ends of each child bond and the
    /// atoms of child fragments; the Contains checks keep a shared atom from being counted twice in
    /// the mean.
    /// </summary>
    private Point3d getCenterPointOfChildren()
    {
      ArrayList children = GetChildrenOfType(Atom.OTYPE);
      if (children == null)
        children = new ArrayList();

      //Also add atoms of all child bonds
      ArrayList childBonds = GetChildrenOfType(Bond.OTYPE);
      if (childBonds != null)
      {
        foreach (Bond b in childBonds)
        {
          if (!children.Contains(b.GetAtom(0)))
            children.Add(b.GetAtom(0));
          if (!children.Contains(b.GetAtom(1)))
            children.Add(b.GetAtom(1));
        }
      }

      //also get atoms of all child fragments
      ArrayList childFragments = GetChildrenOfType(Fragment.OTYPE);
      if (childFragments != null)
      {
        foreach (Fragment f in childFragments)
        {
          ArrayList atoms = f.GetChildrenOfType(Atom.OTYPE);
          if (atoms != null)
          {
            foreach (Atom a in atoms)
            {
              if (!children.Contains(a))
                children.Add(a);
            }
          }
        }
      }


      Point3d center = new Point3d();
      if (children != null && children.Count > 0)
      {
        int maxindex = children.Count;
        for (int i = 0; i < maxindex; i++)
        {
          Atom child = (Atom)children[i];
          center.Add(child.Xyz);
        }
        // The summed positions are scaled by 1/count to give the mean; with no atoms the new
        // Point3d is returned as created.
        center.Scale(1d / maxindex);
      }
      return center;
    }

    /// <summary>
    /// Collects the group's children as layout units: bonds first, then atoms that touch none of
    /// the collected bonds, then fragments and Sgroups, each only once. A group made of one bond
    /// and its two atoms therefore yields a single bond, which selects the bond placement.
    /// </summary>
    private ArrayList GetSgroupChildren()
    {
      ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
      ArrayList pureBonds = GetChildrenOfType(Bond.OTYPE);
      ArrayList fragments = GetChildrenOfType(Fragment.OTYPE);
      ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);
      ArrayList returnArray = new ArrayList();

      if (pureBonds != null)
      {
        for (int i = 0, max = pureBonds.Count; i < max; i++)
        {
          if (returnArray.IndexOf(pureBonds[i]) < 0)
            returnArray.Add(pureBonds[i]);
        }
      }
      if (atoms != null)
      {
        for (int i = 0, max = atoms.Count; i < max; i++)
        {
          Atom a = (Atom)atoms[i];
          if (a != null)
          {
            ArrayList bonds = a.Bonds;

            bool bondsFound = false;

            if (bonds != null)
            {
              for (int j = 0, max2 = bonds.Count; j < max2; j++)
              {
                Bond b = (Bond)bonds[j];

                if (returnArray.IndexOf(b) >= 0)
                {
                  bondsFound = true;
                  break;
                }
              }
            }
            
            // An atom is left out when one of its bonds is already listed, since that bond stands
            // for it.
            if (returnArray.IndexOf(a) < 0 && !bondsFound)
              returnArray.Add(a);

          }
        }
      }
      if (fragments != null)
      {
        for (int i = 0, max = fragments.Count; i < max; i++)
        {
          if (returnArray.IndexOf(fragments[i]) < 0)
            returnArray.Add(fragments[i]);
        }
      }
      if (sgroups != null)
      {
        for (int i = 0, max = sgroups.Count; i < max; i++)
        {
          if (returnArray.IndexOf(sgroups[i]) < 0)
            returnArray.Add(sgroups[i]);
        }
      }


      return returnArray;
    }

    /// <summary>
    /// Places the label around the one child using a base distance of 80; for atom and bond
    /// children the caller's offset is added at the end.
    /// </summary>
    private Point3d LayoutDataWithSingleChild(double posX,double posY,ArrayList children)
    {
      Point3d pos = new Point3d();
      double distanceXY = 80;


      if (children.Count == 1)
      {
        ChemObject child = (ChemObject)children[0];

        if (child is Atom)
        {
          Point3d atomPos = ((Atom)child).Xyz;
          ArrayList bonds = ((Atom)child).Bonds;
          // A tag character gives a fixed offset of (-80,-240) from the atom.
          if (DataTagChar.Length > 0)
          {
            pos.x = atomPos.x - distanceXY;
            pos.y = atomPos.y - distanceXY * 3;
          }
          else if (bonds != null && bonds.Count > 0)
          {
            // Each neighbour's direction is measured from north about the z axis; the angles are
            // sorted and the largest gap between them, counting the wrap from last to first, is
            // found, so the label goes on the bisector of the emptiest side.
            int max = bonds.Count;

            double[] angles = new double[max];

            for (int i = 0, maxi = max; i < maxi; i++)
            {
              Atom otherAtom = ((Bond)bonds[i]).GetOtherAtom((Atom)child);
              // A bond with no other atom leaves its angle at 0.
              if (otherAtom != null)
              {
                Point3d otherAtomPos = otherAtom.Xyz;

                Point3d northPoint = new Point3d(atomPos.x, atomPos.y + 5);
                Point3d z_axisPoint = new Point3d(atomPos.x, atomPos.y, 1);
                double sign = atomPos.Angle(otherAtomPos, northPoint, z_axisPoint);

                angles[i] = sign;
              }
            }

            //sort angles
            for (int i = 0; i < max; i++)
            {
              for (int j = i + 1; j < max; j++)
              {
                if (angles[i] > angles[j])
                {
                  double swap = angles[i];
                  angles[i] = angles[j];
                  angles[j] = swap;
                }
              }
            }

            //get biggest gap
            double maxgapangle = 0;
            int maxpos = 0;
            for (int i = 0; i < max; i++)
            {
              double anglediff = 0;
              if (i == max - 1)
                anglediff = angles[0] + 360 - angles[i]; // from last to first
              else
                anglediff = angles[i + 1] - angles[i];
              if (anglediff > maxgapangle)
              {
                maxgapangle = anglediff;
                maxpos = i;
              }
            }

            // Example: neighbours at 0 and 90 degrees give gaps of 90 and 270; the larger starts
            // at 90, so ang = 90 + 135 = 225, x = sin(225)*80 ≈ -56.6 and y = cos(225)*40 ≈ -28.3.
            double ang = angles[maxpos] + maxgapangle / 2;
            // y uses half the distance and x the whole of it, so positions lie on an ellipse wider
            // than it is tall.
            double y = Math.Cos(ang * Math.PI / 180) * (distanceXY/2);
            double x = Math.Sin(ang * Math.PI / 180) * (distanceXY);

            // On the left side the horizontal reach is widened with the length of the data text; a
            // five-character text gives 80*(1.5+5*0.6) = 360.
            if (x < 0)
            {
              double multX = distanceXY * 2;

              if (Type.Equals(Sgroup.TYPE_DATA) && DataText != null && DataText.Length > 1)
                multX = distanceXY * (1.5 + DataText.Length * 0.6);

              x = Math.Sin(ang * Math.PI / 180) * (multX);
            }
            pos.x = atomPos.x + x;
            pos.y = atomPos.y + y;

          }
          else
          {
            //no bonds or tag
            pos.x = atomPos.x - 2.5 * distanceXY;
            pos.y = atomPos.y - distanceXY * 1.5;
          }


        }
        else if (child is Bond)
        {

          // A tag character triples the distance from the bond.
          if(DataTagChar.Length > 0)
            distanceXY = distanceXY * 3;
          //line layout
          Atom atom1 = ((Bond)child).GetAtom(0);
          Atom atom2 = ((Bond)child).GetAtom(1);

          Point3d atom1Pos = atom1.Xyz;
          Point3d atom2Pos = atom2.Xyz;
          double newPosX = (atom1Pos.x + atom2Pos.x) / 2;
          double newPosY = (atom1Pos.y + atom2Pos.y) / 2;

          // fact is the bond's slope; a vertical bond gets a large finite slope instead of a
          // division by zero, and a horizontal one is forced to 0.00001 so it takes the horizontal
          // branch.
          double fact = (atom1Pos.y - atom2Pos.y) / (atom1Pos.x - atom2Pos.x);
          if (atom1Pos.x == atom2Pos.x)
            fact = (atom1Pos.y - atom2Pos.y) / 0.00001;
          if (atom1Pos.y == atom2Pos.y)
            fact = 0.00001;

          // Slope bands: under 0.2 in magnitude is horizontal, 0.2 to 0.7 and -0.7 to -0.2 are
          // shallow, -0.7 and below is steep, and 0.7 and above falls to the last branch. Atoms at
          // (0,0) and (100,50) have slope 0.5, giving (50,25) + (40,-40) = (90,-15) before the
          // offset.
          if ((fact < 0.2 && fact > 0) || (fact > -0.2 && fact < 0)) //horizontal
          {
            pos.x = newPosX - distanceXY * 0.5;
            pos.y = newPosY + distanceXY;
          }
          else if (fact >= 0.2 && fact < 0.7)
          {
             pos.x = newPosX + distanceXY * 0.5;
             pos.y = newPosY - distanceXY * 0.5;
          }
          else if (fact <= -0.2 && fact > -0.7)
          {
            pos.x = newPosX + distanceXY * 0.5;
            pos.y = newPosY + distanceXY * 0.5;
          }
          else if (fact <= -0.7) //vertikal
          {
            pos.x = newPosX + distanceXY * 0.5;
            pos.y = newPosY + distanceXY;
          }
          else //45
          {
            pos.x = newPosX + distanceXY * 0.5;
            pos.y = newPosY;
          }
        }
        else if(child is Sgroup) //DATA_REL
        {
          double minx = double.MaxValue;
          double maxx = double.MinValue;
          double miny = double.MaxValue;
          double maxy = double.MinValue;
          Sgroup c = (Sgroup)child;
          foreach(Point3d b in c.BracketPointList1)
          {
            if (b.x < minx)
              minx = b.x;
            if (b.x > maxx)
              maxx = b.x;
            if (b.y < miny)
              miny = b.y;
            if (b.y > maxy)
              maxy = b.y;
          }
          foreach(Point3d b in c.BracketPointList2)
          {
            if (b.x < minx)
              minx = b.x;
            if (b.x > maxx)
              maxx = b.x;
            if (b.y < miny)
              miny = b.y;
            if (b.y > maxy)
              maxy = b.y;
          }

          // For an Sgroup child the offset is replaced by the bracket box's centre x and its top
          // plus a tenth of |miny+maxy|, and pos stays zero, so that point is the result.
          posX = (minx+maxx) / 2;
          posY = maxy + Math.Abs((miny + maxy) /10);
        }

      }
      pos.x += posX;
      pos.y += posY;

      return pos;
    }
    /// <summary>
    /// For an abbreviation, the end of its bond that lies inside the group takes the current
    /// counter value as SkNumber, the first atom winning if both do, and the group takes that
    /// atom's position. The ref parameter advances the caller's counter by one; if neither end is
    /// inside, it is unchanged.
    /// </summary>
    internal void InitWrite(ref short i)
    {
      if (Type.Equals(Sgroup.TYPE_ABBREV))
      {

        // For Abbreviation only
        //   Two atom references are given, the first of which is to the attachement point, and the second of 
        //   which is the implied atom in the abbreviation.  An atom reference of 0 is a place holder for an
        //   unspecified atom in a query.
        Bond sgroupBond = (Bond)GetChild(Bond.OTYPE);
        ArrayList atoms = this.GetChildrenOfType(Atom.OTYPE);
        Atom atom1 = (Atom)sgroupBond.Atoms[0];
        bool atom1InSgroup = atoms.Contains(atom1);
        Atom atom2 = (Atom)sgroupBond.Atoms[1];
        bool atom2InSgroup = atoms.Contains(atom2);

        if (atom1InSgroup)
        {
          atom1.SkNumber = i++;
          this.Xyz = atom1.Xyz;
        }
        else if (atom2InSgroup)
        {
          atom2.SkNumber = i++;
          this.Xyz = atom2.Xyz;
        }
      }
    }
  }
}
