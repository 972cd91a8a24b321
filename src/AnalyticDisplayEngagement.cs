/*
 * Builds analytics graphs and maps a warehouse level to a numeric limit. Both graph methods take a
 * fresh AnalyticsGraphicStandard from the base class and set titles, axes and a fixed icon. They
 * optionally add a headline value, then load data, compression and color, and finish with
 * calc(true). They differ only in whether the data is tied to a date range.
 */
using System;
using System.Collections.Generic;

public class AnalyticDisplayEngagement : AnalyticsBoardResult
{
	public void Awake ()
	{
	}

	public void changeDate ()
	{
		// Each call starts another reload coroutine without stopping one already running.
		StartCoroutine (reload ());
	}

	public void speedGraphConstruct (string title, string generalInfo, float generalValue, string infoUnit, string xAxis, string xAxisUnit, string yAxis, string yAxisUnit, Dictionary<int,float> graphValue, 
							AnalyticsGraphicStandard.AnalyticsGraphicColorMethod colorMethod = AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.Upgrade,
							AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod compressMethod = AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.None)
	{
		AnalyticsGraphicStandard st = getNewGraphicStandard ();
		st.init (title, xAxis, xAxisUnit, yAxis, yAxisUnit, "iconlastshot");
		// With a null or empty generalInfo, generalValue and infoUnit are ignored.
		if (!string.IsNullOrEmpty (generalInfo))
			st.setGeneralInfo (generalInfo, generalValue, infoUnit);
		st.setDatas (graphValue);
		st.setCompressionMethod (compressMethod);
		st.setColorMethod (colorMethod);
		// calc runs last, after data, compression and color are all set.
		st.calc (true);
	}

	public void speedGraphDateConstruct (string title, string generalInfo, float generalValue, string infoUnit, string xAxis, string xAxisUnit, string yAxis, string yAxisUnit, Dictionary<int,float> graphValue, DateTime startDate, DateTime endDate,
							AnalyticsGraphicStandard.AnalyticsGraphicColorMethod colorMethod = AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.Upgrade,
							AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod compressMethod = AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.None)
	{
		AnalyticsGraphicStandard st = getNewGraphicStandard ();
		st.init (title, xAxis, xAxisUnit, yAxis, yAxisUnit, "iconlastshot");
		if (!string.IsNullOrEmpty (generalInfo))
			st.setGeneralInfo (generalInfo, generalValue, infoUnit);
	
		// Unlike speedGraphConstruct, the data is loaded against the start and end dates.
		st.setTimedDatas (graphValue, startDate, endDate);
		st.setCompressionMethod (compressMethod);
		st.setColorMethod (colorMethod);
		st.calc (true);
	}

	public float limitByWarehouse (int warehouseLevel)
	{
		// Levels 0 to 10 rise from 1500 to 150000000; any other level, negative or above 10 (for
		// example 12), falls to the default of 150000000.
		switch (warehouseLevel) {
		case 0:
			return 1500f;
		case 1:
			return 5000f;
		case 2:
			return 15000f;
		case 3:
			return 50000f;
		case 4:
			return 200000f;
		case 5:
			return 1000000f;
		case 6:
			return 2000000f;
		case 7:
			return 10000000f;
		case 8:
			return 20000000f;
		case 9:
			return 50000000f;
		case 10:
			return 150000000f;
		default:
			return 150000000f;
		}
	}
}
