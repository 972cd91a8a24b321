using UnityEngine;

/// <summary>
/// One work place of a building (a child of its "Entries" object): the worker standing there and the
/// worker walking to it. Affectable.init gives each entry its building.
/// </summary>
public class Entry : MonoBehaviour
{
	public Affectable affectable;
	// The worker working at this place.
	public KoaluUnit occupiedBy;
	// The worker that has picked this place and is on its way to it.
	public KoaluUnit focusedBy;
}
