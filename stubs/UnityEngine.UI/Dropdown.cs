// Stand-in for UnityEngine.UI.Dropdown (the Unity engine is not here): it holds its list of options;
// a host or test picks one by calling the script the dropdown would notify.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;

			public OptionData(string text) {
				this.text = text;
			}
		}

		public List<OptionData> options = new List<OptionData>();
	}
}
