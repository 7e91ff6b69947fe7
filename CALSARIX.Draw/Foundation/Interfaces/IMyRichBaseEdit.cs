using System.IO;
using System.Windows.Forms;


namespace CALSARIX.Draw.Foundation.Interfaces
{
	/// <summary>
	///  The interface for a rich edit control
	/// </summary>
	public interface IMyRichBaseEdit
	{
		/// <summary>Gets the BaseFactory object for this BaseEditCtrl.
		/// </summary>
		IMyRichBaseFactory GetBaseFactory();

		/// <summary>Gets the text buffer from this BaseEditCtrl. Stores the data in the specified PropertyIndex and ValueIndex
		/// with the specified length.
		/// </summary>
		/// <param name="bSelection">true if selection, false if all text</param>
		/// <param name="bGetAsUnicode">true if get as Unicode</param>
		/// <param name="writeTo">The stream to write to</param>
		/// <exception cat="CTSAppDLL.Exceptions.ChemDrawComOperationException">Thrown when the pointer is null or the
		/// BaseFactory has been illegally destroyed.</exception>
		long GetRtf(bool bSelection, bool bGetAsUnicode, Stream writeTo);

		/// <summary>Gets the text buffer from this BaseEditCtrl. Stores the data in the specified PropertyIndex and ValueIndex
		/// with the specified length.
		/// </summary>
		/// <param name="bSelection">true if selection, false if all text</param>
		/// <param name="bGetAsUnicode">true if get as Unicode</param>
		/// <param name="strResult">The RTF Text</param>
		/// <exception cat="CTSAppDLL.Exceptions.ChemDrawComOperationException">Thrown when the pointer is null or the
		/// BaseFactory has been illegally destroyed.</exception>
		long GetRtf(bool bSelection, bool bGetAsUnicode, out string strResult);

		/// <summary>Gets the text buffer from this BaseEditCtrl. Stores the data in the specified PropertyIndex and ValueIndex
		/// with the specified length.
		/// </summary>
		/// <param name="bSelection">true if selection, false if all text</param>
		/// <param name="bGetAsUnicode">true if get as Unicode</param>
		/// <param name="writeTo">The stream to write to</param>
		/// <exception cat="CTSAppDLL.Exceptions.ChemDrawComOperationException">Thrown when the pointer is null or the
		/// BaseFactory has been illegally destroyed.</exception>
		long GetText(bool bSelection, bool bGetAsUnicode, Stream writeTo);

		/// <summary>Gets the text buffer from this BaseEditCtrl. Stores the data in the specified PropertyIndex and ValueIndex
		/// with the specified length.
		/// </summary>
		/// <param name="bSelection">true if selection, false if all text</param>
		/// <param name="bGetAsUnicode">true if get as Unicode</param>
		/// <param name="strResult">The plain text</param>
		/// <exception cat="CTSAppDLL.Exceptions.ChemDrawComOperationException">Thrown when the pointer is null or the
		/// BaseFactory has been illegally destroyed.</exception>
		long GetText(bool bSelection, bool bGetAsUnicode, out string strResult);

		/// <summary>Sets the text buffer. Takes the data from the specified PropertyIndex and ValueIndex with the
		/// specified length.
		/// </summary>
		/// <param name="readFrom">The stream to read the rtf text from</param>
		/// <param name="bIsUnicode">true if unicode, false if ANSI</param>
		/// <exception cat="CTSAppDLL.Exceptions.ChemDrawComOperationException">Thrown when the pointer is null or the
		/// BaseFactory has been illegally destroyed.</exception>
		bool SetRtf(Stream readFrom, bool bIsUnicode);

		/// <summary>Sets the text buffer. Takes the data from the specified PropertyIndex and ValueIndex with the
		/// specified length.
		/// </summary>
		/// <param name="strContents">The rtf text to set to</param>
		/// <param name="bUnicode">true if unicode, false if ANSI</param>
		/// <exception cat="CTSAppDLL.Exceptions.ChemDrawComOperationException">Thrown when the pointer is null or the
		/// BaseFactory has been illegally destroyed.</exception>
		bool SetRtf(string strContents, bool bUnicode);

		/// <summary>Sets the text buffer. Takes the data from the specified PropertyIndex and ValueIndex with the
		/// specified length.
		/// </summary>
		/// <param name="readFrom">The stream to read the plain text from</param>
		/// <param name="bIsUnicode">true if unicode, false if ANSI</param>
		/// <exception cat="CTSAppDLL.Exceptions.ChemDrawComOperationException">Thrown when the pointer is null or the
		/// BaseFactory has been illegally destroyed.</exception>
		bool SetText(Stream readFrom, bool bIsUnicode);

		/// <summary>Sets the text buffer. Takes the data from the specified PropertyIndex and ValueIndex with the
		/// specified length.
		/// </summary>
		/// <param name="strContents">The plain text to set to</param>
		/// <param name="bUnicode">true if unicode, false if ANSI</param>
		/// <exception cat="CTSAppDLL.Exceptions.ChemDrawComOperationException">Thrown when the pointer is null or the
		/// BaseFactory has been illegally destroyed.</exception>
		bool SetText(string strContents, bool bUnicode);

		/// <summary>Gets the auto resizable flag.
		/// </summary>
		/// <returns>
		/// true if auto resizable, false if fixed.
		/// </returns>
		bool GetAutoResizeFlag();

		/// <summary>Sets the auto resizable flag.
		/// </summary>
		/// <param name="bVal">true if auto resizable, false if fixed.</param>
		void SetAutoResizeFlag(bool bVal);
	}
}
