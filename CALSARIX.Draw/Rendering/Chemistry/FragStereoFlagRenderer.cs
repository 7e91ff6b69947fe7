/*
 * Reuses the molecule stereo-flag drawing for fragment stereo flags: it registers under the
 * fragment-stereo node type and draws only visible FragmentStereo nodes.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    class FragStereoFlagRenderer : MolStereoFlagRenderer
    {
        public FragStereoFlagRenderer() : base(FragmentStereo.OTYPE)
        {
        }

        public override bool ShouldRender(Node node)
        {
            return node is FragmentStereo && (node as FragmentStereo).Visible;
        }
    }
}
