namespace Planetbase
{
    using System.Xml;
    using UnityEngine;

    // Holds all key bindings, including default bindings established at
    // construction time.
    public class KeyBindingManager : Singleton<KeyBindingManager>
    {
        // Declaring a property for values is overkill since we cannot add new elements without adding new methods.
        private KeyBinding[] mBindings = new KeyBinding[24];

        /// <summary>
        /// The bindings array holds 24 slots and each addMapping call fills the slot at its action
        /// type's integer value, so every action type up to 23 must be mapped here; a slot left
        /// null would throw in setActionKey, setActionAxis, resetDefaults and serialize, which all
        /// walk the whole array.
        /// </summary>
        public KeyBindingManager()
        {
            addMapping(ActionType.CameraMoveBack, KeyCode.S, KeyCode.DownArrow);
            addMapping(ActionType.CameraMoveForward, KeyCode.W, KeyCode.UpArrow);
            addMapping(ActionType.CameraMoveLeft, KeyCode.A, KeyCode.LeftArrow);
            addMapping(ActionType.CameraMoveRight, KeyCode.D, KeyCode.RightArrow);
            addMapping(ActionType.CameraRotateLeft, KeyCode.Q);
            addMapping(ActionType.CameraRotateRight, KeyCode.E);
            addMapping(ActionType.CameraZoomIn, KeyCode.R);
            addMapping(ActionType.CameraZoomOut, KeyCode.F);
            addMapping(ActionType.ToggleShowTops, KeyCode.Tab);
            addMapping(ActionType.ToggleMainPanel, KeyCode.T);
            addMapping(ActionType.Recycle, KeyCode.Delete, KeyCode.Backspace);
            addMapping(ActionType.GameSpeedFaster, KeyCode.KeypadPlus);
            addMapping(ActionType.GameSpeedSlower, KeyCode.KeypadMinus);
            addMapping(ActionType.MenuBuildExterior, KeyCode.X);
            addMapping(ActionType.MenuBuildInterior, KeyCode.N);
            addMapping(ActionType.PanelHelp, KeyCode.F1);
            addMapping(ActionType.PanelStats, KeyCode.F2);
            addMapping(ActionType.PanelCharts, KeyCode.F3);
            addMapping(ActionType.PanelGrids, KeyCode.F4);
            addMapping(ActionType.PanelLandingPermissions, KeyCode.F5);
            addMapping(ActionType.PanelSecurityControls, KeyCode.F6);
            addMapping(ActionType.PanelManufacturingLimits, KeyCode.F7);
            addMapping(ActionType.PanelTechs, KeyCode.F8);
            // Milestones gets a slot with no key, keeping the array free of null entries while
            // leaving the action unbound by default.
            addMapping(ActionType.PanelMilestones, KeyCode.None);
        }

        // Adds a new action mapping for an action type.
        // The action type is used as an index into the array of action mappings.
        // The new action will end up in a known position in the array.
        // Parameters:
        //   actionType: Action type being added.
        //   key0: First key to assign to action.
        private void addMapping(ActionType actionType, KeyCode key0)
        {
            // The second input is set to KeyCode.None so that every binding always has two inputs,
            // whether or not a second key is given.
            mBindings[(int)actionType] = new KeyBinding(actionType, new ActionMapping(new InputAction(key0), new InputAction(KeyCode.None)));
        }

        // Adds a new action mapping for an action type.
        // The action type is used as an index into the array of action mappings.
        // The new action will end up in a known position in the array.
        // Parameters:
        //   actionType: Action type being added.
        //   key0: First key to assign to action.
        //   key1: Second key to assign to action.
        private void addMapping(ActionType actionType, KeyCode key0, KeyCode key1)
        {
            mBindings[(int)actionType] = new KeyBinding(actionType, new ActionMapping(new InputAction(key0), new InputAction(key1)));
        }

        // Gets all bindings.
        //
        // Unlike the other getters, this getter returns a reference, so changes to the
        // returned array will directly modify this instance!
        public KeyBinding[] getBindings()
        {
            // Callers that replace or null out an element here change the live bindings, and the
            // per-slot index assumptions above then no longer hold.
            return mBindings;
        }

        // Gets the binding for a given action type.
        //
        // Parameters:
        //  actionType: Action type to get value for.
        // Returns: the key binding associated with the action.
        public KeyBinding getBinding(ActionType actionType)
        {
            // The action type's integer value is used directly as the index; a value of 24 or more
            // throws an index exception.
            return mBindings[(int)actionType];
        }

        // Sets the key for an action.
        // The action will first be removed from any bindings that may already have the key.
        //
        // Parameters:
        //  action: Input action being assigned a value.
        //  key: Value to assign to action.
        public void setActionKey(InputAction action, KeyCode key)
        {
            // Loop through all bindings and remove the key from them.
            for (int i = 0; i < mBindings.Length; i++)
            {
                // Removing the key from every binding first, including the one being edited, keeps
                // a key bound to at most one action after the change.
                mBindings[i].removeKey(key);
            }

            // Reassign the key to the action being currently configured.
            action.setKey(key);
        }

        // Sets the axis for an action.
        // The axis will first be removed from any bindings that may already have the axis.
        //
        // Parameters:
        //  action: Input action being assigned a value.
        //  axis: Value to assign to action.
        public void setActionAxis(InputAction action, InputAxis axis)
        {
            // Loop through all bindings and remove the axis from them.
            for (int i = 0; i < mBindings.Length; i++)
            {
                // The same one-owner rule applies to axes: the axis is stripped from all bindings
                // before it is assigned.
                mBindings[i].removeAxis(axis);
            }

            // Reassign the axis to the action being currently configured.
            action.setAxis(axis);
        }

        // Clears all bindings for an action.
        //
        // Parameters:
        //  action: Action being cleared.
        public void clearAction(InputAction action)
        {
            action.clear();
        }

        // Resets all bindings to their default values.
        public void resetDefaults()
        {
            for (int i = 0; i < mBindings.Length; i++)
            {
                // Only the per-binding defaults are restored; the key mapping built in the
                // constructor is not re-run here.
                mBindings[i].resetDefaults();
            }
        }

        // Gets the composite axis for an action that has single positive and negative actions.
        // The negative value gets preference over the positive value, if it is in use.
        //
        // Parameters:
        //  negativeAction: Action that supplies the negative value.
        //  positiveAction: Action that supplies the positive value.
        // Returns: the value of the axis.
        public float getCompositeAxis(ActionType negativeAction, ActionType positiveAction)
        {
            // The singleton is used here rather than this instance, so the result reflects the
            // registered manager even when called on another instance.
            KeyBindingManager keyBindingManager = Singleton<KeyBindingManager>.getInstance();
            float negative = keyBindingManager.getBinding(negativeAction).getValue();
            // Because the negative side is checked first, holding both keys yields the negative
            // value; for example back and forward held together moves back.
            if (negative > 0.0f)
            {
                return -negative;
            }

            float positive = keyBindingManager.getBinding(positiveAction).getValue();
            if (positive > 0.0f)
            {
                return positive;
            }

            return 0.0f;
        }

        // Gets a description of the camera zoom keys. This simply concatenates the actual key descriptions without separators.
        //
        // Returns: the camera zoom description.
        public string getCameraZoomDescription()
        {
            // The two descriptions are joined with no separator, so single-key descriptions like R
            // and F give "RF".
            return mBindings[(int)ActionType.CameraZoomIn].getDescription() + mBindings[(int)ActionType.CameraZoomOut].getDescription();
        }

        // Gets a description of the camera rotate keys. This simply concatenates the actual key descriptions without separators.
        //
        // Returns: the camera rotate description.
        public string getCameraRotateDescription()
        {
            return mBindings[(int)ActionType.CameraRotateLeft].getDescription() + mBindings[(int)ActionType.CameraRotateRight].getDescription();
        }

        // Gets the description of the key used to increase the game speed.
        //
        // Returns: the game speed faster key.
        public string getGameSpeedFasterKey()
        {
            return mBindings[(int)ActionType.GameSpeedFaster].getDescription();
        }

        // Gets the description of the key used to toggle the "show tops" feature.
        //
        // Returns: the toggle "show tops" key.
        public string getToggleShowTopsKey()
        {
            return mBindings[(int)ActionType.ToggleShowTops].getDescription();
        }

        // Gets a description of the camera move keys. This simply concatenates the actual key descriptions without separators.
        public string getCameraMoveDescription()
        {
            // Forward, left, back, right: "WASD" with the defaults.
            return mBindings[(int)ActionType.CameraMoveForward].getDescription()
                + mBindings[(int)ActionType.CameraMoveLeft].getDescription()
                + mBindings[(int)ActionType.CameraMoveBack].getDescription()
                + mBindings[(int)ActionType.CameraMoveRight].getDescription();
        }

        // Serializes these settings.
        //
        // Parameters:
        //  parent: Parent node to store nodes in.
        //  name: Node name to use.
        public void serialize(XmlNode parent, string name)
        {
            // Each binding is written as a "key-binding" child in array order, and deserialize
            // reads the children back by position, so the two orders must match.
            XmlNode node = Serialization.createNode(parent, name, null);

            for (int i = 0; i < mBindings.Length; i++)
            {
                mBindings[i].serialize(node, "key-binding");
            }
        }

        // Deserializes these settings.
        //
        // node: Node to load data from.
        public void deserialize(XmlNode node)
        {
            if (node != null)
            {
                // Children are matched to bindings by position only; extra saved children are
                // ignored and missing ones leave later bindings at their current values.
                int count = node.ChildNodes.Count;
                for (int i = 0; i < count && i < mBindings.Length; i++)
                {
                    mBindings[i].deserialize(node.ChildNodes[i]);
                }
            }
        }
    }
}
