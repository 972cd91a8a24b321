using System;
using UnityEngine;

public static class GameUtils
{
	// Diamond price of waiting time: a point of the curve a row, {seconds, diamonds}, linear in
	// between and past the last row. A minute is 1 diamond, an hour 20, a day 260, a week 1000.
	private static readonly double[,] diamondsForTime = {
		{ 0, 0 },
		{ 60, 1 },
		{ 3600, 20 },
		{ 86400, 260 },
		{ 604800, 1000 }
	};

	/// <summary>
	/// Diamonds to finish the building's running research at once: the price of the time left, as
	/// the finish view shows it (unfinished share of the energy price, shared by the workers, 1 at
	/// least). 0 when nothing runs.
	/// </summary>
	public static int calcCostForFinish(Affectable affectable)
	{
		if (affectable == null || affectable.isCurrentResearchEmpty() || affectable.maxProgress <= 0) {
			return 0;
		}
		Research research = affectable.currentResearch;
		float workers = Mathf.Clamp((float)affectable.affected.Count, 1f, (float)affectable.buildingInfos.maxAffectablePeasants);
		double secondsLeft = (1f - affectable.currentProgress / affectable.maxProgress) * (research.price.getEnergyPrice(research) / workers);
		return calcCostForTime(secondsLeft);
	}

	/// <summary>
	/// Diamonds to get the research's next level at once: its gold and mana bought with diamonds,
	/// plus the price of its whole research time.
	/// </summary>
	public static int calcTotalResearchValue(Research research)
	{
		int gold = (int)research.price.getGoldPrice(research);
		int mana = (int)research.price.getManaPrice(research);
		int cost = 0;
		if (gold > 0) {
			cost += Player.instance.computeDiamondCostForThisGold(gold);
		}
		if (mana > 0) {
			cost += Player.instance.computeDiamondCostForThisMana(mana);
		}
		return cost + calcCostForTime(research.price.getEnergyPrice(research));
	}

	// Any time left costs 1 diamond at least; the curve's value is rounded up.
	private static int calcCostForTime(double seconds)
	{
		if (seconds <= 0) {
			return 0;
		}
		int last = diamondsForTime.GetLength(0) - 1;
		int i = 1;
		while (i < last && seconds > diamondsForTime[i, 0]) {
			i++;
		}
		double t0 = diamondsForTime[i - 1, 0], d0 = diamondsForTime[i - 1, 1];
		double t1 = diamondsForTime[i, 0], d1 = diamondsForTime[i, 1];
		double diamonds = d0 + (seconds - t0) * (d1 - d0) / (t1 - t0);
		return Math.Max(1, (int)Math.Ceiling(diamonds));
	}
}
