using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The charts' CSV export: the point charts that record (AnalyticsGraphic.recordCSV) write their
/// values to filePath, cell by cell, a line ending at each skipLine. Cells written to the cache wait
/// for applyCacheColomn, which puts them on a line of their own (after the current one when asked)
/// so a chart's X values come under its Y values.
/// </summary>
public class CSVManager : MonoBehaviour {

	public static CSVManager instance;

	public string filePath = "BDD/CSVs/Graphs.csv";
	public string separator = ";";

	List<string> line = new List<string>();
	List<string> cache = new List<string>();

	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	// Ends the current line: an empty one leaves a blank line.
	public void skipLine() {
		string directory = Path.GetDirectoryName(filePath);
		if (!string.IsNullOrEmpty(directory)) {
			Directory.CreateDirectory(directory);
		}
		File.AppendAllText(filePath, string.Join(separator, line) + "\n");
		line.Clear();
	}

	public void writeColomn(string value) {
		line.Add(value);
	}

	public void writeCacheColomn(string value) {
		cache.Add(value);
	}

	public void applyCacheColomn(bool onNewLine) {
		if (onNewLine) {
			skipLine();
		}
		line.AddRange(cache);
		cache.Clear();
	}
}
