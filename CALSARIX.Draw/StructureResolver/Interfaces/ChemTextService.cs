/*
 * Declares a class with an empty constructor whose only member is a nested interface of two
 * string-array lookups and three bool queries.
 */
namespace CALSARIX.Draw.StructureResolver.Interfaces
{
    public class ChemTextService
    {
        public ChemTextService()
        {

        }

        /// <summary>
        /// Because it is nested, implementers must name it ChemTextService.iChemTextService.
        /// </summary>
        public interface iChemTextService
        {
            string[] NameLookup(string ChemText, string ChemTextType, string Token);
            string[] PollService(string Token);
            bool AllowAvailabilityLookup();
            bool AllowManualAvailabilityLookup();
            bool CreateDictionaryEntry();
        }

    }

}
