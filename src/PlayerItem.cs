/// <summary>
/// An item of the player's inventory bought in the shop ("koaluitem1" are the cans), with how
/// many he holds: the island document's "items" (item id to quantity).
/// </summary>
public class PlayerItem
{
	public string id;
	public float quantity;

	public PlayerItem(string id, float quantity)
	{
		this.id = id;
		this.quantity = quantity;
	}
}
