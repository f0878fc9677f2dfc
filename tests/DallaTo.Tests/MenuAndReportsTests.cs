using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using Xunit;

namespace DallaTo.Tests
{
    /// <summary>
    /// Tests of the Menu page and TransitWatch. Some restart the same installation after changing
    /// the environment.
    /// </summary>
    public class MenuAndReportsTests
    {
        // An installed app started again, on its Menu page (the welcome message answered).
        static Session Menu(Session s, bool install = true)
        {
            // With install false, an installation that was quit is started again as it is. The
            // tests use this to change the environment between runs.
            if (install)
            {
                s.Install();
            }
            s.Start();
            // Whether the welcome message shows again depends on the installation's state, so it
            // is answered only when it appears.
            if (s.WaitForHome().Contains("answer: OK"))
            {
                s.Do("answer OK");
            }
            Assert.StartsWith("== MenuPage ==", s.Do("tap MENU"));
            return s;
        }

        // Fills in a TransitWatch report with a photo and sends it.
        static string SendReport(Session s)
        {
            Assert.Contains("CALL THE HOTLINE", s.Do("tap TRANSITWATCH"));
            // Pick and type address controls by their line number on the TransitWatch page. The
            // fixed numbers hold only while the page's layout does.
            s.Do("pick 10 Unattended bag");
            // The location picker at 14 offers choices only once a location type is picked at 12,
            // and its choices follow that type.
            Assert.Contains("Picker \"\" (Tap to select; of: Southland Mall, University Village", s.Do("pick 12 Metrorail station"));
            s.Do("pick 14 University Village");
            s.Do("type 16 Near the north stairs");
            s.Do("type 18 A grey suitcase alone on the platform");
            Assert.Contains("Label \"Photo included\"", s.Do("tap TAKE A PICTURE"));
            return s.Do("tap SEND REPORT");
        }

        // The TransitWatch reports the server keeps for this phone, newest first (the app signs in with its MobileID).
        static JsonArray Reports()
        {
            string url = Environment.GetEnvironmentVariable("DALLATO_API_URL");
            // The app keeps its MobileID in properties.json under DALLATO_DATA. The same ID is
            // used here as the client_id for a client_credentials token.
            var id = JsonNode.Parse(File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("DALLATO_DATA"), "properties.json")))["MobileID"]["value"];
            using var http = new HttpClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "client_credentials", ["client_id"] = (string)id });
            var token = JsonNode.Parse(http.PostAsync(url + "/token", form).Result.Content.ReadAsStringAsync().Result)["access_token"];
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)token);
            // The server lists reports newest first, so index 0 is the report sent last.
            return JsonNode.Parse(http.GetStringAsync(url + "/transitwatch/reports").Result).AsArray();
        }

        // J37: a rider sends a TransitWatch safety report with a photo.
        [Fact]
        public void J37()
        {
            using var s = Menu(new Session());
            Assert.Contains("Alert \"Thank you. Your report has been sent.\"", SendReport(s));
        }

        // J37: a report without location details is sent; a later report keeps its own location; the picked date and time make when it occurred.
        [Fact]
        public void J37ReportsInOneVisit()
        {
            using var s = Menu(new Session());
            s.Do("tap TRANSITWATCH");
            s.Do("pick 10 Vandalism");
            s.Do("pick 12 Metrobus");
            Assert.Contains("Alert \"Thank you. Your report has been sent.\"", s.Do("tap SEND REPORT"));
            // Answering the thank-you alert leaves the TransitWatch page open for another report.
            s.Do("answer Ok");
            s.Do("pick 12 Metrorail station");
            s.Do("pick 14 University Village");
            s.Do("tap SEND REPORT");
            s.Do("answer Ok");
            s.Do("pick 12 Metromover station");
            s.Do("pick 14 College North");
            s.Do("pick 20 2026-12-05");
            s.Do("pick 21 14:30");
            Assert.Contains("Alert \"Thank you. Your report has been sent.\"", s.Do("tap SEND REPORT"));
            var report = Reports()[0];
            Assert.Contains("\"value\":\"College North\"", report["items"].ToJsonString());
            // The picked date and time are in the machine's local zone, so the expected Unix
            // milliseconds are derived the same way.
            Assert.Equal(new DateTimeOffset(new DateTime(2026, 12, 5, 14, 30, 0, DateTimeKind.Local)).ToUnixTimeMilliseconds(), (double)report["occurred"]);
        }

        // J37: without an incident type nothing is sent; without a location the page says so.
        [Fact]
        public void J37Refused()
        {
            using var s = Menu(new Session());
            s.Do("tap TRANSITWATCH");
            Assert.Contains("Alert \"Error\" \"Please choose an incident type and a location type.", s.Do("tap SEND REPORT"));
            // Quitting first lets the next start read the cleared DALLATO_LOCATION.
            s.Do("quit");
            Environment.SetEnvironmentVariable("DALLATO_LOCATION", null);
            Menu(s, false);
            Assert.Contains("Alert \"Error\" \"Your location is needed to send a report.", s.Do("tap TRANSITWATCH"));
        }

        // J38: the Status tab lists the rider's reports; a row opens its details with the photo.
        [Fact]
        public void J38()
        {
            using var s = Menu(new Session());
            SendReport(s);
            s.Do("answer Ok");
            string screen = s.Do("tap STATUS");
            Assert.Matches(@"\[6\] Row ""Unattended bag \| \d+/\d+/\d{4} [^|]+ \| New""", screen);
            screen = s.Do("tap 6");
            Assert.StartsWith("== ReportDetails ==", screen);
            Assert.Contains("Label \"A grey suitcase alone on the platform\"", screen);
            Assert.Contains("Label \"Metrorail station,University Village,Near the north stairs\"", screen);
            Assert.Contains("/transitwatch/photos/", screen);
        }

        // J39: the TransitWatch page calls the safety hotline.
        [Fact]
        public void J39()
        {
            using var s = Menu(new Session());
            s.Do("tap TRANSITWATCH");
            Assert.Contains("Opened outside the app: tel:305-555-0911", s.Do("tap CALL THE HOTLINE"));
        }

        // J40: Feedback lists its topics under the server's header; a topic opens its form.
        [Fact]
        public void J40()
        {
            using var s = Menu(new Session());
            string screen = s.Do("tap FEEDBACK");
            Assert.StartsWith("== FeedbackTypes ==", screen);
            Assert.Contains("[3] Label \"Tell us how we are doing.", screen);
            Assert.Contains("Row \"Complaint | Report a problem with a bus, train, station or employee.\"", screen);
            // The topics must show without any "info" text on the screen.
            Assert.DoesNotContain("info", screen);
            screen = s.Do("tap Complaint");
            Assert.StartsWith("== Feedback ==", screen);
            Assert.Contains("/pages/feedback?type=Complaint\"", screen);
        }

        // J41: the help center shows the FAQ, the fares and the phone numbers.
        [Fact]
        public void J41()
        {
            using var s = Menu(new Session());
            string screen = s.Do("tap HELP CENTER");
            Assert.Contains("LetterSpacingLabel \"PHONE\"", screen);
            Assert.Contains("WebView \"Frequently asked questions How do I buy a mobile pass?", screen);
            Assert.Contains("WebView \"Fares Metrobus and Metrorail: $2.25", s.Do("tap FARES"));
            Assert.Contains("WebView \"Phone numbers Transit information: 305-555-0100", s.Do("tap PHONE"));
        }

        // J42: terms, privacy policy and rider-alert registration open as pages of the app.
        [Fact]
        public void J42()
        {
            using var s = Menu(new Session());
            Assert.Matches("thetitle \"TERMS AND CONDITIONS\"\n.*WebView thewebview \"http://[^\"]+/pages/terms\"", s.Do("tap TERMS AND CONDITIONS"));
            s.Do("back");
            Assert.Matches("thetitle \"PRIVACY POLICY\"\n.*WebView thewebview \"http://[^\"]+/pages/privacy\"", s.Do("tap PRIVACY POLICY"));
            s.Do("back");
            Assert.Matches("thetitle \"RIDER ALERTS\"\n.*WebView thewebview \"http://[^\"]+/pages/alerts\"", s.Do("tap RIDER ALERTS REGISTRATION"));
        }

        // J43: social links, the evacuation app, VIA (not installed: its store page) and rating open outside the app.
        [Fact]
        public void J43()
        {
            using var s = Menu(new Session());
            Assert.Contains("/pages/social?network=facebook", s.Do("tap Button_FB"));
            Assert.Contains("/pages/social?network=instagram", s.Do("tap Button_Instagram"));
            Assert.Contains("/pages/appstore?platform=android&app=eoc", s.Do("tap HURRICANE EVACUATION"));
            string screen = s.Do("tap VIA");
            Assert.Contains("/pages/appstore?platform=android&app=via", screen);
            // VIA is not installed, so its store page opens and no link into the VIA app is used.
            Assert.DoesNotContain("miamirider:", screen);
            Assert.Contains("/pages/appstore?platform=android&app=transitapp", s.Do("tap RATE OUR APP"));
        }

        // J44: the promotion banner on the menu opens its description.
        [Fact]
        public void J44()
        {
            using var s = Menu(new Session());
            string screen = s.Do("tap Ride free on Metromover");
            Assert.StartsWith("== HtmlPage ==", screen);
            Assert.Contains("thetitle \"PROMOTION\"", screen);
            Assert.Contains("WebView thewebview \"Arts Park festival This weekend", screen);
        }

        // J45: the app speaks the device's language; changing it drops the texts kept from the server in the old one.
        [Fact]
        public void J45()
        {
            using var s = Menu(new Session());
            Assert.Contains("\"Ride free on Metromover to the Arts Park festival\"", s.Do("show"));
            s.Do("quit");
            // LANG must be set before the restart. The app reads the device language when it
            // starts.
            Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
            // Phone.Screen reads the current screen without sending a command.
            string screen = Menu(s, false).Phone.Screen;
            Assert.Contains("LetterSpacingLabel \"CENTRE D'AIDE\"", screen);
            Assert.Contains("LetterSpacingLabel \"PORTEFEUILLE\"", screen);
            Assert.Contains("\"Metromover gratuit pour le festival d'Arts Park\"", screen);
            Assert.Contains("Label \"Vous voyez quelque chose, dites-le\"", s.Do("tap TRANSITWATCH"));
        }
    }
}
