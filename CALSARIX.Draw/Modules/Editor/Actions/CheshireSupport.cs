/*
 * Runs scripts through CheshireAccess. A loaded script is cached so that it is not re-run. A
 * script can also be applied to a molfile string, and the resulting structure can replace the
 * editor's molecule as one undoable step.
 */
using System;
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CheshireSupport : ChemistryAction
	{
		/// <summary>
		/// Static, so every instance shares the last script that loaded without an exception.
		/// </summary>
		public static string InternalScript = String.Empty;
		
		public CheshireSupport(GenericEditorModule editor, Widget w):base(editor,w)
		{
		}

		public void LoadCheshireScript(string script)
		{
			try
			{
				// String equality compares values, so a script is run only when it differs from
				// the cached one. A null script throws in String.Intern, and that exception is
				// logged below.
				if (String.Intern(InternalScript) != String.Intern(script))
				{
					CheshireAccess.RunScript(script);
					InternalScript = script;
				}
			}
			catch(Exception ex)
			{
				Log.Error(ex);
			}
		}
		/// <summary>
		/// Returns null when CheshireAccess is not initialized, when SetTarget fails or when the
		/// script does not run; otherwise it returns the errors reported by the run.
		/// </summary>
		public string runCheshire (Molecule editorMol, string molfileString, string script, bool reloadStructure)
		{
			if (CheshireAccess.IsInitialized)
			{
				// The lock keeps SetTarget, RunScript and GetTarget together, so no other caller
				// can change the target between them.
				lock (CheshireAccess.SyncRoot)
				{
					if (CheshireAccess.SetTarget (molfileString))
					{
						string errors = null;
						if (CheshireAccess.RunScript (script, out errors))
						{
							if (reloadStructure)
							{
								string resultMolfileString = CheshireAccess.GetTarget ();
								if( resultMolfileString != null )
								{ 
									string result_molfile = resultMolfileString;
									editorMol.isReplacedWithClone = true;
									Molecule newMol = Editor.MolIO.ReadMoleculeFromString(result_molfile);
									newMol.isReplacedWithClone=true;
									// The new molecule is shifted by the difference of the two
									// centers so that it keeps the old position, e.g. an old
									// center (10,5) and a new one (2,1) give a shift of (8,4).
									Point3d pt = Editor.Molecule.Center;
									Editor.Molecule= newMol;
									Point3d pt2 = Editor.Molecule.Center;
									pt.Subtract(pt2);
									Editor.Molecule.Translate(pt.x,pt.y);

									Editor.Renderer.Refresh();
									// we need to create a new undoableEdit that can undo this
									Editor.UndoManager.FireUndoableEdit(newMol,new SetMoleculeUndoableEdit(Editor,editorMol,Editor.Molecule));
								}

								else
									Console.WriteLine("Cheshire couldn't unload molecule successfully!");
							}

							return errors;
						}
						else
							return null;
					}
					else 
					{
						Console.WriteLine("Running Script failed");
						return null;
					}
				}
			}
			else
				return null;

		}
	}
}
