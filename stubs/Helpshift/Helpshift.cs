// Stand-in for the Helpshift player support SDK (not here, no network): it shows nothing; each
// screen asked is recorded in order, for the host or a test to read.
using System.Collections.Generic;

public static class Helpshift
{
	public static readonly List<string> asked = new List<string>();

	public static void showFAQs() {
		asked.Add("FAQs");
	}
}
