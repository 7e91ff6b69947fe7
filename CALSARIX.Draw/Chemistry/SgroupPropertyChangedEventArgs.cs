/*
 * Event data that carries one NodeProperty, the changed property, in a public field that the
 * constructor sets and a handler can read or reassign.
 */
using System;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry {

	/// <include file='apiDoc.xml' path='doc/docForClass[@name="SgroupPropertyChangedEventArgs"]/*'/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class SgroupPropertyChangedEventArgs : EventArgs {

		/// <include file='apiDoc.xml' path='doc/docForField[@name="SgroupPropertyChangedEventArgs.ChangedProperty"]/*'/>
		public NodeProperty ChangedProperty;

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="SgroupPropertyChangedEventArgs.SgroupPropertyChangedEventArgs(NodeProperty)"]/*'/>
		public SgroupPropertyChangedEventArgs(NodeProperty n){
			// Stored as passed in, with no null check.
			ChangedProperty = n;
		}		
	}
}
