using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// Extracts what changed in BigDB between minimumDate and maximumDate (TaskPompage's window) into
/// the extracted tables that the analytics read (JSONBDDParser's files): each document read is added
/// to its table's file, replacing the one with the same key, so windows that share a bound add
/// nothing twice. The tables whose *Ready flag is false are read; finished tells when all are done.
/// It reads through the BDDPompageManager on the same object.
/// </summary>
public class BDDPompageManager2 : MonoBehaviour
{
	public DateTime minimumDate;
	public DateTime maximumDate;

	public bool sessionsReady;
	public bool boatsReady;
	public bool islandsReady;
	public bool campainResultsReady;
	public bool combatsReady;
	public bool randomCampainLevelsReady;
	// Also extract the window's users, with every session of theirs.
	public bool upload;
	public bool finished;

	// The extracted tables the extraction adds to (the analytics' reader, set in the scene).
	public JSONBDDParser files;

	// What the current extraction read, table -> key -> document.
	Dictionary<string, Dictionary<string, DatabaseObject>> extracted = new Dictionary<string, Dictionary<string, DatabaseObject>>();

	public void clearList()
	{
		extracted.Clear();
	}

	/// <summary>
	/// Sessions that ended in the window; the users who connected in it, with their islands, boats
	/// and the combats they started in it; campaign results and random battles of the window.
	/// </summary>
	public IEnumerator startPompage(Client client)
	{
		finished = false;
		BDDPompageManager reader = GetComponent<BDDPompageManager>();
		DateTime start = maximumDate;
		DateTime stop = minimumDate;

		Dictionary<string, DatabaseObject> users = table("Users");
		if (!islandsReady || !boatsReady || !combatsReady || upload)
		{
			yield return StartCoroutine(reader.loadByDate(client, "Users", "byLastConnection", "lastConnection", null, users, start, stop));
		}
		string[] userIds = users.Keys.ToArray();

		if (!sessionsReady)
		{
			yield return StartCoroutine(reader.loadByDate(client, "Sessions", "byEndDate", "endDate", null, table("Sessions"), start, stop));
			save("Sessions");
			sessionsReady = true;
		}
		if (!islandsReady)
		{
			yield return StartCoroutine(reader.loadByKeys(client, "Islands", userIds, table("Islands")));
			save("Islands");
			islandsReady = true;
		}
		if (!boatsReady)
		{
			yield return StartCoroutine(reader.loadByKeys(client, "Boats", userIds, table("Boats")));
			save("Boats");
			boatsReady = true;
		}
		if (!combatsReady)
		{
			foreach (string userId in userIds)
			{
				yield return StartCoroutine(reader.loadByDate(client, "Combats", "byAttackerDate", "date", new object[] { userId }, table("Combats"), start, stop));
			}
			save("Combats");
			combatsReady = true;
		}
		if (!campainResultsReady)
		{
			yield return StartCoroutine(reader.loadByDate(client, "CampainResults", "byDate", "date", null, table("CampainResults"), start, stop));
			save("CampainResults");
			campainResultsReady = true;
		}
		if (!randomCampainLevelsReady)
		{
			yield return StartCoroutine(reader.loadByDate(client, "RandomCampainLevels", "byCombatDate", "combatDate", null, table("RandomCampainLevels"), start, stop));
			save("RandomCampainLevels");
			randomCampainLevelsReady = true;
		}
		if (upload)
		{
			save("Users");
			// A user new to the files comes with the whole of their history.
			Dictionary<string, DatabaseObject> sessions = table("Sessions");
			foreach (string userId in userIds)
			{
				yield return StartCoroutine(reader.loadByDate(client, "Sessions", "byUserIdbyDate", "date", new object[] { userId }, sessions));
			}
			save("Sessions");
		}

		if (ExtractionUIManager.instance != null)
		{
			ExtractionUIManager.instance.SetExtractionResultText(string.Join(", ", extracted.Where(t => t.Key != "Users" || upload).Select(t => t.Key + " : " + t.Value.Count)));
		}
		finished = true;
	}

	Dictionary<string, DatabaseObject> table(string name)
	{
		Dictionary<string, DatabaseObject> found;
		if (!extracted.TryGetValue(name, out found))
		{
			found = new Dictionary<string, DatabaseObject>();
			extracted[name] = found;
		}
		return found;
	}

	// Adds what was read of the table to its file.
	void save(string name)
	{
		Dictionary<string, DatabaseObject> documents = files.loadTable(name) ?? new Dictionary<string, DatabaseObject>();
		foreach (KeyValuePair<string, DatabaseObject> d in table(name))
		{
			documents[d.Key] = d.Value;
		}
		System.IO.Directory.CreateDirectory(files.fileDirectory);
		GetComponent<BDDPompageManager>().writeJson(files.tablePath(name), documents);
		Debug.Log(name + " : " + table(name).Count + " objects extracted");
	}
}
