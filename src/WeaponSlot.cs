/*
 * At Start, spawns the assigned weapon prefab under this slot and links it to the boat, taking the
 * projectile layer and weapon range layer from the boat's TeamLayerManager.
 */
using UnityEngine;

public class WeaponSlot : MonoBehaviour
{
    public BoatUnit boatUnit;
    public GameObject boatWeapon;

    // Use this for initialization
    void Start()
    {
        if (this.boatWeapon != null)
        {
            GameObject newWeapon = Instantiate(this.boatWeapon, this.transform.position, this.transform.rotation) as GameObject;
            newWeapon.transform.parent = this.transform;
            newWeapon.transform.localScale = Vector3.one;
            // Keeps the prefab's name rather than Unity's "(Clone)" suffix.
            newWeapon.name = this.boatWeapon.name;

            newWeapon.GetComponent<Weapon>().projectileLayer = this.boatUnit.GetComponent<TeamLayerManager>().getProjectileLayer(false);
            newWeapon.GetComponent<Weapon>().boatUnit = this.boatUnit;
            newWeapon.layer = LayerMask.NameToLayer(this.boatUnit.GetComponent<TeamLayerManager>().getWeaponRangeLayer());
        }
    }
}
