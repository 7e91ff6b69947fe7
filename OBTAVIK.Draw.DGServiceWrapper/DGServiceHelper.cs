/*
 * Runs an exact-structure molecule search through a DiscoveryGate web service proxy and returns
 * its results. GetMoleculesByStructure first settles the license key, then builds a one-row
 * request with GetSingleRowServiceRequest. It wraps the molfile text in a single exact search
 * clause and unwraps the proxy's reply. The key is kept on the instance between calls.
 */
using Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www;
using DataPage = Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www.DataPage;
using MoleculeResults = Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www.MoleculeResults;
using ServiceRequest = Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www.ServiceRequest;

namespace OBTAVIK.Draw.DGServiceWrapper
{
    public class DGServiceHelper
    {
        /// <summary>
        /// Key sent with every request; a later non-empty key argument replaces it for this and all
        /// following calls.
        /// </summary>
        private string _Key = "YOUR_LICENSE_KEY";
        private Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www.DiscoveryGate _DGService = new Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www.DiscoveryGate();

        ServiceRequest GetSingleRowServiceRequest(string key)
        {
            ServiceRequest service = new ServiceRequest();
            service.licenseKey = key;
            // Offset 0 with count 1 asks for just the first matching record.
            service.page = new DataPage() { offset = 0, count = 1 };
            service.moleculeFlags = new MoleculeRetrievalFlags[] {
                MoleculeRetrievalFlags.IDENTIFICATION,
                MoleculeRetrievalFlags.SOURCE_SUMMARY,
                MoleculeRetrievalFlags.SOURCE_STRUCTURE };
            return service;
        }

        public MoleculeResults GetMoleculesByStructure(string molfileString, string key)
        {
            // A null or empty key leaves the stored key in use.
            if (!string.IsNullOrEmpty(key))
            {
                _Key = key;
            }

            ServiceRequest service = GetSingleRowServiceRequest(_Key);

            MoleculeSearch[] searchClause = new MoleculeSearch[1];
            searchClause[0] = new MoleculeSearch();
            searchClause[0].structure = molfileString;
            searchClause[0].searchType = MoleculeSearchType.EXACT;

            getMoleculesByStructure moleculesByStructure = new getMoleculesByStructure();
            moleculesByStructure.arg0 = service;
            moleculesByStructure.arg1 = searchClause;

            // The proxy's response object carries the results in its @return member.
            return _DGService.getMoleculesByStructure(moleculesByStructure).@return;
        }

    }
}
