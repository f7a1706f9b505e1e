/*
 * Adds one exercise record to an XML file in isolated storage, from a Windows Phone page.
 * OnNavigatedTo reads the file name and a guid from the navigation query string, and sets the page
 * background to match the light or dark theme. The add handler later opens the file named by the
 * stored file name, so navigation must supply "filename" before the user saves. Two TextChanged
 * handlers limit the duration and distance boxes to digits with at most one decimal point and six
 * characters. Saving builds an exercise element, inserts it first under the root's exercises
 * element, writes the document back through the same stream and returns to the previous page.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Resources;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using System.Windows.Threading;
using System.Windows.Media.Imaging;


namespace DogManager.Pets
{
    public partial class AddExercise : PhoneApplicationPage
    {
        /// <summary>
        /// Set from the "filename" query parameter in OnNavigatedTo; names the isolated storage XML
        /// file that AppBarAddExercise_Click opens and rewrites.
        /// </summary>
        private string sXMLFileName;
        private string SELECTION_GUID;
        /// <summary>
        /// Set as a side effect of reading PanoramaBackgroundImage: the light or dark arrow image
        /// name that matches the theme.
        /// </summary>
        private string sArrowColor;

        public AddExercise()
        {
            
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // TryGetValue leaves the field null when the parameter is absent, and the save handler
            // passes this field straight to the file stream.
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);

            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

            //load the background image
            String s = PanoramaBackgroundImage;
            // Reading PanoramaBackgroundImage on the previous line also sets sArrowColor; the
            // returned path becomes a relative URI, and the bitmap is assigned to the mybackground
            // brush declared in the page markup.
            Image myImage = new Image();
            BitmapImage imageSource = new BitmapImage();
            imageSource.UriSource = new Uri(s, UriKind.Relative);
            myImage.Stretch = Stretch.UniformToFill;
            myImage.Source = imageSource;
            mybackground.ImageSource = imageSource;

        }

        public bool LightThemeEnabled
        {
            get
            {
                // The platform resource PhoneLightThemeVisibility is Visible only while the light
                // theme is active, so this compares against Visible.
                return (Visibility)App.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible;
            }
        }

        public string PanoramaBackgroundImage
        {
            get
            {
                bool LightTheme = LightThemeEnabled;
                // The light theme selects back11.png and the dark theme back8.png, both as
                // component resources of the DogManager assembly.
                string LightThemeImage = LightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                sArrowColor = LightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return LightThemeImage;
            }
        }

        // used to deal with the items of an image that will a different depending on the color theme.
        #region NewImageBrushTheme
        public class LightDarkImageSource
        {
            /// <summary>
            /// Both fields are filled on first access and then reused, so the theme is checked once
            /// per instance; a later theme switch keeps the first image.
            /// </summary>
            private BitmapImage bitmapImage;
            private ImageBrush imageBrush;

            public string LightImage { get; set; }
            public string DarkImage { get; set; }
            public string CurrentImage
            {
                get
                {
                    // Throws when there is no application or resource dictionary. A missing
                    // PhoneBackgroundColor resource or an opaque black background gives DarkImage;
                    // any other colour gives LightImage. For example, ARGB(255,0,0,0) yields
                    // DarkImage, while white ARGB(255,255,255,255) yields LightImage.
                    if (Application.Current == null)
                        throw new InvalidOperationException();
                    if (Application.Current.Resources == null)
                        throw new InvalidOperationException();
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                        return DarkImage;
                    Color backColor = (Color)Application.Current.Resources["PhoneBackgroundColor"];
                    if (backColor == Color.FromArgb(255, 0, 0, 0))
                        return DarkImage;
                    return LightImage;
                }
            }

            public ImageSource BitmapImage
            {
                get
                {
                    if (bitmapImage == null)
                    {
                        // Built from CurrentImage as a relative URI, so LightImage and DarkImage
                        // must be set before the first read.
                        bitmapImage = new BitmapImage(new Uri(CurrentImage, UriKind.Relative));
                    }
                    return bitmapImage;
                }
            }

            public ImageBrush ImageBrush
            {
                get
                {
                    if (imageBrush == null)
                    {
                        // The brush wraps the cached bitmap, so the brush and BitmapImage share a
                        // single image instance.
                        imageBrush = new ImageBrush { ImageSource = this.BitmapImage };
                    }
                    return imageBrush;
                }
            }
        }
        #endregion

        /// <summary>
        /// Has no body; the save handler reads the date directly from dpExerciseDate.
        /// </summary>
        private void mydatechanged(object sender, Microsoft.Phone.Controls.DateTimeValueChangedEventArgs e)
        {

        }

        private void datePicker1_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void AppBarAddExercise_Click(object sender, EventArgs e)
        {
            // All inputs are captured before validation. The date comes from the picker's nullable
            // value, and a nullable with no value turns into an empty string.
            var dateValue = dpExerciseDate.Value;
            var date = dateValue.ToString();
            var duration = tboxDuration.Text;
            // The unit is stored as the text of the selected list item; a null SelectedItem would
            // throw here before any validation runs.
            var durationu = listPickerDuration.SelectedItem.ToString();
            var distance = tboxDistance.Text ;
            var distanceu = listPickerDistance.SelectedItem.ToString();
            var type = tboxExerciseType.Text;
            var notes = textBoxNotes.Text;

            string sMessage;

            // Duration is the only required field; distance, type and notes may be saved empty.
            if (tboxDuration.Text == "")
            {
                //alert
                sMessage = "A new exercise must have at least a duration";
                MessageBox.Show(sMessage, "Error",
                                          MessageBoxButton.OK);
                return;
            }

            // Removing the hyphens from the GUID leaves 32 hex characters, which are stored in
            // exercise_guid to identify the record.
            string myGUID = Guid.NewGuid().ToString();
            myGUID = myGUID.Replace("-", "");

            IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument myDoc;

            myDoc = null;

            // FileMode.Open needs the file to exist already; the same read/write stream is used
            // both to load the document and to save it.
            IsolatedStorageFileStream mySourceXmlFile = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, myIsolatedStorage);
            myDoc = XDocument.Load(mySourceXmlFile);
            // Rewinding to the start makes the save below write the document over the file from
            // its first byte.
            mySourceXmlFile.Position = 0;
            StreamWriter writer = new StreamWriter(mySourceXmlFile);


            //get the new parent element
            XElement exercisesElement = myDoc.Root.Element("exercises");

            //build document to load into new node
            XElement newNode = new XElement("exercise",
               new XElement("exercise_date", date),
                   new XElement("exercise_duration", duration),
                      new XElement("exercise_durationU", durationu),
                     new XElement("exercise_distance", distance),
                     new XElement("exercise_distanceU", distanceu),
                    new XElement("exercise_type", type),
                   new XElement("exercise_notes", notes),
                    new XElement("exercise_guid", myGUID)
            );

            //add the new node
            exercisesElement.AddFirst(newNode);

            // Saves the modified document through the rewound stream, then closes the stream
            // before navigating away.
            myDoc.Save(mySourceXmlFile);
            mySourceXmlFile.Close();

            // Returns to the page that opened this one once the record is written.
            NavigationService.GoBack();

        }

        private void ClickGoBack(Object sender, EventArgs e)
        {

            // Leaves without saving; any values entered are discarded.
            NavigationService.GoBack();
        }

        /// <summary>
        /// Rebuilds the text, keeping digits and only the first dot. After a dot, only digits are
        /// kept, so "1.2.3" becomes "1.23" and "a5" becomes "5". The text is rewritten, and the
        /// caret moved to its end, only when a character was dropped.
        /// </summary>
        private void tboxDuration_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            Boolean modificaTesto = false;
            // Becomes true once a dot has been kept; later dots are then dropped.
            Boolean punto = false;

            foreach (Char c in tboxDuration.Text)
            {
                if (punto)
                {
                    if ("0123456789".Contains(c.ToString()))
                    {
                        sb.Append(c);
                    }
                    else
                    {
                        modificaTesto = true;
                    }
                }
                else
                if ("0123456789.".Contains(c.ToString()))
                {
                    sb.Append(c);
                    if (".".Contains(c.ToString()))
                    {
                        punto = true;
                    }
                }
                else
                {
                    modificaTesto = true;
                }
            }

            if (modificaTesto)
            {
                tboxDuration.Text = sb.ToString();
                tboxDuration.SelectionStart = sb.Length;
            }
            // Six characters is the cap. A seventh character removes the last one, so "1234567"
            // becomes "123456". Setting Text raises TextChanged again, and that second pass
            // changes nothing.
            var cursorPosition = tboxDuration.Text.Length;
            if (cursorPosition > 6)
            {
                tboxDuration.Text = tboxDuration.Text.Substring(0, cursorPosition - 1);
                tboxDuration.SelectionStart = cursorPosition;
            }

        }

        /// <summary>
        /// Applies the same digits-and-one-dot filter and six-character cap to the distance box;
        /// for example, "12.5km" becomes "12.5".
        /// </summary>
        private void tboxDistance_TextChanged(object sender, TextChangedEventArgs e)
            {
                StringBuilder sb = new StringBuilder();
                Boolean modificaTesto = false;
                Boolean punto = false;

                foreach (Char c in tboxDistance.Text)
                {
                    if (punto)
                    {
                        if ("0123456789".Contains(c.ToString()))
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            modificaTesto = true;
                        }
                    }
                    else
                    if ("0123456789.".Contains(c.ToString()))
                    {
                        sb.Append(c);
                        if (".".Contains(c.ToString()))
                        {
                            punto = true;
                        }
                    }
                    else
                    {
                        modificaTesto = true;
                    }
                }

                if (modificaTesto)
                {
                    tboxDistance.Text = sb.ToString();
                    tboxDistance.SelectionStart = sb.Length;
                }
                var cursorPosition = tboxDistance.Text.Length;
                if (cursorPosition > 6)
                {
                    tboxDistance.Text = tboxDistance.Text.Substring(0, cursorPosition - 1);
                    tboxDistance.SelectionStart = cursorPosition;
                }

            }


    }
}
