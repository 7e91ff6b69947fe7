/*
 * Windows Forms user control, also exposed to COM, that holds one chemical structure and accepts
 * it as a Molecule object or as molfile, SMILES, CHIME, Base64 or hex sketch, file, metafile or
 * clipboard input. It renders the structure through a MoleculeRenderer into a cached bitmap, and
 * painting only copies that bitmap to the screen. Every structure input ends in the Molecule
 * setter. That setter rescales the structure, clears the cached text forms, hands the structure to
 * the renderer, redraws the bitmap and raises StructureChanged; the text getters then regenerate
 * and cache those forms on demand. Display preferences live on the renderer, and the control
 * subscribes to their change events to re-render or to push changed values into the molecule. A
 * legacy ContextMenu is mirrored into the ContextMenuStrip that holds Copy and Paste, which
 * exchange structures with the clipboard in several formats.
 */
#pragma warning disable 1574

using CALSARIX.Draw.HeadlessRenderer;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using CALSARIX.Draw.Chemistry;
using System.IO;
using Image=System.Drawing.Image;
using Color=System.Drawing.Color;
using Font=System.Drawing.Font;
using SolidBrush=System.Drawing.SolidBrush;
using Graphics=System.Drawing.Graphics;
using Bitmap=System.Drawing.Bitmap;
using Rectangle=System.Drawing.Rectangle;
using Clipboard=CALSARIX.Draw.ClipboardAccess.Clipboard;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.ClipboardAccess;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Win32Util;
using CALSARIX.Draw.StructureConversion;
using CALSARIX.Draw.Chemistry.IO;
using System.Text;
using System.Xml.Serialization;
using CALSARIX.Draw.Renderer.Preferences;
using System.Windows.Forms;

namespace CALSARIX.Draw.Renderer
{
	/// <summary>
	/// The Renderer control displays molecular chemical structure drawings supplied as  
	/// CT (Connection Table) with optional sketch and persistent highlighting attributes, 
	/// CHIME-style (chime_string), Sketch-style(sketch_string) or Smiles-style(smiles_string).
	///	This component also provides limited editing capabilites and copy/paste functionality.
	///	 
	/// </summary>
	[ToolboxBitmap(typeof(Renderer), "Renderer.ico")]
	[Guid("46803AAE-C327-4002-8CEC-05036E2FDEF4")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[ComSourceInterfaces(typeof(CALSARIX.Draw.Renderer.IRendererEvents))]
	public class Renderer : System.Windows.Forms.UserControl, IObjectSafety
	{
		#region IObjectSafety Members
		/// <summary>
		/// Both option masks are written as 0, and the supported mask, also 0, doubles as the
		/// return value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
		{
			// The control reads local files and preferences by names its caller gives, so it is
			// neither safe for untrusted callers nor for untrusted data.
			pdwSupportedOptions = 0;
			pdwEnabledOptions = 0;
			return pdwSupportedOptions;
		}

		/// <summary>
		/// Any option set the host requests is accepted without changing anything, so
		/// GetInterfaceSafetyOptions keeps reporting 0.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
		{
		}
		private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 1;
		private ToolTip ToolTip = null;
		private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 2;
		#endregion
		#region Instance variables
		/// <summary>
		/// Static, so every Renderer instance in the process shares it; it guards the backing
		/// bitmap between rebuilds and painting, and also guards the sketch-string cache.
		/// </summary>
		private static object objLock = new object();
		private System.ComponentModel.Container components;
		/// <summary>
		/// Does the actual layout, scaling and drawing; this control mostly forwards to it and
		/// keeps its own bitmap of the output.
		/// </summary>
		private MoleculeRenderer renderer = new MoleculeRenderer();
		/// <summary>
		/// Backing bitmap at client size, rebuilt by redrawRendererImage and DoSizeChanged and only
		/// copied to the screen in DoPaint; null while the client area has a zero dimension.
		/// </summary>
		private System.Drawing.Bitmap bmp;
		/// <summary>
		/// Kept so the same delegate instances can be detached from the old preferences object when
		/// Preferences is replaced and on Dispose.
		/// </summary>
		private System.EventHandler _prefsEventHandler;
		private CALSARIX.Draw.Renderer.Preferences.PropertyEventHandler _knownPreferencesEventHandler;

		/// <summary>
		/// holds the molecule associated with velnorio_notation or calsarix_molfile
		/// </summary>
		private CALSARIX.Draw.Chemistry.Molecule molecule = null;
		private MoleculeIO MolIO = new MoleculeIO();

		/// <summary>
		/// Holds a CT string of the molecule.
		/// </summary>
		private string molfile = null;
		/// <summary>
		/// Holds a Smiles notation string of the molecule
		/// </summary>
		private string smilesString = null;
		/// <summary>
		/// Holds a SketchEl notation string of the molecule
		/// </summary>
		private string sketchString = null;
		/// <summary>
		/// Holds a CHIME notation string of the molecule
		/// </summary>
		private string chimeString = null;
		/// <summary>
		/// Holds a /Windows/Metafile of the molecule
		/// </summary>
		private System.Drawing.Imaging.Metafile metafile = null;
		/// <summary>
		/// Holds a file name associated with the structure currently displayed.
		/// </summary>
		private string filename = null;
		/// <summary>
		/// Holds persisted highlighted substructure info.
		/// </summary>
		private string highlightInfoString = null;
		private string sdfData = string.Empty;

		/// <summary>
		/// Holds if bitmap created by OLE object in word document.
		/// </summary>
		private bool bitmapFromOLE = false;

		/// <summary>
		/// Read by the Molecule setter: when true, each newly assigned structure is rescaled to the
		/// standard bond length before display.
		/// </summary>
		private bool _autosizeStructure = true;
		private ContextMenu PrivateContextMenu = new ContextMenu();
		/// <summary>
		/// Cleared while this control rebuilds ContextMenuStrip itself, so cms_ItemAdded and
		/// cms_ItemRemoved don't mirror those changes back into the legacy ContextMenu.
		/// </summary>
		private bool enableupdateevents = true;
		private bool _copyingEnabled = true;
		private bool _pastingEnabled = true;
		/// <summary>
		/// Name relative to DrawUtil.DefaultPreferencesPathString, passed to LoadPreferences.
		/// </summary>
		private string _prefsFileName = null;
		/// <summary>
		/// Static like objLock; serializes MolfileString and SDFData reads across all instances.
		/// </summary>
		private static object thisLock = new object();
		public const string DefaultPrefsFileName = "default.xml";

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected System.Windows.Forms.ToolStripMenuItem _copyMenu;
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected System.Windows.Forms.ToolStripMenuItem _pasteMenu;
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected string _displayOnEmpty;
		/// <summary>
		/// Created on the first copy and reused; its preferences are refreshed from the live
		/// renderer on every CopyToClipboard call.
		/// </summary>
		private CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer headlessRenderer = null;
		#endregion
		#region Internal Delegates
		/// <summary>
		/// Raised from the control's DoubleClick with no arguments, for COM clients.
		/// </summary>
		public event CALSARIX.Draw.Renderer.DoubleClickedEventHandler ComDoubleClicked;
		#endregion
		#region public properties
		#region Events
		#region StructureChanged
		/// <summary>
		/// Indicates the structure held by the Renderer has changed.
		/// </summary>
		[Description("Event Fired when the Molecule property is changed")]
		public event System.EventHandler StructureChanged;
		#endregion
		#endregion

		/// <summary>
		/// The internal MoleculeRenderer object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MoleculeRenderer MoleculeRenderer
		{
			get
			{
				return renderer;
			}
		}
		/// <summary>
		/// Set a DisplayPreferences object to define molecule rendering parameters. 
		/// See the DisplayPreferences class.
		/// </summary>
		[Category("Chemical Rendering")]
		public DisplayPreferences Preferences
		{
			get
			{
				return renderer.Preferences;
			}

			set
			{
				// A null value is ignored. Handlers are detached from the old preferences object
				// first and attached to the new one, so change events from a replaced object no
				// longer reach this control.
				if (value != null)
				{
					renderer.Preferences.PropertiesChangedEvent -= _prefsEventHandler;
					renderer.Preferences.KnownPropertiesChangedEvent -= _knownPreferencesEventHandler;
					renderer.Preferences = value;
					_prefsEventHandler = new EventHandler(Preferences_PropertiesChangedEvent);
					renderer.Preferences.PropertiesChangedEvent += _prefsEventHandler;
					_knownPreferencesEventHandler = new PropertyEventHandler(this.Preferences_KnownPropertiesChangedEvent);
					renderer.Preferences.KnownPropertiesChangedEvent += _knownPreferencesEventHandler;


				}
			}
		}

		/// <summary>
		/// The object version of the molfile. However, new or unsaved objects may have preference settings
		///  not part of the molfile and these will be lost.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public virtual Molecule Molecule
		{
			get
			{
				return molecule;
			}
			set
			{
				// Saved so scaling can be switched off while the renderer takes the molecule and
				// restored afterwards, including by the finally block if any step throws.
				bool enableResolutionIndependency = renderer.ScalingEnabled;
				try
				{
					// Runs before the field is set, so the stored molecule is already rescaled;
					// see ResizeToStandardBondLength for the 10% rule.
					if (_autosizeStructure)
					{
						ResizeToStandardBondLength(value);
					}
					this.molecule = value;
					// All cached text forms and the file name belong to the previous structure;
					// clearing them makes each getter regenerate from the new molecule, and
					// setters that keep their input assign it again after this setter returns.
					this.filename = null;
					this.molfile = null; // lose the current molfile when a new molecule assigned

					this.smilesString = null;
					this.chimeString = null;
					this.sketchString = null;
					if (value != null)
					{
						// Fragment grouping is recomputed here so later steps such as SDFData and
						// sequence handling see the current fragments.
						CALSARIX.Draw.Chemistry.Fragment.PerceiveFragments(molecule);
						CALSARIX.Draw.Chemistry.Fragment.UpdateFragmentGroup(molecule, true);
						int maxSeqWrapSize = renderer.prefs.SequenceGroupWrapSize;
						int numSeqBlocks = renderer.prefs.SequenceGroupBlockSize;
						// Sequence layout width is 80% of the renderer's object length; e.g. an
						// ObjectLength of 500 gives 400.
						double tempSeqLength = this.renderer.ObjectLength * 0.8;
						double tempSeqHeight = Sgroup.BaseSequenceHeight;
						if ((this.molecule.CheshireMolecule != null))
						{
							this.molecule.AddUniprotMolecule(tempSeqLength, tempSeqHeight, maxSeqWrapSize, numSeqBlocks);

						}

						// The sequence view is built when the molecule asks for it, or when the
						// molecule has no choice of its own and the display preferences enable it.
						if (this.molecule.SequenceView == CALSARIX.Draw.Chemistry.Molecule.SequenceViewEnum.SequenceView ||
							(this.molecule.SequenceView == CALSARIX.Draw.Chemistry.Molecule.SequenceViewEnum.None && this.renderer.prefs.ShowSequenceView))
						{
							this.molecule.BuildInternalSequenceStructure();
							this.molecule.ConvertSequenceMoleculeForSequenceView(maxSeqWrapSize, numSeqBlocks, tempSeqLength, tempSeqHeight);
						}
						// Scaling stays off while the molecule is handed over; ScaleMolecule is
						// then called once explicitly after redrawAll is set.
						renderer.ScalingEnabled = false;
						renderer.Molecule = molecule;
						renderer.ScalingEnabled = enableResolutionIndependency;
						molecule.redrawAll = true;
						renderer.ScaleMolecule();
					}
					else
					{
						// A null structure still goes through the redraw and the StructureChanged
						// event below.
						renderer.Molecule = null;
					}

					// Passing false repaints the bitmap without a second reset and rescale, since
					// ScaleMolecule has just run.
					this.redrawRendererImage(false);
					InvokeStructureChanged();
				}
				catch (Exception exc)
				{
					// On failure the event isn't raised and the cached molfile is dropped; the
					// molecule field may already hold the new value if the failure came after it
					// was assigned.
					Log.Error(exc);
					this.molfile = null;
				}
				finally
				{
					if (renderer.ScalingEnabled != enableResolutionIndependency)
					{
						renderer.ScalingEnabled = enableResolutionIndependency;
					}
				}

			}
		}

		public bool ConvertGraphicalArrowToChemicalArrow()
		{
			// Molecule must be non-null here. A non-null result from the conversion counts as a
			// change, so StructureChanged is raised; this method does not redraw the bitmap.
			if (Molecule.ConvertGraphicalArrowToChemicalArrow(false) != null)
			{
				InvokeStructureChanged();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Resizes structure if average bond length more than 10% different from standard bond length. Default: true.
		/// </summary>
		[Description("Resizes structure if average bond length more than 10% different from standard bond length. Default: true.")]
		public bool AutoSizeStructure
		{
			get
			{
				return _autosizeStructure;
			}
			set
			{
				_autosizeStructure = value;
			}
		}

		private void ResizeToStandardBondLength(Molecule m)
		{
			// Structures without bonds keep their size, since no bond length can be measured.
			if (m != null && m.BondCount > 0)
			{
				// Scale is the standard bond length over the most common bond length, with
				// abbreviations left out of that count unless the molecule has a sequence. E.g. a
				// standard of 1.0 over a mode of 1.5 gives 0.667.
				double scale = m.HasSequence() ? (Preferences.StandardBondLength / m.ModeBondLength) : (Preferences.StandardBondLength / m.ModeBondLengthWithoutAbbreviations);
				// Rescales only when the factor is off by more than 10%: 0.667 differs by 0.333
				// and is applied, while 0.95 differs by 0.05 and is skipped.
				if (Math.Abs(1.0 - scale) > 0.10)
				{
					// Sgroup sizes are saved before Resize and written back after it, so scaling
					// the geometry leaves those sizes as they were.
					ArrayList sgroups = m.GetChildrenOfType(Sgroup.OTYPE);
					Hashtable storedSizes = null;
					if (sgroups != null && sgroups.Count > 0)
					{
						storedSizes = new Hashtable();
						foreach (Sgroup s in sgroups)
						{
							storedSizes.Add(s, s.Size);
						}
					}
					else
					{
						sgroups = null;
					}

					// Scales about the origin with the same factor on both axes.
					m.Resize(0, 0, scale, scale);

					if (storedSizes != null)
					{
						foreach (Sgroup s in storedSizes.Keys)
						{
							s.Size = (int)storedSizes[s];
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns true if the current structure is a reaction (not a molecule).
		/// </summary>
		[Description("Returns true if the current structure is a reaction (not a molecule).")]
		public bool IsReaction
		{
			get
			{
				// Both IsReaction and IsMolecule are false when no structure is held.
				return Molecule != null && Molecule.IsReaction();
			}
		}

		/// <summary>
		/// Returns true if the current structure is a molecule (not a reaction).
		/// </summary>
		[Description("Returns true if the current structure is a molecule (not a reaction).")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsMolecule
		{
			get
			{
				return Molecule != null && !Molecule.IsReaction();
			}
		}

		/// <summary>
		/// Text string of structure to encode for http transfer, such as end of line as %0A
		/// </summary>
		[Description("Text string of structure to encode for http transfer, such as end of line as %0A")]
		[Category("Chemical Rendering")]
		public string URLEncodedMolfileString
		{
			get
			{
				// UrlEncode turns spaces into '+' and line feeds into %0A; the setter reverses
				// this with UrlDecode before parsing.
				return System.Web.HttpUtility.UrlEncode(MolfileString);
			}

			set
			{
				string molfile = System.Web.HttpUtility.UrlDecode(value);
				MolfileString = molfile;
			}
		}

		/// <summary>
		/// Molfile or rxnfile text string of structure to render
		/// </summary>
		[Description("Molfile or rxnfile text string of structure to render")]
		[Category("Chemical Rendering")]
		public string MolfileString
		{
			get
			{
				// Returns the UNIX form, which is cached in the molfile field after the first
				// generation.
				lock (thisLock)
				{
					return MolfileStringUNIX;
				}
			}

			set
			{
				try
				{
					// Null or empty input gives an empty Molecule, not null, so the control still
					// holds a structure object.
					if ((value == null) || (value == string.Empty))
					{
						Molecule = new Molecule(PTable.DefaultPTableHolder);
					}
					else
					{
						Molecule = MolIO.ReadMoleculeFromString(value);
						// Assigned after the Molecule setter, which clears molfile, so
						// MolfileString then returns the caller's text verbatim instead of a
						// regenerated one.
						molfile = value;
					}
				}
				catch (Exception exc)
				{
					// A parse failure is logged and drops the cached molfile.
					Log.Error(exc);
					molfile = null;
				}
			}
		}
		/// <summary>
		/// SDF data, multiple structures text string
		/// </summary>
		[Description("SDF data, multiple structures text string")]
		[Category("Chemical Rendering")]
		public string SDFData
		{
			get
			{
				lock (thisLock)
				{
					// Recomputed on every read, not cached.
					return ProcessFragments();
				}
			}
		}

		private string ProcessFragments()
		{
			// Returned when there is no molecule, only one fragment, or an error; a
			// single-fragment structure therefore yields an empty string rather than one record.
			string sdfDataString = string.Empty;
			try
			{
				if (this.Molecule != null)
				{
					// Fragments are perceived again so the split reflects the current structure.
					Fragment.PerceiveFragments(this.Molecule);
					ArrayList al = Molecule.GetChildrenOfType(NodeProperty.OBJECTTYPE_FRAGMENT);
					if ((al != null) && (al.Count > 1))
					{
						StringBuilder sb = new StringBuilder();
						foreach (Molecule m in (this.Molecule.GetChildrenOfType(NodeProperty.OBJECTTYPE_FRAGMENT)))
						{
							// A reaction side holds its components as fragments, which are written one by
							// one: writing the side would take them out of the structure.
							ArrayList components = m.GetChildrenOfType(NodeProperty.OBJECTTYPE_FRAGMENT);
							if (components != null && components.Count > 0)
								continue;
							// Each remaining fragment is written as a molfile with the current
							// molfile preferences and appended as one SDF record.
							string input = m.GetMolfileString(this.Preferences.molPrefs);
							sb.Append(GetSDFRecord(input));
						}
						return sb.ToString();
					}
				}
			}
			catch (Exception exc)
			{
				Log.Error(exc);
			}
			return sdfDataString;
		}

		private string GetSDFRecord(string molfile)
		{
			StringBuilder sb = new StringBuilder();
			// Each record is the molfile followed by the $$$$ separator line; e.g. a molfile
			// ending in "M  END" becomes "M  END\n$$$$\r\n".
			return molfile + sb.ToString() + "\n$$$$\r\n";
		}

		/// <summary>
		/// Molfile string of structure to render in pre-Draw 4 style (uncompressed) sequence format
		/// </summary>
		[Description("Molfile string of structure to render in pre-Draw 4 style (uncompressed) sequence format")]
		[Category("Chemical Rendering")]
		public string MolfileStringFullCTab
		{
			get
			{
				// Generated fresh on each read, like the other FullCTab and line-ending variants;
				// only MolfileStringUNIX caches its result.
				return MolfileStringFullCTabUNIX;
			}
		}

		/// <summary>
		/// Molfile or rxnfile text string of structure to render using DOS style line ending (CR+LF).
		/// </summary>
		[Description("Molfile or rxnfile text string of structure to render using DOS style line ending (CR+LF).")]
		[Category("Chemical Rendering")]
		public string MolfileStringDOS
		{
			get
			{
				if (molecule != null)
				{
					// Returns null with no molecule; the "\r\n" argument sets the ending of every
					// generated line.
					return MoleculeIO.GenerateMolfileString(molecule, "\r\n", this.Preferences.molPrefs);
				}
				return null;
			}
		}
		/// <summary>
		/// Molfile or rxnfile text string of structure to render using DOS style line ending (CR+LF) in pre-Draw 4 style (uncompressed) sequence format.
		/// </summary>
		[Description("Molfile or rxnfile text string of structure to render using DOS style line ending (CR+LF) in pre-Draw 4 style (uncompressed) sequence format.")]
		[Category("Chemical Rendering")]
		public string MolfileStringFullCTabDOS
		{
			get
			{
				if (molecule != null)
				{
					// The trailing true selects the full, uncompressed sequence connection table.
					return MoleculeIO.GenerateMolfileString(molecule, "\r\n", this.Preferences.molPrefs, true);
				}
				return null;
			}
		}
		/// <summary>
		/// Molfile or rxnfile text string of structure to render using UNIX style line ending (LF).
		/// </summary>
		[Description("Molfile or rxnfile text string of structure to render using UNIX style line ending (LF).")]
		[Category("Chemical Rendering")]
		public string MolfileStringUNIX
		{
			get
			{
				// A string is generated only when nothing is cached; a molfile set through
				// MolfileString is returned as given, whatever its line endings.
				if ((molfile == null) || (molfile.Length == 0))
				{
					if (molecule != null)
					{
						molfile = MoleculeIO.GenerateMolfileString(molecule, "\n", this.Preferences.molPrefs);
					}
				}
				return molfile;
			}
		}
		/// <summary>
		/// Molfile or rxnfile text string of structure to render using UNIX style line ending (LF) in pre-Draw 4 style (uncompressed) sequence format.
		/// </summary>
		[Description("Molfile or rxnfile text string of structure to render using UNIX style line ending (LF) in pre-Draw 4 style (uncompressed) sequence format.")]
		[Category("Chemical Rendering")]
		public string MolfileStringFullCTabUNIX
		{
			get
			{
				if (molecule != null)
				{
					return MoleculeIO.GenerateMolfileString(molecule, "\n", this.Preferences.molPrefs, true);
				}
				return null;
			}
		}
		/// <summary>
		/// Molfile or rxnfile text string of structure to render using MacOS (up to version 9) style line ending (CR).
		/// </summary>
		[Description("Molfile or rxnfile text string of structure to render using MacOS (up to version 9) style line ending (CR).")]
		[Category("Chemical Rendering")]
		public string MolfileStringMacOS
		{
			get
			{
				if (molecule != null)
				{
					return MoleculeIO.GenerateMolfileString(molecule, "\r", this.Preferences.molPrefs);
				}
				return null;
			}
		}
		///<summary>
		/// Molfile or rxnfile text string of structure to render using MacOS (up to version 9) style line ending (CR) in pre-Draw 4 style (uncompressed) sequence format.
		///</summary>
		[Description("Molfile or rxnfile text string of structure to render using MacOS (up to version 9) style line ending (CR) in pre-Draw 4 style (uncompressed) sequence format.")]
		[Category("Chemical Rendering")]
		public string MolfileStringFullCTabMacOS
		{
			get
			{
				if (molecule != null)
				{
					return MoleculeIO.GenerateMolfileString(molecule, "\r", this.Preferences.molPrefs, true);
				}
				return null;
			}
		}

		[Description("Molfile string for a subsequence query (read-only)")]
		public string MolfileStringForSubsequenceQuery
		{
			get
			{
				// Molecule must be non-null. The flag is set only for this one generation, so
				// other outputs are written normally.
				Molecule.ForSubsequenceQuery = true;
				string molfile = MoleculeIO.GenerateMolfileString(Molecule, "\n", this.Preferences.molPrefs);
				Molecule.ForSubsequenceQuery = false;
				return molfile;
			}
		}

		[Description("Molfile string for a subsequence query (read-only) in pre-Draw 4 style (uncompressed) sequence format")]
		public string MolfileStringForSubsequenceQueryFullCTab
		{
			get
			{
				Molecule.ForSubsequenceQuery = true;
				string molfile = MoleculeIO.GenerateMolfileString(Molecule, "\n", this.Preferences.molPrefs, true);
				Molecule.ForSubsequenceQuery = false;
				return molfile;
			}
		}

		[Description("Chime string for a subsequence query (read-only)")]
		public string ChimeStringForSubsequenceQuery
		{
			get
			{
				// Converts the subsequence-query molfile, so it shares that property's flag
				// handling.
				return StructureConverter.MolfileStringToChimeString(MolfileStringForSubsequenceQuery);
			}
		}

		[Description("Chime string for a subsequence query (read-only) in pre-Draw 4 style (uncompressed) sequence format")]
		public string ChimeStringForSubsequenceQueryFullCTab
		{
			get
			{
				return StructureConverter.MolfileStringToChimeString(MolfileStringForSubsequenceQueryFullCTab);
			}
		}

		/// <summary>
		/// Gets a BSD string representing the current molecule (read-only).
		/// </summary>
		[Description("Gets a BSD string representing the current molecule (read-only).")]
		public string BSDString
		{
			get
			{
				// Passes no options and false for ignoreAAMap; GetBSDString lets the caller choose
				// both.
				return RosdalWriter.MakeBSDString(molecule, null, false).ToString();
			}
		}

		/// <summary>
		/// Gets a BSD string representing the current molecule.
		/// </summary>
		public string GetBSDString(string options, bool ignoreAAMap)
		{
			// Passes an extra true that the read-only BSDString property does not pass.
			return RosdalWriter.MakeBSDString(molecule, options, ignoreAAMap, true).ToString();
		}

		/// <summary>
		/// Rosdal string representing the current molecule (read-only).
		/// </summary>
		[Description("Rosdal string representing the current molecule (read-only).")]
		public string RosdalString
		{
			get
			{
				return RosdalWriter.MakeRosdalString(molecule).ToString();
			}
		}
		/// <summary>
		/// Chime string of structure to render
		/// </summary>
		[Description("Chime string of structure to render")]
		[Category("Chemical Rendering")]
		public string ChimeString
		{
			get
			{
				// Converted from MolfileString once and cached until the next structure assignment
				// clears it; no molfile gives null.
				if (chimeString == null)
				{
					string mf = MolfileString;
					if ((mf == null) || (mf.Length == 0))
					{
						return null;
					}
					chimeString = StructureConverter.MolfileStringToChimeString(mf);
				}
				return chimeString;
			}

			set
			{
				// Empty input sets a null structure, unlike MolfileString, which makes an empty
				// molecule.
				if (value == null || value.Length == 0)
				{
					Molecule = null;
					return;
				}
				string mf = StructureConverter.ChimeStringToMolfileString(value);
				string cs = value;
				if ((mf != null) && (mf.Length != 0))
				{
					// Converter output may carry trailing NUL characters. They are removed and the
					// CHIME string is regenerated from the trimmed molfile so the cached pair
					// matches; if only NULs came back, both become null and MolfileString then
					// yields an empty molecule.
					if (mf.EndsWith("\0"))
					{
						char[] trimChars = new char[] { '\0' };
						mf = mf.TrimEnd(trimChars);
						if (mf.Length != 0)
						{
							cs = StructureConverter.MolfileStringToChimeString(mf);
						}
						else
						{
							mf = null;
							cs = null;
						}
					}
				}
				// Order matters: the MolfileString assignment clears chimeString through the
				// Molecule setter, so the cache is filled afterwards.
				MolfileString = mf;
				chimeString = cs;
			}
		}
		/// <summary>
		/// Chime string of structure to render in pre-Draw 4 style (uncompressed) sequence format
		/// </summary>
		[Description("Chime string of structure to render in pre-Draw 4 style (uncompressed) sequence format")]
		[Category("Chemical Rendering")]
		public string ChimeStringFullCTab
		{
			get
			{
				string mf = MolfileStringFullCTab;
				if ((mf == null) || (mf.Length == 0))
				{
					return null;
				}
				return StructureConverter.MolfileStringToChimeString(mf);
			}
		}

		/// <summary>
		/// SMILES string of structure to render
		/// </summary>
		[Description("SMILES string of structure to render")]
		[Category("Chemical Rendering")]
		public string SmilesString
		{
			get
			{
				if (smilesString == null)
				{
					// In the designer, an absent or empty structure reads as an empty string and
					// nothing is converted.
					if (this.molecule == null || this.molecule.IsEmpty())
					{
						if (this.DesignMode)
						{
							return string.Empty;
						}
					}
				}

				if (smilesString == null && this.molecule != null)
				{
					// Computed once and cached; the Molecule setter clears it.
					smilesString = CaldaDexAPIIO.MoleculeToSMILES(this.molecule);
				}
				return smilesString;
			}

			set
			{
				try
				{
					if ((value == null) || (value == string.Empty))
					{
						// Empty input sets a null structure.
						Molecule = null;
					}
					else
					{
						Molecule = MolIO.ReadMoleculeFromSmilesString(value);
						// Stored after the assignment because the Molecule setter clears
						// smilesString; the caller's SMILES is then returned unchanged.
						smilesString = value;
					}
				}
				catch (Exception exc)
				{
					Log.Error(exc);
					smilesString = null;
				}
			}
		}

		/// <summary>
		/// Sketch string of structure to render
		/// </summary>
		public string BinHexSketch
		{
			get
			{
				// Not cached: each read serializes the preferences, builds the sketch bytes and
				// writes two uppercase hex digits per byte, e.g. byte 10 becomes "0A". With no
				// molecule or preferences it returns an empty string.
				StringBuilder sb = new StringBuilder();
				if (this.renderer != null && this.renderer.Molecule != null && this.renderer.prefs != null)
				{
					string prefData = null;

					byte[] thebytes;
					XmlSerializer ser = PreferenceConverter.GetXmlSerializer();
					// Serialization failures are swallowed, leaving prefData null, so the sketch
					// is written without embedded preferences.
					try
					{
						// Locked so serialization through this serializer object happens one
						// caller at a time.
						lock (ser)
						{
							MemoryStream ms = new MemoryStream();
							ser.Serialize(ms, this.renderer.prefs);
							ms.Position = 0;
							prefData = new StreamReader(ms).ReadToEnd();
						}
					}
					catch
					{
					}
					thebytes = SkcWriter.GenerateSkcByteArray(this.renderer.Molecule, this.renderer.prefs.molPrefs, prefData);

					for (int i = 0; i < thebytes.Length; i++)
					{
						sb.Append(thebytes[i].ToString("X2"));
					}
				}
				return sb.ToString();
			}

			set
			{
				if (value == null || value.Length == 0)
				{
					Molecule = null;
					return;
				}
				// Two characters make one byte and a trailing odd character is ignored; only
				// digits and uppercase A-F decode as hex digits. E.g. "3F" gives 3*16 + 15 = 63.
				Byte[] bytes = new Byte[value.Length / 2];
				for (int i = 0; i < bytes.Length; i++)
				{
					char c1 = value[2 * i];
					char c2 = value[2 * i + 1];
					Byte b;
					if (Char.IsDigit(c1))
						b = (Byte)(c1 - '0');
					else
						b = (Byte)(c1 - 'A' + 10);
					if (Char.IsDigit(c2))
						b = (Byte)(b * 16 + (Byte)(c2 - '0'));
					else
						b = (Byte)(b * 16 + (Byte)(c2 - 'A' + 10));
					bytes[i] = b;
				}
				int status;
				String prefsData;
				Molecule mol = MoleculeIO.ReadSkc(bytes, out status, out prefsData);
				// Statuses 0 and -10 are accepted; any other status leaves the current structure
				// in place and raises no event.
				if (status == 0 || status == -10)
				{
					Molecule = mol;
					this.sketchString = value;
					if (!string.IsNullOrEmpty(prefsData))
					{
						// Any preferences text returned by the reader is shown to the user in a
						// warning dialog, not applied.
						MessageBox.Show(prefsData, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		/// <summary>
		/// Sketch string of structure to render
		/// </summary>
		[Description("Sketch string of structure to render")]
		[Category("Chemical Rendering")]
		public string SketchString
		{
			get
			{
				// Built once as Base64 of the sketch bytes, including the serialized display
				// preferences, and cached until the next structure assignment clears it.
				if (sketchString == null)
				{
					// objLock keeps concurrent readers from building the cache at the same time;
					// it is the same lock that guards the bitmap.
					lock (objLock)
					{
						if (this.renderer != null && this.renderer.Molecule != null && this.renderer.prefs != null)
						{
							string prefData = null;

							byte[] thebytes;
							XmlSerializer ser = PreferenceConverter.GetXmlSerializer();
							try
							{
								lock (ser)
								{
									MemoryStream ms = new MemoryStream();
									ser.Serialize(ms, this.renderer.prefs);
									ms.Position = 0;
									prefData = new StreamReader(ms).ReadToEnd();
								}
							}
							catch
							{
							}
							thebytes = SkcWriter.GenerateSkcByteArray(this.renderer.Molecule, this.renderer.prefs.molPrefs, prefData);

							// A null byte array leaves the cache empty, so the next read tries
							// again.
							if (thebytes != null)
							{
								sketchString = Convert.ToBase64String(thebytes);
							}
						}
					}
				}
				return sketchString;
			}

			set
			{
				if (value == null || value.Length == 0)
				{
					Molecule = null;
					return;
				}
				int status;
				String prefsData;
				// value must be valid Base64, since Convert.FromBase64String throws otherwise.
				Molecule mol = MoleculeIO.ReadSkc(Convert.FromBase64String(value), out status, out prefsData);
				if (status == 0 || status == -10)
				{
					Molecule = mol;
					this.sketchString = value;
					if (!string.IsNullOrEmpty(prefsData))
					{
						System.Windows.Forms.MessageBox.Show(prefsData, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		/// <summary>
		/// File name of the structure to render
		/// </summary>
		[Description("File name of the structure to render")]
		[Category("Chemical Rendering")]
		public string FileName
		{
			get
			{
				return filename;
			}

			set
			{
				// Null is ignored and leaves the current structure and file name.
				if (value == null)
				{
					return;
				}
				Molecule mol;
				string prefsData = string.Empty;
				try
				{
					// The reader may also return preferences stored with the structure. They are
					// upgraded by Format.GeUpdatedPreferencesValues, deserialized and applied
					// before the molecule is assigned; a preferences failure is ignored and the
					// structure still loads.
					mol = MolIO.ReadMolecule(value, out prefsData);
					if (!string.IsNullOrEmpty(prefsData))
					{
						try
						{
							XmlSerializer ser = PreferenceConverter.GetXmlSerializer(); ;
							DisplayPreferences dp = null;
							prefsData = Format.GeUpdatedPreferencesValues(prefsData);
							MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(prefsData));
							dp = (DisplayPreferences)ser.Deserialize(ms);
							this.Preferences = dp;
						}
						catch
						{
						}
					}
					if (mol != null)
					{
						// Colors are turned into highlights using the possibly just-loaded
						// highlight color, and stereo is rebuilt before display.
						mol.ConvertColorToHighlight(this.Preferences.HighlightColor);
						if (mol.StereoFlag != null)
						{
							mol.StereoFlag.UpdateNeeded = false;
							mol.RebuildAndUpdateStereo(false);
						}
						Molecule = mol;
						// Set after the assignment because the Molecule setter clears filename; it
						// stays null when reading fails or yields no molecule.
						filename = value;
					}
				}
				catch (Exception exc)
				{
					Log.Error(exc);
				}
			}
		}

		/// <summary>
		/// Specifies atoms and bonds of a persistent collection.
		/// </summary>
		[Description("Specifies atoms and bonds of a persistent collection.")]
		[Category("Chemical Rendering")]
		public string HighlightInfo
		{
			get
			{
				// Always read back from the molecule, so the field only mirrors the last value;
				// null when there is no molecule.
				highlightInfoString = null;
				if (molecule != null)
				{
					highlightInfoString = molecule.HighlightChildren;
				}
				return highlightInfoString;
			}

			set
			{
				// Stored even with no molecule, but applied only to a molecule present now; the
				// full re-render draws the new highlighting.
				highlightInfoString = value;
				if (molecule != null)
				{
					molecule.HighlightChildren = value;
				}
				redrawRendererImage(true);
			}
		}

		/// <summary>
		/// Sets and gets a flag if a bitmap was created from OLE object.
		/// </summary>
		[Description("Sets and gets a flag if a bitmap was created from OLE object.")]
		public bool IsBitmapFromOLE
		{
			get
			{
				return bitmapFromOLE;
			}

			set
			{
				bitmapFromOLE = value;
			}
		}


		#endregion public properties

		#region internal methods
		private void redrawRendererImage(bool renderMolecule)
		{
			// renderMolecule true resets, rescales and updates the renderer before painting; false
			// only repaints the current layout.
			if (renderer != null)
			{
				if (renderer.Molecule != null)
				{
					if (renderMolecule)
					{
						renderer.Molecule.redrawAll = true;
						renderer.Reset();
						renderer.ScaleMolecule();
						renderer.UpdateContents();
					}
				}
				lock (objLock)
				{

					// The bitmap is always rebuilt at the current client size. With a zero width
					// or height it stays null and DoPaint draws nothing.
					DisposeBmp();
					if (this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0)
					{
						bmp = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
					}
					if (bmp != null)
					{
						if (bitmapFromOLE)
						{
							// The tag travels with the bitmap into PaintToImage.
							bmp.Tag = "FROMOLE";
						}
						renderer.PaintToImage(bmp);
					}
				}

				// Invalidate makes OnPaint run, which copies the new bitmap to the screen.
				this.Invalidate();
			}
		}

		private void InvokeStructureChanged()
		{
			// Raised with empty EventArgs; with no handlers nothing happens.
			if (StructureChanged != null)
			{
				StructureChanged(this, new System.EventArgs());
			}
		}

		private void doLayout()
		{
			if (molecule != null)
			{
				// Only molecules that hold RgroupFragmentInfo are touched; others are left as they
				// are.
				RgroupFragmentInfo rgroupInfo = (RgroupFragmentInfo)molecule.GetChild(RgroupFragmentInfo.OTYPE);
				if (rgroupInfo != null)
				{
					rgroupInfo.Layout = true;
				}
			}
		}

		private void DisposeBmp()
		{
			// Uses the same lock as painting, so DoPaint never draws a disposed bitmap. The lock
			// is reentrant, so callers already inside redrawRendererImage's locked block can still
			// take it.
			lock (objLock)
			{
				if (bmp != null)
				{
					bmp.Dispose();
					bmp = null;
				}
			}
		}
		#endregion internal methods
		#region preferences handling
		/// <summary>
		/// Preference file name. 
		/// </summary>
		public string PreferencesFileName
		{
			get
			{
				return _prefsFileName;
			}

			set
			{ //if no preference file name is specified, use the default.
				// Only an empty string maps to default.xml; null is stored as is.
				if (string.Empty == value)
				{
					_prefsFileName = DefaultPrefsFileName;
				}
				else
				{
					_prefsFileName = value;
				}
				// A missing or unreadable file keeps the current preferences.
				DisplayPreferences prefs = LoadPreferences(_prefsFileName);
				if (prefs != null)
				{
					this.Preferences = prefs;
					this.Invalidate();
				}
			}
		}
		public static DisplayPreferences LoadPreferences(string fileName)
		{
			DisplayPreferences dp = null;
			// The name is appended to the default preferences folder path, so it is relative to
			// that folder.
			string prefFile = DrawUtil.DefaultPreferencesPathString + fileName;
			// A missing file returns null without logging.
			if (File.Exists(prefFile))
			{
				XmlSerializer ser = PreferenceConverter.GetXmlSerializer();
				using (FileStream fs = new FileStream(prefFile, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					try
					{
						lock (ser)
						{
							dp = (DisplayPreferences)ser.Deserialize(fs);
							// Path settings are not taken from the file but set to this machine's
							// current folders.
							dp.PreferencesPathString = DrawUtil.DefaultPreferencesPathString;
							dp.ApplicationDataPathString = DrawUtil.ApplicationDataPathString;
						}
					}
					catch (Exception exc)
					{
						// Errors are logged and null is returned.
						CALSARIX.Draw.Utils.Log.Error(exc, "Error loading preferences from file: " + prefFile);
					}
				}
			}
			return dp;
		}

		public static DisplayPreferences LoadPreferencesFromURL(string URL)
		{
			DisplayPreferences dp = null;
			try
			{
				XmlSerializer ser = PreferenceConverter.GetXmlSerializer(); ;
				System.Net.WebRequest webconn = System.Net.WebRequest.Create(URL);
				// Timeout is in milliseconds, so 5 seconds for the response; any failure,
				// including a timeout or bad XML, returns null.
				webconn.Timeout = 5000;
				System.IO.Stream s = webconn.GetResponse().GetResponseStream();
				lock (ser)
				{
					dp = (DisplayPreferences)ser.Deserialize(s);
				}
			}
			catch
			{
				dp = null;
			}
			return dp;
		}
		#endregion preferences handling

		/// <summary>
		/// Constructor -- just call the InitializeComponent method defined by VS 
		/// and initialize our preference settings (view & default prefs).
		/// </summary>
		public Renderer()
			: this(DefaultPrefsFileName)
		{
		}
		/// <summary>
		/// InitializeComponent runs first so the context menu and the load, size and paint handlers
		/// exist. Handlers are attached to the renderer's initial preferences, and loading a file
		/// then moves them onto the loaded object through the Preferences setter; if the file is
		/// missing, the initial preferences stay.
		/// </summary>
		public Renderer(string prefsFileName)
		{
			//
			// Windows.Forms Class Designer support
			//
			InitializeComponent();
			renderer.ParentComponent = this;
			renderer.MatrixHelper = new CanvasMatrixHelper(this); // ScaleMolecule centres and scales the structure through it
			_prefsEventHandler = new EventHandler(Preferences_PropertiesChangedEvent);
			_knownPreferencesEventHandler = new PropertyEventHandler(this.Preferences_KnownPropertiesChangedEvent);
			renderer.Preferences.KnownPropertiesChangedEvent += _knownPreferencesEventHandler;
			this.DoubleClick += new EventHandler(Renderer_DoubleClick);
			renderer.Preferences.PropertiesChangedEvent += _prefsEventHandler;

			// Makes the control raise Click and DoubleClick, which feeds Renderer_DoubleClick.
			this.SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
			this.UpdateStyles();
			_prefsFileName = prefsFileName;
			DisplayPreferences prefs = LoadPreferences(_prefsFileName);
			if (prefs != null)
			{
				this.Preferences = prefs;
			}
		}
		/// <summary>
		///  Background color
		/// </summary>
		[Description("Gets and sets the color of the background. Default: White")]
		public override Color BackColor
		{
			get
			{
				// Stored in the display preferences rather than in the control, so the renderer
				// paints with it.
				return renderer.Preferences.BackColor;
			}

			set
			{
				renderer.Preferences.BackColor = value;
			}
		}

		/// <summary>
		///  Foreground color
		/// </summary>
		[Description("Gets and sets the color of the structure. Default: Black")]
		public override Color ForeColor
		{
			get
			{
				return renderer.Preferences.ForeColor;
			}

			set
			{
				renderer.Preferences.ForeColor = value;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed cleanup only: components, the bitmap, and the two preference handlers, so
			// the preferences object no longer holds delegates to this control. Errors while
			// detaching are ignored.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				DisposeBmp();
				try
				{
					if (renderer != null && renderer.prefs != null)
					{
						if (this._prefsEventHandler != null)
						{
							renderer.prefs.PropertiesChangedEvent -= _prefsEventHandler;
						}
						if (this._knownPreferencesEventHandler != null)
						{
							renderer.prefs.KnownPropertiesChangedEvent -= _knownPreferencesEventHandler;
						}
					}
				}
				catch
				{
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Replacing the legacy menu rebuilds ContextMenuStrip from its items, each strip item
		/// tagged with its MenuItem; the strip's previous items, Copy and Paste included, are
		/// cleared.
		/// </summary>
		public override ContextMenu ContextMenu
		{
			get
			{
				return PrivateContextMenu;
			}
			set
			{
				PrivateContextMenu = value;
				// Updates are off while rebuilding so cms_ItemAdded doesn't add mirror entries
				// back into the menu being copied.
				enableupdateevents = false;
				if (PrivateContextMenu != null && this.ContextMenuStrip == null)
				{
					this.ContextMenuStrip = new ContextMenuStrip();
				}
				if (this.ContextMenuStrip != null)
				{
					this.ContextMenuStrip.Items.Clear();
				}
				if (PrivateContextMenu != null && PrivateContextMenu.MenuItems != null && PrivateContextMenu.MenuItems.Count > 0)
				{
					foreach (MenuItem item in PrivateContextMenu.MenuItems)
					{
						ToolStripMenuItem strip = new ToolStripMenuItem();
						strip.Text = item.Text;
						strip.Checked = item.Checked;
						strip.Tag = item;
						// A click forwards to the MenuItem through ContextMenuItem_Click.
						strip.Click += new EventHandler(ContextMenuItem_Click);
						this.ContextMenuStrip.Items.Add(strip);
					}
				}
				enableupdateevents = true;
			}
		}

		private void cms_ItemRemoved(object sender, ToolStripItemEventArgs e)
		{
			if (enableupdateevents)
			{
				// Removes the first legacy item with the same text, so two items with equal text
				// can't be told apart here.
				for (int i = 0; i < this.ContextMenu.MenuItems.Count; i++)
				{
					if (this.ContextMenu.MenuItems[i].Text == e.Item.Text)
					{
						this.ContextMenu.MenuItems.RemoveAt(i);
						return;
					}
				}
			}
		}

		private void cms_ItemAdded(object sender, ToolStripItemEventArgs e)
		{
			if (enableupdateevents)
			{
				// The mirror is inserted at the same index as the strip item. E.g. at construction
				// Copy is added at index 0 and Paste at 1, which gives the legacy menu two mirrors
				// tagged with those strip items.
				int indexAt = this.ContextMenuStrip.Items.IndexOf(e.Item);
				if (indexAt > -1)
				{
					ToolStripMenuItem item = e.Item as ToolStripMenuItem;
					MenuItem mitem = new MenuItem();
					mitem.Text = item.Text;
					mitem.Checked = item.Checked;
					mitem.Enabled = item.Enabled;
					mitem.Tag = item;
					mitem.Click += new EventHandler(ContextMenuItem_Click);
					this.ContextMenu.MenuItems.Add(indexAt, mitem);
				}
			}
		}

		private void cms_Opening(object sender, CancelEventArgs e)
		{
			// The strip is rebuilt from the legacy menu on each opening. Items tagged with a strip
			// item reuse it, so Copy and Paste come back through their mirrors, and untagged ones
			// get a new strip item; _menu_Popup is attached after this handler and then sets their
			// Enabled state.
			enableupdateevents = false;
			this.ContextMenuStrip.Items.Clear();
			foreach (MenuItem item in PrivateContextMenu.MenuItems)
			{
				ToolStripMenuItem strip;
				if (item.Tag != null)
				{
					strip = item.Tag as ToolStripMenuItem;
				}
				else
				{
					strip = new ToolStripMenuItem();
					strip.Text = item.Text;
					strip.Checked = item.Checked;
					strip.Tag = item;
					strip.Click += new EventHandler(ContextMenuItem_Click);
				}
				this.ContextMenuStrip.Items.Add(strip);
			}
			enableupdateevents = true;
		}

		private void ContextMenuItem_Click(object sender, EventArgs e)
		{
			// Tags link the two menus: a strip item's tag is its MenuItem and a mirror MenuItem's
			// tag is its strip item, so a click on either side runs the other's handlers.
			if (sender is ToolStripItem)
			{
				ToolStripMenuItem item = sender as ToolStripMenuItem;
				MenuItem mitem = item.Tag as MenuItem;
				mitem.PerformClick();
			}
			else
			{
				MenuItem mitem = sender as MenuItem;
				ToolStripMenuItem item = mitem.Tag as ToolStripMenuItem;
				item.PerformClick();
			}
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
			ContextMenuStrip cms = new System.Windows.Forms.ContextMenuStrip();
			cms.ItemAdded += new ToolStripItemEventHandler(cms_ItemAdded);
			cms.ItemRemoved += new ToolStripItemEventHandler(cms_ItemRemoved);
			cms.Opening += new CancelEventHandler(cms_Opening);
			cms.Opening += _menu_Popup;
			this.ContextMenuStrip = cms;
			_copyMenu = new System.Windows.Forms.ToolStripMenuItem();
			_copyMenu.Text = "&Copy";
			_copyMenu.ShortcutKeys = (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C);
			_copyMenu.Click += new System.EventHandler(this._copyMenu_Click);
			this.ContextMenuStrip.Items.Add(_copyMenu);

			_pasteMenu = new System.Windows.Forms.ToolStripMenuItem();
			_pasteMenu.Text = "&Paste";
			_pasteMenu.ShortcutKeys = (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V);
			_pasteMenu.Click += new System.EventHandler(this._pasteMenu_Click);
			this.ContextMenuStrip.Items.Add(_pasteMenu);

			this.Name = "Renderer";
			this.Size = new System.Drawing.Size(150, 121);
			this.Load += new System.EventHandler(this.DoLoad);
			this.SizeChanged += new System.EventHandler(this.DoSizeChanged);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.DoPaint);

		}
		#endregion
		/// <summary>
		/// Determines whether copying from renderer is enabled.
		/// </summary>
		[Description("Specifies whether this Renderer enables copying. If true, the end-user can right-click and copy from the renderer. If false, structures cannot be copied. Default: true")]
		public bool CopyingEnabled
		{
			get
			{
				return _copyingEnabled;
			}
			set
			{
				// Changing the flag adds or removes _copyMenu on the strip, which the ItemAdded
				// and ItemRemoved handlers mirror into the legacy menu; a re-enabled item goes to
				// the end.
				if (_copyingEnabled != value)
				{
					if (value)
					{
						this.ContextMenuStrip.Items.Add(_copyMenu);
					}
					else
					{
						this.ContextMenuStrip.Items.Remove(_copyMenu);
					}
					_copyingEnabled = value;
				}
			}
		}
		/// <summary>
		/// Determines whether pasting to renderer is enabled.
		/// </summary>
		[Description("Specifies whether this Renderer enables pasting. If true, the end-user can right-click and paste to the renderer. If false, structures cannot be pasted. Default: true")]
		public bool PastingEnabled
		{
			get
			{
				return _pastingEnabled;
			}

			set
			{
				if (_pastingEnabled != value)
				{
					if (value)
					{
						this.ContextMenuStrip.Items.Add(_pasteMenu);
					}
					else
					{
						this.ContextMenuStrip.Items.Remove(_pasteMenu);
					}
					_pastingEnabled = value;
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void _menu_Popup(object sender, System.EventArgs e)
		{
			// Runs on each menu opening, after cms_Opening has rebuilt the items: Copy needs a
			// non-empty molecule and Paste a supported clipboard format.
			_copyMenu.Enabled = CanCopy;
			_pasteMenu.Enabled = CanPaste;
		}

		private void _copyMenu_Click(object sender, System.EventArgs e)
		{
			CopyToClipboard();
		}

		private void _pasteMenu_Click(object sender, System.EventArgs e)
		{
			PasteFromClipboard();
		}


		private void DoSizeChanged(object sender, System.EventArgs e)
		{
			// The bitmap is replaced at the new client size and the renderer is resized to it
			// before painting; the structure is not reset or rescaled here.
			DisposeBmp();
			if (renderer != null)
			{
				lock (objLock)
				{
					if (this.ClientRectangle.Width > 0)
					{
						if (this.ClientRectangle.Height > 0)
						{
							bmp = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
							renderer.Resize(bmp.Width, bmp.Height);
							renderer.PaintToImage(bmp);
						}
					}
				}
				this.Invalidate();
			}
		}

		private void DoLoad(object sender, System.EventArgs e)
		{
			// Gives the renderer the initial client size before the first paint.
			renderer.Resize(this.ClientRectangle.Width, this.ClientRectangle.Height);
		}


		private void DoPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Only copies the cached bitmap; all drawing happens in redrawRendererImage and
			// DoSizeChanged.
			lock (objLock)
			{
				if (bmp != null)
				{
					e.Graphics.DrawImage(bmp, 0, 0);
				}
			}
		}
		/// <summary>
		/// Suppressed method to keep the designer from messing with the background
		/// (which is determined instead by the preferences object).
		/// </summary>		
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pea)
		{
			// Outside the designer the background isn't erased, because the backing bitmap covers
			// the client area.
			if (this.DesignMode)
			{
				base.OnPaintBackground(pea);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!this.DesignMode)
			{
				// base.OnPaint raises Paint, so DoPaint draws the bitmap before the
				// empty-structure text.
				base.OnPaint(e);


				// The text is centered and its box clipped to the control. E.g. width 150 and text
				// 60 wide give x = 75 - 30 = 45; this.Width / 2 is integer division, so width 151
				// also gives 75.
				if (this.DisplayOnEmpty != null)
				{
					if (this.Molecule == null || this.Molecule.IsEmpty())
					{
						Font font = this.Preferences.TextControlInitialFont;
						SolidBrush brush = new SolidBrush(Color.Black);
						SizeF mySize = new SizeF();
						mySize = e.Graphics.MeasureString(DisplayOnEmpty, font);
						if (mySize.Width > this.Width)
						{
							mySize.Width = this.Width;
						}
						if (mySize.Height > this.Height)
						{
							mySize.Height = this.Height;
						}
						float x = (float)(this.Width / 2 - mySize.Width / 2.0);
						float y = (float)(this.Height / 2 - mySize.Height / 2.0);
						RectangleF rect = new RectangleF(x, y, mySize.Width, mySize.Height);
						e.Graphics.DrawString(DisplayOnEmpty, this.Preferences.TextControlInitialFont, brush, rect);
					}
				}
			}
		}
		/// <summary>
		/// Sets the text string 
		/// </summary>
		[Description("String displayed in control if no structure or sketch properties are present.")]
		public string DisplayOnEmpty
		{
			get
			{
				return _displayOnEmpty;
			}
			set
			{
				// Empty becomes null, so OnPaint shows nothing.
				if (value == null || value.Length == 0)
				{
					this._displayOnEmpty = null;
					return;
				}
				this._displayOnEmpty = value;
			}
		}


		public string ToolTipText
		{
			get
			{
				return ToolTip.GetToolTip(this);
			}

			set
			{
				ToolTip.SetToolTip(this, value);
			}
		}

		/// <summary>
		/// Returns a bitmap of the current molecule. The bitmap is drawn using the current display preference settings.
		/// </summary>
		[Description("Returns a bitmap of the current molecule. The bitmap is drawn using the current display preference settings.")]
		public Bitmap Image
		{
			get
			{
				// Builds a new bitmap at the renderer's current size on every read; the caller
				// owns it and should dispose it.
				Bitmap output = new Bitmap(renderer.width, renderer.height);

				renderer.PaintToImage(output);
				return output;
			}
		}

		/// <summary>
		/// Metafile image of the current structure. The metafile is drawn using the current display preference settings,
		/// which are set in CALSARIX.Draw.Renderer.Preferences.DisplayPreferences.
		/// </summary>
		[Description("Metafile image of the current structure. The metafile is drawn using the current display preference settings, which are set in CALSARIX.Draw.Renderer.Preferences.DisplayPreferences.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Imaging.Metafile Metafile
		{
			get
			{
				// With no molecule or an empty one, the last stored metafile is returned: one from
				// an earlier read, one from the setter, or null.
				if (this.Molecule != null && !Molecule.IsEmpty())
				{
					Graphics g = this.CreateGraphics();
					IntPtr hdc = g.GetHdc();

					System.IO.MemoryStream ms = new System.IO.MemoryStream();

					int LogX = Win32.GetDeviceCaps(hdc, 4);
					int LogY = Win32.GetDeviceCaps(hdc, 6);

					int PhysX = Win32.GetDeviceCaps(hdc, 118);
					int PhysY = Win32.GetDeviceCaps(hdc, 117);
					// Pixel coordinates are converted by multiplying by the first device value
					// times 100 and dividing by the second, multiplying first so integer division
					// keeps precision. E.g. width 200 with values 320 and 1600 gives
					// 200*320*100/1600 = 4000.
					int ImageWidth = this.StructureRectangle.Width * LogX * 100 / PhysX;
					int ImageHeight = this.StructureRectangle.Height * LogY * 100 / PhysY;
					int X = this.StructureRectangle.X * LogX * 100 / PhysX;
					int Y = this.StructureRectangle.Y * LogY * 100 / PhysY;
					Rectangle rect = new Rectangle(X, Y, ImageWidth, ImageHeight);

					// The metafile is recorded into an in-memory stream against the control's
					// device context; the field keeps it for later reads.
					metafile = new System.Drawing.Imaging.Metafile(ms, hdc, rect, System.Drawing.Imaging.MetafileFrameUnit.GdiCompatible);

					Graphics mfG = Graphics.FromImage(metafile);
					mfG.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;

					renderer.PaintToImage(metafile, mfG);

					string skc = null;
					byte[] thebytes;
					XmlSerializer ser = PreferenceConverter.GetXmlSerializer();
					try
					{
						lock (ser)
						{
							MemoryStream memstr = new MemoryStream();
							ser.Serialize(memstr, this.renderer.prefs);
							memstr.Position = 0;
							skc = new StreamReader(memstr).ReadToEnd();
						}
					}
					catch
					{
					}
					// The sketch bytes, with serialized preferences, are embedded in the metafile
					// so the setter and pasting can read the structure back.
					thebytes = SkcWriter.GenerateSkcByteArray(this.Molecule, this.Preferences.molPrefs, skc);
					Clipboard.EmbedSKCToMetafile(mfG, thebytes);

					mfG.Dispose();
					// The device context is released after the metafile graphics are disposed.
					g.ReleaseHdc(hdc);
					g.Dispose();
				}

				return metafile;
			}

			set
			{
				try
				{
					if (value != null)
					{
						metafile = value;
						// Reads the embedded sketch data back into a structure; errors are logged,
						// and by then the metafile field is already stored.
						MemoryStream thebuffer = Clipboard.ExtractSKCFromMetafile(metafile);
						this.Molecule = MoleculeIO.ReadSkc(thebuffer.ToArray());
						if (this.Molecule != null)
						{
							// Colors become highlights and stereo is rebuilt, as in FileName and
							// pasting.
							this.Molecule.ConvertColorToHighlight(this.Preferences.HighlightColor);
							if (Molecule.StereoFlag != null)
							{
								Molecule.StereoFlag.UpdateNeeded = false;
								Molecule.RebuildAndUpdateStereo(false);
							}
						}
					}
				}
				catch (Exception exc)
				{
					Log.Error(exc);
				}
			}
		}

		[Description("Prints the molecule to current printer.")]
		public void DoPrint()
		{
			// Shows the printer dialog and prints only on OK; both print paths share pd_PrintPage.
			System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
			pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.pd_PrintPage);
			PrintDialog printDialog1 = new PrintDialog();
			printDialog1.Document = pd;
			if (printDialog1.ShowDialog() == DialogResult.OK)
			{
				pd.Print();
			}
		}

		[Description("Opens the Print Preview dialog and allows the selection of a printer.")]
		public void DoPrintPreview()
		{

			PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
			System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
			pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.pd_PrintPage);
			printPreviewDialog.Document = pd;
			printPreviewDialog.ShowDialog();

		}
		/// <summary>
		/// Separate from headlessRenderer; created on the first printed page and reused for all
		/// later prints.
		/// </summary>
		CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer hlr = null;
		private void pd_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			if (hlr == null)
			{
				hlr = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
			}
			// The controller tells whether the page goes to a preview; ScaleAndPrint gets that
			// flag along with the live renderer.
			bool IsPreview = (sender as System.Drawing.Printing.PrintDocument).PrintController.IsPreview;
			MoleculeRenderer.ScaleAndPrint(hlr, e, this.renderer, IsPreview);
		}

		/// <summary>
		/// True if Clipboard contains a molecule or reaction in MDLCT or MDLSK format (copied from ISIS/Draw, Velnorio Draw, a renderer, or a renditor).
		/// </summary>
		[Description("True if Clipboard contains a molecule or reaction in MDLCT or MDLSK format (copied from ISIS/Draw, Velnorio Draw, a renderer, or a renditor).")]
		public bool CanPaste
		{
			get
			{
				try
				{
					// Any clipboard exception counts as nothing to paste.
					return Clipboard.CanPasteFrom();
				}
				catch (Exception)
				{
					return false;
				}
			}
		}


		/// <summary>
		/// True if there is a non-empty molecule currently displayed so that a copy action is possible.
		/// </summary>
		[Description("True if there is a non-empty molecule currently displayed so that a copy action is possible.")]
		public bool CanCopy
		{
			get
			{
				return (Molecule != null && !Molecule.IsEmpty());
			}
		}


		/// <summary>
		/// Copies the molecule or reaction to the Windows Clipboard in three data formats: 
		/// CT for chemistry editing in ISIS/Draw and Velnorio Draw, 
		/// CHIMEXML for the Java versions of Velnorio Draw, and 
		/// Metafile for rendering as vector graphics in applications such as Microsoft Word and Microsoft Excel.
		/// </summary>
		[Description("Copies the molecule or reaction to the Windows Clipboard in three data formats: CT for chemistry editing in ISIS/Draw and Velnorio Draw, CHIMEXML for the Java versions of Velnorio Draw, and Metafile for rendering as vector graphics in applications such as Microsoft Word and Microsoft Excel.")]
		public void CopyToClipboard()
		{
			// Works on molecule.Copy, so the MustPerceiveStereo change below is made on that
			// object. A separate headless renderer draws it with the current preferences, forced
			// to standard bond scaling and a white background.
			if (this.CanCopy)
			{
				Molecule copyMol = this.molecule.Copy;

				if (headlessRenderer == null)
				{
					headlessRenderer = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
					headlessRenderer.ParentComponent = renderer.ParentComponent;
				}
				renderer.Preferences.CopyTo(headlessRenderer.Preferences);
				headlessRenderer.Preferences.StructureScalingMode = StructureScalingMode.ScaleToStdBond; //always scale structure when copying
				headlessRenderer.Preferences.BackColor = Color.White;

				BoundingBox box = renderer.GetStructureBoundingBox();
				Graphics graphics = this.CreateGraphics();
				float savedControlScale = renderer.MatrixHelper.ControlScale;
				// ControlScale is set to object units per pixel, averaged over both axes, so
				// screendistance gives pixel sizes for the copied image; e.g. at 96 and 120 DPI it
				// is (U/96 + U/120)/2, with U the object units per inch. It is restored after
				// painting.
				renderer.MatrixHelper.ControlScale = (Canvas.OBJECTUNITSPERINCH / (float)graphics.DpiX + Canvas.OBJECTUNITSPERINCH / (float)graphics.DpiY) / 2.0f;
				int width = (int)renderer.screendistance(box.Width);
				int height = (int)renderer.screendistance(box.Height);
				IntPtr hdc = graphics.GetHdc();

				// With CIPTimeout on and any of the DisplayRS, DisplayMP or DisplayEZ options on,
				// stereo perception is turned off for the copy.
				if (headlessRenderer.Preferences.CIPTimeout)
				{
					if (headlessRenderer.Preferences.DisplayRS || headlessRenderer.Preferences.DisplayMP || headlessRenderer.Preferences.DisplayEZ)
					{
						if (copyMol != null)
						{
							copyMol.MustPerceiveStereo = false;
						}
					}
				}
				// The molfile is generated before painting and reused for both the buffered
				// molfile and the plain text payload.
				string molfileToCopy = MoleculeIO.GenerateMolfileString(copyMol, this.Preferences.molPrefs);
				System.Drawing.Imaging.Metafile metafile = headlessRenderer.PaintMolecule(copyMol, StructureType.StructureHandle, hdc, width, height);

				// A clone feeds the Windows metafile conversion, so each conversion has its own
				// object.
				System.Drawing.Imaging.Metafile metafileClone = (System.Drawing.Imaging.Metafile)metafile.Clone();

				renderer.MatrixHelper.ControlScale = savedControlScale;

				ASCIIEncoding enc = new ASCIIEncoding();
				byte[] thebytesSKC = null;

				byte[] thebytesMDLTXT = Clipboard.FileToBufferedFile(molfileToCopy).ToArray();
				// Sketch bytes are built only when sketching is enabled; otherwise that slot stays
				// null.
				if (DrawUtil.SketchEnabled)
				{
					string skc = null;
					XmlSerializer ser = PreferenceConverter.GetXmlSerializer();
					try
					{
						lock (ser)
						{
							MemoryStream memstr = new MemoryStream();
							ser.Serialize(memstr, this.renderer.prefs);
							memstr.Position = 0;
							skc = new StreamReader(memstr).ReadToEnd();
						}
					}
					catch
					{
					}
					thebytesSKC = SkcWriter.GenerateSkcByteArray(copyMol, this.Preferences.molPrefs, skc);

				}
				byte[] thebytesEMF = Clipboard.GetEnghancedMetafileBytes(metafile); //name the data "EnhancedMetafile"
				byte[] thebytesWMF = Clipboard.GetWindowsMetafileBytes(metafileClone); //name the data "Windows Metafile"
				// ASCIIEncoding writes '?' for any character outside ASCII.
				byte[] asciiBytes = enc.GetBytes(molfileToCopy); //name the data "Text"

				// The five payloads, in order: sketch, buffered molfile, enhanced metafile,
				// Windows metafile, text.
				object[] thedata = new object[5] { thebytesSKC, thebytesMDLTXT, thebytesEMF, thebytesWMF, asciiBytes };
				// A false result is reported in a message box; the resources below are released
				// either way.
				if (!Clipboard.WriteToClipboard(thedata, this.Handle, DrawUtil.PortableMode))
				{
					MessageBox.Show("Unable to Copy to clipboard because the CALSARIXDrawObject component is missing.");
				}
				graphics.ReleaseHdc(hdc);
				graphics.Dispose();
				metafileClone.Dispose();
				metafile.Dispose();
			}
		}

		/// <summary>
		/// Paste a molecule or reaction from the Windows Clipboard. The Clipboard must contain a compatible flavor (see CopyToClipboard.
		/// </summary>
		[Description("Paste a molecule or reaction from the Windows Clipboard. The Clipboard must contain a compatible flavor (see CopyToClipboard.")]
		public void PasteFromClipboard()
		{
			if (CanPaste)
			{
				// A clipboard offering either named sketch format is read as Clipboard.MDLSK;
				// otherwise format stays 0.
				string[] formats = System.Windows.Forms.Clipboard.GetDataObject().GetFormats();
				uint format = 0;
				for (int i = 0; i < formats.Length; i++)
				{
					//with "new" name MDLSK for SKC format. Maintained backward-compatibility with MDLCT (named format on copy from Draw)
					if (formats[i].CompareTo("MDLSK") == 0 || formats[i].CompareTo("MDLCT") == 0)
					{
						format = Clipboard.MDLSK;
						break;
					}
				}
				Molecule mol = null;
				byte[] thebytes = Clipboard.ReadFromClipboard(format, DrawUtil.PortableMode);
				if (thebytes != null)
				{
					string prefsData = string.Empty;
					// Embedded preferences are upgraded, deserialized and applied before the
					// molecule; a preferences failure is ignored.
					mol = MoleculeIO.ReadSkc(thebytes, out prefsData);
					if (mol != null)
					{
						if (!string.IsNullOrEmpty(prefsData))
						{
							try
							{
								XmlSerializer ser = PreferenceConverter.GetXmlSerializer();
								DisplayPreferences dp = null;
								prefsData = Format.GeUpdatedPreferencesValues(prefsData);
								MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(prefsData));
								dp = (DisplayPreferences)ser.Deserialize(ms);
								this.Preferences = dp;
							}
							catch
							{
							}
						}
						mol.ConvertColorToHighlight(this.Preferences.HighlightColor);
						if (mol.StereoFlag != null)
						{
							mol.StereoFlag.UpdateNeeded = false;
							mol.RebuildAndUpdateStereo(false);
						}
					}
				}
				// Fallbacks, in order: buffered molfile data under Clipboard.MDLCT, then sketch
				// data from a metafile's private data.
				if (mol == null)
				{
					thebytes = Clipboard.ReadFromClipboard(Clipboard.MDLCT, DrawUtil.PortableMode);
					if (thebytes == null)
					{
						thebytes = Clipboard.GetMetafilePrivateData(DrawUtil.PortableMode);
						if (thebytes != null)
						{
							mol = MoleculeIO.ReadSkc(thebytes);
							if (mol != null)
							{
								mol.ConvertColorToHighlight(this.Preferences.HighlightColor);
								if (mol.StereoFlag != null)
								{
									mol.StereoFlag.UpdateNeeded = false;
									mol.RebuildAndUpdateStereo(false);
								}
							}
						}
					}
					else
					{
						// The buffered bytes are unpacked to molfile text with DrawUtil.Encoding
						// and then parsed.
						string mf = Clipboard.BufferedMolfileToMolfile(new System.IO.MemoryStream(thebytes), DrawUtil.Encoding);
						mol = MolIO.ReadMoleculeFromString(mf);
					}
				}
				// If nothing could be read, the current structure stays and no event fires.
				if (mol != null)
				{
					this.Molecule = mol;
				}
			}
		}

		#region Preference handling
		/// <summary>
		/// Fires for general preference changes: colors are copied to the renderer, its
		/// sub-renderers are reinitialized, and the structure is rescaled and redrawn.
		/// </summary>
		private void Preferences_PropertiesChangedEvent(object sender, System.EventArgs e)
		{
			// "sender" and "e" ignored
			renderer.Background = renderer.Preferences.BackColor;
			renderer.Foreground = renderer.Preferences.ForeColor;
			renderer.OutlineColor = renderer.Preferences.OutlineColor;
			renderer.InitializeRenderers();
			renderer.ScaleMolecule();
			redrawRendererImage(true);
		}

		private void Preferences_KnownPropertiesChangedEvent(object sender, PropertyEventArgs e)
		{
			if (this.Molecule != null)
			{
				// Removes the effect of the old value from the molecule before the new value is
				// copied.
				renderer.RemoveKnownProperties(renderer.Molecule, e.PropInfo, e.oldValue, true);
				if (e.PropInfo.Equals(typeof(DisplayPreferences).GetProperty("DisplayRS"))) //changing the display rs needs to recalculate
				{
					Molecule.MustPerceiveStereo = true;
				}
				// A Molecule property with the same name as the changed preference receives the
				// new value by reflection; preferences without a matching property are skipped
				// here.
				System.Reflection.PropertyInfo pi = this.Molecule.GetType().GetProperty(e.PropInfo.Name);
				if (pi != null)
				{
					pi.SetValue(this.Molecule, e.PropInfo.GetValue(renderer.Preferences, null), null);
				}
				// A change to the wrap or block size realigns the sequence, using the same 80%
				// object length as the Molecule setter.
				if (e.PropInfo.Equals(typeof(DisplayPreferences).GetProperty("SequenceGroupWrapSize")) ||
					e.PropInfo.Equals(typeof(DisplayPreferences).GetProperty("SequenceGroupBlockSize")))
				{
					Molecule.ReAlignSequence(renderer.Preferences.SequenceGroupWrapSize, renderer.Preferences.SequenceGroupBlockSize,
											 renderer.ObjectLength * 0.8, Sgroup.BaseSequenceHeight);
					renderer.Refresh();
				}
				// Rebuilds the sequence view with the same rule as the Molecule setter, then
				// re-renders.
				if (e.PropInfo.Equals(typeof(DisplayPreferences).GetProperty("ShowSequenceView")))
				{
					int maxSeqWrapSize = renderer.prefs.SequenceGroupWrapSize;
					int numSeqBlocks = renderer.prefs.SequenceGroupBlockSize;
					double tempSeqLength = this.renderer.ObjectLength * 0.8;
					double tempSeqHeight = Sgroup.BaseSequenceHeight;
					if ((this.Molecule.CheshireMolecule != null))
					{
						this.Molecule.AddUniprotMolecule(tempSeqLength, tempSeqHeight, maxSeqWrapSize, numSeqBlocks);

					}
					if (this.Molecule.SequenceView == CALSARIX.Draw.Chemistry.Molecule.SequenceViewEnum.SequenceView ||
					   (this.Molecule.SequenceView == CALSARIX.Draw.Chemistry.Molecule.SequenceViewEnum.None && this.renderer.prefs.ShowSequenceView))
					{
						this.Molecule.BuildInternalSequenceStructure();
						this.Molecule.ConvertSequenceMoleculeForSequenceView(maxSeqWrapSize, numSeqBlocks, tempSeqLength, tempSeqHeight);
					}
					this.redrawRendererImage(true);
				}
				if (e.PropInfo.Equals(typeof(DisplayPreferences).GetProperty("DisplaySulfurInCysSequence")))
				{
					Molecule.DisplaySinCys = renderer.prefs.DisplaySulfurInCysSequence;
				}
			}
		}

		#endregion preference handling

		private void Renderer_DoubleClick(object sender, EventArgs e)
		{
			// No arguments are passed, so COM clients only learn that a double click happened.
			if (ComDoubleClicked != null)
			{
				ComDoubleClicked();
			}
		}

		public Rectangle StructureRectangle
		{
			get
			{
				// Empty when there is no structure or no bounding box.
				Rectangle r = Rectangle.Empty;
				if (renderer != null)
				{
					if (renderer.Molecule != null)
					{
						BoundingBox displayBB = renderer.CalcStructureCanvasBoundingBox(renderer.Molecule);
						if (displayBB != null)
						{
							// Right and top are rounded by adding 0.5 before truncation, while
							// left and bottom are truncated; e.g. 99.6 becomes 100 on the right
							// but 99 on the left.
							int left = (int)renderer.screenx(displayBB.Left);
							int top = (int)(renderer.screeny(displayBB.Top) + 0.5f);
							int right = (int)(renderer.screenx(displayBB.Right) + 0.5f);
							int bottom = (int)renderer.screeny(displayBB.Bottom);
							// Only left and bottom are checked against the Int32 extremes.
							if (left != Int32.MinValue && bottom != Int32.MinValue && left != Int32.MaxValue && bottom != Int32.MaxValue)
							{
								// Y comes from the mapped Bottom and the height is mapped Top
								// minus mapped Bottom; e.g. 40 and 120 give Y 40 and height 80.
								r = new Rectangle(left, bottom, right - left, top - bottom);
							}
						}
					}
				}
				return r;
			}
		}

		/// <summary>
		/// Returns Empty for anything but a Fragment of the displayed molecule. Unlike
		/// StructureRectangle, Y comes from the mapped Top and right and bottom are rounded: e.g. a
		/// mapped top of 30 and bottom of 90.6 give Y 30 and height 61.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Rectangle CalcFragmentRectangle(object theFragment)
		{
			Rectangle r = Rectangle.Empty;
			if (renderer != null)
			{
				if (theFragment != null && theFragment is CALSARIX.Draw.Chemistry.Fragment)
				{
					if ((theFragment as CALSARIX.Draw.Chemistry.Fragment).Molecule == renderer.Molecule)
					{
						BoundingBox displayBB = renderer.CalcFragmentCanvasBoundingBox(theFragment as CALSARIX.Draw.Chemistry.Fragment);
						if (displayBB != null)
						{
							int left = (int)renderer.screenx(displayBB.Left);
							int top = (int)renderer.screeny(displayBB.Top);
							int right = (int)(renderer.screenx(displayBB.Right) + 0.5f);
							int bottom = (int)(renderer.screeny(displayBB.Bottom) + 0.5f);
							if (left != Int32.MinValue && top != Int32.MinValue && left != Int32.MaxValue && top != Int32.MaxValue)
							{
								r = new Rectangle(left, top, right - left, bottom - top);
							}
						}
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Type of border to paint around the control. Default: Inset
		/// </summary>
		[Description("Type of border to paint around the control. Default: Inset")]
		public ButtonBorderStyle RendererBorderStyle
		{
			get
			{
				// Inset is reported when there is no renderer.
				if (renderer != null)
				{
					return renderer.RendererBorderStyle;
				}
				return ButtonBorderStyle.Inset;
			}

			set
			{
				if (renderer != null)
				{
					renderer.RendererBorderStyle = value;
					// Repaints without rescaling the structure.
					redrawRendererImage(false);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AdjustSizeToMoleculeBoundingBox()
		{
			// The size becomes the structure's bounding box in pixels plus a 10-pixel margin, e.g.
			// 140 by 90 becomes 150 by 100. Changing Width and Height raises SizeChanged, which
			// rebuilds the bitmap.
			if (this.Molecule != null && !this.Molecule.IsEmpty())
			{
				if (renderer != null)
				{
					BoundingBox bbox = renderer.CalcStructureCanvasBoundingBox(molecule);
					this.Width = (int)renderer.screendistance(bbox.Width) + 10;
					this.Height = (int)renderer.screendistance(bbox.Height) + 10;
					return;
				}
			}
		}
	}
}
