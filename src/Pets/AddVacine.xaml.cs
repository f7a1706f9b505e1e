/*
 * Adds a vaccination record for a pet to an XML file in isolated storage. On navigation the page
 * reads a file name and a guid from the query string and paints a background that matches the
 * phone theme. The app bar handler then checks the name, builds a vaccine element with a fresh id,
 * inserts it first under the root's vaccines element, saves over the same stream and returns to
 * the previous page. The cost box is filtered on every change to digits with at most one decimal
 * point and at most 16 characters. A nested class picks and caches a light or dark image, and a
 * plain class holds vaccine fields as strings.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace DogManager.Pets
{
    public partial class AddVacine : PhoneApplicationPage
    {
        /// <summary>
        /// Chooses between two image paths by the phone's background colour, then lazily builds a
        /// bitmap and a brush from the chosen path.
        /// </summary>
        public class LightDarkImageSource
        {
            public string LightImage { get; set; }
            public string DarkImage { get; set; }

            /// <summary>
            /// A missing PhoneBackgroundColor resource gives DarkImage, and so does an opaque black
            /// background. Any other colour, such as white, gives LightImage. A missing application
            /// or resource dictionary throws InvalidOperationException instead.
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

                    if ((Color)Application.Current.Resources["PhoneBackgroundColor"] == Color.FromArgb(255, 0, 0, 0))
                    {
                        return DarkImage;
                    }

                    return LightImage;
                }
            }

            /// <summary>
            /// Built once from whatever path CurrentImage gives on first read. A later theme change
            /// does not replace the cached bitmap, and the brush below wraps this same bitmap.
            /// </summary>
            private BitmapImage bitmapImage;
            public ImageSource BitmapImage
            {
                get
                {
                    if (bitmapImage == null)
                    {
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
                        imageBrush = new ImageBrush
                        {
                            ImageSource = BitmapImage
                        };
                    }

                    return imageBrush;
                }
            }
        }

        /// <summary>
        /// Holds one vaccination's values, all as strings, matching the vac_ child elements that
        /// the add handler writes.
        /// </summary>
        public class Vaccine
        {
            private string _vacName;
            public string VacName { get { return _vacName; } set { _vacName = value; } }
            private string _vacID;
            public string VacID { get { return _vacID; } set { _vacID = value; } }
            private string _vacDate;
            public string VacDate { get { return _vacDate; } set { _vacDate = value; } }
            private string _vacDr;
            public string VacDr { get { return _vacDr; } set { _vacDr = value; } }
            private string _vacLocation;
            public string VacLocation { get { return _vacLocation; } set { _vacLocation = value; } }
            private string _vacCost;
            public string VacCost { get { return _vacCost; } set { _vacCost = value; } }
            private string _vacNotes;
            public string VacNotes { get { return _vacNotes; } set { _vacNotes = value; } }
            private string _vacGuid;
            public string VacGuid { get { return _vacGuid; } set { _vacGuid = value; } }




        }

        /// <summary>
        /// Name of the pet's XML file in isolated storage, read from the "filename" query
        /// parameter. It is null when that parameter is absent, because TryGetValue sets its out
        /// value to the default.
        /// </summary>
        private string sXMLFileName;
        private string SELECTION_GUID;
        public AddVacine()
        {
            InitializeComponent();
        }

         /// <summary>
         /// The query values are read here, before the user can press the add button, so
         /// sXMLFileName is already set when the record is saved.
         /// </summary>
         protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);


            // Picks back11 for the light theme or back8 for the dark theme and paints it into the
            // mybackground brush.
            string sImageURI = this.PanoramaBackgroundImage;

            System.Windows.Controls.Image testImage = new System.Windows.Controls.Image();
            BitmapImage myBitMapImage = new BitmapImage();
            myBitMapImage.UriSource = new Uri(sImageURI, UriKind.RelativeOrAbsolute);
            testImage.Stretch = System.Windows.Media.Stretch.UniformToFill;
            testImage.Source = myBitMapImage;
            this.mybackground.ImageSource = myBitMapImage;
        }
        /// <summary>
        /// The platform sets PhoneLightThemeVisibility to Visible only under the light theme, so
        /// this is true only then.
        /// </summary>
        public bool LightThemeEnabled
        {
            get
            {
                Visibility visibility =
             (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"];
                if (visibility == Visibility.Visible)
                    return true;

                else
                    return false;
            }
        }
        private string sArrowColor;
        /// <summary>
        /// Besides returning the background path, this getter sets sArrowColor to the matching
        /// light or dark arrow file name, so every read also updates that field.
        /// </summary>
        public string PanoramaBackgroundImage
        {
            get
            {
                bool bLight = this.LightThemeEnabled;
                string sImage;
                if (bLight == true)
                    sImage = "/DogManager;component/Images/back11.png";
                else
                    sImage = "/DogManager;component/Images/back8.png";

                if (bLight == true)
                    sArrowColor = "arrow_right_light_noborder.png";
                else
                    sArrowColor = "arrow_right_dark_noborder.png";

                return sImage;
            }
        }
        private void mydatechanged(object sender, Microsoft.Phone.Controls.DateTimeValueChangedEventArgs e)
        {

        }

        private void datePicker1_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void AppBarAddVaccine_Click(object sender, EventArgs e)
        {

            // All inputs are read before the check; only the name is required, and the other
            // fields may be saved as empty strings.
            string sName = tboxVaccineName.Text;
            string sID = tboxVaccineID.Text;
            string sDate = dpVaccineDate.Value.ToString();
            string sDr = tboxDrName.Text;
            string sLoc = tboxAnimalHos.Text;
            string sCost = tboxVacCost.Text;
            string sNotes = textBoxNotes.Text;
            if (tboxVaccineName.Text =="")
            {
                string strMessage2;
                strMessage2 = "A new vaccine must have at least a name";
                MessageBox.Show(strMessage2, "Error", MessageBoxButton.OK);
                return;
            }
          // A new Guid with its hyphens removed gives a 32-character hex id, which is stored in
          // vac_guid.
          Guid gg = Guid.NewGuid();
          string sGuid = gg.ToString();
          sGuid = sGuid.Replace("-", "");

          IsolatedStorageFile petStore;
          XDocument xDoc = null;


          petStore = IsolatedStorageFile.GetUserStoreForApplication();
         
          // OpenOrCreate with ReadWrite lets one stream be loaded and then overwritten. The file
          // must already hold XML whose root has a vaccines child, because Load needs a root
          // element and Element returns null when no such child exists.
          IsolatedStorageFileStream oStream = new IsolatedStorageFileStream(this.sXMLFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, petStore);
          xDoc = XDocument.Load(oStream);
          // Rewinding to the start makes Save write the updated document over the old bytes rather
          // than after them.
          oStream.Position = 0;
          StreamWriter oWriter = new StreamWriter(oStream);
          XElement xEleSection = xDoc.Root.Element("vaccines");
          XElement xElement =
              new XElement("vaccine",
                  new XElement("vac_name", sName),
                  new XElement("vac_id", sID),
                  new XElement("vac_date", sDate),
                  new XElement("vac_dr", sDr),
                  new XElement("vac_location", sLoc),
                  new XElement("vac_cost", sCost),
                  new XElement("vac_notes", sNotes),
                  new XElement("vac_guid", sGuid));


          // AddFirst places the newest vaccine at the top of the vaccines list.
          xEleSection.AddFirst(xElement);
          xDoc.Save(oStream);
          // Closing releases the file before the page navigates away.
          oStream.Close();
          this.NavigationService.GoBack();
        }

        private void ClickGoBack(object sender, EventArgs e)
        {
            this.NavigationService.GoBack();
        }

        /// <summary>
        /// Keeps digits and the first '.', and drops every other character; for example "12.3.4a"
        /// becomes "12.34". The text is rewritten only when something was dropped. That assignment
        /// raises TextChanged again, but the second pass finds nothing to erase, so it stops there.
        /// The caret is moved to the end.
        /// </summary>
        private void tboxVacCost_TextChanged(object sender, TextChangedEventArgs e)
        {

            StringBuilder value = new StringBuilder();

            bool bErase = false;
            bool hasDecimal = false;
            foreach (char c in tboxVacCost.Text)
            {
                if (hasDecimal == true)
                {
                    if ("0123456789".Contains(c.ToString()))
                    {
                        value.Append(c);
                    }
                    else
                        bErase = true;
                }
                else
                {
                    if ("0123456789.".Contains(c.ToString()))
                    {
                        value.Append(c);
                        if (".".Contains(c.ToString()))
                            hasDecimal = true;    
                    }
                    else
                        bErase = true;
                }

               
            }

            if (bErase)
            {
                this.tboxVacCost.Text = value.ToString();
                this.tboxVacCost.SelectionStart = value.Length;
            }

            int i; 

            i = tboxVacCost.Text.Length;

            // When the text is over 16 characters, the last character is removed. Assigning Text
            // raises TextChanged again, so an 18-character paste shrinks by one character per pass
            // until it fits.
            if (i > 16)
            {
                tboxVacCost.Text = tboxVacCost.Text.Substring(0, i-1);
                tboxVacCost.SelectionStart = i;
            }
        }
    }
}
