/*
 * Turns a geometry record into a Feature3D. Integer feature and constraint codes, three numeric
 * values and a list of referenced object IDs are filled in first. Create3D then builds the
 * Feature3D and keeps it in a field. SetReferences must run after Create3D, because it attaches to
 * that stored Feature3D every molecule node whose RefId is in the object ID list; before Create3D
 * it does nothing. Get3DType and Get3DFeatureColor supply the type and colour codes.
 */
using System;
using System.Collections.Generic;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry.IO {
    internal class CDXGeometry : CDXObject {
        private readonly List<uint> objectIDs = new List<uint>();

        private Feature3D feature3D;
        public CDXGeometry(uint id, uint parentid) : base(id, parentid) {
        }
        internal List<uint> ObjectIDs => objectIDs;

        internal void AddObjectID(uint objectID) {
            objectIDs.Add(objectID);
        }

        internal void AddObjects(uint[] ids) {
            foreach (uint id in ids) {
                objectIDs.Add(id);
            }

        }
        public int GeometricFeature {
            get;
            set;
        }
        public int ConstraintType {
            get;
            set;
        }

        public double RelationValue {
            get;
            set;
        }

        public double ConstraintMin {
            get;
            set;
        }

        public double ConstraintMax {
            get;
            set;
        }

        /// <summary>
        /// Each call replaces the stored Feature3D, so a later SetReferences links to the newest
        /// one. The colour comes from the computed type, not from the raw feature code.
        /// </summary>
        internal Feature3D Create3D(CDXParser cdxParser, Molecule molecule) {
            feature3D = new Feature3D {
                RefId = (int)ID,
                Type = Get3DType()
            };
            feature3D.Color_3D = Get3DFeatureColor(feature3D.Type);
            // ConstraintMin and ConstraintMax become angle limits for 2 and distance limits for 1.
            // A value of 3 uses only ConstraintMax, as a radius, and any other value sets no
            // limits.
            if (ConstraintType == 2) {
                feature3D.Maximum_Angle = ConstraintMax;
                feature3D.Minimum_Angle = ConstraintMin;
            } else if (ConstraintType == 1) {
                feature3D.Maximum_Distance = ConstraintMax;
                feature3D.Minimum_Distance = ConstraintMin;
            } else if (ConstraintType == 3) {
                feature3D.Radius = ConstraintMax;
            }
            // RelationValue is stored as a distance for features 1 and 3 and as a deviation for 4
            // and 5; for any other feature it is dropped.
            if (GeometricFeature == 1 || GeometricFeature == 3) {
                feature3D.Distance = RelationValue;
            } else if (GeometricFeature == 4 || GeometricFeature == 5) {
                feature3D.Deviation = RelationValue;
            }

            return feature3D;
        }

        /// <summary>
        /// Groups feature type codes into colour codes; any type not listed, including 0, gets 0.
        /// </summary>
        private int Get3DFeatureColor(int featureType) {
            switch (featureType) {
                case -7:
                case -3:
                case -2:
                case -1:
                case 101:
                    return 15;
                case -8:
                case -4:
                    return 5;
                case -6:
                case -5:
                    return 2;
                case -15:
                case -14:
                case -13:
                case -12:
                case -11:
                case -10:
                case -9:
                    return 3;
                case -16:
                    return 9;

                default:
                    return 0;
            }
        }
        /// <summary>
        /// Named geometric features map to fixed negative type codes; for example, PlaneFromPoints
        /// gives -5, which Get3DFeatureColor turns into 2. PointFromPointPointDistance gives -9,
        /// the same code as a distance constraint.
        /// </summary>
        private int Get3DType() {
            switch ((CDXConstants.CDXGeometricFeature)GeometricFeature) {
                case CDXConstants.CDXGeometricFeature
                    .kCDXGeometricFeature_PointFromPointPointDistance:
                    return -9;
                case CDXConstants.CDXGeometricFeature
                    .kCDXGeometricFeature_PointFromPointPointPercentage:
                    return -2;
                case CDXConstants.CDXGeometricFeature
                    .kCDXGeometricFeature_PointFromPointNormalDistance:
                    return -3;
                case CDXConstants.CDXGeometricFeature
                    .kCDXGeometricFeature_LineFromPoints:
                    return -4;
                case CDXConstants.CDXGeometricFeature
                    .kCDXGeometricFeature_PlaneFromPoints:
                    return -5;
                case CDXConstants.CDXGeometricFeature
                    .kCDXGeometricFeature_PlaneFromPointLine:
                    return -6;
                case CDXConstants.CDXGeometricFeature
                    .kCDXGeometricFeature_CentroidFromPoints:
                    return -7;
                case CDXConstants.CDXGeometricFeature
                    .kCDXGeometricFeature_NormalFromPointPlane:
                    return -8;
                // Any other feature value falls back to the constraint type. An exclusion sphere
                // gives -16 and colour 9, and an unknown constraint gives type 0.
                default:
                    switch ((CDXConstants.CDXConstraintType)ConstraintType) {
                        case CDXConstants.CDXConstraintType.kCDXConstraintType_Angle:
                            return -12;
                        case CDXConstants.CDXConstraintType.kCDXConstraintType_Distance:
                            return -9;
                        case CDXConstants.CDXConstraintType.kCDXConstraintType_ExclusionSphere:
                            return -16;
                        default:
                            return 0;
                    }
            }
        }
        internal void SetReferences(Molecule molecule) {
            // Need to set these to be actual cs3 objects not just the ids
            // and there may be more than one of these
            if (feature3D == null) {
                return;
            }
            // Every node is checked against every ID, so each matching pair adds a child: an ID
            // listed twice adds its node twice, and two nodes with the same RefId are both added.
            foreach (uint objectID in objectIDs) {
                foreach (Node node in molecule) {
                    if (node.RefId == objectID) {
                        feature3D.AddChild (Feature3DBasisObject.OTYPE, node);
                    }
                }
            }
        }
    }
}
