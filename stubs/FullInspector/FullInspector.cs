// Stand-in for the FullInspector editor extension (not here): ShipLine imports its namespace and
// calls nothing of it, so the namespace is all there is.
namespace FullInspector
{
	internal static class Namespace
	{
	}
}
