using System;
using UnityEngine;

/// <summary>
/// Effectiveness of a research whose values follow no formula: one value per research level
/// (valuesByLevel[0] for level 0), given with the player's data. isPercent values are fractions.
/// </summary>
[Serializable]
public class ResearchEffectivenessDisplay
{
	public string id;
	public bool isPercent;
	public float[] valuesByLevel = new float[0];

	/// <summary>
	/// The level's value rounded to a whole number, as the formula researches are shown, unless the
	/// rounding would make it look equal to the level below or above: then the value itself.
	/// Levels past the table are its last level.
	/// </summary>
	public float getValueForLevelRounded(int level)
	{
		level = Mathf.Clamp(level, 0, valuesByLevel.Length - 1);
		float value = valuesByLevel[level];
		int rounded = round(value);
		int below = level - 1 < 0 ? -1 : round(valuesByLevel[level - 1]);
		int above = level + 1 >= valuesByLevel.Length ? -1 : round(valuesByLevel[level + 1]);

		if (below == rounded || above == rounded) {
			return value;
		}
		return rounded;
	}

	private static int round(float value)
	{
		return (int)(value + 0.5f);
	}
}
