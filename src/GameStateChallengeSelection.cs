/*
 * Runs the challenge picker. load gathers challenges from the built-in list, the extra challenges
 * folder and each workshop item folder, sorts them, builds the background scene and narrows the
 * main camera's field of view. onGui draws a title, a back button and a scrolling list with one
 * button per challenge; a button is disabled when its challenge has an error or unmet
 * requirements. Clicking an enabled button sets the colony's name and coordinates from the
 * challenge, then moves to either a game load or a new game. destroy restores the saved field of
 * view and removes the scene, so it relies on load having run.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Planetbase
{
    public class GameStateChallengeSelection : GameState
    {
        private GuiRenderer mGuiRenderer = new GuiRenderer();
        private float mPreviousFov;
        private GameObject mScene;
        private List<Challenge> mChallenges;
        private Vector3 mScrollPosition;

        public GameStateChallengeSelection()
        {
        }

        public override bool shouldFadeIn()
        {
            return true;
        }

        public override bool load()
        {
            mChallenges = new List<Challenge>();
            // Built-in challenges are added first, then file ones; the Sort afterwards uses
            // Challenge's own ordering, so scan order does not decide display order.
            scanResourceChallenges();
            scanChallenges(Challenge.ExtraChallengesFolder);

            List<string> workshopItems = Singleton<ServerInterfaceManager>.getInstance().getWorkshopItems();
            // A null list means there are no workshop items and is skipped; each item is treated
            // as a folder to scan.
            if (workshopItems != null)
            {
                for (int index = 0; index < workshopItems.Count; ++index)
                {
                    scanChallenges(workshopItems[index]);
                }
            }

            mChallenges.Sort();

            mScene = new GameObject();
            mScene.name = "Scene";
            GameObject background = GameObject.Instantiate(ResourceList.getInstance().PrefabPlanetSelectionScene);
            background.name = "background";
            background.transform.SetParent(mScene.transform, false);

            // Saved so destroy can restore the camera's field of view after this screen narrows it
            // to 30 degrees.
            mPreviousFov = Camera.main.fieldOfView;
            Camera.main.fieldOfView = 30.0f;

            return true;
        }

        public override void destroy()
        {
            Camera.main.fieldOfView = mPreviousFov;
            GameObject.Destroy(mScene);
            mScene = null;
            mGuiRenderer.destroy();
        }

        private void scanResourceChallenges()
        {
            foreach (string challengeId in Challenge.ChallengeList)
            {
                Challenge challenge = new Challenge();
                // Built-in challenges are loaded by resource path "challenge_<id>" inside the
                // challenges resource folder, with no file extension.
                challenge.loadByPath(Challenge.ChallengesResourceFolder + "/challenge_" + challengeId);
                mChallenges.Add(challenge);
            }
        }

        private void scanChallenges(string folderPath)
        {
            // A missing folder adds nothing.
            if (Directory.Exists(folderPath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                FileInfo[] fileInfoArray = directoryInfo.GetFiles("challenge_*.xml");

                foreach (FileInfo fileInfo in fileInfoArray)
                {
                    // Skip save game
                    if (!fileInfo.FullName.Contains("_save"))
                    {
                        // An invalid id is only logged; the challenge is still loaded and listed.
                        if (!Challenge.isValidId(fileInfo.Name))
                        {
                            Debug.LogError("Challenge file name should not have spaces or uppercase letters: '" + fileInfo.Name + "'");
                        }

                        Challenge challenge = new Challenge();
                        // loadByPath is given the path with ".xml" removed, matching the
                        // extension-less form used for built-in resources.
                        challenge.loadByPath(fileInfo.FullName.Replace(".xml", string.Empty));

                        mChallenges.Add(challenge);
                    }
                }
            }
        }

        public override void onGui()
        {
            float height = Screen.height * 0.500f;
            float rowHeight = Screen.height * 0.100f;
            // At 1080 pixels tall, rows are 108 high and 756 wide, and the list starts at y 270.
            float rowWidth = rowHeight * 7.000f;
            float left = (Screen.width - rowWidth) * 0.5f;
            float top = height * 0.5f;

            renderTitle(StringList.get("select_challenge"));

            if (mGuiRenderer.renderBackButton(new Vector2(left + rowWidth * 0.5f, Screen.height * 0.820f)))
            {
                GameManager.getInstance().setGameStateTitle();
            }

            float iconMargin = GuiStyles.getIconMargin();

            // The visible window holds four rows, while the scroll content is tall enough for
            // every challenge, so the list scrolls once there are more than four.
            Rect rectWindow = new Rect(left, top, rowWidth, (rowHeight + iconMargin) * 4);
            Rect scrollPort = new Rect(left + iconMargin, top, rowWidth - iconMargin * 2, (rowHeight + iconMargin) * mChallenges.Count);
            Rect rectCell = new Rect();
            rectCell.x = left + iconMargin;
            rectCell.width = rowWidth - iconMargin * 2;
            rectCell.height = rowHeight;

            mScrollPosition = GUI.BeginScrollView(rectWindow, mScrollPosition, scrollPort);
            for (int index = 0; index < mChallenges.Count; ++index)
            {
                // Cell y is measured from the same top as scrollPort, so row positions are in the
                // scroll content's coordinates.
                rectCell.y = top + (rowHeight + iconMargin) * index;
                renderChallenge(rectCell, mChallenges[index]);
            }
            GUI.EndScrollView();

            // Drawn after the list so the tooltip of a hovered row appears on top.
            mGuiRenderer.renderTooltip();
        }

        private void renderChallenge(Rect rect, Challenge challenge)
        {
            bool requirementsMet = Singleton<ChallengeManager>.getInstance().areRequiremenetsMet(challenge);
            string errorDescription = challenge.getErrorDescription();
            bool hasError = errorDescription != null;

            // Disabling GUI makes the button and labels that follow inactive; it is set back to
            // true at the end of this method so later controls are not affected.
            GUI.enabled = (requirementsMet && !hasError);

            GUIContent guiContent = new GUIContent();
            // An error description takes precedence over the missing-requirement tooltip.
            if (hasError)
            {
                guiContent.tooltip = errorDescription;
            }
            else if (!requirementsMet)
            {
                // The tooltip names the required challenge through its "<id>_name" string,
                // trimmed.
                guiContent.tooltip = StringList.get("challenge_requires", StringList.get(challenge.getRequiredChallengeId() + "_name").Trim());
            }

            ResourceList resourceList = ResourceList.getInstance();

            if (mGuiRenderer.renderButton(new Rect(rect.x, rect.y, rect.width, rect.height), guiContent))
            {
                startGame(challenge);
            }

            float textX = rect.x + rect.width * 0.05f;

            GUIStyle challengeTitleFont = Singleton<GuiStyles>.getInstance().getLabelStyle(FontSize.Large, FontStyle.Bold, TextAnchor.UpperLeft, FontType.Title);
            GUI.Label(new Rect(textX, rect.y + rect.height * 0.25f, rect.width, rect.height), challenge.getName(), challengeTitleFont);

            GUIStyle groupFont = Singleton<GuiStyles>.getInstance().getLabelStyle(FontSize.Normal, FontStyle.Bold, TextAnchor.UpperLeft, FontType.Title);
            GUI.Label(new Rect(textX, rect.y + rect.height * 0.6f, rect.width, rect.height), challenge.getGroupDescription(), groupFont);

            // The same style object is reused, right-aligned, for the difficulty label after the
            // group line is drawn.
            groupFont.alignment = TextAnchor.MiddleRight;
            GUI.Label(new Rect(textX + rect.width * 0.5f, rect.y + rect.height * 0.3f, rect.width * 0.3f, rect.height * 0.4f), challenge.getDifficultDescription(), groupFont);

            // The completion icon is drawn only for challenges that have objectives; it sits 12.5%
            // of the row width from the right edge, centred vertically.
            if (challenge.hasObjectives())
            {
                bool completed = Singleton<Profile>.getInstance().isChallengeCompleted(challenge.getId());

                Texture2D right = completed ? resourceList.ChallengeCompleted : resourceList.ChallengeNotCompleted;
                int size = GuiStyles.getIconSize();
                GUI.DrawTexture(new Rect(rect.x + rect.width - rect.width * 0.125f, rect.y + rect.height * 0.5f - size * 0.5f, size, size), right);
            }

            GUI.enabled = true;
        }

        private void startGame(Challenge challenge)
        {
            Colony colony = Singleton<Colony>.getInstance();
            colony.setName(challenge.getBaseName());
            colony.setLatitude(challenge.getLatitude());
            colony.setLongitude(challenge.getLongitude());

            string saveGamePath = challenge.getSavegamePath();
            // A challenge with a savegame path starts from that save; otherwise a new game is
            // generated from a seed derived from its coordinates.
            if (saveGamePath != null)
            {
                GameManager.getInstance().setGameStateGameLoad(saveGamePath, challenge.getPlanetIndex(), challenge);
            }
            else
            {
                GameManager.getInstance().setGameStateGameNew(getSeed(challenge), challenge.getPlanetIndex(), false, challenge);
            }
        }

        private void renderTitle(string text)
        {
            float width = Screen.width * 0.4f;
            float height = Screen.height * 0.1f;
            float centerX = Screen.width * 0.5f;
            float centerY = Screen.height * 0.5f;
            GUIStyle headingFont = new GUIStyle(mGuiRenderer.getLabelStyle(FontSize.Huge, FontStyle.Bold, TextAnchor.UpperCenter, FontType.Title));

            // The title is 40% of the screen wide, centred horizontally, with its top at 10% of
            // the screen height.
            GUI.Label(new Rect(centerX - width * 0.5f, centerY - Screen.height * 0.4f, width, height), text, headingFont);
        }

        private int getSeed(Challenge challenge)
        {
            // Example: longitude 10 and latitude 5 give 10 * 634 + 5 = 6345, so the same
            // coordinates always give the same seed.
            return challenge.getLongitude() * 634 + challenge.getLatitude();
        }
    }
}
