/*
 * Small static cache. Strings, ints and XML-serialized objects are stored in PlayerPrefs under a
 * key. Sprites are written as PNG files in a CachedContent folder under the persistent data path.
 * Each save calls PlayerPrefs.Save, so data reaches disk at once.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class CachedContent
{
	/// <summary>
	/// Creates the folder when it is missing, so callers can read and write files under it without
	/// checking first.
	/// </summary>
	public static string path
	{
		get
		{
			String p = Application.persistentDataPath + "/CachedContent/";
			if (!Directory.Exists(p))
			{
				Directory.CreateDirectory(p);
			}
			return p;
		}
	}

	/// <summary>
	/// Checks PlayerPrefs only; sprites are stored as files, so IsSpriteCached covers those.
	/// </summary>
	public static bool IsCached(string keyValue)
	{
		return PlayerPrefs.HasKey(keyValue);
	}
	
	public static bool IsSpriteCached(string key)
	{
		return File.Exists(path + key);
	}

	public static string LoadString(string keyValue)
	{
		return PlayerPrefs.GetString(keyValue);
	}
	
	public static string LoadString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static int LoadInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	/// <summary>
	/// Deserializes the XML that SaveObject wrote; T must be the same type that was used when
	/// saving.
	/// </summary>
	public static T LoadObject<T>(string keyValue)
	{
		var xml = PlayerPrefs.GetString(keyValue);
		
		StringReader reader = new StringReader(xml);
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		return (T)serializer.Deserialize(reader);
	}

	public static Sprite LoadSprite(string key)
	{
		var bytes = File.ReadAllBytes(path + key);
		// The 1x1 texture is a placeholder that LoadImage resizes to the PNG's dimensions. The
		// sprite pivot is the bottom-left corner.
		Texture2D ret = new Texture2D(1, 1);
		ret.LoadImage(bytes);
		return Sprite.Create(ret, new Rect(0f, 0f, ret.width, ret.height), Vector2.zero);
	}

	public static void SaveString(string keyValue, string value)
	{
		PlayerPrefs.SetString(keyValue, value);
		PlayerPrefs.Save(); 
	}
	
	public static void SaveInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save(); 
	}
	
	public static void SaveSprite(string key, Sprite value)
	{
		var tex = value.texture;
		File.WriteAllBytes(path + key, tex.EncodeToPNG());
	}

	public static void SaveObject<T>(string keyValue, T value)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		StringWriter writer = new StringWriter();
		serializer.Serialize(writer, value);
		Debug.Log("Serialization: " + writer.ToString());
		PlayerPrefs.SetString(keyValue, writer.ToString());
		PlayerPrefs.Save(); 
	}
}
