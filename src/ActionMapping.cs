/*
 * Binds one action to two alternative input slots and answers queries by scanning them in order,
 * so slot 0 wins when both match: the first positive value, the first non-empty description, or
 * either slot just released. Saving writes one input-action element per slot, and loading reads
 * the child nodes back by position.
 */
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class ActionMapping
	{
		public ActionMapping(InputAction inputAction0, InputAction inputAction1)
		{
			mInputActions = new InputAction[2];
			mInputActions[0] = inputAction0;
			mInputActions[1] = inputAction1;
		}

		// Copies the input actions so the new mapping doesn't share them
		public ActionMapping(ActionMapping actionMapping)
		{
			mInputActions = new InputAction[2];
			mInputActions[0] = new InputAction(actionMapping.mInputActions[0]);
			mInputActions[1] = new InputAction(actionMapping.mInputActions[1]);
		}

		public InputAction get(int i)
		{
			return mInputActions[i];
		}

		public void removeKey(KeyCode key)
		{
			for (int i = 0; i < mInputActions.Length; i++)
			{
				if (mInputActions[i].getKeyCode() == key)
				{
					mInputActions[i].clear();
				}
			}
		}

		public void removeAxis(InputAxis axis)
		{
			for (int i = 0; i < mInputActions.Length; i++)
			{
				if (mInputActions[i].getAxis() == axis)
				{
					mInputActions[i].clear();
				}
			}
		}

		public void copyFrom(ActionMapping actionMapping)
		{
			for (int i = 0; i < mInputActions.Length; i++)
			{
				// Copies values into the existing slot objects, so references returned by get stay
				// valid.
				mInputActions[i].copyFrom(actionMapping.mInputActions[i]);
			}
		}

		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name);

			for (int i = 0; i < mInputActions.Length; i++)
			{
				mInputActions[i].serialize(node, "input-action");
			}
		}
		
		public void deserialize(XmlNode node)
		{
			for (int i = 0; i < mInputActions.Length; i++)
			{
				// Matches children by index, so the node needs the two input-action elements that
				// serialize writes, in the same order.
				mInputActions[i].deserialize(node.ChildNodes[i]);
			}
		}

		public float getValue()
		{
			for (int i = 0; i < mInputActions.Length; i++)
			{
				float value = mInputActions[i].getValue();
				// Values lie in 0..1, so with slot 0 idle (0) and slot 1 held (1) the result is 1;
				// all idle gives 0.
				if (value > 0.0f)
				{
					return value;
				}
			}

			return 0;
		}

		public bool justUp()
		{
			for (int i = 0; i < mInputActions.Length; i++)
			{
				if (mInputActions[i].justUp())
				{
					return true;
				}
			}

			return false;
		}

		public string getDescription()
		{
			for (int i = 0; i < mInputActions.Length; i++)
			{
				string description = mInputActions[i].getDescription();
				if (description.Length > 0)
				{
					return description;
				}
			}

			return System.String.Empty;
		}

		public int getActionCount()
		{
			return mInputActions.Length;
		}

		private InputAction[] mInputActions;
	}
}
