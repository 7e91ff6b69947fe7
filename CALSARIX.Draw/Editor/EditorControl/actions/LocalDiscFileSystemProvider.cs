/*
 * Reads and writes editor files on the local disk, and asks the user for paths through standard
 * WinForms open and save dialogs. GetFileName wraps the chosen path in a FileLocation bound to
 * this provider. The save and load methods then take the path back out of that handle. Strings are
 * written and read with DrawUtil.Encoding, so text saved here reads back the same through
 * LoadStringFromFileSystem. Byte arrays are written as raw bytes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Utils;
namespace CALSARIX.Draw.Editor.EditorControl.actions
{
	/// <summary>
	/// saves Files to the local disc
	/// </summary>
	public class LocalDiscFileSystemProvider : FileSystemProvider
	{
		/// <summary>
		/// Init keeps no reference to the editor and has no effect.
		/// </summary>
		public void Init(IEditor editor)
		{
		}

		public string Name
		{
			get
			{
				return "LocalFileSystem";
			}
		}

		#region members
		/// <summary>
		/// Created on first use by GetFileName and kept for later calls. Filename, filter, filter
		/// index and initial directory are set again on every call.
		/// </summary>
		private OpenFileDialog openFileDialog;
        private SaveFileDialog saveFileDialog;
		#endregion

		#region public members
		/// <summary>
		/// Returns true once a string or byte array has been written. An empty string, or data of
		/// any other type, returns false without touching the file. FileMode.Create replaces any
		/// existing file at that path.
		/// </summary>
		public bool SaveTofileSystem(FileLocation handle, object data)
		{
			string filename=handle.Filename;
				
			bool res=false;
			if (data is string)
			{
				string s=(string)data;
                if (s.Length <= 0)
                    return false;

				FileStream fs = new FileStream(filename, FileMode.Create, 
					FileAccess.Write, FileShare.None);
				using (StreamWriter writer = new StreamWriter(fs, DrawUtil.Encoding))
				{
					writer.Write(s);
				}

				res=true;
			}
			else if (data is byte[])
			{
				byte [] _b=(byte [])data;
				FileStream fs = new FileStream(filename, FileMode.Create);
				BinaryWriter bw = new BinaryWriter(fs);
				try
				{
					bw.Write(_b);
				}
				finally
				{
					bw.Close();
					fs.Close();
				}
				res=true;
			}
			return res;
		}

		/// <summary>
		/// Returns the whole file as bytes. It returns null when the file does not exist or any
		/// exception occurs. An existing empty file gives a zero-length array, not null.
		/// </summary>
		public byte[] LoadByteArrayFromFileSystem(FileLocation handle)
		{
			string filename=handle.Filename;
				
			bool res=false;

			byte[] b = null;
			try
			{
				FileInfo fi=new FileInfo(filename);
				if(fi.Exists)
				{
					// The buffer is sized from FileInfo.Length, read before the file is opened.
					long size = fi.Length;
					//open the file
					BufferedStream reader=new BufferedStream(new FileStream(filename, FileMode.Open, FileAccess.Read)); // Binary Reader is slow
					//read the file
					b = new byte[size];
					reader.Read(b, 0, (int)size);
					//close the file
					reader.Close();
					res = true;
				}
			}
			catch (Exception)
			{
				// "catch" any exception and return null.
			}

			if (res)
			{
				return b;
			}
			else
			{
				return null;
			}

		}

		/// <summary>
		/// A null or empty path yields string.Empty without reading. Errors from File.ReadAllText
		/// are not caught here and reach the caller.
		/// </summary>
		public string LoadStringFromFileSystem(FileLocation handle)
		{
			string filename=handle.Filename;
				
			string content=string.Empty;
			if (!string.IsNullOrEmpty(filename))
			{
				content = File.ReadAllText(filename, DrawUtil.Encoding);
			}

			return content;
		}

		/// <summary>
		/// load selects the open dialog, otherwise the save dialog. A non-empty FileDialogTitle
		/// replaces the dialog title only for this call: the old title is saved first and restored
		/// whether the user confirms or cancels. Returns null when the dialog is not confirmed with
		/// OK.
		/// </summary>
		public FileLocation GetFileName(string initfilename, string filefilter, string initdir, int filterindex,
			bool load, string FileDialogTitle)
		{
			if (load)
			{
				if (openFileDialog == null)
				{
					openFileDialog=new OpenFileDialog();
					openFileDialog.RestoreDirectory=true;
				}
				openFileDialog.FileName = initfilename;
				openFileDialog.Filter=filefilter;
				openFileDialog.FilterIndex = filterindex;
				openFileDialog.InitialDirectory = initdir;

				string initialOpenTitle = openFileDialog.Title;
				if (!string.IsNullOrEmpty(FileDialogTitle))
				{
					openFileDialog.Title = FileDialogTitle;
				}

				CancelEventArgs cea = new CancelEventArgs();
				do
				{
					cea.Cancel=false;
				
					DialogResult dr=openFileDialog.ShowDialog();
                    if (dr == DialogResult.OK)
                    {
                        if (!string.IsNullOrEmpty(FileDialogTitle))
                        {
                            openFileDialog.Title = initialOpenTitle;
                        }
                        return new FileLocation(openFileDialog.FileName, this);
                    }
				}while(cea.Cancel);
				if (!string.IsNullOrEmpty(FileDialogTitle))
				{
					openFileDialog.Title = initialOpenTitle;
				}
			}
			else
			{
				if (saveFileDialog == null)
				{
					saveFileDialog=new SaveFileDialog();
					saveFileDialog.RestoreDirectory=true;
				}
				saveFileDialog.FileName = initfilename;
				saveFileDialog.Filter=filefilter;
				saveFileDialog.FilterIndex = filterindex;

				saveFileDialog.InitialDirectory = initdir;

				string initialSaveTitle = saveFileDialog.Title;
				if (!string.IsNullOrEmpty(FileDialogTitle))
				{
					saveFileDialog.Title = FileDialogTitle;
				}

				CancelEventArgs cea = new CancelEventArgs();
				do
				{
					cea.Cancel=false;
					
					if (saveFileDialog.ShowDialog()== DialogResult.OK)
					{
						if (!string.IsNullOrEmpty(FileDialogTitle))
						{
							saveFileDialog.Title = initialSaveTitle;
						}
						return new FileLocation(saveFileDialog.FileName, this);
					}
				}while(cea.Cancel);
				if (!string.IsNullOrEmpty(FileDialogTitle))
				{
					saveFileDialog.Title = initialSaveTitle;
				}
			}
			return null;
		}
		#endregion

	}
 
}
