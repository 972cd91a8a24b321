using UnityEngine;

/// <summary>
/// A boat's shadow: made from shadowPrefab at Start and kept under the boat (FollowAsChild). Its
/// first child holds the shadow's Image.
/// </summary>
public class ShadowDisplaySlave : MonoBehaviour
{
	public GameObject shadowPrefab;

	private GameObject shadowInst;

	void Start()
	{
		if (shadowPrefab == null)
			return;
		shadowInst = Instantiate(shadowPrefab, transform.position, shadowPrefab.transform.rotation) as GameObject;
		FollowAsChild follow = shadowInst.GetComponent<FollowAsChild>();
		if (follow != null)
			follow.followed = transform;
	}

	void OnDestroy()
	{
		if (shadowInst != null)
			Destroy(shadowInst);
	}

	public GameObject getShadowInst()
	{
		return shadowInst;
	}
}
