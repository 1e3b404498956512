/*
 * Pairs an action type with a default mapping and an editable current mapping that starts as a
 * deep copy, so rebinding never alters the default and resetDefaults can copy it back. Queries and
 * key or axis removal are forwarded to the current mapping, and only the current mapping is saved.
 */
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class KeyBinding
	{
		public KeyBinding(ActionType actionType, ActionMapping defaultMapping)
		{
			mActionType = actionType;
			mDefaultMapping = defaultMapping;
			mCurrentMapping = new ActionMapping(defaultMapping);
		}

		public ActionType getActionType()
		{
			return mActionType;
		}

		public ActionMapping getCurrentMapping()
		{
			return mCurrentMapping;
		}

		public void resetDefaults()
		{
			mCurrentMapping.copyFrom(mDefaultMapping);
		}

		public void removeKey(KeyCode key)
		{
			mCurrentMapping.removeKey(key);
		}

		public void removeAxis(InputAxis axis)
		{
			mCurrentMapping.removeAxis(axis);
		}

		public void serialize(XmlNode parent, string name)
		{
            XmlNode node = Serialization.createNode(parent, name);

			Serialization.serializeEnum<ActionType>(node, "action-type", mActionType);
			mCurrentMapping.serialize(node, "current-mapping");
		}

		public void deserialize(XmlNode node)
		{
            ActionType actionType = Serialization.deserializeEnum<ActionType>(node["action-type"]);
			// A saved entry for another action type is rejected with a warning, which leaves the
			// current mapping unchanged.
			if(actionType == mActionType)
			{
				mCurrentMapping.deserialize(node["current-mapping"]);
			}
			else
			{
				Debug.LogWarning("Invalid action type: " + actionType);
			}
		}

		public float getValue()
		{
			return mCurrentMapping.getValue();
		}

		public bool justUp()
		{
			return mCurrentMapping.justUp();
		}

		public string getDescription()
		{
			return mCurrentMapping.getDescription();
		}

		private ActionType mActionType;
		private ActionMapping mDefaultMapping;
		private ActionMapping mCurrentMapping;
	}
}
