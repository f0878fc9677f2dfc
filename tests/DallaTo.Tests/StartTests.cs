using Xunit;

namespace DallaTo.Tests
{
    public class StartTests
    {
        // J1: a first start shows the first-use screens; swiping to the last one asks for the location and lands on Home.
        [Fact]
        public void J1()
        {
            using var s = new Session();
            string screen = s.Start();
            Assert.StartsWith("== FirstUse ==", screen);
            Assert.Contains("CarouselViewControl Screens (1 of 6)", screen);
            // Screens 2 to 5 only; picking 6 leaves FirstUse, so it is checked on its own below.
            for (int i = 2; i < 6; i++)
            {
                Assert.Contains("(" + i + " of 6)", s.Do("pick Screens " + i));
            }
            screen = s.Do("pick Screens 6");
            Assert.Contains("Permission asked: LocationWhenInUse (granted)", screen);
            Assert.StartsWith("== HomePage", screen);
        }

        // J2: a later start shows Loading, then Home; with no Internet, the ConnectionLost page.
        [Fact]
        public void J2()
        {
            using var s = new Session();
            // Install makes this a later start, so Loading shows rather than FirstUse.
            s.Install();
            string screen = s.Start();
            Assert.StartsWith("== Loading ==", screen);
            Assert.Contains("ActivityIndicator ActIndicator (spinning)", screen);
            Assert.StartsWith("== HomePage", s.WaitForHome());
            s.Do("quit");
            // Set between quit and Start, so only the next start runs offline.
            s.Offline = true;
            Assert.StartsWith("== ConnectionLost ==", s.Start());
        }
    }
}
