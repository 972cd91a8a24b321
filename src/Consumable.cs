using System;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// A bonus the player bought for a while (more gold or mana from the mines, endless buoys). value
/// is the bonus as a fraction (0.5 = +50%); it holds until dateEnd, server time.
/// </summary>
public class Consumable
{
	public enum ConsumableType { city_gold, city_mana, city_infiniteBuoys }

	public ConsumableType type;
	public float value;
	public DateTime dateEnd;

	public Consumable(ConsumableType type, float value, DateTime dateEnd)
	{
		this.type = type;
		this.value = value;
		this.dateEnd = dateEnd;
	}

	/// <summary>
	/// An entry of the island's "consumables": type (the ConsumableType name), value, dateEnd.
	/// </summary>
	public Consumable(DatabaseObject dbo)
	{
		type = (ConsumableType)Enum.Parse(typeof(ConsumableType), dbo.GetString("type"));
		value = dbo.GetFloat("value", 0f);
		dateEnd = dbo.GetDateTime("dateEnd", DateTime.MinValue);
	}

	public bool isActive(DateTime serverTime)
	{
		return dateEnd > serverTime;
	}
}
