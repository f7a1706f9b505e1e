/*
 * Drives the About page and the SkyDrive start page through the scripted Phone, checking hand-offs
 * to mail, store and browser, the saved layout choice, sign-in state, and cloud backup and
 * restore. The constructor points LIVE_STORE at a new temporary folder for each test instance and
 * sets the signed-in user name, so exported files land in a subfolder named after that user. The
 * tests then read and plant files there directly. Export is shared by the export and restore
 * tests, and both error paths check that the busy bar is hidden again afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DogManager.Classes;
using Xunit;

namespace DogManager.Tests
{
    // The About page; its cloud jobs run against a fresh LIVE_STORE folder.
    public class AboutTests : PhoneTest
    {
        /// <summary>
        /// A new GUID per test instance, so backups written by one test are never seen by another.
        /// </summary>
        private readonly string cloud = Path.Combine(Path.GetTempPath(), "live-store-" + Guid.NewGuid().ToString("N"));

        public AboutTests()
        {
            Environment.SetEnvironmentVariable("LIVE_STORE", cloud);
            Environment.SetEnvironmentVariable("LIVE_USER", "Ada Lovelace");
        }

        /// <summary>
        /// Where an export puts its files: the user's subfolder, then the backup folder. Tests that
        /// plant backups for a restore write here.
        /// </summary>
        private string Backup
        {
            get { return Path.Combine(cloud, "Ada Lovelace", "PetBuddy_BackUp"); }
        }

        /// <summary>
        /// The queued cancel answers the prompt that a start with no pets shows, so the app stays
        /// on the list and menu item 1 opens About.
        /// </summary>
        private void OpenAbout()
        {
            Phone.Answers.Enqueue("cancel");
            Phone.Start();
            Phone.Touch("menu 1");
        }

        [Fact]
        public void FeedbackRateAndVideosHandOverToOtherApps()
        {
            OpenAbout();

            Assert.Contains("email to feedback@petapp.example subject Pet Buddy Comment", Phone.Touch("tap buttonContribute"));
            Assert.Contains("email to feedback@petapp.example subject Pet Buddy Bug", Phone.Touch("tap buttonReport"));
            Assert.Contains("store review", Phone.Touch("tap buttonRateApp"));
            Assert.Contains("browser http://www.youtube.com/watch?v=P-MhV35R6ho", Phone.Touch("tap btnvideo1"));
            Assert.Contains("browser http://www.youtube.com/watch?v=WOjlnxhFTcc", Phone.Touch("tap btnvideo2"));
            Assert.Contains("browser http://www.youtube.com/watch?v=6NUzwOsKn3Q", Phone.Touch("tap btnvideo3"));
        }

        [Fact]
        public void LayoutChoiceOpensPetsInItAndSurvivesARestart()
        {
            // Two starts of the app show that the picked layout is stored. Panorama routes a pet
            // tap to PetMain2, and switching back to General routes it to PetMain.
            Pets(new[] { "aaa.xml", "Rex", "Dog", "Male", "Beagle" });
            Phone.Start();
            Phone.Touch("menu 1");
            Assert.Contains("listPickerGUIType: picked General", Phone.Show());
            Phone.Touch("pick listPickerGUIType Panorama");
            Phone.Touch("back");
            Assert.Contains("/PetMain2?msg=aaa.xml", Phone.Touch("tap listBoxPetList 0"));

            Phone.Start();
            Phone.Touch("menu 1");
            Assert.Contains("listPickerGUIType: picked Panorama", Phone.Show());
            Phone.Touch("pick listPickerGUIType General");
            Phone.Touch("back");
            Assert.Contains("/PetMain?msg=aaa.xml", Phone.Touch("tap listBoxPetList 0"));
        }

        [Fact]
        public void SigningInShowsImportAndExport()
        {
            OpenAbout();
            Phone.Touch("tap btnSignin");
            string signedIn = Phone.Show();
            Phone.Touch("tap btnSignin");

            // The trailing newline shows that the line ends right after the label while signed in,
            // that is, with no (hidden) marker.
            Assert.Contains("btnSkyDriveExport: (export)\n", signedIn);
            Assert.Contains("btnSkyDriveImport: (import)\n", signedIn);
            Assert.Contains("btnSkyDriveExport: (export) (hidden)", Phone.Show());
        }

        private void Export()
        {
            Pets(new[] { "aaa.xml", "Rex", "Dog", "Male", "Beagle" }, new[] { "bbb.xml", "Tom", "Cat", "Male", "Siamese" });
            Phone.Start();
            Phone.Touch("menu 1");
            Phone.Touch("tap btnSignin");
            Phone.Touch("tap btnSkyDriveExport");
        }

        [Fact]
        public void ExportUploadsOneFilePerPet()
        {
            Export();
            // When the export finishes, the busy bar must be hidden again, and a second export
            // right after must not report an error.
            Assert.Contains("customIndeterminateProgressBar: progress (hidden)", Phone.Show());
            Assert.DoesNotContain("error", Phone.Touch("tap btnSkyDriveExport"));

            // Only the backup folder is created under the user's folder. It holds one file per
            // pet, named after the pet file plus an underscore-separated numeric stamp and .TXT.
            Assert.Single(Directory.GetDirectories(Path.Combine(cloud, "Ada Lovelace")));
            string[] files = Directory.GetFiles(Backup).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            Assert.Equal(2, files.Length);
            Assert.Matches(@"^aaa\.xml_\d{4}_\d{1,2}_\d{1,2}_\d{1,2}_\d{1,2}\.TXT$", files[0]);
            Assert.StartsWith("bbb.xml_", files[1]);
            // The backup keeps the pet's XML, and pet_guid holds the file name without .xml.
            XDocument rex = XDocument.Load(Path.Combine(Backup, files[0]));
            Assert.Equal("aaa", rex.Root.Element("info").Element("pet_guid").Value);
            Assert.Equal("Rex", rex.Root.Element("info").Element("pet_name").Value);
        }

        [Fact]
        public void RestoreBringsBackThePetsOnceAndTheNewestBackup()
        {
            Export();
            string rex = File.ReadAllText(Directory.GetFiles(Backup, "aaa.xml_*").Single());
            // Plants two more backups of the same pet. Year 2099 must win over both the real
            // export and year 3, so the restored name is Rexy, not Rex or Rexo.
            File.WriteAllText(Path.Combine(Backup, "aaa.xml_2099_1_1_0_0.TXT"), rex.Replace("Rex", "Rexy"));
            File.WriteAllText(Path.Combine(Backup, "aaa.xml_3_1_1_0_0.TXT"), rex.Replace("Rex", "Rexo"));
            // A folder whose name looks like a backup must not be restored as a pet, so only
            // aaa.xml and bbb.xml come back.
            Directory.CreateDirectory(Path.Combine(Backup, "ccc.xml_2012_1_1_0_0.TXT"));
            // Emptying the local store, pet list included, leaves the restore as the only source
            // of pets.
            foreach (string file in Store.GetFileNames())
            {
                Store.DeleteFile(file);
            }

            OpenAbout();
            Phone.Touch("tap btnSignin");
            // The first import is expected to show an error box; only the second one is checked
            // for restored data.
            Assert.Contains("message box: error: ", Phone.Touch("tap btnSkyDriveImport"));
            Phone.Touch("tap btnSkyDriveImport");
            Assert.Contains("customIndeterminateProgressBar: progress (hidden)", Phone.Show());
            Phone.Touch("back");

            // Three backups of aaa.xml still give a single list entry.
            Assert.Equal(new[] { "aaa.xml", "bbb.xml" }, Listed().OrderBy(f => f).ToArray());
            Assert.Equal("Rexy", Info("aaa.xml", "pet_name"));
            string screen = Phone.Show();
            Assert.Contains("Rexy | Beagle", screen);
            Assert.Contains("Tom | Siamese", screen);
        }

        [Fact]
        public void CloudErrorsAreShownAndEndTheBusyBar()
        {
            OpenAbout();
            Phone.Touch("tap btnSignin");
            // A plain file where the backup folder should be makes the import fail.
            Directory.CreateDirectory(Path.Combine(cloud, "Ada Lovelace"));
            File.WriteAllText(Path.Combine(cloud, "Ada Lovelace", "PetBuddy_BackUp"), "");
            Assert.Contains("message box: problems importing files: ", Phone.Touch("tap btnSkyDriveImport"));
            Assert.Contains("customIndeterminateProgressBar: progress (hidden)", Phone.Show());

            // Replacing the whole cloud folder with a file makes the export fail too; that file is
            // deleted at the end.
            Directory.Delete(cloud, true);
            File.WriteAllText(cloud, "");
            Assert.Contains("message box: error exporting to SkyDrive: ", Phone.Touch("tap btnSkyDriveExport"));
            Assert.Contains("customIndeterminateProgressBar: progress (hidden)", Phone.Show());
            File.Delete(cloud);
        }

        [Fact]
        public void SkyDriveStartGreetsTheSignedInUser()
        {
            // Starts at the SkyDrive page directly. Tapping the sign-in button twice signs in and
            // then out.
            Phone.Start("/SkyDrive_Start.xaml");
            Phone.Touch("tap btnSignin");
            string signedIn = Phone.Show();
            Phone.Touch("tap btnSignin");

            Assert.Contains("txtLoginResult: Signed in.", signedIn);
            Assert.Contains("txtWelcome: Hello, Ada Lovelace!", signedIn);
            string signedOut = Phone.Show();
            Assert.Contains("txtLoginResult: Not signed in.", signedOut);
            Assert.Contains("btnShowContent: (Show content) (hidden)", signedOut);
            // Signing out also clears the session the app holds.
            Assert.Null(App.Current.LiveSession);
        }
    }
}
