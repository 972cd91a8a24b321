using System;
using UnityEngine;

/// <summary>
/// A stock of one resource ("gold", "mana", "diamond"...).
/// </summary>
public class Resource
{
	public string id;
	public float quantity;
	// Change of the stock (a combat's loot).
	public int delta;

	public Resource(string id, float quantity)
	{
		this.id = id;
		this.quantity = quantity;
	}
}
