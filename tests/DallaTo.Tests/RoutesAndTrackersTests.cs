using System.Text.RegularExpressions;
using Xunit;

namespace DallaTo.Tests
{
    /// <summary>
    /// Tests of route lists, stops, schedules and the live maps. Each runs on a fixed server clock.
    /// </summary>
    public class RoutesAndTrackersTests
    {
        // A Monday morning on the server's clock, so that departures and vehicle positions are known.
        const string Monday = "2026-12-07T08:15:00";

        // An installed app started again, past the announcement, on the Transit page.
        static string Transit(Session s)
        {
            s.Install();
            s.Start();
            s.WaitForHome();
            s.Do("answer OK");
            return s.Do("tap TRANSIT");
        }

        // The number of the first line on the screen that holds the text.
        static string Line(string screen, string text) => Regex.Match(screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value;

        // J11: Bus Tracker lists the Metrobus routes near the rider, and every route on the All Routes tab; a route opens its stops.
        [Fact]
        public void J11()
        {
            using var s = new Session(now: Monday);
            Transit(s);
            string screen = s.Do("tap BUS TRACKER");
            Assert.StartsWith("== MetrobusRoutes ==", screen);
            Assert.Contains("NEARBY METROBUS ROUTES", screen);
            Assert.Contains("Row \"3 | Harbor Boulevard\"", screen);
            screen = s.Do("tap ALL ROUTES");
            Assert.Contains("ALL METROBUS ROUTES", screen);
            Assert.Matches("3 \\| Harbor Boulevard(.|\\n)*11 \\| Flagler Crosstown(.|\\n)*24 \\| Sunset Road(.|\\n)*150 \\| Airport Flyer", screen);
            screen = s.Do("tap Sunset Road");
            Assert.StartsWith("== RouteStops ==", screen);
            Assert.Contains("\"Route 24\"", screen);
        }

        // J11: the rider turns the location on and pulls the empty nearby list down: it shows the routes near the rider.
        [Fact]
        public void J11PullNearby()
        {
            // Starting with no location leaves the nearby route list empty.
            using var s = new Session(location: null, now: Monday);
            Transit(s);
            s.Do("tap BUS TRACKER");
            string screen = s.Do("tap NEARBY");
            Assert.Contains("ListView (empty)", screen);
            // The location is set only after the empty list is shown. Pulling must then load the
            // nearby routes without a restart.
            System.Environment.SetEnvironmentVariable("DALLATO_LOCATION", "25.7743,-80.1937");
            screen = s.Do("pull " + Line(screen, "ListView (empty)"));
            Assert.Contains("Row \"3 | Harbor Boulevard\"", screen);
        }

        // J12: a route's stops by direction, in route order with the distance from the rider (metres when close); a tab shows the other direction.
        [Fact]
        public void J12()
        {
            using var s = new Session(now: Monday);
            Transit(s);
            s.Do("tap BUS TRACKER");
            string screen = s.Do("tap Harbor Boulevard");
            Assert.Contains("ROUTE 3 BUSES ARE RUNNING UP TO 10 MINUTES LATE", screen);
            // Distances under a mile show in metres (80 m) and longer ones in miles (1 mi, 2.4
            // mi).
            Assert.Matches("Row \"Lighthouse Tower \\| 1 \\| mi\"(.|\\n)*Row \"Civic Center \\| 80 \\| m\"(.|\\n)*Row \"Harbor Blvd & 36 St \\| 2.4 \\| mi\"", screen);
            screen = s.Do("tap Southbound");
            // Before ROUTE ORDER is tapped, the Southbound list starts with Civic Center, the stop
            // only metres away.
            Assert.Matches("ListView \\(6 rows\\)\\n *\\[\\d+\\] Row \"Civic Center \\| \\d+ \\| m\"", screen);
            screen = s.Do("tap ROUTE ORDER");
            // After ROUTE ORDER, Lighthouse Tower heads the same six rows.
            Assert.Matches("ListView \\(6 rows\\)\\n *\\[\\d+\\] Row \"Lighthouse Tower", screen);
            // The page keeps its stops while a tab is tapped on another stops page opened above it.
            string stops = Regex.Match(screen, "ListView \\(6 rows\\)(\\n +\\[\\d+\\] Row .*)+").Value;
            s.Do("tap Civic Center");
            s.Do("tap Button_Detail");
            s.Do("tap TRACKER");
            // The direction tab is tapped on the stops page opened above, not on the one captured.
            s.Do("tap Northbound");
            s.Do("back");
            s.Do("back");
            Assert.Contains(stops, s.Do("back"));
        }

        // J13: a route's details: name, description, what it offers (icons), and its quick links.
        [Fact]
        public void J13()
        {
            using var s = new Session(now: Monday);
            Transit(s);
            s.Do("tap ROUTE INFORMATION");
            string screen = s.Do("tap Airport Flyer");
            Assert.StartsWith("== RouteInformation ==", screen);
            Assert.Contains("\"ROUTE DETAILS\"", screen);
            Assert.Contains("Label \"International Airport - Civic Center - Beach Pier express\"", screen);
            Assert.Contains("Image \"icon_mia\"", screen);
            Assert.DoesNotContain("Image \"icon_rail\"", screen);
            Assert.Contains("CONNECTING ROUTES", screen);
            screen = s.Do("tap ROUTE MAP");
            Assert.Contains("WebView thewebview \"http://127.0.0.1:", screen);
            Assert.Contains("/pages/routemap?route=150\"", screen);
        }

        // J13: a rail station's details, opened from a trip's destinations, show its parking and its places of interest, each in its place.
        [Fact]
        public void J13StationParkingAndPlacesOfInterest()
        {
            // A location near University Village, so NEARBY on the trip's destinations lists that
            // station.
            using var s = new Session(location: "25.7055,-80.279", now: Monday);
            Transit(s);
            s.Do("tap RAIL");
            s.Do("tap TRAIN TRACKER");
            s.Do("tap Grove Park");
            s.Do("tap SCHEDULE");
            s.Do("tap Weekday");
            s.Do("tap Southbound");
            s.Do("tap Southland Mall");
            s.Do("tap NEARBY");
            string screen = s.Do("tap University Village");
            Assert.Contains("Label \"PARKING:\\nSurface lot, 400 spaces, $4 daily\"", screen);
            Assert.Contains("Label \"Places of interest\\nMelvaria University\"", screen);
        }

        // J14: the route's map shows its line, stops and buses; a bus shows where it goes and how long ago it reported, a stop its next
        // arrivals (none at the route's last stop). From Home, an arrival opens the map on its direction, where a tapped bus is that bus.
        [Fact]
        public void J14()
        {
            // The server's clock starts days before the phone's: each bus last reported minutes ago and more.
            using var s = new Session(now: Monday);
            Transit(s);
            s.Do("tap BUS TRACKER");
            s.Do("tap Harbor Boulevard");
            string screen = s.Do("tap Button_Globe");
            Assert.StartsWith("== BusRouteMap ==", screen);
            Assert.Contains("Graphic \"line of 6 points\"", screen);
            // Buses are found by their "NB at" graphic and tapped by its line number. Their
            // positions depend on the clock.
            screen = s.Do("tap " + Line(screen, "Graphic \"NB at"));
            Assert.Matches("Callout \"Bus# 40\\d\\d NB \\| To Harbor Blvd & 36 St \\(\\d+ min ago\\)\"", screen);
            screen = s.Do("tap " + Line(screen, "circle at 25.7788,-80.1872"));
            Assert.Contains("LetterSpacingLabel \"Bayside Market\"", screen);
            Assert.Contains("\"(Bus Stop #3004)\"", screen);
            Assert.Matches("Row \"\\w+ \\| Harbor Blvd & 36 St \\| \\d+ \\| MIN\"", screen);
            // Stop 3006 is the route's last stop, so its callout has no arrival rows.
            screen = s.Do("tap " + Line(screen, "circle at 25.8095,-80.1905"));
            Assert.Contains("\"(Bus Stop #3006)\"", screen);
            Assert.DoesNotContain("Row \"", screen);
            Assert.DoesNotContain("Bus Stop #", s.Do("tap Close"));
            s.Do("tap HOME");
            // Tapping an arrival on Home opens the map on that arrival's direction. The SB bus
            // tapped there is that bus.
            screen = s.Do("tap Lighthouse Tower");
            screen = s.Do("tap " + Line(screen, "Graphic \"SB at"));
            Assert.Matches("Callout \"Bus# 40\\d\\d SB \\| To Lighthouse Tower", screen);
        }

        // J14: a route's map opened before its service starts has no buses; the first ones show when a later poll finds them.
        [Fact]
        public void J14BusesPolled()
        {
            // A time just before service starts, so the first map has no northbound bus.
            using var s = new Session(now: "2026-12-07T04:54:30");
            Transit(s);
            s.Do("tap BUS TRACKER");
            s.Do("tap Harbor Boulevard");
            string screen = s.Do("tap Button_Globe");
            Assert.DoesNotContain("Graphic \"NB at", screen);
            // The loop gives up after 20 waits of 2. The assertion below then fails instead of the
            // test hanging.
            for (int i = 0; i < 20 && !screen.Contains("Graphic \"NB at"); i++)
            {
                screen = s.Do("wait 2");
            }
            // The first bus appears at the route's first stop.
            Assert.Contains("Graphic \"NB at 25.7592,-80.1916\"", screen);
        }

        // J15: Train Tracker lists the stations nearest first; a station shows the next trains each way, its alerts and information.
        [Fact]
        public void J15()
        {
            using var s = new Session(now: Monday);
            Transit(s);
            s.Do("tap RAIL");
            string screen = s.Do("tap TRAIN TRACKER");
            // The two nearest stations must be adjacent rows, nearest first.
            Assert.Matches("Row \"Civic Center \\| 0.2 \\| mi\"\\n *\\[\\d+\\] Row \"Riverwalk \\| 0.6 \\| mi\"", screen);
            screen = s.Do("tap Civic Center");
            Assert.StartsWith("== RailStation ==", screen);
            // Each direction at Civic Center has its own list, with three trains each.
            Assert.Matches("Label \"Northbound\"\\n.*ArrivalsList \\(3 rows\\)\\n *\\[\\d+\\] Row \"Orange Line \\| International Airport \\| \\d+ \\| MIN\"", screen);
            Assert.Matches("Label \"Southbound\"\\n.*ArrivalsList2 \\(3 rows\\)\\n *\\[\\d+\\] Row \"Orange Line \\| University Village \\| \\d+ \\| MIN\"", screen);
            Assert.Contains("Orange Line trains are single-tracking", screen);
            Assert.Contains("Label \"Route 3, Route 11, Route 150\"", screen);
            // A terminus, where every train leaves one way, lists them.
            s.Do("back");
            s.Do("tap ALL STATIONS");
            screen = s.Do("tap Southland Mall");
            Assert.Matches("Label \"Northbound\"\\n.*ArrivalsList \\(3 rows\\)\\n *\\[\\d+\\] Row \"Green Line \\| Northside \\| \\d+ \\| MIN\"", screen);
        }

        // J16: the live train map shows both lines, the stations and the trains; the station's arrivals, and a train's line and cars; an arrival opens it on that train.
        [Fact]
        public void J16()
        {
            using var s = new Session(now: Monday);
            Transit(s);
            s.Do("tap RAIL");
            s.Do("tap TRAIN TRACKER");
            s.Do("tap Civic Center");
            string screen = s.Do("tap icon_globe");
            Assert.StartsWith("== TrainMap ==", screen);
            // The two rail lines have seven and eight points.
            Assert.Contains("Graphic \"line of 7 points\"", screen);
            Assert.Contains("Graphic \"line of 8 points\"", screen);
            Assert.Matches("Row \"Green Line \\| Northside \\| \\d+ \\| MIN\"", screen);
            screen = s.Do("tap " + Line(screen, "Graphic \"NB at"));
            Assert.Matches("Callout \"Green Line NB \\| Cars: \\d+-\\d+-\\d+-\\d+ ", screen);
            s.Do("back");
            // Tapping an arrival opens the map with the callout already on that train.
            screen = s.Do("tap International Airport");
            Assert.StartsWith("== TrainMap ==", screen);
            Assert.Matches("Callout \"Orange Line NB \\| Cars: ", screen);
        }

        // J17: Mover Tracker lists the stations; a station shows the next car of each loop and direction, and the Metromover alerts.
        [Fact]
        public void J17()
        {
            using var s = new Session(now: Monday);
            Transit(s);
            s.Do("tap MOVER");
            string screen = s.Do("tap MOVER TRACKER");
            Assert.Contains("Row \"Government Plaza | 144 | m\"", screen);
            screen = s.Do("tap Government Plaza");
            Assert.StartsWith("== MoverStation ==", screen);
            Assert.Matches("Row \"Inner Loop \\| Northbound \\| \\d+ \\| MIN\"", screen);
            Assert.Matches("Row \"Brickell Loop \\| Eastbound \\| \\d+ \\| MIN\"", screen);
            Assert.Contains("Brickell Loop cars run every 5 minutes", screen);
        }

        // J18: the live Metromover map, opened from an arrival on that car, shows the loops, stations and cars; a car shows its loop, a station its arrivals.
        [Fact]
        public void J18()
        {
            using var s = new Session(now: Monday);
            Transit(s);
            s.Do("tap MOVER");
            s.Do("tap MOVER TRACKER");
            s.Do("tap Government Plaza");
            string screen = s.Do("tap Inner Loop");
            Assert.StartsWith("== MoverMap ==", screen);
            Assert.Matches("Callout \"Inner Loop NB \\| Car: \\d+", screen);
            Assert.Contains("Graphic \"line of 5 points\"", screen);
            // Mover cars are found by their "INN" graphic label and tapped by line number.
            screen = s.Do("tap " + Line(screen, "Graphic \"INN"));
            Assert.Matches("Callout \"Inner Loop [NSEW]B \\| Car: \\d+", screen);
            screen = s.Do("tap " + Line(screen, "circle at 25.7738,-80.1888"));
            Assert.Contains("LetterSpacingLabel \"First Street\"", screen);
            Assert.Matches("Row \"Inner Loop \\| Westbound \\| \\d+ \\| MIN\"", screen);
        }

        // J19: the bus routes connecting with a route or at a station; a row opens that route's details.
        [Fact]
        public void J19()
        {
            using var s = new Session(now: Monday);
            Transit(s);
            s.Do("tap ROUTE INFORMATION");
            s.Do("tap Harbor Boulevard");
            string screen = s.Do("tap CONNECTING ROUTES");
            Assert.StartsWith("== ConnectingRoutes ==", screen);
            // Connecting routes are listed by number in ascending order: 11, 24, 150.
            Assert.Matches("ListView \\(3 rows\\)\\n.*Row \"11\"\\n.*Row \"24\"\\n.*Row \"150\"", screen);
            screen = s.Do("tap " + Line(screen, "Row \"24\""));
            Assert.StartsWith("== RouteInformation ==", screen);
            Assert.Contains("\"Sunset Road\"", screen);
        }

        // J20: a route's schedule from a stop for a service day, then one trip to a later stop.
        [Fact]
        public void J20()
        {
            using var s = new Session(now: Monday);
            Transit(s);
            s.Do("tap ROUTE INFORMATION");
            s.Do("tap Harbor Boulevard");
            s.Do("tap ROUTE SCHEDULE");
            string screen = s.Do("tap Civic Center");
            Assert.StartsWith("== Services ==", screen);
            Assert.Matches("Row \"Weekday\"\\n.*Row \"Saturday\"\\n.*Row \"Sunday\"", screen);
            screen = s.Do("tap Weekday");
            Assert.StartsWith("== Schedule ==", screen);
            // The Weekday schedule from Civic Center has 74 departures.
            Assert.Contains("ListView (74 rows)", screen);
            Assert.Contains("Row \"7:05 AM | Harbor Blvd & 36 St\"", screen);
            s.Do("tap 7:05 AM");
            // Tapping a later stop on the 7:05 AM trip limits the trip to Civic Center through
            // Arts Park.
            screen = s.Do("tap Arts Park");
            Assert.Contains("Label \"From Civic Center To Arts Park\"", screen);
            Assert.Matches("Row \"7:05 AM \\| Civic Center\"\\n.*Row \"7:07 AM \\| Bayside Market\"\\n.*Row \"7:10 AM \\| Arts Park\"", screen);
        }
    }
}
