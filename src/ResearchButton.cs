/*
 * Drives a research or boat tile, shown either as a 2D research icon with a level slider or as an
 * instantiated 3D boat model on the UI layer. init3DBoat hides the 2D parts and copies the boat
 * prefab's model. It colours the sails for a visited friend or as friendly, swaps renderers to a
 * stencil shader and darkens boats above the harbour level. It then scales and offsets the root by
 * ship type. initResearchDisplay fills the 2D parts and marks level 10 as finished, and
 * showDetails passes the button up the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResearchButton : MonoBehaviour {

	public Research research;
	public GameObject ship3DRoot;
	public Image researchIcon;
	public Image selectedImage;
	public Text researchCurrentLevel;
	public Slider levelResearchSlider;
	public Image levelResearchImage;
	public GameObject levelResearchSliderCut;
	
	public float goldPrice;
	public float manaPrice;
	public int energyPrice;
	public float UIScaleBoats = 1;
	public Shader stencilShader;
	public float stencilId = 1;
	public Color finishedColor;
	public GameObject finishedObject;
	private Material goodMaterial;

	protected void Start () {

	}

	public void init3DBoat(string boatName , int boatIndex, bool interactable = false){
		if (researchIcon != null) {
			researchIcon.gameObject.SetActive (false);
		}
		if (levelResearchSlider != null) {
			levelResearchSlider.gameObject.SetActive (false);
		}
		if (GetComponent<Button>() != null) {
			GetComponent<Button>().interactable = interactable;
		}
		if (selectedImage != null) {
			selectedImage.enabled = false;
		}
		// Enum.Parse throws if boatName is not the name of a ShipType member.
		GameObject ship3Dmodel = BoatsManager.instance.getGameboatByType((Ship.ShipType)System.Enum.Parse(typeof(Ship.ShipType),boatName));
		if(ship3Dmodel != null && ship3DRoot != null) {
			ShipData data = ship3Dmodel.GetComponent<ShipData>();
			GameObject model3d = Instantiate(ship3Dmodel.GetComponent<BoatUnit>().model.gameObject);

			if (SocialManager.instance.isVisitingFriend) {
				// Defaults to a negative index from the player's own faction, so faction 2 gives
				// -3, and a negative index selects the neutral sail colour below.
				int sailIndex = -1 * (Player.instance.userData.factionId+1);
				// A friend in a named alliance other than newPlayersArchipel uses that alliance's
				// picto index and colour instead.
				if(SocialManager.instance.friendAlliance!=null && !string.IsNullOrEmpty(SocialManager.instance.friendAlliance.name) && ! SocialManager.instance.friendAlliance.name.Equals("newPlayersArchipel")){
					sailIndex = SocialManager.instance.friendAlliance.pictoIndex;
				}
				model3d.GetComponentInChildren<BoatModel>().setForceSails(sailIndex<0 ? BoatsManager.instance.NeutralColor:AllianceManager.instance.getAvailableColorByHexCode(SocialManager.instance.friendAlliance.colorHexa) , sailIndex, true);
			}else{
				model3d.GetComponentInChildren<BoatModel>().setSails(TeamLayerManager.Hostility.Friendly);
			}

			BoatModel boatModel = model3d.GetComponentInChildren<BoatModel>();

			if (stencilShader != null) {
				for (int i = 0; i < boatModel.transform.childCount; i++) {
					if (boatModel.transform.GetChild (i).GetComponent<SkinnedMeshRenderer> ()) {
						Transform child = boatModel.transform.GetChild (i);
						Renderer rend = child.GetComponent<Renderer> ();
						// The texture and colour are read before the shader swap and written back
						// after it.
						Texture text = rend.material.mainTexture;
						Color col = rend.material.color;
						rend.material.shader = stencilShader;
						rend.material.SetFloat ("_StencilId", stencilId);
						rend.material.mainTexture = text;
						rend.material.color = col;

						// Boats whose index is above the harbour level are dimmed to 5% of their
						// colour, for example index 4 with harbour level 3.
						if(boatIndex > Player.instance.getBuilding("harbour").level){
							Color c = boatModel.transform.GetChild (i).GetComponent<Renderer> ().material.color;
							boatModel.transform.GetChild (i).GetComponent<Renderer> ().material.color = new Color (c.r*0.05f , c .g*0.05f ,c .b*0.05f , 1 );
						}
					}
				}
			}


			model3d.transform.SetParent(ship3DRoot.transform);
			model3d.transform.localPosition = Vector3.zero;
			model3d.transform.localRotation = Quaternion.identity;
			// The model keeps the prefab model's local scale, while the root takes the prefab's
			// resizable scale times sizeInUI and UIScaleBoats.
			model3d.transform.localScale  = ship3Dmodel.GetComponent<BoatUnit>().model.transform.localScale;
			
			changeLayersRecursively(model3d.transform , "UI");
			
			Vector3 oldScale = ship3Dmodel.GetComponent<BoatUnit>().resizable.transform.localScale;
			ship3DRoot.transform.localScale  = oldScale * data.sizeInUI * UIScaleBoats;

			if (data.ship.type == Ship.ShipType.flamer ) {
				ship3DRoot.transform.Rotate(Vector3.right*10,Space.Self);
			}else if( data.ship.type == Ship.ShipType.sniper ||  data.ship.type == Ship.ShipType.lazer){
				ship3DRoot.transform.localPosition -= Vector3.right*10;
			}else if(data.ship.type == Ship.ShipType.support){
				ship3DRoot.transform.localPosition -= Vector3.up*10;
			}else if(data.ship.type == Ship.ShipType.artillerie || data.ship.type == Ship.ShipType.gunner){
				// Artillery and gunner boats loop their move animation instead of being offset.
				ship3DRoot.GetComponentInChildren<AnimationManager>().playLoop("move"); 
			}
		}
	}

	public void initResearchDisplay(Research res){
		research = res;
		selectedImage.enabled = false;
		researchIcon.sprite = GUIContentManager.instance.getResearchSprite (res.id);
		researchCurrentLevel.text = res.researchLevel.ToString ();
		levelResearchSlider.value = res.researchLevel;
		// Level 10 counts as finished: the number is cleared, and the finished marker and colour
		// are shown.
		if (res.researchLevel == 10) {
			researchCurrentLevel.text = string.Empty;
			finishedObject.SetActive (true);
			levelResearchImage.color = finishedColor;
			levelResearchSliderCut.SetActive (false);
		}
	}

	public void showDetails(){
		// Any ancestor component that has a showResearchDetails method receives this button.
		SendMessageUpwards ("showResearchDetails", this);
	}

	private void changeLayersRecursively(Transform t , string layer){
		for (int i = 0; i < t.childCount; i++) {
			// Only descendants are changed, and the transform passed in keeps its own layer.
			// Children named Shadow, Light or Wave are deactivated after their subtree is
			// relabelled.
			t.GetChild(i).gameObject.layer = LayerMask.NameToLayer(layer);
			if(t.GetChild(i).childCount>0){
				changeLayersRecursively(t.GetChild(i) ,layer);
			}
			
			if(t.GetChild(i).name.Equals("Shadow") || t.GetChild(i).name.Equals("Light") || t.GetChild(i).name.Equals("Wave")){
				t.GetChild(i).gameObject.SetActive(false);
			}
		}
	}
}
