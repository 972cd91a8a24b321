using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple localization component. Attaching it to a text will make it possible to reference the string using
/// its key rather than the actual value.
/// </summary>

[AddComponentMenu("GUI/LocalizeText46")]
public class LocalizeText46 : MonoBehaviour
{
	/// <summary>
	/// Localization key. If left blank, the text's initial value will be used instead.
	/// </summary>
	
	public string key;


	 string mLanguage;

	/// <summary>
	/// Translates again only on a language change. On the first call a blank key takes the Text's
	/// authored value, and a key that stays empty yields empty text.
	/// </summary>
	void OnLocalize (GameLocalization loc)
	{
		if (mLanguage != loc.currentLanguage)
		{
			Text w = GetComponent<Text>();


			// If this is the first call, set the key
			if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && w != null) key = w.text;

			// Get the translation for the key and set the value
			string val = string.IsNullOrEmpty(key) ? string.Empty : loc.Get(key);
			if (w != null) w.text = val;


			mLanguage = loc.currentLanguage;
		}
	}


	void OnEnable ()
	{ if (GameLocalization.instance != null) OnLocalize(GameLocalization.instance); }
}
