// Stand-in for Facebook.MiniJSON, the JSON helper of the Facebook SDK (not here): src only names
// its namespace.
namespace Facebook.MiniJSON
{
	public static class Json
	{
	}
}
