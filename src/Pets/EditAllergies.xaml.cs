/*
 * Edits one stored allergy entry of a pet inside an XML file in isolated storage. On navigation
 * the page reads the file name and the allergy guid from the query string, sets a theme-dependent
 * background and fills the name, reaction and notes controls. When settings.var1 is "T", those
 * controls are filled from strings that the lost-focus handler cached in settings, not from the
 * file. Loading, saving and going back each reset var1 to "F" and clear the cached strings. Saving
 * writes the edited values into the matching allergy element and replaces the file with the
 * updated document.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using System.Windows.Navigation;
using DogManager.Classes;
using System.Windows.Resources;

namespace DogManager.Pets
{
    public partial class EditAllergies : PhoneApplicationPage
    {
        /// <summary>
        /// Holds the "T"/"F" flag in var1 and the cached field texts in var2 to var4, which are
        /// shared with the lost-focus, back and save handlers.
        /// </summary>
        AppSettings settings = new AppSettings();
        /// <summary>
        /// Both come from the query string and stay null when the key is absent; PopulatePage and
        /// ClickSaveAllergy open sXMLFileName and match SELECTION_GUID against allergy_guid.
        /// </summary>
        string sXMLFileName;
        string SELECTION_GUID;
        string sArrowColor;

        public EditAllergies()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picks one of two image paths by the phone background colour and lazily builds an image
        /// and a brush from the chosen path.
        /// </summary>
        public class LightDarkImageSource
        {
            public string LightImage { get; set; }
            public string DarkImage { get; set; }

            // useable in all cases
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
                    // Without a PhoneBackgroundColor resource the dark image is used.
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                    {
                        return this.DarkImage;
                    }
                    Color c = (Color)Application.Current.Resources["PhoneBackgroundColor"];
                    // Only opaque black counts as the dark theme; any other background colour, for
                    // example white (255,255,255,255), gives LightImage.
                    if (c == Color.FromArgb(255, 0, 0, 0))
                    {
                        return this.DarkImage;
                    }
                    return this.LightImage;
                }
            }

            // for Images
            private BitmapImage bitmapImage;
            public ImageSource BitmapImage
            {
                get
                {
                    // Built once from CurrentImage and cached, so a theme change after the first
                    // read does not change the returned image.
                    if (this.bitmapImage == null)
                    {
                        this.bitmapImage = new BitmapImage(new Uri(this.CurrentImage, UriKind.Relative));
                    }
                    return this.bitmapImage;
                }
            }

            // for Lages
            private ImageBrush imageBrush;
            public ImageBrush ImageBrush
            {
                get
                {
                    if (this.imageBrush == null)
                    {
                        // Shares the cached BitmapImage, so both properties show the same picture.
                        this.imageBrush = new ImageBrush
                        {
                            ImageSource = this.BitmapImage
                        };
                    }
                    return this.imageBrush;
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

            // Reading this property also sets sArrowColor as a side effect.
            string background = this.PanoramaBackgroundImage;
            var imgCtl = new System.Windows.Controls.Image();
            var imgSrc = new BitmapImage();
            imgSrc.UriSource = new Uri(background, UriKind.RelativeOrAbsolute);
            imgCtl.Stretch = Stretch.UniformToFill;
            imgCtl.Source = imgSrc;
            // Only the bitmap source is handed to the page's mybackground brush.
            mybackground.ImageSource = imgSrc;

            PopulatePage();
        }

        public bool LightThemeEnabled
        {
            get
            {
                // Unboxing the resource throws if PhoneLightThemeVisibility is not present,
                // because a null cannot be cast to Visibility.
                return ((Visibility)Application.Current.Resources["PhoneLightThemeVisibility"]) == Visibility.Visible;
            }
        }

        public string PanoramaBackgroundImage
        {
            get
            {
                bool i = this.LightThemeEnabled;
                // For example, a light theme gives back11.png, and the next line then picks
                // arrow_right_light_noborder.png; a dark theme gives back8.png with the dark
                // arrow.
                string selectedTheme = (i ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png");
                sArrowColor = ((selectedTheme == "/DogManager;component/Images/back11.png") ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png");
                return selectedTheme;
            }
        }

        private void PopulatePage()
        {
            // "T" means the lost-focus handler cached the edits, so they take priority over the
            // stored file.
            if (settings.var1 == "T")
            {
                tboxName.Text = settings.var2;
                // The picker items are the reactions AddAllergies stores. A stored value
                // matches an item only if its text is the same.
                listPickerReaction.SelectedItem = settings.var3;
                textBoxNotes.Text = settings.var4;
            }
            else
            {
                using (IsolatedStorageFile i_file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    XDocument loadedAllergyData = null;

                    // FileMode.Open throws if the file named in the query string does not exist.
                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, i_file))
                    {
                        loadedAllergyData = XDocument.Load(fileStream);
                        // Each of these three queries takes the first allergy whose allergy_guid
                        // equals SELECTION_GUID; if none matches, FirstOrDefault yields null and
                        // reading its element throws.
                        tboxName.Text = loadedAllergyData.Descendants("pet").Descendants("allergies").Descendants("allergy").Where(x => x.Element("allergy_guid").Value == SELECTION_GUID).FirstOrDefault().Element("allergy_name").Value; //<-- return element
                        listPickerReaction.SelectedItem = loadedAllergyData.Descendants("pet").Descendants("allergies").Descendants("allergy").Where(x => x.Element("allergy_guid").Value == SELECTION_GUID).FirstOrDefault().Element("allergy_reaction").Value; //<-- return element
                        textBoxNotes.Text = loadedAllergyData.Descendants("pet").Descendants("allergies").Descendants("allergy").Where(x => x.Element("allergy_guid").Value == SELECTION_GUID).FirstOrDefault().Element("allergy_notes").Value; //<-- return element

                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }
            }

            // Clears the cache after loading, so a later visit reads the file unless focus is lost
            // again first.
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
        }

        private void function_LostFocus(object sender, RoutedEventArgs e)
        {
            // Caches the current field texts and sets the "T" flag that makes PopulatePage restore
            // them; SelectedItem.ToString() throws when the picker has no selection.
            settings.var1 = "T";
            settings.var2 = tboxName.Text;
            settings.var3 = listPickerReaction.SelectedItem.ToString();
            settings.var4 = textBoxNotes.Text;
        }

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

            // The default back action is cancelled and the page navigates back itself after
            // clearing the cache.
            e.Cancel = true;
            this.NavigationService.GoBack();
        }

        private void ClickSaveAllergy(object sender, EventArgs e)
        {
            using (IsolatedStorageFile i_file = IsolatedStorageFile.GetUserStoreForApplication())
            {
                XDocument loadedAllergyData = null;

                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, i_file))
                {
                    loadedAllergyData = XDocument.Load(fileStream);
                    // The element is found by the same guid match used in PopulatePage, and each
                    // of its three child values is overwritten from the controls.
                    loadedAllergyData.Descendants("pet").Descendants("allergies").Descendants("allergy").Where(x => x.Element("allergy_guid").Value == SELECTION_GUID).FirstOrDefault().Element("allergy_name").Value = tboxName.Text;
                    loadedAllergyData.Descendants("pet").Descendants("allergies").Descendants("allergy").Where(x => x.Element("allergy_guid").Value == SELECTION_GUID).FirstOrDefault().Element("allergy_reaction").Value = listPickerReaction.SelectedItem.ToString();
                    loadedAllergyData.Descendants("pet").Descendants("allergies").Descendants("allergy").Where(x => x.Element("allergy_guid").Value == SELECTION_GUID).FirstOrDefault().Element("allergy_notes").Value = textBoxNotes.Text;

                    // The document is written into the same stream it was read from; the file is
                    // then deleted and recreated below with FileMode.Create.
                    loadedAllergyData.Save(fileStream);

                    fileStream.Close();
                    fileStream.Dispose();
                }

                // Deleting the file and then creating it again leaves it holding only the one
                // updated document saved next.
                i_file.DeleteFile(sXMLFileName);

                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.Create, FileAccess.ReadWrite, i_file))
                {
                    loadedAllergyData.Save(fileStream);

                    fileStream.Close();
                }

                i_file.Dispose();
            }

            // Clears the flag so that returning to this page reads the saved file rather than the
            // cached texts.
            settings.var1 = "F";
            settings.var2 = "";
            settings.var3 = "";
            settings.var4 = "";
            settings.var5 = "";
            settings.var6 = "";
            settings.var7 = "";
            settings.var8 = "";
            settings.var9 = "";

            this.NavigationService.GoBack();
        }
    }
}
