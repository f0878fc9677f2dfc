using System;
using System.Net.Http;
using System.Text;
using Xunit;

namespace DallaTo.Tests
{
    public class AccountAndWalletTests
    {
        // The installed app started again: Home, with the server's announcement answered.
        static Session Home()
        {
            var s = new Session();
            s.Install();
            s.Start();
            s.WaitForHome();
            s.Do("answer OK");
            return s;
        }

        // Home, where the rider logs in with the login box as Alex (accounts.json).
        static Session LoggedIn()
        {
            var s = Home();
            s.Do("type username alex@melvaria.example");
            s.Do("type password Transit#2024");
            // Returns without checking that the login worked; J29 is the test that checks a right
            // password is accepted.
            s.Do("tap LOGIN");
            return s;
        }

        // Pays for passes at the Transit Store's billing (the only way a pass comes to exist).
        static void Buy(string fareId, int quantity)
        {
            using var http = new HttpClient();
            // fareId goes into the JSON unescaped, so it must hold no quote or backslash; quantity
            // is written as a bare JSON number.
            string body = "{\"username\":\"alex@melvaria.example\",\"fareId\":\"" + fareId + "\",\"quantity\":" + quantity + "}";
            // DALLATO_API_URL must name the server the app talks to, because the purchase is made
            // there and not through the app.
            var answer = http.PostAsync(Environment.GetEnvironmentVariable("DALLATO_API_URL") + "/store/purchases", new StringContent(body, Encoding.UTF8, "application/json")).Result;
            Assert.True(answer.IsSuccessStatusCode);
        }

        // J29: register and reset password open the store; a wrong password is refused; the right one logs in.
        [Fact]
        public void J29()
        {
            using var s = Home();
            Assert.Contains("/mobileview/index?Option=register&", s.Do("tap REGISTER"));
            s.Do("back");
            Assert.Contains("/mobileview/index?Option=forgot&", s.Do("tap RESET PASSWORD"));
            s.Do("back");
            s.Do("type username alex@melvaria.example");
            // The password is the right one plus one extra character at the end, so it is refused.
            s.Do("type password Transit#2024x");
            Assert.Contains("Alert \"Error\" \"Invalid username or password.\"", s.Do("tap LOGIN"));
            // This closes the error alert. The username stays typed, so only the password is
            // entered again.
            s.Do("answer OK");
            s.Do("type password Transit#2024");
            // The LOGIN button is gone once the login box has been replaced by the rider's
            // content.
            Assert.DoesNotContain("Button \"LOGIN\"", s.Do("tap LOGIN"));
            Assert.Contains("Row \"Work card | 0123456789012\"", s.Do("tap WALLET"));
        }

        // J30: My account shows the store's account pages for this rider, by name; log out brings the login box back.
        [Fact]
        public void J30()
        {
            using var s = LoggedIn();
            s.Do("tap MENU");
            string screen = s.Do("tap MY ACCOUNT");
            // The store pages carry the rider's customer id, which for this account is the one
            // below.
            Assert.Contains("CustomerUniqueid=c3f1a7e2-5b44-4c1e-9d51-0a6f3c2b1001&Option=personalinfo", screen);
            Assert.Contains("Option=licenseplates", s.Do("tap VEHICLES"));
            Assert.Contains("Option=history", s.Do("tap PURCHASES"));
            Assert.Contains("(page: Page: personalinfo Account: Alex Rivera ", s.Do("tap PROFILE"));
            // LOG OUT lands on the menu page. After it, the wallet must ask for a login again and
            // show no card.
            Assert.StartsWith("== MenuPage", s.Do("tap LOG OUT"));
            screen = s.Do("tap WALLET");
            Assert.Contains("Button \"LOGIN\"", screen);
            Assert.DoesNotContain("Work card", screen);
        }

        // J31: the wallet lists the rider's unused passes by fare, and the registered EASY Cards.
        [Fact]
        public void J31()
        {
            using var s = LoggedIn();
            // This is checked before any purchase, so the rows below come only from the two Buy
            // calls.
            Assert.Contains("You have no unused passes.", s.Do("tap WALLET"));
            Buy("17234", 2);
            Buy("17235", 1);
            // Passes bought at the store reach the wallet only after a refresh; wait 1 lets the
            // reload finish.
            s.Do("tap icon_refresh");
            string screen = s.Do("wait 1");
            // The two passes of fare 17234 make one row with REMAINING 2, not two rows.
            Assert.Contains("Row \"Mobile 1-Day Pass | NOT ACTIVE | REMAINING | 2\"", screen);
            Assert.Contains("Row \"Mobile 7-Day Pass | NOT ACTIVE | REMAINING | 1\"", screen);
            // This is the second registered card; Work card is checked in J29.
            Assert.Contains("Row \"Weekend card | 0123456789013\"", screen);
        }

        // J32: tapping a purchased pass and confirming activates it: it leaves the unused list and shows as active.
        [Fact]
        public void J32()
        {
            using var s = LoggedIn();
            Buy("17234", 1);
            s.Do("tap WALLET");
            Assert.Contains("Alert \"Activation\"", s.Do("tap Mobile 1-Day Pass"));
            // Yes confirms the activation. The returned screen holds both the confirmation alert
            // and the wallet behind it.
            string screen = s.Do("answer Yes");
            Assert.Contains("Alert \"Activation\" \"Your pass is active.\"", screen);
            Assert.Contains("CarouselView passescarousel (1 of 1)", screen);
            Assert.Contains("You have no unused passes.", screen);
        }

        // J33: an active pass opens its QR code, stamped with the time it is shown and redrawn every 30 seconds.
        [Fact]
        public void J33()
        {
            using var s = LoggedIn();
            Buy("17235", 1);
            s.Do("tap WALLET");
            s.Do("tap Mobile 7-Day Pass");
            s.Do("answer Yes");
            // Closes the "Your pass is active." alert before the pass is tapped.
            s.Do("answer Ok");
            string screen = s.Do("tap tapbox");
            Assert.StartsWith("== QrCodePage", screen);
            // TD starts with the EasyPassId 5001 and then fare 17235. Only this prefix is checked.
            Assert.Contains("ZXingBarcodeImageView QrCode \"{\"Id\":\"PP90000\",\"EasyPassId\":\"5001\",\"TD\":\"MT1|5001|17235|", screen);
            Assert.Contains("Label \"Alex Rivera\"", screen);
            // Takes 24 characters from "Time": the 7-character key and 17 characters of its value.
            // If the stamp is missing, IndexOf gives -1 and Substring throws.
            string time = screen.Substring(screen.IndexOf("\"Time\":"), 24);
            // Thirty-one seconds passes one 30-second redraw, so the stamp must have changed.
            Assert.DoesNotContain(time, s.Do("wait 31"));
            s.Do("back");
            // After activation the pass shows on Home with its expiry.
            Assert.Contains("Row \"Mobile 7-Day Pass | Expires:", s.Do("tap HOME"));
        }

        // J34: the Transit Store opens for the rider's account with the fare products; a pass bought there shows in the wallet on return.
        [Fact]
        public void J34()
        {
            using var s = LoggedIn();
            string screen = s.Do("tap STORE");
            Assert.Contains("CustomerUniqueid=c3f1a7e2-5b44-4c1e-9d51-0a6f3c2b1001&Option=products", screen);
            Assert.Contains("Account: Alex Rivera Mobile 1-Day Pass: $5.65 Mobile 7-Day Pass: $29.25 Mobile 1-Month Pass: $112.50 ", screen);
            s.Do("tap WALLET");
            Assert.Contains("Option=easypass", s.Do("tap BUY NEW MOBILE PASS"));
            Buy("17236", 1);
            // Back from the store page. The wallet reloads on return, so no refresh tap is needed
            // here.
            s.Do("back");
            Assert.Contains("Row \"Mobile 1-Month Pass | NOT ACTIVE | REMAINING | 1\"", s.Do("wait 1"));
            Assert.Contains("Option=easycards&lang=en&EasyCard=0123456789012", s.Do("tap Work card"));
        }

        // J35: rewards show the rider's stars; watching a video ad to its end and answering its survey earn stars, listed in the history; redeeming opens the rewards site for this rider.
        [Fact]
        public void J35()
        {
            using var s = LoggedIn();
            s.Do("tap MENU");
            string screen = s.Do("tap MY REWARDS");
            Assert.Contains("Label \"Alex Rivera\"", screen);
            // 150 is the rider's starting balance, the base that J36ClosedPageLoadsNoAds adds to.
            Assert.Contains("Label \"150\"", screen);
            Assert.Contains("Label \"View this ad and earn 20 stars\"", s.Do("tap EARN"));
            Assert.Contains("VideoPlayer player", s.Do("tap theimage"));
            // Six seconds lets the ad video run to its end, after which the survey is shown.
            Assert.Contains("Label \"Which show would you watch?\"", s.Do("wait 6"));
            s.Do("pick 5 Oceans");
            s.Do("tap SEND RESPONSE");
            s.Do("back");
            s.Do("tap POINTS");
            screen = s.Do("tap REWARDS HISTORY");
            // 20 stars for the ad and 10 for the survey are the two earnings of this run.
            Assert.Contains("| 20 | PTS | Watched ad: Science Museum\"", screen);
            Assert.Contains("| 10 | PTS | Survey: Science Museum\"", screen);
            s.Do("back");
            Assert.Contains("(page: Page: redeemstars Account: Alex Rivera ", s.Do("tap REDEEM"));
        }

        // J36: an ad shows on the Transit page; tapping it opens the advertiser's page.
        [Fact]
        public void J36()
        {
            using var s = Home();
            string screen = s.Do("tap TRANSIT");
            Assert.Contains("URLImage theimage \"" + Environment.GetEnvironmentVariable("DALLATO_API_URL") + "/files/ad-", screen);
            Assert.Contains("Opened outside the app: " + Environment.GetEnvironmentVariable("DALLATO_API_URL") + "/pages/ad?advertiser=", s.Do("tap theimage"));
        }

        // J36: the ad slots of a closed page load no more ads: logging in again earns no stars for ads the rider no longer sees (150 + 30 seen).
        [Fact]
        public void J36ClosedPageLoadsNoAds()
        {
            using var s = LoggedIn();
            s.Do("tap MENU");
            s.Do("tap MY REWARDS");
            s.Do("tap EARN");
            // Nine seconds on EARN gives its ad slots time to load and count. After back, they
            // must load nothing more.
            s.Do("wait 9");
            s.Do("back");
            s.Do("tap MY ACCOUNT");
            s.Do("tap LOG OUT");
            s.Do("tap HOME");
            s.Do("type username alex@melvaria.example");
            s.Do("type password Transit#2024");
            s.Do("tap LOGIN");
            s.Do("tap MENU");
            // 180 is the starting 150 plus the 30 earned while EARN was open. Anything more would
            // come from the closed page's slots.
            Assert.Contains("Label \"180\"", s.Do("tap MY REWARDS"));
        }
    }
}
