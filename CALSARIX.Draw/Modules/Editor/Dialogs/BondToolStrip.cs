/*
 * Builds two editor toolbars, one of bond kinds and one of arrow kinds, each from a static table
 * with one row per button. Each constructor reads widget attributes, creates a button per row,
 * stores the row (or a key to it) in the button's Tag and calls PerformActivate on the first
 * button. The click handlers mark only the clicked button as checked, copy that row's settings
 * into the editor's bond chooser or proxy tool, and switch the editor's generic tool to the
 * multi-tool for that chooser when one is set. The bond strip can also save and restore which
 * buttons the user hid, while the arrow strip shows and hides itself through the init/cleanup
 * hooks of the proxy tool.
 */
using System;
using System.Text;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Utils;
using TD.SandBar;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	//
	// Bonds and Arrows ToolStrips
	//
	
	// toolstrip containing different kinds of bonds
	internal class BondToolStrip : ResizableToolbar
	{
		/// <summary>
		/// Last button clicked, set by the click handler; stays null until the first click.
		/// </summary>
		public SandBarSingleButton selectedButton = null;
		private EditorModule Editor;
		/// <summary>
		/// Multi-tool for BondChooserTool, fetched from the editor on the first click and reused
		/// afterwards.
		/// </summary>
		private GenericEditorTool bondtool = null;

		/// <summary>
		/// One row per bond button; a boxed copy is stored in the button's Tag and cast back in the
		/// click handler.
		/// </summary>
		private struct BondTypeStruct
		{
			internal string ImagePath;
			internal Bond.BondTypeEnum BondType;
			internal Bond.StereoBondTypeEnum StereoBondType;
			internal Bond.BondTopologyEnum TopologyType;
			internal bool BondAlternate;
			internal string ButtonName;
			internal bool BeginGroup;
			internal Bond.MultiEndPointsEnum MultiEndPointsType;

			/// <summary>
			/// Shortest form: BeginGroup is false and MultiEndPointsType is Empty.
			/// </summary>
			internal BondTypeStruct( string ip,
							Bond.BondTypeEnum bt,
							Bond.StereoBondTypeEnum sbt,
							Bond.BondTopologyEnum btopo,
							bool balt,
							string bname) :
					this(ip, bt, sbt, btopo, balt, bname, false) {}

			/// <summary>
			/// Leaves MultiEndPointsType as Empty.
			/// </summary>
			internal BondTypeStruct( string ip,
					Bond.BondTypeEnum bt,
					Bond.StereoBondTypeEnum sbt,
					Bond.BondTopologyEnum btopo,
					bool balt,
					string bname,
					bool begingroup) :
				this(ip, bt, sbt, btopo, balt, bname, begingroup, Bond.MultiEndPointsEnum.Empty) {}

			/// <summary>
			/// Leaves BeginGroup false for rows that only need a multi-endpoint kind.
			/// </summary>
			internal BondTypeStruct( string ip,
							Bond.BondTypeEnum bt,
							Bond.StereoBondTypeEnum sbt,
							Bond.BondTopologyEnum btopo,
							bool balt,
							string bname,
							Bond.MultiEndPointsEnum mep) :
					this(ip, bt, sbt, btopo, balt, bname, false, mep) {}

			internal BondTypeStruct( string ip,
							Bond.BondTypeEnum bt,
							Bond.StereoBondTypeEnum sbt,
							Bond.BondTopologyEnum btopo,
							bool balt,
							string bname,
							bool begingroup,
							Bond.MultiEndPointsEnum mep)
			{
				ImagePath = ip;
				BondType = bt;
				StereoBondType = sbt;
				TopologyType = btopo;
				BondAlternate = balt;
				ButtonName = bname;
				BeginGroup = begingroup;
				MultiEndPointsType = mep;
			}
		}

		/// <summary>
		/// Array order is button order. ButtonName is the tooltip and the key matched by the
		/// exclude attribute and by the saved list of hidden buttons, and the names "Markush Bond"
		/// and "Haptic Bond" are also matched literally in the constructor, so renaming a row
		/// changes all three. Rows with BeginGroup true start a new visual group. Up Wedge Bond and
		/// Up Bond differ only in BondAlternate.
		/// </summary>
		private static BondTypeStruct[] Types = new BondTypeStruct[]
			{
				new BondTypeStruct(
					"SingleBond.png",
					Bond.BondTypeEnum.SINGLE,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Single Bond"),
				new BondTypeStruct(
					"DoubleBond.png",
					Bond.BondTypeEnum.DOUBLE,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Double Bond"),
				new BondTypeStruct(
					"TripleBond.png",
					Bond.BondTypeEnum.TRIPLE,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Triple Bond"),
				new BondTypeStruct(
					"WedgeBond.png",
					Bond.BondTypeEnum.SINGLE,
					Bond.StereoBondTypeEnum.UP,
					Bond.BondTopologyEnum.Empty,
					false,
					"Up Wedge Bond",
					true),
				new BondTypeStruct(
					"DashBond.png",
					Bond.BondTypeEnum.SINGLE,
					Bond.StereoBondTypeEnum.DOWN,
					Bond.BondTopologyEnum.Empty,
					false,
					"Down Wedge Bond"),
				new BondTypeStruct(
					"EitherBond.png",
					Bond.BondTypeEnum.SINGLE,
					Bond.StereoBondTypeEnum.EITHER,
					Bond.BondTopologyEnum.Empty,
					false,
					"Either Bond"),
				new BondTypeStruct(
					"DoubleEither.png",
					Bond.BondTypeEnum.DOUBLE,
					Bond.StereoBondTypeEnum.DOUBLE_EITHER,
					Bond.BondTopologyEnum.Empty,
					false,
					"Double Either Bond"),
				new BondTypeStruct(
					"UpBond.png",
					Bond.BondTypeEnum.SINGLE,
					Bond.StereoBondTypeEnum.UP,
					Bond.BondTopologyEnum.Empty,
					true,
					"Up Bond"),
				new BondTypeStruct(
					"DownBond.png",
					Bond.BondTypeEnum.SINGLE,
					Bond.StereoBondTypeEnum.DOWN,
					Bond.BondTopologyEnum.Empty,
					true,
					"Down Bond"),
					
				
				new BondTypeStruct(
					"BondAny.png",
					Bond.BondTypeEnum.ANY,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Any Bond",
					true),

				new BondTypeStruct(
					"BondAromatic.png",
					Bond.BondTypeEnum.AROMATIC,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Aromatic Bond"),

				new BondTypeStruct(
					"BondSingleOrDouble.png",
					Bond.BondTypeEnum.SINGLE_OR_DOUBLE,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Single/Double Bond"),

				new BondTypeStruct(
					"BondSingleOrAromatic.png",
					Bond.BondTypeEnum.SINGLE_OR_AROMATIC,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Single/Aromatic Bond"),

				new BondTypeStruct(
					"BondDoubleOrAromatic.png",
					Bond.BondTypeEnum.DOUBLE_OR_AROMATIC,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Double/Aromatic Bond"),
				
				new BondTypeStruct(
					"CoordinationBond.png",
					Bond.BondTypeEnum.COORDINATION_BOND,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Coordination Bond",
					true),

				new BondTypeStruct(
					"HydrogenBond.png",
					Bond.BondTypeEnum.HYDROGEN_BOND,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Hydrogen Bond"),
			
				new BondTypeStruct(
					"Markush.png",
					Bond.BondTypeEnum.SINGLE,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Markush Bond",
					true,
					Bond.MultiEndPointsEnum.ANY),
				
				new BondTypeStruct(
					"OneToAllBond.png",
					Bond.BondTypeEnum.SINGLE,
					Bond.StereoBondTypeEnum.Empty,
					Bond.BondTopologyEnum.Empty,
					false,
					"Haptic Bond",
					Bond.MultiEndPointsEnum.ALL)
			};

		/// <summary>
		/// Set in the constructor only when the matching row is not excluded; otherwise they stay
		/// null.
		/// </summary>
		private SandBarSingleButton _HapticBondButton;
		private SandBarSingleButton _MarkushBondButton;

		public BondToolStrip( EditorModule e, Widget widget)
		{
			// The exclude attribute is a semicolon-separated list of button names; for example
			// "Any Bond; aromatic bond" splits into two entries, and after Trim both match their
			// rows because the comparison ignores case.
			string[] exclude = null;
			string excs =  widget.GetAttributeValue("exclude");
			if (!string.IsNullOrEmpty(excs))
			{
				exclude = excs.Split(';');
			}
	

			// Same dock line as ArrowToolStrip.
			this.DockLine = 3;
			Editor = e;
			AddRemoveButtonsVisible = true;
			DrawActionsButton = true;
			// Keeps button sizes in step with the editor's button-size setting through the base
			// class callback.
			Editor.ButtonSizeChangedEvent += new EditorModule.ResizeEventHandler(ResizeCallBack);

			string name = widget.GetAttributeValue("name");
			if(name != null && name.Length > 0)
			{
				// The name attribute is localized, with this type as the lookup context.
				this.Text = DrawUtil.LocalizeString(name, typeof(BondToolStrip));
			}
			
			SandBarSingleButton firstButton = null;
			
			foreach(BondTypeStruct t in Types)
			{
				bool bSkipIt = false;
			
				if(exclude != null)
				{
					foreach (string posiblyExcludedButtonname in exclude)
					{ 
						if(posiblyExcludedButtonname.Trim().Equals(t.ButtonName, StringComparison.InvariantCultureIgnoreCase))
						{
							bSkipIt = true;
							break;
						}
					}
				}
				
				if (!bSkipIt)
				{
					SandBarSingleButton sb = new SandBarSingleButton(XMLControls.LoadImage(t.ImagePath));
					// The click handler reads the row back from Tag, so every button must carry a
					// BondTypeStruct.
					sb.Tag = t;
					sb.ToolTipText = t.ButtonName;
					sb.BeginGroup = t.BeginGroup;
					Items.Add(sb);
				
					if (firstButton == null) 
						firstButton = sb;
					
					// Exact, case-sensitive match on the tooltip, which equals ButtonName.
					if ("Markush Bond".Equals(sb.ToolTipText))
						_MarkushBondButton = sb;
					else if ("Haptic Bond".Equals(sb.ToolTipText))
						_HapticBondButton = sb;
				}
			}

			ButtonClick += new ToolBar.ButtonClickEventHandler(this.BondToolStrip_ItemClicked);
			// Activating the first kept button puts the strip in a starting selection; with the
			// full table that is Single Bond.
			firstButton.PerformActivate();
		}

		/// <summary>
		/// Null when "Haptic Bond" is in the exclude list.
		/// </summary>
		internal SandBarSingleButton HapticBondButton
			{
			get{ return _HapticBondButton;}
			}
		/// <summary>
		/// Null when "Markush Bond" is in the exclude list.
		/// </summary>
		internal SandBarSingleButton MarkushBondButton
		{
			get { return _MarkushBondButton; }
		}
		
		/// <summary>
		/// Radio-style selection: only the clicked button ends up checked. The row's order, stereo,
		/// alternate, topology and multi-endpoint values are then copied into the BondChooserTool,
		/// and nothing else changes if the editor has no such tool.
		/// </summary>
		private void BondToolStrip_ItemClicked(object sender, ToolBarItemEventArgs e)
		{
			selectedButton = e.Item as SandBarSingleButton;
			
			foreach(ButtonItemBase button in Items)
				button.Checked = (button == e.Item);

			BondChooserTool tool = this.Editor.GetTool(typeof(BondChooserTool)) as BondChooserTool;
			
			if(tool != null)
			{
				BondTypeStruct t = (BondTypeStruct) selectedButton.Tag;
				tool.BondOrder = t.BondType;
				tool.BondStereo = t.StereoBondType;
				tool.BondAlternate = t.BondAlternate;
				tool.BondTopology = t.TopologyType;
				tool.MultiEndPoints = t.MultiEndPointsType;

				if(bondtool == null)
					bondtool = this.Editor.GetMutliToolFor(typeof(BondChooserTool)) as GenericEditorTool;
				// ResetBond is held false while the generic tool is swapped and set back to true
				// right after.
				tool.ResetBond = false;
				// The generic tool is replaced only when one is already set; otherwise the chooser
				// gets the new settings but no tool switch happens.
				if(this.Editor.GenericTool != null)
					this.Editor.GenericTool = bondtool;
				// always set ResetBond to true after changing to avoid having to do all logic checks in all other calls to the
				//clicktool below the BondChooserTool where the clickedtoolid is set
				tool.ResetBond = true; 
			}
		}

		/// <summary>
		/// Activates the first item again, re-applying its row to the chooser; nothing happens on
		/// an empty strip.
		/// </summary>
		internal void Init()
		{
			if(this.Items.Count > 0)
				((SandBarSingleButton)Items[0]).PerformActivate();
		}

		// persist button visibility statuses
		internal void SaveButtonsVisibilityStatus(string p)
		{
			// Joins the tooltips of hidden buttons with '|'; with Any Bond and Hydrogen Bond
			// hidden the stored value is "Any Bond|Hydrogen Bond".
			StringBuilder sb = new StringBuilder();
			foreach (ToolbarItemBase thisSandBarSingleButton in this.Items)
			{
				if (!thisSandBarSingleButton.Visible)
				{
					if (sb.Length > 0)
						sb.Append("|");

					sb.Append(thisSandBarSingleButton.ToolTipText);
				}
			}

			// With nothing hidden the key is deleted, but only if it currently holds a non-empty
			// value.
			if (sb.Length > 0)
				DrawUtil.SetUserKey(p, sb.ToString());
			else
			{
				string s = DrawUtil.GetUserKey(p);
				if (!(s == null || s.Equals(string.Empty)))
					DrawUtil.DeleteUserKey(p);
			}
	}

		// retrieve and restore button visibility statuses
		internal void RestoreButtonsVisibilityStatus(string persistencyKey)
		{
			// Only hides buttons whose tooltip matches a stored entry exactly, including case;
			// buttons not listed keep their current visibility.
			string str = DrawUtil.GetUserKey(persistencyKey);
			if (!string.IsNullOrEmpty(str))
			{
				string[] btnskeys = str.Split('|');
				foreach (ToolbarItemBase thisSandBarSingleButton in this.Items)
				{
					string toolTipText = thisSandBarSingleButton.ToolTipText;
					foreach (string s in btnskeys)
					{
						if (toolTipText.Equals(s))
						{
							thisSandBarSingleButton.Visible = false;
							break;
						}
					}
				}
			}
		}
		
	}

	// toolstrip containing different kinds of arrows
	internal class ArrowToolStrip : ResizableToolbar, IInitCleanupHolder
	{
		/// <summary>
		/// Last button clicked, set by the click handler.
		/// </summary>
		public SandBarSingleButton selectedButton = null;
		private EditorModule Editor;

		/// <summary>
		/// Tool instances are created once and reused; each click only rewrites their fields. The
		/// two arc tools stay null when their constructors throw DisabledToolException.
		/// </summary>
		private ArrowTool arrowtoolinstance;
		private GraphicsCircularArcTool circularArctoolinstance;
		private GraphicsArcTool arcArrowToolInstance;

		/// <summary>
		/// Multi-tool for ProxyTool, fetched on the first click and cached.
		/// </summary>
		private GenericEditorTool arrowtool = null;
	
		/// <summary>
		/// Controls whether CleanUp hides the strip; true unless the widget's autohide attribute
		/// says otherwise.
		/// </summary>
		private bool autohide = true;
				
		public ArrowToolStrip(EditorModule e, Widget widget)
		{
			if(widget != null)
			{
				string attrVal = widget.GetAttributeValue("autohide");
				if(attrVal != null && attrVal.Length > 0)
				{
					autohide = DrawUtil.StringToBoolean(attrVal);
				}
			}
			
			this.DockLine = 3;
			Editor = e;
			Editor.ButtonSizeChangedEvent += new EditorModule.ResizeEventHandler(ResizeCallBack);

			// Always created, so plain and failed arrow rows are available even when the arc tools
			// are not.
			arrowtoolinstance = new ArrowTool(e, widget);
			// The arc arrows are graphics tools: with sketching off they are left out, as in palettes.
			try { circularArctoolinstance = new GraphicsCircularArcTool(e, widget); arcArrowToolInstance = new GraphicsArcTool(e, widget); }
			catch (DisabledToolException) { }
			
			string name = widget.GetAttributeValue("name");
			if(name != null && name.Length > 0)
			{
				this.Text = DrawUtil.LocalizeString(name, typeof(ArrowToolStrip));
			}

			SandBarSingleButton firstbutton = null;

			// The types table is flat, with 8 slots per row: icon, tooltip, direction, style, dash
			// style, head width, head length and tool name, so i steps by 8 and i + 7 is the tool
			// name. Both arc tools are assigned in one try block, so a null arcArrowToolInstance
			// means either constructor failed, and both kinds of arc rows are then left out.
			for(int i = 0; i < types.Length; i += 8)
			{
				string t = (string) types[i];
				if (arcArrowToolInstance == null && ("ArcArrowTool".Equals(types[i + 7]) || "CircularArcTool".Equals(types[i + 7]))) continue;
				SandBarSingleButton sb = new SandBarSingleButton(XMLControls.LoadImage(t));
				// Tag holds the row's icon path; the click handler finds the row with
				// Array.IndexOf, which compares strings by value, so a repeated icon path would
				// always resolve to its first row.
				sb.Tag = t;
				sb.ToolTipText = types[i + 1] as string;
				Items.Add(sb);

				if (firstbutton == null) 
					firstbutton = sb;
			}

			ButtonClick += new ToolBar.ButtonClickEventHandler(this.BondToolStrip_ItemClicked);
			firstbutton.PerformActivate();
		}

		private void BondToolStrip_ItemClicked(object sender, ToolBarItemEventArgs e)
		{
			// Cleared on every click so only the failed-arrow row leaves a non-None value.
			arrowtoolinstance.failedStyle = FailedArrowType.None;
			
			selectedButton = e.Item as SandBarSingleButton;
			foreach(SandBarSingleButton button in Items)
			{
				if(button != null)
					button.Checked = (button == e.Item);
			}
			// Registering this strip as the proxy's InitCleanupHolder lets the proxy call Init and
			// CleanUp to show and hide it.
			ProxyTool tool = this.Editor.GetTool(typeof(ProxyTool)) as ProxyTool;
			if(tool != null)
			{
				tool.InitCleanupHolder = this;
				// pos is the index of the row's first slot; for the Open Angle row, the third in
				// the table, pos is 16. For the Large Filled Half Bow row the head slots hold 20
				// and 10, giving a 20 pt width and 10 pt length.
				int pos = Array.IndexOf(types, selectedButton.Tag);
				// Offsets 5 and 6 are the row's head width and height in points; -1 keeps the
				// preference sizes.
				arrowtoolinstance.headWidth = (int) types[pos+5] > 0 ? new NumberUnit((int) types[pos+5], Units.Point) : null;
				arrowtoolinstance.headLength = (int) types[pos+6] > 0 ? new NumberUnit((int) types[pos+6], Units.Point) : null;
				// Dispatch on the tool name in slot 7. Head sizes are set only on the plain arrow
				// tool, and the arc tools receive just direction and style.
				if("ArrowTool".Equals(types[pos+7]))
				{
					tool.CurrentTool = arrowtoolinstance;
					arrowtoolinstance.arrowDir = (ArrowDirType) types[pos+2];
					arrowtoolinstance.arrowStyle = (ArrowStyleType) types[pos+3];
					DashStyle dashstyle = DashStyle.Solid;
					// A null dash slot falls back to Solid.
					if(types[pos+4] != null)
						dashstyle = (DashStyle) types[pos+4];
					arrowtoolinstance.dashStyle = dashstyle;
				}
				else if("ArcArrowTool".Equals(types[pos+7]))
				{
					tool.CurrentTool = arcArrowToolInstance;
					arcArrowToolInstance.arrowDir = (ArrowDirType) types[pos+2];
					arcArrowToolInstance.arrowStyle = (ArrowStyleType) types[pos+3];
				}
				else if("CircularArcTool".Equals(types[pos+7]))
				{
					tool.CurrentTool = circularArctoolinstance;
					circularArctoolinstance.arrowDir = (ArrowDirType) types[pos+2];
					circularArctoolinstance.arrowStyle = (ArrowStyleType) types[pos+3];
				}
				else if("FailedArrowTool".Equals(types[pos+7]))
				{
					tool.CurrentTool = arrowtoolinstance;
					arrowtoolinstance.arrowDir = (ArrowDirType) types[pos+2];
					arrowtoolinstance.arrowStyle = ArrowStyleType.FilledBow;
					arrowtoolinstance.failedStyle = (FailedArrowType) types[pos+3];
				}
				
				if(arrowtool == null)
					arrowtool = this.Editor.GetMutliToolFor(typeof(ProxyTool)) as GenericEditorTool;
				
				if(this.Editor.GenericTool != null)
					this.Editor.GenericTool = arrowtool;
			}
		}

		/// <summary>
		/// Acts on the editor's ArrowToolStrip, showing it if hidden; both this method and ReInit
		/// always return true.
		/// </summary>
		public bool Init()
		{
			if(!this.Editor.ArrowToolStrip.Visible)
				this.Editor.ArrowToolStrip.Show();
			return true;
		}
		public bool ReInit()
		{
			return Init();
		} 

		/// <summary>
		/// When autohide is on and the strip is visible, focus goes back to the editor's main form
		/// before the strip is hidden.
		/// </summary>
		public void CleanUp()
		{
			if(autohide && this.Editor.ArrowToolStrip.Visible)
			{
				((System.Windows.Forms.Form)this.Editor.Integrator).Focus();
				this.Editor.ArrowToolStrip.Hide();
			}
		}
		


		/// <summary>
		/// Rows of 8 slots each, read as described in the constructor's loop. Head sizes of -1 keep
		/// the preference sizes, and positive values are points.
		/// </summary>
		private static object[] types = new object[]
		{
			// Filled Bow
			"ArrowFFB.png",					// icon path
			"Arrow Filled Bow",				// tool tip text
			ArrowDirType.No,				// arrow direction
			ArrowStyleType.FilledBow,		// arrow style
			null,							// override default dash style, if null use default dash style
			-1, -1,							// arrow begin and ending heads width and height

			"ArrowTool",					// current tool

			// Filled Triangle
			"ArrowFFT.png",
			"Arrow Filled Triangle",
			ArrowDirType.No,
			ArrowStyleType.FilledTriangle,
			null, -1, -1, "ArrowTool",

			// Open Angle
			"ArrowFOA.png",
			"Arrow Open Angle",
			ArrowDirType.No,
			ArrowStyleType.OpenAngle,
			null, -1, -1,"ArrowTool",

			// Dashed Open Angle
			"ArrowDashedFOA.png",
			"Arrow Dashed Open Angle",
			ArrowDirType.No,
			ArrowStyleType.OpenAngle,
			DashStyle.Dash,
			-1, -1, "ArrowTool",


			// Failed
			"Arrow_failed.png",
			"Failed Arrow",
			ArrowDirType.No,
			FailedArrowType.Cross,
			null,
			-1, -1, "FailedArrowTool",

			// Both Ends Filled triangles
			"ArrowBFT.png",
			"Arrow Both Ends Filled Triangle",
			ArrowDirType.AtBoth,
			ArrowStyleType.FilledTriangle,
			null, -1, -1,  "ArrowTool",

			// equilibrium filled triangle
			"ArrowEFT.png",
			"Arrow Equilibrium Filled Triangle",
			ArrowDirType.Equilibrium,
			ArrowStyleType.FilledTriangle,
			null,
			-1, -1, "ArrowTool",
			
			// equilibrium filled half bow
			"ArrowEHFT.png",
			"Arrow Equilibrium Filled Half Bow",
			ArrowDirType.Equilibrium,
			ArrowStyleType.FilledHalfBow,
			null,
			-1, -1, "ArrowTool",
			
			// equilibrium open half angle
			"ArrowEHOA.png",
			"Arrow Equilibrium Open Angle",
			ArrowDirType.Equilibrium,
			ArrowStyleType.OpenHalfAngle,
			null, 
			-1, -1, "ArrowTool",

					

			// retro equilibrium filled half bow
			"ArrowHEHFB.png",
			"Arrow Unbalanced Equilibrium Filled Half Bow",
			ArrowDirType.HalfEquilibrium,
			ArrowStyleType.FilledHalfBow,
			null,
			-1, -1, "ArrowTool",
			
			// retro equilibrium open half angle
			"ArrowHEHOA.png",
			"Arrow Unbalanced Equilibrium Open Half Angle",
			ArrowDirType.HalfEquilibrium,
			ArrowStyleType.OpenHalfAngle,
			null, -1, -1,"ArrowTool",

			// retro equilibrium large filled half bow
			"ArrowHEHFB2.png",
			"Arrow Unbalanced Equilibrium Large Filled Half Bow",
			ArrowDirType.HalfEquilibrium,
			ArrowStyleType.FilledHalfBow,
			null,
			20, 10, "ArrowTool",

			// retro equilibrium filled half triangle
			"ArrowHEHFT.png",
			"Arrow Unbalanced Equilibrium Filled Half Triangle",
			ArrowDirType.HalfEquilibrium,
			ArrowStyleType.FilledHalfTriangle,
			null,
			-1, -1, "ArrowTool",
			
			// circular arc arrow - filled traingle
			"CircularArrowFFT.png",  // icon path
			"Circular Arc Arrow Filled Triangle",				// tool tip text
			ArrowDirType.No,				// arrow direction
			ArrowStyleType.FilledTriangle,		// arrow style
			null,							// override default dash style, if null use default dash style
			-1, -1,							// arrow begin and ending heads width and height
			"CircularArcTool",				// current tool
			
			//  circular arc arrow - filled bow
			"CircularArrowFFB.png",
			"Circular Arc Arrow Filled Bow",
			ArrowDirType.No,
			ArrowStyleType.FilledBow,
			null,
			-1, -1,
			"CircularArcTool",
			
			// circular - open angle
			"CircularArrowFOA.png",
			"Circular Arc Arrow Open Angle",
			ArrowDirType.No,
			ArrowStyleType.OpenAngle,
			null,
			-1, -1, "CircularArcTool",
			
			// circular - open half angle
			"CircularArrowFOHA.png",
			"Circular Arc Arrow Open Half Angle",
			ArrowDirType.No,
			ArrowStyleType.OpenHalfAngle,
			null,
			-1, -1, "CircularArcTool",

			// arc arrow - filled triangle
			"ArcArrowFFT.png",  // icon path
			"Elliptical Arc Arrow Filled Triangle",				// tool tip text
			ArrowDirType.No,				// arrow direction
			ArrowStyleType.FilledTriangle,		// arrow style
			null,							// override default dash style, if null use default dash style
			-1, -1,							// arrow begin and ending heads width and height
			"ArcArrowTool",				// current tool

			//  arc arrow - filled bow
			"ArcArrowFFB.png",
			"Elliptical Arc Arrow Filled Bow",
			ArrowDirType.No,
			ArrowStyleType.FilledBow,
			null,
			-1, -1,
			"ArcArrowTool",

			// arc - open angle
			"ArcArrowFOA.png",
			"Elliptical Arc Arrow Open Angle",
			ArrowDirType.No,
			ArrowStyleType.OpenAngle,
			null,
			-1, -1, "ArcArrowTool",

			// arc - open half angle
			"ArcArrowFOHA.png",
			"Elliptical Arc Arrow Open Half Angle",
			ArrowDirType.No,
			ArrowStyleType.OpenHalfAngle,
			null,
			-1, -1, "ArcArrowTool",

			// Open Block
			"ArrowOpenBlock.png",
			"Arrow Open Block",
			ArrowDirType.No,
			ArrowStyleType.OpenBlock,
			null,
			20, 20, "ArrowTool",

			// Open Block Dashed
			"ArrowOpenBlockDash.png",
			"Arrow Open Block with Dash",
			ArrowDirType.No,
			ArrowStyleType.OpenBlock,
			DashStyle.Dash,
			20, 20,"ArrowTool", 

			// Block
			"ArrowBlock.png",
			"Arrow Block",
			ArrowDirType.No,
			ArrowStyleType.Block,
			null, 20, 20,"ArrowTool",
			 
			// Filled Block
			"ArrowFilledBlock.png",
			"Arrow Filled Block",
			ArrowDirType.No,
			ArrowStyleType.FilledBlock,
			null,
			20, 20, "ArrowTool"
		};
	}
}
