/*
 * Holds the text, image and banner references for one diamond-pack row built by ShopPopup, and
 * buy() passes the row's id to ShopManager to start a purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopLine : MonoBehaviour {


	public void Start () {
	
	}
	

    public string id;

    public Image icon;
    public Text title;
    public Text subTitle;

    public Text price;
    public GameObject topSeller;
    public Text discount;

    public GameObject saleBanner;
    public int position;

	public Image fanion;
	public Image allianceIcon;
	public Text allianceSubtitle;

	/// <summary>
	/// Set by ShopPopup when the row uses the alliance template.
	/// </summary>
	public bool allianceItemActivated;

    public void buy(){
        Debug.Log("Buying item : "+id);
        ShopManager.instance.initiatePurchase(id);
    }

}
