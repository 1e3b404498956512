/*
 * Hooks the engine log to append every message to a log file and to catch the first error,
 * assertion or exception that isn't on an ignore list, then draws a full-screen crash report for
 * it with Quit and mail buttons. It also shows a caller-set error message or a timed toast; the
 * crash report wins over the error message, which wins over the toast. init must run first to
 * subscribe the callback and prepare the file, update must run each frame to expire toasts, and
 * render draws from GUI code.
 */
using System.IO;
using UnityEngine;

namespace Planetbase
{
    public class ErrorManager
    {
        /// <summary>
        /// A log larger than this many bytes is deleted at startup rather than trimmed.
        /// </summary>
        private const int DeleteThreshold = 1048576; //1Mb
        private const float ToastMessageTime = 10f;

        /// <summary>
        /// Errors containing any of these substrings become a toast instead of the crash screen.
        /// </summary>
        static string[] IgnoreErrors =
        {
            "<RI.Hid>", //Input exception from RIM
            "FMOD failed"
        };

        /// <summary>
        /// Last message written, used to collapse consecutive duplicates into a repetition count.
        /// </summary>
        static string mPreviousLogString;
        static int mRepetitions = 0;
        /// <summary>
        /// First fatal error text; once set, the crash report is drawn and later errors don't
        /// replace it.
        /// </summary>
        static string mFatalErrorString;
        static string mStacktrace;
        static string mToastMessage;
        static float mToastMessageTimer = 0f;
        static float mToastMessageTotalTime = 0f;
        static string mErrorMessage;

        public ErrorManager()
        {
        }

        public static void init()
        {
            Application.logMessageReceived += logCallback;

            // Create the path if it doesn't exists
            Directory.CreateDirectory(Util.getFilesFolder());
            string logFilePath = getLogFilePath();

            // Check file size and remove it if too big
            if (File.Exists(logFilePath))
            {
                FileInfo fileInfo = new FileInfo(logFilePath);
                if (fileInfo.Length > DeleteThreshold)
                {
                    File.Delete(logFilePath);
                }
            }

            // Write separator
            StreamWriter logFile = File.AppendText(logFilePath);
            logFile.WriteLine(string.Empty);
            logFile.WriteLine("******* NEW RUN ********");
            logFile.Close();
        }

        /// <summary>
        /// Timer and total start equal; render holds the toast back until the timer has dropped 0.2
        /// seconds below the total, and update clears it once the timer runs out.
        /// </summary>
        public static void setToastMessage(string toastMessage, float time = ToastMessageTime)
        {
            mToastMessage = toastMessage;
            mToastMessageTimer = time;
            mToastMessageTotalTime = time;
        }

        public static void setErrorMessage(string errorMessage)
        {
            mErrorMessage = errorMessage;
        }

        public static void update(float timeStep)
        {
            // Fade out toast message
            if (mToastMessageTimer > 0.0f)
            {
                // The message is cleared on the first update after the timer reaches zero or
                // below, so a time of 0 clears it on the next update.
                mToastMessageTimer -= timeStep;
            }
            else
            {
                mToastMessage = null;
            }
        }

        public static void render()
        {
            if (mFatalErrorString != null)
            {
                GUIStyle errorStyle = Singleton<GuiStyles>.getInstance().getLabelStyle(FontSize.Large, FontStyle.Bold, TextAnchor.UpperLeft);
                errorStyle.normal.background = Texture2D.whiteTexture;
                // Half-transparent black behind the report text.
                GUI.backgroundColor = new Color32(0x00, 0x00, 0x00, 0x80);

                // The same text is shown on screen and sent by the mail button, so both carry the
                // system info and stack trace.
                string info = "ERROR: " + mFatalErrorString + "\n\n" + "INFO:\n" + getInfo() + "\n\n" + "STACK TRACE:\n" + mStacktrace;
                GUI.TextArea(new Rect(Screen.width * 0.1f, Screen.height * 0.05f, Screen.width * 0.8f, Screen.height * 0.8f), info, errorStyle);

                string mailMessage = "Please mail us this crash to bugs@studio.example by pressing the button below (you can also copy paste the text)";
                GUI.TextArea(new Rect(Screen.width * 0.1f, Screen.height * 0.875f, Screen.width * 0.8f, Screen.height * 0.025f), mailMessage, errorStyle);

                if (GUI.Button(new Rect((Screen.width * 0.5f) - 100f, Screen.height * 0.925f, 150f, 30f), "Quit"))
                {
                    Application.Quit();
                }

                if (GUI.Button(new Rect((Screen.width * 0.5f) + 100f, Screen.height * 0.925f, 150f, 30f), "Mail us the crash"))
                {
                    sendEmail(info);
                }
            }
            else if (mErrorMessage != null)
            {
                // Copied so the alignment change below stays local to this draw.
                GUIStyle style = new GUIStyle(Singleton<GuiStyles>.getInstance().getLabelStyle(FontSize.Large, FontStyle.Bold, TextAnchor.UpperLeft));
                GUIStyle titleStyle = Singleton<GuiStyles>.getInstance().getLabelStyle(FontSize.VeryLarge, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title);

                style.alignment = TextAnchor.MiddleCenter;
                Vector2 textSize = style.CalcSize(new GUIContent(mErrorMessage));
                // Title and message both use the message's measured width, centred horizontally.
                GUI.Label(new Rect((Screen.width * 0.5f) - textSize.x * 0.5f, Screen.height * 0.3f, textSize.x, textSize.y), "Error", titleStyle);
                GUI.Label(new Rect((Screen.width * 0.5f) - textSize.x * 0.5f, Screen.height * 0.4f, textSize.x, textSize.y), mErrorMessage, style);
            }
            else if (mToastMessage != null && mToastMessageTimer < mToastMessageTotalTime - 0.2f)
            {
                // Show toast
                GUIStyle style = new GUIStyle(Singleton<GuiStyles>.getInstance().getTooltipStyle());
                style.alignment = TextAnchor.MiddleCenter;
                Vector2 textSize = style.CalcSize(new GUIContent(mToastMessage));
                GUI.Label(new Rect((Screen.width * 0.5f) - textSize.x * 0.5f, Screen.height * 0.925f, textSize.x, textSize.y), mToastMessage, style);
            }
        }

        static void sendEmail(string error)
        {
            string email = "bugs@studio.example";
            string subject = escapeUrl("Planetbase crash v1.2.1");
            string body = escapeUrl(error);
            // Opens a mailto link through the platform's default handler with the escaped report
            // as the body.
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        private static string escapeUrl(string url)
        {
            // URL escaping turns spaces into '+', which a mailto link does not read as a space, so
            // they are swapped for %20; a literal '+' in the text is already escaped and is
            // unaffected.
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        public static string getInfo()
        {
            string info = string.Empty;
            info += "Game Version: 1.2.1";
            info += "\nBuild Time: " + Util.getBuildDateString();
            info += "\nOS: " + SystemInfo.operatingSystem;
            info += "\nCPU: " + SystemInfo.processorType;
            info += "\nGPU: " + SystemInfo.graphicsDeviceName;

            return info;
        }

        /// <summary>
        /// True once either the crash report or an error message is set; nothing in this class
        /// clears them.
        /// </summary>
        public static bool hasErrorOcurred()
        {
            return mFatalErrorString != null || mErrorMessage != null;
        }

        static void logCallback(string logString, string stackTrace, LogType type)
        {
            // Identical consecutive messages are counted instead of written, and the count is
            // written just before the next different message.
            if (mPreviousLogString != logString)
            {
                mPreviousLogString = logString;

                // Write error to log file
                StreamWriter logFile = File.AppendText(getLogFilePath());

                if (mRepetitions > 0)
                {
                    logFile.WriteLine("Repetitions: " + mRepetitions);
                    mRepetitions = 0;
                }

                // Only these three types can become fatal; warnings and plain messages are written
                // with a timestamp instead.
                if (type == LogType.Assert || type == LogType.Exception || type == LogType.Error)
                {
                    if (!shouldBeIgnored(logString))
                    {
                        if (mFatalErrorString == null)
                        {
                            mFatalErrorString = logString;
                            mStacktrace = stackTrace;
                        }

                        // After the first non-ignored error the callback unsubscribes itself, so
                        // this error is still written below but later messages no longer reach the
                        // file or this handler.
                        Application.logMessageReceived -= logCallback;
                    }
                    else
                    {
                        // Ignored errors get a toast of the default length and are still written
                        // to the file.
                        setToastMessage(logString);
                    }

                    logFile.WriteLine(string.Empty);
                    logFile.WriteLine("[ERROR]");
                    logFile.WriteLine(logString);
                    logFile.WriteLine(string.Empty);
                    logFile.WriteLine("[Callstack]");
                    logFile.WriteLine(stackTrace);
                    logFile.WriteLine(string.Empty);
                }
                else if (type == LogType.Warning)
                {
                    logFile.WriteLine("[" + System.DateTime.Now.ToLongTimeString() + "] [Warning] " + logString);
                }
                else
                {
                    logFile.WriteLine("[" + System.DateTime.Now.ToLongTimeString() + "] " + logString);
                }

                logFile.Close();
            }
            else
            {
                mRepetitions++;
            }
        }

        private static bool shouldBeIgnored(string errorString)
        {
            for (int i = 0; i < IgnoreErrors.Length; ++i)
            {
                // Case-sensitive substring match; the first hit decides.
                if (errorString.Contains(IgnoreErrors[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private static string getLogFilePath()
        {
            return Util.getFilesFolder() + "/log.txt";
        }
    }
}
