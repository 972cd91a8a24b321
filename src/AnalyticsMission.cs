/*
 * Holds a user identifier together with that user's active missions.
 */
using System.Collections.Generic;
	
public class AnalyticsMission {
	public string userId;

	public List<Mission> activeMissions;
}
