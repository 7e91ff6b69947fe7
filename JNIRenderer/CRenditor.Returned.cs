// The other half of the partial CRenditor, missing from the source (written here from its caller): the
// handler of Renditor.EditorReturned, which tells the DDE topic that fired the editor that it returned.
internal partial class CRenditor
{
	private unsafe void RenditorReturned(object sender, CALSARIX.Draw.Renditor.EditorReturnedEventArgs e)
	{
		if (m_pEOT != null)
			m_pEOT->Returned = e.Validated ? 1 : 2;
	}
}
