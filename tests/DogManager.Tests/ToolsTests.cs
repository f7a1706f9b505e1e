/*
 * Tests drive the pet app through a simulated phone: the age calculator, a developer page reached
 * by a fixed series of entries, the clicker's sounds and the settings page. Each test starts the
 * app with Phone.Start, sends string commands through Phone.Touch, and checks the text that Touch
 * or Show returns.
 */
using System;
using System.IO;
using Xunit;

namespace DogManager.Tests
{
    // The age calculator, the developer page, the clicker and the settings page.
    public class ToolsTests : PhoneTest
    {
        private void OpenAgeCalculator()
        {
            // The answer is queued before Start so it is already waiting if start-up asks a
            // question.
            Phone.Answers.Enqueue("cancel");
            Phone.Start();
            Phone.Touch("menu 0");
        }

        [Fact]
        public void DogAgeInHumanYears()
        {
            OpenAgeCalculator();
            // One dog year shows as 10 years 6 months, so each dog year counts as 10.5 human
            // years.
            Phone.Touch("type tbYears 1");
            Assert.Contains("DogAge: 10 years, 6 months", Phone.Show());

            // The stray letter is dropped, leaving 6 months: 1.5 years times 10.5 gives 15.75,
            // shown as 15 years 9 months.
            Phone.Touch("type tbMonths 6x");
            string screen = Phone.Show();
            Assert.Contains("tbMonths: [6]", screen);
            Assert.Contains("DogAge: 15 years, 9 months", screen);
        }

        [Fact]
        public void CatAgeInHumanYears()
        {
            OpenAgeCalculator();
            Phone.Touch("type tbYearsC 2");

            Assert.Contains("CatAge: 25 years", Phone.Show());
        }

        [Fact]
        public void OverNinetyYearsShowsTheMessageAndClearsTheBoxes()
        {
            OpenAgeCalculator();
            Phone.Touch("type tbMonths 3");

            // Going past ninety human years shows the record message and empties both boxes.
            Assert.Contains("The oldest dog was Bluey from Australia lived to be 29!", Phone.Touch("type tbYears 95"));
            string screen = Phone.Show();
            Assert.Contains("tbYears: []", screen);
            Assert.Contains("tbMonths: []", screen);
            Assert.Contains("The oldest cat was Creme Puff", Phone.Touch("type tbYearsC 91"));
        }

        [Fact]
        public void DeveloperPageAddsTheSamplePet()
        {
            OpenAgeCalculator();
            // The leading zeros matter, because these four exact entries in this order open the
            // developer page.
            Phone.Touch("type tbYears 019");
            Phone.Touch("type tbMonths 077");
            Phone.Touch("type tbYearsC 053");
            Assert.Contains("→ /Developer", Phone.Touch("type tbMonthsC 058"));
            Phone.Touch("tap button1");
            // Two backs return from the developer page to the pet list.
            Phone.Touch("back");
            Phone.Touch("back");

            Assert.Contains("Kinko | Shiba Inu", Phone.Show());
            Phone.Touch("tap listBoxPetList 0");
            Assert.Contains("TitleName: Kinko the Dog", Phone.Show());
        }

        [Fact]
        public void ClickerPlaysDownThenUp()
        {
            Pets(new[] { "aaa.xml", "Rex", "Dog", "Male", "Beagle" });
            // set1 is written before Start, and the taps that follow rely on the page it leads to.
            new DogManager.Classes.AppSettings().set1 = "Panorama";
            Phone.Start();
            Phone.Touch("tap listBoxPetList 0");
            Phone.Touch("menu 0");

            // One tap plays both sounds, down before up.
            Assert.Contains("sound played: clickerDown.wav\nsound played: clickerUp.wav", Phone.Touch("tap image1"));
        }

        [Fact]
        public void ClickerSaysWhenASoundIsMissing()
        {
            string sound = Path.Combine(AppContext.BaseDirectory, "Resources", "clickerUp.wav");
            // The sound file is hidden, and finally puts it back so later tests still find it.
            File.Move(sound, sound + ".away");
            try
            {
                Assert.Contains("Couldn't load sound Resources/clickerUp.wav", Phone.Start("/Clicker1"));
            }
            finally
            {
                File.Move(sound + ".away", sound);
            }
        }

        [Fact]
        public void SettingsPageOpensByItsPath()
        {
            Assert.Contains("→ /Pets/Settings.xaml", Phone.Start("/Pets/Settings.xaml"));
            Assert.Contains("page DogManager.Pets.Settings", Phone.Show());
        }
    }
}
