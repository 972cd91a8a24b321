using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// Downloads the main BigDB tables to JSON files (AdministrationManager.pompageBase, "Download
/// Database to JSON"). Users and Sessions are paged through their date indexes; Islands and Boats
/// are stored under the user's key; Combats are loaded by attacker. Each table goes to
/// {fileDirectory}/{Table}.json as one JSON object: key -> document.
/// </summary>
public class BDDPompageManager : MonoBehaviour
{
	public string fileDirectory = "BDD";

	const int pageSize = 1000;

	/// <summary>
	/// Runs on its own: the caller does not wait, the dump goes on over the next frames.
	/// </summary>
	public void startPompage(Client client)
	{
		StartCoroutine(pompage(client));
	}

	IEnumerator pompage(Client client)
	{
		Directory.CreateDirectory(fileDirectory);

		Dictionary<string, DatabaseObject> users = new Dictionary<string, DatabaseObject>();
		yield return StartCoroutine(loadByDate(client, "Users", "byLastConnection", "lastConnection", null, users));
		writeTable("Users", users);

		Dictionary<string, DatabaseObject> sessions = new Dictionary<string, DatabaseObject>();
		yield return StartCoroutine(loadByDate(client, "Sessions", "byDate", "date", null, sessions));
		writeTable("Sessions", sessions);

		string[] userIds = users.Keys.ToArray();

		Dictionary<string, DatabaseObject> islands = new Dictionary<string, DatabaseObject>();
		yield return StartCoroutine(loadByKeys(client, "Islands", userIds, islands));
		writeTable("Islands", islands);

		Dictionary<string, DatabaseObject> boats = new Dictionary<string, DatabaseObject>();
		yield return StartCoroutine(loadByKeys(client, "Boats", userIds, boats));
		writeTable("Boats", boats);

		Dictionary<string, DatabaseObject> combats = new Dictionary<string, DatabaseObject>();
		foreach (string userId in userIds)
		{
			yield return StartCoroutine(loadByDate(client, "Combats", "byAttackerDate", "date", new object[] { userId }, combats));
		}
		writeTable("Combats", combats);

		Debug.Log("Database downloaded to " + fileDirectory);
	}

	/// <summary>
	/// Pages down a descending date index, each page starting at the previous page's last date.
	/// Bounds are inclusive, so objects on that date come back and are skipped by key; paging stops
	/// when a page brings nothing new. A load error ends the walk with what was gathered. start and
	/// stop bound the walk (null: open), as BDDPompageManager2's extraction windows do.
	/// </summary>
	public IEnumerator loadByDate(Client client, string table, string index, string dateProperty, object[] indexPath, Dictionary<string, DatabaseObject> found, object start = null, object stop = null)
	{
		object cursor = start;
		bool more = true;
		while (more)
		{
			DatabaseObject[] page = null;
			bool done = false;
			client.BigDB.LoadRange(table, index, indexPath, cursor, stop, pageSize, results =>
			{
				page = results;
				done = true;
			}, error =>
			{
				Debug.LogError("Error loading " + table + " : " + error.Message);
				done = true;
			});
			while (!done) yield return null;

			more = false;
			if (page != null)
			{
				foreach (DatabaseObject dbo in page)
				{
					if (!found.ContainsKey(dbo.Key))
					{
						found.Add(dbo.Key, dbo);
						cursor = dbo.GetDateTime(dateProperty);
						more = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads the given keys, a page at a time; missing keys are skipped.
	/// </summary>
	public IEnumerator loadByKeys(Client client, string table, string[] keys, Dictionary<string, DatabaseObject> found)
	{
		for (int start = 0; start < keys.Length; start += pageSize)
		{
			string[] pageKeys = keys.Skip(start).Take(pageSize).ToArray();
			bool done = false;
			client.BigDB.LoadKeys(table, pageKeys, results =>
			{
				foreach (DatabaseObject dbo in results)
				{
					if (dbo != null) found[dbo.Key] = dbo;
				}
				done = true;
			}, error =>
			{
				Debug.LogError("Error loading " + table + " : " + error.Message);
				done = true;
			});
			while (!done) yield return null;
		}
	}

	void writeTable(string table, Dictionary<string, DatabaseObject> objects)
	{
		writeJson(Path.Combine(fileDirectory, table + ".json"), objects);
		Debug.Log(table + " : " + objects.Count + " objects written");
	}

	/// <summary>
	/// Writes the objects to path as one JSON object, key -> document.
	/// </summary>
	public void writeJson(string path, Dictionary<string, DatabaseObject> objects)
	{
		StringBuilder json = new StringBuilder();
		json.Append("{");
		bool first = true;
		foreach (KeyValuePair<string, DatabaseObject> entry in objects)
		{
			if (!first) json.Append(",");
			first = false;
			json.Append("\n");
			appendString(json, entry.Key);
			json.Append(":");
			appendValue(json, entry.Value);
		}
		json.Append("\n}\n");
		File.WriteAllText(path, json.ToString());
	}

	/// <summary>
	/// Dates are written as ISO 8601 text and byte arrays in base 64, since JSON has neither.
	/// </summary>
	void appendValue(StringBuilder json, object value)
	{
		if (value is DatabaseObject)
		{
			json.Append("{");
			bool first = true;
			foreach (KeyValuePair<string, object> property in (DatabaseObject)value)
			{
				if (!first) json.Append(",");
				first = false;
				appendString(json, property.Key);
				json.Append(":");
				appendValue(json, property.Value);
			}
			json.Append("}");
		}
		else if (value is DatabaseArray)
		{
			json.Append("[");
			bool first = true;
			foreach (object item in (DatabaseArray)value)
			{
				if (!first) json.Append(",");
				first = false;
				appendValue(json, item);
			}
			json.Append("]");
		}
		else if (value is string)
		{
			appendString(json, (string)value);
		}
		else if (value is bool)
		{
			json.Append((bool)value ? "true" : "false");
		}
		else if (value is DateTime)
		{
			appendString(json, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
		}
		else if (value is byte[])
		{
			appendString(json, Convert.ToBase64String((byte[])value));
		}
		else if (value is float)
		{
			json.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is double)
		{
			json.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value == null)
		{
			json.Append("null");
		}
		else
		{
			json.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
		}
	}

	void appendString(StringBuilder json, string text)
	{
		json.Append('"');
		foreach (char c in text)
		{
			switch (c)
			{
				case '"': json.Append("\\\""); break;
				case '\\': json.Append("\\\\"); break;
				case '\n': json.Append("\\n"); break;
				case '\r': json.Append("\\r"); break;
				case '\t': json.Append("\\t"); break;
				default:
					if (c < ' ') json.Append("\\u").Append(((int)c).ToString("x4"));
					else json.Append(c);
					break;
			}
		}
		json.Append('"');
	}
}
