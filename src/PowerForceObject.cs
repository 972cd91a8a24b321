/*
 * Pairs a player id with a list of color and float values, starting empty.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayerIOClient;

public class PowerForceObject
{
    public string playerId;
    public List<KeyValuePair<Color, float>> values;

    public PowerForceObject()
    {
        values = new List<KeyValuePair<Color, float>>();
    }
}
