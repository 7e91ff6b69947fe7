/*
 * Declares what a file system provider offers an editor: save data to a FileLocation, load it back
 * as bytes or text, and get a FileLocation from file name, filter, directory and dialog settings.
 */
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Editor.EditorControl.actions
{
	public interface FileSystemProvider
	{
		void Init (IEditor editor);
		
		string Name {get;}
		
		bool SaveTofileSystem (FileLocation  handle, object data);
		

		byte[] LoadByteArrayFromFileSystem (FileLocation  handle);

		string LoadStringFromFileSystem (FileLocation  handle);


		FileLocation GetFileName (string initfilename , string filefilter , string initdir , int filterindex , bool load , string FileDialogTitle);
	}


}
