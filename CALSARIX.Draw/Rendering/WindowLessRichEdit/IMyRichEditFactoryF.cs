/*
 * Extends the rich-edit factory with a ModeChange event whose handlers receive a CTxtWinHostF.
 */
namespace CALSARIX.Draw.Rendering.WindowLessRichEdit
{
    public interface IMyRichEditFactoryF : IMyRichEditFactory
    {
        event FormulaModeChangedHandler ModeChange;
    }
}
