// Stand-in for the app's server (mobileapi.example in Helpers/Constants.cs): /token, every /v1 call of ApiClient, /v1/cubicinteractive (ads, stars), /transitwatch, the store's billing hook and the files and pages the answers point to.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace MobileApi
{
    public static class Server
    {
        public static void Main(string[] args) => Build(args).Run();

        // Tests: var app = Server.Build(new[] { "--urls", url }); await app.StartAsync(); ... await app.StopAsync();
        // "--Now=2026-12-07T08:00" starts the server's clock at that local time; "--Popup=8" answers that popup of the data instead of the first.
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            new Api(new Transit(builder.Configuration["Now"]), builder.Configuration["Popup"]).Map(app);
            return app;
        }
    }

    public class Pass
    {
        public int Id, Sales;
        public string Customer, Loc;
        public JsonNode Product;
        public DateTime Bought;
        public DateTime? Activated, Expires;
    }

    public partial class Api
    {
        const StringComparison OIC = StringComparison.OrdinalIgnoreCase;
        readonly Transit T;
        readonly string popup;
        readonly object sync = new object();
        readonly Dictionary<string, (string user, DateTime exp)> tokens = new Dictionary<string, (string, DateTime)>();
        readonly List<Pass> passes = new List<Pass>();
        readonly Dictionary<string, (JsonNode ad, string customer, HashSet<string> done)> insertions = new Dictionary<string, (JsonNode, string, HashSet<string>)>();
        readonly Dictionary<string, List<object[]>> earned = new Dictionary<string, List<object[]>>();
        readonly Dictionary<string, (byte[] bytes, string mime)> photos = new Dictionary<string, (byte[], string)>();
        readonly List<JsonObject> reports = new List<JsonObject>();

        public Api(Transit t, string popup)
        {
            T = t;
            this.popup = popup;
        }

        static string Root(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";

        static string R(HttpContext c, string s) => s?.Replace("{root}", Root(c));

        string User(HttpContext c)
        {
            var h = c.Request.Headers.Authorization.ToString();
            lock (sync)
            {
                return h.StartsWith("Bearer ", OIC) && tokens.TryGetValue(h.Substring(7), out var t) && t.exp > DateTime.UtcNow ? t.user : null;
            }
        }

        static string S(JsonElement e, string name)
        {
            if (e.ValueKind == JsonValueKind.Object)
            {
                foreach (var p in e.EnumerateObject().Where(p => p.Name.Equals(name, OIC)))
                {
                    return p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.ValueKind == JsonValueKind.Null ? null : p.Value.GetRawText();
                }
            }
            return null;
        }

        JsonArray Arr(JsonObject o, string key) => o[key].AsArray();

        IEnumerable<Pattern> Pat(string mode) => T.Patterns.Where(p => p.Mode == mode);

        int Min(DateTime at) => (int)Math.Max(0, Math.Floor((at - T.Now()).TotalMinutes));

        string[] TimeOf(DateTime at) => Min(at) < 60 ? new[] { Min(at).ToString(), "min" } : new[] { at.ToString("h:mm", Transit.Inv), at.ToString("tt", Transit.Inv) };

        static string Veh(Trip t) => t.Live ? t.Vehicle.ToString() : "SCH";

        static string DirName(string h) => h == "NB" ? "Northbound" : h == "SB" ? "Southbound" : h == "EB" ? "Eastbound" : "Westbound";

        static double Mi(Place a, Place b) => Transit.Km(a, b) / 1.609344;

        (double d, string text, string unit) Dist(double? lat, double? lon, Place p)
        {
            if ((lat ?? 0) == 0 && (lon ?? 0) == 0)
            {
                return (0, "", "");
            }
            double d = Math.Round(Transit.Miles(lat.Value, lon.Value, p), 2);
            return d < 0.1 ? (d, ((int)(d * 1609)).ToString(), "m") : (d, Math.Round(d, 1).ToString(Transit.Inv), "mi");
        }

        object Near(string type, Place s, string routeid, string routedesc, List<(Trip t, int i, DateTime at)> arr)
        {
            var a = arr[0];
            return new
            {
                type, stopid = s.Id, routeid, direccion = a.t.P.Dir, stopdescription = type == "Bus" ? s.Name : a.t.P.RouteName, routedescription = routedesc, color = a.t.P.Color,
                HeadTimeList = arr.Select(x => new { headsign = x.t.Headsign, time = string.Join(" ", TimeOf(x.at)), vehicleid = Veh(x.t) }),
                HeadSign = a.t.Headsign, TimeStr = TimeOf(a.at)[0], TimeUnit = TimeOf(a.at)[1], vehicleid = Veh(a.t)
            };
        }

        IEnumerable<JsonNode> Alerts(string type, string typeId) => Arr(T.Data, "alerts").Where(a => (string)a["type"] == type && (typeId == null || (string)a["typeId"] == typeId));

        string AlertText(string type, string typeId) => Alerts(type, typeId).Any() ? string.Join("\n", Alerts(type, typeId).Select(a => (string)a["msg"])) : null;

        IEnumerable<JsonNode> Facilities(string station) => Arr(T.Data, "facilities").Where(f => station == null || (string)f["station"] == station);

        string FacilityDesc(JsonNode f)
        {
            var h = T.Now().Date.AddHours(T.Now().Hour);
            return $"Out of service since {h.AddHours((int)f["since"]).ToString("ddd h:mm tt", Transit.Inv)}; expected back {h.AddHours((int)f["back"]).ToString("ddd h:mm tt", Transit.Inv)}";
        }

        string FacilityText(string station) => Facilities(station).Any() ? string.Join("\n", Facilities(station).Select(f => f["name"] + ": " + FacilityDesc(f))) : null;

        IEnumerable<JsonNode> BusRoutesNear(Place s, double miles) => Arr(T.Data, "busRoutes").Where(r => Pat("Bus").Any(p => p.RouteId == r["id"].ToString() && p.Stops.Any(b => Mi(s, b) <= miles)));

        int Free(int cap, int share)
        {
            var n = T.Now();
            double h = n.Hour + n.Minute / 60.0, f = h < 6 ? 0.1 : h < 9 ? 0.1 + (h - 6) * 0.27 : h < 16 ? 0.9 : h < 20 ? 0.9 - (h - 16) * 0.17 : 0.2;
            return (int)(cap / share * (1 - (Transit.ServiceOf(n) == "WK" ? f : f / 2)));
        }

        object Garage(int cap) => new
        {
            AvailableCount = Free(cap, 1).ToString(), DisabledCount = Free(cap, 40).ToString(), StrollerCount = Free(cap, 100).ToString(),
            TimeStampValue = Transit.Clock(T.Now().AddMinutes(-(T.Now().Minute % 5)).AddSeconds(-T.Now().Second))
        };

        object Station(Place s, double? lat, double? lon)
        {
            var d = Dist(lat, lon, s);
            var lines = Pat("Rail").Where(p => p.Stops.Contains(s));
            int order = T.RailStations.IndexOf(s) + 1;
            return new
            {
                StationID = s.Id, Station = s.Name, StationIDshow = s.Code, SB_OrderNum = T.RailStations.Count + 1 - order, NB_OrderNum = order, Address = s.Text("address"), City = s.Text("city"),
                State = "FL", Zip = (long)s.Info["zip"], ConnectingOther = string.Join(", ", BusRoutesNear(s, 0.3).Select(r => "Route " + r["alias"])), PlacesOfInterest = s.Text("poi"),
                Other = s.Text("other") ?? string.Join(", ", lines.Select(p => p.RouteName).Distinct()), Parking = s.Text("parking"), Airport = (long?)s.Info["airport"] ?? 0,
                TriRail = (long?)s.Info["trirail"] ?? 0, LongTermParking = s.Info["garage"] != null ? 1 : 0, svLatitude = s.Lat, svLongitude = s.Lon, svHeading = 0,
                Latitude = s.Lat, Longitude = s.Lon, Direction = "", Distance = d.d, DistanceText = d.text, DistanceUnit = d.unit, Color = lines.First().Color
            };
        }

        object MoverStation(Place s, double? lat, double? lon)
        {
            var d = Dist(lat, lon, s);
            var loops = Pat("Mover").Where(p => p.Stops.Contains(s));
            return new
            {
                StationID = s.Id, Station = s.Name, StationIDshow = s.Code, Address = s.Text("address"), City = "Melvaria", State = "FL", Zip = 33131,
                ConnectingOther = string.Join(", ", BusRoutesNear(s, 0.3).Select(r => "Route " + r["alias"])), PlacesOfInterest = s.Text("poi"),
                Other = s.Text("other") ?? string.Join(", ", loops.Select(p => p.RouteName)), SvLatitude = s.Lat, svLongitude = s.Lon, svHeading = 0,
                Latitude = s.Lat, Longitude = s.Lon, Direction = "", Distance = d.d, DistanceText = d.text, DistanceUnit = d.unit, Color = loops.First().Color
            };
        }

        static IEnumerable<object> Shape(Pattern p, string shapeId, string loop) => p.Stops.Select((s, i) => new
        {
            ShapeID = shapeId, DirectionName = p.Dir, Latitude = s.Lat, Longitude = s.Lon, OrderNum = i + 1, Color = p.Color, LoopID = loop
        });

        object Tracker((Trip t, int i, DateTime at) a) => new
        {
            RouteID = decimal.Parse(a.t.P.RouteId), RouteName = a.t.P.Alias, Direction = a.t.P.Dir, Estimate = Min(a.at).ToString(), TimeEst = Min(a.at), ArrivalTime = a.at,
            VehicleID = a.t.Live ? a.t.Vehicle : 0, VehicleName = a.t.Live ? a.t.Vehicle.ToString() : "Scheduled", Headsign = a.t.Headsign, EstType = a.t.Live ? "RT" : "SCH",
            Color = a.t.P.Color, MessageAlert = AlertText("Metrobus", a.t.P.RouteId)
        };

        public void Map(WebApplication app)
        {
            app.Use(async (c, next) =>
            {
                var path = c.Request.Path.Value ?? "";
                bool open = c.Request.Method == "GET" && path.StartsWith("/transitwatch/photos/");
                if ((path.StartsWith("/v1/") || path.StartsWith("/transitwatch/")) && !open && User(c) == null)
                {
                    c.Response.StatusCode = 401;
                    return;
                }
                await next();
            });
            app.MapPost("/token", async (HttpContext c) =>
            {
                var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
                string id = f?["client_id"];
                if ((string)f?["grant_type"] != "client_credentials" || string.IsNullOrEmpty(id))
                {
                    return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
                }
                var token = Guid.NewGuid().ToString("N");
                lock (sync)
                {
                    tokens[token] = (id, DateTime.UtcNow.AddHours(1));
                }
                return Results.Json(new { access_token = token, token_type = "bearer", expires_in = 3600, userName = id });
            });
            MapTransit(app);
            MapContent(app);
            MapAccounts(app);
            MapAds(app);
            MapTransitWatch(app);
        }

        void MapTransit(WebApplication app)
        {
            app.MapGet("/v1/stops/nearby", (double? lat, double? lon, string type) =>
            {
                double la = lat ?? 0, lo = lon ?? 0;
                bool all = type == null || type.Equals("All", OIC);
                var res = new List<(double d, object o)>();
                foreach (var p in Pat("Bus").Where(p => all || type.Equals("Bus", OIC)))
                {
                    var s = p.Stops.Take(p.Stops.Length - 1).OrderBy(x => Transit.Miles(la, lo, x)).First();
                    var arr = T.Arrivals(x => x == p, s.Id, 120, true).Take(3).ToList();
                    if (Transit.Miles(la, lo, s) <= 0.5 && arr.Count > 0)
                    {
                        res.Add((Transit.Miles(la, lo, s), Near("Bus", s, p.RouteId, p.Alias, arr)));
                    }
                }
                foreach (var (mode, list, radius) in new[] { ("Rail", T.RailStations, 3.0), ("Mover", T.MoverStations, 1.5) }.Where(m => all || type.Equals(m.Item1, OIC)))
                {
                    foreach (var s in list.Where(x => Transit.Miles(la, lo, x) <= radius).OrderBy(x => Transit.Miles(la, lo, x)).Take(3))
                    {
                        var arr = T.Arrivals(x => x.Mode == mode, s.Id, 60, true).Take(4).ToList();
                        if (arr.Count > 0)
                        {
                            res.Add((Transit.Miles(la, lo, s), Near(mode, s, s.Id, s.Name, arr)));
                        }
                    }
                }
                return res.OrderBy(r => r.d).Select(r => r.o);
            });
            app.MapGet("/v1/routes/nearby", (double? lat, double? lon, string type) => Arr(T.Data, "busRoutes")
                .Select(r => (r, d: Pat("Bus").Where(p => p.RouteId == r["id"].ToString()).SelectMany(p => p.Stops).Min(s => Transit.Miles(lat ?? 0, lon ?? 0, s))))
                .Where(x => x.d <= 1).OrderBy(x => x.d)
                .Select(x => new { route = (int)x.r["id"], alias = (string)x.r["alias"], route_long_name = (string)x.r["long"], RouteOrder = x.r["sort"].ToString(), RouteColor = (string)x.r["color"] }));
            app.MapGet("/v1/routes", (int? id) => Arr(T.Data, "busRoutes").Where(r => id == null || (int)r["id"] == id).Select(r => new
            {
                RouteID = (int)r["id"], RouteShortName = (string)r["alias"], RouteAlias = (string)r["alias"], RouteAliasLong = (string)r["long"], RouteStopAlias = (string)r["alias"],
                RouteDescription = (string)r["desc"], RouteColor = (string)r["color"], Bike = (string)r["bike"], Wheelchair = (string)r["wheelchair"], Metrorail = (string)r["metrorail"],
                Airport = (string)r["airport"], SortOrder = (double)r["sort"], BusTracker = 1
            }));
            app.MapGet("/v1/routes/{id:int}/stops", (int id, double? lat, double? lon, string direction) =>
                Pat("Bus").Where(p => p.RouteId == id.ToString() && (direction == null || p.Dir == direction)).SelectMany(p => p.Stops.Select((s, i) =>
                {
                    var d = Dist(lat, lon, s);
                    return new
                    {
                        RouteId = id, StopID = int.Parse(s.Id), StopName = s.Name, StopIDStr = s.Id, Sequence = i + 1, Latitude = s.Lat, Longitude = s.Lon, Direction = p.Dir,
                        Distance = d.d, DistanceText = d.text, DistanceUnit = d.unit, Color = p.Color
                    };
                })));
            app.MapGet("/v1/routes/{id:int}/shapes", (int id) =>
                Pat("Bus").Where(p => p.RouteId == id.ToString()).SelectMany(p => Shape(p, p.RouteId + "-" + Transit.Heading(p.Stops[0], p.Last), null)));
            app.MapGet("/v1/routes/{id:int}/positions", (int id, string direction, string vehicle) =>
                T.Positions(p => p.Mode == "Bus" && p.RouteId == id.ToString() && (direction == null || p.Dir == direction))
                .Where(x => vehicle == null || x.t.Vehicle.ToString() == vehicle).Select(x => new
                {
                    Speed = "18", TrainID = (double)x.t.Vehicle, Car1 = "", Car2 = "", Latitude = x.lat, Longitude = x.lon, ShapeId = x.t.P.RouteId + "-" + Transit.Heading(x.t.P.Stops[0], x.t.P.Last),
                    RouteColor = x.t.P.Color, ServiceDirection = x.t.P.Dir, Service = Transit.Heading(x.t.P.Stops[0], x.t.P.Last), Direction = Transit.Heading(x.t.P.Stops[x.seg], x.t.P.Stops[x.seg + 1]), Name = x.t.Vehicle.ToString(),
                    RouteAliasShort = x.t.P.Alias, TripHeadsign = x.t.Headsign, LocationUpdatedDiff = (x.t.Vehicle % 30) + " s", LocationUpdated = T.Now().AddSeconds(-(x.t.Vehicle % 30))
                }));
            app.MapGet("/v1/bus/tracker", (int routeId, string direction, int stopId) =>
                T.Arrivals(p => p.Mode == "Bus" && p.RouteId == routeId.ToString() && (direction == null || p.Dir == direction), stopId.ToString(), 120, true).Take(5).Select(Tracker));
            app.MapGet("/v1/bus/stops/{stopId}/estimates", (string stopId, int? routeId) =>
                T.Arrivals(p => p.Mode == "Bus" && (routeId == null || p.RouteId == routeId.ToString()), stopId, 120, true).Take(10).Select(Tracker));
            app.MapGet("/v1/rail/stations", (double? lat, double? lon, int? id) =>
                T.RailStations.Where(s => id == null || s.Id == id.ToString()).OrderBy(s => (lat ?? 0) == 0 ? 0 : Transit.Miles(lat.Value, lon ?? 0, s)).Select(s => Station(s, lat, lon)));
            app.MapGet("/v1/rail/stations/{id}/tracks", (string id, string direction) =>
            {
                var s = T.RailStations.FirstOrDefault(x => x.Id == id);
                if (s == null)
                {
                    return Results.NotFound();
                }
                return Results.Ok(T.Arrivals(p => p.Mode == "Rail" && (direction == null || p.Dir == direction), id, 90, true)
                    .GroupBy(a => a.t.P.Dir).OrderBy(g => g.Key).SelectMany(g => g.Take(3)).Select(a => Near("Rail", s, s.Id, a.t.P.RouteName, new List<(Trip, int, DateTime)> { a })));
            });
            app.MapGet("/v1/rail/stations/{id}/facilityalerts", (string id) =>
            {
                var s = T.RailStations.FirstOrDefault(x => x.Id == id);
                if (s == null)
                {
                    return Results.NotFound();
                }
                var alerts = Pat("Rail").Where(p => p.Stops.Contains(s)).Select(p => p.RouteId).Distinct().SelectMany(l => Alerts("Metrorail", l)).ToList();
                return Results.Ok(new
                {
                    MessageAlert = alerts.Any() ? string.Join("\n", alerts.Select(a => (string)a["msg"])) : null, MessageFacilities = FacilityText(id), MessageParking = s.Text("parking"),
                    GarageParking = s.Info["garage"] != null ? Garage((int)s.Info["garage"]) : null, Alerts = alerts.Select(a => new { Message = (string)a["msg"] })
                });
            });
            app.MapGet("/v1/rail/shapes", (string lineId) => Pat("Rail").Where(p => p.Dir == "Northbound" && (lineId == null || p.RouteId == lineId)).SelectMany(p => Shape(p, p.RouteId, null)));
            app.MapGet("/v1/rail/positions", () => T.Positions(p => p.Mode == "Rail").Select(x => new
            {
                Speed = "45", TrainID = (double)x.t.Vehicle, Car1 = (x.t.Vehicle * 10 + 1).ToString(), Car2 = (x.t.Vehicle * 10 + 2).ToString(), Car3 = (x.t.Vehicle * 10 + 3).ToString(),
                Car4 = (x.t.Vehicle * 10 + 4).ToString(), Car5 = "", Car6 = "", Latitude = x.lat, Longitude = x.lon, ShapeId = x.t.P.RouteId, RouteColor = x.t.P.Color,
                ServiceDirection = x.t.P.Dir == "Northbound" ? "NB" : "SB", Service = x.t.P.RouteName, Direction = x.t.P.Dir, Name = x.t.P.RouteName.Replace(" Line", ""), LineID = x.t.P.RouteId,
                CarsUpdated = T.Now(), OutOfService = 0
            }));
            app.MapGet("/v1/mover/stations", (double? lat, double? lon, int? id) =>
                T.MoverStations.Where(s => id == null || s.Id == id.ToString()).OrderBy(s => (lat ?? 0) == 0 ? 0 : Transit.Miles(lat.Value, lon ?? 0, s)).Select(s => MoverStation(s, lat, lon)));
            app.MapGet("/v1/mover/stations/{id}/tracks", (string id) =>
            {
                var s = T.MoverStations.FirstOrDefault(x => x.Id == id);
                if (s == null)
                {
                    return Results.NotFound();
                }
                var alerts = Alerts("Metromover", null).Select(a => new { Message = (string)a["msg"] }).ToList();
                return Results.Ok(T.Arrivals(p => p.Mode == "Mover", id, 60, true).GroupBy(a => (a.t.P.RouteId, Transit.Heading(a.t.P.Stops[a.i], a.t.P.Stops[a.i + 1]))).Select(g =>
                {
                    var a1 = g.First();
                    var a2 = g.Skip(1).FirstOrDefault();
                    return new
                    {
                        LoopID = a1.t.P.RouteId, LoopName = a1.t.P.RouteName, Color = a1.t.P.Color, Direction = DirName(g.Key.Item2), Estimate1 = Min(a1.at).ToString(), Time1Est = Min(a1.at),
                        ArrivalTime1 = a1.at, Time1_Train = (double)a1.t.Vehicle, Time1_Train_OutOfService = 0, Estimate2 = a2.t == null ? "" : Min(a2.at).ToString(),
                        Time2Est = a2.t == null ? 0 : Min(a2.at), ArrivalTime2 = a2.at, Time2_Train = a2.t == null ? 0 : (double)a2.t.Vehicle, Time2_Train_OutOfService = 0,
                        MinutesToArrive = Min(a1.at), MessageAlert = AlertText("Metromover", a1.t.P.RouteId), MessageFacilities = FacilityText(id), Alerts = alerts
                    };
                }));
            });
            app.MapGet("/v1/mover/shapes", () => Pat("Mover").SelectMany(p => Shape(p, p.RouteId, p.RouteId)));
            app.MapGet("/v1/mover/positions", () => T.Positions(p => p.Mode == "Mover").Select(x => new
            {
                Speed = "12", TrainID = (double)x.t.Vehicle, Car1 = x.t.Vehicle.ToString(), Car2 = "", Latitude = x.lat, Longitude = x.lon, ShapeId = x.t.P.RouteId, RouteColor = x.t.P.Color,
                ServiceDirection = Transit.Heading(x.t.P.Stops[x.seg], x.t.P.Stops[x.seg + 1]), Service = x.t.P.RouteName, Direction = DirName(Transit.Heading(x.t.P.Stops[x.seg], x.t.P.Stops[x.seg + 1])),
                Name = x.t.P.RouteName.Replace(" Loop", ""), LoopID = x.t.P.RouteId, CarsUpdated = T.Now(), OutOfService = 0
            }));
            app.MapGet("/v1/stations/{id}/connecting", (string id) =>
            {
                var place = T.RailStations.Concat(T.MoverStations).FirstOrDefault(s => s.Id == id);
                var from = place != null ? new[] { place } : Pat("Bus").Where(p => p.RouteId == id).SelectMany(p => p.Stops).ToArray();
                var near = from.SelectMany(f => BusRoutesNear(f, place != null ? 0.3 : 0.15)).Where(r => r["id"].ToString() != id).Distinct();
                return near.OrderBy(r => (double)r["sort"]).Select(r => new { RouteID = (int)r["id"], RouteAlias = (string)r["alias"], RouteColor = (string)r["color"], SortOrder = (decimal)r["sort"] });
            });
            app.MapGet("/v1/services", (string type, string routeId) =>
            {
                var ids = Pat(type ?? "Bus").Where(p => p.RouteId == routeId || (p.Mode != "Bus" && p.Stops.Any(s => s.Id == routeId)))
                    .SelectMany(p => p.Service.Where(kv => kv.Value.AsArray().Any(r => (int)r[1] > 0)).Select(kv => kv.Key)).ToList();
                return Arr(T.Data, "services").Where(s => ids.Contains((string)s[0])).Select(s => new { ServiceID = (string)s[0], ServiceName = (string)s[1], ServiceOrder = (int)s[2] });
            });
            app.MapGet("/v1/schedules", (string type, string routeId, string service, string direction, string stopId, string stationId2, string tripId) =>
            {
                type ??= "Bus";
                service ??= Transit.ServiceOf(T.Now());
                var from = type == "Bus" ? stopId : routeId;
                var rows = new List<(int min, object o)>();
                foreach (var p in Pat(type).Where(p => (direction == null || p.Dir == direction) && (type == "Bus" ? p.RouteId == routeId : p.Stops.Any(s => s.Id == routeId))))
                {
                    int i = from == null ? 0 : Array.FindIndex(p.Stops, s => s.Id == from);
                    if (i < 0 || (tripId == null && i == p.Stops.Length - 1))
                    {
                        continue;
                    }
                    foreach (var (k, start) in T.Starts(p, service))
                    {
                        string trip = T.TripId(p, service, k).ToString(), line = type == "Bus" ? p.Alias : p.RouteId;
                        int j = tripId == null ? i : stationId2 == null ? p.Stops.Length - 1 : Array.FindIndex(p.Stops, i, s => s.Id == stationId2);
                        for (int n = i; n <= j && (tripId == null || tripId == trip); n++)
                        {
                            int m = start + (int)p.Offsets[n];
                            rows.Add((m, new { SchedTime = Transit.Clock(m), Destination = tripId == null ? p.Last.Name : p.Stops[n].Name, TripID = int.Parse(trip), LineID = line }));
                        }
                    }
                }
                return rows.OrderBy(r => r.min).Select(r => r.o);
            });
        }
    }
}
