// Stand-in for Unibill's PurchasableItem (the Unibill billing SDK is not here): one product of the
// store's catalogue, with the texts the store gives in the player's language.
public class PurchasableItem
{
	public string Id { get; private set; }
	public string localizedTitle { get; private set; }
	public string localizedPriceString { get; private set; }

	public PurchasableItem(string id, string localizedTitle, string localizedPriceString) {
		Id = id;
		this.localizedTitle = localizedTitle;
		this.localizedPriceString = localizedPriceString;
	}
}
