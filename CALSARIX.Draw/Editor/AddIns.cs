using System;
using System.ComponentModel;
using System.IO;
using System.Globalization;
using System.Xml;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Editor
{

	/// <summary>
	/// Contains functions used to integrate AddIns into the Editor
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class AddIns
    {
		private static string actionWrapperClassName = typeof(AddInAction).FullName;
		private static string toolWrapperClassName = typeof(AddInTool).FullName;
		private static string CLASS_ATTRIBUTE = "class";
		private static string NAME_ATTRIBUTE = "name";
		private static string TEXT_ATTRIBUTE = "text";
		private static string ACTION_TAG = "action";
		private static string TOOL_TAG = "tool";

		//used to convert menu strings to something that can 
		//be compared; 
		private static string CanonicalizeTag(string text) {
			String result = null;
			if (text != null) {
				int loc = text.IndexOf("&");
				if (loc == -1) {
					result = text;
				}
				else if (loc == 0) {
					// "&File" and "F&ile" both become "file", so mnemonic markers do not stop
					// menus from merging.
					result = text.Substring(loc + 1); 
				}
				else {
					// A trailing "&" returns early and skips ToLower, so "File&" compares as
					// "File", not "file".
					if (loc == (text.Length - 1))
						return text.Substring(0, loc);
					else
						result = text.Substring(0, loc) + text.Substring(loc + 1);  
				}
				result = result.ToLower(); 
			}
			return result; 
		}

		private static XmlNode FindChild(XmlNode addIn, XmlNode menu) {
			string name = CanonicalizeTag(GetNameAttribute(addIn));
			if (menu.ChildNodes != null) {
				foreach (XmlNode child in menu.ChildNodes) {
					// A null name on both sides matches, so a nameless add-in node can merge into
					// the first nameless child.
					if (CanonicalizeTag(GetNameAttribute(child)) == name)
						return child;
				}  
			}
			return null;
		}

		//<summary>
		//Returns the number of children of parent that are not text nodes or comments; 
		//</summary>
		private static int CountChildren(XmlNode parent) {
			int count = 0;
			foreach (XmlNode child in parent.ChildNodes) {
				if (!(child is XmlText || child is XmlComment))
					count++;
			}
			return count;
		}

		//returns the node found in the MenuStrip element

		private static XmlNode FindMenuBar(XmlNode node) {
			// Matching is case-insensitive and depth-first, so the first "menustrip" in document
			// order wins.
			if (string.Compare(node.Name, "menustrip", true, CultureInfo.InvariantCulture) == 0)
				return node;
			//recurse; 
			foreach (XmlNode child in node.ChildNodes) {
				XmlNode menuBar = FindMenuBar(child);
				if (menuBar != null)
					return menuBar;
			}
			return null;
		}

		private static XmlNode FindPaletteBar(XmlNode node) {
			if (string.Compare(node.Name, "palettestrip", true, CultureInfo.InvariantCulture) == 0)
				return node;
			//recurse; 
			foreach (XmlNode child in node.ChildNodes) {
				XmlNode paletteBar = FindPaletteBar(child);
				if (paletteBar != null)
					return paletteBar;
			}
			return null;
		}

		//tries to find a NAME_ATTRIBUTE or a TEXT_ATTIBUTE; 

		private static string GetNameAttribute(XmlNode node) {
			if (node.Attributes == null)
				return null;
			if (node.Attributes[NAME_ATTRIBUTE] != null)
				return node.Attributes[NAME_ATTRIBUTE].Value;
			if (node.Attributes[TEXT_ATTRIBUTE] != null)
				return node.Attributes[TEXT_ATTRIBUTE].Value;
			return null;
		}

		private static string addInDir1 = DrawUtil.MapDirectory("%MDLDRAW%AddIns"); 

		private static string AddInDir1
        {
			get { return addInDir1; }
        }

		private static string addInDir2 = DrawUtil.ApplicationDataPathString + "AddIns"; 

		private static string AddInDir2
		{
			get { return addInDir2; }
		}

		internal static void MergeAddIns(XmlDocument doc) {
			// The installation folder is merged first, so per-user add-ins see its menus and
			// palettes already inserted and can nest into them.
			MergeAddIns(doc, AddInDir1);
			MergeAddIns(doc, AddInDir2);
		}

		private static void MergeAddIns(XmlDocument doc, string path) {
			// Locate all of the files in this Add-in directory. Note all Add-ins
			// MUST end with "xml"
			var directory = new DirectoryInfo(path);
			// A missing folder is not an error; that source is skipped.
			if (!directory.Exists) return;

			var files = directory.GetFileSystemInfos();

			// Declared outside the file loop, so for a file that fails before its first node the
			// catch can still see a node from an earlier file and report it.
			XmlNode currentNode = null;
			foreach (var fileInfo in files)
			{
				//Skip directories
				if (fileInfo is DirectoryInfo)
					continue;

				if (!DrawUtil.IsMimeType((FileInfo)fileInfo, "xml"))
					continue;

				try
				{
					// Read the contents of the Add-in configuration file
                    var configDoc = new XmlDocument();
					configDoc.Load(fileInfo.FullName);

					var addInRoot = configDoc.DocumentElement;
					// These root attributes set global logging flags; a later file can overwrite
					// the value set by an earlier one.
					var debugAttribute = addInRoot.Attributes["debug"];
					if (debugAttribute != null)
					    Log.LogErrors = DrawUtil.StringToBoolean(debugAttribute.Value);
					var popupsErrorsAttribute = addInRoot.Attributes["popupsErrors"];
					if (popupsErrorsAttribute != null)
                        Log.PopupErrors = DrawUtil.StringToBoolean(popupsErrorsAttribute.Value);

                    //Ignore whitespace and comments. 
					if (addInRoot.ChildNodes != null)
					{
					    foreach (XmlNode currNode in addInRoot.ChildNodes)
					    {
					        currentNode = currNode;

					        if (!(currNode is XmlText) && !(currNode is XmlComment))
					        {
					            if (CanonicalizeTag(currNode.Name) == "menu")
					            {
					                // FindMenuBar returns null when the layout has no menustrip;
					                // CountChildren then throws and the file is logged as failed.
					                ProcessActionAddIn(currNode, FindMenuBar(doc), doc);
					            }
					            else if (CanonicalizeTag(currNode.Name) == "palette" || CanonicalizeTag(currNode.Name) == "tool")
					            {
					                ProcessToolAddIn(currNode, FindPaletteBar(doc), doc);
					            }
					            else
					            {
					                Log.Error(null, "Illegal top level Addin element " + currNode.Name);
					            }
					        }
					    }
					}
				}
				catch (Exception ex)
				{
					if (currentNode != null)
						Log.Error(ex, "Error processing node " + currentNode.Name + ", " +
							currentNode.GetType() + "\nCould not process AddIn " + fileInfo.FullName);
					else
						Log.Error(ex, "Error reading file " + fileInfo.FullName);
				}
			}
		}

		private static void ProcessActionAddIn(XmlNode addIn, XmlNode currentMenu, XmlDocument doc)
		{
			// Position defaults to n+1, which means append after every element child, ignoring
			// text and comments.
			int n = CountChildren(currentMenu);
			int position = n + 1;
			if (CanonicalizeTag(addIn.Name) == "menu")
			{
				XmlNode child = FindChild(addIn, currentMenu);
				if (child == null)
				{
					// The import is shallow (false), so the new menu starts empty and only its
					// children that pass the recursion below are added.
					child = doc.ImportNode(addIn, false);
					XmlAttribute posAttrib = addIn.Attributes["index"];
					if (posAttrib != null)
						position = int.Parse(posAttrib.Value);
					if (position > n + 1)
						throw new Exception("Invalid position " + position + " for " + GetNameAttribute(addIn) +
							" in " + GetNameAttribute(currentMenu));
					if (position == n + 1)
						currentMenu.AppendChild(child);
					else
					{
						//insert the menu element in front of the correct "action" element
						int j = 0;
						foreach (XmlNode currNode in currentMenu.ChildNodes)
						{
							if (CanonicalizeTag(currNode.Name) == ACTION_TAG)
							{
								j++;
								// The loop does not stop after a match; the inserted node is not
								// an action, so j never reaches position again and it is inserted
								// once.
								if (j == position)
									currentMenu.InsertBefore(child, currNode);
							}
						}
						// A position past the last action (the limit counts every element child)
						// appends, as n + 1 does.
						if (j < position)
							currentMenu.AppendChild(child);
					}
				}
				// Process any children of the newly inserted or existing menu
				if (addIn.ChildNodes != null)
					foreach (XmlNode currNode in addIn.ChildNodes)
					{
						// Text nodes are passed in as well as elements; with a "#text" name they
						// reach the "Illegal element" throw.
						if (!(currNode is XmlComment))
							ProcessActionAddIn(currNode, child, doc);
					}

			}
			else if (CanonicalizeTag(addIn.Name) == ACTION_TAG)
			{
				// Actions need a menu as parent; a parent named "menubar" in any case or with an
				// "&" is rejected.
				if (CanonicalizeTag(GetNameAttribute(currentMenu)) == "menubar")
					throw new Exception("Cannot add action to top level. You must nest your action within a menu element.");
				//Wrap the action in the add-in action wrapper
                var wrappedClassName = addIn.Attributes[CLASS_ATTRIBUTE].Value;
				((XmlElement)addIn).SetAttribute("addinclass", wrappedClassName);

				// The real class moves to "addinclass" and "class" is pointed at the wrapper, so
				// the editor loads the wrapper, which in turn loads the add-in class.
				addIn.Attributes[CLASS_ATTRIBUTE].Value = actionWrapperClassName;

				// Store the located path of the Add-in assembly so that it can be re-loaded later.
				var addInAssemblyPath = addIn.Attributes["addInAssemblyPath"];
				if (addInAssemblyPath != null)
				{
					// The located path is kept only when the lookup succeeds; otherwise the path
					// as written stays.
					string result = AddInTool.LocateAddIn(addInAssemblyPath.Value);
					if (result != null)
						addInAssemblyPath.Value = result;
				}

				//Now insert the wrapper node at the proper place. 
				InsertNode(addIn, currentMenu, doc, n, position);

			}
			else if (CanonicalizeTag(addIn.Name) == "separator")
			{
				InsertNode(addIn, currentMenu, doc, n, position);
			}
			else
			{
				throw new Exception("Illegal element " + addIn.Name);
			}
		}

		//inserts actions and separators at the requested position;
		private static void InsertNode(XmlNode addIn, XmlNode currentMenu, XmlDocument doc, int n, int position)
		{
			// An "index" attribute overrides the append-at-end default; int.Parse throws on
			// non-numeric text, which abandons the file.
			XmlAttribute posAttrib = addIn.Attributes["index"];
			if (posAttrib != null)
				position = int.Parse(posAttrib.Value);
			if (position > n + 1)
				throw new Exception("Invalid position " + position + " for " + GetNameAttribute(addIn) +
					" in " + GetNameAttribute(currentMenu));
			if (position == n + 1)
				currentMenu.AppendChild(doc.ImportNode(addIn, false));
			else
			{
				//insert the menu element in front of the correct "action" element
				int j = 0;
				foreach (XmlNode currNode in currentMenu.ChildNodes)
				{
					if (CanonicalizeTag(currNode.Name) == ACTION_TAG)
					{
						j++;
						if (j == position)
							currentMenu.InsertBefore(doc.ImportNode(addIn, false), currNode);
					}
				}
				// A position past the last action (the limit counts every element child)
				// appends, as n + 1 does.
				if (j < position)
					currentMenu.AppendChild(doc.ImportNode(addIn, false));
			}
		}

		private static void ProcessToolAddIn(XmlNode addIn, XmlNode currentParent, XmlDocument doc)
		{
			if (CanonicalizeTag(addIn.Name) == "palette")
			{
				XmlNode child = FindChild(addIn, currentParent);
				if (child == null)
				{
					child = doc.ImportNode(addIn, false);
					currentParent.AppendChild(child);
				}
				// Process the tools and palettes of the add-in palette inside the new or existing one
				foreach (XmlNode currNode in addIn.ChildNodes)
				{
					if (!(currNode is XmlComment))
						ProcessToolAddIn(currNode, child, doc);
				}
			}
			else if (CanonicalizeTag(addIn.Name) == TOOL_TAG)
			{
				int n = CountChildren(currentParent);
				int position = n + 1;
                var wrappedClassName = addIn.Attributes[CLASS_ATTRIBUTE].Value;
                ((XmlElement)addIn).SetAttribute("addinclass", wrappedClassName);

                addIn.Attributes[CLASS_ATTRIBUTE].Value = toolWrapperClassName;
				XmlAttribute posAttrib = addIn.Attributes["index"];
				if (posAttrib != null)
					position = int.Parse(posAttrib.Value);
				if (position > n + 1)
					throw new Exception("Invalid position " + position + " for " + GetNameAttribute(addIn) +
						" in " + GetNameAttribute(currentParent));
				if (position == n + 1)
					currentParent.AppendChild(doc.ImportNode(addIn, false));
				else
				{
					//insert the tool element in front of the correct element
					int j = 0;
					foreach (XmlNode currNode in currentParent.ChildNodes)
					{
						// Tools are positioned among tools, multitools and palettes; other
						// elements are not counted.
						if (CanonicalizeTag(currNode.Name) == TOOL_TAG ||
							CanonicalizeTag(currNode.Name) == "multitool" ||
							CanonicalizeTag(currNode.Name) == "palette")
						{
							j++;
							if (j == position)
								currentParent.InsertBefore(doc.ImportNode(addIn, false), currNode);
						}
					}
					// A position past the last tool, multitool or palette (the limit counts every
					// element child) appends, as n + 1 does.
					if (j < position)
						currentParent.AppendChild(doc.ImportNode(addIn, false));
				}

			}
			else
			{
				throw new Exception("Illegal element " + addIn.Name);
			}
		}

	}
}
