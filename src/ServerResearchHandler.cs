using UnityEngine;

/// <summary>
/// The research bonuses of the player that apply to the boats: a research's "bonusPercent" value at
/// the player's level, as a fraction (10% gives 0.1).
/// </summary>
public class ServerResearchHandler : MonoBehaviour
{
	public static ServerResearchHandler instance;

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public float getBonus(string researchId)
	{
		return ResearchesEffectManager.instance.getVariable(researchId, "bonusPercent") / 100f;
	}
}
