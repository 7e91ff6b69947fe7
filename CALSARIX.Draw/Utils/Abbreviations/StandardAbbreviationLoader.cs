using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CALSARIX.Draw.Utils.Abbreviations
{
	/// <summary>
	/// Loads abbreviation and sequence template definitions and indexes them by class. A file is
	/// one of: the definitions file (std_abbrev_defs.xml: a root element whose child elements are
	/// toolbar types, each with abbreviation elements naming their molfile), a serialized
	/// SequenceTemplateDefinition (the user's custom template list) or a serialized AbbrevList.
	/// InitializedFrom is the file read, or null when none could be read.
	/// </summary>
	public class StandardAbbreviationLoader
	{
		/// <summary>Name of the user's custom template list in the "Custom Sequence Templates" folder.</summary>
		public static string SequenceTemplateListfilename = "SequenceTemplateList.xml";

		public string InitializedFrom;
		public AbbrevList AbbList;
		public SequenceTemplateDefinition SequenceTemplateDefList = new SequenceTemplateDefinition();
		/// <summary>Class name to StandardAbbreviationContent.</summary>
		public Hashtable StandardAbbreviationContentTable = new Hashtable();

		public StandardAbbreviationLoader(string path) : this(path, null) { }

		public StandardAbbreviationLoader(string path, XmlSerializer abbrevListSerializer)
		{
			string file = Resolve(path);
			if (file == null)
				return;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(file);
				XmlElement root = doc.DocumentElement;
				if (root.Name == "SequenceTemplateDefinition")
				{
					using (XmlReader r = new XmlNodeReader(root))
						SequenceTemplateDefList = (SequenceTemplateDefinition)new XmlSerializer(typeof(SequenceTemplateDefinition)).Deserialize(r);
					foreach (AbbreviationToolbarContents content in SequenceTemplateDefList.SequenceToolbarTypes)
						content.initializeFromURL(this);
				}
				else if (root.Name == "AbbrevList")
				{
					using (XmlReader r = new XmlNodeReader(root))
						AbbList = (AbbrevList)(abbrevListSerializer ?? new XmlSerializer(typeof(AbbrevList))).Deserialize(r);
				}
				else
				{
					foreach (XmlNode node in root.ChildNodes)
					{
						XmlElement e = node as XmlElement;
						if (e != null && e.HasAttribute(AbbreviationToolbarContents.TOOLBARTYPE_NAME))
							SequenceTemplateDefList.SequenceToolbarTypes.Add(new AbbreviationToolbarContents(e, this));
					}
				}
				InitializedFrom = file;
			}
			catch (Exception e)
			{
				Log.Error(e, "Abbreviation definitions not read from " + file);
			}
		}

		/// <summary>The file a path names: %MDLDRAW% and environment variables expanded; a bare
		/// file name is looked for in the custom template folder. Null when there is none.</summary>
		private static string Resolve(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			string file = DrawUtil.MapDirectory(path);
			if (!File.Exists(file) && Path.GetFileName(file) == file)
				file = DrawUtil.ApplicationDataPathString + "Custom Sequence Templates" + Path.DirectorySeparatorChar + file;
			return File.Exists(file) ? file : null;
		}

		/// <summary>Adds the toolbar types and abbreviations of another file that are not defined yet.</summary>
		public void AddMoreTypes(string path)
		{
			StandardAbbreviationLoader other = new StandardAbbreviationLoader(path);
			foreach (AbbreviationToolbarContents content in other.SequenceTemplateDefList.SequenceToolbarTypes)
			{
				AbbreviationToolbarContents mine = GetToolbarContents(content.Name);
				if (mine != null)
				{
					mine.AddMoreTemplatesIfNew(content);
					continue;
				}
				content._abbrevLoader = this;
				foreach (Abbreviation abb in content.AbbreviationList)
					if (!IsAbbreviationDefined(abb, content.Name, content.Class))
						AddAbbreviationToStandardAbbreviaitonContent(abb, content.Name, content.Class);
				SequenceTemplateDefList.SequenceToolbarTypes.Add(content);
			}
			if (InitializedFrom == null)
				InitializedFrom = other.InitializedFrom;
		}

		public int ToolbarTypesCount
		{
			get { return SequenceTemplateDefList.SequenceToolbarTypes.Count; }
		}

		public bool TypeInToolbar(string type)
		{
			return GetToolbarContents(type) != null;
		}

		/// <summary>The toolbar type of that name, else the first of that class.</summary>
		public AbbreviationToolbarContents GetToolbarContents(string type)
		{
			foreach (AbbreviationToolbarContents c in SequenceTemplateDefList.SequenceToolbarTypes)
				if (c.Name == type)
					return c;
			foreach (AbbreviationToolbarContents c in SequenceTemplateDefList.SequenceToolbarTypes)
				if (!string.IsNullOrEmpty(type) && c.Class == type)
					return c;
			return null;
		}

		public StandardAbbreviationContent GetStandardAbbreviationContent(string className)
		{
			return className == null ? null : StandardAbbreviationContentTable[className] as StandardAbbreviationContent;
		}

		public StandardAbbreviationContent CreateNewStandardAbbreviationContent(string className)
		{
			StandardAbbreviationContent content = new StandardAbbreviationContent(className);
			StandardAbbreviationContentTable[className] = content;
			return content;
		}

		/// <summary>The class an abbreviation is indexed under: its own, else the toolbar class, else the toolbar name.</summary>
		private static string ClassOf(Abbreviation abb, string name, string className)
		{
			return !string.IsNullOrEmpty(abb.ClassName) ? abb.ClassName : (!string.IsNullOrEmpty(className) ? className : name);
		}

		public bool IsAbbreviationDefined(Abbreviation abb, string name, string className)
		{
			StandardAbbreviationContent content = GetStandardAbbreviationContent(ClassOf(abb, name, className));
			return content != null && content.HasAbbreviation(abb);
		}

		public void AddAbbreviationToStandardAbbreviaitonContent(Abbreviation abb, string name, string className)
		{
			string cls = ClassOf(abb, name, className);
			(GetStandardAbbreviationContent(cls) ?? CreateNewStandardAbbreviationContent(cls)).AddAbbreviation(abb);
		}

		/// <summary>Adds a new abbreviation to a toolbar type and to the class index.</summary>
		public void AddNewAbbreviation(Abbreviation abb, AbbreviationToolbarContents toolbar)
		{
			toolbar.AddNewAbbreviation(abb);
			if (!IsAbbreviationDefined(abb, toolbar.Name, toolbar.Class))
				AddAbbreviationToStandardAbbreviaitonContent(abb, toolbar.Name, toolbar.Class);
		}

		public Abbreviation GetAbbreviationWithDisplayName(string name, string className, bool includeDForm)
		{
			StandardAbbreviationContent c = GetStandardAbbreviationContent(className);
			return c == null ? null : c.GetAbbreviation(name, includeDForm);
		}

		public Abbreviation GetAbbreviationWithOneLetterDisplayName(string name, string className, bool includeDForm)
		{
			StandardAbbreviationContent c = GetStandardAbbreviationContent(className);
			return c == null ? null : c.GetAbbreviationByOneLetterDisplayName(name, includeDForm);
		}

		public Abbreviation GetAbbreviationWithStaratomName(string name, string className, bool includeDForm)
		{
			StandardAbbreviationContent c = GetStandardAbbreviationContent(className);
			return c == null ? null : c.GetAbbreviationByStaratomName(name, includeDForm);
		}

		public Abbreviation GetAbbreviationWithPseudoatomName(string name, string className, bool includeDForm)
		{
			StandardAbbreviationContent c = GetStandardAbbreviationContent(className);
			return c == null ? null : c.GetAbbreviationByPseudoAtomName(name, includeDForm);
		}
	}
}
