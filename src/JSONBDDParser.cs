using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// Reads the tables that the admin tool extracted to JSON files: {fileDirectory}/{Table}.json, one
/// object of key -> document, as BDDPompageManager writes them. The documents come back as
/// DatabaseObjects, so the readers that take BigDB objects take them too. CSVBDDParser, on the same
/// object, writes its CSV files under fileDirectory as well.
/// </summary>
public class JSONBDDParser : MonoBehaviour
{
	// The extracted tables; CSVBDDParser writes one export (save + name) for each.
	public enum BDDTables { Boats, Combats, CampainResults, Islands, Sessions, Users }

	// Same default as BDDPompageManager's, so the tool reads what it extracted.
	public string fileDirectory = "BDD";

	public string tablePath(string table)
	{
		return Path.Combine(fileDirectory, table + ".json");
	}

	/// <summary>
	/// The documents of a table by key, or null when the table was not extracted.
	/// </summary>
	public Dictionary<string, DatabaseObject> loadTable(string table)
	{
		string path = tablePath(table);
		if (!File.Exists(path)) {
			return null;
		}
		Dictionary<string, DatabaseObject> documents = new Dictionary<string, DatabaseObject>();
		using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(path))) {
			foreach (JsonProperty entry in json.RootElement.EnumerateObject()) {
				documents[entry.Name] = readObject(entry.Value);
			}
		}
		return documents;
	}

	DatabaseObject readObject(JsonElement element)
	{
		DatabaseObject dbo = new DatabaseObject();
		foreach (JsonProperty property in element.EnumerateObject()) {
			object value = readValue(property.Value);
			if (value is string) dbo.Set(property.Name, (string)value);
			else if (value is DateTime) dbo.Set(property.Name, (DateTime)value);
			else if (value is int) dbo.Set(property.Name, (int)value);
			else if (value is long) dbo.Set(property.Name, (long)value);
			else if (value is double) dbo.Set(property.Name, (double)value);
			else if (value is bool) dbo.Set(property.Name, (bool)value);
			else if (value is DatabaseObject) dbo.Set(property.Name, (DatabaseObject)value);
			else if (value is DatabaseArray) dbo.Set(property.Name, (DatabaseArray)value);
		}
		return dbo;
	}

	DatabaseArray readArray(JsonElement element)
	{
		DatabaseArray array = new DatabaseArray();
		foreach (JsonElement item in element.EnumerateArray()) {
			object value = readValue(item);
			if (value is string) array.Add((string)value);
			else if (value is DateTime) array.Add((DateTime)value);
			else if (value is int) array.Add((int)value);
			else if (value is long) array.Add((long)value);
			else if (value is double) array.Add((double)value);
			else if (value is bool) array.Add((bool)value);
			else if (value is DatabaseObject) array.Add((DatabaseObject)value);
			else if (value is DatabaseArray) array.Add((DatabaseArray)value);
		}
		return array;
	}

	/// <summary>
	/// Dates were written as ISO 8601 round-trip text, so such text is a date again; whole numbers
	/// are ints (longs when too big), other numbers doubles. A null is left out.
	/// </summary>
	object readValue(JsonElement element)
	{
		switch (element.ValueKind) {
			case JsonValueKind.Object:
				return readObject(element);
			case JsonValueKind.Array:
				return readArray(element);
			case JsonValueKind.String:
				string text = element.GetString();
				DateTime date;
				if (DateTime.TryParseExact(text, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date)) {
					return date;
				}
				return text;
			case JsonValueKind.Number:
				int i;
				long l;
				if (element.TryGetInt32(out i)) return i;
				if (element.TryGetInt64(out l)) return l;
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
