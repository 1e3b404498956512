/*
 * Routes Unity's callbacks to the GameManager singleton. Once ErrorManager reports an error, game
 * updates stop and only the error screen is drawn. Fixed steps get scaled delta time and frame
 * updates get unscaled time. An end-of-frame coroutine is started only when the manager asks for
 * one after a fixed step. Focus changes switch how frames are paced.
 */
using System.Collections;
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Unity MonoBehaviour used for global game logic.
    /// </summary>
    public class GameBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Called in OnGui().
        /// </summary>
        private void OnGUI()
        {
            if (ErrorManager.hasErrorOcurred())
            {
                ErrorManager.render();
            }
            else
            {
                GameManager.getInstance().onGui();
            }
        }

        /// <summary>
        /// Called in FixedUpdate().
        /// </summary>
        private void FixedUpdate()
        {
            if (!ErrorManager.hasErrorOcurred())
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, which follows
                // Time.timeScale.
                GameManager.getInstance().fixedUpdate(Time.deltaTime);
                if (GameManager.getInstance().isEndOfFramePending())
                {
                    StartCoroutine(onEndOfFrame());
                }
            }
        }

        /// <summary>
        /// Called in Update().
        /// </summary>
        private void Update()
        {
            if (!ErrorManager.hasErrorOcurred())
            {
                // Unscaled time keeps this update at real speed even when the game time scale is
                // reduced or zero.
                GameManager.getInstance().update(Time.unscaledDeltaTime);
            }
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            if(focusStatus)
            {
                // With focus, -1 restores the platform's default frame rate, and vsync follows the
                // quality settings.
                if(ExtraQualitySettings.getQualityLevelSettings().VSync)
                {
                    QualitySettings.vSyncCount = 1;
                    Application.targetFrameRate = -1;
                }
                else
                {
                    QualitySettings.vSyncCount = 0;
                    Application.targetFrameRate = -1;
                }
            }
            else
            {
                QualitySettings.vSyncCount = 0;
                // Without focus, vsync is off and frames are capped at 60 per second.
                Application.targetFrameRate = 60;
            }
        }

        /// <summary>
        /// End-of-frame coroutine.
        /// </summary>
        /// <returns>Doesn't matter, it's a coroutine.</returns>
        private IEnumerator onEndOfFrame()
        {
            // Waits until the current frame has finished rendering before onEndOfFrame runs.
            yield return new WaitForEndOfFrame();

            GameManager.getInstance().onEndOfFrame();
        }

        /// <summary>
        /// Called in OnApplicationQuit().
        /// </summary>
        private void OnApplicationQuit()
        {
            GameManager.getInstance().onQuit();
        }
    }
}
