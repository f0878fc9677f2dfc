using System.Text.RegularExpressions;
using Xunit;

namespace DallaTo.Tests
{
    public class AlertsAndInfoTests
    {
        // A Monday morning on the server's clock, so that departures and free parking spaces are known.
        const string Monday = "2026-12-07T08:15:00";

        // An installed app started again: Home, the announcement closed.
        static string Home(Session s)
        {
            s.Install();
            s.Start();
            s.WaitForHome();
            // Returns the Home screen after the alert closes, so J21 can read the banner from it.
            return s.Do("answer OK");
        }

        // J21: the Home banner shows the latest rail alert and opens the Rail tab; TRANSIT's RIDER ALERTS opens the Bus tab; a route's banner shows the alerts for all buses too.
        [Fact]
        public void J21()
        {
            using var s = new Session();
            string screen = Home(s);
            Assert.Contains("\"ORANGE LINE TRAINS ARE SINGLE-TRACKING BETWEEN MEDICAL DISTRICT AND STADIUM SQUARE; EXPECT 5 MINUTE DELAYS. Tap for the most recent.\"", screen);
            // Taps the banner by the start of its text.
            screen = s.Do("tap ORANGE LINE TRAINS");
            Assert.StartsWith("== Alert_Global", screen);
            Assert.Contains("ListView (2 rows)", screen);
            // Alerts are listed latest first, so the single-tracking alert from the banner must
            // come before the Green Line one.
            Assert.True(screen.IndexOf("Orange Line trains are single-tracking") < screen.IndexOf("Green Line: the Palm Gardens north entrance"));
            Assert.Contains("Brickell Loop cars run every 5 minutes", s.Do("tap MOVER"));
            s.Do("tap HOME");
            s.Do("tap TRANSIT");
            screen = s.Do("tap RIDER ALERTS");
            Assert.Contains("| 3 | Route 3 buses are running up to 10 minutes late because of a bridge opening on Harbor Blvd.\"", screen);
            Assert.Contains("| 11 | Route 11 westbound detour", screen);
            // No rail alert here shows that RIDER ALERTS opened the Bus tab.
            Assert.DoesNotContain("Orange Line", screen);
            s.Do("back");
            s.Do("tap BUS TRACKER");
            // A route's banner carries the alert for all buses as well as its own.
            Assert.Contains("ALL METROBUS ROUTES: BOARD BY THE FRONT DOOR ONLY", s.Do("tap Harbor Boulevard"));
        }

        // J22: service updates by mode, those in effect only, the universal ones on every tab; a row opens its details.
        [Fact]
        public void J22()
        {
            using var s = new Session();
            Home(s);
            s.Do("tap TRANSIT");
            string screen = s.Do("tap SERVICE UPDATES");
            Assert.StartsWith("== ServiceUpdates", screen);
            Assert.Contains("Row \"Holiday service |", screen);
            Assert.Contains("Row \"Route 11 detour at Flagler St & 12 Av |", screen);
            // This update is not in effect now, so it is left out.
            Assert.DoesNotContain("Route 3 stop relocated", screen);
            screen = s.Do("tap RAIL");
            // Holiday service is universal, so it shows on the Rail tab as well as on Bus.
            Assert.Contains("Row \"Holiday service |", screen);
            Assert.DoesNotContain("Route 11 detour", screen);
            screen = s.Do("tap Weekend track work");
            Assert.Contains("LetterSpacingLabel thetitle \"UPDATE DETAILS\"", screen);
            Assert.Contains("WebView thewebview \"Saturday night trains run every 30 minutes between Grove Park and Riverwalk while rails are replaced.\"", screen);
        }

        // J23: the elevators and escalators out of service, at rail stations and at mover stations.
        [Fact]
        public void J23()
        {
            using var s = new Session();
            Home(s);
            s.Do("tap TRANSIT");
            s.Do("tap RAIL");
            string screen = s.Do("tap ELEVATORS AND ESCALATORS");
            Assert.Contains("ListView RailEleList (1 row)", screen);
            Assert.Contains("Row \"Civic Center - Elevator 2 (street to mezzanine) | Out of service since", screen);
            Assert.Contains("ListView RailEscList (2 rows)", screen);
            Assert.Contains("Row \"Riverwalk - Escalator 1 (mezzanine to northbound platform) |", screen);
            screen = s.Do("tap MOVER");
            Assert.Contains("ListView MoverEleList (1 row)", screen);
            Assert.Contains("Row \"Bayside - Elevator (street to platform) |", screen);
            Assert.Contains("ListView MoverEscList (1 row)", screen);
            Assert.Contains("Row \"Park West - Escalator (street to platform) |", screen);
        }

        // J24: the nearest park and rides, all of them, their map with a callout, and the garage's free spaces at its rail station.
        [Fact]
        public void J24()
        {
            // The fixed clock is needed because the free spaces and their "As of" time depend on
            // it.
            using var s = new Session(now: Monday);
            Home(s);
            string screen = s.Do("tap TRANSIT");
            Assert.Contains("ListView ParkRideList (3 rows)", screen);
            Assert.Contains("Row \"Beach Causeway Park & Ride | Causeway & Island Blvd. 150 spaces, free, Routes 11 and 150. | 2 | MI\"", screen);
            Assert.Contains("Row \"Northside Station Garage | 7900 NW 27th Avenue. 800 spaces, $4 daily, Metrorail Green Line. 234 spaces free now. | 5.8 | MI\"", screen);
            screen = s.Do("tap ALL PARK AND RIDES");
            // Southland is not among the three nearest, so it shows only on the full list.
            Assert.Contains("Row \"Southland Mall Station Garage | 8800 South Highway 1. 1,200 spaces, $4 daily, Metrorail Green Line and Route 24. 351 spaces free now. | 9.4 | MI\"", screen);
            screen = s.Do("tap Button_Globe");
            Assert.Equal(4, Regex.Matches(screen, "Graphic \"picture at ").Count);
            // The pin is tapped by its coordinates, which are those of Northside Station Garage.
            Assert.Contains("Callout \"Northside Station Garage | 7900 NW 27th Avenue.", s.Do("tap picture at 25.8481,-80.2391"));
            s.Do("back");
            // Two backs leave the map and then the full list, returning to TRANSIT.
            s.Do("back");
            s.Do("tap RAIL");
            s.Do("tap TRAIN TRACKER");
            s.Do("tap ALL STATIONS");
            screen = s.Do("tap Northside");
            // The screen dump writes line breaks as a backslash and n, hence the doubled
            // backslashes. The 234 free spaces match the garage's row on TRANSIT.
            Assert.Contains("Label \"\\nReal-time parking\\nAvailable: 234\\nDisabled: 5\\nStroller: 2\\n", screen);
            Assert.Contains("Label \"As of 8:15 AM\"", screen);
        }

        // J25: the system maps: Metrobus's page in the app, Metrorail's PDF in the system browser (and only the PDF).
        [Fact]
        public void J25()
        {
            using var s = new Session();
            Home(s);
            s.Do("tap TRANSIT");
            string screen = s.Do("tap SYSTEM MAP");
            Assert.Contains("LetterSpacingLabel thetitle \"METROBUS SYSTEM MAP\"", screen);
            // Any port is accepted: \d+ matches whatever port the local server uses.
            Assert.Matches("WebView thewebview \"http://127.0.0.1:\\d+/pages/map\\?mode=bus\" \\(page: Metrobus system map 3 Harbor Boulevard Northbound Lighthouse Tower \\(stop 3001\\)", screen);
            s.Do("back");
            s.Do("tap RAIL");
            screen = s.Do("tap SYSTEM MAP");
            Assert.StartsWith("== TransitRail", screen);
            // The PDF opens outside the app while the app stays on TransitRail.
            Assert.Matches("Opened outside the app: http://127.0.0.1:\\d+/files/systemmap-metrorail.pdf", screen);
            // The bus map's page must not open as well.
            Assert.DoesNotContain("mode=bus", screen);
        }

        // J26: each TRANSIT tab ends with its mode's information text.
        [Fact]
        public void J26()
        {
            using var s = new Session();
            Home(s);
            // Each \\n stands for the dump's escaped line break, not a real newline.
            Assert.Contains("Label \"Metrobus runs four routes: 3 Harbor Boulevard, 11 Flagler Crosstown, 24 Sunset Road and the 150 Airport Flyer.\\n\\nRoutes 3 and 150 run around the clock.\"", s.Do("tap TRANSIT"));
            Assert.Contains("Label \"Metrorail has two lines sharing the trunk from University Village to Medical District", s.Do("tap RAIL"));
            Assert.Contains("Label \"Metromover is free. The Inner, Omni and Brickell loops meet at Government Plaza.\"", s.Do("tap MOVER"));
            Assert.Contains("Label \"Special Transportation Service offers shared door-to-door rides for riders who cannot use Metrobus or Metrorail.\\n\\nBook a day ahead.\"", s.Do("tap STS"));
        }

        // J27: the STS tab shows the contact number and opens STS Connect.
        [Fact]
        public void J27()
        {
            using var s = new Session();
            Home(s);
            s.Do("tap TRANSIT");
            string screen = s.Do("tap STS");
            Assert.Contains("LetterSpacingLabel \"CONTACT STS\"", screen);
            Assert.Contains("WebView \"305-555-0142\"", screen);
            screen = s.Do("tap STS CONNECT");
            Assert.Contains("LetterSpacingLabel thetitle \"STS CONNECT\"", screen);
            Assert.Contains("(page: STS Connect Book, change or cancel Special Transportation Service trips. Call 305-555-0142", screen);
        }

        // J28: from the rider's location to a typed destination, the trip planner lists the next direct trips.
        [Fact]
        public void J28()
        {
            using var s = new Session(now: Monday);
            Home(s);
            // Sets the origin to the device location that goes into from=.
            s.Do("tap MyLocationButton");
            s.Do("type destinationEntry Riverwalk");
            string screen = s.Do("tap ❯");
            Assert.Contains("LetterSpacingLabel thetitle \"TRIP PLANNER\"", screen);
            // The location is sent as latitude,longitude with the comma encoded as %2C.
            Assert.Contains("/pages/tripplanner?from=25.7743%2C-80.1937&to=Riverwalk\"", screen);
            // 8:19 AM is the first departure after the fixed 8:15 AM.
            Assert.Contains("Bus 3 Southbound: leave Bayside Market at 8:19 AM, arrive Riverwalk at 8:24 AM", screen);
        }
    }
}
