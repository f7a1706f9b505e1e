/*
 * Adds one vet contact to an XML file in isolated storage, from a Windows Phone page.
 * OnNavigatedTo takes the file name and a guid from the query string and sets a background that
 * matches the theme. The add handler requires a name and builds a vet element with a hyphen-free
 * GUID. It inserts the element first under the root's vets element, creating that element when it
 * is missing, saves through the same stream and navigates back.
 */
using System;
using System.Linq;
using System.Xml.Linq;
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
using System.Windows.Threading;
using System.Windows.Media.Imaging;

//script to add a new vet

namespace DogManager.Pets
{
    public partial class AddVets : PhoneApplicationPage
    {
        /// <summary>
        /// Set from the "filename" query parameter; AppBarAddVet_Click opens this isolated storage
        /// file for reading and rewriting.
        /// </summary>
        private string sXMLFileName;
        private string SELECTION_GUID;
        private string sArrowColor;

        public AddVets()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

     
            // A missing parameter leaves the field null, and the add handler uses sXMLFileName
            // without checking it.
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

            //load the background image
            String s = PanoramaBackgroundImage;
            Image myImage = new Image();
            // The theme path becomes a relative URI for the mybackground brush; reading
            // PanoramaBackgroundImage also sets sArrowColor.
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
                return (Visibility)App.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible;
            }
        }

        public string PanoramaBackgroundImage
        {
            get
            {
                bool LightTheme = LightThemeEnabled;
                string LightThemeImage = LightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                // Picks the arrow image for the current theme; only the background path is
                // returned.
                sArrowColor = LightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return LightThemeImage;


            }
        }

        // used to deal with the items of an image that will a different depending on the color theme.
        #region NewImageBrushTheme
        public class LightDarkImageSource
        {
            /// <summary>
            /// The bitmap and brush are created on first access and cached, so the theme is read
            /// once per instance.
            /// </summary>
            private BitmapImage bitmapImage;
            private ImageBrush imageBrush;

            public string LightImage { get; set; }
            public string DarkImage { get; set; }
            public string CurrentImage
            {
                get
                {
                    // Throws without an application or resource dictionary. A missing
                    // PhoneBackgroundColor or opaque black gives DarkImage; any other colour gives
                    // LightImage.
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
                        // Reuses the cached bitmap, so the brush and BitmapImage share one image.
                        imageBrush = new ImageBrush { ImageSource = this.BitmapImage };
                    }
                    return imageBrush;
                }
            }
        }
        #endregion

        private void AppBarAddVet_Click(object sender, EventArgs e)
        {
            // Every field is read before the name check; fax, email, website, clinic and notes may
            // be saved empty.
            var name = tboxVetName.Text;
            var number = tboxVetNumber.Text;
            var fax = tboxVetFax.Text;
            var email = tboxVetEmail.Text;
            var website = tboxVetWebSite.Text;
            var clinic = tboxVetClinic.Text;
            var notes = textBoxNotes.Text;

            string sMessage;

            if (tboxVetName.Text == "")
            {
                //alert
                sMessage = "A new vet must have at least a name";
                MessageBox.Show(sMessage, "Error",
                                          MessageBoxButton.OK);
                return;
            }

            // The hyphen-free GUID, 32 hex characters, is stored in vet_guid to identify the new
            // record.
            string myGUID = Guid.NewGuid().ToString();
            myGUID = myGUID.Replace("-", "");

            IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument myDoc;

            myDoc = null;

            // FileMode.Open needs an existing file; loading and saving share this stream.
            IsolatedStorageFileStream mySourceXmlFile = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, myIsolatedStorage);
            myDoc = XDocument.Load(mySourceXmlFile);
            // Rewinds so that the save writes from the start of the file.
            mySourceXmlFile.Position = 0;
            StreamWriter writer = new StreamWriter(mySourceXmlFile);


            //get the new parent element
            XElement vetsElement = myDoc.Root.Element("vets");

            //build document to load into new node
            XElement newNode = new XElement("vet",
               new XElement("vet_name", name),
                   new XElement("vet_number", number),
                      new XElement("vet_fax", fax),
                     new XElement("vet_email", email),
                     new XElement("vet_website", website),
                    new XElement("vet_clinic", clinic),
                   new XElement("vet_notes", notes),
                    new XElement("vet_guid", myGUID)
            );

            //add the new node
            try
            {
                // When the root has no vets element, vetsElement is null and this call throws. The
                // catch then appends an empty vets element to the root and inserts the record
                // there, so the first vet can be added to a file without that section.
                vetsElement.AddFirst(newNode);

            }
            catch
            {
                //no records so create first parent stub
                XElement vetsNode = new XElement("vets");
                XElement root = myDoc.Root;
                root.Add(vetsNode);

                //get the new parent element
                vetsElement = myDoc.Root.Element("vets");
                //and again add the node
                vetsElement.AddFirst(newNode);

            }


            // Writes the updated document through the rewound stream and closes it before leaving
            // the page.
            myDoc.Save(mySourceXmlFile);
            mySourceXmlFile.Close();

            NavigationService.GoBack();

        }



    }
}
