namespace CALSARIX.Draw.Rendering.Chemistry
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using CALSARIX.Draw;
	using CALSARIX.Draw.Chemistry;
	using CALSARIX.Draw.Foundation;
	using CALSARIX.Draw.Nodes;
	using CALSARIX.Draw.Chemistry.IO;
	using CALSARIX.Draw.Renderer;
	using CALSARIX.Draw.Utils;
	using CALSARIX.Draw.Renderer.Preferences;

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RLogicRenderer : ObjectRenderer
	{
		public RLogicRenderer() : base(RgroupLogicItem.OTYPE)
		{
		}

		/// <summary>
		/// Determine if y renderer must be called to render an object.
		/// The renderer must at least be interested to render objects of certain type defined in its constructor.
		/// This method should also determine if the object has the properties which must be rendered.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public override bool ShouldRender(Node node)
		{
			bool shouldRender = false;
			// Only items with an occurrence rule or a RestH flag produce a label.
			if (node is RgroupLogicItem rLogicItem && ((rLogicItem.Occurence != null && rLogicItem.Occurence.Length > 0) || rLogicItem.RestH != 0))
			{
				shouldRender = true;
				Rgroup rgroup = rLogicItem.GetParent(Rgroup.OTYPE) as Rgroup;
				// A group shows only the logic item it currently owns; any other item under it is
				// skipped.
				if (rgroup != null && rgroup.RgroupLogicItem != rLogicItem)
				{
					shouldRender = false;
				}
				else
				{
					if (rgroup != null && rgroup.IsPartOfIfThen)
					{
						//The parent is part of If-Then rule so better let the IfThen renderer
						//take care about the rendering
						shouldRender = false;
					}
				}
			}
			return shouldRender;
		}

		/// <summary>
		/// Get a list of all canvas Objects for given node.
		/// this is the workhorse of the O*Renderer. All the processing of how to convert from the object model to canvas objects
		/// happens here.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public override System.Collections.Generic.List<CanvasObject> GetCanvasObjects(Node node)
		{
			System.Collections.Generic.List<CanvasObject> ret = new System.Collections.Generic.List<CanvasObject>();
			RgroupLogicItem rgroupLogicItem = (RgroupLogicItem)node;

			//parent fragment must first establish it's atoms if any before
			//rgroup may be drawn
			Rgroup rgroup = (Rgroup)rgroupLogicItem.GetParent(Rgroup.OTYPE);
			if (rgroup != null)
			{
				RgroupFragmentInfo rgroupFragmentInfo = rgroup.GetParent(RgroupFragmentInfo.OTYPE) as RgroupFragmentInfo;
				if (rgroupFragmentInfo != null)
				{
					molRenderer.ValidateFoundationObject(rgroupFragmentInfo);
				}
			}

			Color penColor = rgroupLogicItem.PenColor;
			if (penColor == Color.Empty)
				penColor = molRenderer.prefs.ForeColor;

			double yFontSize = prefs.RgLogicLabelSize * SkcWriter.POINTS_PER_ANGSTROM;

			BoundingBox nbbox = new BoundingBox();

			int rNumber = rgroupLogicItem.RgroupNumber;
			int restH = rgroupLogicItem.RestH;
			string occurence = rgroupLogicItem.Occurence;
			Point3d xyz = rgroupLogicItem.Xyz;

			string strg = null;
			string frequency = (string)rgroupLogicItem.GetProperty(RgroupLogicItem.FREQUENCY);
			string occ = (string)rgroupLogicItem.GetProperty(RgroupLogicItem.OCCURENCE);

			string strgNumber = "R" + rNumber + " ";

			if (rgroupLogicItem.IsExcluded)
			{
				strg = "Excluded" + "\n";
			}
			if (molRenderer.Mode == ApplicationMode.Cs)
			{
				if (frequency != null && frequency.Length > 0)
				{
					strg = strgNumber + "frequency = " + frequency;
				}
				else return ret;
			}
			else
				if (molRenderer.Mode == ApplicationMode.Isis)
			{
				if (occ != null && occ.Length > 0)
				{
					strg += strgNumber;
					// The "=" is chosen from the Occurence member but the appended text comes from
					// the OCCURENCE property; a null or empty Occurence throws here.
					if (char.IsDigit(occurence[0])) strg += "=";
					strg +=  occ;
				}
				else if (restH != 0)
				{	
					strg += ">0";
				}
				if (restH != 0)
				{
					if(strg == null)
						strg = strgNumber;
					strg += " (RestH)";
				}
				if (strg == null || strg.Length <= 0)
					return ret;
			}
			else
			{
				return ret;
			}

			// Without a stored position, the label goes below the first non-text shape of its
			// group, then near the group's own point, then in an open area.
			if (xyz == null)
			{
				//Proposal Rule - Always get the coordinates through the hierachical structure
				//because the property Xyz may be not handled correctly through Findnode...
				Rgroup rgparent = (Rgroup)rgroupLogicItem.GetParent(Rgroup.OTYPE);
				if (rgparent == null)
				{
					// An orphaned item is attached to the group with the same R number so later
					// lookups find it through the hierarchy.
					rgparent = molRenderer.Molecule.FindRgroupNumber(rNumber);
					if (rgparent != null)
						rgparent.AddChild(rgroupLogicItem);
				}
				if (rgparent != null)
				{
					molRenderer.ValidateFoundationObject(rgparent);
					List<CanvasObject> cobjs = GetCanvasObjectsForNode(rgparent);
					if(cobjs != null)
					{
						for (int i = 0; i < cobjs.Count; i++)
						{
							CanvasObject co = cobjs[i];
							if(!(co is CanvasText))
							{
								BoundingBox bbox = co.BBox;	
								if(bbox != null)
								{
									// Four font heights past the larger box edge keeps the label
									// clear of the group; at a font size of 10 it sits 40 units
									// away.
									xyz = new Point3d(bbox.Left, Math.Max(bbox.Top, bbox.Bottom) + 4 * yFontSize, 0);
									break;
								}
							}
						}
					}
					if (xyz == null && rgparent.GetProperty(ChemGraphicsObject.XYZ) != null)
					{
						Point3d xyzRG = (Point3d)rgparent.GetProperty(ChemGraphicsObject.XYZ);
						xyz = new Point3d(xyzRG.x, xyzRG.y + (1.2 * yFontSize), 0);
					}
				}
				if (xyz == null) 
					xyz = molRenderer.GetPointInOpenQuadrant(3, 6, 0.6);
				// The chosen position is stored so later renders reuse it instead of searching
				// again.
				rgroupLogicItem.SetProperty(ChemGraphicsObject.XYZ, xyz);
			}

			double xr = xyz.x;
			double yr = xyz.y;
			// The text is drawn at 0.8 of the configured label size.
			CanvasText rg = molRenderer.GetText(rgroupLogicItem, this, xr, yr, (float)(0.8 * yFontSize), strg, CanvasText.TopLeft,penColor, nbbox);
			rg.CanvasLayer = MoleculeRenderer.RGROUPNUMBER_LAYER;
			rg.Selectable = true;
			ret.Add(rg);
			return ret;
		}

	}
}
