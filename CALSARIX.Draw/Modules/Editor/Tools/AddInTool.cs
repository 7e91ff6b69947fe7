/*
 * Wraps a tool class that is loaded by reflection from an external assembly, so the editor can
 * drive it like its own tools. The constructor reads the class name and assembly path from the
 * widget's attributes, resolves the path through LocateAddIn, and then LoadTool creates the
 * instance, hands it the widget's XML node and calls its Init with the editor. Init tells the
 * add-in it was selected and turns its Targets interface types into the node types that
 * HandledObjectTypes reports. HandledObjectTypes stays null until Init has run. On mouse release,
 * the clicked chemistry object is wrapped in an interface adapter and passed to the add-in inside
 * one undo block.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using System.IO;
using System.Reflection;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;



using CALSARIX.Draw.Modules.Editor.Actions;

using CALSARIX.Draw.Utils;


using CALSARIX.Draw.Interfaces;

using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// A generic Tool wrapper This will invoke a tool defined in another assembly implementing that ITooldefinition

	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class AddInTool : EditorTool
	{
    /// <summary>
    /// Filled by Init from the add-in's Targets and null before that.
    /// </summary>
    public NodeProperty[] toolObjectTypes = null;
    /// <summary>
    /// Set by LoadTool only when the created instance implements ITool. Init, CleanUp and
    /// MouseReleased dereference it directly, so they require a successful load.
    /// </summary>
    internal CALSARIX.Draw.Interfaces.ITool addIn = null;
    /// <summary>
    /// Used for Assembly.GetType, which needs the namespace-qualified type name, and to label
    /// ToString output and undo blocks.
    /// </summary>
    private string toolClassName;
    private String assemblyPath = null;

		public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes
		{
			get { return this.toolObjectTypes; }
		}

    	public override string ToString()
    	{
    		return base.ToString() + " wrapping " + this.toolClassName;
    	}
		  
      public AddInTool(GenericEditorModule editor, Widget w)
			: base(editor, w)
		{
	  		this.toolClassName = w.GetAttributeValue("addinclass");
      this.assemblyPath = w.GetAttributeValue("addInAssemblyPath");
      // When the attribute is absent, the null path is passed on to Editor.GetAssembly unchanged.
      if (this.assemblyPath != null)
        {
			String locatedAssemblyPath = AddInTool.LocateAddIn(this.assemblyPath);

          // LocateAddIn returns null when no candidate exists, and in that case the raw attribute
          // value is kept.
          if (locatedAssemblyPath != null && locatedAssemblyPath.Length > 0)
              this.assemblyPath = locatedAssemblyPath;
        }

      // Loading happens during construction, so a missing class makes the constructor throw.
      this.LoadTool(w.Node);		
		}

        /// <summary>
        /// Locates an add-in assembly, trying the given path, the install directory,
        /// the application data directory and the AddIns directories in turn.
        /// </summary>
        public static string LocateAddIn(string initialPath)
        {
            // Stays null when every candidate fails; the search order is the path as given, the
            // install directory, the install directory with "/x86", application data, the AddIns
            // directory, and then application data AddIns.
            String _assemblyPath = null;
            FileInfo _addInFile;
			if (string.IsNullOrEmpty(initialPath) == false)
			{
				_addInFile = new FileInfo(initialPath);

				if (_addInFile.Exists == true)
				{
					_assemblyPath = initialPath;
				}
				else
				{
					// Then check in "DS install directory" if found then we can exit
					var modifiedPath = DrawUtil.GetInstallDirectoryFileOrFolder(initialPath);

					try
					{
						_addInFile = new FileInfo(modifiedPath);
					}
					catch
					{
						_addInFile = null;
					}

					// If file not exist try to generate the path a different way
					if((_addInFile == null || _addInFile.Exists == false) && string.IsNullOrEmpty(_assemblyPath) == true)
					{
						try
						{
							// DS install dir path
							var installDir = DrawUtil.GetInstallDirectory();
							var newPath = installDir + initialPath;

							if (string.IsNullOrEmpty(installDir) == false && string.IsNullOrEmpty(newPath) == false)
							{
								var adjustedPath = string.Empty;
                                // Inserts "/x86" just after the first "bin". For example, install
                                // dir "C:\App\" and path "bin\Tool.dll" give
                                // "C:\App\bin/x86\Tool.dll".
                                adjustedPath = newPath.Insert(newPath.IndexOf("bin") + 3, "/x86");
                                _addInFile = new FileInfo(adjustedPath);

								if (_addInFile.Exists == true)
								{
									_assemblyPath = adjustedPath;

									// Returns at once, so the later fallbacks run only when this
									// candidate is absent.
									return _assemblyPath;
								}
								// Reset to null so the application data location is tried next.
								_addInFile = null;
							}
							else
							{
								_addInFile = null;
							}
						}
						catch
						{
							_addInFile = null;
						}
					}

					if (_addInFile == null)
					{
						modifiedPath = DrawUtil.ApplicationDataPathString + Path.DirectorySeparatorChar + initialPath;
						try
						{
							_addInFile = new FileInfo(modifiedPath);
						}
						catch
						{
							_addInFile = null;
						}
					}
					// modifiedPath holds either the install-directory candidate, when it existed,
					// or the application data candidate.
					if (_addInFile != null && _addInFile.Exists == true)
					{
						_assemblyPath = modifiedPath;
					}
					else
					{
						//Try with the application AddIns directory
						int slashIndex = initialPath.LastIndexOf("\\");
						int forwardIndex = initialPath.LastIndexOf("/");


						if (slashIndex >= 0 || forwardIndex >= 0)
						{

							int colon = (slashIndex > forwardIndex) ? slashIndex : forwardIndex;

							string newPath = initialPath.Substring(colon + 1, initialPath.Length - (colon + 1));
							string addInsAppDir = DrawUtil.MapDirectory("%MDLDRAW%AddIns");

							// Appends a separator only when one is missing, so the file name is
							// joined with exactly one.
							if (!addInsAppDir.EndsWith("\\") && !addInsAppDir.EndsWith("/"))
								addInsAppDir += "\\";

							addInsAppDir += newPath;

							_addInFile = new FileInfo(addInsAppDir);
							if (_addInFile.Exists == true)
							{
								_assemblyPath = addInsAppDir;
							}
							else
							{
								//add in temp first
								string applicationAddInsDirTemp = DrawUtil.ApplicationDataPathString + Path.DirectorySeparatorChar + "AddIns";

								if (!applicationAddInsDirTemp.EndsWith("\\") && !applicationAddInsDirTemp.EndsWith("/"))
									applicationAddInsDirTemp += "\\";

								applicationAddInsDirTemp += newPath;

								_addInFile = new FileInfo(applicationAddInsDirTemp);
								if (_addInFile.Exists == true)
								{
									_assemblyPath = applicationAddInsDirTemp;
								}
							}
						}
					}
				}
			}

			return _assemblyPath;
		}
		#region Handling Overrides

    /// <summary>
    /// A release on the bare canvas has no target, so it forwards null and the add-in receives a
    /// null wrapper.
    /// </summary>
    public override bool MouseReleased(MouseEventArgs eventArgs, Canvas canvas)
    {
      return MouseReleased(eventArgs, (CanvasObject) null);
    }

		#endregion
		
         #region Add-in management

    /// <summary>
    /// Returns the first root/dirN path that is not an existing directory, counting N up from 0.
    /// For example, root "C:\T" and dir "tmp" check "C:\T\tmp0", then "C:\T\tmp1", and so on.
    /// </summary>
    private static String GenerateFileName(String root, String dir)
    {
    	int index = 0;
    	String test, template = root + Path.DirectorySeparatorChar + dir + "{0:d}";
    	while(Directory.Exists(test = String.Format(template, index)))
    	{
			++index;
		}
    	return test;
    }

        /// <summary>
        /// Debugging accessory...
        /// </summary>
        private static string ListClasses(Assembly a)
        {
            // Assembly.GetTypes can throw when some types fail to load; the catch turns that into
            // text so the error message in LoadTool can still be built.
            try
            {
                StringBuilder sb = new StringBuilder("Classes found in assembly:");
                foreach (Type t in a.GetTypes())
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(t);
                }
                return sb.ToString();
            }
            catch (Exception x)
            {
                return "Error accessing assembly: " + x;
            }
        }

		private void LoadTool(XmlNode n)
		{
            Assembly a = Editor.GetAssembly(assemblyPath);
            // Assembly.GetType returns null for an unknown name, and the thrown message then lists
            // every type the assembly exposes.
            Type type = a.GetType(toolClassName);
            if (type == null)
            {
                throw new Exception("Class " + toolClassName + " not found in " + assemblyPath + Environment.NewLine + ListClasses(a));
            }

            Object[] constructorArgs = new object[0];
            // Requires a public parameterless constructor, otherwise Activator throws.
            Object instance = Activator.CreateInstance(type, constructorArgs);
            // The node is assigned before Init, so the add-in can already see it during Init.
            if (instance is CALSARIX.Draw.Interfaces.IXmlNodeHolder)
                ((CALSARIX.Draw.Interfaces.IXmlNodeHolder)instance).Node = n;

			if (instance != null && instance is CALSARIX.Draw.Interfaces.ITool)
			{
				this.addIn = (CALSARIX.Draw.Interfaces.ITool)instance;
				this.addIn.Init(this.Editor);
			}
			else
			{
				// A non-ITool instance is only logged, and addIn stays null.
				Console.WriteLine("Failure to load add in : " + assemblyPath);
			}
		}


		#endregion

		#region Tool Implimentation

		public override bool Init()
		{
			bool rc = base.Init();
			if (rc)
			{
				// Runs only when the base Init succeeded.
				this.addIn.ToolSelected();

				ArrayList ot = new ArrayList();
				// Each target interface maps to one node type. For example, Targets {IAtom, IBond}
				// yields {Atom.OTYPE, Bond.OTYPE}. Any other type throws before toolObjectTypes is
				// assigned.
				foreach (Type t in this.addIn.Targets)
				{
					if (t == typeof(IMolecule))
					{
						ot.Add (Molecule.OTYPE);
					}
					else if (t == typeof(IAtom))
					{
						ot.Add (Atom.OTYPE);
					}
					else if (t == typeof(IBond))
					{
						ot.Add(Bond.OTYPE);
					}
					else if (t == typeof(ISgroup))
					{
						ot.Add(Sgroup.OTYPE);
					}
					else
					{
						throw new Exception("Unknown type: " + t);
					}
				}

				this.toolObjectTypes = (NodeProperty[])ot.ToArray(typeof(NodeProperty));
			}
			return rc;
		}

		/// <summary>
		/// Invoked when the tool should clean up its state. When this is invoked, the
		/// tool will be being replaced.
		/// </summary>
		public override void CleanUp()
		{
			this.addIn.ToolUnselected();
		}


    /// <summary>
    /// Returns null for a null canvas object, a null or non-ChemObject rendered object, or a
    /// ChemObject of none of the four listed kinds; the first matching type test wins.
    /// </summary>
    private ChemObjectWrapper GetWrappedChemObject(CanvasObject canvasObject)
    {
      ChemObjectWrapper cow = null;

			if (!(canvasObject == null) && !(canvasObject.RenderedObject == null) && (canvasObject.RenderedObject is ChemObject))
      {
        if (canvasObject.RenderedObject is Atom)
        {
          cow = new AtomWrapper(canvasObject.RenderedObject as Atom);
        }
        else if (canvasObject.RenderedObject is Bond)
        {
          cow = new BondWrapper(canvasObject.RenderedObject as Bond);
        }
        else if (canvasObject.RenderedObject is Sgroup)
        {
          cow = new SgroupWrapper(canvasObject.RenderedObject as Sgroup);
        }
        else if (canvasObject.RenderedObject is Molecule)
        {
          cow = new MoleculeWrapper(canvasObject.RenderedObject as Molecule);
        }
      }
      return cow;
    }

    public override bool MouseReleased(MouseEventArgs eventArgs, CanvasObject canvasObject)
    {
      // Groups every change the add-in makes into one undo step named after its class.
      this.Editor.BeginUndoBlock("AddIn tool " + this.toolClassName);

      ChemObjectWrapper cow = this.GetWrappedChemObject(canvasObject);
	
			// The current object is set before the add-in runs, and it is set even when
			// canvasObject is null.
			this.Editor.SetCurrentObject(canvasObject);
			this.addIn.ToolInvoked(cow, eventArgs);

      this.Editor.EndUndoBlock();

			// Reports the release as handled whatever the add-in did.
			return true;
    }

		/// <summary>
		/// Exposes only the molfile data of the wrapped object, forwarding each member to it. The
		/// subclasses below add no members, only the interface the add-in can test for.
		/// </summary>
		class ChemObjectWrapper : CALSARIX.Draw.Interfaces.IChemObject
		{
			private ChemObject ce;

			internal ChemObjectWrapper(ChemObject ce)
			{
				this.ce = ce;
			}

			public string MolfileString
			{
				get
				{
					return this.ce.MolfileString;
				}
			}
			public int MolfileIndex
			{
				get
				{
					return this.ce.MolfileIndex;
				}
			}

			public string GetMolfileStringWithCollection(string collectionName)
			{
				return this.ce.GetMolfileStringWithCollection(collectionName);
			}
		}
		class AtomWrapper : ChemObjectWrapper, CALSARIX.Draw.Interfaces.IAtom
		{
			internal AtomWrapper(ChemObject ce) : base (ce)
			{
			}
		}
		class BondWrapper : ChemObjectWrapper, CALSARIX.Draw.Interfaces.IBond
		{
			internal BondWrapper(ChemObject ce) : base (ce)
			{
			}
		}
		class SgroupWrapper : ChemObjectWrapper, CALSARIX.Draw.Interfaces.ISgroup
		{
			internal SgroupWrapper(ChemObject ce) : base (ce)
			{
			}
		}
		class MoleculeWrapper : ChemObjectWrapper, CALSARIX.Draw.Interfaces.IMolecule
		{
			internal MoleculeWrapper(ChemObject ce) : base (ce)
			{
			}
		}
		#endregion
	}
}
