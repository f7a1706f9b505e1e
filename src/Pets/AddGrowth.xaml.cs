/*
 * Collects one growth record (date, weight, height, length, width, unit choices and notes) and
 * prepends it as a "growth" element under the root's "grows" element of an XML file in isolated
 * storage, then navigates back. OnNavigatedTo must run first: it stores the file name from the
 * query string and paints the page background for the current light or dark theme. The four
 * measurement TextChanged handlers share one filter that keeps digits and a single decimal point
 * and caps length, while the notes box is capped separately. LightDarkImageSource is a
 * self-contained helper that picks and caches a light or dark image from the phone's background
 * colour.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Xml.Linq;
using System.Windows.Navigation;
using System.IO;
using System.IO.IsolatedStorage;


namespace DogManager.Pets
{
    public partial class AddGrowth : PhoneApplicationPage
    {

        /// <summary>
        /// Isolated-storage file name from the "filename" query parameter; AppBarAddGrowth_Click
        /// opens it, so it stays null if the page is reached without that parameter.
        /// </summary>
        string sXMLFileName;
        string SELECTION_GUID;
        /// <summary>
        /// Written only as a side effect of reading PanoramaBackgroundImage; holds a light or dark
        /// arrow image name.
        /// </summary>
        string sArrowColor;

        public AddGrowth()
        {
            InitializeComponent();


        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // TryGetValue leaves the out field null when the key is absent, so a missing key
            // surfaces later when the file is opened, not here.
            this.NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            this.NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

            // Reading this property also sets sArrowColor, so the theme choice for both images is
            // made at this point.
            string backgroundpath = PanoramaBackgroundImage;
            Image mybackgroundfrombox = new Image();
            BitmapImage mybackgroundBitmap = new BitmapImage();
            mybackgroundBitmap.UriSource = new Uri(backgroundpath,UriKind.RelativeOrAbsolute);
            mybackgroundfrombox.Stretch = Stretch.UniformToFill;
            mybackgroundfrombox.Source = mybackgroundBitmap;
            // Only the bitmap reaches the page, through the mybackground brush; the UniformToFill
            // stretch is set on the separate Image object, not on that brush.
            mybackground.ImageSource = mybackgroundBitmap;
        }

        //----------------------------------------------------------------------------------------------------
        //                          Background Image Helpers
        //----------------------------------------------------------------------------------------------------
        public bool LightThemeEnabled
        {


            get
            {
                // The phone sets this resource to Visible under the light theme, so true means
                // light theme.
                return (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible;
            }
        }

        public string PanoramaBackgroundImage
        {
            get
            {
                bool ltEnabled = LightThemeEnabled;
                // Light theme picks back11.png and dark theme picks back8.png, both resolved from
                // the DogManager assembly's Images folder.
                string mybackgroundimage = ltEnabled ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                sArrowColor = ltEnabled ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return mybackgroundimage;
            }
        }

        //----------------------------------------------------------------------------------------------------
        //                          Background Image Helpers
        //----------------------------------------------------------------------------------------------------

        private void mydatechanged(object sender, DateTimeValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Chooses between LightImage and DarkImage by comparing the PhoneBackgroundColor resource
        /// with black, and builds the bitmap and brush lazily once; after the first read both stay
        /// fixed even if the theme changes.
        /// </summary>
        public class LightDarkImageSource
        {
            private BitmapImage bitmapImage;
            private ImageBrush imageBrush;

            public string LightImage { get; set; }
            public string DarkImage { get; set; }

            public string CurrentImage
            {
                get
                {
                    if (Application.Current == null)
                        throw new InvalidOperationException();
                    if (Application.Current.Resources == null)
                        throw new InvalidOperationException();

                    // Falls back to DarkImage when the resource is missing instead of throwing.
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                    {
                        // this usually happens in the designer, so we need to return something reasonable
                        return DarkImage;
                    }

                    Color color = (Color)Application.Current.Resources["PhoneBackgroundColor"];

                    // Only an exact match with Colors.Black counts as dark; any other background
                    // colour, including near-black, selects LightImage.
                    if (color == Colors.Black)
                        return DarkImage;
                    else
                        return LightImage;
                }
            }

            public ImageSource BitmapImage
            {
                get
                {
                    // The Uri is built as relative, so CurrentImage must return a relative path
                    // such as a component path.
                    if (bitmapImage == null)
                        bitmapImage = new BitmapImage(new Uri(CurrentImage, UriKind.Relative));
                    return bitmapImage;
                }
            }

            public ImageBrush ImageBrush
            {
                get
                {
                    // The brush wraps the cached bitmap, so both properties always refer to the
                    // same image instance.
                    if (imageBrush == null)
                        imageBrush = new ImageBrush() { ImageSource = BitmapImage };
                    return imageBrush;
                }
            }
        }

        private void datePicker1_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void AppBarAddGrowth_Click(object sender, EventArgs e)
        {

            string mydateGrowth;
            // The date is stored as the picker value's default ToString text, so its format
            // follows the current culture rather than a fixed pattern.
            mydateGrowth = dpGrowthDate.Value.ToString();

            string mygrowthvalue = tboxWeight.Text;
            // Each list picker must have a selected item, otherwise ToString on a null
            // SelectedItem throws before the weight check is reached.
            string mygrowthvalueunits = listPickerWeight.SelectedItem.ToString();
            string mygrowthHvalue = tboxHight.Text;
            string mygrowthHvalueunits = listPickerHeight.SelectedItem.ToString();
            string mygrowthLvalue = tboxLenth.Text;
            string mygrowthLvalueunits = listPickerLenth.SelectedItem.ToString();
            string mygrowthWvalue = tboxWidth.Text;
            string mygrowthWvalueunits = listPickerWidth.SelectedItem.ToString();
            string mygrowthnotes = textBoxNotes.Text;
         
            // Weight is the only required field; height, length, width and notes may be empty and
            // are then stored as empty elements.
            if (tboxWeight.Text == "")
            {
                string msg = "A new growth must have at least a weight";
                MessageBox.Show(msg, "Error", MessageBoxButton.OK); return;
            }
            else
            {
                Guid mygrowthguid = Guid.NewGuid();
                var growthguid = mygrowthguid.ToString();
                // Dropping the hyphens leaves the 32 hex digits of the GUID, which identify this
                // growth entry.
                growthguid = growthguid.Replace("-", "");

                IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
                XDocument xml = null;

                // OpenOrCreate does not supply content, so the file must already hold an XML
                // document whose root has a "grows" child; an empty new file makes Load throw and
                // a missing "grows" element makes AddFirst throw.
                var fileStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, isf);
                xml = XDocument.Load(fileStream);
                // Rewinding to offset 0 lets Save write the updated document over the old bytes in
                // the same stream instead of appending after them.
                fileStream.Position = 0;
                var writer = new StreamWriter(fileStream);

                // Find the elements
                XElement growsNode = xml.Root.Element("grows");
                // Child element names are the schema other pages read; AddFirst below places this
                // newest record ahead of earlier ones.
                XElement newGrowth = new XElement("growth", new XElement("grow_date", mydateGrowth),
                                                    new XElement("grow_weight", mygrowthvalue),
                                                    new XElement("grow_weightU", mygrowthvalueunits),
                                                    new XElement("grow_height", mygrowthHvalue),
                                                    new XElement("grow_heightU", mygrowthHvalueunits),
                                                    new XElement("grow_length", mygrowthLvalue),
                                                    new XElement("grow_lengthU", mygrowthLvalueunits),
                                                    new XElement("grow_width", mygrowthWvalue),
                                                    new XElement("grow_widthU", mygrowthWvalueunits),
                                                    new XElement("grow_notes", mygrowthnotes),
                                                    new XElement("grow_guid", growthguid));

                // Add a new element
                growsNode.AddFirst(newGrowth);

                // Saving and closing the stream must finish before navigating away, or the record
                // is not persisted.
                xml.Save(fileStream);
                fileStream.Close();

                // Returns to the calling page only on success; the empty-weight branch returns
                // early and keeps the user here.
                NavigationService.GoBack();
            }

        }

        /// <summary>
        /// Leaves without saving; anything typed on this page is discarded.
        /// </summary>
        private void ClickGoBack(object sender, EventArgs e)
        {

            NavigationService.GoBack();

        }

      

        /// <summary>
        /// Rebuilds the text keeping digits everywhere plus only the first '.', so "1a2.3.4"
        /// becomes "12.34" with changed set true. Text is rewritten only when a character was
        /// dropped, which avoids re-raising the event for valid input. Assigning Text raises
        /// TextChanged again, and the second pass finds nothing to strip.
        /// </summary>
        private void tboxWeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            var sb = new System.Text.StringBuilder();

            bool changed = false;
            bool decimalfoundone = false;

            foreach (char character in tboxWeight.Text)
            {
                if (decimalfoundone == true)
                {

                    if ("0123456789".Contains(character.ToString()))
                    {
                        sb.Append(character);
                    }
                    else
                    {
                        changed = true;
                    }
                }
                else
                {

                    if ("0123456789.".Contains(character.ToString()))
                    {
                        sb.Append(character);
                        if (".".Contains(character.ToString()))
                        {
                            decimalfoundone = true;
                        }
                    }
                    else
                    {
                        changed = true;
                    }
                }

            }
            if (changed)
            {
                tboxWeight.Text = sb.ToString();
                // Moves the caret to the end, since replacing Text would otherwise reset its
                // position.
                tboxWeight.SelectionStart = sb.Length;
            }

            int length = tboxWeight.Text.Length;
            // Beyond six characters the last one is cut; because the assignment re-raises the
            // event, a pasted "123456789" is trimmed one character per pass down to "123456".
            if (length > 6)
            {
                tboxWeight.Text = tboxWeight.Text.Substring(0, length - 1);
                tboxWeight.SelectionStart = length;
            }
        }

        /// <summary>
        /// Same filter as tboxWeight_TextChanged applied to the length box: digits, one decimal
        /// point, at most six characters.
        /// </summary>
        private void tboxLenth_TextChanged(object sender, TextChangedEventArgs e)
        {
            var sb = new System.Text.StringBuilder();

            bool changed = false;
            bool decimalfoundone = false;

            foreach (char character in tboxLenth.Text)
            {
                if (decimalfoundone == true)
                {

                    if ("0123456789".Contains(character.ToString()))
                    {
                        sb.Append(character);
                    }
                    else
                    {
                        changed = true;
                    }
                }
                else
                {

                    if ("0123456789.".Contains(character.ToString()))
                    {
                        sb.Append(character);
                        if (".".Contains(character.ToString()))
                        {
                            decimalfoundone = true;
                        }
                    }
                    else
                    {
                        changed = true;
                    }
                }

            }
            if (changed)
            {
                tboxLenth.Text = sb.ToString();
                tboxLenth.SelectionStart = sb.Length;
            }

            int length = tboxLenth.Text.Length;
            // Trims one trailing character per event, so longer pasted input shrinks to six
            // characters over repeated passes.
            if (length > 6)
            {
                tboxLenth.Text = tboxLenth.Text.Substring(0, length - 1);
                tboxLenth.SelectionStart = length;
            }

        }
        /// <summary>
        /// Same digit and single-decimal filter with a six-character cap, applied to the width box.
        /// </summary>
        private void tboxWidth_TextChanged(object sender, TextChangedEventArgs e)
        {
            var sb = new System.Text.StringBuilder();

            bool changed = false;
            bool decimalfoundone = false;

            foreach (char character in tboxWidth.Text)
            {
                if (decimalfoundone == true)
                {

                    if ("0123456789".Contains(character.ToString()))
                    {
                        sb.Append(character);
                    }
                    else
                    {
                        changed = true;
                    }
                }
                else
                {

                    if ("0123456789.".Contains(character.ToString()))
                    {
                        sb.Append(character);
                        if (".".Contains(character.ToString()))
                        {
                            decimalfoundone = true;
                        }
                    }
                    else
                    {
                        changed = true;
                    }
                }

            }
            if (changed)
            {
                tboxWidth.Text = sb.ToString();
                tboxWidth.SelectionStart = sb.Length;
            }

            int length = tboxWidth.Text.Length;
            // As with the other measurement boxes, only the last character is removed per event,
            // relying on the re-raised event to finish trimming.
            if (length > 6)
            {
                tboxWidth.Text = tboxWidth.Text.Substring(0, length - 1);
                tboxWidth.SelectionStart = length;
            }

        }
        /// <summary>
        /// Same digit and single-decimal filter with a six-character cap, applied to the height
        /// box.
        /// </summary>
        private void tboxHight_TextChanged(object sender, TextChangedEventArgs e)
        {
            var sb = new System.Text.StringBuilder();

            bool changed = false;
            bool decimalfoundone = false;

            foreach (char character in tboxHight.Text)
            {
                if (decimalfoundone == true)
                {

                    if ("0123456789".Contains(character.ToString()))
                    {
                        sb.Append(character);
                    }
                    else
                    {
                        changed = true;
                    }
                }
                else
                {

                    if ("0123456789.".Contains(character.ToString()))
                    {
                        sb.Append(character);
                        if (".".Contains(character.ToString()))
                        {
                            decimalfoundone = true;
                        }
                    }
                    else
                    {
                        changed = true;
                    }
                }

            }
            if (changed)
            {
                tboxHight.Text = sb.ToString();
                tboxHight.SelectionStart = sb.Length;
            }

            int length = tboxHight.Text.Length;
            // Six characters allow values such as "123.45" or "1234.5"; anything longer is cut
            // from the end.
            if (length > 6)
            {
                tboxHight.Text = tboxHight.Text.Substring(0, length - 1);
                tboxHight.SelectionStart = length;
            }

        }
        /// <summary>
        /// Caps notes at 250 characters without filtering content; a paste of 260 characters is cut
        /// one character per re-raised event until 250 remain.
        /// </summary>
        private void textBoxNotes_TextChanged(object sender, TextChangedEventArgs e)
        {
            int length = textBoxNotes.Text.Length;
            if (length > 0)
            {
                if (length > 250)
                {
                    
                    textBoxNotes.Text = textBoxNotes.Text.Substring(0, length - 1);
                    // Places the caret at the old length, which is at or just past the end of the
                    // shortened text.
                    textBoxNotes.SelectionStart = length;

                }
            }
        }

  

      
    }

}
