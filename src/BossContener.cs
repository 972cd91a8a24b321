using UnityEngine;

/// <summary>
/// The campaign bosses' boat prefabs: bossHeros[c - 1] for captain c (CampaignLevelBuilder
/// CaptainType), bossHerosLvl2 for the same captains at the end of an act (levels 10, 20...), and the
/// last level's boss.
/// </summary>
public class BossContener : MonoBehaviour
{
	public static BossContener instance;

	public GameObject[] bossHeros = new GameObject[0];
	public GameObject[] bossHerosLvl2 = new GameObject[0];
	public GameObject finalBoss;

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
