using System;
using UnityEngine;

/// <summary>
/// One boat's research rolls: whether a research of its side fires on this shot or hit.
/// </summary>
public class ReserchesTriggers
{
	// Set while the boat is silenced (CombatComponent.lockCapacities): no research fires.
	public bool blocked;
	// The side whose research levels the boat uses (its CombatComponent's team).
	public TeamLayerManager.Hostility team;

	/// <summary>
	/// Rolls the research's chance, in percent, at the side's level: the variable "chance" followed
	/// by the research name with a capital (chanceDeflect, chancePierce). Never fires while blocked,
	/// when the side has not learned it, or in a battle with no research effects.
	/// </summary>
	public bool tryResearchesRoll(ResearchesEffectManager.Researches research)
	{
		if (blocked || ResearchesEffectManager.instance == null)
			return false;
		Research learned = ResearchesEffectManager.instance.getResearch(research, team, true);
		if (learned == null)
			return false;
		string name = research.ToString();
		float chance = ResearchesEffectManager.instance.getVariable(learned.id, "chance" + char.ToUpper(name[0]) + name.Substring(1), learned.researchLevel);
		return UnityEngine.Random.Range(0f, 100f) < chance;
	}

	/// <summary>
	/// A value of the research at the side's level, raised by the boat's intelligence bonus (in
	/// percent): damage 40 with a bonus of 25 gives 50. 0 when the side has not learned it.
	/// </summary>
	public float getVariable(ResearchesEffectManager.Researches research, string var, float bonusIntelPercent)
	{
		if (ResearchesEffectManager.instance == null)
			return 0f;
		Research learned = ResearchesEffectManager.instance.getResearch(research, team, true);
		if (learned == null)
			return 0f;
		return ResearchesEffectManager.instance.getVariable(learned.id, var, learned.researchLevel) * (1f + bonusIntelPercent / 100f);
	}
}
