/*
 * A page for editing one exercise record stored in an XML file in isolated storage. OnNavigatedTo
 * reads the file name and the exercise guid from the query string, sets a theme-dependent
 * background and calls PopulatePage. PopulatePage fills the fields either from values stashed in
 * AppSettings by the LostFocus handler, or from the exercise element whose exercise_guid matches.
 * ClickSaveExercise writes the fields back into that element and rewrites the file. Leaving by
 * saving, by the back key, or after a populate resets the stash, so later visits read from the
 * file. The two TextChanged handlers limit numeric input to digits with at most one dot and six
 * characters.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using DogManager.Classes;
using System.Text;
using System.Windows.Navigation;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Media.Imaging;

namespace DogManager.Pets
{
    public partial class EditExercise : PhoneApplicationPage
    {
        /// <summary>
        /// Isolated-storage file name taken from the "filename" query value; PopulatePage and
        /// ClickSaveExercise both open it, so it must be set before either runs.
        /// </summary>
        private string sXMLFileName;
        /// <summary>
        /// Taken from the "guid" query value and compared as text with each exercise's
        /// exercise_guid element to pick the record to show and update.
        /// </summary>
        private string SELECTION_GUID;
        /// <summary>
        /// Assigned only as a side effect of reading PanoramaBackgroundImage, so it holds a value
        /// only after that getter has run.
        /// </summary>
        private string sArrowColor;

        /// <summary>
        /// Chooses between two image paths based on the current theme. It builds a bitmap and a
        /// brush from the chosen path on first access and caches them.
        /// </summary>
        public class LightDarkImageSource
        {
            #region Constructor

            // ImageSource class
            public LightDarkImageSource() { }

            #endregion

            #region Properties

            /// <summary>Path to image in light theme, for example: "lighttheme.png". URI of the image must be set relatively to the assembly root in the project (in Visual Studio: Solution Explorer -> Project -> Properties -> Assembly Name)</summary>
            public string LightImage { get; set; }

            /// <summary>Path to image in dark theme, for example: "darktheam.png". URI of the image must be set relatively to the assembly root in the project (in Visual Studio: Solution Explorer -> Project -> Properties -> Assembly Name)</summary>
            public string DarkImage { get; set; }

            /// <summary>Path to the currently used image. Name of the image depends on the current theme. If the LightThemeImage is requested when user selected the Light Theme in the Settings, the image from LightThemeImage property is used. Otherwise the image from the DarkThemeImage property is used.</summary>
            public string CurrentImage
            {
                get
                {
                    #region Exceptions

                    // Both guards throw InvalidOperationException before any resource lookup can
                    // fail with a less clear error.
                    if (Application.Current == null) throw new System.InvalidOperationException();

                    if (Application.Current.Resources == null) throw new System.InvalidOperationException();

                    #endregion

                    // Light theme is not set
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor")) return this.DarkImage;

                    // Color for Dark Theme
                    Color darkThemeColor = Color.FromArgb(255, 0, 0, 0);

                    // Get background color
                    Color backgroundColor = (Color)Application.Current.Resources["PhoneBackgroundColor"];

                    // Light theme is not set
                    if (backgroundColor == darkThemeColor) return this.DarkImage;
                    // Reached only when PhoneBackgroundColor exists and is not exactly opaque
                    // black (ARGB 255,0,0,0). Any other background, including a non-opaque black,
                    // counts as light.
                    return this.LightImage;

                }
            }

            private BitmapImage bitmapImage;
            /// <summary>Returns BitmapImage of the current theme. Use it for Image class Source property. <example>For example: <seealso cref="lightDarkImageSource"/>.BitmapImage</example></summary>
            public ImageSource BitmapImage
            {
                get
                {
                    // Create new BitmapImage at the first reference
                    if (bitmapImage == null)
                    {
                        // The theme is read only here, on first access; later theme changes do not
                        // alter the cached bitmap. The path is treated as relative, so it must not
                        // be an absolute URI.
                        bitmapImage = new BitmapImage(new Uri(this.CurrentImage, UriKind.Relative));
                    }

                    return bitmapImage;
                }
            }

            private ImageBrush imageBrush;
            /// <summary>Returns ImageBrush of the current theme. Use it for backgrounds and foregrounds. <example>For example: <seealso cref="lightDarkImageSource"/>.ImageBrush</example></summary>
            public ImageBrush ImageBrush
            {
                get
                {
                    // Create new ImageBrush at the first reference
                    if (imageBrush == null)
                    {
                        // Wraps the cached BitmapImage, so the brush and the BitmapImage property
                        // share one bitmap and one theme choice.
                        imageBrush = new ImageBrush() { ImageSource = BitmapImage };
                    }

                    return imageBrush;
                }
            }

            #endregion
        }


        /// <summary>
        /// Shared stash: var1 set to "T" marks var2..var7 as holding unsaved field values that
        /// PopulatePage restores instead of reading the file.
        /// </summary>
        AppSettings settings = new AppSettings();
        public EditExercise()
        {
            InitializeComponent();
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // TryGetValue leaves the field null when the key is absent, and the later file open
            // then fails on the null name.
            base.NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            base.NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

            // Reading this property also sets sArrowColor.
            string path = PanoramaBackgroundImage;

            Image panoImage = new Image();
            BitmapImage bitmap = new BitmapImage();
            bitmap.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
            panoImage.Stretch = Stretch.UniformToFill;
            panoImage.Source = bitmap;
            // Only the bitmap reaches the page, through the mybackground brush; panoImage is not
            // added to the visual tree here.
            mybackground.ImageSource = bitmap;
            // Must run after the query values are read above, since PopulatePage uses both the
            // file name and the guid.
            PopulatePage();
        }
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #region light/dark themes 

        /// <summary>Returns true if is light theme currently used (and if the new background needs lighter color).</summary>   
        public bool LightThemeEnabled
        {
            // Unboxes the resource to Visibility; if PhoneLightThemeVisibility is missing the null
            // unbox throws NullReferenceException.
            get { return (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible; }
        }

        public string PanoramaBackgroundImage
        {
            get
            {
                bool lightTheme = LightThemeEnabled;

                // Component URIs resolve inside the DogManager assembly: back11 for the light
                // theme, back8 for the dark theme.
                string imagePath = lightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";

                sArrowColor = lightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png"; ;


                return imagePath;
            }
        }

        #endregion

        private void PopulatePage()
        {
            string sExerciseDate;
            // "T" means function_LostFocus stored the fields, so the page restores them (e.g.
            // after a return from another page) instead of reloading the file, which would lose
            // unsaved typing.
            if (settings.var1 == "T")
            {
                tboxDuration.Text = settings.var2;
                tboxDistance.Text = settings.var3;
                tboxExerciseType.Text = settings.var4;
                textBoxNotes.Text = settings.var5;
                // The list pickers get the stashed strings back, matching the ToString values
                // stored by function_LostFocus.
                listPickerDuration.SelectedItem = settings.var6;
                listPickerDistance.SelectedItem = settings.var7;
            }
            else
            {
                // get the item from the iso file
                IsolatedStorageFile isfUserStore = IsolatedStorageFile.GetUserStoreForApplication();
                XDocument doc = null;
                // FileMode.Open throws if the file does not exist. The stream stays open until all
                // fields are read.
                IsolatedStorageFileStream isfStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, isfUserStore);
                doc = XDocument.Load(isfStream);

                // Each field repeats the same guid search. If no exercise matches, FirstOrDefault
                // returns null and the Element call throws NullReferenceException. A matching
                // exercise lacking the named child throws the same way.
                tboxDuration.Text = doc.Descendants("pet")
                       .Descendants("exercises")
                       .Descendants("exercise")
                       .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_duration").Value;

                listPickerDuration.SelectedItem = doc.Descendants("pet")
                       .Descendants("exercises")
                       .Descendants("exercise")
                       .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_durationU").Value;

                tboxDistance.Text = doc.Descendants("pet")
                      .Descendants("exercises")
                      .Descendants("exercise")
                      .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_distance").Value;

                listPickerDistance.SelectedItem = doc.Descendants("pet")
                      .Descendants("exercises")
                      .Descendants("exercise")
                      .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_distanceU").Value;

                tboxExerciseType.Text = doc.Descendants("pet")
                      .Descendants("exercises")
                      .Descendants("exercise")
                      .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_type").Value;


                textBoxNotes.Text = doc.Descendants("pet")
                      .Descendants("exercises")
                      .Descendants("exercise")
                      .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_notes").Value;



                sExerciseDate = doc.Descendants("pet")
                      .Descendants("exercises")
                      .Descendants("exercise")
                      .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_date").Value;



                // Parses the text written by ClickSaveExercise with
                // dpExerciseDate.Value.ToString(), so both sides depend on the current culture's
                // date format.
                DateTime dateSelected = DateTime.Parse(sExerciseDate);

                dpExerciseDate.Value = dateSelected;

                // Close and Dispose release the file so ClickSaveExercise can reopen it later.
                isfStream.Close();
                isfStream.Dispose();
                isfUserStore.Dispose();
            }
            // Clears the stash (var1..var10) after either branch. The next navigation reads the
            // file unless LostFocus stashes values again.
            settings.var1 = "F";
            settings.var2 = "";
            settings.var3 = "";
            settings.var4 = "";
            settings.var5 = "";
            settings.var6 = "";
            settings.var7 = "";
            settings.var8 = "";
            settings.var9 = "";
            settings.var10 = "";
        }
        /// <summary>
        /// Writes every field into the matching exercise element, stores the document, resets the
        /// stash and returns to the previous page.
        /// </summary>
        private void ClickSaveExercise(Object sender, EventArgs e)
        {
            IsolatedStorageFile userStorage = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument doc = null;
            // Opened for read-write; loading leaves the stream position at the end of the old
            // content.
            IsolatedStorageFileStream myStreamOld = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, userStorage);
            doc = XDocument.Load(myStreamOld);
            // The same guid lookup as in PopulatePage; a missing match throws before anything is
            // written.
            doc.Descendants("pet").Descendants("exercises").Descendants("exercise")
                 .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_duration").Value =
                 tboxDuration.Text;

            // SelectedItem.ToString() throws if no unit is selected in the picker.
            doc.Descendants("pet").Descendants("exercises").Descendants("exercise")
                 .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_durationU").Value =
                 listPickerDuration.SelectedItem.ToString();


            doc.Descendants("pet").Descendants("exercises").Descendants("exercise")
                 .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_distance").Value =
                 tboxDistance.Text;


            doc.Descendants("pet").Descendants("exercises").Descendants("exercise")
                 .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_distanceU").Value =
                 listPickerDistance.SelectedItem.ToString();


            doc.Descendants("pet").Descendants("exercises").Descendants("exercise")
                 .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_type").Value =
                 tboxExerciseType.Text;


            doc.Descendants("pet").Descendants("exercises").Descendants("exercise")
                .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_notes").Value =
                textBoxNotes.Text;

            // Stored as ToString text, which PopulatePage must be able to read back with
            // DateTime.Parse.
            doc.Descendants("pet").Descendants("exercises").Descendants("exercise")
                 .FirstOrDefault(x => x.Element("exercise_guid").Value == SELECTION_GUID).Element("exercise_date").Value =
                 dpExerciseDate.Value.ToString();

            // Deleting the file after this save and recreating it below means the final file holds
            // only the document written by the second save.
            doc.Save(myStreamOld);
            myStreamOld.Close();
            myStreamOld.Dispose();
            userStorage.DeleteFile(sXMLFileName);
            // The file was just deleted, so OpenOrCreate creates it empty before the document is
            // written.
            IsolatedStorageFileStream myStreamNew = new IsolatedStorageFileStream(sXMLFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, userStorage);
            doc.Save(myStreamNew);
            myStreamNew.Close();
            userStorage.Dispose();


            // Resets var1..var9 so the stashed edits are not restored on a later visit, since the
            // file now holds them.
            settings.var1 = "F";
            settings.var2 = "";
            settings.var3 = "";
            settings.var4 = "";
            settings.var5 = "";
            settings.var6 = "";
            settings.var7 = "";
            settings.var8 = "";
            settings.var9 = "";

            // Navigation happens only after the file is closed and written.
            NavigationService.GoBack();
        }
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Clearing the stash on back discards unsaved edits, so the next visit reloads from
            // the file. The handler then navigates itself and cancels the key's own back.
            settings.var1 = "F";
            // This handler clears a wider range of stash fields, var2 through var12, than the
            // other resets.
            settings.var2 = "";
            settings.var3 = "";
            settings.var4 = "";
            settings.var5 = "";
            settings.var6 = "";
            settings.var7 = "";
            settings.var8 = "";
            settings.var9 = "";
            settings.var10 = "";
            settings.var11 = "";
            settings.var12 = "";

            e.Cancel = true;
            NavigationService.GoBack();
        }

        /// <summary>
        /// Shared LostFocus handler: stashes all four text fields and both picker values, and sets
        /// var1 to "T" so PopulatePage restores them. A picker with no selection makes ToString
        /// throw.
        /// </summary>
        private void function_LostFocus(object sender, RoutedEventArgs e)
        {
            settings.var1 = "T";
            settings.var2 = tboxDuration.Text;
            settings.var3 = tboxDistance.Text;
            settings.var4 = tboxExerciseType.Text;
            settings.var5 = textBoxNotes.Text;
            settings.var6 = listPickerDuration.SelectedItem.ToString();
            settings.var7 = listPickerDistance.SelectedItem.ToString();
        }

        /// <summary>
        /// Keeps only digits and the first dot, then caps the length at six. For example, "12a.3.4"
        /// becomes "12.34": the letter and the second dot are dropped.
        /// </summary>
        private void tboxDuration_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder builder = new StringBuilder();
            bool textStateChanged = false;
            bool decimalFound = false;
            foreach (char ch in tboxDuration.Text)
            {
                if (decimalFound)
                {
                    // After the first dot, only digits survive, so a second dot is removed like
                    // any other character.
                    if ("0123456789".Contains(ch.ToString()))
                    {
                        builder.Append(ch);
                    }
                    else
                    {
                        textStateChanged = true;
                    }
                }
                else
                {
                    // Before a dot has been seen, digits and one dot are accepted.
                    if ("0123456789.".Contains(ch.ToString()))
                    {
                        builder.Append(ch);
                        if (".".Contains(ch.ToString()))
                        {
                            decimalFound = true;
                        }
                    }
                    else
                    {
                        textStateChanged = true;
                    }
                }
            }

            // The text is rewritten only if a character was dropped. Setting Text raises
            // TextChanged again, and that pass finds nothing to drop, so it does not loop.
            if (textStateChanged)
            {
                tboxDuration.Text = builder.ToString();
                // Puts the caret at the end of the filtered text.
                tboxDuration.SelectionStart = builder.Length;
            }
            int i = tboxDuration.Text.Length;
            if (i > 0)
            {
                string sEnd = tboxDuration.Text.Substring(i - 1);
                // Only one character is removed per event, but setting Text re-fires the handler.
                // For example, "1234567" (7 characters) becomes "123456", which passes.
                if (i > 6)
                {
                    tboxDuration.Text = tboxDuration.Text.Substring(0, i - 1);
                    tboxDuration.SelectionStart = i;

                }
            }
        }

        /// <summary>
        /// Applies the same digit, single-dot and six-character rules as tboxDuration_TextChanged,
        /// but to the distance box.
        /// </summary>
        private void tboxDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder builder = new StringBuilder();
            bool textStateChanged = false;
            bool decimalFound = false;
            foreach (char ch in tboxDistance.Text)
            {
                if (decimalFound)
                {
                    if ("0123456789".Contains(ch.ToString()))
                    {
                        builder.Append(ch);
                    }
                    else
                    {
                        textStateChanged = true;
                    }
                }
                else
                {
                    if ("0123456789.".Contains(ch.ToString()))
                    {
                        builder.Append(ch);
                        if (".".Contains(ch.ToString()))
                        {
                            decimalFound = true;
                        }
                    }
                    else
                    {
                        textStateChanged = true;
                    }
                }
            }

            // As with duration, the reassignment re-fires this handler, and the second pass makes
            // no change.
            if (textStateChanged)
            {
                tboxDistance.Text = builder.ToString();
                tboxDistance.SelectionStart = builder.Length;
            }
            int i = tboxDistance.Text.Length;
            if (i > 0)
            {
                string sEnd = tboxDistance.Text.Substring(i - 1);
                // The same six-character cap; a pasted "12345678" loses its last character on each
                // re-fired event until six remain.
                if (i > 6)
                {
                    tboxDistance.Text = tboxDistance.Text.Substring(0, i - 1);
                    tboxDistance.SelectionStart = i;

                }
            }
        }
    }
}
