/*
 * A Windows Phone page that takes a grooming's date, style, cost, location and notes and adds them
 * as a "groom" element at the front of the "groomings" element of an XML file in isolated storage.
 * The file name and a guid come from the navigation query string in OnNavigatedTo, so navigation
 * must happen before the add button is clicked. The background image is chosen from the light or
 * dark theme. As the user types, the cost box is cut down to digits with at most one period and to
 * 15 characters, and saving is refused while it is empty. A nested helper class picks between two
 * image paths based on the phone's background colour.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text;

namespace DogManager.Pets
{
    public partial class AddGrooming : PhoneApplicationPage
    {
        
        // where the file should be stored
        private string sXMLFileName;
        private string SELECTION_GUID;

        /// <summary>
        /// Set only as a side effect of reading PanoramaBackgroundImage; it holds an arrow image
        /// file name that matches the theme.
        /// </summary>
        private string sArrowColor;
        public AddGrooming()
        {
            InitializeComponent();
        }
        #region Appearance
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            // TryGetValue leaves the field null when the key is absent, so the file name is only
            // usable if the caller passed "filename".
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);
            // Reading this property also sets sArrowColor for the current theme.
            string s = PanoramaBackgroundImage;
            Image i = new Image();
            BitmapImage b = new BitmapImage();
            b.UriSource = new Uri(s, UriKind.RelativeOrAbsolute);

            i.Stretch = Stretch.UniformToFill;
            i.Source = b;

            // The brush gets the bitmap directly; the background follows the theme that was active
            // at navigation.
            mybackground.ImageSource = b;
        }
        #region background images
        /// <summary>
        /// Gets a value indicating whether the light theme is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if light theme is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool LightThemeEnabled
        {
            get
            {
                // The theme resource is a Visibility rather than a bool; Visible means the light
                // theme is on.
                return (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the panorama background image.
        /// </summary>
        public string PanoramaBackgroundImage
        {
            get
            {
                var lightTheme = LightThemeEnabled;
                // Light theme gives back11.png, dark gives back8.png, both packed as components of
                // the DogManager assembly.
                var backgroundUri = lightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                sArrowColor = lightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return backgroundUri;
            }
        }

        #endregion
        #endregion
        #region ApplicationAppBar
        private void mydatechanged(object sender, DateTimeValueChangedEventArgs e)
        {


        }

        private void datePicker1_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
        private void AppBarAddGrooming_Click(object sender, EventArgs e)
        {

           string sGroomDate,
                  sGroomStyle,
                  sGroomCost,
                  sGroomLocation,
                  sNotes,
                  sErrorMessage;

  
            IsolatedStorageFile isoStore;
            XDocument xDoc = null;
            IsolatedStorageFileStream isfs = null;

            sGroomDate = dpGroomDate.Value.ToString();
            sGroomStyle = tboxGroomStyle.Text;
            sGroomCost = tboxGroomCost.Text; 
            sGroomLocation = tboxGroomLocation.Text;
            sNotes = textBoxNotes.Text;

            // Cost is the only required field; date, style, location and notes are stored even
            // when empty.
            if (tboxGroomCost.Text == "")
            {
                sErrorMessage = "A new grooming must have at least a cost";
                MessageBox.Show(sErrorMessage, "Error", MessageBoxButton.OK);
                return;
            }

            String sGroomGUID = System.Guid.NewGuid().ToString();
            // Removing the dashes turns the 36-character GUID text into 32 hex digits, and this
            // becomes the record's groom_guid.
            sGroomGUID = sGroomGUID.Replace("-", "");

            isoStore = IsolatedStorageFile.GetUserStoreForApplication();

            xDoc = null;

            // OpenOrCreate plus ReadWrite lets the same stream be read here and then written over
            // below.
            isfs = new IsolatedStorageFileStream(sXMLFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, isoStore);
            xDoc = XDocument.Load(isfs);
            // Load leaves the stream at its end, so it is rewound so that Save writes the whole
            // document from the start of the file.
            isfs.Position = 0;

            StreamWriter sw = new StreamWriter(isfs);
            // The file's root is expected to contain a "groomings" child; new records are attached
            // only there.
            XElement parent = xDoc.Root.Element("groomings");
            var newGrooming = new XElement("groom",
                                new XElement("groom_date", sGroomDate),
                                new XElement("groom_style", sGroomStyle),
                                new XElement("groom_cost", sGroomCost),
                                new XElement("groom_location", sGroomLocation),
                                new XElement("groom_notes", sNotes),
                                new XElement("groom_guid", sGroomGUID)
                                );
            // AddFirst puts the newest grooming ahead of the older ones in document order.
            parent.AddFirst(newGrooming);

            xDoc.Save(isfs);     // write changes
            isfs.Close();

            // After saving, the page returns to the one that opened it.
            NavigationService.GoBack();
        }
        
        private void ClickGoBack(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }
        #endregion
        /// <summary>
        /// The image is chosen from the application's PhoneBackgroundColor resource rather than
        /// from the visibility resource that LightThemeEnabled reads.
        /// </summary>
        public class LightDarkImageSource
        {
            private BitmapImage bitmapImage;
            private ImageBrush imageBrush;

            public string LightImage { get; set; }

            public string DarkImage { get; set; }

            /// <summary>
            /// Gets the name of the current image.
            /// </summary>
            /// <value>The name of the current image.</value>
            /// <exception cref="System.InvalidOperationException">Throws an exception if there is no running application or it has no resources.</exception>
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

                    // Decision table: a missing colour resource gives DarkImage, a black
                    // background gives DarkImage, and any other colour gives LightImage.
                    if (Application.Current.Resources.Contains("PhoneBackgroundColor"))
                    {
                        var phoneColor = (Color)Application.Current.Resources["PhoneBackgroundColor"];

                        if (phoneColor == Colors.Black)
                        {
                            return DarkImage;
                        }
                    }
                    else
                    {
                        return DarkImage;
                    }

                    return LightImage;
                }
            }

            /// <summary>
            /// Gets the correct BitmapImage for light / dark theme.
            /// </summary>
            /// <value>The BitmapImage.</value>
            public ImageSource BitmapImage
            {
                get
                {
                    if (this.bitmapImage == null)
                    {
                        // The bitmap is created once, on first access, from whichever path
                        // CurrentImage returns then; later theme changes do not replace it.
                        this.bitmapImage = new BitmapImage(new Uri(this.CurrentImage, UriKind.Relative));
                    }

                    return this.bitmapImage;
                }
            }

            /// <summary>
            /// Gets the correct ImageBrush for light / dark theme.
            /// </summary>
            /// <value>The ImageBrush</value>
            public ImageBrush ImageBrush
            {
                get
                {
                    if (this.imageBrush == null)
                    {
                        // The brush wraps the cached bitmap, so both properties share one image
                        // instance.
                        this.imageBrush = new ImageBrush() { ImageSource = this.BitmapImage };
                    }

                    return this.imageBrush;
                }
            }
        }

        /// <summary>
        /// Rebuilds the text keeping digits anywhere and only the first period; after that period,
        /// further periods and all non-digits are dropped. Example: "1a2.3.4" keeps 1, skips a,
        /// keeps 2 and the first period, keeps 3, skips the second period and keeps 4, giving
        /// "12.34".
        /// </summary>
        private void tboxGroomCost_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            bool RemovedChars = false;
            bool period_added = false;
            char c;

            string s = tboxGroomCost.Text;
            for (int i = 0; i < s.Length; i++)
            {
                c = s[i];

                if (period_added == true)
                {
                    if ("0123456789".Contains(c.ToString()))
                    {
                        sb.Append(c);
                    }
                    else
                    {
                        RemovedChars = true;
                    }

                }
                else
                {
                    if ("0123456789.".Contains(c.ToString()))
                    {
                        sb.Append(c);

                        if (".".Contains(c.ToString()))
                        {
                            period_added = true;
                        }
                    }
                    else
                    {
                        RemovedChars = true;
                    }
                }



            }

            // The text is only reassigned when something was removed; the assignment raises
            // TextChanged again, but that second pass removes nothing, so it stops there.
            if (RemovedChars)
            {
                this.tboxGroomCost.Text = sb.ToString();
                // Places the caret after the last kept character, because replacing Text would
                // otherwise move it.
                this.tboxGroomCost.SelectionStart = sb.Length;
            }


            int Length = tboxGroomCost.Text.Length;
            // Text longer than 15 characters loses its last character; for example, a 16th digit
            // typed at the end is removed, leaving 15.
            if (Length > 15)
            {
                tboxGroomCost.Text = tboxGroomCost.Text.Substring(0, Length - 1);
                tboxGroomCost.SelectionStart = Length;
            }
        }
    }
}
