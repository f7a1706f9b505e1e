/*
 * Shows a form for a new pet over a background chosen by the phone's light or dark theme, caps the
 * length of several text fields and saves the pet to isolated storage. Saving first registers a
 * dash-free GUID file name in pet_list.xml. It then writes the packaged pet_start.xml template to
 * that file with an info element of form values, and navigates back. The gender and spayed
 * switches keep their captions in step with their state, and those captions are what gets saved.
 * LightDarkImageSource picks one of two image paths from the PhoneBackgroundColor resource and
 * caches what it builds.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;


namespace DogManager.Pets
{
    public partial class addPet : PhoneApplicationPage
    {
        /// <summary>
        /// Set by the background-image getters to the arrow file name for the current theme.
        /// </summary>
        string sArrowColor;

        public addPet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The background is resolved on every navigation to the page, so a theme change made while
        /// away shows on return. The path is a component path, hence RelativeOrAbsolute.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            string s = this.PanoramaBackgroundImage;
            Image m = new Image();
            BitmapImage b = new BitmapImage();
            b.UriSource = new Uri(s, UriKind.RelativeOrAbsolute);
            m.Stretch = Stretch.UniformToFill;
            m.Source = b;

            mybackground.ImageSource = b; 
        }

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            PageOrientation orientation = e.Orientation;
            base.OnOrientationChanged(e);
        }

        /// <summary>
        /// The light theme is detected through the PhoneLightThemeVisibility resource being
        /// Visible; the unboxing cast throws if the resource is absent.
        /// </summary>
        public bool LightThemeEnabled
        {
            get
            {
                return
                    (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"]
                    ==
                    Visibility.Visible;
            }
        }
        /// <summary>
        /// The light theme gives back11.png and the dark theme back8.png; each read also updates
        /// sArrowColor.
        /// </summary>
        public string PanoramaBackgroundImage
        {
            get
            {

                bool bLightTheme = this.LightThemeEnabled;

                

                String sResult = (bLightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png");
                sArrowColor = (bLightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png");


                return sResult;
                    
            }
        }
        public string PortraitBackgroundImage
        {
            get
            {

                bool bLightTheme = this.LightThemeEnabled;

                

                String sResult = (bLightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png");
                sArrowColor = (bLightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png");


                return sResult;

            }
        }
        /// <summary>
        /// Chooses an image path for the current theme and builds its bitmap and brush lazily.
        /// </summary>
        public class LightDarkImageSource
        {
            BitmapImage bitmapImage;
            ImageBrush imageBrush;

            public String LightImage { get; set; }
            public String DarkImage { get; set; }

            /// <summary>
            /// A missing PhoneBackgroundColor falls back to the dark image, and so does opaque
            /// black (255,0,0,0). Any other colour, including black with lower alpha, gives the
            /// light image.
            /// </summary>
            public String CurrentImage
            {
                get
                {
                    
                    if (Application.Current == null)
                        throw new InvalidOperationException();
                    if (Application.Current.Resources == null)
                           throw new InvalidOperationException();

                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                        return DarkImage;

                    System.Windows.Media.Color PhoneBackgroundColor =
            (System.Windows.Media.Color)Application.Current.Resources["PhoneBackgroundColor"];

                    if (PhoneBackgroundColor == Color.FromArgb(255, 0, 0, 0))
                        return DarkImage;

                    return LightImage;
                }
            }



            public System.Windows.Media.ImageSource BitmapImage
            {
                get
                {
                    // The bitmap is built once from the path chosen on first access, so a later
                    // theme change does not replace it.
                    if (bitmapImage == null)
                        bitmapImage =  new BitmapImage(new Uri(CurrentImage, UriKind.Relative));

                    return bitmapImage;

                }
            }

            public ImageBrush ImageBrush
            {
                get
                {
                    if (imageBrush == null)
                    {

                        imageBrush = new ImageBrush() { ImageSource = BitmapImage };


                    }

                    return imageBrush;


                }

            }
        }
        private void NumberANDPeriod_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void OnMenuClicked(object sender, RoutedEventArgs e)
        {

        }
        private void mydatechanged(object sender, Microsoft.Phone.Controls.DateTimeValueChangedEventArgs e)
        {

        }

        private void datePicker1_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Returns to the previous page without writing anything.
        /// </summary>
        private void ClickGoBack(object sender, EventArgs e)
        {
          
                this.NavigationService.GoBack();
            
        }
        private void ClickSavePet(object sender, EventArgs e)
        {

            String MyPetName = tboxPetName.Text;
            // The picker must have a selected item here, because ToString is called on it before
            // any check runs.
            String MyPetType = listPickerPetType.SelectedItem.ToString();
            String MyPetGender = switchPetGender.Content.ToString();
            String MyPetBreed = tboxPetBreed.Text;
            String MyPetColor = tboxPetColor.Text;
            String MyPetEyeColor = tboxPetEyeColor.Text;
            String MyPetRegNum = tboxPetRegNum.Text;
            String MyPetChipNum = tboxPetChipNum.Text;
            String MyPetRabisID = tboxPetRabisID.Text;
            DateTime? MyPetBirthDay = dpPetBirthDay.Value;
            String MyPetInsurance = tboxPetInsurance.Text;
            DateTime? MyPetSpadedDate = dpPetSpaded.Value;
            //訂製檔名 240f5e4f336c42e8b2819c49cedc18ea
            Guid FILE_NAME = Guid.NewGuid();
            String GUID_CODE = FILE_NAME.ToString();
            GUID_CODE = GUID_CODE.Replace("-", "");
            // An empty name stops the save with a message before storage is touched; a name made
            // only of spaces still passes.
            if(tboxPetName.Text.Equals(""))
            {
                String temp  = "A new pet must have at least a name";
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBox.Show(temp, "Error", button);
                return;
            }
            // The list entry is written before the pet file. The returned name, which differs from
            // GUID_CODE after a clash, is the one used for the pet's file.
            String RETURN_FILE_NAME = addPetToPetList(GUID_CODE);
            RETURN_FILE_NAME = RETURN_FILE_NAME + ".xml";
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
            // pet_start.xml comes from the application package and is the template for every new
            // pet file.
            XDocument myDoc = XDocument.Load("pet_start.xml");
            IsolatedStorageFileStream _IOstream = new IsolatedStorageFileStream(RETURN_FILE_NAME, FileMode.Create, FileAccess.ReadWrite, isoFile);
            // The untouched template is written first. The stream is then rewound so that the
            // final save overwrites it from the start with the same document plus the info
            // element.
            myDoc.Save(_IOstream);
            _IOstream.Position = 0;
            StreamWriter _writer = (new StreamWriter(_IOstream));
            var root = myDoc.Root;
            checked
            {
                // A nullable date's ToString gives an empty string when no date is picked. The
                // spayed date is stored even while its picker is collapsed.
                XElement infoElement = new XElement("info", new object[]
	{
		new XElement("pet_name", tboxPetName.Text),
		new XElement("pet_type", listPickerPetType.SelectedItem.ToString()),
		new XElement("pet_gender", switchPetGender.Content.ToString()),
		new XElement("pet_color", tboxPetColor.Text),
		new XElement("pet_eyecolor", tboxPetEyeColor.Text),
		new XElement("pet_breed", tboxPetBreed.Text),
		new XElement("pet_birthday", dpPetBirthDay.Value.ToString()),
		new XElement("pet_reg_num", tboxPetRegNum.Text),
		new XElement("pet_chip_num", tboxPetChipNum.Text),
		new XElement("pet_rabies_id", tboxPetRabisID.Text),
        new XElement("pet_vac_date", dpPetVaccinated.Value.ToString()),
		new XElement("pet_insurance", tboxPetInsurance.Text),
		new XElement("pet_spaded", switchSpaded.Content.ToString()),
        new XElement("pet_spaded_date", dpPetSpaded.Value.ToString())
	});
                root.AddFirst(infoElement);
            }

            myDoc.Save(_IOstream);
            _IOstream.Close();
            isoFile.Dispose();
            this.NavigationService.GoBack();

        }
        /// <summary>
        /// Reserves a pet file name by adding a pet element with NAME.xml as the first child of
        /// pet_list.xml's root, and returns NAME without the extension for callers to append.
        /// FileMode.Open means pet_list.xml must already exist.
        /// </summary>
        private String addPetToPetList(String FILE_NAME)
        {
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();


            XDocument myDoc = null;
            IsolatedStorageFileStream _IOstream = null;

            // The existence check uses the stored name with ".xml"; on a clash a fresh GUID is
            // drawn once and is not checked again.
            if (isoFile.FileExists(FILE_NAME + ".xml"))
            {
                FILE_NAME = Guid.NewGuid().ToString();
                FILE_NAME = FILE_NAME.Replace("-", "");
            }
            _IOstream = new IsolatedStorageFileStream("pet_list.xml", FileMode.Open, FileAccess.ReadWrite, isoFile);

            myDoc = XDocument.Load(_IOstream);
            _IOstream.Position = 0;
            StreamWriter _writer = (new StreamWriter(_IOstream));
            var root = myDoc.Root;
            XElement newPet = new XElement("pet", FILE_NAME + ".xml");
            root.AddFirst(newPet);

            myDoc.Save(_IOstream);
            _IOstream.Close();
            // The store is disposed here, and callers fetch their own store afterwards.
            isoFile.Dispose();

            return FILE_NAME;
        }
        private void ClickCancelPet(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// IsChecked is a nullable bool: checked shows Male, unchecked shows Female, and null
        /// leaves the caption as it was. ClickSavePet stores this caption as the gender.
        /// </summary>
        private void switchPetGender_Click(object sender, RoutedEventArgs e)
        {
           if(switchPetGender.IsChecked == true)
           {
               switchPetGender.Content = "Male";
           }
           if (switchPetGender.IsChecked == false)
           {
               switchPetGender.Content = "Female";
           }
        }

        /// <summary>
        /// Alongside the Yes/No caption saved as pet_spaded, the spayed-date label and picker are
        /// shown only while the switch is on.
        /// </summary>
        private void switchPetSpaded_Click(object sender, RoutedEventArgs e)
        {
            if (switchSpaded.IsChecked == true)
            {
                switchSpaded.Content = "Yes";
                tblkPetSpaded.Visibility = Visibility.Visible;
                dpPetSpaded.Visibility = Visibility.Visible;
            }
            if (switchSpaded.IsChecked == false)
            {
                switchSpaded.Content = "No";
                tblkPetSpaded.Visibility = Visibility.Collapsed;
                dpPetSpaded.Visibility = Visibility.Collapsed;
            }
        }

        private void tboxPetRabisID_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tboxPetRabisID.Text != "")
            {
                tblkPetRabisDate.Visibility = Visibility.Visible;
                dpPetVaccinated.Visibility = Visibility.Visible;
            }
            else
            {
                tblkPetRabisDate.Visibility = Visibility.Visible;
                dpPetVaccinated.Visibility = Visibility.Visible;
            }

            // Text over 20 characters loses its last character, so 21 typed characters become 20.
            // The caret is then set from the old length.
            int totaltbox = tboxPetRabisID.Text.Length;
            if (totaltbox > 20)
            {
                tboxPetRabisID.Text = tboxPetRabisID.Text.Substring(0, totaltbox - 1);
                tboxPetRabisID.SelectionStart = totaltbox;
            }
        }

        /// <summary>
        /// Caps the colour at 25 characters in the same way: 26 characters become 25.
        /// </summary>
        private void tboxPetColor_TextChanged(object sender, TextChangedEventArgs e)
        {
            int totaltbox = tboxPetColor.Text.Length;
            if (totaltbox > 25)
            {
                tboxPetColor.Text = tboxPetColor.Text.Substring(0, totaltbox - 1);
                tboxPetColor.SelectionStart = totaltbox;
            }
        }

        /// <summary>
        /// Caps the eye colour at 25 characters by dropping the last one.
        /// </summary>
        private void tboxPetEyeColor_TextChanged(object sender, TextChangedEventArgs e)
        {
            int totaltbox = tboxPetEyeColor.Text.Length;
            if (totaltbox > 25)
            {
                tboxPetEyeColor.Text = tboxPetEyeColor.Text.Substring(0, totaltbox - 1);
                tboxPetEyeColor.SelectionStart = totaltbox;
            }
        }

        /// <summary>
        /// Caps the breed at 20 characters by dropping the last one.
        /// </summary>
        private void tboxPetBreed_TextChanged(object sender, TextChangedEventArgs e)
        {
            int totaltbox = tboxPetBreed.Text.Length;
            if (totaltbox > 20)
            {
                tboxPetBreed.Text = tboxPetBreed.Text.Substring(0, totaltbox - 1);
                tboxPetBreed.SelectionStart = totaltbox;
            }
        }

        /// <summary>
        /// Caps the registration number at 20 characters by dropping the last one.
        /// </summary>
        private void tboxPetRegNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            int totaltbox = tboxPetRegNum.Text.Length;
            if (totaltbox > 20)
            {
                tboxPetRegNum.Text = tboxPetRegNum.Text.Substring(0, totaltbox - 1);
                tboxPetRegNum.SelectionStart = totaltbox;
            }
        }

        /// <summary>
        /// Caps the chip number at 20 characters by dropping the last one.
        /// </summary>
        private void tboxPetChipNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            int totaltbox = tboxPetChipNum.Text.Length;
            if (totaltbox > 20)
            {
                tboxPetChipNum.Text = tboxPetChipNum.Text.Substring(0, totaltbox - 1);
                tboxPetChipNum.SelectionStart = totaltbox;
            }
        }

        /// <summary>
        /// Caps the insurance text at 25 characters, so 26 become 25.
        /// </summary>
        private void tboxPetInsurance_TextChanged(object sender, TextChangedEventArgs e)
        {
            int totaltbox = tboxPetInsurance.Text.Length;
            if (totaltbox > 25)
            {
                tboxPetInsurance.Text = tboxPetInsurance.Text.Substring(0, totaltbox - 1);
                tboxPetInsurance.SelectionStart = totaltbox;
            }
        }
    }
}
