using System.Text.RegularExpressions;
using Xunit;

namespace DallaTo.Tests
{
    /// <summary>
    /// Each test starts its own Session and installs the app again, so no test depends on what
    /// another left behind.
    /// </summary>
    public class HomeAndNearbyTests
    {
        // A Monday morning on the server's clock, so that the minutes to each departure are known.
        const string Monday = "2026-12-07T08:15:00";

        // An installed app started again: Home, under the announcement.
        static string Home(Session s)
        {
            // Start follows Install, so every test begins from a fresh installation where the
            // announcement has not been seen yet.
            s.Install();
            s.Start();
            return s.WaitForHome();
        }

        // The number of the first line on the screen that holds the text.
        static string Line(string screen, string text) => Regex.Match(screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value;

        /// <summary>
        /// Opens route 3's Civic Center stop from Home through TRANSIT and BUS TRACKER, and returns
        /// that stop's screen. The caller must already be past the announcement, or the first tap
        /// has nothing to reach.
        /// </summary>
        static string CivicCenterStop(Session s)
        {
            s.Do("tap TRANSIT");
            s.Do("tap BUS TRACKER");
            s.Do("tap Harbor Boulevard");
            return s.Do("tap Civic Center");
        }

        // J3: the server's announcement pops up over Home once; coming back to Home does not show it again.
        // An update announcement offers the app store's page, and shows again on each return to Home.
        [Fact]
        public void J3()
        {
            string screen;
            using (var s = new Session())
            {
                screen = Home(s);
                Assert.StartsWith("== HomePage", screen);
                Assert.Contains("Alert \"Welcome to the new Melvaria Transit app: live Metromover arrivals are here.\"", screen);
                // Answering OK must return a screen without the welcome text. Otherwise the check
                // on the way back to Home below could pass only because the alert was still open.
                Assert.DoesNotContain("Welcome to the new", s.Do("answer OK"));
                s.Do("tap TRANSIT");
                // The welcome announcement shows once per installation. A return to Home within
                // the same run must not bring it back.
                screen = s.Do("tap HOME");
                Assert.StartsWith("== HomePage", screen);
                Assert.DoesNotContain("Welcome to the new", screen);
            }
            // This second Session, started with popup "8", gets the update announcement instead of
            // the welcome one.
            using var u = new Session(popup: "8");
            screen = Home(u);
            Assert.Contains("Alert \"A new version of the Melvaria Transit app is out. Update now to keep live arrivals working.\"\n  answer: Update now | Close", screen);
            // The local server's port changes between runs, so the address is matched with \d+
            // rather than compared as fixed text.
            Assert.Matches("Opened outside the app: http://127.0.0.1:\\d+/pages/appstore\\?platform=android&app=transitapp", u.Do("answer UPDATE NOW"));
            u.Do("tap TRANSIT");
            // Unlike the welcome announcement, the update announcement comes back on every return
            // to Home.
            Assert.Contains("Alert \"A new version of the Melvaria Transit app is out.", u.Do("tap HOME"));
        }

        // J4: Home's Nearby tab shows the next departures at the nearest bus stops, rail and mover stations; a bus tile opens the map on that bus.
        [Fact]
        public void J4()
        {
            using var s = new Session(now: Monday);
            Home(s);
            // Once the announcement is answered, Home's Nearby tab is shown. With the clock fixed,
            // each next departure has a known number of minutes.
            string screen = s.Do("answer OK");
            Assert.Contains("Row \"3 | Civic Center | Harbor Blvd & 36 St | 14 | min\"", screen);
            Assert.Contains("Row \"Civic Center | Orange Line | University Village | 5 | min\"", screen);
            Assert.Contains("Row \"Government Plaza | Inner Loop | Inner Loop | 2 | min\"", screen);
            // Tapping the bus tile opens the map on that bus (4018), not on the stop.
            screen = s.Do("tap Harbor Blvd & 36 St");
            Assert.StartsWith("== BusRouteMap", screen);
            Assert.Contains("Callout \"Bus# 4018 ", screen);
            Assert.Contains("| To Harbor Blvd & 36 St", screen);
        }

        // J5: the TRANSIT tabs list the nearest bus stops (and park and rides), rail and mover stations with their next departures.
        [Fact]
        public void J5()
        {
            using var s = new Session(now: Monday);
            Home(s);
            s.Do("answer OK");
            string screen = s.Do("tap TRANSIT");
            Assert.Contains("Label \"NEAREST METROBUS STOPS\"", screen);
            Assert.Contains("Row \"11 | Civic Center (Flagler St) | Beach Pier | 8 | min\"", screen);
            Assert.Contains("Row \"Beach Causeway Park & Ride | Causeway & Island Blvd.", screen);
            Assert.Contains("Row \"Riverwalk | Green Line | Southland Mall | 1 | min\"", s.Do("tap RAIL"));
            screen = s.Do("tap MOVER");
            Assert.Contains("Label \"NEAREST METROMOVER STATIONS\"", screen);
            Assert.Contains("Row \"First Street | Omni Loop | Omni Loop | 1 | min\"", screen);
            Assert.StartsWith("== MoverMap", s.Do("tap First Street"));
        }

        // J6: a stop whose arrivals the rider looked at is listed under History on Home, and opens again from there.
        [Fact]
        public void J6()
        {
            using var s = new Session(now: Monday);
            Home(s);
            s.Do("answer OK");
            // A fresh installation has no History until a stop's arrivals are viewed.
            Assert.Contains("ListView HistoryResults (empty)", s.Do("tap History"));
            CivicCenterStop(s);
            string screen = s.Do("tap HOME");
            Assert.Contains("Row \"3 | Civic Center | Northbound | Bus\"", screen);
            // "Northbound" is the direction on the History row. It is the text that identifies the
            // row to tap.
            screen = s.Do("tap Northbound");
            Assert.StartsWith("== BusStop", screen);
            Assert.Contains("Row \"4018 | Harbor Blvd & 36 St | 14 | MIN\"", screen);
        }

        // J7: ADD TO FAVORITES lists the stop under Favorites on Home; REMOVE FAVORITE takes it off.
        [Fact]
        public void J7()
        {
            using var s = new Session(now: Monday);
            Home(s);
            s.Do("answer OK");
            CivicCenterStop(s);
            // The button changes to REMOVE FAVORITE on the same page, without leaving it.
            Assert.Contains("\"REMOVE FAVORITE\"", s.Do("tap ADD TO FAVORITES"));
            s.Do("tap HOME");
            string screen = s.Do("tap Favorites");
            Assert.Contains("Row \"3 | Civic Center | Northbound\"", screen);
            Assert.Contains("\"REMOVE FAVORITE\"", s.Do("tap Northbound"));
            Assert.Contains("\"ADD TO FAVORITES\"", s.Do("tap REMOVE FAVORITE"));
            // Back returns to Favorites, which must now be empty.
            Assert.Contains("ListView FavBusList (empty)", s.Do("back"));
        }

        // A favourite stop keeps its place on the route: opened from Favorites, a trip of its schedule lists only the stops after it.
        [Fact]
        public void J7FavouriteKeepsItsPlaceOnTheRoute()
        {
            using var s = new Session(now: Monday);
            Home(s);
            s.Do("answer OK");
            CivicCenterStop(s);
            s.Do("tap ADD TO FAVORITES");
            s.Do("tap HOME");
            s.Do("tap Favorites");
            s.Do("tap Northbound");
            s.Do("tap ROUTE SCHEDULE");
            s.Do("tap Weekday");
            // On the 8:05 AM trip, Lighthouse Tower comes before Civic Center and Bayside Market
            // comes after it. Only the later stops may be listed.
            string screen = s.Do("tap 8:05 AM");
            Assert.StartsWith("== RouteStops", screen);
            Assert.Contains("Row \"Bayside Market |", screen);
            Assert.DoesNotContain("Row \"Lighthouse Tower |", screen);
        }

        // J8: BUS TRACKER, a route, then a stop: the buses coming to that stop, live and scheduled, in minutes.
        [Fact]
        public void J8()
        {
            using var s = new Session(now: Monday);
            Home(s);
            s.Do("answer OK");
            string screen = CivicCenterStop(s);
            Assert.StartsWith("== BusStop", screen);
            Assert.Contains("\"ROUTE 3 BUSES ARE RUNNING UP TO 10 MINUTES LATE", screen);
            Assert.Contains("LetterSpacingLabel \"Route 3\"", screen);
            Assert.Contains("Label UpdateTime \"Updated: ", screen);
            // The five rows mix live buses, shown by bus number, with scheduled arrivals that show
            // "Scheduled".
            Assert.Contains("ListView ArrivalsList (5 rows)", screen);
            Assert.Contains("Row \"4018 | Harbor Blvd & 36 St | 14 | MIN\"", screen);
            Assert.Contains("Row \"Scheduled | Harbor Blvd & 36 St | 19 | MIN\"", screen);
        }

        // J9: a stop number under SEARCH BY STOP NUMBER lists that stop's arrivals; a row opens the stop.
        [Fact]
        public void J9()
        {
            using var s = new Session(now: Monday);
            Home(s);
            s.Do("answer OK");
            s.Do("tap TRANSIT");
            s.Do("type StopId 3003");
            string screen = s.Do("tap SEARCH");
            Assert.StartsWith("== SearchResults", screen);
            // The count in the title gives the number of arrival rows found for stop 3003.
            Assert.Contains("\"(8) SEARCH RESULTS\"", screen);
            Assert.Contains("Row \"4018 | Harbor Blvd & 36 St | Northbound | 14 | MIN\"", screen);
            screen = s.Do("tap Harbor Blvd");
            Assert.StartsWith("== BusStop", screen);
            Assert.Contains("Row \"4018 | Harbor Blvd & 36 St | 14 | MIN\"", screen);
        }

        // J10: an address picked from the suggestions lists the stations near it, nearest first; a row opens the station.
        [Fact]
        public void J10()
        {
            using var s = new Session(now: Monday);
            Home(s);
            s.Do("answer OK");
            s.Do("tap TRANSIT");
            string screen = s.Do("tap MOVER");
            // The address entry is addressed by its line number on the current screen, looked up
            // rather than fixed.
            s.Do("type " + Line(screen, "Entry (Enter an address)") + " Arts");
            // The suggestions are checked only after a wait, because an immediate check would not
            // find them yet.
            Assert.Contains("Row \"Arts Park, 1300 Harbor Boulevard, Melvaria, FL 33132\"", s.Do("wait 1"));
            s.Do("tap Arts Park, 1300");
            screen = s.Do("tap SEARCH");
            Assert.StartsWith("== SearchResults", screen);
            Assert.Contains("\"(9) SEARCH RESULTS\"", screen);
            Assert.Contains("Row \"Arts Park | 32 | m\"", screen);
            Assert.Contains("Row \"Park West | 0.4 | mi\"", screen);
            // Nearest first: the 32 m station must be listed before the one 0.4 mi away.
            Assert.True(screen.IndexOf("Arts Park | 32") < screen.IndexOf("Park West | 0.4"));
            screen = s.Do("tap Park West");
            Assert.StartsWith("== MoverStation", screen);
            Assert.Contains("LetterSpacingLabel \"Park West\"", screen);
        }
    }
}
