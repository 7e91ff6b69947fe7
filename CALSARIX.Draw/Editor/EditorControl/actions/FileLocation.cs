
namespace CALSARIX.Draw.Editor.EditorControl.actions
{
    /// <summary>
    /// Used to record a new instance of an object that can lookup a directory
    /// </summary>
    public class FileLocation
    {
        private FileSystemProvider _provider;
        private string _filename;

        /// <summary>
        /// Both values are stored as given, with no null check, and both stay settable through the
        /// properties after construction.
        /// </summary>
        public FileLocation(string filename, FileSystemProvider provider)
        {
            this._filename = filename;
            this._provider = provider;
        }

        public FileSystemProvider Provider
        {
            get { return this._provider; }
            set { this._provider = value; }
        }

        public string Filename
        {
            get { return this._filename; }
            set { this._filename = value; }
        }
    }
}
