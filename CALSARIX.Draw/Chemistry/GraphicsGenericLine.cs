/*
 * Abstract base for line-like graphics. It sets a default arrow size and arrow-shaft spacing,
 * reports a single supported property code, writes the arrow properties after the base record, and
 * moves the crop along with every translation.
 */
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry.IO;
using System.ComponentModel;

namespace CALSARIX.Draw.Chemistry
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class GraphicsGenericLine : GraphicsObject
	{
		private static int[] supportedProperties = new int[] { 84 };

		protected GraphicsGenericLine(NodeProperty n)
			: base(n)
		{
			ArrowSize = new ArrowSizeStruct(5, 10);
			ArrowShaftSpace = new SizeStruct(5.0);
		}

		[XmlIgnore]
		public override int[] SupportedProperties
		{
			get
			{
				return supportedProperties;
			}
		}

		public override void Write(SkcWriter w, System.Collections.ArrayList al)
		{
			base.Write(w, al);
			WriteArrowProperties(w, al);
		}
		public override void Translate(double xtrans, double ytrans)
		{
			// The base two-argument Translate forwards to the three-argument overload with z = 0,
			// which dispatches back to the override below, so the crop still moves.
			base.Translate(xtrans, ytrans);
		}
		public override void Translate(double xtrans, double ytrans, double ztrans)
		{
			base.Translate(xtrans, ytrans, ztrans);
			TranslateCrop(xtrans, ytrans);
		}
	}
}
