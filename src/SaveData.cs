using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Every saved value, kept as a string in one JSON file under persistentDataPath. Each Set and
/// Clear writes the file at once.
/// </summary>
public static class SaveData
{
	[Serializable]
	class Store
	{
		public List<string> keys = new List<string>();
		public List<string> values = new List<string>();
	}

	[Serializable]
	class ListOf<T>
	{
		public List<T> list;
	}

	static Dictionary<string, string> values;
	static string loadedPath;

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "SaveData.json"); } }

	static Dictionary<string, string> Values {
		get {
			// Read again whenever the data folder changes.
			if (loadedPath != FilePath) {
				Import(File.Exists(FilePath) ? File.ReadAllText(FilePath) : null);
			}
			return values;
		}
	}

	public static string GetString(string key, string defaultValue = "")
	{
		string value;
		return Values.TryGetValue(key, out value) ? value : defaultValue;
	}

	public static void SetString(string key, string value)
	{
		Values[key] = value;
		Save();
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		return Values.ContainsKey(key) ? int.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue;
	}

	public static void SetInt(string key, int value)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static float GetFloat(string key, float defaultValue = 0f)
	{
		return Values.ContainsKey(key) ? float.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue;
	}

	public static void SetFloat(string key, float value)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static List<T> GetList<T>(string key, List<T> defaultValue)
	{
		return Values.ContainsKey(key) ? JsonUtility.FromJson<ListOf<T>>(Values[key]).list : defaultValue;
	}

	public static void SetList<T>(string key, List<T> list)
	{
		SetString(key, JsonUtility.ToJson(new ListOf<T> { list = list }));
	}

	public static T GetClass<T>(string key, T defaultValue)
	{
		return Values.ContainsKey(key) ? JsonUtility.FromJson<T>(Values[key]) : defaultValue;
	}

	public static void SetClass<T>(string key, T obj)
	{
		SetString(key, JsonUtility.ToJson(obj));
	}

	public static void Clear()
	{
		Values.Clear();
		Save();
	}

	public static void Save()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, Export());
	}

	/// <summary>
	/// The whole save as one JSON text, as the cloud keeps it.
	/// </summary>
	public static string Export()
	{
		var store = new Store();
		foreach (var pair in Values) {
			store.keys.Add(pair.Key);
			store.values.Add(pair.Value);
		}
		return JsonUtility.ToJson(store);
	}

	/// <summary>
	/// Puts the given JSON text in place of the whole save; null or empty gives an empty save.
	/// Nothing is written until the next Set or Save.
	/// </summary>
	public static void Import(string json)
	{
		var store = string.IsNullOrEmpty(json) ? new Store() : JsonUtility.FromJson<Store>(json);
		values = new Dictionary<string, string>();
		for (int i = 0; i < store.keys.Count; ++i) {
			values[store.keys[i]] = store.values[i];
		}
		loadedPath = FilePath;
	}
}
