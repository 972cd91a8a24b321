using UnityEngine;

/// <summary>
/// Marks the collider of a building that is tapped to pick it. Its first child is the building's
/// model (Affectable.getModel).
/// </summary>
public class AffectationCollider : MonoBehaviour
{
}
