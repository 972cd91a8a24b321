using UnityEngine;

/// <summary>
/// A sailor swimming away from a sunk boat, with his side's flag (the team's, or a given flag and
/// colour), gone after lifeTime seconds.
/// </summary>
public class SwimmerEffect : MonoBehaviour
{
	public Renderer flag;
	public float lifeTime = 5f;
	[HideInInspector]
	public int pictoIndex = -1;

	public void init(TeamLayerManager.Hostility team)
	{
		if (flag != null && BoatsManager.instance != null)
			flag.material.color = BoatsManager.instance.getTeamColor(team);
		Destroy(gameObject, lifeTime);
	}

	public void init(int picto, Color color)
	{
		pictoIndex = picto;
		if (flag != null)
			flag.material.color = color;
		Destroy(gameObject, lifeTime);
	}
}
