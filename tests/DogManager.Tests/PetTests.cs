/*
 * Checks a single pet: adding one, how its profile looks in the default PetGeneral layout and the
 * Panorama PetMain2 layout, editing, discarding edits, deleting, and moving to other pages.
 * OpenRex seeds one dog with PhoneTest.Pets, writes the layout setting and taps the first list
 * row; an empty layout gives PetGeneral. Assertions read the screen text and the saved XML through
 * Info and Listed. Dates are compared in month/day/year form, the same form the seeded values are
 * written in.
 */
using System.Linq;
using System.Xml.Linq;
using DogManager.Classes;
using Microsoft.Phone.Shell;
using Xunit;

namespace DogManager.Tests
{
    public class PetTests : PhoneTest
    {
        private const string Rex = "aaa.xml";

        /// <summary>
        /// The layout is written before Phone.Start so the started app reads it when the row is
        /// tapped.
        /// </summary>
        private void OpenRex(string layout = "")
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" });
            new AppSettings().set1 = layout;
            Phone.Start();
            Phone.Touch("tap listBoxPetList 0");
        }

        [Fact]
        public void AddAPetFromTheFirstRun()
        {
            // Ok takes up the first-run offer and lands on the add page.
            Phone.Answers.Enqueue("ok");
            Phone.Start();
            Phone.Touch("type tboxPetName Rex");
            Phone.Touch("type tboxPetBreed Beagle");
            Phone.Touch("pick listPickerPetType Cat");
            // Each switch tap flips it once: gender from Male to Female and spayed from No to Yes,
            // which also makes its date picker visible.
            Phone.Touch("tap switchPetGender");
            Phone.Touch("tap switchSpaded");
            string form = Phone.Show();
            // Bar item 0 saves the new pet and returns to the list.
            Phone.Touch("bar 0");

            Assert.Contains("switchPetGender: Female", form);
            Assert.Contains("switchSpaded: Yes", form);
            Assert.DoesNotContain("dpPetSpaded: date " + System.DateTime.Today.ToShortDateString() + " (hidden)", form);
            string file = Listed().Single();
            // New pet files are named by 32 lowercase hex digits plus .xml, not by the pet's name.
            Assert.Matches("^[0-9a-f]{32}\\.xml$", file);
            Assert.Equal("Cat", Info(file, "pet_type"));
            Assert.Equal("Female", Info(file, "pet_gender"));
            Assert.Equal("Yes", Info(file, "pet_spaded"));
            Assert.Contains("[0] Rex | Beagle", Phone.Show());
        }

        [Fact]
        public void AddWithoutANameWritesNothing()
        {
            Phone.Answers.Enqueue("ok");
            Phone.Start();
            Phone.Touch("type tboxPetBreed Beagle");
            string said = Phone.Touch("bar 0");

            Assert.Contains("A new pet must have at least a name", said);
            Assert.Empty(Listed());
            // Apart from the list, no pet XML file may be left in the store.
            Assert.Equal(new[] { "pet_list.xml" }, Store.GetFileNames().Where(f => f.EndsWith(".xml")).ToArray());
        }

        [Fact]
        public void LimitersTrimLongFields()
        {
            Phone.Answers.Enqueue("ok");
            Phone.Start();
            Phone.Touch("type tboxPetColor " + new string('c', 30));
            Phone.Touch("type tboxPetBreed " + new string('b', 30));

            string form = Phone.Show();
            // Typing 30 characters keeps the first 25 in the color box and the first 20 in the
            // breed box.
            Assert.Contains("tboxPetColor: [" + new string('c', 25) + "]", form);
            Assert.Contains("tboxPetBreed: [" + new string('b', 20) + "]", form);
        }

        [Fact]
        public void OpenShowsTheProfile()
        {
            OpenRex();

            string screen = Phone.Show();
            Assert.Contains("page DogManager.Pets.PetGeneral", screen);
            // The title joins name and type. The color comes from the Brown that Pets writes for
            // every pet.
            Assert.Contains("TitleName: Rex the Dog", screen);
            Assert.Contains("tblkBreedV: Beagle", screen);
            Assert.Contains("tblkColorV: Brown", screen);
        }

        [Fact]
        public void OtherTypeShowsOnlyTheName()
        {
            Pets(new[] { Rex, "Rex", "Other", "Male", "Mixed" });
            Phone.Start();
            Phone.Touch("tap listBoxPetList 0");

            // With type Other the title is only the name, and the newline shows that nothing
            // follows it.
            Assert.Contains("TitleName: Rex\n", Phone.Show());
        }

        [Fact]
        public void PanoramaLayoutShowsProfileAndCollapsesEmptyPanes()
        {
            OpenRex("Panorama");

            string screen = Phone.Show();
            Assert.Contains("page DogManager.Pets.PetMain2", screen);
            Assert.Contains("txtblkPetName: REX", screen);
            // Panorama shows the name upper-cased and joins color and breed into one upper-cased
            // line. The vaccine pane has no records, so it is hidden, and add is off on this bar.
            Assert.Contains("tblkColorV: BROWN BEAGLE", screen);
            Assert.Contains("PanoramaVaccine: pane vaccines (hidden)", screen);
            Assert.Contains("bar: [0] home, [1] add (off), [2] edit, [3] delete", screen);
        }

        [Fact]
        public void TileOpensThePinnedPet()
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" });
            Phone.Start();
            // The pin creates tile 0, whose link holds the pet file, and tapping it opens that
            // pet's profile.
            Phone.Touch("hold listBoxPetList 0 pin to start");

            Assert.Contains("→ /PetMain?msg=" + Rex, Phone.Touch("tile 0"));
            Assert.Contains("TitleName: Rex the Dog", Phone.Show());
        }

        [Fact]
        public void EditSavesTheChangesAndKeepsTheDates()
        {
            OpenRex();
            XDocument pet = Load(Rex);
            // An empty spayed date checks that the edit page opens and saves with no date there.
            pet.Root.Element("info").Element("pet_spaded_date").Value = "";
            Save(Rex, pet);
            Phone.Touch("bar 1");
            string form = Phone.Show();
            Phone.Touch("type tboxPetName Max");
            Phone.Touch("tap switchPetGender");
            Phone.Touch("tap switchSpaded");
            // The picker takes ISO input, and the file stores it as 2/3/2011 12:00:00 AM.
            Phone.Touch("date dpPetBirthDay 2011-02-03");
            Phone.Touch("bar 0");

            Assert.Contains("tboxPetName: [Rex]", form);
            Assert.Contains("switchPetGender: Male (on)", form);
            Assert.Contains("dpPetBirthDay: date 5/1/2010", form);
            Assert.Contains("TitleName: Max the Dog", Phone.Show());
            Assert.Equal("Female", Info(Rex, "pet_gender"));
            Assert.Equal("Yes", Info(Rex, "pet_spaded"));
            Assert.Equal("2/3/2011 12:00:00 AM", Info(Rex, "pet_birthday"));
            // The vaccine date was not touched, so it keeps the seeded value.
            Assert.Equal("5/1/2011 12:00:00 AM", Info(Rex, "pet_vac_date"));
            Phone.Touch("back");
            // Back returns to the list, where the renamed pet is still selected.
            Assert.Contains("[0]* Max | Beagle", Phone.Show());
        }

        [Fact]
        public void BackFromEditDiscardsTheChanges()
        {
            OpenRex("Panorama");
            // In the Panorama bar item 2 is edit. Back from the form saves nothing and leaves the
            // profile as it was.
            Phone.Touch("bar 2");
            Phone.Touch("type tboxPetName Zed");
            Phone.Touch("back");

            Assert.Equal("Rex", Info(Rex, "pet_name"));
            string screen = Phone.Show();
            Assert.Contains("txtblkPetName: REX", screen);
            Assert.Contains("bar: [0] home, [1] add (off), [2] edit, [3] delete", screen);
        }

        [Fact]
        public void DeleteFromThePanoramaProfile()
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" }, new[] { "bbb.xml", "Tom", "Cat", "Male", "Siamese" });
            new AppSettings().set1 = "Panorama";
            Phone.Start();
            // The pin shows that the delete also removes the tile, and the cancel before it must
            // keep the file.
            Phone.Touch("hold listBoxPetList 0 pin to start");
            Phone.Touch("tap listBoxPetList 0");
            Phone.Answers.Enqueue("cancel");
            Phone.Touch("bar 3");
            Assert.True(Store.FileExists(Rex));

            Phone.Answers.Enqueue("ok");
            // Bar item 3 is delete in this layout. Ok removes the file, the list entry and the
            // tile, then returns to the list.
            Phone.Touch("bar 3");

            Assert.Equal(new[] { "bbb.xml" }, Listed());
            Assert.False(Store.FileExists(Rex));
            Assert.Empty(ShellTile.ActiveTiles);
            Assert.Contains("Tom | Siamese", Phone.Show());
        }

        [Fact]
        public void PanoramaHomeAndMenuNavigate()
        {
            OpenRex("Panorama");
            // In the Panorama bar item 0 goes home to MainPage, and back returns to the profile
            // for the first menu touch. Later checks reopen the pet.
            Assert.Contains("→ /MainPage", Phone.Touch("bar 0"));
            Phone.Touch("back");
            Assert.Contains("/Clicker1", Phone.Touch("menu 0"));
            OpenRex("Panorama");
            Assert.Contains("/AgeCalculator", Phone.Touch("menu 1"));
            OpenRex("Panorama");
            Assert.Contains("/About", Phone.Touch("menu 2"));
        }

        [Fact]
        public void GeneralGroomingTotalsDecimalCostsAndEditsOpenTheEditors()
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" });
            // Costs are stored as text, and 12.50 and 30 must add up to 42.5, so the decimal part
            // is kept.
            Record(Rex, "groomings", "groom", "groom_date", "5/1/2012 12:00:00 AM", "groom_style", "Short", "groom_cost", "12.50",
                "groom_location", "", "groom_notes", "", "groom_guid", "g1");
            Record(Rex, "groomings", "groom", "groom_date", "6/1/2012 12:00:00 AM", "groom_style", "Long", "groom_cost", "30",
                "groom_location", "", "groom_notes", "", "groom_guid", "g2");
            Record(Rex, "grows", "growth", "grow_date", "5/1/2012 12:00:00 AM", "grow_weight", "12", "grow_weightU", "kg",
                "grow_height", "", "grow_heightU", "in", "grow_length", "", "grow_lengthU", "in", "grow_width", "", "grow_widthU", "in",
                "grow_notes", "", "grow_guid", "w1");
            Record(Rex, "exercises", "exercise", "exercise_date", "5/1/2012 12:00:00 AM", "exercise_duration", "30", "exercise_durationU", "minutes",
                "exercise_distance", "", "exercise_distanceU", "miles", "exercise_type", "", "exercise_notes", "", "exercise_guid", "e1");
            Phone.Start();
            Phone.Touch("tap listBoxPetList 0");

            Assert.Contains("tblkTotalCostV: 42.5", Phone.Show());
            // In this layout pan 2, 3 and 4 reach the growth, exercise and grooming panes. Bar
            // item 1 opens the editor for the selected record, passing the pet file and the
            // record's guid.
            Phone.Touch("pan 2");
            Phone.Touch("select listBoxGrowthList 0");
            Assert.Contains("/EditGrowth?filename=" + Rex + "&guid=w1", Phone.Touch("bar 1"));
            Phone.Start();
            Phone.Touch("tap listBoxPetList 0");
            Phone.Touch("pan 3");
            Phone.Touch("select listBoxExerciseList 0");
            Assert.Contains("/EditExercise?filename=" + Rex + "&guid=e1", Phone.Touch("bar 1"));
            Phone.Start();
            Phone.Touch("tap listBoxPetList 0");
            Phone.Touch("pan 4");
            // Row 1 is expected to open g2, the record added second.
            Phone.Touch("select listBoxGroomList 1");
            Assert.Contains("/EditGrooming?filename=" + Rex + "&guid=g2", Phone.Touch("bar 1"));
        }
    }
}
