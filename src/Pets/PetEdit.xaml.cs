/*
 * Edits one pet's record, kept as an XML file in the application's isolated storage whose name
 * arrives in the "msg" navigation parameter. On Loaded the form is filled from a draft snapshot in
 * AppSettings when var1 is "T", or else from the pet/info elements of the file, and the draft is
 * cleared either way. The LostFocus handlers copy the whole form into that draft, so a later
 * Loaded refills the page from the snapshot instead of the file. Saving writes the controls back
 * into the file and navigates back. Theme checks pick light or dark background images.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using DogManager.Classes;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace DogManager.Pets
{
    public partial class PetEdit : PhoneApplicationPage
    {
        /// <summary>
        /// Draft store shared by the page's handlers: var1 "T" marks a snapshot as present,
        /// var2–var15 hold field values, and var11 says which two date pickers var12 and var13
        /// belong to.
        /// </summary>
        AppSettings settings = new AppSettings();

        /// <summary>
        /// Name of the pet's XML file in isolated storage, taken from the "msg" query parameter;
        /// both Loaded and ClickSavePet open it by this name, so it has to be set before they run.
        /// </summary>
        string sXMLFileName;
        /// <summary>
        /// Arrow image name chosen together with the background by PanoramaBackgroundImage.
        /// </summary>
        string sArrowColor;

        public PetEdit()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // TryGetValue leaves sXMLFileName null when the "msg" parameter is absent.
            NavigationContext.QueryString.TryGetValue("msg", out sXMLFileName);
            // Reading PanoramaBackgroundImage also sets sArrowColor as a side effect.
            string strBackground = PanoramaBackgroundImage;
            System.Windows.Controls.Image myBackgroundImage = new System.Windows.Controls.Image();
            System.Windows.Media.Imaging.BitmapImage img2 = new System.Windows.Media.Imaging.BitmapImage();
            img2.UriSource = new Uri(strBackground, UriKind.RelativeOrAbsolute);
            myBackgroundImage.Stretch = Stretch.UniformToFill;
            myBackgroundImage.Source = img2
                ;

            // The bitmap goes straight onto the mybackground brush; UriKind.RelativeOrAbsolute
            // accepts the component path returned by PanoramaBackgroundImage.
            mybackground.ImageSource = img2;
        }

        public bool LightThemeEnabled
        {
            get
            {
                // The platform exposes the theme as a Visibility resource, where Visible means the
                // light theme is active.
                return ((Visibility)Application.Current.Resources["PhoneLightThemeVisibility"]) == Visibility.Visible;
            }
        }

        /// <summary>
        /// back11.png is used for the light theme and back8.png for the dark one.
        /// </summary>
        public string PanoramaBackgroundImage
        {
            get
            {
                bool light = LightThemeEnabled;
                string image = light ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                // Keeps sArrowColor in step with the theme every time the background path is read.
                sArrowColor = light ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return image;
            }
        }

        /// <summary>
        /// Fills every field, preferring the settings snapshot over the file, and relies on
        /// sXMLFileName already holding the file name.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // "T" means a LostFocus handler stored a snapshot of the form, so unsaved edits are
            // restored instead of the file contents.
            if (settings.var1 == "T")
            {
                tboxPetName.Text = settings.var2;
                listPickerPetType.SelectedItem = settings.var3;
                // Gender and spayed are kept as the switch label text; any value other than the
                // two expected strings leaves the switch as it is.
                if (settings.var4 == "Male")
                {
                    switchPetGender.Content = "Male";
                    switchPetGender.IsChecked = true;
                }
                else if (settings.var4 == "Female")
                {
                    switchPetGender.Content = "Female";
                    switchPetGender.IsChecked = false;
                }
                tboxPetColor.Text = settings.var5;
                tboxPetBreed.Text = settings.var6;
                tboxPetRegNum.Text = settings.var7;
                tboxPetChipNum.Text = settings.var8;
                tboxPetRabisID.Text = settings.var9;
                tboxPetEyeColor.Text = settings.var14;
                tboxPetInsurance.Text = settings.var15;
                if (settings.var10 == "No")
                {
                    switchSpaded.Content = "No";
                    switchSpaded.IsChecked = false;
                    dpPetSpaded.Visibility = Visibility.Collapsed;
                }
                else if (settings.var10 == "Yes")
                {
                    switchSpaded.Content = "Yes";
                    switchSpaded.IsChecked = true;
                    dpPetSpaded.Visibility = Visibility.Visible;
                }

                // var11 tells which pair of dates the snapshot holds, matching the handler that
                // wrote it: "1" is birthday and vaccination, "2" is spayed and vaccination, "3" is
                // birthday and spayed. The third picker keeps its current value, and any other
                // code restores no dates.
                if (settings.var11 == "1")
                {
                    dpPetBirthDay.Value = DateTime.Parse(settings.var12);
                    dpPetVaccinated.Value = DateTime.Parse(settings.var13);
                }
                else if (settings.var11 == "2")
                {
                    dpPetSpaded.Value = DateTime.Parse(settings.var12);
                    dpPetVaccinated.Value = DateTime.Parse(settings.var13);
                }
                else if (settings.var11 == "3")
                {
                    dpPetBirthDay.Value = DateTime.Parse(settings.var12);
                    dpPetSpaded.Value = DateTime.Parse(settings.var13);
                }

            }
            else
            {
                // No snapshot, so the pet's file is read; FileMode.Open throws if no file named
                // sXMLFileName exists.
                IsolatedStorageFile dataFile = IsolatedStorageFile.GetUserStoreForApplication();

                XDocument doc = null;
                IsolatedStorageFileStream oStream = null;

                oStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.Read, dataFile);

                doc = System.Xml.Linq.XDocument.Load(oStream);
                oStream.Position = 0;

                // Each field comes from the first matching element under pet/info; First throws
                // InvalidOperationException when an element is missing, and only eye colour and
                // insurance catch that.
                string sPetName = doc.Descendants("pet").Descendants("info").Descendants("pet_name").First().Value;
                string sPetType = doc.Descendants("pet").Descendants("info").Descendants("pet_type").First().Value;
                string sPetGender = doc.Descendants("pet").Descendants("info").Descendants("pet_gender").First().Value;
                string sPetColor = doc.Descendants("pet").Descendants("info").Descendants("pet_color").First().Value;

                // Eye colour and insurance default to empty so a file without those elements still
                // loads; ClickSavePet adds them on the next save.
                string sPetEyeColor = "";
                try { sPetEyeColor = doc.Descendants("pet").Descendants("info").Descendants("pet_eyecolor").First().Value; }
                catch{ }
                string sPetBreed = doc.Descendants("pet").Descendants("info").Descendants("pet_breed").First().Value;
                string sPetBirthDate = doc.Descendants("pet").Descendants("info").Descendants("pet_birthday").First().Value;
                string sPetRegNum = doc.Descendants("pet").Descendants("info").Descendants("pet_reg_num").First().Value;
                string sPetChipNum = doc.Descendants("pet").Descendants("info").Descendants("pet_chip_num").First().Value;
                string sPetRabisID = doc.Descendants("pet").Descendants("info").Descendants("pet_rabies_id").First().Value;
                string sPetInsurance= "";
                try { sPetInsurance = doc.Descendants("pet").Descendants("info").Descendants("pet_insurance").First().Value; }
                catch { }
                string sPetVacDate = doc.Descendants("pet").Descendants("info").Descendants("pet_vac_date").First().Value;
                string sPetSpaded = doc.Descendants("pet").Descendants("info").Descendants("pet_spaded").First().Value;
                string sPetSpadedDate = doc.Descendants("pet").Descendants("info").Descendants("pet_spaded_date").First().Value;

                // Everything needed is now in local strings, so the file and store are released
                // before the controls are filled.
                oStream.Close();
                dataFile.Dispose();

                // A FormatException from a date parse ends the block. Text fields and switches are
                // already set by then, but a bad birthday also skips the vaccination and spayed
                // dates, and a bad vaccination date skips the spayed date.
                try
                {

                    tboxPetName.Text = sPetName;
                    listPickerPetType.SelectedItem = sPetType;
                    // Unexpected gender or spayed strings leave the matching switch unchanged.
                    if (sPetGender == "Male")
                    {
                        switchPetGender.Content = "Male";
                        switchPetGender.IsChecked = true;
                    }
                    else if (sPetGender == "Female")
                    {
                        switchPetGender.Content = "Female";
                        switchPetGender.IsChecked = false;
                    }
                    tboxPetColor.Text = sPetColor;
                    tboxPetEyeColor.Text = sPetEyeColor;
                    tboxPetBreed.Text = sPetBreed;
                    tboxPetRegNum.Text = sPetRegNum;
                    tboxPetChipNum.Text = sPetChipNum;
                    tboxPetRabisID.Text = sPetRabisID;
                    tboxPetInsurance.Text = sPetInsurance;
                    if (sPetSpaded == "No")
                    {
                        switchSpaded.Content = "No";
                        switchSpaded.IsChecked = false;
                        dpPetSpaded.Visibility = Visibility.Collapsed;
                    }
                    else if (sPetSpaded == "Yes")
                    {
                        switchSpaded.Content = "Yes";
                        switchSpaded.IsChecked = true;
                        dpPetSpaded.Visibility = Visibility.Visible;
                    }
                    // The spayed date is parsed after the birthday and the vaccination date, so an
                    // empty one, as a pet that is not spayed may have, leaves those loaded.
                    DateTime date = DateTime.Parse(sPetBirthDate);
                    dpPetBirthDay.Value = date;
                    dpPetVaccinated.Value = DateTime.Parse(sPetVacDate);
                    dpPetSpaded.Value = DateTime.Parse(sPetSpadedDate);



                }
                catch (FormatException)
                {
                    
                }

            }
            // Both paths clear the snapshot, so the next Loaded reads the file unless a LostFocus
            // handler writes a new snapshot first.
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
            settings.var12 = "";
            settings.var13 = "";
            settings.var14 = "";
            settings.var15 = "";
            settings.var16 = "";      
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
        /// <summary>
        /// Clears the snapshot so a later visit starts from the file, then cancels the default back
        /// handling and navigates back explicitly.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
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
            settings.var12 = "";
            settings.var13 = "";
            settings.var14 = "";
            settings.var15 = "";
            settings.var16 = "";
            e.Cancel = true;
            NavigationService.GoBack();
        }

        /// <summary>
        /// Chooses between a light and a dark image path by the phone's background colour and
        /// builds the bitmap and brush for it on demand.
        /// </summary>
        public class LightDarkImageSource
        {
            public string LightImage { get; set; }
            public string DarkImage { get; set; }

            /// <summary>
            /// Returns the dark image when the PhoneBackgroundColor resource is missing or is
            /// opaque black (ARGB 255,0,0,0); any other colour gives the light image. Throws
            /// InvalidOperationException when there is no current application or resource
            /// dictionary.
            /// </summary>
            public string CurrentImage
            {
                get
                {
                    if (Application.Current == null)
                        throw new InvalidOperationException();
                    if (Application.Current.Resources == null)
                        throw new InvalidOperationException();
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                        return DarkImage;
                    Color BackgroundColor = (Color)Application.Current.Resources["PhoneBackgroundColor"];
                    if (BackgroundColor == Color.FromArgb(255, 0, 0, 0))
                        return DarkImage;
                    return LightImage;
                }
            }

            private BitmapImage bitmapImage;
            public ImageSource BitmapImage
            {
                get
                {
                    // Created once from whatever path CurrentImage gives on first access and then
                    // cached, so a later theme change does not replace it; UriKind.Relative
                    // requires CurrentImage to be a relative path.
                    if (bitmapImage == null)
                        bitmapImage = new BitmapImage(new Uri(CurrentImage, UriKind.Relative));
                    return bitmapImage;
                }
            }

            private ImageBrush imageBrush;
            public ImageBrush ImageBrush
            {
                get
                {
                    // Wraps the cached bitmap, so the brush and BitmapImage show the same image.
                    if (imageBrush == null)
                        imageBrush = new ImageBrush { ImageSource = BitmapImage };
                    return imageBrush;
                }
            }
        }

        /// <summary>
        /// Copies every control value back into the pet's XML file and returns to the previous
        /// page.
        /// </summary>
        private void ClickSavePet(object sender, EventArgs e)
        {
            string sPetName = tboxPetName.Text;
            // SelectedItem and Content are converted with ToString, so a null selection or switch
            // content throws here before any file is opened.
            string sPetType = listPickerPetType.SelectedItem.ToString();
            // Gender and spayed are stored as the switch labels ("Male"/"Female", "Yes"/"No"), the
            // same strings Loaded compares against.
            string sPetGender = switchPetGender.Content.ToString();
            string sPetColor = tboxPetColor.Text;
            string sPetEyeColor = tboxPetEyeColor.Text;
            string sPetBreed = tboxPetBreed.Text;
            // Dates are stored as the pickers' Value.ToString() text, which Loaded parses back
            // with DateTime.Parse.
            string sPetBirthDate = dpPetBirthDay.Value.ToString();
            string sPetRegNum = tboxPetRegNum.Text;
            string sPetChipNum = tboxPetChipNum.Text;
            string sPetRabisID = tboxPetRabisID.Text;
            string sPetInsurance = tboxPetInsurance.Text;
            string sPetVacDate = dpPetVaccinated.Value.ToString();
            string sPetSpadedDate = dpPetSpaded.Value.ToString();
            string sPetSpaded = switchSpaded.Content.ToString();

            var oFile = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument docOpen = null;
            IsolatedStorageFileStream oStream = null;
            oStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, oFile);
            docOpen = System.Xml.Linq.XDocument.Load(oStream);
            // Element returns null for a missing child, so a file lacking any of these required
            // elements throws NullReferenceException and nothing is written.
            docOpen.Element("pet").Element("info").Element("pet_name").Value = sPetName;
            docOpen.Element("pet").Element("info").Element("pet_type").Value = sPetType;
            docOpen.Element("pet").Element("info").Element("pet_gender").Value = sPetGender;
            docOpen.Element("pet").Element("info").Element("pet_color").Value = sPetColor;
            // A file without pet_eyecolor makes this assignment throw; the catch then inserts the
            // element, holding the entered value, as the first child of info.
            try { docOpen.Element("pet").Element("info").Element("pet_eyecolor").Value = sPetEyeColor; }
            catch 
            {
                XElement infoElement = docOpen.Element("pet").Element("info");
                XElement newElement = new XElement("pet_eyecolor", sPetEyeColor);
                infoElement.AddFirst(newElement);
            }
            docOpen.Element("pet").Element("info").Element("pet_breed").Value = sPetBreed;
            docOpen.Element("pet").Element("info").Element("pet_birthday").Value = sPetBirthDate;
            docOpen.Element("pet").Element("info").Element("pet_reg_num").Value = sPetRegNum;
            docOpen.Element("pet").Element("info").Element("pet_chip_num").Value = sPetChipNum;
            docOpen.Element("pet").Element("info").Element("pet_rabies_id").Value = sPetRabisID;
            docOpen.Element("pet").Element("info").Element("pet_vac_date").Value = sPetVacDate;
            // Same fallback as for eye colour, here for pet_insurance.
            try { docOpen.Element("pet").Element("info").Element("pet_insurance").Value = sPetInsurance; }
            catch
            {
                XElement infoElement = docOpen.Element("pet").Element("info");
                XElement newElement = new XElement("pet_insurance", sPetInsurance);
                infoElement.AddFirst(newElement);
            }
            docOpen.Element("pet").Element("info").Element("pet_spaded").Value = sPetSpaded;
            docOpen.Element("pet").Element("info").Element("pet_spaded_date").Value = sPetSpadedDate;

            docOpen.Save(oStream);
            oStream.Close();
            oStream.Dispose();
            // The file is deleted and recreated from the in-memory document, so its final content
            // is exactly docOpen with nothing left of the earlier bytes.
            oFile.DeleteFile(sXMLFileName);
            IsolatedStorageFileStream oStream1 = new IsolatedStorageFileStream(sXMLFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, oFile);
            docOpen.Save(oStream1);
            oStream1.Close();
            oFile.Dispose();

            // Clears the snapshot so the edit page reloads from the saved file next time.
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
            settings.var12 = "";
            settings.var13 = "";
            settings.var14 = "";
            settings.var15 = "";
            NavigationService.GoBack();
        }

        /// <summary>
        /// Adds a pet file name to pet_list.xml and returns the name without extension. When
        /// FILE_NAME.xml already exists the name becomes a new GUID with its dashes removed, 32 hex
        /// digits, so the entry names a file that is not yet taken.
        /// </summary>
        private string addPetToPetList(string FILE_NAME)
        {
            var MainFile = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument doc = null;
            IsolatedStorageFileStream oStream = null;

            if (MainFile.FileExists(FILE_NAME + ".xml"))
            {
                FILE_NAME = Guid.NewGuid().ToString();
                FILE_NAME = FILE_NAME.Replace("-", "");
            }

            oStream = new IsolatedStorageFileStream("pet_list.xml", FileMode.Open, FileAccess.ReadWrite, MainFile);
            doc = System.Xml.Linq.XDocument.Load(oStream);
            // Rewinding makes the save write the list from the start of the file.
            oStream.Position = 0;

            StreamWriter sw = new StreamWriter(oStream);

            XElement root = doc.Root;
            // Each entry is a pet element whose text is the file name with ".xml"; AddFirst places
            // the newest pet at the top of the list.
            XElement newPet = new XElement("pet", FILE_NAME + ".xml");

            root.AddFirst(newPet);

            doc.Save(oStream);

            
            oStream.Close();
            MainFile.Dispose();

            return FILE_NAME;
        }

        /// <summary>
        /// Keeps the switch label in step with its state: checked gives "Male", unchecked gives
        /// "Female", and a null IsChecked leaves the label unchanged.
        /// </summary>
        private void switchPetGender_Click(object sender, RoutedEventArgs e)
        {
            bool? result = switchPetGender.IsChecked;
            if (result == true)
            {
                switchPetGender.Content = "Male";
            }
            if (result == false)
            {
                switchPetGender.Content = "Female";
            }
        }

        /// <summary>
        /// Checked shows "Yes" along with the spayed-date label and picker; unchecked shows "No"
        /// and collapses both, so no date is asked for.
        /// </summary>
        private void switchPetSpaded_Click(object sender, RoutedEventArgs e)
        {
            bool? result = switchSpaded.IsChecked;
            if (result == true)
            {
                switchSpaded.Content = "Yes";
                tblkPetSpaded.Visibility = Visibility.Visible;
                dpPetSpaded.Visibility = Visibility.Visible;
            }
            if (result == false)
            {
                switchSpaded.Content = "No";
                tblkPetSpaded.Visibility = Visibility.Collapsed;
                dpPetSpaded.Visibility = Visibility.Collapsed;               
            }
        }

        /// <summary>
        /// Copies the whole form into settings and marks it with var1 "T", so the next Loaded
        /// refills the page from here instead of the file. Code "2" stores the spayed and
        /// vaccination dates in var12 and var13, and this handler does not keep the birthday.
        /// </summary>
        private void function_LostFocus1(object sender, RoutedEventArgs e)
        {
            settings.var1 = "T";
            settings.var2 = tboxPetName.Text;
            settings.var3 = listPickerPetType.SelectedItem.ToString();
            settings.var4 = switchPetGender.Content.ToString();
            settings.var5 = tboxPetColor.Text;
            settings.var6 = tboxPetBreed.Text;
            settings.var7 = tboxPetRegNum.Text;
            settings.var8 = tboxPetChipNum.Text;
            settings.var9 = tboxPetRabisID.Text;
            settings.var10 = switchSpaded.Content.ToString();
            settings.var11 = "2";
            settings.var12 = dpPetSpaded.Value.ToString();
            settings.var13 = dpPetVaccinated.Value.ToString();
            settings.var14 = tboxPetEyeColor.Text;
            settings.var15 = tboxPetInsurance.Text;
        }

        /// <summary>
        /// Same snapshot as function_LostFocus1 but with code "1": birthday in var12, vaccination
        /// in var13, and no spayed date.
        /// </summary>
        private void function_LostFocus2(object sender, RoutedEventArgs e)
        {
            settings.var1 = "T";
            settings.var2 = tboxPetName.Text;
            settings.var3 = listPickerPetType.SelectedItem.ToString();
            settings.var4 = switchPetGender.Content.ToString();
            settings.var5 = tboxPetColor.Text;
            settings.var6 = tboxPetBreed.Text;
            settings.var7 = tboxPetRegNum.Text;
            settings.var8 = tboxPetChipNum.Text;
            settings.var9 = tboxPetRabisID.Text;
            settings.var10 = switchSpaded.Content.ToString();
            settings.var11 = "1";
            settings.var12 = dpPetBirthDay.Value.ToString();
            settings.var13 = dpPetVaccinated.Value.ToString();
            settings.var14 = tboxPetEyeColor.Text;
            settings.var15 = tboxPetInsurance.Text;
        }

        /// <summary>
        /// Same snapshot with code "3": birthday in var12, spayed date in var13, and no vaccination
        /// date.
        /// </summary>
        private void function_LostFocus3(object sender, RoutedEventArgs e)
        {
            settings.var1 = "T";
            settings.var2 = tboxPetName.Text;
            settings.var3 = listPickerPetType.SelectedItem.ToString();
            settings.var4 = switchPetGender.Content.ToString();
            settings.var5 = tboxPetColor.Text;
            settings.var6 = tboxPetBreed.Text;
            settings.var7 = tboxPetRegNum.Text;
            settings.var8 = tboxPetChipNum.Text;
            settings.var9 = tboxPetRabisID.Text;
            settings.var10 = switchSpaded.Content.ToString();
            settings.var11 = "3";
            settings.var12 = dpPetBirthDay.Value.ToString();
            settings.var13 = dpPetSpaded.Value.ToString();
            settings.var14 = tboxPetEyeColor.Text;
            settings.var15 = tboxPetInsurance.Text;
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
        }
    }
}
