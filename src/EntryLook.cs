using UnityEngine;

/// <summary>
/// Marks the point of a building its workers face while they work (Affectable.workLookDirection).
/// </summary>
public class EntryLook : MonoBehaviour
{
}
