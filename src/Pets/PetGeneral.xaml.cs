/*
 * Shows one pet's record, read from an XML file in isolated storage, on a panorama page and lets
 * the user add, edit or delete its vaccine, growth, exercise and grooming entries. OnNavigatedTo
 * takes the file name from the query string, and the Loaded handler then calls PopulatePage.
 * PopulatePage reads the file, binds four lists of display classes built from its elements, and
 * fills the info text blocks, including the latest growth measures and the grooming totals.
 * Selecting a list item stores its guid in sSelectionGuid, which the edit and delete handlers pass
 * on; DeleteNode rewrites the file and PopulatePage reloads it. The panorama index decides which
 * application bar buttons are enabled and which page or element group each button acts on.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DogManager.Pets
{
    public partial class PetGeneral : PhoneApplicationPage
    {
        /// <summary>
        /// Name of the pet's XML file in isolated storage, set from the "msg" query value. Every
        /// read, rewrite and onward navigation on this page uses it.
        /// </summary>
        private string sXMLFileName;
        /// <summary>
        /// Shown in tblkRabisDateV by PopulatePage; nothing on this page assigns it any value but
        /// the empty string.
        /// </summary>
        private string RabisDateV = "";
        /// <summary>
        /// Guid of the last list item selected, set by listBox_SelectionChanged and read by
        /// ClickEditItem and DeleteNode. It stays set when a selection is cleared or the panorama
        /// moves, until another item is chosen.
        /// </summary>
        private string sSelectionGuid;
        /// <summary>
        /// These four hold the measures of the last growth element in document order. PopulatePage
        /// sets them but never clears them, so with no growth elements the values from an earlier
        /// load stay.
        /// </summary>
        public string WeightV;
        public string HeightV;
        public string WidthV;
        public string LengthV;
        /// <summary>
        /// Date part and raw cost of the last groom element; like the growth fields, they keep
        /// their old values when no groom elements exist.
        /// </summary>
        public string LastGroomV;
        public string LastGroomCostV;
        /// <summary>
        /// Sum of all groom costs. PopulatePage resets it to 0 before adding, so repeated loads do
        /// not accumulate.
        /// </summary>
        public double TotalCostV;

        /// <summary>
        /// Image file name chosen by PanoramaBackgroundImage together with the background; it is
        /// only assigned there.
        /// </summary>
        private string sArrowColor;

        DogManager.Classes.AppSettings settings = new DogManager.Classes.AppSettings();

        public PetGeneral()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on each navigation to this page, before Loaded. If the query has no "msg" key,
        /// TryGetValue sets sXMLFileName to null.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            NavigationContext.QueryString.TryGetValue("msg", out sXMLFileName);  
        }

        /// <summary>
        /// Chooses between two relative image paths by the phone background colour and builds the
        /// image and the brush lazily. Both the BitmapImage and the ImageBrush are cached on first
        /// read, so a theme change afterwards does not swap the picture held by the same instance.
        /// </summary>
        public class LightDarkImageSource
        {
            public string LightImage { get; set; }
            public string DarkImage { get; set; }
            private BitmapImage bitmapImage;

            /// <summary>
            /// Only an opaque black PhoneBackgroundColor (alpha 255, red, green and blue 0) picks
            /// DarkImage; any other colour picks LightImage, and a missing resource also falls back
            /// to DarkImage. With no application or no resource dictionary it throws
            /// InvalidOperationException.
            /// </summary>
            public string CurrentImage
            {
                get
                {
                    if (Application.Current == null)
                    {
                        throw new InvalidOperationException();
                    }

                    if (Application.Current.Resources == null)
                    {
                        throw new InvalidOperationException();
                    }

                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                    {
                        return DarkImage;
                    }

                    Color backgroundColor = (Color)Application.Current.Resources["PhoneBackgroundColor"];

                    if (backgroundColor == Color.FromArgb(255, 0, 0, 0)) return DarkImage;

                    return LightImage;
                }
            }

            public ImageSource BitmapImage
            {
                get
                {
                    if (bitmapImage == null)
                    {
                        // CurrentImage is read once here, as a relative URI, and the chosen image
                        // is then kept for this instance.
                        bitmapImage = new BitmapImage(new Uri(CurrentImage, UriKind.Relative));
                    }
                    return bitmapImage;
                }
            }

            private ImageBrush imageBrush;

            public ImageBrush ImageBrush
            {
                get
                {
                    if (imageBrush == null)
                    {
                        // The brush wraps the cached BitmapImage, so both share the one image.
                        imageBrush = new ImageBrush() { ImageSource = BitmapImage };
                    }

                    return imageBrush;
                }
            }
        }

        /// <summary>
        /// Reads the system PhoneLightThemeVisibility resource, where Visible means the light
        /// theme. The value is unboxed directly, so it must exist in the resources as a Visibility.
        /// </summary>
        public bool LightThemeEnabled
        {
            get
            {
                return (Visibility)(Application.Current.Resources["PhoneLightThemeVisibility"]) == Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns the background image path for the theme and, as a side effect, sets sArrowColor
        /// to the matching arrow file name. sArrowColor is therefore only set after this getter has
        /// been read.
        /// </summary>
        public string PanoramaBackgroundImage
        {
            get
            {
                bool lightTheme = LightThemeEnabled;

                var str = lightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                sArrowColor = lightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";

                return str;
            }
        }

        /// <summary>
        /// Loaded fires after OnNavigatedTo, so sXMLFileName is already set when PopulatePage opens
        /// the file. As on the pet list, entries an edit page held unsaved are dropped here, also
        /// when a Start tile opened this page.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            settings.var1 = "F";
            PopulatePage();
        }

        /// <summary>
        /// One vaccine entry as bound to listBoxVaccineList. Most getters add a display label to
        /// the stored text, while VacName, VacNotes and VacGuid return it unchanged. VacGuid is
        /// what selection and deletion match against.
        /// </summary>
        public class VaccineClass
        {
            private string _vacName;
            public string VacName
            {
                get { return _vacName; }
                set { _vacName = value; }
            }

            private string _vacID;
            public string VacID
            {
                // A missing vac_id casts to null and shows as just "ID: ", since concatenating
                // null gives an empty string.
                get { return "ID: " + _vacID; }
                set { _vacID = value; }
            }

            private string _vacDate;
            public string VacDate
            {
                // Returns the text before the first space, so a stored date followed by a time
                // shows only the date. The stored value must be non-null and contain a space.
                // Otherwise the null dereference throws, or IndexOf gives -1 and Substring throws,
                // when the list reads the property.
                get 
                { 
                    var VacDateNew = _vacDate;
                    VacDateNew = VacDateNew.Substring(0, VacDateNew.IndexOf(" "));
                    return VacDateNew;
                }
                set { _vacDate = value; }
            }
            private string _vacDr;
            public string VacDr
            {
                get { return "Dr. " + _vacDr; }
                set { _vacDr = value; }
            }
            private string _vacLocation;
            public string VacLocation
            {
                get { return "Clinic: " + _vacLocation; }
                set { _vacLocation = value; }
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
                get { return _vacGuid; }
                set { _vacGuid = value; }
            }

        }
        /// <summary>
        /// One grooming entry for listBoxGroomList. The getters label the stored strings except
        /// GroomNotes and GroomGuid, and GroomDate trims to the text before the first space as
        /// VaccineClass.VacDate does.
        /// </summary>
        public class GroomClass
        {
            private string _groomStyle;
            public string GroomStyle
            {
                get { return "style: " + _groomStyle; }
                set { _groomStyle = value; }
            }
            private string _groomCost;
            public string GroomCost
            {
                // The cost is stored as plain digits. The "$" is added only for display, and
                // PopulatePage converts the raw value with Convert.ToDouble.
                get { return "cost: $" + _groomCost; }
                set { _groomCost = value; }
            }
            private string _groomDate;
            public string GroomDate
            {

                get 
                {
                    var GroomDateNew = _groomDate;
                    GroomDateNew = GroomDateNew.Substring(0, GroomDateNew.IndexOf(" "));
                    return GroomDateNew;
                }
                set { _groomDate = value; }
            }
            private string _groomLocation;
            public string GroomLocation
            {
                get { return "Location: " + _groomLocation; }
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
        /// One growth entry for listBoxGrowthList, filled from grow_* elements. Weight, height,
        /// length and width get a text label, GrowthDate keeps only the text before the first space
        /// and needs one, and GrowthGuid is the raw key used for edit and delete.
        /// </summary>
        public class GrowthClass
        {
            private string _growthDate;
            private string _growthWeight;
            public string GrowthWeight
            {
                get { return "weight: " + _growthWeight; }
                set { _growthWeight = value; }
            }
            private string _growthHight;
            public string GrowthHight
            {
                get { return "hight: " + _growthHight; }
                set { _growthHight = value; }
            }
            private string _growthLength;
            public string GrowthLength
            {
                get { return "length: " + _growthLength; }
                set { _growthLength = value; }
            }
            private string _growthWidth;
            public string GrowthWidth
            {
                get { return "width: " + _growthWidth; }
                set { _growthWidth = value; }
            }
            public string GrowthDate
            {
                get {
                    var GrowthDateNew = _growthDate;
                    GrowthDateNew = GrowthDateNew.Substring(0, GrowthDateNew.IndexOf(" "));
                    return GrowthDateNew;
                }
                set { _growthDate = value; }
            }
            private string _growthNotes;
            public string GrowthNotes
            {
                get { return _growthNotes; }
                set { _growthNotes = value; }
            }
            private string _growthGuid;
            public string GrowthGuid
            {
                get { return _growthGuid; }
                set { _growthGuid = value; }
            }
        }
        /// <summary>
        /// One exercise entry for listBoxExerciseList, following the same pattern: labelled
        /// duration, distance and type, a date trimmed at the first space, and a raw guid for
        /// selection.
        /// </summary>
        public class ExerciseClass
        {
            private string _exerciseDate;
            public string ExerciseDate
            {
                get {
                    var ExerciseDateNew = _exerciseDate;
                    ExerciseDateNew = ExerciseDateNew.Substring(0, ExerciseDateNew.IndexOf(" "));
                    return ExerciseDateNew;
                }
                set { _exerciseDate = value; }
            }
            private string _exerciseDuration;
            public string ExerciseDuration
            {
                get { return "duration: " + _exerciseDuration; }
                set { _exerciseDuration = value; }
            }
            private string _exerciseDistance;
            public string ExerciseDistance
            {
                get { return "distance: " + _exerciseDistance; }
                set { _exerciseDistance = value; }
            }
            private string _exerciseType;
            public string ExerciseType
            {
                get { return "type: " + _exerciseType; }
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
                get { return _exerciseGuid; }
                set { _exerciseGuid = value; }
            }
        }

        /// <summary>
        /// Reads the whole pet file into an XDocument and fills every part of the page from it. The
        /// four lists are bound to lazy LINQ queries over the in-memory document, so their display
        /// objects are built when the list boxes enumerate them, after the stream has closed.
        /// Missing pet info elements, or missing growth and groom children, throw outside any try
        /// block, so the page is then filled only part way. It ends by setting the button states
        /// for the current panorama item, which also applies after a delete.
        /// </summary>
        private void PopulatePage()
        {
            int iCountV = 0;
            TotalCostV = 0;
            IsolatedStorageFile storeFile = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument xmlDoc = null;
            IsolatedStorageFileStream fileStream = null;

            // FileMode.Open needs the file to exist already; a null or unknown sXMLFileName makes
            // this throw.
            fileStream = new IsolatedStorageFileStream(sXMLFileName,
                FileMode.Open, FileAccess.ReadWrite, storeFile);

            xmlDoc = XDocument.Load(fileStream);

            fileStream.Position = 0;

            foreach (XElement query in xmlDoc.Descendants("vaccine"))
            {
                iCountV++;
            }

            // Each vac_* child is read with a string cast, so a missing child gives null instead
            // of throwing here. The date getter is where a null or spaceless date fails.
            IEnumerable<VaccineClass> vaccineListData = xmlDoc.Descendants("vaccine").Select(query => new VaccineClass
            {
                VacName = (string)query.Element("vac_name"),
                VacID = (string)query.Element("vac_id"),
                VacDate = (string)query.Element("vac_date"),
                VacDr = (string)query.Element("vac_dr"),
                VacLocation = (string)query.Element("vac_location"),
                VacNotes = (string)query.Element("vac_notes"),
                VacGuid = (string)query.Element("vac_guid")
            });
            // An exception from setting ItemsSource is swallowed, so the remaining lists and
            // fields still get filled.
            try
            {
                listBoxVaccineList.ItemsSource = vaccineListData;
            }
            catch
            {

            }


            // Every groom element overwrites LastGroomV and LastGroomCostV, so the last groom in
            // document order is shown, whatever its date. TotalCostV adds each groom_cost as a
            // number. For example, costs "30" and "12.50" give 42.5. Every groom element needs
            // groom_date and groom_cost children, and the date needs a space in it.
            foreach (XElement query in xmlDoc.Descendants("groom"))
            {
                LastGroomV = query.Element("groom_date").Value;
                LastGroomV = LastGroomV.Substring(0, LastGroomV.IndexOf(" "));
                LastGroomCostV = query.Element("groom_cost").Value;
                TotalCostV = Convert.ToDouble(query.Element("groom_cost").Value)+TotalCostV;
            }

            IEnumerable<GroomClass> groomListData = xmlDoc.Descendants("groom").Select(query => new GroomClass
            {
                GroomDate = (string)query.Element("groom_date"),
                GroomStyle = (string)query.Element("groom_style"),
                GroomCost = (string)query.Element("groom_cost"),
                GroomLocation = (string)query.Element("groom_location"),
                GroomNotes = (string)query.Element("groom_notes"),
                GroomGuid = (string)query.Element("groom_guid")
            });
            try
            {
                listBoxGroomList.ItemsSource = groomListData;
            }
            catch
            {

            }

            // Each growth element needs all four grow_* children, since .Value on a missing one
            // throws; the last growth in document order wins.
            foreach (XElement query in xmlDoc.Descendants("growth"))
            {
                WeightV = query.Element("grow_weight").Value;
                HeightV = query.Element("grow_height").Value;
                WidthV = query.Element("grow_width").Value;
                LengthV = query.Element("grow_length").Value;
            }

            IEnumerable<GrowthClass> growthListData = xmlDoc.Descendants("growth").Select(query => new GrowthClass
            {
                GrowthDate = (string)query.Element("grow_date"),
                GrowthWeight = (string)query.Element("grow_weight"),
                GrowthHight = (string)query.Element("grow_height"),
                GrowthLength = (string)query.Element("grow_length"),
                GrowthWidth = (string)query.Element("grow_width"),
                GrowthNotes = (string)query.Element("grow_notes"),
                GrowthGuid = (string)query.Element("grow_guid")
            });
            try
            {
                listBoxGrowthList.ItemsSource = growthListData;
            }
            catch
            {

            }

            // The exercise list has no summary fields, so only its bound query is built.
            IEnumerable<ExerciseClass> exerciseListData = xmlDoc.Descendants("exercise").Select(query => new ExerciseClass
            {
                ExerciseDate = (string)query.Element("exercise_date"),
                ExerciseDuration = (string)query.Element("exercise_duration"),
                ExerciseDistance = (string)query.Element("exercise_distance"),
                ExerciseType = (string)query.Element("exercise_type"),
                ExerciseNotes = (string)query.Element("exercise_notes"),
                ExerciseGuid = (string)query.Element("exercise_guid")
            });
            try
            {
                listBoxExerciseList.ItemsSource = exerciseListData;
            }
            catch
            {

            }

            // First() takes the first matching element anywhere under pet/info and throws
            // InvalidOperationException when a field is absent. Each of these ten info elements
            // must therefore be present, even if empty.
            var PetNameV = xmlDoc.Descendants("pet").Descendants("info").Descendants("pet_name").First().Value;
            var PetColorV = xmlDoc.Descendants("pet").Descendants("info").Descendants("pet_color").First().Value;
            var PetTypeV = xmlDoc.Descendants("pet").Descendants("info").Descendants("pet_type").First().Value;
            var PetGenderV = xmlDoc.Descendants("pet").Descendants("info").Descendants("pet_gender").First().Value;
            var PetBreedV = xmlDoc.Descendants("pet").Descendants("info").Descendants("pet_breed").First().Value;
            var PetBirthdayV = xmlDoc.Descendants("pet").Descendants("info").Descendants("pet_birthday").First().Value;
            var PetRegNumV = xmlDoc.Descendants("pet").Descendants("info").Descendants("pet_reg_num").First().Value;
            var PetMicroNumV = xmlDoc.Descendants("pet").Descendants("info").Descendants("pet_chip_num").First().Value;
            var PetRabisV = xmlDoc.Descendants("pet").Descendants("info").Descendants("pet_rabies_id").First().Value;
            var PetSpadedV = xmlDoc.Descendants("pet").Descendants("info").Descendants("pet_spaded").First().Value;

 
            // This block only copies values into the text blocks. tblkSpadedDateV is always
            // cleared, and TotalCostV.ToString() formats with the current culture, so the decimal
            // separator follows the phone's settings.
            try
            {
                // A type of "Other" shows only the name. For example, name "Rex" and type "Dog"
                // give "Rex the Dog".
                if (PetTypeV == "Other")
                {
                    TitleName.Text = PetNameV;
                }
                else
                {
                    TitleName.Text = PetNameV + " the " + PetTypeV;
                }
                tblkNameV.Text = PetNameV;
                tblkBreedV.Text = PetBreedV;
                tblkColorV.Text = PetColorV;
                tblkRegNumV.Text = PetRegNumV;
                tblkMicroNumV.Text = PetMicroNumV;
                tblkRabisV.Text =  PetRabisV;
                tblkRabisDateV.Text = RabisDateV;
                tblkSpadedV.Text = PetSpadedV;
                tblkSpadedDateV.Text = "";
                tblkWeightV.Text = WeightV;
                tblkHeightV.Text = HeightV;
                tblkWidthV.Text = WidthV;
                tblkLengthV.Text = LengthV;
                tblkLastGroomV.Text = LastGroomV;
                tblkLastGroomCostV.Text = LastGroomCostV;
                tblkTotalCostV.Text = TotalCostV.ToString();
            }
            catch
            {

            }

            // The stream is closed only after everything has been read. The lists keep working
            // after this because they query xmlDoc, not the file.
            fileStream.Close();

//ButtonsEnabled
            var addB = base.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            var ediB = base.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            var delB = base.ApplicationBar.Buttons[2] as ApplicationBarIconButton;

            // Buttons 0, 1 and 2 act as add, edit and delete. On the info item (index 0) only edit
            // is allowed, and on any other item only add; delete stays off until a list item is
            // selected.
            int Index = PetPanorama.SelectedIndex;
            switch (Index)
            {
                case 0:
                    addB.IsEnabled = false;
                    ediB.IsEnabled = true;
                    delB.IsEnabled = false;
                    break;

                default:
                    addB.IsEnabled = true;
                    ediB.IsEnabled = false;
                    delB.IsEnabled = false;
                    break;
            }
//ButtonsEnabled
        }

        /// <summary>
        /// Clearing all four list selections comes before the button states are set. Any selection
        /// handler that the clearing triggers therefore runs first, and its changes are
        /// overwritten, so edit and delete do not stay enabled from a list on another item.
        /// </summary>
        private void Panorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            listBoxVaccineList.SelectedIndex = -1;
            listBoxGrowthList.SelectedIndex = -1;
            listBoxExerciseList.SelectedIndex = -1;
            listBoxGroomList.SelectedIndex = -1;
            var addB = base.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            var ediB = base.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            var delB = base.ApplicationBar.Buttons[2] as ApplicationBarIconButton;

            // Items 1 to 6 all enable add only, and an index above 6 leaves the buttons as they
            // were. ClickAddItem acts only on items 1 to 4.
            int Index = PetPanorama.SelectedIndex;
            switch (Index)
            {
                case 0:
                    addB.IsEnabled = false;
                    ediB.IsEnabled = true;
                    delB.IsEnabled = false;
                    break;

                case 1:
                    addB.IsEnabled = true;
                    ediB.IsEnabled = false;
                    delB.IsEnabled = false;
                    break;
                case 2:
                    addB.IsEnabled = true;
                    ediB.IsEnabled = false;
                    delB.IsEnabled = false;
                    break;
                case 3:
                    addB.IsEnabled = true;
                    ediB.IsEnabled = false;
                    delB.IsEnabled = false;
                    break;
                case 4:
                    addB.IsEnabled = true;
                    ediB.IsEnabled = false;
                    delB.IsEnabled = false;
                    break;
                case 5:
                    addB.IsEnabled = true;
                    ediB.IsEnabled = false;
                    delB.IsEnabled = false;
                    break;
                case 6:
                    addB.IsEnabled = true;
                    ediB.IsEnabled = false;
                    delB.IsEnabled = false;
                    break;
            }
  
        }

        /// <summary>
        /// Opens the add page for the current panorama item and passes the file name as "filename".
        /// Index 0 and any index above 4 do nothing.
        /// </summary>
        private void ClickAddItem(object sender, EventArgs e)
        {
            int Index = PetPanorama.SelectedIndex;
            switch (Index)
            {
                case 1:
                    NavigationService.Navigate(new Uri("/AddVaccine?filename="+ sXMLFileName, UriKind.Relative));
                    break;
                case 2:
                    NavigationService.Navigate(new Uri("/AddGrowth?filename=" + sXMLFileName, UriKind.Relative));
                    break;
                case 3:
                    NavigationService.Navigate(new Uri("/AddExercise?filename=" + sXMLFileName, UriKind.Relative));
                    break;
                case 4:
                    NavigationService.Navigate(new Uri("/AddGrooming?filename=" + sXMLFileName, UriKind.Relative));
                    break;
            }           
        }

        /// <summary>
        /// Index 0 opens the pet editor with the file name under "msg", the same key this page
        /// reads. Indexes 1 to 4 also pass sSelectionGuid so the edit page can find the entry; a
        /// null guid is concatenated as an empty string.
        /// </summary>
        private void ClickEditItem(object sender, EventArgs e)
        {
            int Index = PetPanorama.SelectedIndex;
            switch (Index)
            {
                case 0:
                    NavigationService.Navigate(new Uri("/PetEdit?msg=" + sXMLFileName, UriKind.Relative));
                    break;
                case 1:
                    NavigationService.Navigate(new Uri("/EditVaccine?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.Relative));
                    break;
                case 2:
                    NavigationService.Navigate(new Uri("/EditGrowth?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.Relative));
                    break;
                case 3:
                    NavigationService.Navigate(new Uri("/EditExercise?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.Relative));
                    break;
                case 4:
                    NavigationService.Navigate(new Uri("/EditGrooming?filename=" + sXMLFileName + "&guid=" + sSelectionGuid, UriKind.Relative));
                    break;
            }           
        }

        /// <summary>
        /// Each case names the group element, entry element and guid child for its panorama item,
        /// deletes the entry that matches sSelectionGuid, then reloads the page so the lists,
        /// summaries and buttons match the rewritten file. For example, on item 4 the groom whose
        /// groom_guid matches is removed, and the total cost shown drops by that groom's cost.
        /// </summary>
        private void ClickDeleteItem(object sender, EventArgs e)
        {
            int Index = PetPanorama.SelectedIndex;
            switch (Index)
            {
                case 1:
                    DeleteNode("vaccines", "vaccine", "vac_guid");
                    PopulatePage();
                    break;
                case 2:
                    DeleteNode("grows", "growth", "grow_guid");
                    PopulatePage();
                    break;
                case 3:
                    DeleteNode("exercises", "exercise", "exercise_guid");
                    PopulatePage();
                    break;
                case 4:
                    DeleteNode("groomings", "groom", "groom_guid");
                    PopulatePage();
                    break;
            }
        }


        /// <summary>
        /// Removes every entryName entry under pet/groupName whose guidName child equals
        /// sSelectionGuid. Every entryName element there must have a guidName child. When no guid
        /// matches, nothing is removed, but the file is still rewritten.
        /// </summary>
        private void DeleteNode(string groupName, string entryName, string guidName)
        {
            IsolatedStorageFile storeFile = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument xmlDoc = null;

            IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(sXMLFileName,
                FileMode.Open, FileAccess.ReadWrite, storeFile);
            xmlDoc = XDocument.Load(fileStream);

            // Remove on the query result detaches each matching element from the in-memory
            // document.
            xmlDoc.Descendants("pet").Descendants(groupName).Descendants(entryName)
                .Where(x => x.Element(guidName).Value == sSelectionGuid)
                .Remove();
 
            // This save writes to the stream that was just read. The file is then deleted and
            // recreated with CreateNew, so what it finally holds is only the second save of
            // xmlDoc.
            xmlDoc.Save(fileStream);


            fileStream.Close();
            fileStream.Dispose();

            // The first stream is closed and disposed before the file it holds open is deleted.
            storeFile.DeleteFile(sXMLFileName);

            // CreateNew fails if the file already exists, so this step relies on the delete just
            // before it.
            IsolatedStorageFileStream fileStream1 = new IsolatedStorageFileStream(sXMLFileName,
                FileMode.CreateNew, FileAccess.ReadWrite, storeFile);

            xmlDoc.Save(fileStream1);

            fileStream1.Close();
            // PopulatePage, which runs after this in ClickDeleteItem, gets a new store of its own.
            storeFile.Dispose();
        }

        /// <summary>
        /// Stores the guid of the newly selected entry, casting it to the class bound on the
        /// current panorama item. When a selection is cleared, AddedItems is empty, so the indexer
        /// throws, the catch swallows the exception and sSelectionGuid keeps its previous value.
        /// All three buttons are then enabled, whatever the index or outcome.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int Index = PetPanorama.SelectedIndex;
            switch (Index)
            {
                case 1:
                    try
                    {
                        sSelectionGuid = ((VaccineClass)e.AddedItems[0]).VacGuid;
                    }
                    catch
                    {

                    }
                    break;
                case 2:
                    try
                    {
                        sSelectionGuid = ((GrowthClass)e.AddedItems[0]).GrowthGuid;
                    }
                    catch
                    {

                    }
                    break;
                case 3:
                    try
                    {
                        sSelectionGuid = ((ExerciseClass)e.AddedItems[0]).ExerciseGuid;
                    }
                    catch
                    {

                    }
                    break;
                case 4:
                    try
                    {
                        sSelectionGuid = ((GroomClass)e.AddedItems[0]).GroomGuid;
                    }
                    catch
                    {

                    }
                    break;
            }

            var addB = base.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            var ediB = base.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            var delB = base.ApplicationBar.Buttons[2] as ApplicationBarIconButton;
            addB.IsEnabled = true;
            ediB.IsEnabled = true;
            delB.IsEnabled = true;
        }
    }
}
