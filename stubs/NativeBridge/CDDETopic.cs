// Stands in for CDDETopic, the native topic object of the C++ DDE server that hosts CRenditor
// (the server is not in the repo). The server hands CRenditor a pointer to its topic; when the editor
// returns, CRenditor's RenditorReturned marks it, and the server then answers its DDE client with
// CRenditor.MolString, or BinHexSketch when BinHexSketchSet. A host polls Returned (stubs/BridgeHost).
internal struct CDDETopic
{
    /// <summary>0 while the editor is open; 1 when it returned validated (OK), 2 when cancelled.</summary>
    public volatile int Returned;
}
