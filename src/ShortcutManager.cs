/*
 * Maps keyboard keys to GUI callbacks and fires them when a key is released. Registration is by
 * raw KeyCode or by an ActionType, which is expanded into every key in its current binding. Each
 * key holds one ShortcutInfo, so a later registration replaces the earlier one. update is polled
 * with a limited flag that suppresses all non-priority shortcuts.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Planetbase
{
   /// <summary>
   /// Record of a key, its callback, and whether it still runs while shortcuts are limited.
   /// </summary>
   public class ShortcutInfo
   {
      public ShortcutInfo(KeyCode keyCode, GuiDefinitions.Callback callback, bool priority)
      {
         mKeyCode = keyCode;
         mCallback = callback;
         mPriority = priority;
      }

      public KeyCode getKeyCode()
      {
         return mKeyCode;
      }

      public GuiDefinitions.Callback getCallback()
      {
         return mCallback;
      }

      public bool isPriority()
      {
         return mPriority;
      }

      private KeyCode mKeyCode;
      private GuiDefinitions.Callback mCallback;
      private bool mPriority;
   }

   public class ShortcutManager : Singleton<ShortcutManager>
   {
      public ShortcutManager()
      {
      }

      private const float Cooldown = 0.1f;

      // When limited, only priority shortcuts are executed.
      public void update(bool limited)
      {
         foreach(ShortcutInfo shortcutInfo in mShortcuts.Values)
         {
            // GetKeyUp is true only in the frame the key is released, so holding a key fires the
            // callback once, and the callback receives null. Adding a new key from within a
            // callback changes the dictionary mid-enumeration and throws
            // InvalidOperationException.
            if (Input.GetKeyUp(shortcutInfo.getKeyCode()))
            {
               if(!limited || shortcutInfo.isPriority())
               {
                  shortcutInfo.getCallback()(null);
               }
            }
         }
      }

      public void addShortcut(KeyCode key, GuiDefinitions.Callback callback, bool priority = false)
      {
         // Registering an already bound key replaces both its callback and its priority.
         if(!mShortcuts.ContainsKey(key))
         {
            mShortcuts.Add(key, new ShortcutInfo(key, callback, priority));
         }
         else
         {
            mShortcuts[key] = new ShortcutInfo(key, callback, priority);
         }
      }

      public void addPriorityShortcut(ActionType actionType, GuiDefinitions.Callback callback)
      {
          addShortcut(actionType, callback, true);
      }

      public void addShortcut(ActionType actionType, GuiDefinitions.Callback callback, bool priority = false)
      {
          KeyBindingManager keyBindingManager = KeyBindingManager.getInstance();
          KeyBinding binding = keyBindingManager.getBinding(actionType);

          // The binding is read once here, so keys mapped to the action later are not registered.
          for (int i = 0; i < binding.getCurrentMapping().getActionCount(); ++i)
          {
              InputAction action = binding.getCurrentMapping().get(i);
              // Mapping entries with KeyCode.None are skipped and register nothing.
              if (action.getKeyCode() != KeyCode.None)
              {
                  addShortcut(action.getKeyCode(), callback, priority);
              }
          }
      }

      private bool isShortcut(KeyCode key, out bool priority)
      {
         priority = false;
         if(mShortcuts.ContainsKey(key))
         {
            priority = mShortcuts[key].isPriority();
            return true;
         }

         return false;
      }

      private void executeShortcut(KeyCode key)
      {
         mShortcuts[key].getCallback()(null);
      }

      private Dictionary<KeyCode, ShortcutInfo> mShortcuts = new Dictionary<KeyCode, ShortcutInfo>();
   }
}
