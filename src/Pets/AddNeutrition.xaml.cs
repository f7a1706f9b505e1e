using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using System.Xml.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using System.Windows.Media.Imaging;

namespace DogManager.Pets
{
    public partial class AddNeutrition : PhoneApplicationPage
    {
        private string sXMLFileName;
        private string SELECTION_GUID;
        // show light or dark arrow for accordian panes
        string sArrowColor;

        public AddNeutrition()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Both keys are optional. A missing key leaves the field null, and a null file name
            // makes the stream constructor in the add handler fail.
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

             //Set the background according to the Color
            string sImageUri = PanoramaBackgroundImage;

            // skyImage is never placed in the tree; the background comes only from the brush set
            // below.
            Image skyImage = new Image();

            BitmapImage skyImageBitmap = new BitmapImage();
            skyImageBitmap.UriSource = new Uri(sImageUri, UriKind.RelativeOrAbsolute);
            skyImage.Stretch = Stretch.UniformToFill;
            skyImage.Source = skyImageBitmap;
            mybackground.ImageSource = skyImageBitmap;
        }

        public bool LightThemeEnabled
       {
            // The theme is detected from the PhoneLightThemeVisibility resource, which is Visible
            // only under the light theme.
            get { return (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible ? true : false; }
        }

        // This method returns a string URI for the background image
        // based on the current theme
        public string PanoramaBackgroundImage
        {
            // Reading this property also sets sArrowColor as a side effect, so the arrow image
            // follows the theme in effect when the page is navigated to.
            get
            {
                bool light = LightThemeEnabled;
                if (light == true)
                    sArrowColor = "arrow_right_light_noborder.png";
                else
                    sArrowColor = "arrow_right_dark_noborder.png";

                return light
                    ? "/DogManager;component/Images/back11.png"
                    : "/DogManager;component/Images/back8.png";
            }
        }

        //
        // Click Add Neutrition
        //
        private void AppBarAddNeutrition_Click(object sender, EventArgs e)
        {
            string sDate, sType, sCost, sNotes;

            //Get All NOTRITION Data
            sDate = dpNeutritionDate.Value.ToString();
            sType = tboxNeutritionType.Text;
            sCost = tboxNeutritionCost.Text;
            sNotes = textBoxNotes.Text;

            // are required fields filled?
            if (tboxNeutritionType.Text == "")
            {
                string sMessage = "A new neutrition must have at least a name";
                MessageBox.Show(sMessage, "Error", MessageBoxButton.OK);
                return;
            }

            // neutrition GUID
            string sNeutritionGUID = System.Guid.NewGuid().ToString();
            // Removes the dashes, so the stored id is 32 hex characters.
            sNeutritionGUID = sNeutritionGUID.Replace("-", "");

            //
            // UPDATE XML FILE
            //

            IsolatedStorageFile dataFile = IsolatedStorageFile.GetUserStoreForApplication();

                // The file is opened with OpenOrCreate, so a missing file is created empty and
                // XDocument.Load then throws on it; nothing here catches that, and the stream is
                // left open on any exception before Close.
                XDocument xdoc = null;
                IsolatedStorageFileStream fileStream = null;

                // LOAD
                fileStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, dataFile);
                xdoc = XDocument.Load(fileStream);
                // Load has moved the stream to the end; rewinding makes Save overwrite the file
                // from the start instead of appending a second document after the first. If the
                // new XML is shorter than the old, bytes past its end stay in the file.
                fileStream.Position = 0; // ver important o no escribe los cambios y crea un file vacio (ºoº)

                // SAVE
                StreamWriter writer = new StreamWriter(fileStream);
                // neutrients node
                XElement nodeNeutritions = xdoc.Root.Element("neutrients");

                // meal entry
                XElement mealItem = new XElement("meal",
                                            new XElement("neutri_date", sDate),
                                            new XElement("neutri_type", sType),
                                            new XElement("neutri_cost", sCost),
                                            new XElement("neutri_guid", sNeutritionGUID),
                                            new XElement("neutri_notes", sNotes));
                // if it exists, add the meal first, else create the node
                try
                {
                    // When the root has no "neutrients" element, nodeNeutritions is null and this
                    // throws NullReferenceException; the catch then creates the node under the
                    // root and adds the meal there.
                    nodeNeutritions.AddFirst(mealItem);
                }
                catch
                {
                    XElement newNodeNeutritions = new XElement("neutrients");
                    XElement root = xdoc.Root;
                    root.Add(newNodeNeutritions);
                    nodeNeutritions = xdoc.Root.Element("neutrients");
                    nodeNeutritions.AddFirst(mealItem);
                }
                // GUARDO
                xdoc.Save(fileStream);
                fileStream.Close();

                // refreso pantalla
                this.NavigationService.GoBack();
        }

        /// <summary>
        /// Filters the cost box so it holds only digits with at most one decimal point, and keeps
        /// the caret at the end after a rewrite.
        /// </summary>
        private void tboxNeutritionCost_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool bErase = false;
            bool bDecimalFound = false;
            foreach (char ch in tboxNeutritionCost.Text)
            {
                // After the first '.', only digits are kept, so a second '.' is dropped: "1.2.3"
                // becomes "1.23".
                if (bDecimalFound == true)
                {
                    if ("0123456789".Contains(ch.ToString()))
                        sb.Append(ch);
                    else
                        bErase = true;
                }
                else
                {
                    // Digits are kept, and so is the first '.'. An empty string or a lone "."
                    // passes, so the stored cost is not always a parseable number.
                    if ("0123456789.".Contains(ch.ToString()))
                    {
                        sb.Append(ch);
                        if (".".Contains(ch.ToString()))
                            bDecimalFound = true;
                    }
                    else
                        bErase = true;
                }
            }

            // Text is rewritten only when a character was dropped. Setting Text raises TextChanged
            // again, and that second pass finds nothing to drop, so the handler does not loop.
            if (bErase)
            {
                tboxNeutritionCost.Text = sb.ToString();
                tboxNeutritionCost.SelectionStart = sb.Length;
            }

            int stringLength = tboxNeutritionCost.Text.Length;

            // Keeps the field at 16 characters by removing the last one, which assumes input grows
            // one character at a time; a longer paste loses only one character per event, and the
            // rewrite raises TextChanged again until the length is 16.
            if (stringLength > 16)
            {
                tboxNeutritionCost.Text = tboxNeutritionCost.Text.Substring(0, stringLength - 1);
                tboxNeutritionCost.SelectionStart = stringLength;
            }
        }

        /// <summary>
        /// A class to represent light and dark versions of a single background
        /// </summary>
        public class LightDarkImageSource
        {
            // an embedded ImageBrush
            private ImageBrush imageBrush;
            // an embedded BitmapImage
            private BitmapImage bitmapImage;

            public string LightImage { get; set; }
            public string DarkImage { get; set; }

            /// <summary>
            /// Provides the URI of the appropriate image to display based on 
            /// the current theme
            /// </summary>
            public string CurrentImage
            {
                get
                {
                    // get the current theme background color
                    if (Application.Current == null)
                        throw new InvalidOperationException();
                    if (Application.Current.Resources == null)
                        throw new InvalidOperationException();
                    // Without a theme colour resource the dark image is used. Any background other
                    // than opaque black counts as light.
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                        // no theme color, just return dark
                        return DarkImage;
                    System.Windows.Media.Color themeColor = (System.Windows.Media.Color)Application.Current.Resources["PhoneBackgroundColor"];
                    if (themeColor == System.Windows.Media.Color.FromArgb(255, 0, 0, 0))
                        // this is the dark theme, return Dark
                        return DarkImage;

                    // this is the light theme, return Light
                    return LightImage;
                }
            }

            /// <summary>
            /// Display a bitmap based on the current theme
            /// </summary>
            public ImageSource BitmapImage
            {
                // The bitmap is built once from the theme at first access and cached, so a later
                // theme change is not picked up.
                get
                {
                    // no BitmapImage created for this background image
                    if (this.bitmapImage == null)
                    {
                        // create the bitmap image and cache it
                        this.bitmapImage =
                            new System.Windows.Media.Imaging.BitmapImage(
                                new Uri(this.CurrentImage, UriKind.Relative));
                    }
                    // return the BitmapImage which is bound to the image
                    return this.bitmapImage;
                }
            }

            /// <summary>
            /// Display an image brush of the current theme
            /// </summary>
            public ImageBrush ImageBrush
            {
                get
                {
                    // check for existing image brush
                    if (this.imageBrush == null)
                    {
                        // create a new image brush for this image and cache it
                        this.imageBrush = new ImageBrush
                        {
                            ImageSource = this.BitmapImage
                        };
                    }
                    // return the image brush for databinding
                    return this.imageBrush;
                }
            }

        }

    }
}
