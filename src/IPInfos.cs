using System.Globalization;
using System.Text.Json;

/// <summary>
/// The location of an IP address, read from a geolocation service's JSON answer. Anything the
/// answer lacks stays empty (the callers test city and country with IsNullOrEmpty).
/// </summary>
public class IPInfos
{
	// The geolocation services whose answers can be read.
	public enum IPProvider { nekudo }

	public string countryCode = string.Empty;
	public string country = string.Empty;
	public string city = string.Empty;
	public string timezone = string.Empty;
	public string longitude = string.Empty;
	public string latitude = string.Empty;

	public IPInfos()
	{
	}

	/// <summary>
	/// nekudo answers {"city":..., "country":{"name":..., "code":...}, "location":{"latitude":...,
	/// "longitude":..., "time_zone":...}, "ip":...}; an unknown city comes as false, not a string.
	/// </summary>
	public void setIPInfo(string json, IPProvider provider)
	{
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			JsonElement root = doc.RootElement;
			switch (provider)
			{
				case IPProvider.nekudo:
					city = text(root, "city");
					JsonElement c;
					if (root.TryGetProperty("country", out c) && c.ValueKind == JsonValueKind.Object)
					{
						country = text(c, "name");
						countryCode = text(c, "code");
					}
					JsonElement l;
					if (root.TryGetProperty("location", out l) && l.ValueKind == JsonValueKind.Object)
					{
						latitude = text(l, "latitude");
						longitude = text(l, "longitude");
						timezone = text(l, "time_zone");
					}
					break;
			}
		}
	}

	// A string or number property as text; empty when missing or of another kind.
	static string text(JsonElement obj, string property)
	{
		JsonElement v;
		if (!obj.TryGetProperty(property, out v))
		{
			return string.Empty;
		}
		if (v.ValueKind == JsonValueKind.String)
		{
			return v.GetString();
		}
		if (v.ValueKind == JsonValueKind.Number)
		{
			return v.GetDouble().ToString(CultureInfo.InvariantCulture);
		}
		return string.Empty;
	}
}
