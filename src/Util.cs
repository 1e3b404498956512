using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

namespace Planetbase
{
	public static class Util
	{
        public const string HighlightPrefix1 = "<b><color=\"";
        public const string HighlightPrefix2 = "\">";
        public const string HighlightSuffix = "</color></b>";
        public static readonly int HighlightStride = HighlightPrefix1.Length + HighlightPrefix2.Length + HighlightSuffix.Length + 7;

        public static readonly char[] Separators = new char[] { ' ', '(', ')', '<', '>', ',', ':', '.', '\n', '\t', '\r' };

        #region System.Random

        public static float range(this System.Random random, float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        #endregion

        #region Texture

        public static string getFilesFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Planetbase";
        }

        public static void initTexture(Texture2D texture, Color32 color)
        {
            Color32[] pixels = new Color32[texture.width * texture.height];
            for (int i = 0; i < pixels.Length; ++i)
            {
                pixels[i] = color;
            }

            texture.SetPixels32(pixels);
        }

        public static Texture2D createRescaled(Texture2D texture, int width, int height)
        {
            Texture2D copy = UnityEngine.Object.Instantiate<Texture2D>(texture);
            copy.name = "Rescaled " + texture.name;

            rescaleTexture(copy, width, height);

            return copy;
        }

        public static void rescaleTexture(Texture2D texture, int width, int height)
        {
            Color[] pixels = new Color[width * height];

            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; ++y)
                {
                    pixels[y * width + x] = texture.GetPixelBilinear((float)x / width, (float)y / height);
                }
            }

            texture.Resize(width, height);
            texture.SetPixels(pixels);
            texture.Apply();
        }

        public static Texture2D modifyHsl(Texture2D texture, Vector3 hslTransform)
        {
            Texture2D newTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, true);

            Color32[] pixels = texture.GetPixels32();
            for (int i = 0; i < pixels.Length; ++i)
            {
                pixels[i] = modifyHsl(pixels[i], hslTransform);
            }

            newTexture.SetPixels32(pixels);
            newTexture.Apply();

            return newTexture;
        }

        public static Texture2D tint(Texture2D texture, Color color)
        {
            Texture2D newTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, true);

            Color32[] pixels = texture.GetPixels32();
            for (int i = 0; i < pixels.Length; ++i)
            {
                pixels[i] = (Color)pixels[i] * color;
            }

            newTexture.SetPixels32(pixels);
            newTexture.Apply();

            return newTexture;
        }

        public static Color modifyHsl(Color color, Vector3 hslTransform)
        {
            Vector3 hsl = ColorUtil.rgbToHsl(color);
            hsl += hslTransform;
            hsl = new Vector3(hsl.x % 1.0f, Mathf.Clamp01(hsl.y), Mathf.Clamp01(hsl.z));
            Color result = ColorUtil.hslToRgb(hsl);
            result.a = color.a;

            return result;
        }

        public static Texture2D stretchToAspect(Texture2D texture, float aspect)
        {
            int newWidth = Mathf.RoundToInt(texture.width * aspect);
            Texture2D newTexture = new Texture2D(newWidth, texture.height, TextureFormat.ARGB32, false, true);
            newTexture.name = "Stretched to " + newWidth + " " + texture.name;
            newTexture.wrapMode = TextureWrapMode.Clamp;

            Color32[] pixels = texture.GetPixels32();
            Color32[] newPixels = newTexture.GetPixels32();

            int halfWidth = texture.width / 2;
            int height = texture.height;
            int oldWidth = texture.width;

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < halfWidth; ++x)
                {
                    newPixels[y * newWidth + x] = pixels[y * oldWidth + x];
                }
            }

            int newHalfWidth = newWidth - halfWidth;

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < halfWidth; ++x)
                {
                    newPixels[y * newWidth + x + newHalfWidth] = pixels[y * oldWidth + x + halfWidth];
                }
            }

            for (int y = 0; y < height; ++y)
            {
                for (int x = halfWidth; x < newWidth - halfWidth; ++x)
                {
                    newPixels[y * newWidth + x] = pixels[y * oldWidth + halfWidth];
                }
            }

            newTexture.SetPixels32(newPixels);
            newTexture.Apply();

            return newTexture;
        }

        public static Texture2D stretchToAspectVertical(Texture2D texture, float aspect)
        {
            int newHeight = Mathf.RoundToInt(texture.height * aspect);
            Texture2D newTexture = new Texture2D(texture.width, newHeight, TextureFormat.ARGB32, false, true);
            newTexture.wrapMode = TextureWrapMode.Clamp;
            newTexture.name = "Stretched " + texture.name;

            Color32[] pixels = texture.GetPixels32();
            Color32[] newPixels = newTexture.GetPixels32();

            int halfHeight = texture.height / 2;
            int width = texture.width;

            for (int y = 0; y < halfHeight; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    newPixels[y * width + x] = pixels[y * width + x];
                }
            }

            int newHalfHeight = newHeight - halfHeight;

            for (int y = 0; y < halfHeight; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    newPixels[y * width + x + newHalfHeight * width] = pixels[y * width + x + halfHeight * width];
                }
            }

            for (int y = halfHeight; y < newHeight - halfHeight; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    newPixels[y * width + x] = pixels[halfHeight * width + x];
                }
            }

            newTexture.SetPixels32(newPixels);
            newTexture.Apply();

            return newTexture;
        }

        public static Texture2D blendImages(Texture2D baseTexture, Texture2D overlayTexture)
        {
            int width = baseTexture.width;
            int height = baseTexture.height;

            TextureFormat textureFormat = TextureFormat.ARGB32;

            Texture2D texture = new Texture2D(baseTexture.width, baseTexture.height, textureFormat, false, true);
            texture.filterMode = FilterMode.Bilinear;
            texture.name = "Blend " + baseTexture.name + " and " + overlayTexture;

            Color32[] pixels = texture.GetPixels32();
            Color32[] basePixels = baseTexture.GetPixels32();
            Color32[] overlayPixels = overlayTexture.GetPixels32();

            if ( width != overlayTexture.width)
            {
                Debug.LogWarning("Images are not the same dimensions on icon " + overlayTexture.name + ": " + baseTexture.width + "x" + baseTexture.height + " vs " + overlayTexture.width + "x" + overlayTexture.height);
            }

            int upscale = Mathf.Max(1, overlayTexture.width / baseTexture.width);

            if (overlayTexture.width < width || overlayTexture.height < (height - 1) * upscale + 1)
            {
                overlayPixels = new Color32[width * height];
                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        overlayPixels[y * width + x] = overlayTexture.GetPixelBilinear((float)x / width, (float)y / height);
                    }
                }
                upscale = 1;
            }

            for (int row = 0; row < height; ++row)
            {
                for (int col = 0; col < width; ++col)
                {
                    int basePixelIndex = row * width + col;

                    Color32 baseColor = basePixels[basePixelIndex];
                    Color32 overlayColor = overlayPixels[(row * upscale * width + col) * upscale];
                    Color32 newColor = new Color32();
                    byte a = overlayColor.a;
                    if (a > 0)
                    {
                        newColor = Color32.Lerp(baseColor, overlayColor, a / 255.0f);
                        newColor.a = baseColor.a;
                    }
                    else
                    {
                        newColor = baseColor;
                    }

                    pixels[basePixelIndex] = newColor;
                }

                texture.SetPixels32(pixels);
                texture.Apply();
            }

            return texture;
        }

        public static Texture2D applyColor(Texture2D baseTexture)
        {
            return applyColor(baseTexture, GuiStyles.UiColorMain);
        }

        public static Texture2D applyColor(Texture2D baseTexture, Color32 color)
        {
            Texture2D texture = new Texture2D(baseTexture.width, baseTexture.height, TextureFormat.ARGB32, false, true);
            texture.filterMode = FilterMode.Bilinear;
            texture.name = "Colored " + baseTexture.name; 

            Color32[] pixels = texture.GetPixels32();
            Color32[] basePixels = baseTexture.GetPixels32();
            Color32 black = new Color32(0, 0, 0, 0);

            for (int i = 0; i < basePixels.Length; ++i)
            {
                pixels[i] = Color32.Lerp(black, color, basePixels[i].r / 255.0f);
                pixels[i].a = basePixels[i].a;
            }

            texture.SetPixels32(pixels);
            texture.Apply();

            return texture;
        }

        #endregion

        #region Units

        public static string powerToString(int power)
        {
            return gridResourceToString(power) + " KW";
        }

        public static string gridResourceToString(int amount)
        {
            if (amount >= 10000)
            {
                int amountInKw = amount / 1000;
                return amountInKw.ToString();
            }
            else if (amount % 1000 == 0)
            {
                int amountInKw = amount / 1000;
                return amountInKw.ToString();
            }
            else if (amount % 100 == 0)
            {
                float amountInKw = amount * 0.001f;
                return amountInKw.ToString("0.0");
            }

            float amountInKw2 = amount * 0.001f;
            return amountInKw2.ToString("0.00");
        }

        #endregion

        #region GUI

        public static bool isMouseOnRect(Rect rect)
        {
            return rect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        }

        #endregion

        #region Game-specific

        public static GameObject createLine(Vector3 pos0, Vector3 pos1, GameObject parent, float size = 0.5f, Material material = null)
        {
            // Create a new 'plain' GameObject, as we only need the LineRenderer component
            GameObject connectionLineObject = new GameObject();
            if (parent != null)
            {
                connectionLineObject.transform.parent = parent.transform;
            }
            connectionLineObject.layer = Constants.LayerIgnoreRaycasts;
            LineRenderer lineRenderer = connectionLineObject.AddComponent<LineRenderer>();

            lineRenderer.SetWidth(size, size);
            lineRenderer.SetVertexCount(5);
            lineRenderer.SetPosition(0, pos0);
            lineRenderer.SetPosition(1, Vector3.Lerp(pos0, pos1, 0.25f));
            lineRenderer.SetPosition(2, Vector3.Lerp(pos0, pos1, 0.5f));
            lineRenderer.SetPosition(3, Vector3.Lerp(pos0, pos1, 0.75f));
            lineRenderer.SetPosition(4, pos1);

            lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            lineRenderer.receiveShadows = false;

            if (material == null)
            {
                lineRenderer.material = ResourceList.getInstance().Materials.LinkLines;
                MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
                materialPropertyBlock.SetColor(ShaderProperty.MainColor, GuiStyles.UiColorSelection);
                lineRenderer.SetPropertyBlock(materialPropertyBlock);
            }
            else
            {
                lineRenderer.material = material;
            }

            lineRenderer.name = "SelectionLine";
            lineRenderer.useWorldSpace = true;

            return connectionLineObject;
        }

        public static byte[] captureScreenshot(int height)
        {
            Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            rescaleTexture(texture, height * Screen.width / Screen.height, height);
            texture.Apply();

            byte[] jpg = texture.EncodeToJPG(90);

            UnityEngine.Object.Destroy(texture);

            return jpg;
        }

        public static string highlightWord(string message, string word, string colorHex, int start = 0)
        {
            int index = message.IndexOf(word, start, StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                // Is match the start of a word?
                if (index == 0 || Array.IndexOf(Separators, message[index - 1]) != -1)
                {
                    int end = message.IndexOfAny(Separators, index + word.Length);
                    if (end == -1)
                    {
                        end = message.Length;
                    }

                    message = highlightText(message, index, end, colorHex);
                }
            }

            return message;
        }

        public static bool smartHighlight(ref string text, string[] textTokens, string word)
        {
            string[] wordTokens = word.Split(Separators);

            List<string> originalSubtexts = new List<string>();

            for (int i = 0; i < textTokens.Length; ++i)
            {
                bool success = true;
                string originalSubtext = string.Empty;
                for (int j = 0; j < wordTokens.Length; ++j)
                {
                    if (i + j >= textTokens.Length)
                    {
                        success = false;
                        break;
                    }

                    string textToken = textTokens[i + j];
                    if (!matchingWords(textToken, wordTokens[j]))
                    {
                        success = false;
                        break;
                    }

                    originalSubtext += textToken + " ";
                }

                if (success)
                {
                    originalSubtexts.Add(originalSubtext.Trim());
                }
            }

            int startIndex = 0;

            for (int i = 0; i < originalSubtexts.Count; ++i)
            {
                string match = originalSubtexts[i];
                int matchIndex = findMatch(text, match, startIndex);
                if (matchIndex >= 0)
                {
                    int endIndex = matchIndex + match.Length;
                    text = highlightText(text, matchIndex, endIndex);
                    startIndex = endIndex + 1 + HighlightStride;
                }
                else
                {
                    Debug.LogWarning("Could not find match: '" + originalSubtexts[i] + "'");
                }
            }

            return originalSubtexts.Count > 0;
        }

        private static int findMatch(string text, string match, int startIndex)
        {
            int end = -1;

            for (int i = 0; i < Separators.Length; ++i)
            {
                int separatorMatch = text.IndexOf(match + Separators[i], startIndex);
                if (separatorMatch != -1)
                {
                    if (end == -1 || separatorMatch < end)
                    {
                        end = separatorMatch;
                    }
                }
            }

            if (end == -1)
            {
                end = text.IndexOf(match, startIndex);
            }

            return end;
        }

        public static bool matchingWords(string word1, string word2)
        {
            if (Mathf.Abs(word1.Length - word2.Length) > 2)
            {
                return false;
            }

            if (String.Compare(word1, 0, word2, 0, 3, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            if (word1.Equals(word2, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                string[] endings = StringList.getPluralEndings();
                int endingCount = endings.Length;

                for (int endingIndex = 0; endingIndex < endingCount; ++endingIndex)
                {
                    string ending = endings[endingIndex];

                    if (word1.EndsWith(ending))
                    {
                        string shortWord1 = word1.Substring(0, word1.Length - ending.Length);
                        if (shortWord1.Equals(word2, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }

                    if (word2.EndsWith(ending))
                    {
                        string shortWord2 = word2.Substring(0, word2.Length - ending.Length);
                        if (word1.Equals(shortWord2, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static string camelCaseToLowercase(string camelCase)
        {
            StringBuilder result = new StringBuilder();
            bool firstCharacter = true;

            foreach (char character in camelCase)
            {
                if (!firstCharacter && character != char.ToLower(character))
                {
                    result.Append('_');
                }

                result.Append(char.ToLower(character));

                firstCharacter = false;
            }
            return result.ToString();
        }

        public static string highlightText(string text, string subtext, string colorHex)
        {
            return text.Replace(subtext, HighlightPrefix1 + colorHex + HighlightPrefix2 + subtext + HighlightSuffix);
        }

        public static string highlightText(string text, int startIndex, int endIndex, string colorHex)
        {
            int length = endIndex - startIndex;
            return text.Substring(0, startIndex) + HighlightPrefix1 + colorHex + HighlightPrefix2 + text.Substring(startIndex, length) + HighlightSuffix + text.Substring(endIndex);
        }

        public static string highlightText(string text, string subtext)
        {
            return highlightText(text, subtext, GuiStyles.UiColorMainHex);
        }

        public static string highlightText(string text, int startIndex, int endIndex)
        {
            return highlightText(text, startIndex, endIndex, GuiStyles.UiColorMainHex);
        }

        public static string colorToHex(Color32 c)
        {
            return string.Format("#{0}{1}{2}", c.r.ToString("X2"), c.g.ToString("X2"), c.b.ToString("X2"));
        }

        public static string getLocationString(int latitude, int longitude)
        {
            string latitudeString = (latitude >= 0 ? StringList.get("north") : StringList.get("south")) + ' ' + Mathf.Abs(latitude) + StringList.get("degrees");
            string longitudeString = (longitude >= 0 ? StringList.get("east") : StringList.get("west")) + ' ' + Mathf.Abs(longitude) + StringList.get("degrees");

            return latitudeString + ' ' + longitudeString;
        }

        public static string getTempSavePath(string path)
        {
            string directory = Path.GetDirectoryName(path);
            return directory + "/temp.sav";
        }

        public static string buildHighlighted(string text)
        {
            return Util.HighlightPrefix1 + GuiStyles.UiColorMainHex + Util.HighlightPrefix2 + text + Util.HighlightSuffix;
        }

        public static long getMemoryUsage()
        {
            return GC.GetTotalMemory(true);
        }

        public static string getEnumValuesString<T>()
        {
            return getEnumValuesString(typeof(T));
        }

        public static string getEnumValuesString(System.Type type)
        {
            string[] names = Enum.GetNames(type);
            string enumNames = string.Empty;
            for (int i = 0; i < names.Length - 1; ++i)
            {
                enumNames += names[i] + ", ";
            }
            if (names.Length > 0)
            {
                enumNames += names[names.Length - 1];
            }

            return enumNames;
        }

        public static string getBuildDateString()
        {
#if !UNITY_WEBPLAYER
            try
            {
                DateTime buildDate = getBuildDate();
                return buildDate.ToString("HH:mm - dd MMM yyyy");
            }
            catch(Exception)
            {
                return "Unknown";
            }
#else
            return "Web";
#endif
        }

        public static DateTime getBuildDate()
        {
#if !UNITY_WEBPLAYER
            return getLinkerTime(Assembly.GetExecutingAssembly());
#else
            return new DateTime();
#endif

        }

        public static DateTime getLinkerTime(Assembly assembly)
        {
#if !UNITY_WEBPLAYER
            var target = assembly.Location;

            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;
            var buffer = new byte[2048];
            Stream stream = null;

            try
            {
                stream = new FileStream(target, FileMode.Open, FileAccess.Read);
                stream.Read(buffer, 0, 2048);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            int peHeaderPosition = BitConverter.ToInt32(buffer, c_PeHeaderOffset);
            int secondsSince1970 = BitConverter.ToInt32(buffer, peHeaderPosition + c_LinkerTimestampOffset);
            DateTime linkerTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            linkerTime = linkerTime.AddSeconds(secondsSince1970);
            return linkerTime;
#else
            return new DateTime();
#endif
        }

        #endregion
    }
}
