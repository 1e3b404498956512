/*
 * Builds and reads XML save documents through one shared static document, so only one save or load
 * can be in progress at a time. Saving runs beginSave, which creates the root node with a version
 * attribute, then createNode and the serialize helpers to add elements, then endSave, which writes
 * the file and drops the document. Loading runs beginLoad, which opens a file or a Resources text
 * asset and resets the set of seen ids, then the deserialize helpers, which read values back from
 * the attributes the serializers wrote, then endLoad. getMetadata, getScreenshot and
 * getVersionNumber stream a file with their own XmlReader and do not touch the shared state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Planetbase
{
	public static class Serialization
	{

		//######################## PRIVATE ########################
		private static string mPath;
		private static XmlDocument mDocument;
		private static XmlNode mRootNode;
		/// <summary>
		/// Only non-null between beginLoad and endLoad, which is where deserializeId has to be
		/// called.
		/// </summary>
		private static HashSet<int> mIds = null;

		//######################## PUBLIC ########################

		//### SAVE ###
		public static XmlNode beginSave(string path, string rootNodeName)
		{
			Debug.Log("Serializing: " + path);
			// Only a warning; the previous document is replaced and anything not yet saved in it
			// is lost.
			if (mDocument != null)
			{
				Debug.LogWarning("Serialization XmlDocument is not null");
			}

			mDocument = new XmlDocument();
			mPath = path;
			// Passing the document as the parent makes this element the document's root.
			mRootNode = createNode(mDocument, rootNodeName);
			XmlAttribute attributeVersion = mDocument.CreateAttribute("version");
			// SaveData treats only versions 8 to 11 as valid, so this number has to stay inside
			// that range.
			attributeVersion.Value = 11.ToString();
			mRootNode.Attributes.Append(attributeVersion);

			return mRootNode;
		}

		/// <summary>
		/// Needs a prior beginSave; it creates the save folder if it is missing before writing.
		/// </summary>
		public static void endSave()
		{
			// Make sure save directory exists
			Directory.CreateDirectory(Path.GetDirectoryName(mPath));
		
			mDocument.Save(mPath);

			mDocument = null;
			mPath = null;
		}

		//### LOAD ###
		public static XmlNode beginLoad(string path)
		{
			if (File.Exists(path))
			{
				// Open
				mPath = path;
				mIds = new HashSet<int>();
				mDocument = new XmlDocument();
				// With no resolver, external resources such as DTDs are not fetched while loading.
				mDocument.XmlResolver = null;
				mDocument.Load(path);

				return mDocument.DocumentElement;
			}
			else
			{
				// Try to use as an asset text file
				TextAsset asset = Resources.Load(path.Replace(".xml", string.Empty)) as TextAsset;
				// For the asset fallback, ".xml" is stripped because Resources.Load takes paths
				// without an extension.
				if (asset != null)
				{
					mPath = path;
					mIds = new HashSet<int>();
					mDocument = new XmlDocument();
					mDocument.LoadXml(asset.text);

					return mDocument.DocumentElement;
				}
			}

			// Null when neither a file nor an asset exists at the path.
			return null;
		}

		public static void endLoad()
		{
			mPath = null;
			mIds = null;
			mDocument = null;
			mRootNode = null;
		}
		
		public static void saveScreenshot()
		{
			// Attach as compressed jpg image
			byte[] bytes = Util.captureScreenshot(135);

			// Uses mRootNode, so this must run after beginSave and before endSave.
			XmlNode screenshotNode = createNode(mRootNode, "screenshot");
			// Stored as base64 text inside a CDATA section; getScreenshot decodes it the same way.
			string base64Text = Convert.ToBase64String(bytes);
			XmlCDataSection cdata = mDocument.CreateCDataSection(base64Text);
			screenshotNode.AppendChild(cdata);
		}

		/// <summary>
		/// The reader only moves forward, so the planet, colony and challenge-manager sections are
		/// looked up in the order they are expected in the file.
		/// </summary>
		public static bool getMetadata(string xmlPath, out string baseName, out int planetIndex, out string challengeId)
		{
			// Use this method to retrieve metadata without loading all XML nodes, as a more optimal approach for just displaying save names
			baseName = "Unknown";
			planetIndex = 0;
			challengeId = null;
			XmlReader reader = null;
			try
			{
				PerformanceTimer timer = new PerformanceTimer();
				timer.start();
				reader = XmlReader.Create(xmlPath);

				// Read planet index
				reader.ReadToFollowing("planet");
				reader.ReadToDescendant("planet-index");
				// A missing element or attribute makes int.Parse throw, which ends the method with
				// false.
				planetIndex = int.Parse(reader.GetAttribute("value"));

				// Read colony name
				reader.ReadToFollowing("colony");
				reader.ReadToDescendant("name");
				// "Unnamed" replaces "Unknown" once a colony section is reached, and stays if that
				// section has no name element.
				baseName = "Unnamed";
				// ReadToDescendant can stop on some other node, so the element name is checked
				// before reading its attribute.
				if (reader.Name == "name")
				{
					baseName = reader.GetAttribute("value");
				}

				reader.ReadToFollowing("challenge-manager");
				reader.ReadToDescendant("challenge-id");
				if (reader.Name == "challenge-id")
				{
					challengeId = reader.GetAttribute("value");
				}

				// Close again to catch any potential error
				reader.Close();
			}
			catch (Exception e)
			{
				if (reader != null)
				{
					reader.Close();
				}
				Debug.LogWarning(e.Message);
				// On failure the out values keep whatever was assigned before the exception, such
				// as the "Unknown" base name.
				return false;
			}

			return true;
		}
		
		public static void getScreenshot(string xmlPath, out Texture2D screenshot)
		{
			// Use this method to retrieve screenshot without loading all XML nodes, as a more optimal approach for just displaying save names
			screenshot = null;
			XmlReader reader = null;
			try
			{
				PerformanceTimer timer = new PerformanceTimer();
				timer.start();
				reader = XmlReader.Create(xmlPath);
				reader.ReadToFollowing("screenshot");
				screenshot = null;
				if (reader.Name == "screenshot")
				{
					reader.MoveToContent();
					// After positioning on the screenshot element, one Read moves into its child
					// node, whose Value is the base64 text.
					reader.Read();
					if (reader.Value != null)
					{
						// The 1x1 size is only a starting point; LoadImage resizes the texture to
						// the decoded image.
						screenshot = new Texture2D(1, 1, TextureFormat.RGB24, false, true);
						screenshot.LoadImage(Convert.FromBase64String(reader.Value));
					}
				}

				// Close again to catch any potential error
				reader.Close();
			}
			catch (Exception e)
			{
				if (reader != null)
				{
					reader.Close();
				}
				Debug.LogWarning("Could not load screenshot: " + e.Message);
			}
		}

		public static int getVersionNumber(string path)
		{
			int version = -1;
			try
			{
				XmlReader reader = XmlReader.Create(path);
				// Only the very first node is inspected; if it is not an element, the version
				// stays -1.
				if (reader.Read() && reader.NodeType == XmlNodeType.Element)
				{
					string attribute = reader.GetAttribute("version");
					if (attribute != null)
					{
						version = int.Parse(attribute);
					}
				}
				reader.Close();
			}
			catch (Exception ex)
			{
				Debug.LogWarning("Error getting version number: " + path + " - " + ex.Message);
			}

			// -1 when there is no version attribute, the file cannot be read, or the attribute
			// cannot be parsed.
			return version;
		}



		public static XmlNode createNode(XmlNode parentNode, string name, string typeName = null)
		{
			// Requires an active document from beginSave; the optional type name becomes a "type"
			// attribute.
			XmlElement element = mDocument.CreateElement(name);
			if (typeName != null)
			{
				XmlAttribute attribute = mDocument.CreateAttribute("type");
				attribute.Value = typeName;
				element.Attributes.Append(attribute);
			}

			parentNode.AppendChild(element);

			return element;
		}




		public static void serializeString(XmlNode parent, string name, string value)
		{
			// Every scalar is stored as an element with a single "value" attribute, which is why
			// the deserializers read Attributes[0].
			XmlAttribute attribute = mDocument.CreateAttribute("value");
			attribute.Value = value;

			XmlElement element = mDocument.CreateElement(name);
			element.Attributes.Append(attribute);
			parent.AppendChild(element);

		}
		
		public static void serializeFloat(XmlNode parent, string name, float value)
		{
			// ToString here and float.Parse in deserializeFloat both use the current culture's
			// number format.
			serializeString(parent, name, value.ToString());
		}	
		
		public static void serializeDouble(XmlNode parent, string name, double value)
		{
			serializeString(parent, name, value.ToString());
		}	
		
		public static void serializeInt(XmlNode parent, string name, int value)
		{
			serializeString(parent, name, value.ToString());
		}

		public static void serializeList<T>(XmlNode parent, string name, List<T> list)
		{
			string value = string.Empty;
			// Joins the items with single spaces: [3, 7, 9] becomes "3 7 9" and an empty list
			// becomes an empty string. Items whose text contains a space would not split back
			// correctly.
			for (int index = 0; index < list.Count - 1; ++index)
			{
				value += list[index] + " ";
			}
			if (list.Count > 0)
			{
				value += list[list.Count - 1];
			}
			serializeString(parent, name, value);
		}

		public static void serializeBool(XmlNode parent, string name, bool value)
		{
			serializeString(parent, name, value.ToString());
		}

		public static void serializeVector3(XmlNode parent, string name, Vector3 v)
		{
			XmlAttribute attributeX = mDocument.CreateAttribute("x");
			attributeX.Value = v.x.ToString();

			XmlAttribute attributeY = mDocument.CreateAttribute("y");
			attributeY.Value = v.y.ToString();

			XmlAttribute attributeZ = mDocument.CreateAttribute("z");
			attributeZ.Value = v.z.ToString();

			XmlElement element = mDocument.CreateElement(name);
			// The attributes are appended as x, y, z, and deserializeVector3 reads them back by
			// index 0, 1, 2.
			element.Attributes.Append(attributeX);
			element.Attributes.Append(attributeY);
			element.Attributes.Append(attributeZ);
			parent.AppendChild(element);
		}

		/// <summary>
		/// Rebuilt with Quaternion.Euler, which gives the same rotation even though the stored
		/// angles may differ from the originals.
		/// </summary>
		public static void serializeQuaternion(XmlNode parent, string name, Quaternion q)
		{
			// Euler form is more compact
			serializeVector3(parent, name, q.eulerAngles);
		}

		public static void serializeSelectable(XmlNode parent, string name, Selectable selectable)
		{
			XmlAttribute attributeId = mDocument.CreateAttribute("id");
			attributeId.Value = selectable.getId().ToString();

			// Add the type name to indicate which selectable this is
			XmlAttribute attributeTypeName = mDocument.CreateAttribute("type-name");
			// Holds the short class name without its namespace; deserializeSelectable adds
			// "Planetbase." back.
			attributeTypeName.Value = selectable.GetType().Name;

			XmlElement element = mDocument.CreateElement(name);
			element.Attributes.Append(attributeId);
			element.Attributes.Append(attributeTypeName);
			parent.AppendChild(element);
		}

		public static void serializeEnum<T>(XmlNode parent, string name, T value)
		{
			serializeString(parent, name, value.ToString());
		}












		public static string deserializeType(XmlNode node)
		{
			// Reads the first attribute, which is the "type" attribute on nodes created by
			// createNode with a type name, since that is the only attribute it adds.
			return node.Attributes[0].Value;
		}

		public static Vector3 deserializeVector3(XmlNode node)
		{
			if (node != null)
			{
				// A null node gives Vector3.zero with a warning instead of throwing.
				return new Vector3(float.Parse(node.Attributes[0].Value), float.Parse(node.Attributes[1].Value), float.Parse(node.Attributes[2].Value));
			}

			Debug.LogWarning("Could not deserialize Vector3");
			return Vector3.zero;
		}

		public static Quaternion deserializeQuaternion(XmlNode node)
		{
			return Quaternion.Euler(deserializeVector3(node)); // Stored in Euler form
		}

		public static float deserializeFloat(XmlNode node)
		{
			if (node != null)
			{
				return float.Parse(node.Attributes[0].Value);
			}

			Debug.LogWarning("Could not deserialize Float");
			return 0.0f;
		}

		public static double deserializeDouble(XmlNode node)
		{
			if (node != null)
			{
				// Parsed as a double, so the full precision of the stored text is kept.
				return double.Parse(node.Attributes[0].Value);
			}

			Debug.LogWarning("Could not deserialize double");
			return 0.0;
		}

		public static int deserializeInt(XmlNode node)
		{
			if (node != null)
			{
				return int.Parse(node.Attributes[0].Value);
			}

			Debug.LogWarning("Could not deserialize int");
			return 0;
		}
		
		public static int deserializeId(XmlNode node)
		{
			// Requires beginLoad, which creates mIds.
			int id = deserializeInt(node);

			// Duplicated ids are a symptom of the save game having been tampered with
			if (mIds.Contains(id))
			{
				Debug.LogError("Duplicate ID in file: " + id + ", savegame has probably been tampered with, or a trainer has been used: " + Path.GetFileName(mPath));
			}
			// A duplicate is only logged; the id is still recorded and returned, and loading
			// continues.
			mIds.Add(id);

			return id;
		}

		public static List<T> deserializeList<T>(XmlNode node)
		{
			string listText = deserializeString(node);
			// An empty string stands for an empty list, so it is not split into one empty element.
			string[] split = listText.Length > 0 ? listText.Split(' ') : new string[0];
			List<T> newList = new List<T>();
			for (int strIndex = 0; strIndex < split.Length; ++strIndex)
			{
				// Each space-separated token is converted to T, so "3 7 9" read as List<int> gives
				// [3, 7, 9].
				newList.Add((T)Convert.ChangeType(split[strIndex], typeof(T)));
			}

			return newList;
		}
		
		/// <summary>
		/// Uses a different layout from deserializeList: one child element per item, named
		/// itemName, with the value in its first attribute; children with other names are skipped.
		/// </summary>
		public static List<int> deserializeIntList(XmlNode node, string itemName)
		{
			List<int> list = new List<int>();
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == itemName)
				{
					list.Add(int.Parse(child.Attributes[0].Value));
				}
			}

			return list;
		}

		public static bool deserializeBool(XmlNode node)
		{
			if (node != null)
			{
				// bool.Parse ignores case, so the "True" and "False" written by serializeBool read
				// back correctly.
				return bool.Parse(node.Attributes[0].Value);
			}

			Debug.LogWarning("Could not deserialize bool");
			return false;
		}

		public static string deserializeString(XmlNode node)
		{
			if (node != null)
			{
				return node.Attributes[0].Value;
			}

			Debug.LogWarning("Could not deserialize string");
			// Returns a placeholder rather than null, so callers get a non-null string even when
			// the node is missing.
			return "UnknownString";
		}

		public static T deserializeEnum<T>(XmlNode node)
		{
			string value = deserializeString(node);
			string[] names = Enum.GetNames(typeof(T));
			// The stored name must match a declared enum name exactly, case included.
			if (Array.IndexOf(names, value) != -1)
			{
				return (T)Enum.Parse(typeof(T), value);
			}

			Debug.LogWarning("Could not find enum: " + value);
			// Unknown names fall back to the enum's first declared name.
			return (T)Enum.Parse(typeof(T), names[0]);
		}

		public static Selectable deserializeSelectable(XmlNode node)
		{
			int id = int.Parse(node.Attributes[0].Value);
			string typeName = node.Attributes[1].Value;

			// serializeSelectable stored the name without its namespace, so it is prefixed here
			// before the type lookup.
			Type type = Type.GetType("Planetbase." + typeName);
			Selectable selectable = null;
			
			// Character, Construction and Ship are matched with IsSubclassOf, which only accepts
			// derived types; ConstructionComponent and Resource must match exactly.
			if (type.IsSubclassOf(typeof(Character)))
			{
				selectable = Character.find(id);
			}
			else if (type.IsSubclassOf(typeof(Construction)))
			{
				selectable = Construction.find(id);
			}
			else if (type == typeof(ConstructionComponent))
			{
				selectable = ConstructionComponent.find(id);
			}
			else if (type == typeof(Resource))
			{
				selectable = Resource.find(id);
			}
			else if (type.IsSubclassOf(typeof(Ship)))
			{
				selectable = Ship.find(id);
			}
			else
			{
				Debug.LogError("Unknown selectable type when deserializing: " + typeName);
			}

			// Both an unknown type and a failed id lookup end up returning null after a log entry.
			if (selectable == null)
			{
				Debug.LogWarning("Error deserializing selectable: " + typeName + ", id: " + id);
			}

			return selectable;
		}
	}
}
