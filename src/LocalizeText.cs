using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple localization component. Attaching it to a widget will make it possible to reference the string using
/// its key rather than the actual value. The key value is determined by the widget's name.
/// </summary>

[AddComponentMenu("GUI/LocalizeText")]
public class LocalizeText : MonoBehaviour
{
	/// <summary>
	/// Localization key. If left blank, widget's name will be used instead.
	/// </summary>
	
	public string key;


	string mLanguage;

	/// <summary>
	/// Translates again only when the language differs from the last one applied. On the first call
	/// a blank key is taken from the label's text, so the authored text acts as the key.
	/// </summary>
	void OnLocalize (GameLocalization loc)
	{
		if (mLanguage != loc.currentLanguage)
		{
			UIWidget w = GetComponent<UIWidget>();
			UILabel lbl = w as UILabel;


			// If this is the first call, set the key
			if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;

			// Get the translation for the key and set the value
			string val = string.IsNullOrEmpty(key) ? loc.Get(w.name) : loc.Get(key);
			if (lbl != null) lbl.text = val;

			mLanguage = loc.currentLanguage;
		}
	}


	void OnEnable ()
	{ if (GameLocalization.instance != null) OnLocalize(GameLocalization.instance); }
}
