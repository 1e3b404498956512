/*
 * Keeps an ordered list of Resource objects that can be destroyed all at once or from the end, and
 * saved or loaded as resource ids. The list stays null until the first add and becomes null again
 * after destroyAll. getCount and serialize treat null as empty; getItem and destroyLast do not.
 */
namespace Planetbase
{
	public class ResourceArray
	{
		private System.Collections.Generic.List<Resource> mResources;
		
		public ResourceArray()
		{
		}
		
		public void add(Resource resource)
		{
			if(null == mResources)
			{
				mResources = new System.Collections.Generic.List<Resource>();
			}
			
			mResources.Add(resource);
		}
		
		public void destroyAll()
		{
			if(null == mResources)
			{
				return;
			}
			
			foreach(Resource resource in mResources)
			{
				resource.destroy();
			}
			
			mResources.Clear();
			mResources = null;
		}
		
		public void destroyLast()
		{
			// Needs at least one resource: with none, the list is null or empty and this indexing
			// throws.
			int index = mResources.Count - 1;
			mResources[index].destroy();
			mResources.RemoveAt(index);
		}
		
		public int getCount()
		{
			return (null != mResources) ? mResources.Count : 0;
		}
		
		public Resource getItem(int i)
		{
			return mResources[i];
		}
		
		public void serialize(System.Xml.XmlNode parent, string name)
		{
			System.Xml.XmlNode node = Serialization.createNode(parent, name, null);
			if(null != mResources)
			{
				foreach(Resource resource in mResources)
				{
					Serialization.serializeInt(node, "id", resource.getId());
				}
			}
		}
		
		public void deserialize(System.Xml.XmlNode node)
		{
			// The ids come back in the order serialize wrote them, so resources are re-added in
			// their saved order.
			System.Collections.Generic.List<int> ids = Serialization.deserializeIntList(node, "id");
			
			foreach(int id in ids)
			{
				Resource resource = Resource.find(id);
				if(null == resource)
				{
					UnityEngine.Debug.LogError("Could not find resource: " + id + ", savegame is probably corrupted");
				}
				add(resource);
			}
		}

		public override string ToString()
		{
			// Names are joined with a trailing space. A list that is emptied but not null gives an
			// empty string, not "Empty".
			string ret = string.Empty;
			if(null != mResources)
			{
				foreach(Resource resource in mResources)
				{
					ret += resource.getName() + " ";
				}
				return ret;
			}
			return "Empty";
		}
	}
}
