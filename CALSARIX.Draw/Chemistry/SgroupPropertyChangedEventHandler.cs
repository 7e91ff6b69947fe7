/*
 * Delegate for handlers that take a sender and SgroupPropertyChangedEventArgs; it is hidden from
 * editor browsing.
 */
using System.ComponentModel;

namespace CALSARIX.Draw.Chemistry
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void SgroupPropertyChangedEventHandler(object sender, SgroupPropertyChangedEventArgs e);
}
