
/*
 * Nests an interface inside an otherwise empty class: a name lookup and a poll, both taking a
 * token and returning string arrays, plus three boolean queries.
 */
namespace CALSARIX.Draw.Editor.EditorControl.StructureResolver
{
	public class ChemTextService
	{
	public interface IChemTextService
		{
		string[] NameLookup (string ChemText, string ChemTextType, string Token);
		string[] PollService (string Token);
		bool AllowAvailabilityLookup();
		bool AllowManualAvailabilityLookup();
		bool CreateDictionaryEntry();
		}
	} // ChemTextService
} // CALSARIX.Draw.Editor.EditorControl.StructureResolver
