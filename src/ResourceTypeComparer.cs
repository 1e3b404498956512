/*
 * Sorts resource types ascending by the type index that ResourceTypeList gives them.
 */
namespace Planetbase
{
	public class ResourceTypeComparer : System.Collections.Generic.IComparer<ResourceType>
	{
		public int Compare(ResourceType x, ResourceType y)
		{
			return x.getTypeIndex() - y.getTypeIndex();
		}
	}
}
