/*
 * Shows the saved games as a scrollable list on the title screen and lets the player load or
 * delete one. The constructor reads every save once through SaveData.loadAll. onGui draws the
 * header, the background and one row per save; renderSaveData reports a pressed load button so
 * onGui can hand that save to GameManager. A row's delete icon stores the save in mSaveToDelete
 * and opens a confirm window, and its two callbacks either drop that choice or delete the save and
 * reread the list. update moves mRightOffset through the title scene, and every x position adds
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

namespace Planetbase
{
	public class GameStateLoadGame : GameState
	{
		public GameStateLoadGame()
		{
			// The panel starts a quarter of the screen width off to the right.
			// TitleScene.updateOffset changes this value by reference each frame, which slides the
			// panel into place.
			mRightOffset		= Screen.width * 0.25f;
			mSaveData			= SaveData.loadAll();
			mScrollPosition		= new Vector2(0.0f, 0.0f);
		}

		public override void destroy()
		{
			mGuiRenderer.destroy();
		}

		public override void onGui()
		{
			// While Space is held, nothing is drawn this frame.
			if(Input.GetKey(KeyCode.Space))
			{
				return;
			}
			// While a delete confirmation is open, it is the only thing drawn, so no row or back
			// button can be pressed until it closes.
			if(mConfirmWindow != null)
			{
				mGuiRenderer.renderWindow(mConfirmWindow);
				return;
			}

			float margin 		= GuiStyles.getIconMargin();
			float rowHeight		= Screen.height		* 0.1f;
			float width			= rowHeight			* 7.0f;
			float left			= Screen.width		* 0.96f - width + mRightOffset;
			float top			= Screen.height		* 0.21f;
			Rect rect			= new Rect(left, top, width, (rowHeight + margin) * 5.0f);
			Rect scrollRect		= rect;
			scrollRect.y		-= margin;
			scrollRect.height	+= margin * 2.0f;
			// The visible rect fits five rows, but the content height grows with the number of
			// saves, so scrolling only starts past five.
			Rect viewRect		= new Rect(left, top, width, (rowHeight + margin) * mSaveData.Count);

			// Header
			string caption		= StringList.get("load_game");
			GUIStyle style		= mGuiRenderer.getLabelStyle(FontSize.Huge, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title);
			GUI.Label(new Rect(left, Screen.height * 0.06f, width, Screen.height * 0.2f), caption, style);

			TitleTextures resources	= ResourceList.getInstance().Title;
			Texture2D background	= resources.BackgroundLoadRight;
			// The texture keeps its pixel size on a 1080-high screen and scales with height
			// elsewhere. For example, a 540-high texture draws 1080 high at 2160, and its width
			// keeps the aspect ratio.
			float height			= Screen.height * background.height / 1080.0f;
			float backgroundWidth	= height * background.width / background.height;
			GUI.DrawTexture(new Rect(Screen.width - backgroundWidth + mRightOffset, (Screen.height - height) * 0.5f, backgroundWidth, height), background);

			rect.width *= 1.05f;
			mScrollPosition	= GUI.BeginScrollView(rect, mScrollPosition, viewRect);

			GUIStyle buttonStyle	= Singleton<GuiStyles>.getInstance().getExtraButtonStyle(FontSize.Large, 6.0f);
			for(int i = mSaveData.Count, j = 0; j < i; ++j)
			{
				SaveData saveData = mSaveData[j];
				// Only rows overlapping the scrolled window are handled. Because && stops early,
				// off-screen rows never call renderSaveData, so their buttons and screenshots are
				// skipped.
				if((top + rowHeight > rect.y + mScrollPosition.y) && (top < (rect.y + rect.height + mScrollPosition.y)) && renderSaveData(new Rect(left + margin, top, viewRect.width - margin * 2.0f, rowHeight), saveData, buttonStyle))
				{
					GameManager.getInstance().setGameStateGameLoad(saveData.getPath(), saveData.getPlanetIndex(), saveData.createChallenge());
				}
				// top advances for every save, shown or not, so each row keeps a fixed slot in the
				// view.
				top += rowHeight + margin;
			}
			GUI.EndScrollView();

			// Exit
			if(mGuiRenderer.renderBackButton(new Vector2(left + width * 0.5f, Screen.height * 0.82f)))
			{
				GameManager.getInstance().setGameStateTitle();
			}
		}

		/// <summary>
		/// Lays out one row: a 3:2 screenshot on the left, the load button in the middle and a
		/// square delete icon at half the screenshot's height on the right. It returns true only
		/// when load was pressed.
		/// </summary>
		bool renderSaveData(Rect rect, SaveData saveData, GUIStyle buttonStyle)
		{
			float margin		= GuiStyles.getIconMargin() * 0.25f;
			float side			= rect.height - margin * 2.0f;
			float previewSide	= side * 3.0f / 2.0f;
			float iconSide		= side * 0.5f;
			Rect loadRect		= rect;
			loadRect.width		-= iconSide + margin * 6.0f + previewSide;
			loadRect.x			+= previewSide + margin * 3.0f;
			loadRect.y			+= margin * 3.0f;
			loadRect.height		-= margin * 6.0f;

			bool load = false;
			// Invalid saves get a disabled load button. GUI.enabled is reset right after, so their
			// delete icon still works.
			GUI.enabled = saveData.isValid();
			load = mGuiRenderer.renderButton(loadRect, saveData.getDescription());
			GUI.enabled = true;

			Rect screenshotRect	= new Rect(rect.x + margin, rect.y + margin, previewSide, side);
			Texture2D image	= saveData.getScreenshot();
			if(image != null)
			{
				GUI.DrawTexture(screenshotRect, saveData.getScreenshot());
			}

			Rect deleteRect	= new Rect(rect.x + rect.width - iconSide - margin, rect.y + (rect.height - iconSide) * 0.5f, iconSide, iconSide);
			if(mGuiRenderer != null && mGuiRenderer.renderButton(deleteRect, ResourceList.StaticIcons.Cancel))
			{
				mSaveToDelete	= saveData;
				// The prompt names the save by its file name without the extension.
				mConfirmWindow	= new GuiConfirmWindow(StringList.get("confirm_save_delete", Path.GetFileNameWithoutExtension(saveData.getName())), new GuiDefinitions.Callback(onDeleteSave));
				mConfirmWindow.setOnCancelCallback(new GuiDefinitions.Callback(onWindowCancel));
			}
			return load;
		}

		public void onWindowCancel(object parameter)
		{
			mSaveToDelete	= null;

			mConfirmWindow	= null;
		}

		/// <summary>
		/// After deleting, the list is reread from storage and scrolled back to the top.
		/// </summary>
		public void onDeleteSave(object parameter)
		{
			mSaveToDelete.delete();
			mSaveToDelete 	= null;
	
			mConfirmWindow	= null;
			mSaveData		= SaveData.loadAll();
			mScrollPosition	= new Vector2(0.0f, 0.0f);
		}

		public override bool isTitleState()
		{
			return true;
		}

		public override void update(float timeStep)
		{
			base.update(timeStep);
			Singleton<TitleScene>.getInstance().updateOffset(ref mRightOffset);
		}

		float					mRightOffset;
		GuiConfirmWindow		mConfirmWindow;
		/// <summary>
		/// Save awaiting confirmation; it is null whenever no confirm window is open.
		/// </summary>
		SaveData				mSaveToDelete;
		Vector2					mScrollPosition;
		List<SaveData>			mSaveData;
		GuiRenderer				mGuiRenderer = new GuiRenderer();
	};
};
