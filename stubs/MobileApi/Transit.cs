// Stand-in for the app's server (mobileapi.example): the made-up transit system read from Data/*.json, and the trips, arrivals and positions computed from it and the clock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MobileApi
{
    public class Place
    {
        public string Id, Code, Name, Mode;
        public double Lat, Lon;
        public JsonObject Info;

        public string Text(string key) => Info?[key]?.ToString();
    }

    public class Pattern
    {
        public string Mode, RouteId, RouteName, Alias, Color, Dir;
        public int Index, VehicleBase, Fleet, Delay;
        public Place[] Stops;
        public double[] Offsets;
        public JsonObject Service;
        public Place Last => Stops[Stops.Length - 1];
    }

    public class Trip
    {
        public Pattern P;
        public int TripId, Vehicle;
        public DateTime[] Times;
        public bool Live;
        public string Headsign => P.Mode == "Mover" ? P.Dir : P.Last.Name;
    }

    public class Transit
    {
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public readonly JsonObject Data, Content, Accounts;
        public readonly List<Place> BusStops = new List<Place>(), RailStations = new List<Place>(), MoverStations = new List<Place>();
        public readonly List<Pattern> Patterns = new List<Pattern>();
        public readonly DateTime Start = DateTime.Now;
        readonly DateTime? clock;

        public Transit(string now)
        {
            Data = Load("transit.json");
            Content = Load("content.json");
            Accounts = Load("accounts.json");
            if (DateTime.TryParse(now, Inv, DateTimeStyles.None, out var c))
            {
                clock = c;
            }
            foreach (var s in Data["busStops"].AsArray())
            {
                BusStops.Add(new Place { Id = s[0].ToString(), Code = s[0].ToString(), Name = (string)s[1], Lat = (double)s[2], Lon = (double)s[3], Mode = "Bus" });
            }
            RailStations.AddRange(Places("railStations", "Rail"));
            MoverStations.AddRange(Places("moverStations", "Mover"));
            int ri = 0;
            foreach (var r in Data["busRoutes"].AsArray())
            {
                int di = 0;
                foreach (var p in r["patterns"].AsArray())
                {
                    Add("Bus", r, p["stops"].AsArray().Select(x => BusStops.First(b => b.Id == x.ToString())), (string)p["dir"], 4000 + ri * 100 + di++ * 50, 50, 2.4, 0.3);
                }
                ri++;
            }
            int li = 0;
            foreach (var l in Data["railLines"].AsArray())
            {
                var st = l["stations"].AsArray().Select(x => RailStations.First(s => s.Id == x.ToString())).ToList();
                Add("Rail", l, st, "Northbound", 100 + li * 100, 50, 1.2, 1);
                st.Reverse();
                Add("Rail", l, st, "Southbound", 150 + li++ * 100, 50, 1.2, 1);
            }
            li = 0;
            foreach (var l in Data["moverLoops"].AsArray())
            {
                Add("Mover", l, l["stations"].AsArray().Select(x => MoverStations.First(s => s.Id == x.ToString())), (string)l["name"], 10 * ++li, 10, 4, 1);
            }
            foreach (var a in Data["alerts"].AsArray().Where(a => a["delay"] != null))
            {
                Patterns.Where(p => p.RouteId == (string)a["typeId"]).ToList().ForEach(p => p.Delay = int.Parse((string)a["delay"]));
            }
        }

        static JsonObject Load(string name)
        {
            using var s = typeof(Transit).Assembly.GetManifestResourceStream("MobileApi.Data." + name);
            return JsonNode.Parse(s).AsObject();
        }

        IEnumerable<Place> Places(string key, string mode) => Data[key].AsArray().Select(n => new Place
        {
            Id = (string)n["id"], Code = (string)n["code"], Name = (string)n["name"], Lat = (double)n["lat"], Lon = (double)n["lon"], Mode = mode, Info = n.AsObject()
        });

        void Add(string mode, JsonNode r, IEnumerable<Place> stops, string dir, int vbase, int fleet, double minPerKm, double dwell)
        {
            var p = new Pattern
            {
                Mode = mode, RouteId = r["id"].ToString(), Alias = (string)r["alias"] ?? (string)r["name"], RouteName = (string)r["long"] ?? (string)r["name"],
                Color = (string)r["color"], Dir = dir, Index = Patterns.Count, VehicleBase = vbase, Fleet = fleet, Stops = stops.ToArray(), Service = r["service"].AsObject()
            };
            p.Offsets = new double[p.Stops.Length];
            for (int i = 1; i < p.Stops.Length; i++)
            {
                p.Offsets[i] = p.Offsets[i - 1] + Math.Max(1, Math.Round(Km(p.Stops[i - 1], p.Stops[i]) * minPerKm + dwell));
            }
            Patterns.Add(p);
        }

        public DateTime Now()
        {
            // When a start time was passed to the constructor, this clock begins there and then
            // advances with real elapsed time. Any other input falls back to the machine's own
            // time.
            var n = clock.HasValue ? clock.Value + (DateTime.Now - Start) : DateTime.Now;
            return DateTime.SpecifyKind(new DateTime(n.Ticks - n.Ticks % TimeSpan.TicksPerSecond), DateTimeKind.Unspecified);
        }

        public static string ServiceOf(DateTime day) => day.DayOfWeek == DayOfWeek.Saturday ? "SA" : day.DayOfWeek == DayOfWeek.Sunday ? "SU" : "WK";

        // Trip start minutes of one service: headway rows [fromMinute, headway] (0 = no service), the last row lasting until midnight.
        public IEnumerable<(int k, int start)> Starts(Pattern p, string service)
        {
            var rows = p.Service[service]?.AsArray();
            if (rows == null)
            {
                yield break;
            }
            int k = 0;
            for (int i = 0; i < rows.Count; i++)
            {
                int from = (int)rows[i][0], to = i + 1 < rows.Count ? (int)rows[i + 1][0] : 1440, h = (int)rows[i][1];
                for (int m = from; h > 0 && m < to; m += h)
                {
                    yield return (k++, m);
                }
            }
        }

        public int TripId(Pattern p, string service, int k) => (p.Index + 1) * 10000 + "WKSASU".IndexOf(service) / 2 * 1000 + k;

        public IEnumerable<Trip> Trips(Pattern p, DateTime day)
        {
            var now = Now();
            var service = ServiceOf(day);
            foreach (var (k, start) in Starts(p, service))
            {
                var t0 = day.Date.AddMinutes(start);
                bool live = now >= t0.AddMinutes(-5);
                yield return new Trip
                {
                    P = p, TripId = TripId(p, service, k), Vehicle = p.VehicleBase + k % p.Fleet, Live = live,
                    Times = p.Offsets.Select(o => t0.AddMinutes(o + (live ? p.Delay : 0))).ToArray()
                };
            }
        }

        public IEnumerable<Trip> TripsNear(Pattern p)
        {
            var d = Now().Date;
            return Trips(p, d.AddDays(-1)).Concat(Trips(p, d)).Concat(Trips(p, d.AddDays(1)));
        }

        // The next calls at a stop or station within the window (minutes), soonest first.
        public List<(Trip t, int i, DateTime at)> Arrivals(Func<Pattern, bool> which, string placeId, int window, bool departuresOnly = false)
        {
            var now = Now();
            var res = new List<(Trip, int, DateTime)>();
            foreach (var p in Patterns.Where(which))
            {
                for (int i = 0; i < p.Stops.Length; i++)
                {
                    if (p.Stops[i].Id != placeId || (departuresOnly && i == p.Stops.Length - 1))
                    {
                        continue;
                    }
                    foreach (var t in TripsNear(p).Where(t => t.Times[i] >= now && t.Times[i] <= now.AddMinutes(window)))
                    {
                        res.Add((t, i, t.Times[i]));
                    }
                }
            }
            return res.OrderBy(a => a.Item3).ToList();
        }

        // Vehicles on the road now, placed between the two stops they run between.
        public IEnumerable<(Trip t, double lat, double lon, int seg)> Positions(Func<Pattern, bool> which)
        {
            var now = Now();
            foreach (var p in Patterns.Where(which))
            {
                foreach (var t in TripsNear(p).Where(t => t.Live && now <= t.Times[^1]))
                {
                    int i = 0;
                    while (i < t.Times.Length - 2 && now >= t.Times[i + 1])
                    {
                        i++;
                    }
                    // This stub computes positions from the timetable rather than receiving them
                    // from vehicles. It places each live trip on the straight line between its two
                    // stops, in proportion to the elapsed share of the scheduled time between
                    // them, so a vehicle never follows the street between stops.
                    double f = now <= t.Times[i] ? 0 : Math.Min(1, (now - t.Times[i]).TotalMinutes / (t.Times[i + 1] - t.Times[i]).TotalMinutes);
                    var a = p.Stops[i];
                    var b = p.Stops[i + 1];
                    yield return (t, Math.Round(a.Lat + (b.Lat - a.Lat) * f, 6), Math.Round(a.Lon + (b.Lon - a.Lon) * f, 6), i);
                }
            }
        }

        public static string Heading(Place a, Place b) => Math.Abs(b.Lat - a.Lat) >= Math.Abs(b.Lon - a.Lon) ? (b.Lat >= a.Lat ? "NB" : "SB") : (b.Lon >= a.Lon ? "EB" : "WB");

        public static double Km(Place a, Place b) => Km(a.Lat, a.Lon, b.Lat, b.Lon);

        public static double Km(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180, dlat = (lat2 - lat1) * r, dlon = (lon2 - lon1) * r;
            double h = Math.Sin(dlat / 2) * Math.Sin(dlat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dlon / 2) * Math.Sin(dlon / 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(h));
        }

        public static double Miles(double lat, double lon, Place p) => Km(lat, lon, p.Lat, p.Lon) / 1.609344;

        public static string Clock(DateTime t) => t.ToString("h:mm tt", Inv);

        public static string Clock(int minutes) => Clock(DateTime.MinValue.AddMinutes(minutes % 1440));
    }
}
