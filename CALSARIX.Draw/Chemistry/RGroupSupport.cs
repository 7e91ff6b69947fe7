/*
 * Static helpers that read the children of an R-group info node: its core fragments, and its
 * Rgroup children found either by their Number value or by position. The two fragment lookups
 * reuse the two Rgroup finders. They return null when no Rgroup matches, and otherwise return that
 * Rgroup's fragment children.
 */
using System.Collections;
using Inv = System.Diagnostics.Debug;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry {
	/// <include file='apiDoc.xml' path='doc/docForClass[@name="RGroupSupport"]/*'/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class RGroupSupport {

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RGroupSupport.GetCore(Node)"]/*'/>
		public static ArrayList GetCore(Node rgInfo) {
			return rgInfo.GetChildrenOfType(Fragment.OTYPE);
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RGroupSupport.GetRGroupNum(Node,int)"]/*'/>
		public static Rgroup GetRgroupNum(Node rgInfo, int rgNum) {
			// Scans in child order and returns the first Rgroup whose Number equals rgNum, so when
			// two children share a number the earlier one wins.
			ArrayList cv = rgInfo.GetChildrenOfType(Rgroup.OTYPE);
			if (cv != null) {
				for (int i = 0; i < cv.Count; i++) {
					Rgroup r = (Rgroup)cv[i];
					if (r != null && r.Number == rgNum) {
						return r;
					}
				}
			}
			return null;
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RGroupSupport.GetRGroupFromIndex(Node,int)"]/*'/>
		public static Rgroup GetRGroupFromIndex(Node rgInfo, int index) {
			ArrayList rgs = rgInfo.GetChildrenOfType(Rgroup.OTYPE);
			// Count > index admits indexes 0 to Count-1; with three Rgroup children index 2
			// returns the third and index 3 returns null.
			if (rgs != null && rgs.Count > index) {
				return (Rgroup)rgs[index];
			}
			return null;
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RGroupSupport.GetFragmentVectorFromIndex(Node,int)"]/*'/>
		public static ArrayList GetFragmentVectorFromIndex(Node rgInfo, int index) {
			Rgroup r = GetRGroupFromIndex(rgInfo, index);
			if (r != null) {
				return r.GetChildrenOfType(Fragment.OTYPE);
			}
			return null;
		}
	    	
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RGroupSupport.GetFragmentVectorFromRGroupNum(Node,int)"]/*'/>
		public static ArrayList GetFragmentVectorFromRGroupNum(Node rgInfo,
															   int rgNum) {
			Rgroup r = GetRgroupNum(rgInfo, rgNum);
			if (r != null) {
				return r.GetChildrenOfType(Fragment.OTYPE);
			}
			return null;
		}
	    
	}
}
