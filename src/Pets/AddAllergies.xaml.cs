/*
 * Adds an allergy record to a pet's XML file in isolated storage, then returns to the previous
 * page. Navigation supplies the file name and a selection guid through the query string, and sets
 * a theme-dependent background. The app bar handler reads the name, reaction and notes fields,
 * loads the whole document, inserts a new allergy element under the root's allergies node, and
 * saves it back through the same stream. A nested helper class picks a light or dark image from
 * the phone's background color.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using System.IO;
using System.Xml.Linq;
using System.IO.IsolatedStorage;


namespace DogManager.Pets
{
    public partial class AddAllergies : PhoneApplicationPage
    {
        /// <summary>
        /// Set in OnNavigatedTo; the add handler needs it, so that handler relies on navigation
        /// having happened first.
        /// </summary>
        string sXMLFileName;
        string SELECTION_GUID;
        string sArrowColor;

        // Constructor
        public AddAllergies()
        {
            InitializeComponent();
        }


        //
        // page is navigated to
        //
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // TryGetValue leaves the field null when the key is absent.
            this.NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);                  // retrieves name of XML file from passed query
            this.NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);                  // retrieves selection guid from passed query

            // Reading this property also sets sArrowColor as a side effect.
            string currentbackground = this.PanoramaBackgroundImage;
            Image background_img = new System.Windows.Controls.Image();
            BitmapImage my_img = new BitmapImage();
            my_img.UriSource = new Uri(currentbackground, UriKind.RelativeOrAbsolute);
            background_img.Stretch = Stretch.UniformToFill;
            background_img.Source = my_img;
            mybackground.ImageSource = my_img;
        }



        
        //determine if the current device is light themed
        public bool LightThemeEnabled
        {
            get
            {
                return ((Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible);
            }
        }


        // sets proper background and arrow color in fields where needed
        public string PanoramaBackgroundImage
        {
            // Each read recomputes both the image path and sArrowColor from the current theme.
            get
            {
                var currentTheme = LightThemeEnabled;

                var result = currentTheme
                    ? "/DogManager;component/Images/back11.png"
                    : "/DogManager;component/Images/back8.png";
                sArrowColor = currentTheme
                    ? "arrow_right_light_noborder.png"
                    : "arrow_right_dark_noborder.png";
                return result;
            }
        }




        //
        // custom class to return theme sensitive background picture
        //
        public class LightDarkImageSource
        {
            public string LightImage { get; set; }

            public string DarkImage { get; set; }

            /// <summary>
            /// Returns DarkImage when the PhoneBackgroundColor resource is missing or is opaque
            /// black (255,0,0,0), and LightImage for any other color.
            /// </summary>
            public string CurrentImage
            {
                get
                {
                    // Throws when there is no running application or it has no resource
                    // dictionary.
                    if (Application.Current == null)
                    {
                        throw new InvalidOperationException();
                    }
                    if (Application.Current.Resources == null)
                    {
                        throw new InvalidOperationException();
                    }

                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                        return this.DarkImage;

                    var backgroundColor =
                        (Color)Application.Current.Resources["PhoneBackgroundColor"];

                    if (backgroundColor == Color.FromArgb(255, 0, 0, 0))
                        return this.DarkImage;
                    else
                        return this.LightImage;
                }
            }

            private BitmapImage bitmapImage;

            /// <summary>
            /// Built from CurrentImage on first read and cached, so a theme change after that is
            /// not reflected.
            /// </summary>
            public ImageSource BitmapImage
            {
                get
                {
                    if (bitmapImage == null)
                    {
                        bitmapImage = new BitmapImage(new Uri(this.CurrentImage, UriKind.Relative));
                    }
                    return bitmapImage;
                }
            }

            private ImageBrush imageBrush;

            /// <summary>
            /// Wraps the cached bitmap, so it shares that bitmap's light or dark choice.
            /// </summary>
            public ImageBrush ImageBrush
            {
                get
                {
                    if (imageBrush == null)
                    {
                        imageBrush = new ImageBrush()
                        {
                            ImageSource = this.BitmapImage
                        };
                    }
                    return imageBrush;
                }
            }
        }


        

        // adds a new allergy record into the XML file selected
        private void AppBarAddAllergy_Click(object sender, EventArgs e)
        {
            System.String sName = tboxName.Text;

            System.String sReaction = listPickerReaction.SelectedItem.ToString();
            System.String sNotes = textBoxNotes.Text;
            string strMessage;
            // With an empty name, shows an error and returns before the file is opened.
            if (tboxName.Text == "")
            {
                strMessage = "A new allergy must have at least a name";
                MessageBox.Show(strMessage, "Error", MessageBoxButton.OK);
                return;

            }


            string allergyguid;
            Guid g = Guid.NewGuid();            // creates a new unique guid
            allergyguid = g.ToString();
            // Removing the hyphens leaves 32 hex digits, which are stored as allergy_guid.
            allergyguid = allergyguid.Replace("-", "");     // removes extra formatting 

            
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();

            XDocument loaded = null;

            // OpenOrCreate opens the file if it exists and creates it if it does not, and
            // ReadWrite allows saving through the same stream.
            IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, isoStore);
            loaded = XDocument.Load(fileStream);
            // Rewinding means the save writes from the start of the file instead of appending
            // after the loaded content.
            fileStream.Position = 0;

            // This is null when the root has no allergies child.
            XElement root = loaded.Root.Element("allergies");

            XElement newAllergy = new XElement("allergy",
                     new XElement("allergy_name", sName),
                     new XElement("allergy_reaction", sReaction),
                     new XElement("allergy_notes", sNotes),
                     new XElement("allergy_guid", allergyguid)
                     );

            try
            {
                // AddFirst puts the newest allergy at the top of the list. When root is null this
                // throws, and the catch below handles that case.
                root.AddFirst(newAllergy);
            }
            catch
            {
                // Creates the missing allergies container under the document root, then adds the
                // allergy into it.
                XElement root2 = new XElement("allergies");
                XElement mainnode = loaded.Root;
                mainnode.Add(root2);
                root = loaded.Root.Element("allergies");
                root.AddFirst(newAllergy);
            }


            // The whole document is saved, not just the new element.
            loaded.Save(fileStream);
            fileStream.Close();

            
            
            // Returns only after the save and close, so the previous page can read the updated
            // file.
            NavigationService.GoBack();              // go back to the previous page
        }








        /// <summary>
        /// Leaves without writing anything.
        /// </summary>
        private void ClickGoBack(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
