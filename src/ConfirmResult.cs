/*
 * Result of a confirmation: Yes, Cancel, or None.
 */
namespace Planetbase
{
	public enum ConfirmResult
	{
		Yes = 0,
		Cancel = 1,
		None = 2
	}
}
