/*
 * Checks the pet list page that opens on start: the first-run prompt, how each pet is shown,
 * selection-driven edit and delete, pinning to Start, and navigation out of the list. Each test
 * either seeds the store with PhoneTest.Pets or leaves it empty, then starts the app and scripts
 * touches and queued dialog answers. It then checks both the rendered screen text and what is left
 * in pet_list.xml, the pet files and the tile list.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using DogManager.Classes;
using Microsoft.Phone.Shell;
using Xunit;

namespace DogManager.Tests
{
    public class PetListTests : PhoneTest
    {
        /// <summary>
        /// These are pet file names, not pet names; the list stores these.
        /// </summary>
        private const string Rex = "aaa.xml";
        private const string Tom = "bbb.xml";

        [Fact]
        public void FirstRunCreatesTheListAndCancelLeavesNoPetsYet()
        {
            // Answers are taken from the queue in order. Cancel declines the first-run offer to
            // add a pet.
            Phone.Answers.Enqueue("cancel");
            string said = Phone.Start();

            Assert.Contains("[Hello]", said);
            Assert.Empty(Listed());
            Assert.Contains("PageTitle: No pets yet", Phone.Show());
        }

        [Fact]
        public void SecondStartWithAnEmptyListLeavesEditAndDeleteOff()
        {
            // The first start creates the empty list, so the second start takes the path where the
            // list exists but holds no pets.
            Phone.Answers.Enqueue("cancel");
            Phone.Start();
            Phone.Answers.Enqueue("cancel");
            Phone.Start();

            Assert.Contains("[1] edit (off), [2] delete (off)", Phone.Show());
        }

        [Fact]
        public void FirstRunOkOpensTheAddPage()
        {
            Phone.Answers.Enqueue("ok");
            Assert.Contains("/addPet", Phone.Start());
        }

        [Fact]
        public void ListShowsNameAndBreedShortened()
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" },
                 new[] { Tom, "Thomas the very long named cat", "Cat", "Female", "Siamese" },
                 new[] { "ccc.xml", "", "Bird", "Male", "Parrot" });
            Phone.Start();

            string screen = Phone.Show();
            Assert.Contains("] Rex | Beagle", screen);
            // Names are cut to 18 characters plus an ellipsis: "Thomas the very long named cat"
            // becomes "Thomas the very lo...". An empty name shows as No name. Nothing is selected
            // on start, so edit and delete stay off.
            Assert.Contains("] Thomas the very lo... | Siamese", screen);
            Assert.Contains("] No name | Parrot", screen);
            Assert.Contains("PageTitle: Pet List", screen);
            Assert.Contains("[1] edit (off), [2] delete (off)", screen);
        }

        [Fact]
        public void DeleteRemovesEntryFileAndTile()
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" }, new[] { Tom, "Tom", "Cat", "Female", "Siamese" });
            Phone.Start();
            // Pinning first lets the test show that deleting the pet also removes its tile.
            Phone.Touch("hold listBoxPetList 0 pin to start");
            Phone.Touch("select listBoxPetList 0");
            Phone.Answers.Enqueue("ok");
            // Bar item 2 is delete, and the queued ok confirms it.
            Phone.Touch("bar 2");

            Assert.Equal(new[] { Tom }, Listed());
            Assert.False(Store.FileExists(Rex));
            Assert.Empty(ShellTile.ActiveTiles);
            string screen = Phone.Show();
            // The asterisk marks the selected row. After the delete Tom is selected, so edit and
            // delete are on again.
            Assert.Contains("[0]* Tom | Siamese", screen);
            Assert.Contains("[1] edit, [2] delete", screen);
        }

        [Fact]
        public void AMissingPetFileListsNoNameAndDeletes()
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" }, new[] { Tom, "Tom", "Cat", "Female", "Siamese" });
            // The list still names aaa.xml but its file is gone. Start reports this, and the row
            // shows No name with no breed, yet it can still be deleted.
            Store.DeleteFile(Rex);

            Assert.Contains("file does not exist", Phone.Start());
            Assert.Contains("[0] No name\n", Phone.Show());
            Phone.Touch("select listBoxPetList 0");
            Phone.Answers.Enqueue("ok");
            Phone.Touch("bar 2");

            Assert.Equal(new[] { Tom }, Listed());
            Assert.Contains("[0]* Tom | Siamese", Phone.Show());
        }

        [Fact]
        public void DeleteCancelledKeepsThePet()
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" });
            Phone.Start();
            Phone.Touch("select listBoxPetList 0");
            Phone.Answers.Enqueue("cancel");
            Phone.Touch("bar 2");

            Assert.Equal(new[] { Rex }, Listed());
            Assert.True(Store.FileExists(Rex));
        }

        [Fact]
        public void DeletingTheLastPetTurnsEditAndDeleteOff()
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" });
            Phone.Start();
            Phone.Touch("select listBoxPetList 0");
            Phone.Answers.Enqueue("ok");
            // Two answers are queued: ok confirms the delete, and cancel is left for a second
            // dialog that follows once the list is empty.
            Phone.Answers.Enqueue("cancel");
            Phone.Touch("bar 2");

            Assert.Empty(Listed());
            string screen = Phone.Show();
            Assert.Contains("[1] edit (off), [2] delete (off)", screen);
            Assert.Contains("PageTitle: No pets yet", screen);
        }

        [Fact]
        public void PinToStartAddsOneTile()
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" });
            Phone.Start();
            Phone.Touch("hold listBoxPetList 0 pin to start");
            // Pinning the same pet twice must still leave one tile.
            Phone.Touch("hold listBoxPetList 0 pin to start");

            Assert.Equal("[0] Rex → /PetMain?msg=" + Rex, Phone.Touch("tiles").Trim());
        }

        [Fact]
        public void EditTapAndMenuNavigate()
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" });
            Phone.Start();
            Phone.Touch("select listBoxPetList 0");
            Assert.Contains("/PetEdit?msg=" + Rex, Phone.Touch("bar 1"));
            // Each new Start returns to the list, so the next touch begins there.
            Phone.Start();
            Assert.Contains("/PetMain?msg=" + Rex, Phone.Touch("tap listBoxPetList 0"));
            Phone.Start();
            Assert.Contains("/AgeCalculator", Phone.Touch("menu 0"));
            Phone.Start();
            Assert.Contains("/About", Phone.Touch("menu 1"));

            // Writes the layout setting directly. Panorama makes a pet tap open PetMain2 instead
            // of PetMain.
            new AppSettings().set1 = "Panorama";
            Phone.Start();
            Assert.Contains("/PetMain2?msg=" + Rex, Phone.Touch("tap listBoxPetList 0"));
        }

        [Fact]
        public void SettingsAreReadBackByANewProcess()
        {
            // The value must survive Phone.Start and be readable both through AppSettings and
            // under the raw key set1 in the application settings.
            new AppSettings().set1 = "Panorama";
            Phone.Start();

            Assert.Equal("Panorama", new AppSettings().set1);
            Assert.Equal("Panorama", IsolatedStorageSettings.ApplicationSettings["set1"]);
        }
    }
}
