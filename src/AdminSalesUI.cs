using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Admin panel that sets up sales for a player (AdministrationManager.sendCreateSale) and shows
/// the key of the sale the server created.
/// </summary>
public class AdminSalesUI : MonoBehaviour
{
	public Text saleCreatedLabel;
	public string lastSaleKey;

	/// <summary>
	/// The server's answer to createSale, with the key of the new sale.
	/// </summary>
	public void saleCreated(string saleKey)
	{
		lastSaleKey = saleKey;
		saleCreatedLabel.text = "Sale created : " + saleKey;
	}
}
