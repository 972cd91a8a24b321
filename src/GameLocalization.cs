using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's texts in the current language. They come from a tab-separated file: a header line
/// "KEY", then one language code a column ("EN", "FR"); then a line a key with its text in each
/// language ("\n" in a text is a line break). The file is filePath, or else
/// Resources/Localization.txt beside the Game assembly. changeLanguage sends OnLocalize
/// to every active object (LocalizeText and LocalizeText46 listen to it).
/// </summary>
public class GameLocalization : MonoBehaviour
{
	public static GameLocalization instance;

	public string filePath = string.Empty;

	private Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();
	private string mLanguage = string.Empty;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);

		load(string.IsNullOrEmpty(filePath) ? defaultFilePath() : filePath);
	}

	public string currentLanguage {
		get { return mLanguage; }
	}

	/// <summary>
	/// Shows the game in that language, when the file has it, and tells every active object.
	/// </summary>
	public void changeLanguage(string language)
	{
		if (language == mLanguage || !texts.ContainsKey(language ?? string.Empty)) {
			return;
		}
		mLanguage = language;
		foreach (GameObject go in FindObjectsOfType<GameObject>()) {
			if (go.transform.parent == null) {
				go.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// The key's text in the current language; the key itself when it has none.
	/// </summary>
	public string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) {
			return key;
		}
		Dictionary<string, string> table;
		string text;
		if (texts.TryGetValue(mLanguage, out table) && table.TryGetValue(key, out text) && !string.IsNullOrEmpty(text)) {
			return text;
		}
		return key;
	}

	/// <summary>
	/// Reads the file: the texts it holds replace the current ones. Without a language yet, the
	/// file's first one is taken.
	/// </summary>
	public void load(string path)
	{
		if (!File.Exists(path)) {
			Debug.LogError("No localization file at " + path);
			return;
		}

		string[] lines = File.ReadAllLines(path);
		if (lines.Length == 0) {
			return;
		}

		string[] header = lines[0].Split('\t');
		string[] languages = new string[header.Length - 1];
		Array.Copy(header, 1, languages, 0, languages.Length);
		texts.Clear();
		foreach (string language in languages) {
			texts[language] = new Dictionary<string, string>();
		}

		for (int i = 1; i < lines.Length; i++) {
			string[] fields = lines[i].Split('\t');
			if (fields[0].Length == 0) {
				continue;
			}
			for (int l = 0; l < languages.Length && l + 1 < fields.Length; l++) {
				texts[languages[l]][fields[0]] = fields[l + 1].Replace("\\n", "\n");
			}
		}

		if (!texts.ContainsKey(mLanguage) && languages.Length > 0) {
			mLanguage = languages[0];
		}
	}

	private static string defaultFilePath()
	{
		string dir = Path.GetDirectoryName(typeof(GameLocalization).Assembly.Location);
		return Path.Combine(dir, "Resources", "Localization.txt");
	}
}
