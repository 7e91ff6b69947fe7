/*
 * Gives short aliases to Feature3D type constants, so dialog code can compare a feature's type
 * against readable names. The alias names do not follow the Feature3D constant names, so the
 * constant on the right of each line tells which type it stands for.
 */
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    /// <summary>Names for the 3D feature type codes (Feature3D.Type) that the 3D dialog switches on.</summary>
    internal static class Feature3DCommon
    {
        /// <summary>
        /// Because each right-hand side is a constant, these aliases are const as well and can
        /// serve as case labels in a switch.
        /// </summary>
        public const int Point = Feature3D.CALSARIX3D_TWO_POINT_DISTANCE_LINE;
        public const int MidPoint = Feature3D.CALSARIX3D_TWO_POINTS_DISTANCE_FRACTION;
        public const int TempPoint = Feature3D.CALSARIX3D_POINT_NORMAL_DISTANCE;
        public const int Line = Feature3D.CALSARIX3D_BEST_FIT_LINE;
        public const int Plane = Feature3D.CALSARIX3D_PLANE;
        public const int TempPlane = Feature3D.CALSARIX3D_PLANE_ONE_POINT_LINE;
        public const int Centroid = Feature3D.CALSARIX3D_CENTROID;
        public const int Normal = Feature3D.CALSARIX3D_NORMAL_LINE;
        public const int Distance_2Atoms = Feature3D.CALSARIX3D_TWO_POINT_RANGE;
        public const int Distance_3Atoms = Feature3D.CALSARIX3D_POINE_LINE_RANGE;
        public const int Distance_4Atoms = Feature3D.CALSARIX3D_POINT_PLANE_RANGE;
        public const int Angle_3Atoms = Feature3D.CALSARIX3D_THREE_POINT_ANGLE;
        public const int Angle_2Atoms = Feature3D.CALSARIX3D_TWO_LINE_ANGLE;
        public const int Angle_4Atoms = Feature3D.CALSARIX3D_TWO_PLANE_ANGLE;
        public const int Torsion = Feature3D.CALSARIX3D_DIHEDRAL;
        public const int ExcSphere = Feature3D.CALSARIX3D_EXCLUSION_SPHERE;
        public const int Atom = Feature3D.CALSARIX3D__ATOMS;
    }
}
