/*
 * Orders ResourceInfo entries ascending by the type index of their resource type.
 */
namespace Planetbase
{
	public class ResourceInfoComparer : System.Collections.Generic.IComparer<ResourceInfo>
	{
		public int Compare(ResourceInfo x, ResourceInfo y)
		{
			return x.getResourceType().getTypeIndex() - y.getResourceType().getTypeIndex();
		}
	}
}
