// Stand-in for the IP geolocation web service (geoip.nekudo.com, out of reach here): it answers
// GET {address}{ip} from a table of locations that the host or a test gives it, in the service's
// JSON; an IP not in the table answers an error.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace WebServices
{
	public class GeoIpService
	{
		public class Location
		{
			public string countryCode;
			public string country;
			public string city;
			public string timeZone;
			public double latitude;
			public double longitude;
		}

		public readonly Dictionary<string, Location> locations = new Dictionary<string, Location>();
		// Every IP asked, in order.
		public readonly List<string> lookups = new List<string>();
		public string address { get; private set; }

		public GeoIpService Register(string address) {
			this.address = address;
			Services.Register(address, Answer);
			return this;
		}

		// A city or a country left null is one the service does not know.
		public GeoIpService Add(string ip, string countryCode, string country, string city, string timeZone, double latitude, double longitude) {
			locations[ip] = new Location { countryCode = countryCode, country = country, city = city, timeZone = timeZone, latitude = latitude, longitude = longitude };
			return this;
		}

		WebResponse Answer(WebRequest request) {
			string ip = request.url.Substring(address.Length).Trim('/');
			lookups.Add(ip);
			Location l;
			if (!locations.TryGetValue(ip, out l)) {
				return new WebResponse { error = "404 Not Found" };
			}
			var answer = new Dictionary<string, object>();
			// An unknown city is false, as the service gives it.
			answer["city"] = l.city == null ? (object)false : l.city;
			if (l.country != null) {
				answer["country"] = new Dictionary<string, string> { { "name", l.country }, { "code", l.countryCode } };
			}
			answer["location"] = new Dictionary<string, object> { { "latitude", l.latitude }, { "longitude", l.longitude }, { "time_zone", l.timeZone } };
			answer["ip"] = ip;
			return new WebResponse { text = JsonSerializer.Serialize(answer) };
		}
	}
}
