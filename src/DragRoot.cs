using UnityEngine;

/// <summary>
/// The battle's play area, where boats may be dragged: a rectangle on the sea (x, z) centred on
/// this object, boundaries wide on x and deep on z.
/// </summary>
public class DragRoot : MonoBehaviour
{
	public static DragRoot instance;

	public Vector2 boundaries = new Vector2(100f, 100f);

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	public bool isInsideBoundaries(Vector3 position)
	{
		Vector3 center = transform.position;
		return Mathf.Abs(position.x - center.x) <= boundaries.x / 2f
			&& Mathf.Abs(position.z - center.z) <= boundaries.y / 2f;
	}
}
