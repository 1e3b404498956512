/*
 * Runs the key binding screen. onGui shows one of three modes in priority order: a reset
 * confirmation window, a key input dialog, or the scrolling list of bindings with a reset button
 * and a back button that saves the profile. Clicking a binding stores the InputAction to edit and
 * opens the dialog. The new key then comes from a KeyUp event in onKeyInputDialog or from a
 * gamepad axis or button polled in update, and each path closes the dialog. The whole panel is
 * shifted right by mRightOffset, which starts at a quarter of the screen width and is adjusted by
 * the title scene on every update.
 */
using UnityEngine;

namespace Planetbase
{
    public class GameStateControls : GameState
    {
        private GuiRenderer mGuiRenderer = new GuiRenderer();
        /// <summary>
        /// The mapping being edited; it only matters while mKeyInputDialog is set.
        /// </summary>
        private InputAction mEditAction;
        private GuiKeyInputDialog mKeyInputDialog;
        private GuiConfirmWindow mConfirmWindow;
        /// <summary>
        /// Horizontal shift added to every x position of the panel and its background.
        /// </summary>
        private float mRightOffset;

        // When the list of bindings gets taller than available height, it can be scrolled.
        private Vector2 mScrollPosition;

        public GameStateControls()
        {
            mRightOffset = Screen.width * 0.25f;
            mScrollPosition = new Vector2(0.0f, 0.0f);
        }

        public override void destroy()
        {
            mGuiRenderer.destroy();
        }

        public override void onGui()
        {
            // While Space is held, this screen draws nothing at all.
            if (Input.GetKey(KeyCode.Space))
            {
                return;
            }

            if (mConfirmWindow != null)
            {
                mGuiRenderer.renderWindow(mConfirmWindow);
            }
            else if (mKeyInputDialog != null)
            {
                onKeyInputDialog();
            }
            else
            {
                float iconMargin = GuiStyles.getIconMargin();
                float rowHeight = Screen.height * 0.05f;
                float rowWidth = rowHeight * 14.0f;
                // The list is right-aligned to 96% of the screen width before the offset is added;
                // at 1080 pixels tall, rows are 54 high and 756 wide.
                float left = Screen.width * 0.96f - rowWidth + mRightOffset;
                float rowY = Screen.height * 0.21f;
                KeyBinding[] bindings = Singleton<KeyBindingManager>.getInstance().getBindings();
                // The visible area is five double-height rows tall, showing about ten single rows.
                // The table covers every binding plus two rows for the header and the reset
                // button.
                Rect rectWindow = new Rect(left, rowY, rowWidth, (rowHeight * 2.0f + iconMargin) * 5.0f);
                Rect rectScroll = rectWindow;
                rectScroll.y -= iconMargin;
                rectScroll.height += iconMargin * 2;
                Rect rectTable = new Rect(left, rowY, rowWidth, (rowHeight + iconMargin) * (bindings.Length + 2));

                string title = StringList.get("controls");
                GUIStyle titleFont = mGuiRenderer.getLabelStyle(FontSize.Huge, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title);
                GUI.Label(new Rect(left, Screen.height * 0.06f, rowWidth, Screen.height * 0.2f), title, titleFont);
                
                TitleTextures titleTextures = ResourceList.getInstance().Title;
                Texture2D backgroundTexture = titleTextures.BackgroundLoadRight;
                // The background is scaled against a 1080-pixel reference height, keeps its aspect
                // ratio, is centred vertically, and is pinned to the right edge plus the offset.
                float backgroundHeight = Screen.height * (backgroundTexture.height / 1080.0f);
                float backgroundWidth = backgroundHeight * (backgroundTexture.width / (float)backgroundTexture.height);
                GUI.DrawTexture(new Rect(Screen.width - backgroundWidth + mRightOffset, (Screen.height - backgroundHeight) * 0.5f, backgroundWidth, backgroundHeight), backgroundTexture);
                
                // Widened by 5% after the table rectangle was sized from the original width.
                rectWindow.width *= 1.05f;
                mScrollPosition = GUI.BeginScrollView(rectWindow, mScrollPosition, rectTable);
                renderBindingHeader(new Rect(left + iconMargin, rowY, rectTable.width - iconMargin * 2, rowHeight));
                rowY += rowHeight + iconMargin;
                for (int bindingIndex = 0, bindingCount = bindings.Length; bindingIndex < bindingCount; ++bindingIndex)
                {
                    // Only rows overlapping the visible part of the scroll view are drawn; skipped
                    // rows still advance rowY, so the positions of later rows do not change.
                    if (((rowY + rowHeight) > (rectWindow.y + mScrollPosition.y)) && (rowY < (rectWindow.y + rectWindow.height + mScrollPosition.y)))
                    {
                        renderBinding(new Rect(left + iconMargin, rowY, rectTable.width - iconMargin * 2, rowHeight), bindings[bindingIndex]);
                    }
                    rowY += rowHeight + iconMargin;
                }

                GUIStyle resetButtonStyle = Singleton<GuiStyles>.getInstance().getButtonStyle(FontSize.Large, FontStyle.Bold, 1.0f);
                // rowY now points below the last binding, so the reset button gets its own row at
                // the right end of the table.
                if (GUI.Button(new Rect(left + rectTable.width - rowHeight - iconMargin, rowY, rowHeight, rowHeight), new GUIContent(ResourceList.getInstance().Icons.Reload), resetButtonStyle))
                {
                    onResetButton();
                }
                
                GUI.EndScrollView();

                if (mGuiRenderer.renderBackButton(new Vector2(left + rowWidth * 0.5f, Screen.height * 0.820f)))
                {
                    // The profile is saved before leaving so binding changes persist.
                    Singleton<Profile>.getInstance().save();
                    GameManager.getInstance().setGameStateSettings();
                }
            }
        }

        private void onKeyInputDialog()
        {
            mGuiRenderer.renderWindow(mKeyInputDialog);

            // Keys are taken on release. A valid key is assigned, Escape clears the mapping, and
            // any other key leaves the dialog open.
            if (Event.current != null && Event.current.type == EventType.KeyUp)
            {
                if (InputAction.isValidKey(Event.current.keyCode))
                {
                    Singleton<KeyBindingManager>.getInstance().setActionKey(mEditAction, Event.current.keyCode);
                    mKeyInputDialog = null;
                }
                else if (Event.current.keyCode == KeyCode.Escape)
                {
                    Singleton<KeyBindingManager>.getInstance().clearAction(mEditAction);
                    mKeyInputDialog = null;
                }
            }
        }

        private void onKeyInputCancel(object parameter)
        {
            mKeyInputDialog = null;
        }

        private void onResetButton()
        {
            // Reset only happens after confirmation; both outcomes clear mConfirmWindow so the
            // list is drawn again.
            mConfirmWindow = new GuiConfirmWindow(StringList.get("action_defaults_text"), onResetConfirmed, null);
            mConfirmWindow.setOnCancelCallback(onResetCancelled);
        }

        private void onResetConfirmed(object parameter)
        {
            Singleton<KeyBindingManager>.getInstance().resetDefaults();
            mConfirmWindow = null;
        }

        private void onResetCancelled(object parameter)
        {
            mConfirmWindow = null;
        }

        private void renderBindingHeader(Rect rect)
        {
            // Column widths add up to the full row: 45% action name, 25% main binding, 5% gap and
            // 25% alternative binding.
            float typeWidth = rect.width * 0.45f;
            float bindingWidth = rect.width * 0.25f;
            float marginWidth = rect.width * 0.05f;

            GUIStyle typeFont = mGuiRenderer.getLabelStyle(FontSize.Large, FontStyle.Bold, TextAnchor.MiddleLeft, FontType.Title);
            GUI.Label(new Rect(rect.x, rect.y, typeWidth, rect.height), StringList.get("action_type"), typeFont);

            GUIStyle bindingFont = mGuiRenderer.getLabelStyle(FontSize.Large, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title);
            GUI.Label(new Rect(rect.x + typeWidth, rect.y, bindingWidth, rect.height), StringList.get("binding_main"), bindingFont);

            GUI.Label(new Rect(rect.x + marginWidth + typeWidth + bindingWidth, rect.y, bindingWidth, rect.height), StringList.get("binding_alternative"), bindingFont);
        }

        private void renderBinding(Rect rect, KeyBinding keyBinding)
        {
            float typeWidth = rect.width * 0.45f;
            float bindingWidth = rect.width * 0.25f;
            float marginWidth = rect.width * 0.05f;
            GUIStyle typeFont = mGuiRenderer.getLabelStyle(FontSize.Normal, FontStyle.Bold, TextAnchor.MiddleLeft, FontType.Normal);
            // The action label string is looked up as "action_type_" plus the lower-cased action
            // type name.
            GUI.Label(new Rect(rect.x, rect.y, typeWidth, rect.height), StringList.get("action_type_" + Util.camelCaseToLowercase(keyBinding.getActionType().ToString())), typeFont);

            // The button style's third argument is the width-to-height ratio of a binding cell;
            // padding and margin are each 10% of the cell width.
            GUIStyle bindingStyle = new GUIStyle(Singleton<GuiStyles>.getInstance().getButtonStyle(FontSize.Normal, FontStyle.Normal, bindingWidth / rect.height));
            bindingStyle.wordWrap = true;
            bindingStyle.padding.left = (int)(bindingWidth * 0.1f);
            bindingStyle.padding.right = (int)(bindingWidth * 0.1f);
            bindingStyle.margin.left = (int)(bindingWidth * 0.1f);
            bindingStyle.margin.right = (int)(bindingWidth * 0.1f);
            // Each binding needs at least two mappings: index 0 fills the main column and index 1
            // the alternative column.
            if (GUI.Button(new Rect(rect.x + typeWidth, rect.y, bindingWidth, rect.height), keyBinding.getCurrentMapping().get(0).getDescription(), bindingStyle))
            {
                onEditAction(keyBinding.getCurrentMapping().get(0));
            }
            if (GUI.Button(new Rect(rect.x + marginWidth + typeWidth + bindingWidth, rect.y, bindingWidth, rect.height), keyBinding.getCurrentMapping().get(1).getDescription(), bindingStyle))
            {
                onEditAction(keyBinding.getCurrentMapping().get(1));
            }
        }

        private void onEditAction(InputAction action)
        {
            mEditAction = action;
            // Cancelling the dialog closes it without changing the mapping.
            mKeyInputDialog = new GuiKeyInputDialog(onKeyInputCancel);
        }

        public override bool isTitleState()
        {
            return true;
        }

        public override void update(float timeStep)
        {
            base.update(timeStep);

            // TitleScene adjusts mRightOffset through the reference on every update.
            Singleton<TitleScene>.getInstance().updateOffset(ref mRightOffset);

            if (mKeyInputDialog != null)
            {
                // While the dialog is open, gamepad input is polled on every update: 11 axes, each
                // taken when above 0.5, then 19 joystick buttons starting at JoystickButton0.
                for (int axisIndex = 0; axisIndex < 11; ++axisIndex)
                {
                    InputAxis axis = (InputAxis)axisIndex;
                    if (InputAction.getAxis(axis) > 0.5f)
                    {
                        Singleton<KeyBindingManager>.getInstance().setActionAxis(mEditAction, axis);
                        // The loops keep running after a match, so when several inputs are active
                        // in the same update, the last one checked is the one kept.
                        mKeyInputDialog = null;
                    }
                }

                for (KeyCode key = KeyCode.JoystickButton0; key < KeyCode.JoystickButton0 + 19; ++key)
                {
                    if (Input.GetKey(key))
                    {
                        Singleton<KeyBindingManager>.getInstance().setActionKey(mEditAction, key);
                        mKeyInputDialog = null;
                    }
                }
            }
        }
    }
}
