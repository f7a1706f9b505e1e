/*
 * Lets the user edit one vet entry stored in an XML file in isolated storage. The file and the
 * entry are chosen by the "filename" and "guid" values in the navigation query string. On arrival
 * the page picks a theme-dependent background and fills its seven text boxes. It fills them from a
 * snapshot held in settings when var1 is "T", and otherwise from the vet element whose vet_guid
 * matches. Whenever a field loses focus, all boxes are copied into that snapshot. Saving writes
 * the boxes into the matching element, rewrites the file, clears the snapshot and navigates back,
 * while the back key clears the snapshot without writing.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.ComponentModel;
using Microsoft.Phone.Shell;
using DogManager.Classes;


namespace DogManager.Pets
{
    public partial class EditVets : PhoneApplicationPage
    {
        /// <summary>
        /// Chooses a light or dark image path from the phone theme and exposes it as a bitmap and a
        /// brush, each built on first read and then cached, so later theme changes do not alter
        /// them.
        /// </summary>
        public class LightDarkImageSource
        {
            private BitmapImage bitmapImage;
            private ImageBrush imageBrush;

            public string LightImage { get; set; }

            public string DarkImage { get; set; }

            /// <summary>
            /// Returns DarkImage when the PhoneBackgroundColor resource is absent or is opaque
            /// black (255, 0, 0, 0), and LightImage for any other colour, such as a white
            /// background; it throws when there is no application or no resource dictionary.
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
                    if (backgroundColor == Color.FromArgb(255, 0, 0, 0))
                    {
                        return DarkImage;
                    }
                    return LightImage;
                }
            }

            public ImageSource BitmapImage
            {
                get
                {
                    if (null == bitmapImage)
                    {
                        // CurrentImage is read only here, once, and is treated as a relative URI.
                        bitmapImage = new BitmapImage(new Uri(CurrentImage, UriKind.Relative));
                    }
                    return bitmapImage;
                }
            }

            public ImageBrush ImageBrush
            {
                get
                {
                    if (null == imageBrush)
                    {
                        // The brush wraps the cached bitmap, so reading ImageBrush first also
                        // fixes which image BitmapImage returns.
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
        /// Filled from the query string in OnNavigatedTo and left null if the key is missing; every
        /// file access and vet lookup below depends on these two values.
        /// </summary>
        private String sXMLFileName;
        private String SELECTION_GUID;
        /// <summary>
        /// Set as a side effect of reading PanoramaBackgroundImage.
        /// </summary>
        private String sArrowColor;
        /// <summary>
        /// Holds the field snapshot: var1 is the flag ("T" while a snapshot is held, "F" otherwise)
        /// and var2 to var8 hold the seven box values in the order PopulatePage restores them.
        /// </summary>
        DogManager.Classes.AppSettings settings = new DogManager.Classes.AppSettings();

        public EditVets()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.NavigationContext.QueryString.TryGetValue("filename", out this.sXMLFileName);
            base.NavigationContext.QueryString.TryGetValue("guid", out this.SELECTION_GUID);

            // Reading this property also sets sArrowColor to the matching arrow file.
            string uri = this.PanoramaBackgroundImage;
            Image image = new System.Windows.Controls.Image();
            BitmapImage bi = new BitmapImage();
            bi.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
            image.Stretch = System.Windows.Media.Stretch.UniformToFill;
            image.Source = bi;
            // Only the bitmap is used, as the source of the mybackground brush.
            this.mybackground.ImageSource = bi;

            // Runs after the query values are read, because PopulatePage needs both the file name
            // and the guid.
            PopulatePage();

        }

        /// <summary>
        /// Leaves without writing the file: it sets var1 to "F" and blanks var2 to var11 so the
        /// next PopulatePage rereads the XML, then navigates back itself.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            //return back without saving 
            base.OnBackKeyPress(e);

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
            settings.var11 = "";


            // Cancelling stops the default back action so that only the explicit GoBack below
            // navigates.
            e.Cancel = true;
            NavigationService.GoBack();
        }

        public bool LightThemeEnabled
        {
            get
            {
                // True when the PhoneLightThemeVisibility resource equals Visibility.Visible,
                // meaning the light theme is active.
                return Application.Current.Resources["PhoneLightThemeVisibility"]
                    .Equals(System.Windows.Visibility.Visible);
            }
        }

        public string PanoramaBackgroundImage
        {
            get
            {
                // The light theme gives back11.png with the light arrow, and the dark theme gives
                // back8.png with the dark arrow.
                if (this.LightThemeEnabled)
                {
                    this.sArrowColor = "arrow_right_light_noborder.png";
                    return "/DogManager;component/Images/back11.png";
                }

                this.sArrowColor = "arrow_right_dark_noborder.png";
                return "/DogManager;component/Images/back8.png";
            }
        }

        /// <summary>
        /// Fills the boxes either from the settings snapshot or from the XML file, and the snapshot
        /// takes precedence.
        /// </summary>
        private void PopulatePage()
        {
            //if coming from another page set the fields accordingly
            if (settings.var1 == "T")
            {
                // Snapshot path: it restores the boxes and returns before the file is opened.
                tboxVetName.Text = settings.var2;
                tboxVetNumber.Text = settings.var3;
                tboxVetFax.Text = settings.var4;
                tboxVetEmail.Text = settings.var5;
                tboxVetWebSite.Text = settings.var6;
                tboxVetClinic.Text = settings.var7;
                textBoxNotes.Text = settings.var8;

                // Clearing var1 to var8 means the snapshot is used once, so a later visit reads
                // the file unless a field loses focus again.
                settings.var1 = "F";
                settings.var2 = "";
                settings.var3 = "";
                settings.var4 = "";
                settings.var5 = "";
                settings.var6 = "";
                settings.var7 = "";
                settings.var8 = "";

                return;
            }

            //variables for IsolatedStorage  
            IsolatedStorageFile pages = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument petXml = null;

            //handle for our IsolatedStorage
            IsolatedStorageFileStream vetFile = new IsolatedStorageFileStream(sXMLFileName,
                System.IO.FileMode.Open,
                System.IO.FileAccess.ReadWrite,
                pages);

            //load the XML using LINQ to XML (could use XmlReader but this is easier!)
            petXml = XDocument.Load(vetFile);

            // Each box repeats the same lookup: the first vet under pet/vets whose vet_guid text
            // equals SELECTION_GUID, then the text of one child element. If no vet matches,
            // FirstOrDefault yields null and the member access throws; a missing child element
            // also throws.
            tboxVetName.Text = petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
            (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_name").Value;

            tboxVetNumber.Text = petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
            (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_number").Value;

            tboxVetFax.Text = petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
            (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_fax").Value;

            tboxVetEmail.Text = petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
            (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_email").Value;

            tboxVetWebSite.Text = petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
            (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_website").Value;

            tboxVetClinic.Text = petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
            (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_clinic").Value;

            textBoxNotes.Text = petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
            (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_notes").Value;


            //close the IsolatedStorage handles
            vetFile.Close();
            // The stream is closed only after all seven reads; the values are already in the text
            // boxes.
            vetFile.Dispose();
            pages.Dispose();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;
        }

       
         /// <summary>
         /// Writes the seven boxes back into the matching vet element and persists the whole
         /// document. It then clears the snapshot and returns to the previous page.
         /// </summary>
         private void AppBarSaveVet_Click(object sender, EventArgs e) 
           {  
             //save this vet to XML file  
             IsolatedStorageFile pages = IsolatedStorageFile.GetUserStoreForApplication();  
             XDocument petXml = null;

             IsolatedStorageFileStream vetFile = new IsolatedStorageFileStream(sXMLFileName,
             System.IO.FileMode.Open,
             System.IO.FileAccess.ReadWrite,
             pages); 
             petXml = XDocument.Load(vetFile);  

             // Each assignment replaces the text of one child of the matching vet, using the same
             // seven element names PopulatePage reads; the same null rule applies if no vet_guid
             // matches.
             petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
             (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_name").Value = tboxVetName.Text;

             petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
             (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_number").Value = tboxVetNumber.Text;

             petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
             (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_fax").Value = tboxVetFax.Text;

             petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
             (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_email").Value = tboxVetEmail.Text;

             petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
             (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_website").Value = tboxVetWebSite.Text;

             petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
             (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_clinic").Value = tboxVetClinic.Text;

             petXml.Descendants("pet").Descendants("vets").Descendants("vet").Where
             (x => (string)x.Element("vet_guid").Value == this.SELECTION_GUID).FirstOrDefault().Element("vet_notes").Value = textBoxNotes.Text;
 

             //save it to IsolatedStorage  
             petXml.Save(vetFile);

             vetFile.Close();  
             vetFile.Dispose();  

             // Deleting and recreating the file makes its final content exactly the document
             // written by the Save that follows.
             pages.DeleteFile(sXMLFileName);

             IsolatedStorageFileStream temp_vetFile = new IsolatedStorageFileStream(sXMLFileName,
             System.IO.FileMode.OpenOrCreate,
             System.IO.FileAccess.ReadWrite,
             pages);

             petXml.Save(temp_vetFile);  

             temp_vetFile.Close();  

             // The store is disposed only after the recreated file has been written and closed.
             pages.Dispose();


             // Clearing the flag makes a later visit read the freshly saved XML rather than an
             // older snapshot.
             settings.var1 = "F";
             settings.var2 = "";
             settings.var3 = "";
             settings.var4 = "";
             settings.var5 = "";
             settings.var6 = "";
             settings.var7 = "";
             settings.var8 = "";

             settings.var9 = "";


             NavigationService.GoBack();
           }

        /// <summary>
        /// Shared focus-lost handler: it snapshots all seven boxes, not only the one that lost
        /// focus, and sets var1 to "T". A later PopulatePage, run from OnNavigatedTo, then restores
        /// these values instead of the file.
        /// </summary>
        private void function_LostFocus(object sender, RoutedEventArgs e)
        {
            settings.var1 = "T";

            settings.var2 = tboxVetName.Text;

            settings.var3 = tboxVetNumber.Text;

            settings.var4 = tboxVetFax.Text;

            settings.var5 = tboxVetEmail.Text;

            settings.var6 = tboxVetWebSite.Text;

            settings.var7 = tboxVetClinic.Text;

            settings.var8 = textBoxNotes.Text;
        }
    }
}
