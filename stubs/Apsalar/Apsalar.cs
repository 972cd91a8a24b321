// Stand-in for the Apsalar analytics SDK (not here, no network): events are kept in order, for the
// host or a test to read.
using System.Collections.Generic;

public static class Apsalar
{
	public static readonly List<string> events = new List<string>();

	public static void Event(string name) {
		events.Add(name);
	}
}
