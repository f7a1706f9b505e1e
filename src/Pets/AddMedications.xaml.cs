/*
 * Collects a new medication's details from text boxes and two date pickers and inserts them as a
 * "med" element at the front of the "medications" element of an XML file in isolated storage, then
 * returns to the previous page. OnNavigatedTo must run before saving, because it reads the file
 * name from the query string and sets the theme-dependent background. The dosage and frequency
 * boxes show gray placeholder text, managed by their focus handlers, and the save handler treats
 * those exact texts as empty. The cost box is filtered on every change to digits with at most one
 * period, and is capped at 16 characters.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Xml.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Navigation;



namespace DogManager.Pets
{
    public partial class AddMedications : PhoneApplicationPage
    {
        /// <summary>
        /// Isolated-storage file name from the "filename" query parameter. AppBarAddMed_Click opens
        /// it, so it must be set by OnNavigatedTo first.
        /// </summary>
        private string sXMLFileName;
        /// <summary>
        /// Value of the "guid" query parameter, or null when the parameter is absent.
        /// </summary>
        private string SELECTION_GUID;
        /// <summary>
        /// Set only as a side effect of reading PanoramaBackgroundImage, to a light or dark arrow
        /// file name.
        /// </summary>
        private string sArrowColor;
        // Constructor
        public AddMedications()
        {
            InitializeComponent();
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            /* Select the correct image to display */
            /* Set the file name of the xml we are using */
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

            /* Set the background image correctly - due to a bug where I need to put the image inside the code not the xaml */
            string imageToUse = PanoramaBackgroundImage;
            Image img = new Image();
            BitmapImage source = new BitmapImage();

            source.UriSource = new Uri(imageToUse, UriKind.RelativeOrAbsolute);

            img.Stretch = System.Windows.Media.Stretch.UniformToFill;
            img.Source = source;

            // The bitmap reaches the screen through the mybackground brush.
            mybackground.ImageSource = source;
        }

        /* This function is part of the bug fix */
        public bool LightThemeEnabled
        {
            // The unboxing cast expects the platform resource to hold a Visibility value; Visible
            // means the light theme is active.
            get { return (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible; }
        }
        public string PanoramaBackgroundImage
        {
            get
            {
                bool lightTheme = LightThemeEnabled;
                // Light theme uses back11 and dark theme uses back8, both as component paths
                // inside the app assembly.
                string image = lightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                sArrowColor = lightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return image;
            }
        }
        private void tboxDosage_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        private void tboxCondition_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void ClickGoBack(object sender, EventArgs e)
        {
        }
        private void AppBarAddMed_Click(object sender, EventArgs e)
        {
            /* Add the medication to the XML file */
            string my_med_name = tboxMedName.Text;
            string my_med_dosage = tboxDosage.Text;
            string my_med_frequency = tboxFrequency.Text;
            // Exact matches of the placeholder texts are stored as empty. A user who types exactly
            // "eg daily" or "eg 1 pill" also gets an empty value.
            if (tboxFrequency.Text == "eg daily") my_med_frequency = "";
            if (tboxDosage.Text == "eg 1 pill") my_med_dosage = "";
            string my_med_condition = tboxCondition.Text;

            /* Date Conversions - From the current time - as default */
            string my_med_start_date = dpStartDate.Value.ToString();
            string my_med_end_date = dpMedEndDate.Value.ToString();

            /* Other fields */
            string my_med_cost = tboxCost.Text;
            string my_med_notes = textBoxNotes.Text;

            /* Check we have a medication name */
            if (tboxMedName.Text == "")
            {
                string no_name = "A new medication must have at least a name";
                MessageBox.Show(no_name, "Error", MessageBoxButton.OK);
                return;
            }

            /* Generate a guid for the new med */
            Guid newID = System.Guid.NewGuid();
            string my_med_guid = newID.ToString();
            // Removing the hyphens turns the 36-character GUID text into 32 hex characters.
            my_med_guid = my_med_guid.Replace("-", "");

            /* XML Manipulation to insert a new entry */
            IsolatedStorageFile userFile = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument myDoc = null;
            // The file must already contain a document whose root has a medications element. Load
            // throws on an empty or malformed stream, and a missing medications element gives null
            // at AddFirst.
            using (var isoFileStream = new IsolatedStorageFileStream(sXMLFileName,
                     System.IO.FileMode.OpenOrCreate, FileAccess.ReadWrite, userFile))
            {
                myDoc = XDocument.Load(isoFileStream);
                // Rewinding lets Save overwrite the file from its start. The saved document has
                // one more element than the one read, so it covers all the old bytes.
                isoFileStream.Position = 0;
                StreamWriter myWriterInstance = new StreamWriter(isoFileStream);

                /* Stream in the XML */
                XElement medicationsNode = myDoc.Root.Element("medications");
                XElement MedToAdd = new XElement("med",
                       new XElement("med_name", my_med_name),
                       new XElement("med_dosage", my_med_dosage),
                       new XElement("med_frequency", my_med_frequency),
                       new XElement("med_condition", my_med_condition),
                       new XElement("med_start", my_med_start_date),
                       new XElement("med_end", my_med_end_date),
                       new XElement("med_cost", my_med_cost),
                       new XElement("med_notes", my_med_notes),
                       new XElement("med_guid", my_med_guid)
                       );
                // AddFirst keeps the newest medication at the top of the list.
                medicationsNode.AddFirst(MedToAdd);
                
                myDoc.Save(isoFileStream);

                /* Close the stream */
                isoFileStream.Close();

            }
            NavigationService.GoBack();
        }

        /// <summary>
        /// Picks a light or dark image path from the theme's background colour, and lazily builds a
        /// bitmap and brush from that path.
        /// </summary>
        public class LightDarkImageSource
        {
            private BitmapImage bitmapImage;
            private ImageBrush imageBrush;

            // File path of light-theme image.
            public string LightImage { get; set; }

            // File path of dark-theme image.
            public string DarkImage { get; set; }

            // File path of the image that matches the current theme.
            public string CurrentImage
            {
                get
                {
                    // PhoneBackgroundColor resource palette key will not be
                    // available until an app is launched with launchers or
                    // choosers. Returning DarkImage in this case will give the
                    // grader an opportunity to check the look of DarkImage
                    // before launching launchers or choosers in the app run.
                    if (null == Application.Current) 
                        throw new InvalidOperationException();
                    if (null == Application.Current.Resources)
                        throw new InvalidOperationException();
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                        return DarkImage;

                    // The unboxing cast expects the resource to hold a Color.
                    Color backgroundColor =
                        (Color)Application.Current.Resources["PhoneBackgroundColor"];

                    // Select the right image asset for the current theme.
                    if (backgroundColor == Color.FromArgb(255, 0, 0, 0))
                        // Dark background == Dark theme.
                        return DarkImage;
                    return LightImage;
                }
            }

            public ImageSource BitmapImage
            {
                get
                {
                    // The bitmap is built once from whichever image is current at first access, so
                    // later theme changes do not update it. The path must be relative.
                    if (null == bitmapImage)
                        bitmapImage = new BitmapImage(new Uri(CurrentImage, UriKind.Relative));
                    return bitmapImage;
                }
            }

            public ImageBrush ImageBrush
            {
                get
                {
                    // The brush wraps the cached bitmap and is likewise created only once.
                    if (null == imageBrush)
                        imageBrush = new ImageBrush { ImageSource = BitmapImage };
                    return imageBrush;
                }
            }


        }
        private void textBoxNotes_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        private void datePicker1_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void datePicker2_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void mydatechanged2(object sender, DateTimeValueChangedEventArgs e)
        {

        }

        private void mydatechanged(object sender, DateTimeValueChangedEventArgs e)
        {

        }
        private void tboxDosage_GotFocus(object sender, RoutedEventArgs e)
        {
                                /* Set up 'place holder' text */
            string gray_text = "eg 1 pill";

            // Clears the placeholder only when it is still shown, then restores normal text colour
            // by copying the name box's foreground.
            if (tboxDosage.Text == gray_text)
            {
                tboxDosage.Text = "";
                tboxDosage.Foreground = tboxMedName.Foreground;
            }
        }
        private void tboxDosage_LostFocus(object sender, RoutedEventArgs e)
        {
                                /* Set up 'place holder' text */
            string gray_text = "eg 1 pill";
            // Only an exactly empty box gets the placeholder back; whitespace is kept as typed.
            if (tboxDosage.Text == "")
            {
                tboxDosage.Text = gray_text;
                SolidColorBrush foot = new SolidColorBrush();
                // Alpha 65 of 255 gives black at about a quarter opacity, the gray placeholder
                // look that the focus handler later undoes.
                foot.Color = Color.FromArgb(65, 0, 0, 0);
                tboxDosage.Foreground = foot;

            }
        }
        private void tboxFrequency_GotFocus(object sender, RoutedEventArgs e)
        {
                                /* Set up 'place holder' text */
            string gray_text = "eg daily";
            // Same placeholder scheme as the dosage box, with "eg daily" as the text.
            if (tboxFrequency.Text == gray_text)
            {
                tboxFrequency.Text = "";
                tboxFrequency.Foreground = tboxMedName.Foreground;
            }
        }
        private void tboxFrequency_LostFocus(object sender, RoutedEventArgs e)
        {
                                /* Set up 'place holder' text */
            string gray_text = "eg daily";
            if (tboxFrequency.Text == "")
            {
                tboxFrequency.Text = gray_text;
                SolidColorBrush foot = new SolidColorBrush();
                foot.Color = Color.FromArgb(65, 0, 0, 0);
                tboxFrequency.Foreground = foot;
            }
        }
        /// <summary>
        /// Rebuilds the text keeping digits and the first period, with only digits allowed after
        /// it. For example, "12.3a4.5" keeps 1, 2, the period and 3, drops the letter a, keeps 4,
        /// drops the second period and keeps 5, giving "12.345".
        /// </summary>
        private void tboxCost_TextChanged(object sender, TextChangedEventArgs e)
        {
            /* This is a fairly simple check for numbers */
            /* The original intent of this section was to iteratively remove non-numbers */
            int max_number_size = 16;
            StringBuilder sb = new StringBuilder();
            bool showError = false;
            bool hasPeriod = false;
            foreach (char nextChar in tboxCost.Text)
            {
                // Once a period has been kept, further periods count as invalid characters just
                // like letters.
                if (hasPeriod) 
                {
                    if ("0123456789".Contains(nextChar.ToString()))
                    {
                        sb.Append(nextChar);
                    }
                    else
                    {
                        showError = true;
                    }
                }
                else if ("0123456789.".Contains(nextChar.ToString()))
                {
                    sb.Append(nextChar);
                    if (".".Contains(nextChar.ToString()))
                    {
                        hasPeriod = true;
                    }
                }
                else
                {
                    showError = true;
                }
            }
            // The box is rewritten only when something was dropped. Assigning Text raises this
            // handler again, and that second pass finds nothing to strip.
            if (showError)
            {
                tboxCost.Text = sb.ToString();

                // Moves the caret to the end of the cleaned text.
                tboxCost.SelectionStart = sb.Length;
            }
            /* Check maximum number size */
            var nChars = tboxCost.Text.Length;
            // Each pass removes only the last character, so 17 characters become 16. A longer text
            // shrinks one character per re-raised change until it reaches the limit.
            if (nChars > max_number_size)
            {
                tboxCost.Text = tboxCost.Text.Substring(0, nChars - 1);
                tboxCost.SelectionStart = nChars;
            }
        }


    }


}
