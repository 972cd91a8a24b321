using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Words a player may not use in a name or in the chat, from Resources/Profanity.txt beside the
/// game's assembly (a word a line). A word counts wherever it appears, whatever the case.
/// </summary>
public class ProfanityFilter : MonoBehaviour
{
	public static ProfanityFilter instance;

	public string[] words = new string[0];

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		string path = Path.Combine(Path.GetDirectoryName(typeof(ProfanityFilter).Assembly.Location), "Resources", "Profanity.txt");
		words = File.ReadAllLines(path).Select(w => w.Trim().ToLower()).Where(w => w.Length > 0).ToArray();
	}

	public bool isProfanityString(string text)
	{
		string lower = text.ToLower();
		return words.Any(w => lower.Contains(w));
	}

	/// <summary>
	/// The text with each word of the list masked by as many stars.
	/// </summary>
	public string getNoProfanityString(string text)
	{
		foreach (string w in words) {
			for (int i = text.ToLower().IndexOf(w, StringComparison.Ordinal); i >= 0; i = text.ToLower().IndexOf(w, i + w.Length, StringComparison.Ordinal)) {
				text = text.Substring(0, i) + new string('*', w.Length) + text.Substring(i + w.Length);
			}
		}
		return text;
	}
}
