/*
 * Turns an XML configuration into a live Windows Forms and SandBar user interface in two passes.
 * The first pass expands include attributes, optionally merges add-ins and mirrors every XML node
 * as a Widget in XML order. The second pass, InitWidgetTree, walks that tree parents first. For
 * each widget it builds the control, tool or action its element name selects, stores it in
 * Widget.Component and attaches it to the component the parent widget already holds. Instance
 * state set during the second pass (cached actions and listeners, persisted palette choices, the
 * shared menu tool, the first data Sgroup tool, the default-tool flag) makes later elements depend
 * on earlier ones, so element order in the XML matters.
 */
using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.Utils.Win32Util;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TD.SandBar;


namespace CALSARIX.Draw.Gui
{
	/// <summary>
	/// XMLControls class. Handles instantiation of Windows Forms controls from an xml file
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class XMLControls
	{
		/// <summary>
		/// Only set by InitTool, when a MultiTool whose text is "MENUTOOL" in any letter case is
		/// met a second time. For example, the first &lt;multitool text="MenuTool"&gt; is
		/// registered in editor.MultiTools; the second resolves to that registered instance, and
		/// this field is set to it.
		/// </summary>
		private MultiTool menuTool;
		public MultiTool MenuTool
		{
			get
			{
				return menuTool;
			}
			set
			{
				menuTool = value;
			}
		}

		/// <summary>
		/// InitWidgetComponent compares each Widget.TypeName against these with ==, so the string
		/// given here, the XML element's local name, decides which initializer runs.
		/// </summary>
		static public NodeProperty ACTION =  NodeProperty.Create("action");
		static public NodeProperty TOOL =  NodeProperty.Create("tool");
		static public NodeProperty PALETTE =  NodeProperty.Create("palette");
		static public NodeProperty PALETTESTRIP =  NodeProperty.Create("palettestrip");
		static public NodeProperty MENUITEM =  NodeProperty.Create("menuitem");
		static public NodeProperty MENUBAR =  NodeProperty.Create("menubar");
		static public NodeProperty MENUSTRIP =  NodeProperty.Create("menustrip");
		static public NodeProperty TOOLBAR =  NodeProperty.Create("toolbar");
		static public NodeProperty ATOMTOOLBAR =  NodeProperty.Create("atomtoolbar");
		static public NodeProperty BONDTOOLBAR =  NodeProperty.Create("bondtoolbar");
		static public NodeProperty SEQUENCEEDITORTOOLBAR =  NodeProperty.Create("sequencetoolbar");
		static public NodeProperty SEQUENCEEDITORTOOLBUTTON =  NodeProperty.Create("sequencetoolbutton");
		static public NodeProperty ARROWTOOLBAR =  NodeProperty.Create("arrowtoolbar");
		static public NodeProperty MENU =  NodeProperty.Create("menu");
		static public NodeProperty MENUSTRIPITEM =  NodeProperty.Create("menustripitem");
		static public NodeProperty DMENU =  NodeProperty.Create("dmenu");
		static public NodeProperty SEPARATOR =  NodeProperty.Create("separator");
		static public NodeProperty LABEL =  NodeProperty.Create("label");
		static public NodeProperty CHECKBOX =  NodeProperty.Create("checkbox");
		static public NodeProperty RICHTEXTLABEL =  NodeProperty.Create("richtextlabel");
		static public NodeProperty CUSTOMCOMBOBOX =  NodeProperty.Create("customcombobox");
		static public NodeProperty MULTITOOL =  NodeProperty.Create("multitool");
		static public NodeProperty DIALOG =  NodeProperty.Create("dialog");
		static public NodeProperty POPUP =  NodeProperty.Create("popup");
		static public NodeProperty BUTTON =  NodeProperty.Create("button");
		static public NodeProperty RADIOGROUP =  NodeProperty.Create("radiogroup");
		static public NodeProperty RADIOBUTTON =  NodeProperty.Create("radiobutton");
		static public NodeProperty COMBOBOX =  NodeProperty.Create("combobox");
		static public NodeProperty SELECTION =  NodeProperty.Create("selection");
		static public NodeProperty PANEL =  NodeProperty.Create("panel");
		static public NodeProperty TEXTBOX =  NodeProperty.Create("textbox");
		static public NodeProperty SPACE =  NodeProperty.Create("space");
		static public NodeProperty CONTROL =  NodeProperty.Create("control");
		static public NodeProperty SHORTCUTS =  NodeProperty.Create("shortcuts");
		static public NodeProperty SHORTCUT =  NodeProperty.Create("shortcut");
		static public NodeProperty CHECKTYPES =  NodeProperty.Create("checktypes");
		static public NodeProperty CHECKTYPE =  NodeProperty.Create("checktype");
		static public NodeProperty CHECKS =  NodeProperty.Create("checks");
		static public NodeProperty CHECK =  NodeProperty.Create("check");
		static public NodeProperty FONTCOMBOBOX =  NodeProperty.Create("fontcombobox");
		static public NodeProperty FONTSIZECOMBOBOX =  NodeProperty.Create("fontsizecombobox");
		static public NodeProperty FONTTOOLBAR =  NodeProperty.Create("fonttoolbar");
		static public NodeProperty MAINTOOLBAR =  NodeProperty.Create("maintoolbar");
		static public NodeProperty MAINTOOLSTRIP =  NodeProperty.Create("maintoolstrip");
		static public NodeProperty MAINPANEL =  NodeProperty.Create("mainpanel");
		/// <summary>
		/// The XML element name is the string, not the field name: TEMPLATE_SELECTOR matches
		/// &lt;templatedirectory&gt; and is built as a tool, while TEMPLATEGROUP_SELECTOR matches
		/// &lt;templatetoolbarmanager&gt;.
		/// </summary>
		static public NodeProperty TEMPLATE_SELECTOR =  NodeProperty.Create("templatedirectory");
		static public NodeProperty FOLDER =  NodeProperty.Create("folder");
		static public NodeProperty TEMPLATEGROUP_SELECTOR =  NodeProperty.Create("templatetoolbarmanager");
		static public NodeProperty TEMPLATEGROUP =  NodeProperty.Create("templatetoolbar");
		static public NodeProperty ABBREVIATIONGROUP = NodeProperty.Create("abbreviationtoolbar");

		/// <summary>
		/// All generic element names
		/// </summary>
		public const String NAME = "name";
		public const String TEXT = "text";
		public const string CLASS = "class";
		/// <summary>
		/// An attribute called "button" on tool elements. When the parent is a ResizableToolbar,
		/// InitTool passes its value to Type.GetType to choose the toolbar button class.
		/// </summary>
		public const String BUTTONCLASS = "button";
		public const String IMAGE = "image";
		public const String FILE = "file";
		public const String COMMAND = "command";
		public const String VALUE = "value";

		public const String HELP = "help";

		public const String WIDTH = "width";
		public const String HEIGHT = "height";
		public const String TOOLTIP = "tooltip";

		public const String MINIMUM = "minimum";
		public const String MAXIMUM = "maximum";

		public const String TRIGGER = "trigger";

		public const String TITLE = "title";
		public const String BGCOLOR = "bgcolor";
		public const String FGCOLOR = "fgcolor";
		public const String LAYOUT = "layout";
		public const String MARGIN = "margin";
		public const String VARIABLE = "variable";
		public const String VISIBLE = "visible";
		public const String ENABLED = "enabled";
		public const String SELECTED = "selected";
		public const String PATH = "path";

		public const String CUSTOM_FILE = "customfile";

		/// <summary>
		/// Holds the first DataSGroupTool created. Each later DataSGroupTool gets its field names
		/// copied from this one, after InitWidget has been called on this one.
		/// </summary>
		private DataSGroupTool dataSgroupTool = null;

		public const String TARGET = "target";
		public const String TYPE = "type";

		public const String STATE = "state";

		public const String EXEC = "exec";

		public const String LISTENER = "listener";
		public const String SHORTCUTSTR = "shortcut";
		public const String BORDER = "border";
		public const String EDITABLE = "editable";
		public const String SELECT = "select";
		public const String ALIGNMENT = "align";

		public const String RESIZABLE = "resizable";
		public const String READONLY = "readonly";
		public const String ALLOW_DROP = "allowdrop";

		public const String ADD_IN_CLASS = "addinclass";
		public const String ADD_IN_ASSEMBLY_PATH = "addInAssemblyPath";
		public const String STYLE = "style";
		public const String SEQUENCE = "sequence";

		/// <summary>
		/// Values of the type attribute on &lt;control&gt; elements. InitControl matches them
		/// exactly, together with the "combobox" element name.
		/// </summary>
		public const String TOOLBARBUTTON = "toolbarbutton";
		public const String TOOLSTRIPBUTTON = "toolstripbutton";
		public const String TOOLSTRIPDDBUTTON = "toolstripdropdownbutton";
		public const String TOOLSTRIPSPLITBUTTON = "toolstripsplitbutton";
		public const String REQUIRED = "required";
		public const String DOCK = "dock";
		/// <summary>
		/// Read only by InitAbbreviationGroup and passed unchanged to the MolTypeGroup constructor,
		/// like EXTRATEMPLATES.
		/// </summary>
		public const String TOOLBARTYPE = "toolbarType";

		public const String EXTRATEMPLATES = "extraTemplates";

		/// <summary>
		/// InitDialog upper-cases this attribute's value into DialogWidget.Position.
		/// </summary>
		public const String STARTPOSITION = "start_position";

		/// <summary>
		/// Set on a menu widget whose text equals an earlier sibling's TEXT attribute.
		/// InitEditorAction then attaches child actions to that earlier sibling's component, so two
		/// &lt;menu text="File"&gt; elements fill one menu.
		/// </summary>
		private static NodeProperty REALPARENT =  NodeProperty.Create("real parent");

		/// <summary>
		/// Instantiated actions and listeners, keyed by class name
		/// </summary>
		internal Hashtable editorActions = new Hashtable();

		/// <summary>
		/// key used to get the Palette Persistence string from user.config
		/// </summary>
		public const String PALETTE_PERSISTENCE = "Percistency.Palettes";

		/// <summary>
		/// Margin in pixels around all panels;
		/// </summary>
		public const int panelMargin = 1;

		/// <summary>
		/// Determines what DefaultDrawingTool is to be drawn.
		/// </summary>
		private DefaultDrawingTool tool = (DefaultDrawingTool)Enum.Parse(typeof(DefaultDrawingTool), DrawUtil.GetUserKey("DefaultDrawingTool", DefaultDrawingTool.Automatic.ToString()));

		/// <summary>
		/// Tooltip texts of the palette entries to restore, from a user key split on '|'. For
		/// example, "Bond|Ring" gives {"Bond", "Ring"}. It stays null until a toolbar with a
		/// non-empty stored value is initialised.
		/// </summary>
		private string[] PalettePersistence = null;
		/// <summary>
		/// Becomes true once SetDefaultDrawingTool has picked a multitool. Later multitools then
		/// leave the default alone; a tool's own default="true" attribute bypasses this flag.
		/// </summary>
		private bool _IsDefaultToolSet = false;

		/// <summary>
		/// Same as the two-argument overload with add-in merging turned on.
		/// </summary>
		public static Widget CreateWidgetTreeImpl(XmlDocument configDOM)
		{
			return CreateWidgetTreeImpl(configDOM, true);
		}

		/// <summary>
		/// The steps run in order: includes are expanded into the DOM, the root's debug and
		/// popupsErrors attributes configure Log, add-ins are merged, and then the widget tree is
		/// built with no parent.
		/// </summary>
		public static Widget CreateWidgetTreeImpl(XmlDocument configDOM, bool MergeAddins)
		{
			MergeIncludes(configDOM, configDOM);
			// DocumentElement is read only after the merge, because an include attribute on the
			// root element replaces that element in the document.
			XmlElement root = configDOM.DocumentElement;

			// Log.LogErrors changes only when the attribute is present; Log.PopupErrors below
			// follows the same rule.
			XmlAttribute logErrors = root.Attributes["debug"];
			if (logErrors != null)
			{
				Log.LogErrors = logErrors.Value.StringToBoolean();
			}

			XmlAttribute popupErrors = root.Attributes["popupsErrors"];
			if (popupErrors != null)
			{
				Log.PopupErrors = popupErrors.Value.StringToBoolean();
			}

			if (MergeAddins)
			{
				CALSARIX.Draw.Editor.AddIns.MergeAddIns(configDOM);
			}

			return CreateWidgetTreeImpl(root, null);
		}

		/// <summary>
		/// Recursively replaces each element that carries an include attribute with the first
		/// non-comment top-level node of the named document, then descends into the replacement.
		/// Nested includes are therefore expanded too. Only the first include attribute of an
		/// element is honoured.
		/// </summary>
		private static void MergeIncludes(XmlDocument doc, XmlNode root)
		{
			XmlAttributeCollection attributes = root.Attributes;
			if (attributes != null)
			{
				for (int i = 0; i < attributes.Count; i++)
				{
					// The source is looked up first as an embedded resource with exactly this
					// name. Then it is tried as a file path, and if that file does not exist, as a
					// file under the install directory.
					if (attributes[i].Name == "include")
					{
						String fileName = attributes[i].Value;
						XmlDocument tempDoc = new XmlDocument();
						Stream embedded = GetResource(fileName);
						if (embedded != null)
						{
							tempDoc.Load(embedded);
						}
						else
						{
							try
							{
								// FileInfo throws ArgumentException for malformed paths. That is
								// swallowed so the name is passed unchanged to XmlDocument.Load,
								// which reports the real error.
								if (!new FileInfo(fileName).Exists)
								{
									String dir = DrawUtil.GetInstallDirectoryFileOrFolder(fileName);
									if (new FileInfo(dir).Exists)
									{
										fileName = dir;
									}
								}
							}
							catch (ArgumentException) { }
							tempDoc.Load(fileName);
						}
						XmlNode node = tempDoc.FirstChild;
						// Leading comments are dropped so the replacement is the included
						// document's first real node rather than a comment.
						while (node != null && node.NodeType == XmlNodeType.Comment)
						{
							tempDoc.RemoveChild(node);
							node = tempDoc.FirstChild;
						}

						// An included document holding nothing but comments leaves the element in
						// place; its children are still visited below.
						if (node == null) break;

						// ImportNode deep-copies the node into the target document, which
						// ReplaceChild requires. root is then redirected so the loop below walks
						// the included content.
						XmlNode importNode = doc.ImportNode(node, true);
						root.ParentNode.ReplaceChild(importNode, root);
						root = importNode;
						break;
					}
				}
			}

			// The loop indexes ChildNodes live. Because each replacement swaps one node for one
			// node inside this list, the count and the positions stay valid while children are
			// processed.
			for (int i = 0; i < root.ChildNodes.Count; i++)
			{
				XmlNode childNode = root.ChildNodes[i];
				MergeIncludes(doc, childNode);
			}

		}

		/// <summary>
		/// Builds the widget for configNode, then recurses over every child node in document order.
		/// Text and comment nodes also become widgets, with local names such as "#text", which
		/// InitWidgetComponent later ignores.
		/// </summary>
		public static Widget CreateWidgetTreeImpl(XmlNode configNode, Widget parentWidget)
		{
			Widget root = CreateWidget(configNode, parentWidget);
			if (configNode != null)
			{
				foreach (XmlNode childNode in configNode.ChildNodes)
				{
					CreateWidgetTreeImpl(childNode, root);
				}
			}
			return root;
		}

		/// <summary>
		/// A null node, or one without a local name, yields a widget typed "defaultRoot". Only
		/// &lt;dialog&gt; gets the DialogWidget subclass, which InitDialog casts to.
		/// </summary>
		public static Widget CreateWidget(XmlNode configNode, Widget parentWidget)
		{
			String configNodeName = "defaultRoot";
			if (configNode != null)
			{
				if (configNode.LocalName != null)
				{
					configNodeName = configNode.LocalName;
				}
			}

			Widget newWidget = null;

			NodeProperty newNodeType = NodeProperty.Create(configNodeName, 4);
			if (newNodeType == DIALOG)				{newWidget = new DialogWidget(newNodeType);}
			else									{newWidget = new Widget(newNodeType);}

			// This lets InitWidgetTree and InitWidget fetch the children in XML order through
			// Node.XML_CHILD_ORDER.
			newWidget.MaintainXMLChildOrderFlag = true;

			if (parentWidget != null) parentWidget.AddChild(newWidget);
			newWidget.Node = configNode;
			return newWidget;
		}

		/// <summary>
		/// Initialises the widget before its children, because child initializers read the parent's
		/// Component. Children are then initialised depth-first in XML order. A failing child makes
		/// the result false but does not stop its siblings. If the widget's own initialisation
		/// fails, its children are skipped. Only InitTool can report failure, when a required tool
		/// could not be created.
		/// </summary>
		public bool InitWidgetTree(Widget editorWidget2, GenericEditorModule ed)
		{
			bool isSuccess = false;
			Widget root = editorWidget2;
			if (root != null)
			{

				if (!InitWidgetComponent(ref root, ed))
				{
					isSuccess = false;
				}
				else
				{
					isSuccess = true;
					ArrayList vChildren = root.GetChildrenOfType(Node.XML_CHILD_ORDER);
					if (vChildren != null)
					{
						for (int i = 0; i < vChildren.Count; ++i)
						{
							Widget node = vChildren[i] as Widget;
							if (!InitWidgetTree(node, ed))
							{
								// A failed child means a required tool was missing. The emptiness
								// checks below run only in that case.
								isSuccess = false;
								// check for empty multitool on toolbar or empty palette
								if (root.TypeName == (MULTITOOL) && ((MultiTool)root.Component).IsEmpty)
								{
									// A multitool left without tools is removed from the
									// SandBarMultiButton that holds it, so no empty entry remains.
									MultiTool mt = (MultiTool)root.Component;
									Widget parentW = Widget.GetParentWidget(root);
									if (parentW != null)
									{
										object parentC = parentW.Component;
										if (parentC is SandBarMultiButton)
										{
											SandBarMultiButton splitb = (SandBarMultiButton) parentC;
											splitb.Remove(mt);
										}
									}
								}
								else if (root.TypeName == (PALETTE) && ((SandBarMultiButton)root.Component).Items.Count <= 0)
								{
									// A palette whose split button ended up with no items is taken
									// off its ResizableToolbar in the same way.
									SandBarMultiButton mb = (SandBarMultiButton)root.Component;
									Widget parentW = Widget.GetParentWidget(root);
									if (parentW != null)
									{
										object parentC = parentW.Component;
										if (parentC is ResizableToolbar)
										{
											ResizableToolbar rtb = (ResizableToolbar) parentC;
											ToolbarItemBase splitb = mb;
											(rtb).Items.Remove(splitb);
										}
									}
								}
							}
						}
					}
					// Runs after the children so a palette's items, added by its child tools,
					// exist when the persisted selection is restored.
					PostInitWidgetComponent(root, ed);
				}
			}
			return isSuccess;
		}

		/// <summary>
		/// Only the coordinates whose xloc or yloc attribute is present are replaced. For example,
		/// xloc="10" alone changes X to 10 and keeps Y. Int32.Parse throws on non-numeric text.
		/// </summary>
		private void GetWidgetLocation(Widget widget, ref Point location)
		{
			String value = widget.GetAttributeValue("xloc");
			if ((value != null) && (value.Length > 0))
			{
				location.X = Int32.Parse(value);
			}

			value = widget.GetAttributeValue("yloc");
			if ((value != null) && (value.Length > 0))
			{
				location.Y = Int32.Parse(value);
			}
		}

		/// <summary>
		/// Same rule for the width attribute: absent or empty leaves the passed width unchanged.
		/// </summary>
		private void GetWidgetWidth(Widget widget, ref int width)
		{
			String value = widget.GetAttributeValue(WIDTH);
			if ((value != null) && (value.Length > 0))
			{
				width = Int32.Parse(value);
			}
		}

		/// <summary>
		/// This function does some post-init configuration work, such as
		/// restoring the persisted selection of a palette button.
		/// </summary>
		/// <param name="widget"></param>
		/// <param name="ed"></param>
		public void PostInitWidgetComponent(Widget widget, GenericEditorModule ed)
		{
			// Palettes are the only widget type with a post-children step.
			if (widget.TypeName == (PALETTE))
			{
				PostInitPaletteButton(widget, ed);
			}
		}

		/// <summary>
		/// Picks the initializer from the widget's type name. Names not listed, for example popup,
		/// shortcuts or "#text", create no component and return true. Popup widgets therefore have
		/// no component, and menu items below them look past them to the grandparent.
		/// </summary>
		public bool InitWidgetComponent(ref Widget widget, GenericEditorModule ed)
		{
			NodeProperty componentType = widget.TypeName;
			// initialize UI element
			if (componentType == MENU)//menu
			{
				SplashScreen.SplashScreen.SetReferencePoint();
				SplashScreen.SplashScreen.SetStatus("Initializing Menu");
				InitMenu(widget);
			}
			else if (componentType == MENUSTRIP)
			{
				SplashScreen.SplashScreen.SetReferencePoint();
				SplashScreen.SplashScreen.SetStatus("Initializing Menu Strip");
				InitMenuStrip(widget);
			}
			else if (componentType == DMENU)//dynamic menu
			{
				InitDynamicMenu(widget, ed);
			}
			else if (componentType == TOOLBAR)//toolbar
			{
				InitSandBarToolBar(widget, DockStyle.None, ed);
				ResizableToolbar toolbar = ((ResizableToolbar)widget.Component);
				toolbar.DockLine = 2;
			}
			else if (componentType == ATOMTOOLBAR)//Atom Toolbar
			{
				InitAtomToolBar(widget, DockStyle.None, ed);
			}
			else if (componentType == BONDTOOLBAR)//Bond Toolbar
			{
				InitBondToolBar(widget, DockStyle.None, ed);
			}
			else if (componentType == ARROWTOOLBAR)//Arrow Toolbar
			{
				InitArrowToolBar(widget, DockStyle.None, ed);
			}
			else if (componentType == SEQUENCEEDITORTOOLBAR)//Sequence Editor Toolbar
			{
				InitSequenceEditorToolBar(widget, DockStyle.None, ed);
			}
			else if (componentType == MENUBAR)//menu bar
			{
				SplashScreen.SplashScreen.SetReferencePoint();
				SplashScreen.SplashScreen.SetStatus("Initializing Menu bar");
				InitMenuBar(widget);
			}
			else if (componentType == MENUSTRIPITEM)//menu strip item
			{
				SplashScreen.SplashScreen.SetReferencePoint();
				SplashScreen.SplashScreen.SetStatus("Initializing Menu strip item");
				InitMenuStripItem(widget);
			}
			else if (componentType == PALETTE)//palette
			{
				SplashScreen.SplashScreen.SetReferencePoint();
				SplashScreen.SplashScreen.SetStatus("Initializing palette");
				InitPaletteButton(widget, ed);
			}
			else if (componentType == PALETTESTRIP)//toolbar
			{
				SplashScreen.SplashScreen.SetReferencePoint();
				SplashScreen.SplashScreen.SetStatus("Initializing Palette strip");
				InitSandBarToolBar(widget, DockStyle.None, ed);
			}
			else if (componentType == SEPARATOR)//separator
			{
				InitSeparator(widget);
			}
			else if (componentType == ACTION)//action
			{
				InitEditorAction(widget, ed);
			}
			else if (componentType == LABEL)//label
			{
				InitLabel(widget, ed);
			}
			else if (componentType == TOOL
				||  componentType == TEMPLATE_SELECTOR)//tool
			{
				
				// Tools and multitools are the only branches whose result can be false; every
				// other branch returns true.
				return InitTool(widget, ed, false);
			}
			else if (componentType == MULTITOOL)//multitool
			{
				return InitTool(widget, ed, true);
			}
			else if (componentType == MENUITEM)//menuitem
			{
				InitMenuItem(widget);
			}
			else if (componentType == CHECKBOX)//checkbox
			{
				InitCheckBox(widget, ed);
			}
			else if (componentType == CUSTOMCOMBOBOX)//custom combobox
			{
				InitCustomComboBox(widget, ed);
			}
			else if (componentType == RICHTEXTLABEL)//rich text label
			{
				InitRichTextLabel(widget, ed);
			}
			else if (componentType == DIALOG)//dialog
			{
				InitDialog((DialogWidget)widget, ed);
			}
			else if (componentType == COMBOBOX)//combobox
			{
				InitComboBox(widget, ed, true);
			}
			else if (componentType == BUTTON)//button
			{
				InitButton(widget, ed);
			}
			else if (componentType == RADIOGROUP)//radiogroup
			{
				InitRadioGroup(widget);
			}
			else if (componentType == RADIOBUTTON)//radiobutton
			{
				InitRadioButton(widget, ed);
			}
			else if (componentType == SELECTION)//selection
			{
				InitSelection(widget);
			}
			else if (componentType == PANEL || componentType == MAINPANEL)//panel
			{
				if (componentType == MAINPANEL)
				{
					SplashScreen.SplashScreen.SetReferencePoint();
					SplashScreen.SplashScreen.SetStatus("Initializing mainpanel");
				}
				InitPanel(widget);
			}
			else if (componentType == FOLDER)
			{
				InitFolder(widget);
			}
			else if (componentType == TEMPLATEGROUP_SELECTOR)
			{
				// The widget itself gets no component here; the selector object is stored on the
				// editor, which must be an EditorModule.
				InitTemplateGroupSelector(widget, ed);
			}
			else if (componentType == TEMPLATEGROUP)
			{
				InitTemplateGroup(widget);
			}
			else if( componentType == ABBREVIATIONGROUP)
			{
				InitAbbreviationGroup(widget, ed);
			}
			else if (componentType == TEXTBOX)//textbox
			{
				InitTextBox(widget);

			}
			else if (componentType == SPACE)
			{
				InitSpace(widget);
			}
			else if (componentType == CONTROL)//control
			{
				InitControl(widget, ed);
			}
			else if (componentType == FONTCOMBOBOX)
			{
				InitFontCombobox(widget, ed);
			}
			else if (componentType == FONTSIZECOMBOBOX)
			{
				InitFontSizeCombobox(widget, ed);
			}
			else if (componentType == FONTTOOLBAR || componentType == MAINTOOLBAR)
			{
				InitFontToolBar(widget, ed);
			}
			else if (componentType == MAINTOOLSTRIP)
			{
				InitMainToolStrip(widget, ed);
			}
			return true;
		}

		/// <summary>
		/// ed is cast with as to EditorModule, and the new selector receives the editor and this
		/// widget.
		/// </summary>
		private void InitTemplateGroupSelector(Widget widget, GenericEditorModule ed)
		{
			(ed as EditorModule).TemplGroupSelector = new TemplateGroupSelector(ed, widget);
		}

		/// <summary>
		/// Builds a classic WinForms ToolBar with an empty ImageList. InitControl later fills that
		/// list as &lt;control type="toolbarbutton"&gt; children are added. Location and width come
		/// from xloc, yloc and width when present.
		/// </summary>
		private void InitFontToolBar(Widget widget, GenericEditorModule ed)
		{
			System.Windows.Forms.ToolBar toolBar = new System.Windows.Forms.ToolBar();

			// preset default location and width
			Point location = toolBar.Location;
			int width = toolBar.Width;
			// The ImageList must exist before any button is added: InitControl sets each button's
			// ImageIndex to the list's current count.
			toolBar.ImageList = new ImageList();

			toolBar.SuspendLayout();
			toolBar.Appearance = ToolBarAppearance.Flat;

			// reset location and width with value defined in xml
			GetWidgetLocation(widget, ref location);
			GetWidgetWidth(widget, ref width);
			toolBar.Location = location;
			toolBar.Width = width;
			toolBar.ResumeLayout(false);

			widget.Component = toolBar;

			toolBar.Dock = DockStyle.None;
			toolBar.BorderStyle = BorderStyle.None;

			toolBar.Divider = false;

			XMLControls.AddComponentToParent(widget, toolBar);
		}

		/// <summary>
		/// The parent widget's component is expected to be a SandBar ToolBar; the combo box goes
		/// straight into its Items with a minimum width of 60.
		/// </summary>
		private void InitFontSizeCombobox(Widget widget, GenericEditorModule ed)
		{
			FontSizeComboBox FSlist = new FontSizeComboBox();
			FSlist.MinimumControlWidth = 60;
			widget.Component = FSlist;

			String tooltip = widget.GetAttributeValue(TOOLTIP);
			if ((tooltip != null) && (tooltip.Length > 0))
			{
				FSlist.ToolTipText = tooltip;
			}

			// The as-cast yields null for any other parent component type.
			TD.SandBar.ToolBar toolBar = Widget.GetParentWidget(widget).Component as TD.SandBar.ToolBar;
			toolBar.Items.Add(FSlist);
		}

		/// <summary>
		/// Same pattern as the font size box, with a minimum width of 180 and the tooltip taken
		/// from the tooltip attribute.
		/// </summary>
		private void InitFontCombobox(Widget widget, GenericEditorModule ed)
		{
			SplashScreen.SplashScreen.SetReferencePoint();
			FontComboBox FontList = new FontComboBox();
			FontList.MinimumControlWidth = 180;
			widget.Component = FontList;

			String tooltip = widget.GetAttributeValue(TOOLTIP);
			if ((tooltip != null) && (tooltip.Length > 0))
			{
				FontList.ToolTipText = tooltip;
			}
			TD.SandBar.ToolBar toolBar = Widget.GetParentWidget(widget).Component as TD.SandBar.ToolBar;
			toolBar.Items.Add(FontList);
		}

		/// <summary>
		/// The toolbar is not closable and has a fixed InvariantGuid. It is not attached to any
		/// parent here; it is only stored in widget.Component.
		/// </summary>
		private static void InitMainToolStrip(Widget widget, GenericEditorModule ed)
		{
			ResizableToolbar tb = new ResizableToolbar();
			tb.InvariantGuid = new Guid("fbd8e91e-0c9d-4923-8367-8f1bbaaceae1");
			tb.Text = "File/Text Toolbar";
			tb.Closable = false;
			(ed as EditorModule).ButtonSizeChangedEvent += new EditorModule.ResizeEventHandler(tb.ResizeCallBack);
			// The subscription just before this line hooks the toolbar's ResizeCallBack to the
			// editor's ButtonSizeChangedEvent, so it follows button-size changes; that event
			// requires ed to be an EditorModule.
			widget.Component = tb;
		}

		/// <summary>
		/// Creates a legacy MainMenu as the widget's component, writes a console notice and
		/// attaches it to nothing.
		/// </summary>
		public void InitMenuBar(Widget widget)
		{
			System.Windows.Forms.MainMenu mainMenu = new System.Windows.Forms.MainMenu();
			System.Console.WriteLine("menus should be converted to toolStripMenus.");
			widget.Component = mainMenu;
		}

		/// <summary>
		/// The MenuStrip becomes the target that InitMenu and InitMenuStripItem add top-level items
		/// to.
		/// </summary>
		public void InitMenuStrip(Widget widget)
		{
			System.Windows.Forms.MenuStrip mainMenu = new System.Windows.Forms.MenuStrip();
			widget.Component = mainMenu;
		}

		/// <summary>
		/// Restores the persisted palette choice. Items are checked in button order against every
		/// persisted string, and the first item whose tooltip matches any entry is moved to, then
		/// the method returns. For example, with tooltips "Bond" then "Ring" and persisted {"Ring",
		/// "Bond"}, "Bond" is chosen.
		/// </summary>
		public void PostInitPaletteButton(Widget widget, GenericEditorModule ed)
		{
			SandBarMultiButton splitButton = (SandBarMultiButton)widget.Component;
			if (PalettePersistence != null)
			{
				foreach (ToolMenuItem item in splitButton.Items)
				{
					foreach (String startWith in PalettePersistence)
					{
						if (item.ToolTipText != null && item.ToolTipText.Equals(startWith))
						{
							splitButton.MoveToMenuItemWithoutSelecting(item);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Init the Widget to a Sandbar Atom Toolbar.
		/// </summary>
		/// <param name="widget">The widget to initialize.</param>
		/// <param name="dockStyle">How it should dock.</param>
		/// <param name="ed">The generic Editor Module.</param>
		public void InitAtomToolBar(Widget widget,DockStyle dockStyle, GenericEditorModule ed)
		{
			// ed reaches the toolbar through an as-cast to EditorModule. Each toolbar kind here
			// assigns its own fixed InvariantGuid.
			AtomToolStrip toolStrip = new AtomToolStrip(ed as EditorModule, widget);
			toolStrip.InvariantGuid = new Guid("126d4c77-e31c-4c99-855c-77644d63fd2e");
			widget.Component = toolStrip;
		}

		/// <summary>
		/// Init the Widget to a Sandbar Bond Toolbar.
		/// </summary>
		/// <param name="widget">The widget to initialize.</param>
		/// <param name="dockStyle">How it should dock.</param>
		/// <param name="ed">The generic Editor Module.</param>
		public void InitBondToolBar(Widget widget,DockStyle dockStyle, GenericEditorModule ed)
		{
			BondToolStrip toolStrip = new BondToolStrip(ed as EditorModule, widget);
			toolStrip.InvariantGuid = new Guid("d62fb337-7f24-41f2-bbcb-85923258207a");
			widget.Component = toolStrip;
		}

		/// <summary>
		/// Inits the Sequence Editor Tool Bar, which is not created here.
		/// All we do here is pass the widget to the SequenceModeEx class
		/// so it can be populated at an appropriate time.
		/// </summary>
		/// <param name="widget"></param>
		/// <param name="dockStyle"></param>
		/// <param name="ed"></param>
		public void InitSequenceEditorToolBar(Widget widget,DockStyle dockStyle, GenericEditorModule ed)
		{
			// A static hand-off: each sequencetoolbar element overwrites the widget stored by the
			// previous one.
			SequenceModeEx.SeqToolBarInfoWidget = widget;
		}

		/// <summary>
		/// Init the Widget to a Sandbar Arrow Toolbar.
		/// </summary>
		/// <param name="widget">The widget to initialize.</param>
		/// <param name="dockStyle">How it should dock.</param>
		/// <param name="ed">The generic Editor Module.</param>
		public void InitArrowToolBar(Widget widget,DockStyle dockStyle, GenericEditorModule ed)
		{
			ArrowToolStrip toolStrip = new ArrowToolStrip(ed as EditorModule, widget);
			toolStrip.InvariantGuid = new Guid("0a37495c-ba96-4907-8e9d-d44e72612671");
			widget.Component = toolStrip;
		}

		/// <summary>
		/// A widget named exactly "Templates" gets the templates toolbar; any other name gets a
		/// non-closable ResizableToolbar. Both follow the editor's button size changes and become
		/// the widget's component. The toolbar joins the parent only when the parent component is a
		/// ContainerControl. It also loads the palette persistence list the first time a non-empty
		/// value is stored.
		/// </summary>
		public void InitSandBarToolBar(Widget widget, DockStyle dockStyle, GenericEditorModule ed)
		{
			ResizableToolbar tb;
			String text = widget.GetAttributeValue(NAME);
			// The comparison is case-sensitive, so "templates" gets the ordinary toolbar.
			if (text.Equals("Templates"))
			{
				tb = new ResizableTemplatesToolbar(ed);
				tb.InvariantGuid = new Guid("5232cd33-249a-4e02-9a06-bb946490f219");
			}
			else
			{
				tb = new ResizableToolbar();
				tb.Closable = false;
				tb.InvariantGuid = new Guid("d10b7bb6-4838-4cfd-a0c9-24c8a8ab30a6");
			}
			(ed as EditorModule).ButtonSizeChangedEvent += new EditorModule.ResizeEventHandler(tb.ResizeCallBack);

			NodeProperty type = widget.TypeName;

			widget.Component = tb;

			if (text != null && text.Length > 0)
			{
				tb.Text = text;
				System.Console.WriteLine( "Toolbar: " + text );
			}

			// For other parent components the toolbar is held only in widget.Component, for code
			// elsewhere to place.
			Widget parentWidget = Widget.GetParentWidget(widget);
			if (parentWidget != null)
			{
				object parentComponent = parentWidget.Component;
				if (parentComponent is ContainerControl)
				{
					ContainerControl cc = parentComponent as ContainerControl;
					cc.Controls.Add(tb);
				}
			}

			// Loaded here because palettes are children of toolbars: the list is ready before
			// PostInitPaletteButton runs for them. An empty stored value leaves it null, so the
			// next toolbar reads the key again.
			if (PalettePersistence == null)
			{
				String paletteString = DrawUtil.GetUserKey(PALETTE_PERSISTENCE);
				if (paletteString != null && paletteString.Length > 0)
				{
					// A stored value such as "Bond|Ring|Chain" yields three tooltip strings.
					char[] delimit = new char[] { '|' };
					PalettePersistence = paletteString.Split(delimit);
				}
				else
				{
					PalettePersistence = null;
				}
			}
		}

		/// <summary>
		/// Creates a DrawMenuItem, or an ImageMenuItem when the image resource loads. Its text is
		/// TEXT, else NAME, else empty, localised. COMMAND sets MenuName and visible="false" hides
		/// it. A repeat of an earlier sibling's text is recorded as REALPARENT and not attached.
		/// Otherwise the item goes to the owning tool, the parent ToolStripMenuItem or the
		/// MenuStrip.
		/// </summary>
		public void InitMenu(Widget widget)
		{
			XmlNode node = widget.Node;
			DrawMenuItem mi;

			String text = widget.GetAttributeValue(TEXT);

			if (text == null || text.Length == 0)
			{
				text = widget.GetAttributeValue(NAME);
			}

			if (text == null || text.Length == 0)
			{
				text = string.Empty;
			}

			// GetType() is XMLControls, so menu texts are localised against this class's
			// resources.
			text = LocalizeString(text, GetType());

			Image img = LoadImage(widget.GetAttributeValue(IMAGE));
			if (img != null)
			{
				mi = new ImageMenuItem(text, img);
			}
			else
			{
				mi = new DrawMenuItem(text);
			}

			String name = widget.GetAttributeValue(COMMAND);
			if (name != null && name.Length > 0)
			{
				mi.MenuName = name;
			}

			widget.Component = mi;

			String vis = widget.GetAttributeValue(VISIBLE);
			if (vis != null && vis.Length > 0)
			{
				mi.Visible = vis.StringToBoolean();
			}

			// The component is already stored above, so a duplicate menu still has one even though
			// it is never shown.
			Widget parent = Widget.GetParentWidget(widget);
			if (parent != null)
			{
				ArrayList children = parent.GetChildrenOfType(Widget.OTYPE);
				if (children != null)
				{
					// Only siblings that come before this widget are compared; the loop stops on
					// reaching itself. The sibling's raw TEXT attribute is compared with this
					// item's localised text.
					for (int i=0; i < children.Count; ++i)
					{
						Widget child = children[i] as Widget;
						if (widget == child)
						{
							break;
						}
						String childText = child.GetAttributeValue(TEXT);
						if (childText.Equals(text))
						{
							widget.SetProperty(REALPARENT, child);
							// should be no need to move on since the child will have been modified
							return;
						}
					}

				}

				// Inside a popup, the item goes to the tool two levels up, filed under the popup's
				// trigger. Directly under a tool, it uses its own trigger. MultiTools are excluded
				// in both cases.
				object parentComponent = parent.Component;
				if (parent.TypeName == POPUP)
				{
					object component = Widget.GetParentWidget(parent).Component;
					if (component is GenericEditorTool && !(component is MultiTool))
					{
						String setTrigger = parent.GetAttributeValue(TRIGGER);
						(component as GenericEditorTool).AddToMenuItems(mi, setTrigger);
					}
				}
				else
				{
					if (parentComponent is GenericEditorTool && !(parentComponent is MultiTool))
					{
						String trigger = widget.GetAttributeValue(TRIGGER);
						(parentComponent as GenericEditorTool).AddToMenuItems(mi, trigger);
					}
					else if (parentComponent is ToolStripMenuItem)
					{
						ToolStripMenuItem tsmi = parentComponent as ToolStripMenuItem;
						tsmi.DropDown.Items.Add(mi);
					}
					else if (parentComponent is MenuStrip)
					{
						MenuStrip tsmi = parentComponent as MenuStrip;
						tsmi.Items.Add(mi);
					}
				}
			}
		}

		/// <summary>
		/// Mirrors InitMenu but always builds a plain ToolStripMenuItem. It also checks MenuStrip
		/// and ToolStripMenuItem parents before popup and tool parents, and has no COMMAND
		/// handling.
		/// </summary>
		public void InitMenuStripItem(Widget widget)
		{
			XmlNode node = widget.Node;
			ToolStripMenuItem mi;

			String text = widget.GetAttributeValue(TEXT);

			if (text == null || text.Length == 0)
			{
				text = widget.GetAttributeValue(NAME);
			}

			if (text == null || text.Length == 0)
			{
				text = string.Empty;
			}

			text = LocalizeString(text, GetType());

			Image img = LoadImage(widget.GetAttributeValue(IMAGE));
			mi = new ToolStripMenuItem();
			if (img != null)
			{
				mi.Image = img;
			}
			if (text != null)
			{
				mi.Text = text;
			}

			widget.Component = mi;

			String vis = widget.GetAttributeValue(VISIBLE);
			if (vis != null && vis.Length > 0)
			{
				mi.Visible = vis.StringToBoolean();
			}

			Widget parent = Widget.GetParentWidget(widget);
			if (parent != null)
			{
				ArrayList children = parent.GetChildrenOfType(Widget.OTYPE);
				if (children != null)
				{
					for (int i=0; i < children.Count; ++i)
					{
						Widget child = children[i] as Widget;
						if (widget == child)
						{
							break;
						}
						String childText = child.GetAttributeValue(TEXT);
						if (childText.Equals(text))
						{
							widget.SetProperty(REALPARENT, child);
							// should be no need to move on since the child will have been modified
							return;
						}
					}

				}

				object parentComponent = parent.Component;

				// A MenuStrip parent takes the item at the top level; a ToolStripMenuItem parent
				// takes it as a drop-down child.
				if (parentComponent is MenuStrip)
				{
					(parentComponent as MenuStrip).Items.Add(mi);
				}
				else if (parentComponent is ToolStripMenuItem)
				{
					(parentComponent as ToolStripMenuItem).DropDownItems.Add(mi);
				}
				else
				{
					if (parent.TypeName == POPUP)
					{
						object component = Widget.GetParentWidget(parent).Component;
						if (component is GenericEditorTool && !(component is MultiTool))
						{
							String setTrigger = parent.GetAttributeValue(TRIGGER);
							(component as GenericEditorTool).AddToMenuItems(mi, setTrigger);
						}
					}
					else if (parentComponent is GenericEditorTool && !(parentComponent is MultiTool))
					{
						String trigger = widget.GetAttributeValue(TRIGGER);
						(parentComponent as GenericEditorTool).AddToMenuItems(mi, trigger);
					}
				}
			}
		}

		/// <summary>
		/// Builds a menu item whose contents are supplied at run time. The item is attached like
		/// InitMenu's items. The processor class named by the class attribute is then constructed
		/// with (ed, widget) and hooked to the opening of the parent's or its own drop-down,
		/// depending on the interfaces it implements.
		/// </summary>
		public void InitDynamicMenu(Widget widget, GenericEditorModule ed)
		{
			XmlNode node = widget.Node;
			DrawMenuItem mi;

			// Unlike the other menus, the text comes only from NAME.
			String text = widget.GetAttributeValue(NAME);
			text = LocalizeString(text, GetType());
			Image img = LoadImage(widget.GetAttributeValue(IMAGE));
			if (img != null)
			{
				mi = new ImageMenuItem(text, img);
			}
			else
			{
				mi = new DrawMenuItem(text);
			}

			widget.Component = mi;

			Widget parent = Widget.GetParentWidget(widget);
			if (parent != null)
			{
				object parentComponent = parent.Component;
				if (parent.TypeName == POPUP)
				{
					object component = Widget.GetParentWidget(parent).Component;
					if (component is GenericEditorTool && !(component is MultiTool))
					{
						String setTrigger = parent.GetAttributeValue(TRIGGER);
						(component as GenericEditorTool).AddToMenuItems(mi, setTrigger);
					}
				}
				else
				{
					if (parentComponent is GenericEditorTool && !(parentComponent is MultiTool))
					{
						String trigger = widget.GetAttributeValue(TRIGGER);
						(parentComponent as GenericEditorTool).AddToMenuItems(mi, trigger);
					}
					else if (parentComponent is ToolStripMenuItem)
					{
						ToolStripMenuItem tsmi = parentComponent as ToolStripMenuItem;
						tsmi.DropDown.Items.Add(mi);
					}
				}
			}

			// Type.GetType needs a name it can resolve from here, such as an assembly-qualified
			// name; the constructor must accept (editor, widget).
			Type dynMenuProcessorClass = Type.GetType(widget.GetAttributeValue(CLASS));
			object[] args = new object[] { ed, widget };
			object menuProcessor = Activator.CreateInstance(dynMenuProcessorClass, args);

			// A popup listener is told its item and runs whenever the parent drop-down opens; the
			// parent component is cast to ToolStripMenuItem for this.
			if (menuProcessor is IMenuPopupListener
				&& parent != null)
			{
				(menuProcessor as IMenuPopupListener).MenuItem = mi;
				(parent.Component as ToolStripMenuItem).DropDownOpening 
					+= new EventHandler((menuProcessor as IMenuPopupListener).MenuPopup);
			}

			// Check for dynamic menu item class
			IDynamicMenu dynamicMenuListener = menuProcessor as IDynamicMenu;
			// An IDynamicMenu processor is called each time this item's own drop-down opens.
			if (dynamicMenuListener != null)
			{
				// Need at least one menuItem, because can't detect a popup event
				// if the menu is empty
				if (mi.DropDown.Items.Count <= 0)
				{
					mi.DropDown.Items.Add("[no item]");
				}
				mi.DropDownOpening += new EventHandler(dynamicMenuListener.Popup);
			}
		}

		/// <summary>
		/// Builds a Label, applies the common widget settings, alignment, image or autosize, and
		/// style font, and attaches it to the parent. With variable="true", widget.Component
		/// becomes a VariableComponents that holds the label, the widget's command and the raw TEXT
		/// as its template.
		/// </summary>
		public void InitLabel(Widget widget, GenericEditorModule editor)
		{
			Label label = new Label();
			widget.Component = label;

			// InitWidget must follow the Component assignment, because it reads that component for
			// visibility, size, text and colours.
			InitWidget(widget, editor);
			String align = widget.GetAttributeValue(ALIGNMENT);
			if (align != null)
			{
				if (align.ToLower().StartsWith("center"))
				{
					label.TextAlign = ContentAlignment.MiddleCenter;
				}
				else if (align.ToLower().StartsWith("right"))
				{
					label.TextAlign = ContentAlignment.MiddleRight;
				}
				else // left is default
				{
					label.TextAlign = ContentAlignment.MiddleLeft;
				}
			}

			// The label joins the parent before the optional VariableComponents swap below, so the
			// parent keeps the real Label.
			XMLControls.AddComponentToParent(widget, label);

			String name = widget.GetAttributeValue(NAME);
			if (name != null && name.Length > 0)
			{
				label.Name = LocalizeString(name, GetType());
			}

			// AutoSize is turned on only when there is no image, so an image label keeps the size
			// InitWidget gave it.
			Image img = LoadImage(widget.GetAttributeValue(IMAGE));
			if (img != null)
			{
				label.Image = img;
			}
			else
			{
				label.AutoSize = true;
			}

			// TEXT is stored raw as the template, not localised.
			String variableStr = widget.GetAttributeValue(VARIABLE);
			if (variableStr != null && variableStr.Length > 0 && variableStr.StringToBoolean())
			{
				VariableComponents vc = new VariableComponents();
				ArrayList components = new ArrayList();
				ArrayList commands = new ArrayList();
				components.Add(label);
				commands.Add(widget.Command);
				vc.Components = components;
				vc.Commands = commands;
				vc.Widget = widget;
				vc.TemplateString = widget.GetAttributeValue(TEXT);

				widget.Component = vc;
			}

			Font font = StyleToFont(widget);
			if (font != null)
			{
				label.Font = font;
			}
		}

		/// <summary>
		/// Builds a Button that routes Click to widget.ActionPerformed. Its DialogResult comes from
		/// the literal text. It then gets image and style font and is attached through
		/// AddComponentToParent.
		/// </summary>
		public void InitButton(Widget widget, GenericEditorModule editor)
		{
			Button button = new Button();
			widget.Component = button;

			InitWidget(widget, editor);
			// Wired before the text is set; setting text does not raise Click.
			button.Click += new EventHandler(widget.ActionPerformed);
			String text = widget.GetAttributeValue(TEXT);
			if (text != null)
			{
				button.Text = text;

				// Matching is exact and case-sensitive: "OK" gives OK, while "Ok" falls to Ignore.
				// Every text gets a result other than None, and in a modal WinForms form a button
				// with any such result closes the form with it.
				switch (text)
				{
					case "OK" :
						button.DialogResult = DialogResult.OK;
						break;
					case "Yes" :
						button.DialogResult = DialogResult.Yes;
						break;
					case "No" :
						button.DialogResult = DialogResult.No;
						break;
					case "Cancel" :
						button.DialogResult = DialogResult.Cancel;
						break;
					default :
						button.DialogResult = DialogResult.Ignore;
						break;
				}
			}

			Image img = LoadImage(widget.GetAttributeValue(IMAGE));
			if (img != null)
			{
				button.Image = img;
			}

			Font font = StyleToFont(widget);
			if (font != null)
			{
				button.Font = font;
			}

			XMLControls.AddComponentToParent(widget, button);
		}

		/// <summary>
		/// Maps the style attribute, compared without regard to case, to the menu font in bold,
		/// italic or both. Any other non-empty value gives the regular menu font. Null is returned
		/// only when the attribute is absent or empty, so callers keep the control's own font.
		/// </summary>
		private static Font StyleToFont(Widget widget)
		{
			Font font = null;

			String fontType = widget.GetAttributeValue(STYLE);
			if ((fontType != null) && (fontType.Length > 0))
			{
				if (string.Compare(fontType, "bold", true) == 0)
				{
					font = new Font(SystemInformation.MenuFont, FontStyle.Bold);
				}
				else if (string.Compare(fontType, "italic", true) == 0)
				{
					font = new Font(SystemInformation.MenuFont, FontStyle.Italic);
				}
				else if (string.Compare(fontType, "bolditalic", true) == 0)
				{
					font = new Font(SystemInformation.MenuFont, FontStyle.Bold | FontStyle.Italic);
				}
				else
				{
					font = new Font(SystemInformation.MenuFont, FontStyle.Regular);
				}
			}
			return font;
		}

		/// <summary>
		/// Puts a control into the parent widget's container. If this widget has its own wrapper
		/// panel, created by InitWidget when it has children, the panel goes in with the control
		/// inside it. The return is false only when a parent exists and the component is not a
		/// Control; no parent at all counts as success.
		/// </summary>
		protected internal static bool AddComponentToParent(Widget mto, Component component)
		{
			Widget parentWidget = Widget.GetParentWidget(mto);
			// Non-null only when InitWidget created or adopted a panel for this widget's children.
			Panel panel = mto.Panel;
			if (parentWidget != null)
			{
				object parentComponent = parentWidget.Component;
				// For a Panel parent the control goes through AddToPanel into the parent widget's
				// Panel property. InitWidget set that property to the panel itself when the panel
				// has children.
				if (component is Control)
				{
					if (parentComponent is Form)
					{
						if (panel == null)
						{
							(parentComponent as Form).Controls.Add(component as Control);
						}
						else
						{
							panel.Controls.Add(component as Control);
							(parentComponent as Form).Controls.Add(panel);
						}
					}
					else if (parentComponent is Panel)
					{
						AddToPanel(mto, parentWidget, component as Control, panel);
					}
					else if (parentComponent is System.Windows.Forms.ToolBar)
					{
						if (panel == null)
						{
							(parentComponent as System.Windows.Forms.ToolBar).Controls.Add(component as Control);
						}
						else
						{
							panel.Controls.Add(component as Control);
							(parentComponent as System.Windows.Forms.ToolBar).Controls.Add(panel);
						}
					}
					else
					{
						// Any other parent component, for example a RadioGroup or a tool, is
						// reached through the wrapper panel that InitWidget gave the parent
						// widget; with none, nothing is added.
						Panel parentPanel = parentWidget.Panel;
						if (parentPanel != null)
						{
							if (panel == null)
							{
								parentPanel.Controls.Add(component as Control);
							}
							else
							{
								panel.Controls.Add(component as Control);
								parentPanel.Controls.Add(panel);
							}
						}
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The RadioGroup is not itself added to a container. Its wrapper panel from InitWidget,
		/// which holds the child buttons, is added to the parent control or to the parent's own
		/// panel.
		/// </summary>
		public void InitRadioGroup(Widget mto)
		{
			RadioGroup buttonGroup = new RadioGroup();
			mto.Component = buttonGroup;

			InitWidget(mto, null);
			Widget parentWidget = Widget.GetParentWidget(mto);
			Panel panel = mto.Panel;
			if (parentWidget != null)
			{
				object parentComponent = parentWidget.Component;
				if (parentComponent is Control)
				{
					(parentComponent as Control).Controls.Add(panel);
				}
				else
				{
					Panel parentPanel = parentWidget.Panel;
					if (parentPanel != null)
					{
						parentPanel.Controls.Add(panel);
					}
				}
			}

		}

		/// <summary>
		/// Builds a RadioButton, checked when the widget value equals "selected" in any case. The
		/// button gets alignment, variable wrapping, image and font, and registers with the nearest
		/// RadioGroup ancestor before being placed through AddComponentToParent.
		/// </summary>
		public void InitRadioButton(Widget widget, GenericEditorModule editor)
		{
			RadioButton button = new RadioButton();
			widget.Component = button;

			InitWidget(widget, editor);
			// Hooked before Checked is set, so a preselected button raises ActionPerformed during
			// initialisation; an unselected one does not, since false is already the value.
			button.CheckedChanged += new EventHandler(widget.ActionPerformed);
			String val = widget.WidgetValue;
			if (val != null && val.ToUpper().Equals(SELECTED.ToUpper()))
			{
				button.Checked = true;
			}
			else
			{
				button.Checked = false;
			}

			String align = widget.GetAttributeValue(ALIGNMENT);
			if (align != null)
			{
				if (align.ToLower().StartsWith("center"))
				{
					button.TextAlign = ContentAlignment.MiddleCenter;
				}
				else if (align.ToLower().StartsWith("right"))
				{
					button.TextAlign = ContentAlignment.MiddleRight;
				}
				else // left is default
				{
					button.TextAlign = ContentAlignment.MiddleLeft;
				}
			}

			String variableStr = widget.GetAttributeValue(VARIABLE);
			if (variableStr != null && variableStr.Length > 0 && variableStr.StringToBoolean())
			{
				VariableComponents vc = new VariableComponents();
				ArrayList components = new ArrayList();
				ArrayList commands = new ArrayList();
				components.Add(button);
				commands.Add(widget.Command);
				vc.Components = components;
				vc.Commands = commands;
				vc.Widget = widget;
				vc.TemplateString = widget.GetAttributeValue(TEXT);
				widget.Component = vc;
			}

			Image img = LoadImage(widget.GetAttributeValue(IMAGE));
			if (img != null)
			{
				button.Image = img;
			}

			Font font = StyleToFont(widget);
			if (font != null)
			{
				button.Font = font;
			}

			Widget parentWidget = Widget.GetParentWidget(widget);
			if (parentWidget != null)
			{
				object parentComponent = parentWidget.Component;
				// Type.GetType with a namespace-qualified name and no assembly name resolves only
				// types in the calling assembly or mscorlib.
				Widget radioGroupWidget = Widget.GetAncestortWidgetOfType(widget, Type.GetType(("CALSARIX.Draw.Gui.RadioGroup")));
				if (radioGroupWidget != null)
				{
					RadioGroup grp = (RadioGroup)radioGroupWidget.Component;
					if (grp != null)
					{
						grp.AddRadioButton(button);
					}
				}
			}

			XMLControls.AddComponentToParent(widget, button);
		}

		/// <summary>
		/// Builds a Panel with optional border and margin, dock from a lower-case keyword, and a
		/// layout. Center or right alignment gives a flow layout; anything else gives a vertical or
		/// horizontal box layout. The panel is added to a parent Form, to a parent panel through
		/// AddToPanel, or to the parent widget's wrapper panel.
		/// </summary>
		public void InitPanel(Widget widget)
		{
			Panel panel = new Panel();

			widget.Component = panel;

			InitWidget(widget, null);

			String border = widget.GetAttributeValue(BORDER);
			if (border != null && border.Length > 0 && border.StringToBoolean())
			{
				panel.BorderStyle = BorderStyle.FixedSingle;
			}

			// A margin of 0, or no margin attribute, falls back to the class-wide panelMargin of
			// 1. For example, margin="4" gives BoxLayout(panel, 4, ...).
			String marginStr = widget.GetAttributeValue(MARGIN);
			int panelMargin = 0;
			if (marginStr != null && marginStr.Length > 0)
			{
				panelMargin = Int32.Parse(marginStr);
			}

			// Matching is exact: "Top" falls to DockStyle.None, and a missing attribute leaves the
			// panel's default dock.
			String dockStr = widget.GetAttributeValue(DOCK);
			if (dockStr != null)
			{
				switch (dockStr)
				{
					case "top" :
						panel.Dock = DockStyle.Top;
						break;
					case "bottom" :
						panel.Dock = DockStyle.Bottom;
						break;
					case "left" :
						panel.Dock = DockStyle.Left;
						break;
					case "right" :
						panel.Dock = DockStyle.Right;
						break;
					case "fill" :
						panel.Dock = DockStyle.Fill;
						break;
					default :
						panel.Dock = DockStyle.None;
						break;
				}
			}

			String layoutStr = widget.GetAttributeValue(LAYOUT);
			bool isHorz;
			if (layoutStr != null && layoutStr.ToUpper().Equals("horizontal".ToUpper()))
			{
				isHorz = true;
			}
			else
			{
				isHorz = false;
			}

			// The flow layout is attached through its Container property and is not stored as
			// widget.LayoutManager, unlike the box layout.
			String alignStr= widget.GetAttributeValue(ALIGNMENT);
			if (alignStr != null && (alignStr.ToLower().StartsWith("center")
					|| alignStr.ToLower().StartsWith("right")))
			{
				FlowLayoutManager boxLayout = new FlowLayoutManager();
				if (alignStr.ToLower().StartsWith("center"))
				{
					boxLayout.Align = Alignment.Center;
				}
				else
				{
					boxLayout.Align = Alignment.Right;
				}
				boxLayout.Container = panel;
			}
			else
			{
				BoxLayout boxLayout = null;
				if (panelMargin != 0)
				{
					boxLayout = new BoxLayout(panel, panelMargin, isHorz);
				}
				else
				{
					boxLayout = new BoxLayout(panel, XMLControls.panelMargin, isHorz);
				}
				widget.LayoutManager = boxLayout;
				panel.ControlAdded += new ControlEventHandler(widget.Component_Layout_Changed);
				panel.ControlAdded += new ControlEventHandler(widget.Component_Layout_Changed);
			}

			// A system colour change is forwarded to each child control by
			// panel_SystemColorsChanged.
			panel.SystemColorsChanged += new EventHandler(panel_SystemColorsChanged);

			Widget parent = Widget.GetParentWidget(widget);
			// This is the panel's own Panel property: InitWidget above set it to the panel itself
			// whenever it has children. AddToPanel then skips adding the panel into itself and
			// adds it to the parent's panel.
			Panel parentPanel = widget.Panel;
			if (parent != null)
			{
				object parentComponent = parent.Component;
				if (parentComponent is Form)
				{
					Form frm = (Form)parentComponent;
					frm.Controls.Add(panel);
				}
				else if(parentComponent is Panel)
				{
					AddToPanel(widget, parent, panel, parentPanel);
				}
				else
				{
					Panel pane = parent.Panel;
					if (pane != null)
					{
						pane.Controls.Add(panel);
					}
				}
			}
		}

		/// <summary>
		/// Builds the SandBarMultiButton behind a palette, titled with TEXT, else NAME, else empty,
		/// localised. It is added only to a ResizableToolbar parent. Child tools add themselves to
		/// it in InitTool.
		/// </summary>
		public void InitPaletteButton(Widget widget, GenericEditorModule ed)
		{
			SandBarMultiButton splitButton = new SandBarMultiButton();
			widget.Component = splitButton;

			String text = widget.GetAttributeValue(TEXT);
			if (text == null || text.Length == 0)
			{
				text = widget.GetAttributeValue(NAME);
			}

			if (text == null || text.Length == 0)
			{
				text = string.Empty;
			}
			splitButton.Text = LocalizeString(text, GetType());

			Widget parentWid = Widget.GetParentWidget(widget);
			if (parentWid != null)
			{
				object parentComp = parentWid.Component;
				// Any other parent leaves the button reachable only through widget.Component.
				if (parentComp is ResizableToolbar)
				{
					(parentComp as ResizableToolbar).Items.Add(splitButton);
				}
			}
		}

		/// <summary>
		/// Instantiates the action described by the widget, registers it with
		/// the editor and hooks it into its parent menu, toolbar or done action.
		/// </summary>
		/// <param name="widget">The widget describing the action.</param>
		/// <param name="ed">The generic Editor Module.</param>
		private void InitEditorAction(Widget widget, GenericEditorModule ed)
		{
			try
			{
				// The whole body sits in one try, so a failure for one action is logged and tree
				// initialisation continues.
				XmlNode node = widget.Node;
				GenericEditorAction action = null; // the action

				String className = widget.GetAttributeValue(CLASS);

				// file and exec are used for instantiating Cheshire Actions (checkmol, checkreaction)
				String fileName = widget.GetAttributeValue(FILE);
				String execString = widget.GetAttributeValue(EXEC);
				String isVisibleString = widget.GetAttributeValue(VISIBLE); //"Visible" only when this entry exists, and "false"
				bool isVisible = true;
				if (!String.IsNullOrEmpty(isVisibleString) && isVisibleString.ToLower().Equals("false"))
				{
					isVisible = false;
				}


				// Empty file and exec attributes are normalised to null. When both are given, exec
				// wins: file="a" with exec="b" keeps only "b" for the caching below.
				if (fileName != null && fileName.Length <= 0)
				{
					fileName = null;
				}

				if (execString != null && execString.Length <= 0)
				{
					execString = null;
				}

				if (fileName != null && execString != null)
				{
					fileName = null; // make sure only one is set.
				}

				//Instantiating an action.
				Type t = null;
				object actionInstance = null;
				try
				{


					// t is null when the name cannot be resolved. The catch below logs the
					// resulting Activator failure for Cheshire classes; other classes are reported
					// explicitly.
					t = Type.GetType(className);
					object[] constructorArgs = { ed, widget };

					// if it is a Cheshire Action we are only going to
					// have one of these at a time and check for
					// file / exec uniqueness:
					if (className.ToLower().EndsWith("cheshireaction"))
					{
						// Cheshire actions are cached per class name in editorActions. The entry
						// is a single instance at first and becomes a Hashtable keyed by file or
						// exec once a second distinct source appears.
						if (this.editorActions[className] == null)
						{
							actionInstance = Activator.CreateInstance(t, constructorArgs);
							this.editorActions[className] = actionInstance;
						}
						else if (fileName != null || execString != null)
						{
							// get the "master" reference first.
							object masterObj = this.editorActions[className];
							// The per-source table already exists: its instance for this file or
							// exec is reused, or created and stored.
							if (masterObj is Hashtable)
							{
								if (fileName != null)
								{
									actionInstance = ((Hashtable)masterObj)[fileName];
									if (actionInstance == null)
									{
										actionInstance = Activator.CreateInstance(t, constructorArgs);
										((Hashtable)masterObj)[fileName] = actionInstance;
									}
								}
								else
								{
									actionInstance = ((Hashtable)masterObj)[execString];
									if (actionInstance == null)
									{
										actionInstance = Activator.CreateInstance(t, constructorArgs);
										((Hashtable)masterObj)[execString] = actionInstance;
									}
								}
							}
							else if (masterObj is CheshireAction)
							{
								// first get Master File or Exec command
								bool viewFile = false;
								String masterFileXorExec;
								// The stored single instance is compared by its own FileName, or
								// by its ExecString when it has no FileName. A file element never
								// matches an exec master, and the reverse also holds.
								if (((CheshireAction)masterObj).FileName != null)
								{
									masterFileXorExec = ((CheshireAction)masterObj).FileName;
									if (fileName != null)
									{
										viewFile = (fileName.Equals(masterFileXorExec));
									}
									else
									{
										viewFile = false;
									}
								}
								else
								{
									masterFileXorExec = ((CheshireAction)masterObj).ExecString;
									if (fileName != null)
									{
										viewFile = false;
									}
									else
									{
										viewFile = (execString.Equals(masterFileXorExec));
									}
								}

								// Same source: the master instance is reused. A different source
								// replaces the entry with a table {masterSource: master,
								// newSource: newInstance}. For example, masters for "a" then "b"
								// give {a, b}, and a later "b" finds its instance in the table.
								if (viewFile)
								{
									actionInstance = masterObj;
								}
								else
								{
									Hashtable table = Hashtable.Synchronized(new Hashtable());
									table[masterFileXorExec] = masterObj;
									actionInstance = Activator.CreateInstance(t, constructorArgs);
									if (fileName != null)
									{
										table[fileName] = actionInstance;
									}
									else
									{
										table[execString] = actionInstance;
									}
									this.editorActions.Remove(className);
									this.editorActions[className] = table;
								}
							}
							else
							{
								actionInstance = Activator.CreateInstance(t, constructorArgs);
							}
						}
						else
						{
							actionInstance = this.editorActions[className];
						}
					}
					else // not a Cheshire Action, so create normally.
					{
						// Non-Cheshire classes get a new instance for every element; no caching
						// applies.
						if (t == null)
						{
							Log.Error(null, "Class not found: " + className + " for " + widget.GetAttributeValue(TEXT) + widget.GetAttributeValue(NAME));
						}
						else
						{
							actionInstance = Activator.CreateInstance(t, constructorArgs);
						}
					}
				}
				catch (Exception ex)
				{
					// Activator wraps constructor exceptions in TargetInvocationException, so the
					// inner exception's message is logged.
					if (ex.InnerException != null)
					{
						ex = ex.InnerException;
					}

					Log.Error(null, "Error instantiating " + className + " for " + widget.GetAttributeValue(TEXT) + widget.GetAttributeValue(NAME) + "\n" + ex.Message);
				}

				// Only GenericEditorAction instances are registered; anything else leaves action
				// null.
				if (actionInstance != null && actionInstance is GenericEditorAction)
				{
					action = (GenericEditorAction)actionInstance;
					ed.AddAction(action); // for keystrokes in case there is no menu item for some actions
				}

				// Label and tooltip are localised against the action's own type, or against
				// XMLControls when the class was not found.
				String label = widget.GetAttributeValue(TEXT);
				if (label == null || label.Length == 0)
				{
					label = widget.GetAttributeValue(NAME);
				}
				label = LocalizeString(label, t);


				SplashScreen.SplashScreen.SetStatus("Initializing Action " + label);

				String toolTip = LocalizeString(widget.GetAttributeValue(TOOLTIP), t);

				// image
				String imagename = widget.GetAttributeValue(IMAGE);

				// The image is searched in the action type's assembly.
				Image img = null;
				if (imagename != string.Empty)
				{
					img = LoadImage(imagename, t);
				}

				// Short cut
				Keys shortcutKeys = Keys.None;
				String shortcutKeyString = widget.GetAttributeValue(SHORTCUTSTR);
				try
				{
					// Shortcut text is normalised before KeysConverter parses it. For example,
					// "Ctrl+Del" becomes "Ctrl+Delete" and then "Control+Delete". "Ctrl+Delete"
					// first becomes "Ctrl+Deleteete", which the second Replace turns back into
					// "Delete". A parse failure is logged and leaves Keys.None.
					if (shortcutKeyString != null && shortcutKeyString.Length > 0)
					{
						// The second Replace undoes what the first does to an already complete
						// "Delete".
						shortcutKeyString = shortcutKeyString.Replace("Del", "Delete").Replace("Deleteete", "Delete");
						shortcutKeyString = shortcutKeyString.Replace("Ctrl", "Control");
						KeysConverter kc = new KeysConverter();
						shortcutKeys = (Keys)kc.ConvertFromInvariantString(shortcutKeyString);
					}
				}
				catch (Exception ex)
				{
					if (ex.InnerException != null)
					{
						ex = ex.InnerException;
					}

					Log.Error(null, "Error instantiating " + className + " for " + widget.GetAttributeValue(TEXT) + widget.GetAttributeValue(NAME) + "\n" + ex.Message);
				}

				// filename
				fileName = widget.GetAttributeValue(FILE);
				if (fileName != null && fileName.Length > 0 && action != null && action is IGetSetFileName)
				{
					// we dont want to load all files at once, but instead load them as the editor goes
					((IGetSetFileName)action).FileName = fileName;
				}

				// enabled
				bool isEnabled = DrawUtil.ParseBoolean(widget.GetAttributeValue(ENABLED), true);

				// add an event listener:
				String listenerClass = widget.GetAttributeValue(LISTENER);
				// A listener class named on the action is constructed with (ed, widget) once per
				// class name and cached in editorActions, so every action naming it shares one
				// instance. Construction errors are swallowed.
				if (listenerClass != null && listenerClass.Length > 0)
				{
					Type oType = null;
					object propListener = null;
					try
					{
						oType = Type.GetType(listenerClass);
						object[] constructorArgs = { ed, widget };

						// The listener's PerformAction is subscribed to this action's ActionEvent
						// only when the listener is a GenericEditorAction.
						if (this.editorActions[listenerClass] == null)
						{
							propListener = Activator.CreateInstance(oType, constructorArgs);
							this.editorActions[listenerClass] = propListener;
						}
						else
						{
							propListener = this.editorActions[listenerClass];
						}
					}
					catch (Exception)
					{
					}

					if (propListener != null && propListener is GenericEditorAction)
					{
						action.ActionEvent += new ActionPerformedEventHandler(((GenericEditorAction)propListener).PerformAction);
					}
				}

				// The component may be null when no action could be created; menu placement below
				// still happens.
				widget.Component = action;
				Widget rw = Widget.GetParentWidget(widget);
				if (rw != null)
				{
					// A duplicate menu redirects the action to the earlier menu that InitMenu
					// recorded as REALPARENT.
					Widget realW = rw.GetProperty(REALPARENT) as Widget;
					if (realW != null)
					{
						rw = realW;
					}
					object comp = rw.Component;
					// Under a DoneAction, the action only listens for its DoneEvent and gets no
					// UI.
					if (comp is DoneAction)
					{
						(comp as DoneAction).DoneEvent
							+= new System.ComponentModel.CancelEventHandler(action.DoneActionPerformed);
					}
					else if (comp is ToolStripMenuItem)
					{
						// Builds the menu entry with optional image; Tag carries the action for
						// later lookup.
						ToolStripMenuItem mi;
						if (img == null)
						{
							mi = new ToolStripMenuItem(label);
						}
						else
						{
							mi = new ToolStripMenuItem(label, img);
						}

						mi.Tag = action;
						// The entry is enabled only when the attribute allows it and an instance
						// exists, so a missing class shows a greyed item.
						mi.Enabled = (isEnabled && (actionInstance != null));
						mi.Visible = isVisible;
						// Set before the item is added: Mono registers a menu shortcut only then.
						if (shortcutKeys != Keys.None)
						{
							mi.ShortcutKeys = shortcutKeys;
						}

						(comp as ToolStripMenuItem).DropDownItems.Add(mi);

						// A popup-listener action runs each time the parent menu opens. On close,
						// XMLControls_DropDownClosed sets every item under the parent enabled,
						// whatever its earlier state.
						if (action is IMenuPopupListener)
						{
							(action as IMenuPopupListener).MenuItem = mi;
							(comp as ToolStripMenuItem).DropDownOpening += new EventHandler((action as IMenuPopupListener).MenuPopup);
							(comp as ToolStripMenuItem).DropDownClosed += new EventHandler(XMLControls_DropDownClosed);
						}
					
						// Init runs before Click is wired, and only when an action exists. The
						// handler is wrapped with EventHandlerWrapper.Wrap.
						if (action != null)
						{
							action.Init(mi);
							mi.Click += EventHandlerWrapper.Wrap(new EventHandler(action.PerformAction));
						}
					}
					else if (comp is TD.SandBar.ToolBar)
					{
						// Under a SandBar ToolBar the action becomes an image-only single button
						// that fires on Activate.
						SandBarSingleButton b = new SandBarSingleButton(img);
						if (action != null)
						{
							action.Init(b);
							b.Activate += EventHandlerWrapper.Wrap(new EventHandler(action.PerformAction));
						}
						(comp as TD.SandBar.ToolBar).Items.Add(b);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors outside the instantiation block are logged with the inner exception's
				// message and not rethrown.
				if (ex.InnerException != null)
				{
					ex = ex.InnerException;
				}

				Log.Error(null, "Error instantiating for " + widget.GetAttributeValue(TEXT) + widget.GetAttributeValue(NAME) + "\n" + ex.Message);
			}
		}

		/// <summary>
		/// Recursively goes through the children of a ToolStripItem and enables all of the children
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void XMLControls_DropDownClosed(object sender, EventArgs e)
		{
			// sender is the parent ToolStripMenuItem whose drop-down just closed.
			RecursiveEnable(sender as ToolStripItem);
		}

		/// <summary>
		/// Recursively sets every child of a toolstripitem enabled
		/// </summary>
		/// <param name="item">the toolStripItem</param>
		static private void RecursiveEnable(ToolStripItem item)
		{
			// Depth-first: all nested drop-down items are enabled before the item itself.
			if (item is ToolStripDropDownItem)
			{
				ToolStripDropDownItem t = item as ToolStripDropDownItem;
				foreach (ToolStripItem t1 in t.DropDown.Items)
				{
					RecursiveEnable(t1);
				}
			}

			item.Enabled = true;
		}

		/// <summary>
		/// Instantiates the tool described by the widget, registers it with
		/// the editor and adds it to its parent palette, toolbar or multitool.
		/// </summary>
		/// <param name="widget">The widget describing the tool.</param>
		/// <param name="editor">The generic Editor Module.</param>
		/// <param name="isMultiTool">Whether a missing class means a plain MultiTool.</param>
		public bool InitTool(Widget widget, GenericEditorModule editor, bool isMultiTool)
		{
			XmlNode node = widget.Node;

			String className = widget.GetAttributeValue(CLASS);

			// The splash status gets the class's last name segment, dot included. For example,
			// "A.B.BondTool" shows "Initializing tool.BondTool".
			if (!String.IsNullOrEmpty(className) && className.Contains("."))
			{
				String shortName = className.Substring(className.LastIndexOf("."));
				SplashScreen.SplashScreen.SetStatus("Initializing tool" + shortName);
			}

			Type t = null;

			bool compEnabled = DrawUtil.ParseBoolean(widget.GetAttributeValue(ENABLED), true);

			// instantiate the tool
			GenericEditorTool toolInstance = null;
			try
			{
				// An empty class on a <multitool> creates a plain MultiTool. For a <tool>, an
				// empty class leaves t null and nothing is created.
				if (className.Length == 0 & isMultiTool)
				{
					t = typeof(MultiTool);
					toolInstance = new MultiTool(editor, widget);
				}
				else
				{
					if (className.Length != 0)
					{
						// An unresolved class is logged once; compEnabled keeps a second error
						// from being logged.
						t = Type.GetType(className);
					}
					if (t != null)
					{
						object[] constructorArgs = { editor, widget };
						toolInstance =(GenericEditorTool)Activator.CreateInstance(t, constructorArgs);
					}
					else
					{
						if (compEnabled)
						{
							compEnabled = false;
							Log.Error(null, "Couldn't load Tool class '" + className + "' for " + widget.GetAttributeValue(NAME) + widget.GetAttributeValue(TEXT));
						}
					}
				}
			}
			catch (Exception e)
			{
				// Activator wraps constructor exceptions, so the inner DisabledToolException is
				// checked; such a tool is skipped without logging.
				if (!(e.InnerException is DisabledToolException))
				{
					Log.Error(e, "Failed to instantiate Tool " + className);
					compEnabled = false;
				}
			}
			// Without an instance, the result depends on required: when it parses as true, false
			// is returned and InitWidgetTree runs its empty multitool and palette cleanup on the
			// parent. Otherwise the element is skipped silently.
			if (toolInstance == null)
			{
				if (DrawUtil.ParseBoolean(widget.GetAttributeValue(REQUIRED)))
				{
					return false;
				}
				else
				{
					return true;
				}
			}

			//use a tools component as the default one to interact with
			String isDefaultComponent = widget.GetAttributeValue("default");
			// Boolean.Parse accepts only "true" or "false" in any case; any other non-empty value
			// throws out of InitTool.
			if (isDefaultComponent != null && isDefaultComponent.Length > 0 && Boolean.Parse(isDefaultComponent))
			{
				editor.SetDefaultTool(toolInstance);
			}

			String imagename = widget.GetAttributeValue(IMAGE);

			Image img = null;
			if (imagename != string.Empty)
			{
				// For an add-in tool the image is searched in the add-in object's assembly when it
				// has one, else in the tool type's assembly.
				if (toolInstance is AddInTool)
				{
					Type addinType = t;
					Object addIn = (toolInstance as AddInTool).addIn;
					if (addIn != null)
					{
						addinType = addIn.GetType();
					}
					img = LoadImage(imagename, addinType);
				}
				else
				{
					img = LoadImage(imagename, t);
				}
			}

			String filename = widget.GetAttributeValue(FILE);

			if (filename != null && filename.Length > 0 && t != null && toolInstance is IGetSetFileName)
			{
				// we dont want to load all files at once, but instead load them as the editor goes
				((IGetSetFileName)toolInstance).FileName = filename;
			}

			String toolTipText = widget.GetAttributeValue(TOOLTIP);

			// Tooltip and NAME fallback are localised against the tool type. A TEXT attribute is
			// used raw.
			toolTipText = LocalizeString(toolTipText, t);

			String menuItem = widget.GetAttributeValue(TRIGGER);

			String fillCustFile = widget.GetAttributeValue(CUSTOM_FILE);

			if (fillCustFile != null && fillCustFile.Length > 0)
			{
				toolInstance.CustomFileName = fillCustFile;
			}

			String toolText = widget.GetAttributeValue(TEXT);
			if (toolText == null || toolText.Length == 0)
			{
				toolText = widget.GetAttributeValue(NAME);
				toolText = LocalizeString(toolText, t);
			}

			if (toolText == null || toolText.Length == 0)
			{
				toolText = string.Empty;
			}

			// Multitools are unique by text within editor.MultiTools. The first instance is
			// registered; a later element with the same text discards its new instance and
			// continues with the registered one, so its child tools join the shared multitool.
			if (toolInstance is MultiTool)
			{
				if (editor.MultiTools[toolText] == null)
				{
					editor.MultiTools.Add(toolText, (MultiTool) toolInstance);
				}
				else
				{
					// The text comparison here ignores case: "MenuTool" and "MENUTOOL" both set
					// menuTool.
					toolInstance = (GenericEditorTool) editor.MultiTools[toolText];
					if (toolText.ToUpper().Equals("MENUTOOL"))
					{
						menuTool = (MultiTool) toolInstance;
					}
				}
				// Every multitool, new or shared, is offered as the default drawing tool.
				SetDefaultDrawingTool(toolInstance, editor, toolText);
			}
			else if (toolInstance is DataSGroupTool)
			{
				// The first DataSGroupTool is kept. Each later one gets the first one's field
				// names, after InitWidget has been called on the first.
				if (dataSgroupTool == null)
				{
					dataSgroupTool = (DataSGroupTool) toolInstance;
				}
				else
				{
					dataSgroupTool.InitWidget();
					dataSgroupTool.CopyFieldNamesTo(toolInstance as DataSGroupTool);
				}
			}

			// After deduplication this is the shared multitool, so every element with that text
			// points at one instance.
			if (toolInstance != null)
			{
				widget.Component = toolInstance;
			}

			Widget parentWidget = Widget.GetParentWidget(widget);

			if (parentWidget != null)
			{
				object parentComponent = parentWidget.Component;
				// In a palette the tool becomes an entry with image and tooltip, and keeps a
				// back-reference to the palette button.
				if (parentComponent is SandBarMultiButton)
				{
					(parentComponent as SandBarMultiButton).Add(toolInstance, img, toolTipText);
					if (toolInstance != null)
					{
						toolInstance.Button = (parentComponent as SandBarMultiButton);
					}
				}
				else if (parentComponent is ResizableToolbar)
				{
					// On a toolbar, the button type comes from the button attribute, or
					// SandBarSingleButton when it is empty. Any failure to resolve or construct
					// that type falls back to a plain SandBar ButtonItem.
					ResizableToolbar TheToolbar = parentComponent as ResizableToolbar;
					ButtonItemBase tb;
					try
					{
						// The value is passed to Type.GetType, so it must be a type name
						// resolvable from here.
						String butClass = widget.GetAttributeValue(BUTTONCLASS);
						Type ButType = typeof(SandBarSingleButton);
						if (butClass != string.Empty)
						{
							ButType = Type.GetType(butClass);
						}
						// CreateButton
						tb = (ButtonItemBase)Activator.CreateInstance(ButType);
						if (tb is IToolKeeper)
						{
							(tb as IToolKeeper).GenericTool = toolInstance;
						}
					}
					catch (Exception)
					{
						// A null type from an unresolvable name makes CreateInstance throw, which
						// lands here; so does a failed cast.
						tb = new TD.SandBar.ButtonItem();
					}
					if (toolTipText != null && toolTipText.Length > 0)
						tb.ToolTipText = toolTipText;

					if (toolInstance != null)
					{
						toolInstance.Button = tb;
					}

					// Tag carries the tool so the button can be mapped back to it.
					tb.Tag = toolInstance;

					if (img != null)
					{
						tb.Image = img;
						if (tb is ImageHolder)
						{
							(tb as ImageHolder).HeldImage = img;
						}
					}
					TheToolbar.Items.Add(tb);

					// turn on drag and drop if this is a template
					if(tb is IDropTarget)
					{
						// One button that accepts drops turns on drag and drop for the whole
						// toolbar.
						TheToolbar.AllowDrop = true;
					}
				}
				else if (parentComponent is MultiTool && toolInstance != null)
				{
					// Inside a multitool, an empty trigger attribute means "always".
					toolInstance.CalledFromMultiTool = true;

					if (menuItem.Length <= 0) menuItem = "always";
					(parentComponent as MultiTool).AddTool(toolInstance, menuItem);
				}
			}

			// a tool does not have to be held in palette
			if (toolInstance != null)
			{
				editor.AddTool(toolInstance);
			}

			return true;
		}

		/// <summary>
		/// Makes a multitool the editor's default when its text matches the user's choice. That
		/// choice is read from the DefaultDrawingTool user key at construction and defaults to
		/// Automatic. Automatic maps to "AllPurposeDrawingTool", LassoTool to "LassoTool" and
		/// SequenceTool to "SequenceEditorTool". The comparison is exact and case-sensitive, and
		/// only the first match counts.
		/// </summary>
		private void SetDefaultDrawingTool(GenericEditorTool toolInstance, GenericEditorModule ed, String toolText)
		{
			if (!this._IsDefaultToolSet)
			{
				// Any other enum value matches nothing here, so no default drawing tool is set
				// from this method.
				switch (this.tool)
				{
					case DefaultDrawingTool.Automatic:
						if (toolText.Equals("AllPurposeDrawingTool"))
						{
							ed.SetDefaultTool(toolInstance);
							this._IsDefaultToolSet = true;
						}
						break;
					
					case DefaultDrawingTool.LassoTool:
						if (toolText.Equals("LassoTool"))
						{
							ed.SetDefaultTool(toolInstance);
							this._IsDefaultToolSet = true;
						}
						break;
					
					case DefaultDrawingTool.SequenceTool:
						if (toolText.Equals("SequenceEditorTool"))
						{
							ed.SetDefaultTool(toolInstance);
							this._IsDefaultToolSet = true;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Builds a PropertiesDialog owned by the integrator when that is a Form, else unowned,
		/// with optional resizability and background colour. Children are laid out vertically in a
		/// box with margin 5. The dialog is then wired to open from its parent action, tool, menu
		/// item or button.
		/// </summary>
		public void InitDialog(DialogWidget mto, GenericEditorModule ed)
		{
			mto.Editor = ed;
			Form frm = null;
			IIntegrator integrator = ed.Integrator;
			// Any other integrator type leaves frm null, and the dialog is created without an
			// owner.
			if (integrator is Form)
			{
				frm = integrator as Form;
			}

			String title = mto.GetAttributeValue(TITLE);

			PropertiesDialog dlg;
			// Without a resizable attribute, the two-argument constructor's default applies.
			String resizable = mto.GetAttributeValue(RESIZABLE);
			if (resizable != null && resizable.Length > 0)
			{
				dlg = new PropertiesDialog(frm, title, resizable.StringToBoolean());
			}
			else
			{
				dlg = new PropertiesDialog(frm, title);
			}

			dlg.AutoScroll = true;
			mto.Component = dlg;

			InitWidget(mto, null);
			String widgetColor = mto.GetAttributeValue(BGCOLOR);
			if (widgetColor != null && widgetColor.Length > 0)
			{
				dlg.BackColor = widgetColor.StringToColor();
			}
			// The box layout is stored on the widget so the ControlAdded handlers can re-lay out
			// the dialog as children are added.
			BoxLayout boxLayout = new BoxLayout(dlg, 5, false);
			mto.LayoutManager = boxLayout;

			dlg.ControlAdded += new ControlEventHandler(mto.Component_Layout_Changed);
			dlg.ControlAdded += new ControlEventHandler(mto.Component_Layout_Changed);
			// The position string is upper-cased, so "center" and "CENTER" reach
			// DialogWidget.Position alike.
			String startPosition = mto.GetAttributeValue(STARTPOSITION);
			if (startPosition != null && startPosition.Length > 0)
			{
				mto.Position = startPosition.ToUpper();
			}
			// Updateable dialogs are not wired to a tool or menu item here; InitWidget may have
			// registered them with an IUpdater ancestor instead. Action and button parents open
			// the dialog in every case.
			Widget parent = Widget.GetParentWidget(mto);
			if (parent != null)
			{
				object parentComponent = parent.Component;
				if (parentComponent is EditorAction)
				{
					(parentComponent as EditorAction).ActionEvent += new ActionPerformedEventHandler(mto.ActionPerformed);
				}
				else if (parentComponent is GenericEditorTool)
				{
					String menuItem = mto.GetAttributeValue(TRIGGER);
					// The trigger attribute decides which of the tool's menu entries opens the
					// dialog.
					if (!mto.IsUpdateable())
					{
						(parentComponent as GenericEditorTool).AddDialogWidget(mto, mto.GetAttributeValue(TRIGGER));
					}
				}
				else if (parentComponent is ToolStripMenuItem)
				{
					if (!mto.IsUpdateable())
					{
						(parentComponent as ToolStripMenuItem).Click += new EventHandler(mto.ActionPerformed);
					}
				}
				else if (parentComponent is Button)
				{
					(parentComponent as Button).Click += new EventHandler(mto.ActionPerformed);
				}
			}
		}

		/// <summary>
		/// Builds a DrawMenuItem, an ImageMenuItem when the image loads, or, for state="title", a
		/// disabled ColorMenuItem drawn in dark blue as a header. TEXT is used raw; the NAME
		/// fallback is localised. The item is attached to a popup's tool, a direct tool or a
		/// ToolStripMenuItem parent; a MenuStrip parent is not handled.
		/// </summary>
		public void InitMenuItem(Widget widget)
		{
			XmlNode node = widget.Node;
			DrawMenuItem mi;

			String text = widget.GetAttributeValue(TEXT);
			// Only the NAME fallback is localised; TEXT goes on the item unchanged.
			if (text == null || text.Length == 0)
			{
				text = widget.GetAttributeValue(NAME);
				text = LocalizeString(text, GetType());
			}

			if (text == null || text.Length == 0)
			{
				text = string.Empty;
			}

			Image img = LoadImage(widget.GetAttributeValue(IMAGE));
			String imgState = widget.GetAttributeValue(STATE);
			if (img != null)
			{
				mi = new ImageMenuItem(text, img);
			}
			else if (imgState != null && imgState.Length > 0 && imgState.Equals(TITLE))
			{
				// An image takes precedence: state="title" with a loadable image gives a disabled
				// ImageMenuItem.
				mi = new ColorMenuItem(text, Color.DarkBlue, SystemColors.Menu, true);
			}
			else
			{
				mi = new DrawMenuItem(text);
			}

			String name = widget.GetAttributeValue(COMMAND);
			if (name != null && name.Length > 0)
			{
				mi.MenuName = name;
			}

			// A title entry is disabled so it cannot be clicked.
			if (imgState != null && imgState.Length > 0 && imgState.Equals(TITLE))
			{
				mi.Enabled = false;
			}

			widget.Component = mi;

			Widget parent = Widget.GetParentWidget(widget);
			if (parent != null)
			{
				// Legacy Menu objects are excluded; only ToolStripMenuItem parents take the item
				// into their drop-down.
				object parentComponent = parent.Component;
				if (parent.TypeName == POPUP)
				{
					object component = Widget.GetParentWidget(parent).Component;
					if (component is GenericEditorTool && !(component is MultiTool))
					{
						String setTrigger = parent.GetAttributeValue(TRIGGER);
						(component as GenericEditorTool).AddToMenuItems(mi, setTrigger);
					}
				}
				else
				{
					if (parentComponent is GenericEditorTool && !(parentComponent is MultiTool))
					{
						String trigger = widget.GetAttributeValue(TRIGGER);
						(parentComponent as GenericEditorTool).AddToMenuItems(mi, trigger);
					}
					else if (!(parentComponent is Menu) && (parentComponent is ToolStripMenuItem))
					{
						(parentComponent as ToolStripMenuItem).DropDown.Items.Add(mi);
					}
				}
			}
		}

		/// <summary>
		/// Builds a CheckBox named from COMMAND, with alignment, image and style font. It is
		/// checked when the widget value is "selected" in any case, and then attached through
		/// AddComponentToParent.
		/// </summary>
		public void InitCheckBox(Widget widget, GenericEditorModule editor)
		{
			CheckBox checkbox = new CheckBox();
			widget.Component = checkbox;

			InitWidget(widget, editor);
			// Click rather than CheckedChanged is used, so setting Checked below does not call
			// ActionPerformed.
			checkbox.Click += new EventHandler(widget.ActionPerformed);

			String name = widget.GetAttributeValue(COMMAND);
			if (name != null && name.Length > 0)
			{
				checkbox.Name = name;
			}
			String align = widget.GetAttributeValue(ALIGNMENT);
			if (align != null)
			{
				if (align.ToLower().StartsWith("center"))
				{
					checkbox.TextAlign = ContentAlignment.MiddleCenter;
				}
				else if (align.ToLower().StartsWith("right"))
				{
					checkbox.TextAlign = ContentAlignment.MiddleRight;
				}
				else // left is default
				{
					checkbox.TextAlign = ContentAlignment.MiddleLeft;
				}
			}
			Image img;

			String imagename = widget.GetAttributeValue(IMAGE);
			img = null;
			if (imagename != string.Empty)
			{
				img = LoadImage(imagename);
			}

			if (img != null)
			{
				checkbox.Image = img;
			}

			// Any other value, or none, leaves the box unchecked.
			String val = widget.WidgetValue;
			if (val != null && val.ToUpper().Equals(SELECTED.ToUpper()))
			{
				checkbox.Checked = true;
			}
			else
			{
				checkbox.Checked = false;
			}

			Font font = StyleToFont(widget);
			if (font != null)
			{
				checkbox.Font = font;
			}

			XMLControls.AddComponentToParent(widget, checkbox);
		}

		/// <summary>
		/// Builds a ComboBox from a '|'-separated values list and preselects one entry. It is named
		/// from COMMAND, gets the style font and is attached through AddComponentToParent.
		/// </summary>
		public void InitCustomComboBox(Widget widget, GenericEditorModule editor)
		{
			ComboBox combobox = new ComboBox();

			String valuesStr = widget.GetAttributeValue("values");
			if (valuesStr != null && valuesStr.Length > 0)
			{
				// For example, values="A|B|C" gives three items in that order; empty segments
				// become empty items.
				String[] valuesStrAry = valuesStr.Split('|');
				foreach(String s in valuesStrAry)
				{
					combobox.Items.Add(s);
				}
			}

			String persistencyKey = widget.GetAttributeValue("persistencykey");
			String userValue = null;
			// The key is kept in Tag, and a value already stored under it overrides the default
			// attribute.
			if (persistencyKey != null && persistencyKey.Length > 0)
			{
				combobox.Tag = persistencyKey;
				userValue = DrawUtil.GetUserKey(persistencyKey);
			}

			String selected = null;
			// A stored value wins even when it matches no item. For example, stored "D" with
			// default "C" selects index 0, not "C".
			if (userValue != null)
			{
				selected = userValue;
			}
			else
			{
				String defaultVal = widget.GetAttributeValue("default");
				if (defaultVal != null && defaultVal.Length > 0)
				{
					selected = defaultVal;
				}
			}

			if (selected != null)
			{
				for (int i = 0; i < combobox.Items.Count; ++i)
				{
					String item = combobox.Items[i] as String;
					if (selected.Equals(item))
					{
						combobox.SelectedIndex = i;
						break;
					}
				}
			}
			// With no item matched, the first item is selected; values must list at least one
			// entry, as setting SelectedIndex to 0 on an empty list throws.
			if (combobox.SelectedIndex == -1)
			{
				combobox.SelectedIndex = 0;
			}
			// Hooked after the initial selection, so initialisation does not call ActionPerformed.
			combobox.SelectedValueChanged += new EventHandler(widget.ActionPerformed);
			widget.Component = combobox;

			InitWidget(widget, editor);
			String name = widget.GetAttributeValue(COMMAND);
			if (name != null && name.Length > 0)
			{
				combobox.Name = name;
			}

			Font font = StyleToFont(widget);
			if (font != null)
			{
				combobox.Font = font;
			}

			XMLControls.AddComponentToParent(widget, combobox);
		}

		/// <summary>
		/// Builds a borderless, read-only, single-line RichTextBox on the control background so it
		/// looks like a label. It is named from COMMAND and its width follows its content.
		/// </summary>
		public void InitRichTextLabel(Widget widget, GenericEditorModule editor)
		{
			RichTextBox rtb = new RichTextBox();
			rtb.BackColor = SystemColors.Control;
			rtb.BorderStyle = BorderStyle.None;
			rtb.Multiline = false;
			rtb.ReadOnly = true;
			widget.Component = rtb;

			InitWidget(widget, editor);
			Font font = StyleToFont(widget);
			if (font != null)
			{
				rtb.Font = font;
			}

			// RichTextBox raises ContentsResized when its content size changes, and the handler
			// widens the box to match.
			rtb.ContentsResized += new ContentsResizedEventHandler(o_ContentsResized);

			String name = widget.GetAttributeValue(COMMAND);
			if (name != null && name.Length > 0)
			{
				rtb.Name = name;
			}

			XMLControls.AddComponentToParent(widget, rtb);
		}

		/// <summary>
		/// Sets the width to the content width plus 5 pixels. For example, content 120 wide gives a
		/// box 125 wide.
		/// </summary>
		private void o_ContentsResized(object sender, ContentsResizedEventArgs e)
		{
			RichTextBox rtb = (RichTextBox) sender;
			rtb.Width = e.NewRectangle.Width + 5;
		}

		/// <summary>
		/// Builds a ComboBox whose selection and text changes both reach widget.ActionPerformed. It
		/// is returned so InitControl can place it itself; addToParent is false in that case.
		/// </summary>
		public ComboBox InitComboBox(Widget mto, GenericEditorModule editor, bool addToParent)
		{
			ComboBox combobox = new ComboBox();

			mto.Component = combobox;

			InitWidget(mto, editor);
			// Items are added later by child <selection> elements. A select attribute on this
			// element then sets SelectedIndex, which raises these handlers.
			combobox.SelectedValueChanged += new EventHandler(mto.ActionPerformed);
			combobox.TextChanged += new EventHandler(mto.ActionPerformed);
			// editable="true" lets the user type; any other value restricts the box to its list.
			// Without the attribute the ComboBox default style stays.
			String strValue = mto.GetAttributeValue(EDITABLE);
			if (strValue != null && strValue.Length > 0)
			{
				if (DrawUtil.StringToBoolean(strValue))
				{
					combobox.DropDownStyle = ComboBoxStyle.DropDown;
				}
				else
				{
					combobox.DropDownStyle = ComboBoxStyle.DropDownList;
				}
			}

			Font font = StyleToFont(mto);
			if (font != null)
			{
				combobox.Font = font;
			}
			// InitControl passes false and hands the box to an IControlHolder or toolbar instead.
			if (addToParent)
			{
				XMLControls.AddComponentToParent(mto, combobox);
			}
			return combobox;
		}

		/// <summary>
		/// A &lt;selection&gt; contributes its TEXT as one item of the parent ComboBox. It is
		/// skipped when visible parses as false, and the string itself becomes the widget's
		/// component.
		/// </summary>
		public static void InitSelection(Widget mto)
		{
			String text = mto.GetAttributeValue(TEXT);

			mto.Component = text;

			Widget parent = Widget.GetParentWidget(mto);
			if (parent != null)
			{
				object parentComponent = parent.Component;
				// Only combo box parents take items, and an empty text is never added.
				if (text != String.Empty && parentComponent is ComboBox)
				{
					String vis = mto.GetAttributeValue(VISIBLE);
					if (vis != null && vis.Length > 0)
					{
						// Should eval to true for "true"
						if (DrawUtil.StringToBoolean(vis))
						{
							(parentComponent as ComboBox).Items.Add(text);
						}
					}
					else
					{
						(parentComponent as ComboBox).Items.Add(text);
					}
					// The parent's select attribute is 1-based and applies only when the item just
					// added brings the count to that number. For example, select="2" selects index
					// 1 when the second visible item is added; hidden items are not counted.
					String selectNum = parent.GetAttributeValue(SELECT);
					if (selectNum != null && selectNum.Length > 0)
					{
						int index = Int32.Parse(selectNum) - 1;
						if ((parentComponent as ComboBox).Items.Count == (index+1))
						{
							(parentComponent as ComboBox).SelectedIndex = index;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a TextBox that reports every text change to widget.ActionPerformed, with initial
		/// TEXT and style font, and attaches it through AddComponentToParent.
		/// </summary>
		public void InitTextBox(Widget mto)
		{
			TextBox textbox = new TextBox();
			mto.Component = textbox;

			InitWidget(mto, null);
			// Hooked before the initial text is set, so a non-empty TEXT raises ActionPerformed
			// once during initialisation.
			textbox.TextChanged += new EventHandler(mto.ActionPerformed);

			String text = mto.GetAttributeValue(TEXT);
			if (text != null)
			{
				textbox.Text = text;
			}

			Font font = StyleToFont(mto);
			if (font != null)
			{
				textbox.Font = font;
			}

			XMLControls.AddComponentToParent(mto, textbox);
		}

		/// <summary>
		/// Adds a ToolStripSeparator to a popup's tool, to a direct tool under its trigger, or to a
		/// drop-down parent. widget.Component is set only in the drop-down case.
		/// </summary>
		public void InitSeparator(Widget widget)
		{
			String target = widget.GetAttributeValue(TARGET);
			String type = widget.GetAttributeValue(TYPE);

			ToolStripItem item = new ToolStripSeparator();

			Widget parent = Widget.GetParentWidget(widget);
			if (parent != null)
			{
				object parentComponent = parent.Component;
				// Inside a popup the separator goes to the tool two levels up. If that tool is a
				// SeparatorTool, its ObjectType comes from target, else from type; target wins
				// when both are set.
				if (parent.TypeName == POPUP)
				{
					object component = Widget.GetParentWidget(parent).Component;
					String menuItem = parent.GetAttributeValue(TRIGGER);
					if (component is GenericEditorTool && !(component is MultiTool))
					{
						(component as GenericEditorTool).AddToMenuItems(item, menuItem);
						if (component is SeparatorTool)
						{
							if (target != null && target.Length > 0)
							{
								(component as SeparatorTool).ObjectType = target;
								return;
							}
							else if (type != null && type.Length > 0)
							{
								(component as SeparatorTool).ObjectType = type;
								return;
							}
						}
					}
				}
				else
				{
					// Directly under a tool, the separator uses its own trigger attribute.
					if (parentComponent is GenericEditorTool && !(parentComponent is MultiTool))
					{
						String trigger = widget.GetAttributeValue(TRIGGER);
						(parentComponent as GenericEditorTool).AddToMenuItems(item, trigger);
					}
					else if (parentComponent is ToolStripDropDownItem)
					{
						((ToolStripDropDownItem)parentComponent).DropDown.Items.Add(item);
						widget.Component = item;
					}
				}
			}
		}

		/// <summary>
		/// Creates a Folder from name, path and the readonly flag and hands it to a parent that
		/// implements IFolderKeeper. Other parents drop it.
		/// </summary>
		public void InitFolder(Widget widget)
		{
			String name = widget.GetAttributeValue(NAME);
			String path = widget.GetAttributeValue(PATH);
			String readOnly = widget.GetAttributeValue(READONLY);

			Folder folder = new Folder(name, path, readOnly.StringToBoolean());

			Widget parent = Widget.GetParentWidget(widget);
			if (parent != null)
			{
				object parentComponent = parent.Component;
				if (parentComponent is IFolderKeeper)
				{
					(parentComponent as IFolderKeeper).AddFolder(folder);
				}
			}
		}

		/// <summary>
		/// Same as InitFolder but creates a Group with selected and sequence flags.
		/// </summary>
		public void InitTemplateGroup(Widget widget)
		{
			String name = widget.GetAttributeValue(NAME);
			String path = widget.GetAttributeValue(PATH);
			String selected = widget.GetAttributeValue(SELECTED);
			String isSequence = widget.GetAttributeValue(SEQUENCE);

			Group group = new Group(name, path, selected.StringToBoolean(), isSequence.StringToBoolean());

			Widget parent = Widget.GetParentWidget(widget);
			if (parent != null)
			{
				object parentComponent = parent.Component;
				if (parentComponent is IFolderKeeper)
				{
					(parentComponent as IFolderKeeper).AddFolder(group);
				}
			}
		}

		public void InitAbbreviationGroup(Widget widget, GenericEditorModule ed)
		{
			// A widget that already has a component was handled before and is skipped.
			if (widget.Component != null)
				return;

			String name = widget.GetAttributeValue(NAME);
			String path = widget.GetAttributeValue(PATH);
			String selected = widget.GetAttributeValue(SELECTED);
			String isSequence = widget.GetAttributeValue(SEQUENCE);
			String toolbarType = widget.GetAttributeValue(TOOLBARTYPE);
			String extraTemplates = widget.GetAttributeValue(EXTRATEMPLATES);

			Widget parent = Widget.GetParentWidget(widget);
			if (parent != null)
			{
				object parentComponent = parent.Component;
				// The group's mode flag comes from IsModeThree when the parent is a SequenceTool,
				// and is false for any other parent.
				MolTypeGroup group = new MolTypeGroup(name, path, selected.StringToBoolean(),
					isSequence.StringToBoolean(), parentComponent is SequenceTool ? (parentComponent as SequenceTool).IsModeThree : false, toolbarType, extraTemplates);
				// A parent folder keeper takes the group. Otherwise an editor that keeps folders
				// takes it, and this widget also gets an AbbreviationToolStrip as its component.
				if (parentComponent is IFolderKeeper)
				{
					(parentComponent as IFolderKeeper).AddFolder(group);
				}
				else if (ed is IFolderKeeper)
				{
					(ed as IFolderKeeper).AddFolder(group);
					AbbreviationToolStrip abbrevBar = new AbbreviationToolStrip(ed as EditorModule, widget, group);
					widget.Component = abbrevBar;
				}
			}
			// The shared standard abbreviations are loaded from this path only if none are loaded
			// yet, or if the loaded set has no source. A loader replaces them only when its
			// InitializedFrom is non-empty, so the first element whose path loads successfully
			// wins.
			if(path != null)
			{
				if (Chemistry.Sgroup.StandardAbbreviations == null || Chemistry.Sgroup.StandardAbbreviations.InitializedFrom == null)
				{
					StandardAbbreviationLoader abbreviationLoader = new StandardAbbreviationLoader(path);
					if (abbreviationLoader != null && abbreviationLoader.InitializedFrom != null && abbreviationLoader.InitializedFrom.Length > 0)
					{
						Chemistry.Sgroup.StandardAbbreviations = abbreviationLoader;
					}
				}
			}
		}

		/// <summary>
		/// Common setup run by the initializers after they assign Component. It gives a widget with
		/// children a panel to hold them, applies visible, enabled, width, height, text and colours
		/// to a Control component, and attaches a command listener. An updateable widget is also
		/// registered with the first IUpdater ancestor that accepts its command.
		/// </summary>
		public static void InitWidget(Widget mto, GenericEditorModule editor)
		{
			ArrayList children = mto.GetChildrenOfType(Node.XML_CHILD_ORDER);

			// Only widgets with XML children get a panel, and AddComponentToParent wraps controls
			// only when this panel exists.
			if (children != null && children.Count > 0)
			{
				// A non-panel component gets a new wrapper panel with border and layout. Center or
				// right alignment uses a flow layout; anything else uses a box layout with margin
				// 1.
				if (!(mto.Component is Panel))
				{
					Panel panel = new Panel();
					mto.Panel = panel;

					String border = mto.GetAttributeValue(BORDER);
					if (border != null && border.Length > 0 && border.StringToBoolean())
					{
						panel.BorderStyle = BorderStyle.FixedSingle;
					}
					String layoutStr = mto.GetAttributeValue(LAYOUT);
					bool isHorz = false;
					if (layoutStr != null && layoutStr.ToUpper().Equals("horizontal".ToUpper()))
					{
						isHorz = true;
					}

					String alignStr= mto.GetAttributeValue(ALIGNMENT);
					if (alignStr != null && (alignStr.ToLower().StartsWith("center")
							|| alignStr.ToLower().StartsWith("right")))
					{
						FlowLayoutManager boxLayout = new FlowLayoutManager();
						if (alignStr.ToLower().StartsWith("center"))
						{
							boxLayout.Align = Alignment.Center;
						}
						else if (alignStr.ToLower().StartsWith("right"))
						{
							boxLayout.Align = Alignment.Right;
						}
						boxLayout.Container = panel;
					}
					else
					{
						BoxLayout boxLayout = new BoxLayout(panel, 1, isHorz);
						mto.LayoutManager = boxLayout;
						panel.ControlAdded +=  new ControlEventHandler(mto.Component_Layout_Changed);
					}
				}
				else
				{
					// A Panel component serves as its own child container; InitPanel and
					// AddToPanel rely on this.
					mto.Panel = (Panel) mto.Component;
				}
			}

			Object component = mto.Component;
			if (component != null)
			{
				if (component is Control)
				{
					String vis = mto.GetAttributeValue(VISIBLE);
					if (vis != null && vis.Length > 0)
					{
						(component as Control).Visible = vis.StringToBoolean();
					}
					String compEnabled = mto.GetAttributeValue(ENABLED);
					if (compEnabled != null && compEnabled.Length > 0)
					{
						(component as Control).Enabled = compEnabled.StringToBoolean();
					}
					String widthStr = mto.GetAttributeValue(WIDTH);
					if (widthStr != null && widthStr.Length > 0)
					{
						(component as Control).Width= Int32.Parse(widthStr);
					}
					String heightStr = mto.GetAttributeValue(HEIGHT);
					if (heightStr != null && heightStr.Length > 0)
					{
						(component as Control).Height = Int32.Parse(heightStr);
					}

					// The text is TEXT, else NAME, localised against XMLControls. It is set only
					// when the control has no text yet; InitButton and InitTextBox set their own
					// text afterwards.
					String text = mto.GetAttributeValue(TEXT);
					if (text == null || text.Length == 0)
					{
						text = mto.GetAttributeValue(NAME);
					}

					text = LocalizeString(text, typeof(XMLControls));

					// Only fills an empty text, so a dialog title passed to its constructor is not
					// overwritten.
					if ((component as Control).Text == null || (component as Control).Text.Length <= 0)
					{
						(component as Control).Text = text;
					}

					String widgetColor = mto.GetAttributeValue(BGCOLOR);
					if (widgetColor != null && widgetColor.Length > 0)
					{
						(component as Control).BackColor = widgetColor.StringToColor();
					}
					String foreColor = mto.GetAttributeValue(FGCOLOR);
					if (foreColor != null && foreColor.Length > 0)
					{
						(component as Control).ForeColor = foreColor.StringToColor();
					}
				}
			}

			// add an event listener:
			String listenerClass = mto.GetAttributeValue(LISTENER);
			// Unlike action listeners, a new listener instance is created for each widget, with
			// (editor, widget). Failures are swallowed, and only ICommandHandler instances are
			// subscribed.
			if (listenerClass != null && listenerClass.Length > 0)
			{
				Type oType = null;
				object propListener = null;
				try
				{
					oType = Type.GetType(listenerClass);
					object[] constructorArgs = { editor, mto };
					propListener = Activator.CreateInstance(oType, constructorArgs);
				}
				catch (Exception)
				{
				}
				if (propListener != null && propListener is ICommandHandler)
				{
					mto.CommandEventArgs += new CommandEventHandler(((ICommandHandler)propListener).CommandPerformed);
				}
			}

			// The walk goes up from the parent and stops at the first IUpdater whose
			// IsUpdateableCmd accepts this widget's command; updaters that decline are passed
			// over.
			if (mto.IsUpdateable())
			{
				Widget p = Widget.GetParentWidget(mto);
				while (p != null)
				{
					if (p.Component is IUpdater)
					{
						if ((p.Component as IUpdater).IsUpdateableCmd(mto.Command))
						{
							(p.Component as IUpdater).AddUpdateableWidget(mto);
							break;
						}
					}
					p = Widget.GetParentWidget(p);
				}
			}
		}

		/// <summary>
		/// Adds an empty Panel as fixed spacing sized by width and height. Either one alone sets
		/// just that dimension, and with neither nothing is added. A parent widget must exist,
		/// since its component is read unguarded.
		/// </summary>
		private void InitSpace(Widget mto)
		{
			Widget parentWidget = Widget.GetParentWidget(mto);
			object parentComponent = parentWidget.Component;

			String width = mto.GetAttributeValue(WIDTH);
			String height = mto.GetAttributeValue(HEIGHT);

			Panel panel = null;
			// Int32.Parse throws on non-numeric sizes.
			if (width != null && width.Length > 0 && height != null && height.Length > 0)
			{
				int realWidth = Int32.Parse(width);
				int realHeight = Int32.Parse(height);

				panel = new Panel();
				panel.Width = realWidth;
				panel.Height = realHeight;
			}
			else if (height != null && height.Length > 0)
			{
				int realHeight = Int32.Parse(height);
				panel = new Panel();
				panel.Height = realHeight;
			}
			else if (width != null && width.Length > 0)
			{
				int realWidth = Int32.Parse(width);
				panel = new Panel();
				panel.Width = realWidth;
			}

			// The spacer goes into a parent Control or, failing that, the parent's wrapper panel.
			if (panel != null)
			{

				if (parentComponent is Control)
				{
					(parentComponent as Control).Controls.Add(panel);
				}
				else
				{
					Panel parentPanel = parentWidget.Panel;
					if (parentPanel != null)
					{
						parentPanel.Controls.Add(panel);
					}
				}
			}
		}

		/// <summary>
		/// Builds a classic ToolBarButton with text and tooltip. Its image is parked in Tag for
		/// InitControl, except for the "symbol" command, whose symbols attribute goes into Name.
		/// style="toggle" makes it a toggle button.
		/// </summary>
		private ToolBarButton InitToolBarButton(Widget mto)
		{
			ToolBarButton tbb = new ToolBarButton();
			tbb.Text = mto.GetAttributeValue(TEXT);
			tbb.ToolTipText = mto.GetAttributeValue(TOOLTIP);
			if (mto.Command != "symbol")
			{
				String image = mto.GetAttributeValue(IMAGE);
				tbb.Tag = LoadImage(image);
			}
			else
			{
				tbb.Name = mto.GetAttributeValue("symbols");
			}
			if (mto.GetAttributeValue(STYLE) == "toggle")
			{
				tbb.Style = ToolBarButtonStyle.ToggleButton;
			}
			return tbb;
		}

		/// <summary>
		/// The command selects the drop-down subclass for line style, line thickness, fill style or
		/// arrow style. Any other command gets a plain DropDownMenuItem with no image.
		/// </summary>
		private DropDownMenuItem InitToolStripDDButton(Widget mto)
		{
			DropDownMenuItem ddmi = null;
			Image img = LoadImage(mto.GetAttributeValue(IMAGE));

			if (mto.Command.Equals("linestyle"))
			{
				ddmi = new LineStyleDropDownMenuItem(img);
			}
			else if (mto.Command.Equals("linethickness"))
			{
				ddmi = new LineThicknessDropDownMenuItem(img);
			}
			else if (mto.Command.Equals("fillstyle"))
			{
				ddmi = new FillStyleDropDownMenuItem(img);
			}
			else if (mto.Command.Equals("arrowstyle"))
			{
				ddmi = new ArrowStyleDropDownMenuItem(img);
			}
			else
			{
				ddmi = new DropDownMenuItem();
			}
			ddmi.ToolTipText = mto.GetAttributeValue(TOOLTIP);
			return ddmi;
		}

		/// <summary>
		/// Only the "symbol" command yields a button; any other command returns null, and
		/// InitControl then adds nothing.
		/// </summary>
		private SymbolDropDownMenuItem InitSandBarSplitButton(Widget mto, GenericEditorModule ed)
		{
			if (mto.Command == "symbol")
			{
				return new SymbolDropDownMenuItem( mto.GetAttributeValue("symbols"))
				{
					ToolTipText = mto.GetAttributeValue(TOOLTIP)
				};
			}
			return null;
		}

		/// <summary>
		/// A SandBar button with image, text and tooltip that does not toggle on click.
		/// </summary>
		private SandBarSingleButton InitSandBarButton(Widget mto)
		{
			return new SandBarSingleButton(LoadImage(mto.GetAttributeValue(IMAGE)))
			{
				AutoToggle =AutoToggleType.None,
				Text = mto.GetAttributeValue(TEXT),
				ToolTipText = mto.GetAttributeValue(TOOLTIP)
			};
		}

		/// <summary>
		/// Builds the control for a &lt;control&gt; element from its type and command attributes.
		/// Both must be non-empty or nothing happens.
		/// </summary>
		private void InitControl(Widget mto, GenericEditorModule ed)
		{
			// switch the type of the control between different types.
			// Often these include images that may be Tool components in the Palette.
			Component control = null;
			String type = mto.GetAttributeValue(TYPE);
			String cmd = mto.GetAttributeValue(COMMAND);
			// Each recognised type builds its control; InitComboBox is told not to attach itself
			// because placement happens below.
			if (type != null && type.Length > 0 && cmd != null && cmd.Length > 0)
			{
				if (type.Equals(TOOLBARBUTTON))
				{
					control = InitToolBarButton(mto);
				}
				else if (type.Equals(COMBOBOX.PropertyName))
				{
					control = InitComboBox(mto, ed, false);
				}
				else if (type.Equals(TOOLSTRIPBUTTON))
				{
					control = InitSandBarButton(mto);
				}
				else if (type.Equals(TOOLSTRIPDDBUTTON))
				{
					control = InitToolStripDDButton(mto);
				}
				else if (type.Equals(TOOLSTRIPSPLITBUTTON))
				{
					control = InitSandBarSplitButton(mto, ed);
				}
				else
				{
					// An unrecognised type shows a message box and adds nothing.
					MessageBox.Show("unknown type");
				}

				if (control != null)
				{
					// A ToolButton for the "new" command is disabled when the integrator is not
					// standalone.
					if (control is ToolButton && "new".Equals(cmd) && !ed.Integrator.IsStandalone)
					{
						(control as ToolButton).Enabled = false;
					}
					Widget parentWidget;
					parentWidget = Widget.GetParentWidget(mto);
					
					// Walks up from the parent. The first IControlHolder takes the control and
					// stops the walk. The toolbar and ToolStrip branches add the control and keep
					// climbing.
					while (parentWidget != null)
					{
						if (parentWidget.Component is IControlHolder)
						{
							(parentWidget.Component as IControlHolder).AddControl(control, cmd);
							break;
						}
						else if (parentWidget.Component is System.Windows.Forms.ToolBar && control is ToolBarButton)
						{
							System.Windows.Forms.ToolBar tb = parentWidget.Component as System.Windows.Forms.ToolBar;
							ToolBarButton tbb = control as ToolBarButton;
							tb.Buttons.Add(tbb);
							// ImageIndex is the list's count before the add, so it points at the
							// image appended next. For example, 3 images give index 3. A button
							// without an image gets a blank 32×32 bitmap so the indexes of later
							// buttons still line up.
							if (tbb.Tag != null && tbb.Tag is Image)
							{
								tbb.ImageIndex = tb.ImageList.Images.Count;
								tb.ImageList.Images.Add(tbb.Tag as Image);
							}
							else
							{
								tbb.ImageIndex = tb.ImageList.Images.Count;
								tb.ImageList.Images.Add(new Bitmap(32,32));
							}
							// Once its image has moved to the ImageList, Tag is reused to hold the
							// command string.
							tbb.Tag = cmd;
						}
						else if (parentWidget.Component is TD.SandBar.ToolBar && control is TD.SandBar.ToolbarItemBase)
						{
							TD.SandBar.ToolBar tb = parentWidget.Component as TD.SandBar.ToolBar;
							TD.SandBar.ToolbarItemBase tbb = control as TD.SandBar.ToolbarItemBase;
							tb.Items.Add(tbb);
							tbb.Tag = cmd;
						}
						else if (parentWidget.Component is ToolStrip)
						{
							if (control is ToolStripButton || control is ToolStripDropDownButton || control is ToolStripSplitButton)
							{
								ToolStrip tb = parentWidget.Component as ToolStrip;
								ToolStripItem tbb = control as ToolStripItem;
								tb.Items.Add(tbb);
								if (tbb.Tag != null && tbb.Tag is Image)
								{
									tbb.Image = tbb.Tag as Image;
								}
								tbb.Tag = cmd;
							}
						}
						parentWidget = Widget.GetParentWidget(parentWidget);
					}
				}
			}
		}

		/// <summary>
		/// Places control o into the parent widget's Panel property. When panel is non-null, o is
		/// put inside it unless panel is o itself, and panel then goes into the parent's panel.
		/// InitPanel passes its own panel as both, so it is added to the parent and not to itself.
		/// No parent panel means nothing is added.
		/// </summary>
		private static void AddToPanel(Widget mto, Widget parentWidget, Control o, Panel panel)
		{
			Panel parentPanel = parentWidget.Panel;
			if (parentPanel != null)
			{
				if (panel == null)
				{
					parentPanel.Controls.Add(o);
				}
				else
				{
					if (panel != o)
					{
						panel.Controls.Add(o);
					}
					parentPanel.Controls.Add(panel);
				}
			}
		}

		/// <summary>
		/// Loads an Image from the resources of the editor tool assembly and returns it.
		/// </summary>
		public static Image LoadImage(String filename)
		{
			// Defaults to the assembly that defines GenericEditorTool.
			return LoadImage(filename, typeof(GenericEditorTool));
		}

        /// <summary>
        /// Looks up an embedded resource in the assembly of the method that calls this one, as
        /// Assembly.GetCallingAssembly reports it.
        /// </summary>
        internal static Stream GetResource(String resname)
        {
            return Assembly.GetCallingAssembly().GetManifestResourceStream(resname);
        }

		/// <summary>
		/// Takes the name of the image file and the type whose assembly holds it,
		/// and returns the actual Image to be placed on the toolbar.
		/// </summary>
		/// <param name="filename">Image filename.</param>
		/// <param name="toolType">Type whose assembly holds the image resource.</param>
		/// <returns>An Image object.</returns>
		private static Image LoadImage(String filename, Type toolType)
		{
			// No type, or an empty name, returns null without logging.
			if (toolType == null || filename.Length == 0)
				return null;
			Assembly sRessources = toolType.Assembly;
			// the resource name is <AssemblyName>.IconImages.<filename>
			String names = sRessources.GetName().Name + ".IconImages." + filename;
			// The first lookup is "<assembly name>.IconImages.<filename>". For example, "bond.png"
			// in an assembly named Editor becomes "Editor.IconImages.bond.png".
			Stream str = sRessources.GetManifestResourceStream(names);
			// otherwise the filename may already be the fully qualified resource name
			if (str == null)
			{
				names = filename;
				str = sRessources.GetManifestResourceStream(names);
			}

			// The name is then tried as a file path; file system errors here are ignored.
			if (str == null)
			{
				// As last resort we look for the image as a file
				try
				{
					if (new FileInfo(filename).Exists)
					{
						str = File.OpenRead(filename);
					}
				}
				catch { }
			}

			// The bitmap is built from whichever source was found: the qualified resource, the raw
			// resource name or the file.
			if (str != null)
			{
				return new Bitmap(str);
			}
			else
			{
				// The message names the last name tried, the raw filename, and lists every
				// resource in the assembly. Add-in types skip the list.
				StringBuilder builder = new StringBuilder("Image " + names + " not found for " + toolType);
				builder.Append(Environment.NewLine);
				// Only an exact AddInTool type skips the listing; subclasses still get it.
				if (!(toolType == typeof(AddInTool)))
				{
					builder.Append("Resources in assembly:");
					builder.Append(Environment.NewLine);

					String[] addinResources = sRessources.GetManifestResourceNames();
					foreach (String s in addinResources)
					{
						builder.Append(Environment.NewLine);
						builder.Append(s);
					}
				}
				Log.Error(new Exception("Image resource not found:" + names), builder.ToString());
			}
			return null;
		}

		/// <summary>
		/// A null type means XMLControls' own resources are used for localisation.
		/// </summary>
		private static String LocalizeString(String name, Type t)
		{
			if (t == null)
			{
				return name.LocalizeString(typeof(XMLControls));
			}
			return name.LocalizeString(t);
		}

		/// <summary>
		/// Forwards a system colour change to each direct child of the panel; nested controls are
		/// not visited here.
		/// </summary>
		private void panel_SystemColorsChanged(object sender, EventArgs e)
		{
			Panel pl = sender as Panel;
			if (pl != null && pl.Controls != null)
			{
				foreach (Control c in pl.Controls)
				{
					// Reading Handle creates the child's window handle when it does not exist yet.
					Win32.SendMessage(c.Handle, 0x15/*WM_SYSCOLORCHANGE*/,IntPtr.Zero, IntPtr.Zero);
				}
			}
		}
	}
}
