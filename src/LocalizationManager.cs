using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Texts of the chosen language, read from StreamingAssets/&lt;language&gt;.txt with one KEY=value a
/// line ("\n" in a value is a line break).
/// </summary>
public class LocalizationManager : SingletonMonoBehaviour<LocalizationManager>
{
	public enum ParticleType { Subjective }

	public static LocalizationManager instance { get { return Instance; } }

	Dictionary<string, string> localizedText = new Dictionary<string, string>();
	bool isReady = false;

	protected override void Init()
	{
		LoadLocalizedText(SaveData.GetString("localizeLang", "localizeEn"));
	}

	public void LoadLocalizedText(string language)
	{
		isReady = false;
		localizedText.Clear();
		foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, language + ".txt"))) {
			int separator = line.IndexOf('=');
			if (separator > 0) {
				localizedText[line.Substring(0, separator)] = line.Substring(separator + 1).Replace("\\n", "\n");
			}
		}
		isReady = true;
	}

	public bool GetIsReady()
	{
		return isReady;
	}

	/// <summary>
	/// A key without a text gives the key itself.
	/// </summary>
	public string GetLocalizedValue(string key)
	{
		string value;
		return localizedText.TryGetValue(key, out value) ? value : key;
	}

	/// <summary>
	/// The value followed by the Korean subject particle: 이 after a final consonant, 가 after a
	/// vowel. With isOnlyParticle the particle alone is given.
	/// </summary>
	public string GetLocalizedValueParticle(string key, ParticleType type, bool isOnlyParticle)
	{
		string value = GetLocalizedValue(key);
		string particle = HasFinalConsonant(value[value.Length - 1]) ? "이" : "가";
		return isOnlyParticle ? particle : value + particle;
	}

	// Hangul syllables run from U+AC00 in blocks of 28; index 0 of a block has no final consonant.
	static bool HasFinalConsonant(char c)
	{
		return c >= '\uAC00' && c <= '\uD7A3' && (c - 0xAC00) % 28 != 0;
	}
}
