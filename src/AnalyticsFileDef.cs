/*
 * Describes one analytics data file: its path and table, plus either an owning user id or a
 * timestamp parsed from the name parameter.
 */
using System;

public class AnalyticsFileDef
{
    public string userId = string.Empty;
    public string path;
    public AnalyticsEngine.BDDTables table;
    public DateTime date;

    public AnalyticsFileDef(string path, AnalyticsEngine.BDDTables table, string param, bool isUserSessionFile)
    {
        this.path = path;
        this.table = table;
        if (isUserSessionFile)
        {
            this.userId = param;
        }
        else
        {
            // Expects six dash-separated integers, year to second; int.Parse throws on any other
            // part.
            string[] split = param.Split('-');
            this.date = new DateTime(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]), int.Parse(split[4]), int.Parse(split[5]));
        }
    }
}
