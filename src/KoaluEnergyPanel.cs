using UnityEngine;

/// <summary>
/// A worker's energy on its HUD: the bubble that says its energy is full.
/// </summary>
public class KoaluEnergyPanel : MonoBehaviour
{
	public KoaluUnit koalu;
	public GameObject fullBubble;

	void Update()
	{
		fullBubble.SetActive(koalu.getCurrentEnergy() >= KoaluManager.instance.maxEnergy);
	}
}
