/*
 * Covers each record kind a pet holds (meals, medications, allergies, vaccines, growth, exercise,
 * grooming and vets): adding, required-field checks, number filters, editing with back to discard,
 * picked dates, deleting and the cost total. Open seeds one dog and opens it in the given layout.
 * Touches runs a semicolon-separated script of Phone touches, so most theories differ only in the
 * control names, pane number and XML group passed in. Each check compares the screen text with the
 * records saved in the pet's XML file.
 */
using System.Linq;
using DogManager.Classes;
using Xunit;

namespace DogManager.Tests
{
    // Records of every kind, on a pet opened in the panorama layout (PetMain2) and in the
    // default one (PetGeneral).
    public class RecordTests : PhoneTest
    {
        private const string Rex = "aaa.xml";

        /// <summary>
        /// An empty layout opens PetGeneral, and Panorama opens PetMain2.
        /// </summary>
        private void Open(string layout)
        {
            Pets(new[] { Rex, "Rex", "Dog", "Male", "Beagle" });
            new AppSettings().set1 = layout;
            Phone.Start();
            Phone.Touch("tap listBoxPetList 0");
        }

        private void Touches(string touches)
        {
            // Touches are split on semicolons, so no single touch may contain one.
            foreach (string touch in touches.Split(';'))
            {
                Phone.Touch(touch);
            }
        }

        [Theory]
        [InlineData("btnAddNutrition", "type tboxNeutritionType Kibble;type tboxNeutritionCost 10", "Kibble | Cost: 10", "neutrients")]
        [InlineData("btnAddMedication", "type tboxMedName Pill;type tboxCost 5", "Pill | Start Date:", "medications")]
        [InlineData("btnAddAllergy", "type tboxName Pollen;pick listPickerReaction Itching", "Allergic to: Pollen | Reaction: Itching", "allergies")]
        [InlineData("btnAddVaccine", "type tboxVaccineName Rabies;type tboxVacCost 20", "Vac: Rabies", "vaccines")]
        [InlineData("btnAddGrowth", "type tboxWeight 12;pick listPickerWeight kg", "weight: 12 kg", "grows")]
        [InlineData("btnAddExercise", "type tboxDuration 30;type tboxExerciseType Walk", "duration: 30 minutes", "exercises")]
        [InlineData("btnAddGroom", "type tboxGroomStyle Short;type tboxGroomCost 12.50", "style: Short | cost: $12.50", "groomings")]
        [InlineData("btnAddVets", "type tboxVetName Who;type tboxVetClinic Tardis", "Dr. Who | Clinic: Tardis", "vets")]
        public void AddFromTheProfile(string button, string touches, string row, string group)
        {
            Open("Panorama");
            Phone.Touch("tap " + button);
            Touches(touches);
            // Bar item 0 on the add form saves. The row text and exactly one element in the
            // matching XML group show that the record was written once.
            Phone.Touch("bar 0");

            string screen = Phone.Show();
            Assert.Contains(row, screen);
            Assert.Single(Load(Rex).Root.Element(group).Elements());
        }

        [Fact]
        public void TotalCostAddsMealMedicationVaccineAndGrooming()
        {
            Open("Panorama");
            Touches("tap btnAddNutrition;type tboxNeutritionType Kibble;type tboxNeutritionCost 10;bar 0");
            Touches("tap btnAddMedication;type tboxMedName Pill;type tboxCost 5;bar 0");
            Touches("tap btnAddVaccine;type tboxVaccineName Rabies;type tboxVacCost 20.5;bar 0");
            Touches("tap btnAddGroom;type tboxGroomCost 12.50;bar 0");

            // Meal 10 + medication 5 + vaccine 20.5 + grooming 12.50 gives 48.
            Assert.Contains("tblkTotalCostV: 48", Phone.Show());
        }

        [Theory]
        [InlineData("btnAddNutrition", "A new neutrition must have at least a name")]
        [InlineData("btnAddMedication", "A new medication must have at least a name")]
        [InlineData("btnAddAllergy", "A new allergy must have at least a name")]
        [InlineData("btnAddVaccine", "A new vaccine must have at least a name")]
        [InlineData("btnAddGrowth", "A new growth must have at least a weight")]
        [InlineData("btnAddExercise", "A new exercise must have at least a duration")]
        [InlineData("btnAddGroom", "A new grooming must have at least a cost")]
        [InlineData("btnAddVets", "A new vet must have at least a name")]
        public void AddWithoutTheRequiredFieldWritesNothing(string button, string message)
        {
            Open("Panorama");
            Phone.Touch("tap " + button);
            // The file is captured before saving, so the test can show that the rejected save
            // changes nothing.
            string before = Load(Rex).ToString();

            Assert.Contains(message, Phone.Touch("bar 0"));
            Assert.Equal(before, Load(Rex).ToString());
        }

        [Theory]
        [InlineData("btnAddNutrition", "tboxNeutritionCost")]
        [InlineData("btnAddMedication", "tboxCost")]
        [InlineData("btnAddVaccine", "tboxVacCost")]
        [InlineData("btnAddGrowth", "tboxWeight")]
        [InlineData("btnAddExercise", "tboxDuration")]
        [InlineData("btnAddExercise", "tboxDistance")]
        [InlineData("btnAddGroom", "tboxGroomCost")]
        public void NumberFiltersKeepDigitsAndOnePoint(string button, string box)
        {
            Open("Panorama");
            Phone.Touch("tap " + button);
            // 1a2.3.4 becomes 12.34: the letter is dropped and so is the second point, keeping
            // only the first.
            Phone.Touch("type " + box + " 1a2.3.4");

            Assert.Contains(box + ": [12.34]", Phone.Show());
        }

        [Theory]
        [InlineData("btnAddNutrition;type tboxNeutritionType Kibble", 1, "listBoxNeutritionList", "tboxNeutritionType: [Kibble]", "type tboxNeutritionType Chow", "Chow")]
        [InlineData("btnAddMedication;type tboxMedName Pill", 2, "listBoxMedicationsList", "tboxMedName: [Pill]", "type tboxMedName Tablet", "Tablet")]
        [InlineData("btnAddAllergy;type tboxName Pollen;pick listPickerReaction Licking", 3, "listBoxAllergiesList", "listPickerReaction: picked Licking", "pick listPickerReaction Bumps", "Reaction: Bumps")]
        [InlineData("btnAddVaccine;type tboxVaccineName Rabies", 4, "listBoxVaccineList", "tboxVaccineName: [Rabies]", "type tboxVaccineName Distemper", "Vac: Distemper")]
        [InlineData("btnAddGrowth;type tboxWeight 12;pick listPickerWeight kg", 5, "listBoxGrowthList", "listPickerWeight: picked kg", "type tboxWeight 13", "weight: 13 kg")]
        [InlineData("btnAddExercise;type tboxDuration 30", 6, "listBoxExerciseList", "tboxDuration: [30]", "type tboxDuration 45", "duration: 45 minutes")]
        [InlineData("btnAddGroom;type tboxGroomCost 12.50", 7, "listBoxGroomList", "tboxGroomCost: [12.50]", "type tboxGroomCost 14", "cost: $14")]
        [InlineData("btnAddVets;type tboxVetName Who", 8, "listBoxVetsList", "tboxVetName: [Who]", "type tboxVetName House", "Dr. House")]
        public void EditShowsTheStoredValuesSavesAndBackDiscards(string add, int pane, string list, string stored, string change, string row)
        {
            Open("Panorama");
            Touches("tap " + add + ";bar 0");
            string saved = Load(Rex).ToString();
            // In the Panorama pan 1 to 8 reach the record panes, and bar item 2 edits the selected
            // row. Back after a change must leave the file text as saved and keep the changed row
            // off the screen. Repeating the edit and ending with bar 0 saves it.
            Touches("pan " + pane + ";select " + list + " 0;bar 2");
            Assert.Contains(stored, Phone.Show());
            Touches(change + ";back");
            Assert.Equal(saved, Load(Rex).ToString());
            Assert.DoesNotContain(row, Phone.Show());

            Touches("select " + list + " 0;bar 2;" + change + ";bar 0");

            Assert.Contains(row, Phone.Show());
        }

        [Theory]
        [InlineData("btnAddNutrition;type tboxNeutritionType Kibble", 1, "listBoxNeutritionList", "dpNeutritionDate")]
        [InlineData("btnAddVaccine;type tboxVaccineName Rabies", 4, "listBoxVaccineList", "dpVaccineDate")]
        [InlineData("btnAddGrowth;type tboxWeight 12", 5, "listBoxGrowthList", "dpGrowthDate")]
        [InlineData("btnAddExercise;type tboxDuration 30", 6, "listBoxExerciseList", "dpExerciseDate")]
        [InlineData("btnAddGroom;type tboxGroomCost 12", 7, "listBoxGroomList", "dpGroomDate")]
        public void EditKeepsThePickedDate(string add, int pane, string list, string picker)
        {
            Open("Panorama");
            Touches("tap " + add + ";bar 0;pan " + pane + ";select " + list + " 0;bar 2");
            // The date is set after the edit page opens from a saved record, and the picker must
            // keep it, 5/3/2012.
            Phone.Touch("date " + picker + " 2012-05-03");

            Assert.Contains(picker + ": date 5/3/2012", Phone.Show());
        }

        [Fact]
        public void EntriesLeftUnsavedDoNotFillTheNextRecord()
        {
            Open("Panorama");
            Touches("tap btnAddVets;type tboxVetName Who;bar 0;tap btnAddVets;type tboxVetName House;bar 0");
            Touches("pan 8;select listBoxVetsList 0;bar 2;type tboxVetName Zed");
            // Restarting straight at the pet page drops the edit of the first vet without saving.
            // Opening the other vet must then show its own name, Who, not the typed Zed.
            Phone.Start("/PetMain2?msg=" + Rex);
            Touches("pan 8;select listBoxVetsList 1;bar 2");

            Assert.Contains("tboxVetName: [Who]", Phone.Show());
        }

        [Theory]
        [InlineData("btnAddNutrition;type tboxNeutritionType Kibble", 1, "listBoxNeutritionList", "PanoramaNutrition", "neutrients")]
        [InlineData("btnAddMedication;type tboxMedName Pill", 2, "listBoxMedicationsList", "PanoramaMedications", "medications")]
        [InlineData("btnAddAllergy;type tboxName Pollen", 3, "listBoxAllergiesList", "PanoramaAllergies", "allergies")]
        [InlineData("btnAddVaccine;type tboxVaccineName Rabies", 4, "listBoxVaccineList", "PanoramaVaccine", "vaccines")]
        [InlineData("btnAddGrowth;type tboxWeight 12", 5, "listBoxGrowthList", "PanoramaGrowth", "grows")]
        [InlineData("btnAddExercise;type tboxDuration 30", 6, "listBoxExerciseList", "PanoramaExercise", "exercises")]
        [InlineData("btnAddGroom;type tboxGroomCost 12", 7, "listBoxGroomList", "PanoramaGroom", "groomings")]
        [InlineData("btnAddVets;type tboxVetName Who", 8, "listBoxVetsList", "PanoramaVets", "vets")]
        public void DeleteAsksAndRemovesTheRecord(string add, int pane, string list, string item, string group)
        {
            Open("Panorama");
            Touches("tap " + add + ";bar 0;pan " + pane + ";select " + list + " 0");
            Phone.Answers.Enqueue("cancel");
            // Cancel at the confirm dialog keeps the record, and ok on a fresh selection removes
            // it.
            Phone.Touch("bar 3");
            Assert.Single(Load(Rex).Root.Element(group).Elements());

            Phone.Answers.Enqueue("ok");
            Touches("select " + list + " 0;bar 3");

            Assert.Empty(Load(Rex).Root.Element(group).Elements());
            // With its only record gone, the pane stays listed but is hidden.
            Assert.Contains(item + ": pane", Phone.Show().Split('\n').Single(l => l.Contains(item + ":")));
            Assert.Contains("(hidden)", Phone.Show().Split('\n').Single(l => l.Contains(item + ":")));
        }

        [Theory]
        [InlineData(1, "type tboxVaccineName Rabies", "listBoxVaccineList", "type tboxVaccineName Distemper", "Distemper", "vaccines")]
        [InlineData(2, "type tboxWeight 12", "listBoxGrowthList", "type tboxWeight 13", "13", "grows")]
        [InlineData(3, "type tboxDuration 30", "listBoxExerciseList", "type tboxDuration 45", "45", "exercises")]
        [InlineData(4, "type tboxGroomCost 12", "listBoxGroomList", "type tboxGroomCost 14", "cost: $14", "groomings")]
        public void GeneralLayoutAddsEditsAndDeletes(int pane, string fill, string list, string change, string row, string group)
        {
            // PetGeneral numbers its panes differently (1 vaccines to 4 grooming). It uses bar 0
            // to add and save, 1 to edit and 2 to delete.
            Open("");
            Touches("pan " + pane + ";bar 0;" + fill + ";bar 0");
            Assert.Single(Load(Rex).Root.Element(group).Elements());

            Touches("select " + list + " 0;bar 1;" + change + ";bar 0");
            Assert.Contains(row, Phone.Show());

            Phone.Answers.Enqueue("ok");
            Touches("select " + list + " 0;bar 2");
            Assert.Empty(Load(Rex).Root.Element(group).Elements());
        }

        [Fact]
        public void GeneralProfileShowsGroomingAndSizes()
        {
            Open("");
            // Growth sizes feed the profile's weight and height, and the two groomings add up to
            // 12.50 + 30 = 42.5.
            Touches("pan 2;bar 0;type tboxWeight 12;type tboxHight 20;type tboxWidth 8;type tboxLenth 30;bar 0");
            Touches("pan 4;bar 0;type tboxGroomCost 12.50;date dpGroomDate 2012-05-01;bar 0");
            Touches("pan 4;bar 0;type tboxGroomCost 30;date dpGroomDate 2012-06-01;bar 0");

            string screen = Phone.Show();
            Assert.Contains("tblkWeightV: 12", screen);
            Assert.Contains("tblkHeightV: 20", screen);
            Assert.Contains("tblkLastGroomV: 5/1/2012", screen);
            Assert.Contains("tblkTotalCostV: 42.5", screen);
        }
    }
}
