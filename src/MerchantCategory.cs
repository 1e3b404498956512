/*
 * Five merchant goods categories; Count equals the number of categories.
 */
namespace Planetbase
{
	public enum MerchantCategory
	{
		RawMaterial = 0,
		Medical = 1,
		Food = 2,
		Industrial = 3,
		Electronics = 4,
		Count = 5
	}
}
