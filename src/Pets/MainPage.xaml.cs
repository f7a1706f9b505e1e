/*
 * Shows one pet's record on a panorama with a profile pane and eight list panes, and lets the user
 * add, edit or delete entries. The record is read from the isolated-storage XML file whose name
 * arrives as the msg query value. OnNavigatedTo sets the theme background and stores that file
 * name, and the Loaded handler then calls PopulatePage. PopulatePage loads the whole document,
 * binds each list box to a LINQ projection into one of the nested row classes, hides panes with no
 * entries, sums costs and fills the profile fields. Selecting a list row stores that row's guid in
 * sSelectionGuid, which the edit handler passes on and DeleteNode matches against. The current
 * panorama index decides which entry type Add, Edit and Delete act on, and DeleteNode and
 * DeletePet rewrite files by deleting and recreating them.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Linq;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using System.Windows.Resources;
using System.Windows.Media.Imaging;

using System.Collections.Generic; // For IEnumerable<t>
using Microsoft.Phone.Shell;
using DogManager;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Net.NetworkInformation;

namespace DogManager.Pets
{
    public partial class PetMain2 : PhoneApplicationPage
    {
        #region Data Source
        /// <summary>
        /// Display row for one vaccine entry, filled by the projection in PopulatePage. Several
        /// getters format the stored text on the way out: some add a label, one cuts the date, and
        /// some return an empty string for an empty field so that no bare label appears in the row.
        /// </summary>
        public class VaccineClass
        {
            private string _vacName;
            public string VacName
            {
                // The name always gets its label, so an empty or null name still shows as "Vac: ".
                get { return "Vac: " + _vacName; }
                set { _vacName = value; }
            }
            private string _vacID;
            public string VacID
            {
                // Only an exactly empty ID gives an empty string. A null ID, which the (string)
                // cast in PopulatePage gives for a missing vac_id element, is not equal to "" and
                // shows as "ID: ".
                get { if (_vacID != "") { return "ID: " + _vacID; } else { return ""; } }
                set { _vacID = value; }
            }
            private string _vacDate;
            public string VacDate
            {
                // Returns the text before the first space, so "3/4/2010 12:00:00 AM" gives
                // "3/4/2010". A value with no space makes IndexOf return -1 and Substring throw,
                // and a null value throws as well.
                get { var strDate = _vacDate; strDate = strDate.Substring(0, strDate.IndexOf(" ")); return strDate; }
                set { _vacDate = value; }
            }

            private string _vacDateLong;
            public string VacDateLong
            {
                get { return _vacDateLong; }
                // The setter parses the incoming text and stores its long date form for the
                // current culture, so "3/4/2010 12:00:00 AM" is kept as "Thursday, March 4, 2010"
                // under en-US. Text that does not parse, or null, makes the setter throw.
                set { DateTime tempDate = DateTime.Parse(value); _vacDateLong = tempDate.ToLongDateString(); }
            }

            private string _vacDr;
            public string VacDr
            {
                // The doctor, clinic and cost getters follow the ID rule: label plus value, or an
                // empty string only when the stored text is exactly empty.
                get { if (_vacDr != "") { return "Dr. " + _vacDr; } else { return ""; } }
                set { _vacDr = value; }
            }
            private string _vacLocation;
            public string VacLocation
            {
                get { if (_vacLocation != "") { return "Clinic: " + _vacLocation; } else { return ""; } }
                set { _vacLocation = value; }
            }
            private string _vacCost;
            public string VacCost
            {
                get { if (_vacCost != "") { return "Cost: " + _vacCost; } else { return ""; } }
                set { _vacCost = value; }
            }
            private string _vacNotes;
            public string VacNotes
            {
                get { return _vacNotes; }
                set { _vacNotes = value; }
            }
            private string _vacGuid;
            public string VacGuid
            {
                // Raw guid text that is never shown. listBox_SelectionChanged copies it to
                // sSelectionGuid so that the edit page and DeleteNode can find this entry in the
                // file.
                get { return _vacGuid; }
                set { _vacGuid = value; }
            }
        }
        /// <summary>
        /// Display row for one medication entry. The name is shown without a label, and the other
        /// text fields test for empty before adding their label.
        /// </summary>
        public class MedicationClass
        {
            private string _medName;
            public string MedName
            {
                get { return _medName; }
                set { _medName = value; }
            }
            private string _medDosage;
            public string MedDosage
            {
                // An empty dosage gives an empty string, and anything else, including null, gets
                // the "Dosage: " label. Frequency and condition below work the same way.
                get { if (_medDosage == "") { return ""; } else { return "Dosage: " + _medDosage; } }
                set { _medDosage = value; }
            }
            private string _medFrequency;
            public string MedFrequency
            {
                get { if (_medFrequency == "") { return ""; } else { return "Frequency: " + _medFrequency; } }
                set { _medFrequency = value; }
            }
            private string _medCondition;
            public string MedCondition
            {
                get { if (_medCondition == "") { return ""; } else { return "Condition: " + _medCondition; } }
                set { _medCondition = value; }
            }
            private string _medStart;
            public string MedStart
            {
                // The start and end getters always add their label, even before a date has been
                // set.
                get { return "Start Date: " + _medStart; }
                // Like the other long-date setters, this parses on set and keeps the culture's
                // long date form. A missing med_start or med_end element passes null, which throws
                // when the projection runs.
                set { DateTime tempDate = DateTime.Parse(value); _medStart = tempDate.ToLongDateString(); }
            }
            private string _medEnd;
            public string MedEnd
            {
                get { return "End Date: " + _medEnd; }
                set { DateTime tempDate = DateTime.Parse(value); _medEnd = tempDate.ToLongDateString(); }
            }
            private string _medNotes;
            public string MedNotes
            {
                get { return _medNotes; }
                set { _medNotes = value; }
            }
            private string _medCost;
            public string MedCost
            {
                // The cost is kept as entered. PopulatePage sums the same med_cost text separately
                // into TotalCostV.
                get { if (_medCost != "") { return "Cost: " + _medCost; } else { return ""; } }
                set { _medCost = value; }
            }
            private string _medGuid;
            public string MedGuid
            {
                // Copied into sSelectionGuid when the row is selected on the medications pane.
                get { return _medGuid; }
                set { _medGuid = value; }
            }
        }
        /// <summary>
        /// View model for one meal row.
        /// </summary>
        public class NeutritionClass
        {
            private string _neuType;
            public string NeuType
            {
                get { return _neuType; }
                set { _neuType = value; }
            }

            private string _neuCost;
            public string NeuCost
            {
                // Blank when empty, otherwise labelled. The numeric sum of meal costs is built in
                // PopulatePage from the raw neutri_cost text, not from this getter.
                get { if (_neuCost != "") { return "Cost: " + _neuCost; } else { return ""; } }
                set { _neuCost = value; }
            }

            private string _neuDate;
            public string NeuDate
            {
                // Same cut as VacDate: the text before the first space, which throws when there is
                // no space.
                get { var strDate = _neuDate; strDate = strDate.Substring(0, strDate.IndexOf(" ")); return strDate; }
                set { _neuDate = value; }
            }

            private string _neuDateLong;
            public string NeuDateLong
            {
                get { return _neuDateLong; }
                // Parsed on set into the long date form, from the same neutri_date text that feeds
                // NeuDate.
                set { DateTime tempDate = DateTime.Parse(value); _neuDateLong = tempDate.ToLongDateString(); }
            }
            private string _neuNotes;
            public string NeuNotes
            {
                get { return _neuNotes; }
                set { _neuNotes = value; }
            }
            private string _neuGuid;
            public string NeuGuid
            {
                // Copied into sSelectionGuid when the row is selected on the nutrition pane.
                get { return _neuGuid; }
                set { _neuGuid = value; }
            }
        }
        /// <summary>
        /// Display row for one vet. The name always carries the "Dr. " prefix, while the contact
        /// fields are blank when their stored text is empty.
        /// </summary>
        public class VetClass
        {
            private string _vetName;
            public string VetName
            {
                get { return "Dr. " + _vetName; }
                set { _vetName = value; }
            }
            private string _vetNumber;
            public string VetNumber
            {
                // The phone, fax, e-mail, web and clinic getters each add their own label only for
                // non-empty text.
                get { if (_vetNumber != "") { return "Tel: " + _vetNumber; } else { return ""; } }
                set { _vetNumber = value; }
            }
            private string _vetFax;
            public string VetFax
            {
                get { if (_vetFax != "") { return "Fax: " + _vetFax; } else { return ""; } }
                set { _vetFax = value; }
            }
            private string _vetEmail;
            public string VetEmail
            {
                get { if (_vetEmail != "") { return "E-Mail: " + _vetEmail; } else { return ""; } }
                set { _vetEmail = value; }
            }
            private string _vetWebsite;
            public string VetWebsite
            {
                get { if (_vetWebsite != "") { return "Web: " + _vetWebsite; } else { return ""; } }
                set { _vetWebsite = value; }
            }
            private string _vetClinic;
            public string VetClinic
            {
                get { if (_vetClinic != "") { return "Clinic: " + _vetClinic; } else { return ""; } }
                set { _vetClinic = value; }
            }
            private string _vetNotes;
            public string VetNotes
            {
                get { return _vetNotes; }
                set { _vetNotes = value; }
            }
            private string _vetGuid;
            public string VetGuid
            {
                // Copied into sSelectionGuid when the row is selected on the vets pane.
                get { return _vetGuid; }
                set { _vetGuid = value; }
            }
        }
        /// <summary>
        /// Display row for one allergy. Both the name and the reaction always carry their label, so
        /// an empty reaction still shows "Reaction: ".
        /// </summary>
        public class AllergyClass
        {
            private string _allergyName;
            public string AllergyName
            {
                get { return "Allergic to: " + _allergyName; }
                set { _allergyName = value; }
            }
            private string _allergyReaction;
            public string AllergyReaction
            {
                get { return "Reaction: " + _allergyReaction; }
                set { _allergyReaction = value; }
            }
            private string _allergyNotes;
            public string AllergyNotes
            {
                get { return _allergyNotes; }
                set { _allergyNotes = value; }
            }
            private string _allergyGuid;
            public string AllergyGuid
            {
                // Copied into sSelectionGuid when the row is selected on the allergies pane.
                get { return _allergyGuid; }
                set { _allergyGuid = value; }
            }
        }
        /// <summary>
        /// Display row for one grooming entry. Its labels are in lower case, unlike the other row
        /// classes.
        /// </summary>
        public class GroomClass
        {
            private string _groomStyle;
            public string GroomStyle
            {
                // The style is blank when empty, otherwise labelled.
                get { if (_groomStyle != "") { return "style: " + _groomStyle; } else { return ""; } }
                set { _groomStyle = value; }
            }
            private string _groomCost;
            public string GroomCost
            {
                // The cost always shows with its label and a dollar sign, so an empty cost reads
                // "cost: $".
                get { return "cost: $" + _groomCost; }
                set { _groomCost = value; }
            }
            private string _groomDate;
            public string GroomDate
            {
                // Text before the first space of the stored date, with the same throw when there
                // is no space.
                get { var strDate = _groomDate; strDate = strDate.Substring(0, strDate.IndexOf(" ")); return strDate; }
                set { _groomDate = value; }
            }
            private string _groomDateLong;
            public string GroomDateLong
            {
                get { return _groomDateLong; }
                // Parsed on set into the long date form.
                set { DateTime tempDate = DateTime.Parse(value); _groomDateLong = tempDate.ToLongDateString(); }
            }
            private string _groomLocation;
            public string GroomLocation
            {
                // The location is blank when empty, otherwise labelled.
                get { if (_groomLocation != "") { return "Location: " + _groomLocation; } else { return ""; } }
                set { _groomLocation = value; }
            }
            private string _groomNotes;
            public string GroomNotes
            {
                get { return _groomNotes; }
                set { _groomNotes = value; }
            }
            private string _groomGuid;
            public string GroomGuid
            {
                get { return _groomGuid; }
                set { _groomGuid = value; }
            }
        }
        /// <summary>
        /// Display row for one growth record. Each measurement getter appends its unit, which is
        /// held in its own property, so a weight of "12" with unit "kg" shows as "weight: 12 kg".
        /// </summary>
        public class GrowthClass
        {
            /// <summary>
            /// The date fields, and _growthNotes further down, are declared apart from their
            /// properties. GrowthDate, GrowthDateLong and GrowthNotes use them.
            /// </summary>
            private string _growthDate;
            private string _growthDateLong;
            private string _growthWeight;
            public string GrowthWeight
            {
                // The weight is always labelled. An empty weight with unit "kg" reads "weight:
                // kg".
                get { return "weight: " + _growthWeight + " " + _growthWeightU; }
                set { _growthWeight = value; }
            }
            private string _growthWeightU;
            public string GrowthWeightU
            {
                get { return _growthWeightU; }
                set { _growthWeightU = value; }
            }
            private string _growthHight;
            public string GrowthHight
            {
                // Height, length and width are blank when their value is empty. Their unit
                // properties are returned as stored.
                get { if (_growthHight != "") { return "hight: " + _growthHight + " " + _growthHightU; } else { return ""; } }
                set { _growthHight = value; }
            }
            private string _growthHightU;
            public string GrowthHightU
            {
                get { return _growthHightU; }
                set { _growthHightU = value; }
            }
            private string _growthLength;
            public string GrowthLength
            {
                get { if (_growthLength != "") { return "length: " + _growthLength + " " + _growthLengthU; } else { return ""; } }
                set { _growthLength = value; }
            }
            private string _growthLengthU;
            public string GrowthLengthU
            {
                get { return _growthLengthU; }
                set { _growthLengthU = value; }
            }
            private string _growthWidth;
            public string GrowthWidth
            {
                get { if (_growthWidth != "") { return "width: " + _growthWidth + " " + _growthWidthU; } else { return ""; } }
                set { _growthWidth = value; }
            }
            private string _growthWidthU;
            public string GrowthWidthU
            {
                get { return _growthWidthU; }
                set { _growthWidthU = value; }
            }
            private string _growthNotes;
            public string GrowthDate
            {
                // Text before the first space of grow_date, with the same throw when there is no
                // space.
                get { var strDate = _growthDate; strDate = strDate.Substring(0, strDate.IndexOf(" ")); return strDate; }
                set { _growthDate = value; }
            }
            public string GrowthDateLong
            {
                get { return _growthDateLong; }
                // Parsed on set into the long date form, so a growth entry without grow_date
                // throws when the projection runs.
                set { DateTime tempDate = DateTime.Parse(value); _growthDateLong = tempDate.ToLongDateString(); }
            }
            public string GrowthNotes
            {
                get { return _growthNotes; }
                set { _growthNotes = value; }
            }
            private string _growthGuid;
            public string GrowthGuid
            {
                // Copied into sSelectionGuid when the row is selected on the growth pane.
                get { return _growthGuid; }
                set { _growthGuid = value; }
            }
        }
        /// <summary>
        /// Display row for one exercise entry, with duration and distance paired with their units
        /// as in the growth row.
        /// </summary>
        public class ExerciseClass
        {
            private string _exerciseDate;
            public string ExerciseDate
            {
                // Text before the first space of exercise_date.
                get { var strDate = _exerciseDate; strDate = strDate.Substring(0, strDate.IndexOf(" ")); return strDate; }
                set { _exerciseDate = value; }
            }
            private string _exerciseDateLong;
            public string ExerciseDateLong
            {
                get { return _exerciseDateLong; }
                // Parsed on set into the long date form.
                set { DateTime tempDate = DateTime.Parse(value); _exerciseDateLong = tempDate.ToLongDateString(); }
            }
            private string _exerciseDuration;
            public string ExerciseDuration
            {
                // The duration is always labelled, followed by a space and its unit.
                get { return "duration: " + _exerciseDuration + " " + _exerciseDurationU; }
                set { _exerciseDuration = value; }
            }
            private string _exerciseDurationU;
            public string ExerciseDurationU
            {
                get { return _exerciseDurationU; }
                set { _exerciseDurationU = value; }
            }
            private string _exerciseDistance;
            public string ExerciseDistance
            {
                // The distance and its unit are blank when the distance is empty.
                get { if (_exerciseDistance != "") { return "distance: " + _exerciseDistance + " " + _exerciseDistanceU; } else { return ""; } }
                set { _exerciseDistance = value; }
            }
            private string _exerciseDistanceU;
            public string ExerciseDistanceU
            {
                get { return _exerciseDistanceU; }
                set { _exerciseDistanceU = value; }
            }
            private string _exerciseType;
            public string ExerciseType
            {
                // The type is blank when empty, otherwise labelled.
                get { if (_exerciseType != "") { return "type: " + _exerciseType; } else { return ""; } }
                set { _exerciseType = value; }
            }
            private string _exerciseNotes;
            public string ExerciseNotes
            {
                get { return _exerciseNotes; }
                set { _exerciseNotes = value; }
            }
            private string _exerciseGuid;
            public string ExerciseGuid
            {
                // Copied into sSelectionGuid when the row is selected on the exercise pane.
                get { return _exerciseGuid;  }
                set { _exerciseGuid = value; }
            }
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Name of the pet's XML file in isolated storage, set from the msg query value in
        /// OnNavigatedTo, and null when that value is absent. Every file read and write here uses
        /// it, and every add and edit navigation passes it on.
        /// </summary>
        string sXMLFileName;
        /// <summary>
        /// Guid of the last selected list row, set only by listBox_SelectionChanged. It stays set
        /// when the pane changes, but Edit and Delete are disabled on a pane change until a new row
        /// is picked.
        /// </summary>
        string sSelectionGuid;
        /// <summary>
        /// LastGroomV and LastGroomCostV are filled only from the first grooming entry in
        /// PopulatePage and keep old values when that read fails.
        /// </summary>
        public string LastGroomV = "";
        public string LastGroomCostV = "";
        /// <summary>
        /// Holds the parsed double between reading LastGroomCostV and writing it back in number
        /// form.
        /// </summary>
        public double LastGroomCostVD;
        /// <summary>
        /// Sum of all meal, medication, vaccine and grooming costs. PopulatePage resets it to zero
        /// before summing, so repeated loads do not add up.
        /// </summary>
        public double TotalCostV = 0;
        DogManager.Classes.AppSettings settings = new DogManager.Classes.AppSettings();
        #endregion
        public PetMain2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on navigation to the page, before its Loaded handler. It sets the panorama
        /// background for the current theme and stores the file name that PopulatePage needs.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // PanoramaBackgroundImage returns a component path inside the app's assembly, which
            // UriKind.RelativeOrAbsolute accepts.
            Uri uriTemp = new Uri(PanoramaBackgroundImage, UriKind.RelativeOrAbsolute);
            Image img = new Image();
            BitmapImage image = new BitmapImage();

            image.UriSource = uriTemp;
            img.Stretch = Stretch.UniformToFill;
            img.Source = image;

            // The BitmapImage becomes the source of the background brush.
            mybackground.ImageSource = image;

            // TryGetValue leaves sXMLFileName null when there is no msg value, and PopulatePage
            // then cannot open the file.
            NavigationContext.QueryString.TryGetValue("msg", out sXMLFileName);
        }

        /// <summary>
        /// Rebuilds the page each time Loaded fires. The file is read again rather than cached, so
        /// changes saved by the add and edit pages show here.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // As on the pet list, entries an edit page held unsaved are dropped here.
            settings.var1 = "F";
            PopulatePage();
        }

        /// <summary>
        /// Rebuilds the whole page from the pet file. For each section it counts entries, adds
        /// their costs to TotalCostV, binds a list box to a projection and shows or hides the pane.
        /// It then reads and shows the profile fields and sets the app bar buttons for the current
        /// pane. Each section has its own try blocks, so one failing section does not stop the
        /// others.
        /// </summary>
        private void PopulatePage()
        {
            // Reused by every section as the entry count that decides that pane's visibility, and
            // reset before each section.
            int iCountElements = 0;
            int iCount = 0;

            string SpadedDateV;
            string InsuranceV;
            string MicroNumV;
            string RabisV;

            string WeightV = "";
            string HightV = "";
            string WidthV = "";
            string LengthV = "";

            IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument XDocFilteredPets = null;

            IsolatedStorageFileStream isolatedStorageStream = null;
            // FileMode.Open requires the file to exist. The stream stays open until the Close call
            // near the end of this method.
            isolatedStorageStream = new IsolatedStorageFileStream(sXMLFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, isolatedStorage);

            // The whole document is loaded once. The section queries use Descendants, so entry
            // elements are matched at any depth.
            XDocFilteredPets = XDocument.Load(isolatedStorageStream);
            isolatedStorageStream.Position = 0;

            #region Neutrition
            // Starts the cost sum from zero on every load.
            TotalCostV = 0;
            try
            {
                // Counting elements
                foreach (XElement query in XDocFilteredPets.Descendants("meal"))
                {
                    iCountElements++;
                    // Empty costs are skipped. The text is parsed with the current culture, so
                    // meals costing "4.50" and "" add 4.5. A meal without a neutri_cost element,
                    // or with text that does not parse, throws. The outer catch then skips binding
                    // this list, and TotalCostV keeps what was added before the failure.
                    if (query.Element("neutri_cost").Value != "")
                    {
                        TotalCostV = Convert.ToDouble(query.Element("neutri_cost").Value) + TotalCostV;
                    }
                }

                // The query is deferred, so the NeutritionClass setters, including the date parse,
                // run only when the list box enumerates it.
                var NeutritionList =
                    from query in XDocFilteredPets.Descendants("meal")
                    select new NeutritionClass
                    {
                        NeuDate = (string)query.Element("neutri_date"),
                        NeuDateLong = (string)query.Element("neutri_date"),
                        NeuType = (string)query.Element("neutri_type"),
                        NeuCost = (string)query.Element("neutri_cost"),
                        NeuGuid = (string)query.Element("neutri_guid"),
                        NeuNotes = (string)query.Element("neutri_notes")
                    };
                try
                {
                    // Assigning ItemsSource replaces the previous items, which is how a reload
                    // after an add or delete refreshes the list.
                    listBoxNeutritionList.ItemsSource = NeutritionList;
                }
                catch { }
            }
            catch { }


            // A pane with no meal entries is collapsed. Because the count is taken before any
            // failure, a pane can stay visible when its list was not bound.
            if (iCountElements == 0) { PanoramaNutrition.Visibility = Visibility.Collapsed; }
            else { PanoramaNutrition.Visibility = Visibility.Visible; }
            #endregion
            #region Medications
            iCount = 0;
            iCountElements = 0;
            try
            {
                foreach (XElement query in XDocFilteredPets.Descendants("med"))
                {
                    iCountElements++;
                    // Medication costs go into the same total as meal costs, with the same rule
                    // for empty or missing values.
                    if (query.Element("med_cost").Value != "")
                    {
                        TotalCostV = Convert.ToDouble(query.Element("med_cost").Value) + TotalCostV;
                    }
                }

                // Deferred like the meal query. A missing med_start or med_end makes its setter
                // throw during enumeration.
                var MedicationsList =
                    from query in XDocFilteredPets.Descendants("med")
                    select new MedicationClass
                    {
                        MedName = (string)query.Element("med_name"),
                        MedDosage = (string)query.Element("med_dosage"),
                        MedFrequency = (string)query.Element("med_frequency"),
                        MedCondition = (string)query.Element("med_condition"),
                        MedStart = (string)query.Element("med_start"),
                        MedEnd = (string)query.Element("med_end"),
                        MedCost = (string)query.Element("med_cost"),
                        MedNotes = (string)query.Element("med_notes"),
                        MedGuid = (string)query.Element("med_guid")
                    };
                try
                {
                    listBoxMedicationsList.ItemsSource = MedicationsList;
                }
                catch { }
            }
            catch { }


            // The medications pane is hidden when there are no med elements.
            if (iCountElements == 0) { PanoramaMedications.Visibility = Visibility.Collapsed; }
            else { PanoramaMedications.Visibility = Visibility.Visible; }
            #endregion
            #region Vets/Vaccines/Grooming
            iCountElements = 0;
            iCount = 0;
            try
            {

                // Vets carry no cost, so this loop only counts them.
                foreach (XElement query in XDocFilteredPets.Descendants("vet"))
                {
                    iCountElements++;
                    iCount++;
                }

                // VetName adds its prefix even when vet_name is missing.
                var VetList =
                    from query in XDocFilteredPets.Descendants("vet")
                    select new VetClass
                    {
                        VetName = (string)query.Element("vet_name"),
                        VetNumber = (string)query.Element("vet_number"),
                        VetFax = (string)query.Element("vet_fax"),
                        VetEmail = (string)query.Element("vet_email"),
                        VetWebsite = (string)query.Element("vet_website"),
                        VetClinic = (string)query.Element("vet_clinic"),
                        VetNotes = (string)query.Element("vet_notes"),
                        VetGuid = (string)query.Element("vet_guid")
                    };
                try
                {
                    listBoxVetsList.ItemsSource = VetList;
                }
                catch { }
            }
            catch { }
            // The vets pane is hidden when there are no vet elements.
            if (iCountElements == 0) { PanoramaVets.Visibility = Visibility.Collapsed; }
            else { PanoramaVets.Visibility = Visibility.Visible; }

            iCountElements = 0;

            try
            {

                foreach (XElement query in XDocFilteredPets.Descendants("vaccine"))
                {
                    iCountElements++;
                    // Vaccine costs are added to the running total under the same rule as meals.
                    if (query.Element("vac_cost").Value != "")
                    {
                        TotalCostV = Convert.ToDouble(query.Element("vac_cost").Value) + TotalCostV;
                    }
                }

                // A vaccine whose vac_date has no space throws later, when the list box reads
                // VacDate.
                var VaccineList =
                    from query in XDocFilteredPets.Descendants("vaccine")
                    select new VaccineClass
                    {
                        VacName = (string)query.Element("vac_name"),
                        VacID = (string)query.Element("vac_id"),
                        VacDate = (string)query.Element("vac_date"),
                        VacDateLong = (string)query.Element("vac_date"),
                        VacDr = (string)query.Element("vac_dr"),
                        VacLocation = (string)query.Element("vac_location"),
                        VacCost = (string)query.Element("vac_cost"),
                        VacNotes = (string)query.Element("vac_notes"),
                        VacGuid = (string)query.Element("vac_guid")
                    };
                try
                {
                    listBoxVaccineList.ItemsSource = VaccineList;
                }
                catch { }
            }
            catch { }
            // The vaccine pane is hidden when there are no vaccine elements.
            if (iCountElements == 0) { PanoramaVaccine.Visibility = Visibility.Collapsed; }
            else { PanoramaVaccine.Visibility = Visibility.Visible; }

            iCountElements = 0;

            try
            {

                foreach (XElement query in XDocFilteredPets.Descendants("groom"))
                {
                    iCountElements++;
                    // Grooming costs are the last of the four costs added to TotalCostV.
                    if (query.Element("groom_cost").Value != "")
                    {
                        TotalCostV = Convert.ToDouble(query.Element("groom_cost").Value) + TotalCostV;
                    }
                }

                try
                {
                    // First() takes the first groom under pet/groomings in document order, not the
                    // latest date. If the date has no space, Substring throws after LastGroomV
                    // already holds the full date text.
                    LastGroomV = XDocFilteredPets.Descendants("pet").Descendants("groomings").Descendants("groom").Descendants("groom_date").First().Value;
                    LastGroomV = LastGroomV.Substring(0, LastGroomV.IndexOf(" "));

                    // LastGroomCostV receives the first grooming's cost, normalised through
                    // double; for "25.0" it ends up "25".
                    LastGroomCostV = XDocFilteredPets.Descendants("pet").Descendants("groomings").Descendants("groom").Descendants("groom_cost").First().Value;
                    LastGroomCostVD = Convert.ToDouble(LastGroomCostV);
                    LastGroomCostV = LastGroomCostVD.ToString();
                }
                catch { }

                // Unlike LastGroomV, the list covers every groom element found anywhere in the
                // document.
                var GroomList =
                    from query in XDocFilteredPets.Descendants("groom")
                    select new GroomClass
                    {
                        GroomDate = (string)query.Element("groom_date"),
                        GroomDateLong = (string)query.Element("groom_date"),
                        GroomStyle = (string)query.Element("groom_style"),
                        GroomCost = (string)query.Element("groom_cost"),
                        GroomLocation = (string)query.Element("groom_location"),
                        GroomNotes = (string)query.Element("groom_notes"),
                        GroomGuid = (string)query.Element("groom_guid")
                    };
                try
                {
                    listBoxGroomList.ItemsSource = GroomList;
                }
                catch { }
            }
            catch { }
            // The grooming pane is hidden when there are no groom elements.
            if (iCountElements == 0) { PanoramaGroom.Visibility = Visibility.Collapsed; }
            else { PanoramaGroom.Visibility = Visibility.Visible; }
            #endregion Vets / Vaccines
            #region Growth
            iCountElements = 0;

            try
            {

                // Growth and the sections after it only count entries, because they carry no cost.
                foreach (XElement query in XDocFilteredPets.Descendants("growth"))
                {
                    iCountElements++;
                }

                // Every growth field is bound. The unit fields also feed the display getters of
                // the measurement properties.
                var GrowthList =
                    from query in XDocFilteredPets.Descendants("growth")
                    select new GrowthClass
                    {
                        GrowthDate = (string)query.Element("grow_date"),
                        GrowthDateLong = (string)query.Element("grow_date"),
                        GrowthWeight = (string)query.Element("grow_weight"),
                        GrowthWeightU = (string)query.Element("grow_weightU"),
                        GrowthHight = (string)query.Element("grow_height"),
                        GrowthHightU = (string)query.Element("grow_heightU"),
                        GrowthLength = (string)query.Element("grow_length"),
                        GrowthLengthU = (string)query.Element("grow_lengthU"),
                        GrowthWidth = (string)query.Element("grow_width"),
                        GrowthWidthU = (string)query.Element("grow_widthU"),
                        GrowthNotes = (string)query.Element("grow_notes"),
                        GrowthGuid = (string)query.Element("grow_guid")
                    };
                try
                {
                    listBoxGrowthList.ItemsSource = GrowthList;
                }
                catch { }
            }
            catch { }
            // The growth pane is hidden when there are no growth elements.
            if (iCountElements == 0) { PanoramaGrowth.Visibility = Visibility.Collapsed; }
            else { PanoramaGrowth.Visibility = Visibility.Visible; }
            #endregion
            #region Exercise
            iCountElements = 0;

            try
            {

                foreach (XElement query in XDocFilteredPets.Descendants("exercise"))
                {
                    iCountElements++;
                }

                // An exercise entry without exercise_date throws in the long-date setter during
                // enumeration.
                var ExerciseList =
                    from query in XDocFilteredPets.Descendants("exercise")
                    select new ExerciseClass
                    {
                        ExerciseDate = (string)query.Element("exercise_date"),
                        ExerciseDateLong = (string)query.Element("exercise_date"),
                        ExerciseDuration = (string)query.Element("exercise_duration"),
                        ExerciseDurationU = (string)query.Element("exercise_durationU"),
                        ExerciseDistance = (string)query.Element("exercise_distance"),
                        ExerciseDistanceU = (string)query.Element("exercise_distanceU"),
                        ExerciseType = (string)query.Element("exercise_type"),
                        ExerciseNotes = (string)query.Element("exercise_notes"),
                        ExerciseGuid = (string)query.Element("exercise_guid")
                    };
                try
                {
                    listBoxExerciseList.ItemsSource = ExerciseList;
                }
                catch { }
            }
            catch { }
            // The exercise pane is hidden when there are no exercise elements.
            if (iCountElements == 0) { PanoramaExercise.Visibility = Visibility.Collapsed; }
            else { PanoramaExercise.Visibility = Visibility.Visible; }
            #endregion
            #region Allergies
            iCountElements = 0;

            try
            {

                foreach (XElement query in XDocFilteredPets.Descendants("allergy"))
                {
                    iCountElements++;
                }

                // Only four fields are read per allergy, and AllergyName and AllergyReaction
                // always show their labels.
                var Allergylist =
                    from query in XDocFilteredPets.Descendants("allergy")
                    select new AllergyClass
                    {
                        AllergyName = (string)query.Element("allergy_name"),
                        AllergyReaction = (string)query.Element("allergy_reaction"),
                        AllergyNotes = (string)query.Element("allergy_notes"),
                        AllergyGuid = (string)query.Element("allergy_guid")
                    };
                try
                {
                    listBoxAllergiesList.ItemsSource = Allergylist;
                }
                catch { }
            }
            catch { }
            // The allergies pane is hidden when there are no allergy elements.
            if (iCountElements == 0) { PanoramaAllergies.Visibility = Visibility.Collapsed; }
            else { PanoramaAllergies.Visibility = Visibility.Visible; }

            #endregion


            #region Data to be displayed
            // These profile reads are outside any try. A file without pet/info, or without any of
            // these children, makes First() throw, and PopulatePage stops here.
            string PetName = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_name").First().Value;
            string PetColor = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_color").First().Value;
            string PetType = "";
            PetType = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_type").First().Value;

            string PetGender = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_gender").First().Value;
            string PetBreed = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_breed").First().Value;
            string BirthDayV = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_birthday").First().Value;
            string RegNumV = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_reg_num").First().Value;
            MicroNumV = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_chip_num").First().Value;
            RabisV = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_rabies_id").First().Value;
            // Insurance starts empty and is filled only if its element exists, so older files
            // without it still load.
            InsuranceV = "";
            string vacDateV = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_vac_date").First().Value;
            SpadedDateV = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_spaded_date").First().Value;
            string SpadedBoolV = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_spaded").First().Value;

            string EyeColorV = "";
            // Eye colour is optional. A missing element leaves the empty default, which hides its
            // row below.
            try
            {
                EyeColorV = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_eyecolor").First().Value;
            }
            catch { }
            try
            {
                InsuranceV = XDocFilteredPets.Descendants("pet").Descendants("info").Descendants("pet_insurance").First().Value;
            }
            catch { }


            // Growth
            try
            {
                // Each measurement comes from the first element of that name in the document. The
                // value is joined to its unit with a space, so an empty height with unit "in"
                // becomes " in". If any of the eight elements is missing, First() throws, and that
                // value and the later ones stay empty.
                WeightV = XDocFilteredPets.Descendants("grow_weight").First().Value + " " + XDocFilteredPets.Descendants("grow_weightU").First().Value;
                HightV = XDocFilteredPets.Descendants("grow_height").First().Value + " " + XDocFilteredPets.Descendants("grow_heightU").First().Value;
                WidthV = XDocFilteredPets.Descendants("grow_width").First().Value + " " + XDocFilteredPets.Descendants("grow_widthU").First().Value;
                LengthV = XDocFilteredPets.Descendants("grow_length").First().Value + " " + XDocFilteredPets.Descendants("grow_lengthU").First().Value;
            }
            catch { }
            #endregion

            #region To UI elements
            // Everything from here to the total cost is in one try, so an exception part way
            // through leaves the later fields with their previous content.
            try
            {
                // The header shows the name in upper case, while the profile field keeps the
                // original casing.
                txtblkPetName.Text = PetName.ToUpper();
                tblkNameV.Text = PetName;
                // The displayed birthday is the text before the first space, so "3/4/2010 12:00:00
                // AM" shows "3/4/2010". A value with no space shows whole.
                tblkBirthDayV.Text = BirthDayV.Split(' ')[0];
                tblkSpadedV.Text = SpadedDateV;
                // Colour and breed share one line in upper case, and the separate breed field is
                // cleared.
                tblkColorV.Text = PetColor.ToUpper() + " " + PetBreed.ToUpper();
                tblkBreedV.Text = "";


                // Each optional profile field hides both its T and V text blocks when its value is
                // empty and shows them otherwise.
                if (RegNumV == "")
                {
                    tblkRegNumT.Visibility = Visibility.Collapsed;
                    tblkRegNumV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tblkRegNumV.Text = RegNumV;
                    tblkRegNumT.Visibility = Visibility.Visible;
                    tblkRegNumV.Visibility = Visibility.Visible;
                }

                if (EyeColorV == "")
                {
                    tblkEyeColorT.Visibility = Visibility.Collapsed;
                    tblkEyeColorV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tblkEyeColorV.Text = EyeColorV;
                    tblkEyeColorT.Visibility = Visibility.Visible;
                    tblkEyeColorV.Visibility = Visibility.Visible;
                }
                if (InsuranceV == "")
                {
                    tblkInsuranceT.Visibility = Visibility.Collapsed;
                    tblkInsuranceV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tblkInsuranceV.Text = InsuranceV;
                    tblkInsuranceT.Visibility = Visibility.Visible;
                    tblkInsuranceV.Visibility = Visibility.Visible;
                }
                if (MicroNumV == "")
                {
                    tblkMicroNumT.Visibility = Visibility.Collapsed;
                    tblkMicroNumV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tblkMicroNumV.Text = MicroNumV;
                    tblkMicroNumT.Visibility = Visibility.Visible;
                    tblkMicroNumV.Visibility = Visibility.Visible;
                }
                if (RabisV == "")
                {
                    tblkRabisT.Visibility = Visibility.Collapsed;
                    tblkRabisV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tblkRabisV.Text = RabisV;
                    tblkRabisT.Visibility = Visibility.Visible;
                    tblkRabisV.Visibility = Visibility.Visible;
                }
                // pet_spaded is compared exactly with "Yes" and "No". Any other value leaves the
                // spayed row as it already was.
                if (SpadedBoolV == "Yes")
                {
                    // Keeps the text before the first space, so "3/4/2010 12:00:00 AM" shows
                    // "3/4/2010". A value with no space is kept whole.
                    SpadedDateV = SpadedDateV.Split(' ')[0];
                    tblkSpadedV.Text = SpadedDateV;
                    tblkSpadedT.Visibility = Visibility.Visible;
                    tblkSpadedV.Visibility = Visibility.Visible;
                }
                else if (SpadedBoolV == "No")
                {
                    // For "No", a message is written into the value block, but both blocks are
                    // collapsed right after, so it is not shown.
                    if (PetGender == "Male")
                    {
                        tblkSpadedV.Text = PetName + " is not Neutered";
                    }
                    else if (PetGender == "Female")
                    {
                        tblkSpadedV.Text = PetName + " is not Spayed";
                    }
                    tblkSpadedT.Visibility = Visibility.Collapsed;
                    tblkSpadedV.Visibility = Visibility.Collapsed;
                }

                tblkGenderV.Text = PetGender;
                // Only "Male" and "Female" change the spayed title wording and the header colour.
                // Other values keep the brushes and text set in the page markup.
                if (PetGender == "Male")
                {
                    SolidColorBrush MyColor = new SolidColorBrush();

                    tblkSpadedT.Text = "Date Neutered:";
                    
                    // GetColorFromHex turns the eight-digit ARGB string into a brush.
                    txtblkPetName.Foreground = GetColorFromHex("#FF1E90FF");
                    txtblkPetName.Opacity = .9;

                    tblkGenderV.Text = "Male";
                }
                else if (PetGender == "Female")
                {
                    tblkSpadedT.Text = "Date Spayed:";
                    txtblkPetName.Foreground = new SolidColorBrush(Colors.Magenta);
                    txtblkPetName.Opacity = .9;
                    tblkGenderV.Text = "Female";
                }
                if (WeightV == "")
                {
                    tblkWeightT.Visibility = Visibility.Collapsed;
                    tblkWeightV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tblkWeightV.Text = WeightV;
                    tblkWeightT.Visibility = Visibility.Visible;
                    tblkWeightV.Visibility = Visibility.Visible;
                }
                // An empty height with a unit becomes exactly " in" or " cm" after the join above.
                // Those strings are treated as empty, and so is the plain "" left when the growth
                // read failed. Width and length below use the same test.
                if (HightV == "" || HightV == " in" || HightV == " cm")
                {
                    tblkHeightT.Visibility = Visibility.Collapsed;
                    tblkHeightV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tblkHeightV.Text = HightV;
                    tblkHeightT.Visibility = Visibility.Visible;
                    tblkHeightV.Visibility = Visibility.Visible;
                }
                if (WidthV == "" || WidthV == " in" || WidthV == " cm")
                {
                    tblkWidthT.Visibility = Visibility.Collapsed;
                    tblkWidthV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tblkWidthV.Text = WidthV;
                    tblkWidthT.Visibility = Visibility.Visible;
                    tblkWidthV.Visibility = Visibility.Visible;
                }
                if (LengthV == "" || LengthV == " in" || LengthV == " cm")
                {
                    tblkLengthT.Visibility = Visibility.Collapsed;
                    tblkLengthV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tblkLengthV.Text = LengthV;
                    tblkLengthT.Visibility = Visibility.Visible;
                    tblkLengthV.Visibility = Visibility.Visible;
                }
                // The total is tested by its string form. A sum of exactly zero prints "0" and
                // hides the row, while meals of 4.5 and a vaccine of 26 show "30.5".
                if (TotalCostV.ToString() == "0")
                {
                    tblkTotalCostT.Visibility = Visibility.Collapsed;
                    tblkTotalCostV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tblkTotalCostV.Text = TotalCostV.ToString();
                    tblkTotalCostT.Visibility = Visibility.Visible;
                    tblkTotalCostV.Visibility = Visibility.Visible;
                }
            }
            catch { }
            #endregion

            // Releases the pet file so the add, edit and delete code can open it again.
            isolatedStorageStream.Close();

            // Buttons are taken by position: 1 is Add, 2 is Edit and 3 is Delete. These indices
            // assume that button order in the app bar.
            ApplicationBarIconButton appBarButtonAdd = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            ApplicationBarIconButton appBarButtonEdit = ApplicationBar.Buttons[2] as ApplicationBarIconButton;
            ApplicationBarIconButton appBarButtonDelete = ApplicationBar.Buttons[3] as ApplicationBarIconButton;
            // On the profile Add is off and Edit and Delete on; on a list pane Add is on and Edit
            // and Delete wait for a selection.
            int iPanoramaIndex = PetPanorama.SelectedIndex;

            #region PanoramaScreen
            switch (iPanoramaIndex)
            {
                case 0:
                    appBarButtonAdd.IsEnabled = false;
                    appBarButtonEdit.IsEnabled = true;
                    appBarButtonDelete.IsEnabled = true;
                    break;
                default:
                    appBarButtonAdd.IsEnabled = true;
                    appBarButtonEdit.IsEnabled = false;
                    appBarButtonDelete.IsEnabled = false;
                    break;
            }
            #endregion PanoramaScreen

        }
        /// <summary>
        /// Expects "#AARRGGBB". Characters 1–2 are alpha, 3–4 red, 5–6 green and 7–8 blue, each
        /// parsed as base 16, so "#80FF0000" gives alpha 128, red 255, green 0 and blue 0. A
        /// shorter string makes Substring throw, and a pair that is not hex makes Convert.ToByte
        /// throw.
        /// </summary>
        private SolidColorBrush GetColorFromHex(string myColor)
        {
            return new SolidColorBrush(
                Color.FromArgb(
                    Convert.ToByte(myColor.Substring(1, 2), 16),
                    Convert.ToByte(myColor.Substring(3, 2), 16),
                    Convert.ToByte(myColor.Substring(5, 2), 16),
                    Convert.ToByte(myColor.Substring(7, 2), 16)));
        }
        /// <summary>
        /// True when the phone's PhoneLightThemeVisibility resource is Visible, which the platform
        /// sets under the light theme.
        /// </summary>
        public bool LightThemeEnabled
        {
            get { return (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible; }
        }

        /// <summary>
        /// Chooses one of two bundled background images by theme. OnNavigatedTo turns the path into
        /// the panorama's image brush.
        /// </summary>
        public string PanoramaBackgroundImage
        {
            get
            {
                return LightThemeEnabled ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
            }
        }

        /// <summary>
        /// Toggles the nutrition pane between visible and collapsed without touching its data.
        /// PopulatePage sets the visibility again from the entry count on its next run.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (PanoramaNutrition.Visibility == Visibility.Visible)
            {
                PanoramaNutrition.Visibility = Visibility.Collapsed;
            }
            else
            {
                PanoramaNutrition.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Toggles the vaccine pane in the same way.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (PanoramaVaccine.Visibility == Visibility.Visible)
            {
                PanoramaVaccine.Visibility = Visibility.Collapsed;
            }
            else
            {
                PanoramaVaccine.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shared by the list boxes. The panorama index, not the sender, decides which row class
        /// e.AddedItems[0] is cast to, so these cases must follow the same pane order as
        /// ClickAddItem and ClickDeleteItem. Each case stores the selected row's guid for Edit and
        /// Delete.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iSelectedIndex = PetPanorama.SelectedIndex;

            PetMain2.NeutritionClass NeutritionClassV = null;


            switch (iSelectedIndex)
            {
                case 1:
                    try
                    {
                        // When AddedItems is empty, as when a selection is cleared, or when the
                        // item is of another class, the exception is swallowed and sSelectionGuid
                        // keeps its previous value.
                        NeutritionClassV = (NeutritionClass)e.AddedItems[0];
                        sSelectionGuid = NeutritionClassV.NeuGuid;
                    }
                    catch { }
                    break;
                case 2:
                    try
                    {
                        MedicationClass MedicationClassV = (MedicationClass)e.AddedItems[0];
                        sSelectionGuid = MedicationClassV.MedGuid;
                    }
                    catch { }
                    break;
                case 3:
                    try
                    {
                        AllergyClass AllergyClassV = (AllergyClass)e.AddedItems[0];
                        sSelectionGuid = AllergyClassV.AllergyGuid;
                    }
                    catch { }
                    break;
                case 4:
                    try
                    {
                        VaccineClass VaccineClassV = (VaccineClass)e.AddedItems[0];
                        sSelectionGuid = VaccineClassV.VacGuid;
                    }
                    catch { }
                    break;
                case 5:
                    try
                    {
                        GrowthClass GrowthClassV = (GrowthClass)e.AddedItems[0];
                        sSelectionGuid = GrowthClassV.GrowthGuid;
                    }
                    catch { }
                    break;
                case 6:
                    try
                    {
                        ExerciseClass ExerciseClassV = (ExerciseClass)e.AddedItems[0];
                        sSelectionGuid = ExerciseClassV.ExerciseGuid;
                    }
                    catch { }
                    break;
                case 7:
                    try
                    {
                        GroomClass GroomClassV = (GroomClass)e.AddedItems[0];
                        sSelectionGuid = GroomClassV.GroomGuid;
                    }
                    catch { }
                    break;
                case 8:
                    try
                    {
                        VetClass VetClassV = (VetClass)e.AddedItems[0];
                        sSelectionGuid = VetClassV.VetGuid;
                    }
                    catch { }
                    break;
            }
            // After any selection change on a list, all three buttons are enabled, whatever the
            // switch above managed to read.
            ApplicationBarIconButton appBarButtonAdd = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            ApplicationBarIconButton appBarButtonEdit = ApplicationBar.Buttons[2] as ApplicationBarIconButton;
            ApplicationBarIconButton appBarButtonDelete = ApplicationBar.Buttons[3] as ApplicationBarIconButton;

            appBarButtonAdd.IsEnabled = true;
            appBarButtonEdit.IsEnabled = true;
            appBarButtonDelete.IsEnabled = true;

        }

        #region AppBar Button Methods

        /// <summary>
        /// The app bar menu handlers navigate to fixed pages and pass no pet file name.
        /// </summary>
        private void ClickClicker(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Clicker1", UriKind.RelativeOrAbsolute));
        }
        private void ClickGoHome(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/MainPage", UriKind.RelativeOrAbsolute));
        }

        private void AppBarAge_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/AgeCalculator", UriKind.RelativeOrAbsolute));
        }

        private void AppBarAbout_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/About", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Opens the add page for the current pane and passes the pet file as filename. With
        /// "rex.xml" on pane 4, the URI is "/AddVaccine?filename=rex.xml". The profile pane (index
        /// 0) falls to default and does nothing, matching Add being disabled there.
        /// </summary>
        private void ClickAddItem(object sender, EventArgs e)
        {
            int iSelectedIndex = PetPanorama.SelectedIndex;

            switch (iSelectedIndex)
            {
                case 1:
                    this.NavigationService.Navigate(new Uri("/AddNeutrition?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
                    break;
                case 2:
                    this.NavigationService.Navigate(new Uri("/AddMedications?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
                    break;
                case 3:
                    this.NavigationService.Navigate(new Uri("/AddAllergy?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
                    break;
                case 4:
                    this.NavigationService.Navigate(new Uri("/AddVaccine?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
                    break;
                case 5:
                    this.NavigationService.Navigate(new Uri("/AddGrowth?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
                    break;
                case 6:
                    this.NavigationService.Navigate(new Uri("/AddExercise?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
                    break;
                case 7:
                    this.NavigationService.Navigate(new Uri("/AddGrooming?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
                    break;
                case 8:
                    this.NavigationService.Navigate(new Uri("/AddVet?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens an edit page for the current pane.
        /// </summary>
        private void ClickEditItem(object sender, EventArgs e)
        {

            int iSelectedIndex = PetPanorama.SelectedIndex;


            switch (iSelectedIndex)
            {
                case 0:
                    // The profile edit page gets the file under msg, the same parameter this page
                    // reads.
                    this.NavigationService.Navigate(new Uri("/PetEdit?msg=" + sXMLFileName, UriKind.RelativeOrAbsolute));
                    break;
                case 1:
                    // List panes send the file name and the selected guid, for example
                    // "/EditNeutrition?filename=rex.xml&guid=" followed by the guid. Edit is
                    // enabled only after a row is picked on the current pane.
                    this.NavigationService.Navigate(new Uri("/EditNeutrition?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.RelativeOrAbsolute));
                    break;
                case 2:
                    this.NavigationService.Navigate(new Uri("/EditMedication?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.RelativeOrAbsolute));
                    break;
                case 3:
                    this.NavigationService.Navigate(new Uri("/EditAllergies?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.RelativeOrAbsolute));
                    break;
                case 4:
                    this.NavigationService.Navigate(new Uri("/EditVaccine?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.RelativeOrAbsolute));
                    break;
                case 5:
                    this.NavigationService.Navigate(new Uri("/EditGrowth?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.RelativeOrAbsolute));
                    break;
                case 6:
                    this.NavigationService.Navigate(new Uri("/EditExercise?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.RelativeOrAbsolute));
                    break;
                case 7:
                    this.NavigationService.Navigate(new Uri("/EditGrooming?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.RelativeOrAbsolute));
                    break;
                case 8:
                    this.NavigationService.Navigate(new Uri("/EditVet?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.RelativeOrAbsolute));
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Asks for confirmation, then removes this pet's Start tile, its entry from pet_list.xml
        /// and its XML file, and goes back. Cancel leaves both files untouched.
        /// </summary>
        private void DeletePet()
        {
            // The prompt shows OK and Cancel, and only OK goes on to delete anything.
            string sToBeDeleted = "Are you sure you want to delete this pet?";

            MessageBoxResult messageBoxResult = MessageBox.Show(sToBeDeleted, "Deleting", MessageBoxButton.OKCancel);
            if (messageBoxResult == MessageBoxResult.OK)
            {
                //remove the pinned tile of this pet
                ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith("msg=" + sXMLFileName));
                // FirstOrDefault yields null when nothing is pinned. Only the first tile whose URI
                // ends with "msg=" plus this file name is removed.
                if (tile != null)
                {
                    tile.Delete();
                }

                IsolatedStorageFile FilteredPetsIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                XDocument XDocPets = null;
                // pet_list.xml must exist, because FileMode.Open throws otherwise.
                IsolatedStorageFileStream isolatedFilteredPetsStream = new IsolatedStorageFileStream("pet_list.xml", System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, FilteredPetsIsolatedStorage);
                XDocPets = XDocument.Load(isolatedFilteredPetsStream);
                foreach (XElement q in XDocPets.Elements("pets").Descendants("pet"))
                {
                    // Each pet element is compared by its serialized text. For
                    // "<pet>rex.xml</pet>", Substring(5) drops "<pet>" and the cut at the next "<"
                    // leaves "rex.xml". This holds only for an element with no attributes,
                    // whitespace or children. The loop stops at the first match, so a duplicate
                    // entry would remain.
                    string sPetFileName = q.ToString();
                    sPetFileName = sPetFileName.Substring(5);
                    sPetFileName = sPetFileName.Substring(0, sPetFileName.IndexOf("<"));

                    if (sPetFileName == sXMLFileName)
                    {
                        q.Remove();
                        break;
                    }
                }

                XDocPets.Save(isolatedFilteredPetsStream);
                isolatedFilteredPetsStream.Close();
                isolatedFilteredPetsStream.Dispose();

                // pet_list.xml is deleted and recreated empty below, so after the second save it
                // holds exactly the list without this pet.
                FilteredPetsIsolatedStorage.DeleteFile("pet_list.xml");
                // The pet's own file is removed as well. This page can no longer reload, so it
                // navigates back once the list is written.
                FilteredPetsIsolatedStorage.DeleteFile(sXMLFileName);

                IsolatedStorageFileStream isolatedFilteredPetsStream2 = new IsolatedStorageFileStream("pet_list.xml", System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, FilteredPetsIsolatedStorage);

                XDocPets.Save(isolatedFilteredPetsStream2);

                isolatedFilteredPetsStream2.Close();


                FilteredPetsIsolatedStorage.Dispose();

                // Leaves the page instead of calling PopulatePage, which would fail to open the
                // deleted file.
                this.NavigationService.GoBack();
            }
        }
        /// <summary>
        /// Index 0 deletes the whole pet. The list panes pass their group, entry and guid element
        /// names to DeleteNode and then reload, so the list, pane visibility and totals follow the
        /// removal. The reload runs even when the user cancels, which just redraws the same data.
        /// </summary>
        private void ClickDeleteItem(object sender, EventArgs e)
        {
            int iSelectedIndex = PetPanorama.SelectedIndex;
            switch (iSelectedIndex)
            {
                case 0:
                    DeletePet();
                    break;
                case 1:
                    // Each trio must match the layout pet/group/entry/guid in the pet file. The
                    // entry name also appears in the prompt, as in "delete this meal entry?".
                    DeleteNode("neutrients", "meal", "neutri_guid");
                    PopulatePage();
                    break;
                case 2:
                    DeleteNode("medications", "med", "med_guid");
                    PopulatePage();
                    break;
                case 3:
                    DeleteNode("allergies", "allergy", "allergy_guid");
                    PopulatePage();
                    break;
                case 4:
                    DeleteNode("vaccines", "vaccine", "vac_guid");
                    PopulatePage();
                    break;
                case 5:
                    DeleteNode("grows", "growth", "grow_guid");
                    PopulatePage();
                    break;
                case 6:
                    DeleteNode("exercises", "exercise", "exercise_guid");
                    PopulatePage();
                    break;
                case 7:
                    DeleteNode("groomings", "groom", "groom_guid");
                    PopulatePage();
                    break;
                case 8:
                    DeleteNode("vets", "vet", "vet_guid");
                    PopulatePage();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// groupName is the group element, entryName the entry element and guidName the guid child
        /// inside the entry, for example "vaccines", "vaccine", "vac_guid". entryName also appears
        /// in the confirmation text.
        /// </summary>
        private void DeleteNode(string groupName, string entryName, string guidName)
        {
            // entryName is inserted as written, so the vet pane asks about "this vet entry".
            string sToBeDeleted = "Are you sure you want to delete this " + entryName + " entry?";

            MessageBoxResult messageBoxResult = MessageBox.Show(sToBeDeleted, "Deleting", MessageBoxButton.OKCancel);
            if (messageBoxResult == MessageBoxResult.OK)
            {

                IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                XDocument XDocFilteredPetsT = null;
                IsolatedStorageFileStream isolatedStorageStreamT = new IsolatedStorageFileStream(sXMLFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, isolatedStorage);
                // After loading, every entry whose guid child equals sSelectionGuid is removed, so
                // entries sharing a guid go together. An entry without that guid child makes Value
                // throw a NullReferenceException out of this method.
                XDocFilteredPetsT = XDocument.Load(isolatedStorageStreamT);
                // Deletes file entry
                XDocFilteredPetsT.Descendants("pet").Descendants(groupName).Descendants(entryName).Where(x => x.Element(guidName).Value == sSelectionGuid).Remove();

                XDocFilteredPetsT.Save(isolatedStorageStreamT);

                isolatedStorageStreamT.Close();
                isolatedStorageStreamT.Dispose();



                // As in DeletePet, the file is deleted and recreated empty, so the final save
                // leaves it holding only the updated document.
                isolatedStorage.DeleteFile(sXMLFileName);

                IsolatedStorageFileStream isolatedStorageStreamNew = new IsolatedStorageFileStream(sXMLFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, isolatedStorage);
                XDocFilteredPetsT.Save(isolatedStorageStreamNew);
                isolatedStorageStreamNew.Close();

                isolatedStorage.Dispose();
            }

        }
        #endregion AppBar Button Methods

        #region Panorama Buttons
        /// <summary>
        /// On a pane change, every list selection is cleared and the buttons are reset. Add is off
        /// on the profile and on for every list pane. Edit and Delete are on only for the profile
        /// until a row is picked.
        /// </summary>
        private void PetPanorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Neutrition
            //Medication
            //Vaccine
            //Growth
            //Exercise
            //Grooming
            //Vets
            //Allergies
            listBoxNeutritionList.SelectedIndex = -1;
            listBoxMedicationsList.SelectedIndex = -1;
            listBoxVaccineList.SelectedIndex = -1;
            listBoxGrowthList.SelectedIndex = -1;
            listBoxExerciseList.SelectedIndex = -1;
            listBoxGroomList.SelectedIndex = -1;
            listBoxVetsList.SelectedIndex = -1;
            listBoxAllergiesList.SelectedIndex = -1;

            ApplicationBarIconButton appBarButtonHome = ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            ApplicationBarIconButton appBarButtonAdd = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            ApplicationBarIconButton appBarButtonEdit = ApplicationBar.Buttons[2] as ApplicationBarIconButton;
            ApplicationBarIconButton appBarButtonDelete = ApplicationBar.Buttons[3] as ApplicationBarIconButton;
            
            #region PanoramaScreen
            // The button states are set after the selections are cleared, so they are the last
            // word even if clearing raised list selection handlers.
            switch (PetPanorama.SelectedIndex)
            {
                case 0:
                    appBarButtonAdd.IsEnabled = false;
                    appBarButtonEdit.IsEnabled = true;
                    appBarButtonDelete.IsEnabled = true;
                    break;
                case 1:
                    appBarButtonAdd.IsEnabled = true;
                    appBarButtonEdit.IsEnabled = false;
                    appBarButtonDelete.IsEnabled = false;
                    break;
                case 2:
                    appBarButtonAdd.IsEnabled = true;
                    appBarButtonEdit.IsEnabled = false;
                    appBarButtonDelete.IsEnabled = false;
                    break;
                case 3:
                    appBarButtonAdd.IsEnabled = true;
                    appBarButtonEdit.IsEnabled = false;
                    appBarButtonDelete.IsEnabled = false;
                    break;
                case 4:
                    appBarButtonAdd.IsEnabled = true;
                    appBarButtonEdit.IsEnabled = false;
                    appBarButtonDelete.IsEnabled = false;
                    break;
                case 5:
                    appBarButtonAdd.IsEnabled = true;
                    appBarButtonEdit.IsEnabled = false;
                    appBarButtonDelete.IsEnabled = false;
                    break;
                case 6:
                    appBarButtonAdd.IsEnabled = true;
                    appBarButtonEdit.IsEnabled = false;
                    appBarButtonDelete.IsEnabled = false;
                    break;
                case 7:
                    appBarButtonAdd.IsEnabled = true;
                    appBarButtonEdit.IsEnabled = false;
                    appBarButtonDelete.IsEnabled = false;
                    break;
                case 8:
                    appBarButtonAdd.IsEnabled = true;
                    appBarButtonEdit.IsEnabled = false;
                    appBarButtonDelete.IsEnabled = false;
                    break;
                // Indices above 8 leave the buttons as they were.
                default:
                    break;
            }
            #endregion PanoramaScreen
        }

        /// <summary>
        /// The pane buttons open the same add pages as ClickAddItem, but each is fixed to one entry
        /// type instead of reading the panorama index.
        /// </summary>
        private void btnAddNutrition_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/AddNeutrition?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
        }

        private void btnAddMedication_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/AddMedications?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
        }

        private void btnAddAllergy_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/AddAllergy?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
        }

        private void btnAddVaccine_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/AddVaccine?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
        }

        private void btnAddGrowth_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/AddGrowth?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
        }

        private void btnAddExercise_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/AddExercise?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
        }

        private void btnAddGroom_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/AddGrooming?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
        }

        private void btnAddVets_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/AddVet?filename=" + sXMLFileName, UriKind.RelativeOrAbsolute));
        }

        private void btnClicker_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnAgeCalculator_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {

        }

        #region Contect Menu Methods

        private void ContextMenu_PinToStartClicked(object sender, RoutedEventArgs e)
        {
        }



        #endregion

        #endregion Panorama Buttons
    }
}
