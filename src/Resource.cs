using System;
using UnityEngine;

/// <summary>
/// A stock of one resource ("gold", "mana", "diamond"...).
/// </summary>
public class Resource
{
	public string id;
	public float quantity;

	public Resource(string id, float quantity)
	{
		this.id = id;
		this.quantity = quantity;
	}
}
