// Stand-in for the app's server (mobileapi.example): texts and links, accounts, wallet and store billing, ads and stars (cubicinteractive), TransitWatch, files and pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace MobileApi
{
    public partial class Api
    {
        void MapContent(WebApplication app)
        {
            app.MapGet("/v1/alerts", (int? id, string route) => Arr(T.Data, "alerts").Where(a => (id == null || (int)a["id"] == id) && (route == null || (string)a["typeId"] == route)).Select(a =>
            {
                var stamp = T.Now().AddMinutes(-(int)a["ago"]);
                return new
                {
                    ID = (decimal)(int)a["id"], Message = (string)a["msg"], MessageStamp = stamp, TypeID = (string)a["typeId"], Type = (string)a["type"], DateStr = stamp.ToString("MM/dd/yyyy", Transit.Inv),
                    TimeStr = Transit.Clock(stamp), Route = T.Patterns.FirstOrDefault(p => p.RouteId == (string)a["typeId"])?.Alias, MessageTypeID = (int)a["msgType"], DelayTime = (string)a["delay"]
                };
            }));
            app.MapGet("/v1/serviceupdates", (int? id, string route) => Arr(T.Data, "serviceUpdates")
                .Where(u => (int)u["from"] <= 0 && (int)u["to"] >= 0 && (id == null || (int)u["id"] == id) && (route == null || (string)u["typeId"] == route)).Select(u => new
                {
                    ID = (decimal)(int)u["id"], Title = (string)u["title"], ServiceUpdate = (string)u["text"], ServiceUpdateType = (string)u["type"], ServiceUpdateTypeID = (string)u["typeId"],
                    InEffect = T.Now().Date.AddDays((int)u["from"]), ExpireDate = T.Now().Date.AddDays((int)u["to"])
                }));
            app.MapGet("/v1/facilities", () => Facilities(null).Select(f => new
            {
                LocationName = (string)f["name"], Mover = (int?)f["mover"] ?? 0, Rail = (int?)f["rail"] ?? 0, Type = (string)f["type"], StationID = (string)f["station"], Description = FacilityDesc(f)
            }));
            app.MapGet("/v1/parkandride", (double? lat, double? lon) => Arr(T.Data, "parkRides").Select((p, i) =>
            {
                var st = T.RailStations.FirstOrDefault(s => s.Id == (string)p["station"] && s.Info["garage"] != null);
                var place = new Place { Lat = (double)p["lat"], Lon = (double)p["lon"] };
                return new
                {
                    Id = i + 1, Name = (string)p["name"], Description = (string)p["desc"] + (st == null ? "" : $" {Free((int)st.Info["garage"], 1)} spaces free now."),
                    Latitude = place.Lat, Longitude = place.Lon, DistanceToMe = Math.Round(Dist(lat, lon, place).d, 1)
                };
            }).OrderBy(p => p.DistanceToMe));
            app.MapGet("/v1/additionalinfo/{type}", (HttpContext c, string type, string lang) =>
            {
                // the text in the rider's language where one is written (additionalInfo_fr), else the English one
                var kv = new[] { "additionalInfo_" + lang, "additionalInfo" }.Select(n => T.Content[n]?.AsObject().FirstOrDefault(k => k.Key.Equals(type, OIC)) ?? default).FirstOrDefault(k => k.Value != null);
                return kv.Value == null ? Results.NotFound() : Results.Ok(new { InfoType = type, InfoContent = R(c, kv.Value.ToString()) });
            });
            app.MapGet("/v1/links/{type}", (HttpContext c, string type, string v1, string v2, string v3, string v4, string v5) =>
            {
                var kv = T.Content["links"].AsObject().FirstOrDefault(k => k.Key.Equals(type, OIC));
                var args = new object[] { v1, v2, v3, v4, v5 }.Select(v => Uri.EscapeDataString((string)v ?? "")).ToArray();
                return kv.Value == null ? Results.NotFound() : Results.Ok(new[] { string.Format(R(c, kv.Value.ToString()), args) });
            });
            app.MapGet("/v1/feedbacktypes", (HttpContext c) => Arr(T.Content, "feedbackTypes").Select(f => new
            {
                FeedbackType = (string)f[0], FeedbackLink = Root(c) + "/pages/feedback?type=" + Uri.EscapeDataString((string)f[0]), FeedbackContent = (string)f[1], OrderNum = (int)f[2]
            }));
            app.MapGet("/v1/popup", () => Arr(T.Content, "popups").First(p => string.IsNullOrEmpty(popup) || p["Id"].ToString() == popup));
            app.MapGet("/v1/updateslog", () => Arr(T.Content, "updateLog").Select(u => new { Id = (int)u[0], DateUpdated = DateTime.Parse((string)u[1], Transit.Inv), UpdateType = (string)u[2] }));
            app.MapPost("/v1/appcounter", () => true);
            app.MapGet("/files/{name}", (string name) =>
            {
                var b64 = T.Accounts["files"][name];
                var html = T.Accounts["htmlAds"][name];
                if (b64 != null)
                {
                    return Results.File(Convert.FromBase64String((string)b64), "image/png");
                }
                if (html != null)
                {
                    var ms = new MemoryStream();
                    using (var z = new ZipArchive(ms, ZipArchiveMode.Create, true))
                    using (var w = new StreamWriter(z.CreateEntry("index.html").Open()))
                    {
                        w.Write((string)html);
                    }
                    return Results.File(ms.ToArray(), "application/zip", name);
                }
                if (Arr(T.Accounts, "ads").Any(a => (string)a["file"] == name && ((string)a["mime"]).StartsWith("video")))
                {
                    // This stub answers a video ad file with a few header bytes followed by plain
                    // text, labelled video/mp4, so a player gets nothing it can show, unlike a
                    // real ad server, which sends the ad's actual video.
                    return Results.File(Encoding.ASCII.GetBytes("\0\0\0\x18ftypmp42 stand-in video, 15 seconds"), "video/mp4");
                }
                if (name == "systemmap-metrorail.pdf")
                {
                    var lines = Pat("Rail").Where(p => p.Dir == "Northbound").Select(p => p.RouteName + ": " + string.Join(" - ", p.Stops.Select(s => s.Name)));
                    // This stub's system map holds only a PDF header, comment lines listing each
                    // northbound rail line's stops, and the end marker, with no page objects, so a
                    // viewer shows no drawn map, unlike a real map file.
                    return Results.File(Encoding.ASCII.GetBytes("%PDF-1.4\n% Metrorail system map\n% " + string.Join("\n% ", lines) + "\n%%EOF\n"), "application/pdf");
                }
                return Results.NotFound();
            });
            app.MapGet("/pages/{name}", (HttpContext c, string name, string route, string mode, string station, string from, string to) =>
            {
                string title, body;
                Func<IEnumerable<string>, string> ul = items => "<ul>" + string.Concat(items.Select(i => "<li>" + WebUtility.HtmlEncode(i) + "</li>")) + "</ul>";
                if (name == "routemap" || (name == "map" && (mode ?? "bus") == "bus"))
                {
                    var pats = Pat("Bus").Where(p => route == null || p.RouteId == route).ToList();
                    title = route == null ? "Metrobus system map" : "Route " + route + " map";
                    body = string.Concat(pats.Select(p => $"<h3>{p.Alias} {p.RouteName} {p.Dir}</h3>" + ul(p.Stops.Select(s => $"{s.Name} (stop {s.Id})"))));
                }
                else if (name == "map")
                {
                    var pats = Pat(mode == "rail" ? "Rail" : "Mover").Where(p => p.Mode == "Mover" || p.Dir == "Northbound").ToList();
                    title = (mode == "rail" ? "Metrorail" : "Metromover") + " map";
                    body = string.Concat(pats.Select(p => $"<h3>{p.RouteName}</h3>" + ul(p.Stops.Select(s => s.Id == station ? s.Name + " (you are here)" : s.Name))));
                }
                else if (name == "tripplanner")
                {
                    title = "Trip Planner";
                    var stops = T.Patterns.SelectMany(p => p.Stops.Select((s, i) => (p, s, i))).ToList();
                    // The origin is a stop name, or "lat,lon" (the rider's location): then every stop within half a mile.
                    var ll = (from ?? "").Split(',').Select(v => double.TryParse(v, System.Globalization.NumberStyles.Float, Transit.Inv, out double d) ? d : double.NaN).ToArray();
                    bool origin(Place s) => ll.Length == 2 && !ll.Any(double.IsNaN) ? Transit.Miles(ll[0], ll[1], s) <= 0.5 : !string.IsNullOrEmpty(from) && s.Name.Contains(from, OIC);
                    var trips = stops.Where(a => origin(a.s))
                        .SelectMany(a => stops.Where(b => b.p == a.p && b.i > a.i && !string.IsNullOrEmpty(to) && b.s.Name.Contains(to, OIC)).Take(1).Select(b => (a, b)))
                        .Select(x => (x, next: T.Arrivals(p => p == x.a.p, x.a.s.Id, 180, true).FirstOrDefault()))
                        .Where(x => x.next.t != null).OrderBy(x => x.next.at).Take(3);
                    body = $"<p>From {WebUtility.HtmlEncode(from)} to {WebUtility.HtmlEncode(to)}</p>" + ul(trips.Select(x => $"{x.x.a.p.Mode} {x.x.a.p.Alias} {x.x.a.p.Dir}: leave {x.x.a.s.Name} at {Transit.Clock(x.next.at)}, arrive {x.x.b.s.Name} at {Transit.Clock(x.next.t.Times[x.x.b.i])}"));
                    body += trips.Any() ? "" : "<p>No direct trip found.</p>";
                }
                else if (T.Content["pages"][name] is JsonArray page)
                {
                    title = (string)page[0];
                    body = "<p>" + WebUtility.HtmlEncode((string)page[1]) + "</p>" + ul(c.Request.Query.Select(q => q.Key + ": " + q.Value));
                }
                else
                {
                    return Results.NotFound();
                }
                return Html(title, body);
            });
        }

        static IResult Html(string title, string body) =>
            Results.Content($"<!DOCTYPE html><html><head><title>{WebUtility.HtmlEncode(title)}</title></head><body><h1>{WebUtility.HtmlEncode(title)}</h1>{body}</body></html>", "text/html");

        JsonNode Account(string customerUniqueId) => Arr(T.Accounts, "accounts").FirstOrDefault(a => customerUniqueId != null && (string)a["customerUniqueId"] == customerUniqueId);

        object Auth(JsonNode a, string error) => new
        {
            customerId = (string)a?["customerId"], authCode = a == null ? null : Guid.NewGuid().ToString("N").Substring(0, 8), CustomerUniqueid = (string)a?["customerUniqueId"],
            IsOptedIn = (bool?)a?["optedIn"] ?? false, usernameErrors = a == null ? error : "Successful"
        };

        object NotActive(Pass p)
        {
            var a = Account(p.Customer);
            return new
            {
                Id = p.Id, Customer_ID = int.Parse((string)a["customerId"]), Email_Address = (string)a["username"], Sales_NBR = p.Sales, PassPort_ID = (object)null,
                Status = p.Activated == null ? "Not Active" : p.Expires > T.Now() ? "Active" : "Expired", Fare_Instrument_ID = (int)p.Product["id"],
                Short_Description = (string)p.Product["short"], Long_Description = (string)p.Product["long"], Inserted_dtm = p.Bought, Updated_dtm = p.Activated ?? p.Bought,
                Customer_Unique_id = p.Customer, ImageName = p.Product["image"] + ".png"
            };
        }

        void MapAccounts(WebApplication app)
        {
            app.MapPost("/v1/account/authenticate", (JsonElement b) =>
            {
                var a = Arr(T.Accounts, "accounts").FirstOrDefault(x => ((string)x["username"]).Equals(S(b, "username") ?? "", OIC));
                return Auth(a != null && (string)a["password"] == S(b, "password") ? a : null, "Invalid username or password.");
            });
            app.MapGet("/v1/account/isauthenticated", (string mobileUniqueId, string customerUniqueId) => Auth(Account(customerUniqueId), "Not signed in."));
            app.MapGet("/v1/wallet/purchased", (string customerUniqueId) =>
            {
                lock (sync)
                {
                    return Account(customerUniqueId) == null ? Results.Unauthorized() : Results.Ok(passes.Where(p => p.Customer == customerUniqueId && p.Activated == null).Select(NotActive).ToList());
                }
            });
            app.MapGet("/v1/wallet/active", (string customerUniqueId, string lang) =>
            {
                var a = Account(customerUniqueId);
                var now = T.Now();
                lock (sync)
                {
                    return a == null ? Results.Unauthorized() : Results.Ok(new
                    {
                        data = passes.Where(p => p.Customer == customerUniqueId && p.Activated != null && p.Expires > now).Select(p => new
                        {
                            id = p.Id, expiration_timestamp = p.Expires.Value, fare_type_id = p.Product["id"].ToString(),
                            qr_data = new
                            {
                                Id = "PP" + p.Sales, EasyPassId = p.Id.ToString(), Time = now.ToString("yyyyMMddHHmmss"), Loc = p.Loc, Lang = lang ?? "en",
                                TD = $"MT1|{p.Id}|{p.Product["id"]}|{p.Expires:yyyyMMddHHmm}|{(p.Id * 7919 + (int)p.Product["id"]) % 100000:D5}"
                            },
                            Type = (string)p.Product["long"], ImageName = p.Product["image"] + ".png", BarcodeImageName = "", Text1 = (string)p.Product["long"],
                            Text2 = "Valid until " + p.Expires.Value.ToString("ddd MMM d, h:mm tt", Transit.Inv), Text3 = a["firstName"] + " " + a["lastName"], ExternalBarcode = false, RefreshSeconds = 30
                        }).ToList()
                    });
                }
            });
            app.MapGet("/v1/wallet/easycards", (string customerUniqueId) =>
            {
                var a = Account(customerUniqueId);
                return a == null ? Results.Unauthorized() : Results.Ok(new
                {
                    customerId = (string)a["customerId"], transitMedia = a["cards"].AsArray().Select(c => new { mediaSerialNbr = (string)c[0], mediaNickName = (string)c[1] })
                });
            });
            app.MapPost("/v1/wallet/activate", (JsonElement b) =>
            {
                lock (sync)
                {
                    var p = passes.FirstOrDefault(x => x.Id.ToString() == S(b, "pass_id") && x.Customer == S(b, "customer_id") && x.Activated == null);
                    if (p == null)
                    {
                        return Results.Json(false, statusCode: 400);
                    }
                    p.Activated = T.Now();
                    p.Expires = p.Activated.Value.AddHours((int)p.Product["hours"]);
                    p.Loc = S(b, "lat") + "," + S(b, "lon");
                    return Results.Json(true);
                }
            });
            app.MapGet("/v1/codeimages/{type}", (string type) => T.Accounts["codeImages"][type] is JsonNode n ? Results.Json((string)n) : Results.NotFound());
            // The agency's store, account and rewards sites (transitstore.example, rewards.example), which the phone points here: a plain page that says which page it is
            // and for whom, with the fare products where they are sold. It takes no payment and redeems nothing.
            app.MapGet("/mobileview/index", (string Option, string CustomerUniqueid) =>
            {
                var a = Account(CustomerUniqueid);
                var products = Option == "products" || Option == "easypass" ? "<ul>" + string.Concat(Arr(T.Accounts, "fareProducts").Select(f => $"<li>{f["long"]}: ${((decimal)f["price"]).ToString("0.00", Transit.Inv)}</li>")) + "</ul>" : "";
                return Html("Page: " + Option, "<p>" + WebUtility.HtmlEncode(a == null ? "Nobody is logged in." : $"Account: {a["firstName"]} {a["lastName"]}") + "</p>" + products + "<p>No payment is taken here.</p>");
            });
            // The Transit Store's billing: the only way a purchased pass comes to exist.
            app.MapPost("/store/purchases", (JsonElement b) =>
            {
                var a = Account(S(b, "customerUniqueId")) ?? Arr(T.Accounts, "accounts").FirstOrDefault(x => ((string)x["username"]).Equals(S(b, "username") ?? "", OIC));
                var product = Arr(T.Accounts, "fareProducts").FirstOrDefault(f => f["id"].ToString() == S(b, "fareId"));
                int.TryParse(S(b, "quantity") ?? "1", out int n);
                if (a == null || product == null || n < 1 || n > 10)
                {
                    return Results.BadRequest(new { error = "customerUniqueId or username, fareId and quantity 1-10 are required" });
                }
                lock (sync)
                {
                    int sales = 90000 + passes.Count;
                    var made = Enumerable.Range(0, n).Select(i => new Pass { Id = 5001 + passes.Count + i, Sales = sales, Customer = (string)a["customerUniqueId"], Product = product, Bought = T.Now() }).ToList();
                    passes.AddRange(made);
                    return Results.Json(made.Select(NotActive).ToList(), statusCode: 201);
                }
            });
        }

        void MapAds(WebApplication app)
        {
            var slotTurns = new Dictionary<string, int>();
            app.MapPost("/v1/cubicinteractive/getadinsertion", (HttpContext c, JsonElement b) =>
            {
                string slot = S(b, "slotid");
                var ads = Arr(T.Accounts, "ads").Where(a => a["slots"].AsArray().Any(s => (string)s == slot)).ToList();
                if (ads.Count == 0)
                {
                    return Results.NotFound();
                }
                string id = Guid.NewGuid().ToString();
                JsonNode ad;
                lock (sync)
                {
                    slotTurns[slot] = slotTurns.GetValueOrDefault(slot) + 1;
                    ad = ads[slotTurns[slot] % ads.Count];
                    insertions[id] = (ad, S(b, "customer_id"), new HashSet<string>());
                }
                var q = (string)ad["question"];
                var options = ad["options"].ToJsonString();
                return Results.Ok(new
                {
                    adFileMimeType = (string)ad["mime"], adInsertionId = id, adInsertionExpiration = T.Now().AddMinutes((int)ad["ttl"]), adAltText = (string)ad["alt"],
                    adCdnUrl = Root(c) + "/files/" + ad["file"], adClickUrl = Root(c) + "/pages/ad?advertiser=" + Uri.EscapeDataString((string)ad["advertiser"]),
                    adViewStarsAward = (int)ad["view"], adClickThruStarsAward = (int)ad["clickThru"], adPostInteractionQuestion = q, adPostInteractionOptions = options,
                    adPostInteractionStarsAward = (int)ad["survey"], adThumbnailUrl = ad["thumb"] == null ? null : Root(c) + "/files/" + ad["thumb"], adButtonText = (string)ad["button"],
                    adAdvertiserName = (string)ad["advertiser"], adTagLine = (string)ad["tag"], adUrlPreview = (string)ad["preview"],
                    adPostInteractionInfo = new { adPostInteractionQuestion = q, adPostInteractionOptions = options, adPostInteractionStarsAward = (int)ad["survey"] }
                });
            });
            app.MapPost("/v1/cubicinteractive/adresponse/{id}", (string id, JsonElement b) =>
            {
                lock (sync)
                {
                    if (!insertions.TryGetValue(id, out var ins))
                    {
                        return Results.NotFound();
                    }
                    var customer = S(b, "customer_id") ?? ins.customer;
                    var a = Account(customer);
                    var ad = ins.ad;
                    var awards = new List<object[]>();
                    if (a != null && (bool)a["optedIn"])
                    {
                        bool video = ((string)ad["mime"]).StartsWith("video");
                        if (S(b, "adViewCriteriaMet") == "true" && (!video || S(b, "adVideoComplete") == "true"))
                        {
                            awards.Add(new object[] { "Watched ad: " + ad["advertiser"], (int)ad["view"] });
                        }
                        if (DateTime.TryParse(S(b, "adClickTimestamp"), out var click) && click.Year > 2000)
                        {
                            awards.Add(new object[] { "Visited: " + ad["advertiser"], (int)ad["clickThru"] });
                        }
                        if (b.TryGetProperty("adPostInteractionResponseInfo", out var r) && !string.IsNullOrEmpty(S(r, "adPostInteractionResponse")))
                        {
                            awards.Add(new object[] { "Survey: " + ad["advertiser"], (int)ad["survey"] });
                        }
                        // Each award (view, visit, survey) once per insertion.
                        awards.RemoveAll(x => !ins.done.Add((string)x[0]));
                        if (!earned.ContainsKey(customer))
                        {
                            earned[customer] = new List<object[]>();
                        }
                        earned[customer].AddRange(awards.Select(x => new object[] { T.Now(), x[0], x[1], id }));
                    }
                    return Results.Ok(new { adInsertionId = id, starsAwarded = awards.Sum(x => (int)x[1]) });
                }
            });
            app.MapGet("/v1/cubicinteractive/consumer", (string customeruniqueid) =>
            {
                var a = Account(customeruniqueid);
                if (a == null)
                {
                    return Results.NotFound();
                }
                string cid = (string)a["customerId"];
                List<object[]> all;
                lock (sync)
                {
                    all = a["history"].AsArray().Select(h => new object[] { DateTime.Parse((string)h[0], Transit.Inv), (string)h[1], (int)h[2], null })
                        .Concat(earned.GetValueOrDefault(customeruniqueid) ?? new List<object[]>()).ToList();
                }
                int balance = 0;
                var tx = all.Select((t, i) => new
                {
                    consumerId = cid, accountId = "S" + cid, transactionId = $"T{cid}-{i + 1}", transactionType = "POSITIVE_LOAD", transactionDate = (DateTime)t[0], transactionPostedDate = (DateTime)t[0],
                    transactionDescription = (string)t[1], transactionMemo = "", transactionReason = t[3] == null ? "BONUS" : "AD", transactionAmount = (int)t[2], transactionBalance = balance += (int)t[2],
                    transitAccountId = "T" + cid, adResponseId = (string)t[3]
                }).ToList();
                tx.Reverse();
                return Results.Ok(new
                {
                    consumerId = cid, consumerEulaId = "EULA-2025", consumerEulaDate = DateTime.Parse((string)a["eula"], Transit.Inv),
                    consumerDemographicInfo = new { consumerAge = "", consumerGender = "" }, contactInfo = new { contactFirstName = (string)a["firstName"], contactLastName = (string)a["lastName"] },
                    starsAccountInfo = new[] { new { accountId = "S" + cid, consumerId = cid, issuerId = "MELVARIA", balance, transactionCount = tx.Count, starsTransaction = tx } },
                    transitAccountInfo = new[] { new { transitAccountId = "T" + cid, consumerId = cid, transitAgencyId = "MELVARIA", transitLoyaltyTierId = "1", starsAccountId = "S" + cid } }
                });
            });
        }

        static object Opt(string id, string type, string title, IEnumerable<object> items = null) => new { _id = id, type, title = new { en_US = title }, value = (object)null, items = items ?? new object[0] };

        void MapTransitWatch(WebApplication app)
        {
            const string schemaId = "5f1a00000000000000000001";
            app.MapGet("/transitwatch/reportschemas", () =>
            {
                Func<string, string, IEnumerable<object>, object> list = (id, title, items) => Opt(id, "list", title, new[] { Opt(id + "_list", "list", title, items) });
                var where = new[]
                {
                    list("lt_rail", "Metrorail station", T.RailStations.Select(s => Opt("st_" + s.Id, "option", s.Name))),
                    list("lt_mover", "Metromover station", T.MoverStations.Select(s => Opt("st_" + s.Id, "option", s.Name))),
                    list("lt_bus", "Metrobus", Arr(T.Data, "busRoutes").Select(r => Opt("rt_" + r["id"], "option", "Route " + r["alias"] + " " + r["long"]))),
                    Opt("lt_other", "list", "Somewhere else", new[] { Opt("lt_other_text", "text", "Describe the place") })
                };
                var schema = new
                {
                    _id = schemaId, agency_id = "MELVARIA", name = "Safety report",
                    items = new[]
                    {
                        Opt("tw_title", "list", "What is happening?", Arr(T.Content["transitWatch"].AsObject(), "incidentTypes").Select((t, i) => Opt("it_" + (i + 1), "option", (string)t))),
                        Opt("tw_location", "list", "Where?", new[] { Opt("tw_where", "list", "Location type", where) }),
                        Opt("tw_description", "text", "Describe what you saw"),
                        Opt("tw_photo", "photo", "Add a photo"),
                        Opt("tw_when", "group", "When", new[] { Opt("tw_occurred", "datetime", "When did it happen?") }),
                        Opt("tw_contact", "group", "Contact", new[] { Opt("tw_contact_allowed", "bool", "May we contact you?", new[] { Opt("tw_email", "text", "E-mail"), Opt("tw_name", "text", "Name"), Opt("tw_phone", "text", "Phone") }) })
                    },
                    report_summary_adapter = new
                    {
                        title_id = "tw_title", location_id = "tw_location", description_id = "tw_description", occurred_id = "tw_occurred", reporter_contact_allowed_id = "tw_contact_allowed",
                        reporter_email_id = "tw_email", reporter_name_id = "tw_name", reporter_phone_id = "tw_phone"
                    }
                };
                return new { report_schemas = new[] { schema } };
            });
            app.MapPost("/transitwatch/photos", async (HttpContext c) =>
            {
                var ms = new MemoryStream();
                var file = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync()).Files.FirstOrDefault() : null;
                await (file?.OpenReadStream() ?? c.Request.Body).CopyToAsync(ms);
                if (ms.Length == 0)
                {
                    return Results.BadRequest();
                }
                var id = Guid.NewGuid().ToString("N").Substring(0, 24);
                lock (sync)
                {
                    photos[id] = (ms.ToArray(), file?.ContentType ?? c.Request.ContentType ?? "image/jpeg");
                }
                return Results.Ok(new { _id = id, original_url = $"{Root(c)}/transitwatch/photos/{id}", thumbnail_url = $"{Root(c)}/transitwatch/photos/{id}?size=thumb" });
            });
            app.MapGet("/transitwatch/photos/{id}", (string id) =>
            {
                lock (sync)
                {
                    return photos.TryGetValue(id, out var p) ? Results.File(p.bytes, p.mime) : Results.NotFound();
                }
            });
            app.MapPost("/transitwatch/reports", (HttpContext c, JsonElement b) =>
            {
                var sum = JsonNode.Parse(b.GetRawText())?["report_summary"]?.AsObject();
                if (sum == null || string.IsNullOrEmpty((string)sum["title"]))
                {
                    return Results.BadRequest(new { error = "report_summary with a title is required" });
                }
                var now = T.Now();
                var rep = new JsonObject
                {
                    ["_id"] = Guid.NewGuid().ToString("N").Substring(0, 24), ["agency_id"] = "MELVARIA", ["report_schema_id"] = schemaId, ["user_id"] = User(c), ["type"] = "incident",
                    ["received"] = (now - new DateTime(1970, 1, 1)).TotalMilliseconds, ["inserted_time"] = now.ToString("s"), ["__v"] = 0, ["tag"] = null, ["responder_report_state_id"] = null,
                    ["assignments"] = new JsonArray(), ["internal_message_summary"] = new JsonObject { ["last_received"] = null },
                    ["chat_summary"] = new JsonObject { ["status"] = "none", ["dashboard_last_received"] = 0, ["user_last_received"] = 0 }
                };
                foreach (var k in new[] { "description", "location", "reporter_name", "reporter_email", "reporter_phone", "occurred", "reporter_contact_allowed", "sent", "started", "title", "state", "photos", "coordinate" })
                {
                    rep[k] = sum[k]?.DeepClone();
                }
                rep["display_title"] = (string)sum["title"];
                rep["items"] = JsonNode.Parse(b.GetRawText())?["report"]?["items"]?.DeepClone();
                lock (sync)
                {
                    reports.Add(rep);
                }
                return Results.Ok(Status(rep));
            });
            app.MapGet("/transitwatch/reports", (HttpContext c) =>
            {
                lock (sync)
                {
                    return reports.Where(r => (string)r["user_id"] == User(c)).Reverse().Select(Status).ToList();
                }
            });
        }

        // The status a report has reached by its age: New, then Open, then Closed.
        JsonObject Status(JsonObject r)
        {
            var copy = r.DeepClone().AsObject();
            double age = (T.Now() - new DateTime(1970, 1, 1)).TotalMilliseconds - (double)r["received"];
            var code = Arr(T.Content["transitWatch"].AsObject(), "statuses").Last(s => (int)s[0] * 60000 <= age)[1];
            copy["status_id"] = "5f3000000000000000000" + code;
            return copy;
        }
    }
}
