/*
 * A Windows Phone page for editing one grooming record in an XML file in isolated storage, chosen
 * by the "filename" and "guid" query values. On each navigation it sets a theme-dependent
 * background and then fills the fields. It fills them either from values held in AppSettings, when
 * var1 is "T", or from the groom element whose groom_guid matches. Saving writes the fields back
 * into that element, rewrites the file, clears the held values and navigates back. The LostFocus
 * handler keeps unsaved text in settings, and the cost box is filtered as the user types.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using System.IO;
using System.Xml.Linq;

using System.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

using Microsoft.Phone.Shell;
using DogManager.Classes;

namespace DogManager.Pets
{
    public partial class EditGrooming : PhoneApplicationPage
    {
        string sXMLFileName;
        string SELECTION_GUID;
        /// <summary>
        /// Set as a side effect of reading PanoramaBackgroundImage, so it only holds a name after
        /// OnNavigatedTo has run.
        /// </summary>
        string sArrowColor;

        AppSettings settings = new AppSettings();

        public EditGrooming()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            // TryGetValue leaves the field null when the key is absent, so both values must be
            // supplied by whoever navigates here.
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

            var ImageString = PanoramaBackgroundImage;
            Image blurImage = new Image();
            BitmapImage bitmapImage3 = new BitmapImage();
            bitmapImage3.UriSource = new Uri(ImageString, UriKind.RelativeOrAbsolute);
            blurImage.Stretch = Stretch.UniformToFill;

            blurImage.Source = bitmapImage3;

            // The themed bitmap is shown through the page's mybackground brush.
            mybackground.ImageSource = bitmapImage3;

            // Runs on every navigation to the page, including a return from another page, which is
            // why PopulatePage checks the held values first.
            PopulatePage();
        }

        public bool LightThemeEnabled
        {
            get
            {
                // The platform sets this resource to Visible under the light theme and Collapsed
                // under the dark theme.
                return
                   (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"]
                   == Visibility.Visible;
            }
        }
        public string PanoramaBackgroundImage
        {
            get
            {
                // The theme is read once, so the background path and arrow name always come from
                // the same theme.
                var lightTheme = LightThemeEnabled;
                var path = lightTheme
                    ? "/DogManager;component/Images/back11.png"
                    : "/DogManager;component/Images/back8.png";
                sArrowColor = lightTheme
                    ? "arrow_right_light_noborder.png"
                    : "arrow_right_dark_noborder.png";

                return path;
            }
        }

        private void PopulatePage()
        {
            string sGroomEvent;
            // "T" means unsaved text was captured by function_LostFocus, and that text takes
            // priority over the stored record.
            if (settings.var1 == "T")
            {
                tboxGroomStyle.Text = settings.var2;
                tboxGroomCost.Text = settings.var3;
                tboxGroomLocation.Text = settings.var4;
                textBoxNotes.Text = settings.var5;
            }
            else
            {
                IsolatedStorageFile isoStoreFile = IsolatedStorageFile.GetUserStoreForApplication();

                XDocument xDocument = null;

                IsolatedStorageFileStream loadStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, isoStoreFile);
                xDocument = XDocument.Load(loadStream);

                // Each field repeats the same query for the groom element whose groom_guid equals
                // SELECTION_GUID, taking the first match.
                tboxGroomStyle.Text = (from x in xDocument.Descendants("pet").Descendants("groomings").Descendants("groom")
                                       where x.Element("groom_guid").Value == SELECTION_GUID
                                       select x).FirstOrDefault().Element("groom_style").Value;

                tboxGroomCost.Text = (from x in xDocument.Descendants("pet").Descendants("groomings").Descendants("groom")
                                      where x.Element("groom_guid").Value == SELECTION_GUID
                                      select x).FirstOrDefault().Element("groom_cost").Value;

                tboxGroomLocation.Text = (from x in xDocument.Descendants("pet").Descendants("groomings").Descendants("groom")
                                          where x.Element("groom_guid").Value == SELECTION_GUID
                                          select x).FirstOrDefault().Element("groom_location").Value;

                textBoxNotes.Text = (from x in xDocument.Descendants("pet").Descendants("groomings").Descendants("groom")
                                     where x.Element("groom_guid").Value == SELECTION_GUID
                                     select x).FirstOrDefault().Element("groom_notes").Value;

                sGroomEvent = (from x in xDocument.Descendants("pet").Descendants("groomings").Descendants("groom")
                               where x.Element("groom_guid").Value == SELECTION_GUID
                               select x).FirstOrDefault().Element("groom_date").Value;

                // DateTime.Parse uses the current culture, the same culture ClickSaveGrooming's
                // ToString uses when it writes groom_date.
                DateTime sGroomDate = DateTime.Parse(sGroomEvent);
                dpGroomDate.Value = sGroomDate;

                loadStream.Close();
                loadStream.Dispose();
                isoStoreFile.Dispose();
            }//else


            // Cleared after either branch, so the next showing reads from the file unless a field
            // loses focus again first.
            settings.var1 = "F";
            settings.var2 = "";
            settings.var3 = "";
            settings.var4 = "";
            settings.var5 = "";
            settings.var6 = "";
            settings.var7 = "";
            settings.var8 = "";
            settings.var9 = "";


        }


        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Clears the held values so that a later opening of this editor reads from the file
            // rather than showing abandoned edits.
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


            // The default back handling is cancelled and the page navigates back itself once the
            // settings are reset.
            e.Cancel = true;
            NavigationService.GoBack();
        }

        private void ClickSaveGrooming(object sender, EventArgs e)
        {
            // Precondition: the file must already contain a groom element with this guid and the
            // children groom_style, groom_cost, groom_location, groom_notes and groom_date, which
            // are all overwritten.
            IsolatedStorageFile isoStoreFile = IsolatedStorageFile.GetUserStoreForApplication();

            XDocument xDocument = null;

            IsolatedStorageFileStream loadStream = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, isoStoreFile);
            xDocument = XDocument.Load(loadStream);

            (from x in xDocument.Descendants("pet").Descendants("groomings").Descendants("groom")
             where x.Element("groom_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("groom_style").Value = tboxGroomStyle.Text;

          
            (from x in xDocument.Descendants("pet").Descendants("groomings").Descendants("groom")
             where x.Element("groom_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("groom_cost").Value = tboxGroomCost.Text;

            (from x in xDocument.Descendants("pet").Descendants("groomings").Descendants("groom")
             where x.Element("groom_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("groom_location").Value = tboxGroomLocation.Text;

            (from x in xDocument.Descendants("pet").Descendants("groomings").Descendants("groom")
             where x.Element("groom_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("groom_notes").Value = textBoxNotes.Text;

            (from x in xDocument.Descendants("pet").Descendants("groomings").Descendants("groom")
             where x.Element("groom_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("groom_date").Value = dpGroomDate.Value.ToString();

            xDocument.Save(loadStream);

            loadStream.Close();
            loadStream.Dispose();
            // The file is deleted and created anew, so its content is only the document written
            // through saveStream.
            isoStoreFile.DeleteFile(sXMLFileName);
            IsolatedStorageFileStream saveStream = new IsolatedStorageFileStream(sXMLFileName, System.IO.FileMode.OpenOrCreate, FileAccess.ReadWrite, isoStoreFile);
            xDocument.Save(saveStream);
            saveStream.Close();
            isoStoreFile.Dispose();


            // Resets the held values once the edits are in the file, so a later opening shows the
            // saved record.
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
        /// Shared LostFocus handler for all four text boxes and the date picker. Setting var1 to
        /// "T" tells PopulatePage to restore these held values instead of reading the file when
        /// the page is shown again, such as on return from the DatePicker's own page. The date is
        /// not held here.
        /// </summary>
        private void function_LostFocus(object sender, RoutedEventArgs e)
        {
            settings.var1 = "T";
            settings.var2 = tboxGroomStyle.Text;
            settings.var3 = tboxGroomCost.Text;
            settings.var4 = tboxGroomLocation.Text;
            settings.var5 = textBoxNotes.Text;
        }

        /// <summary>
        /// Chooses between a light and a dark image path based on the phone's background colour,
        /// and exposes the result as a cached bitmap and brush.
        /// </summary>
        public class LightDarkImageSource
        {
            public LightDarkImageSource()
            {
            }

            public string LightImage { get; set; }
            public string DarkImage { get; set; }

            /// <summary>
            /// Gets the image corresponding to the phone background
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

                    var color = (Color)Application.Current.Resources["PhoneBackgroundColor"];

                    // Only fully opaque black counts as dark; any other background colour selects
                    // LightImage.
                    if (color == Color.FromArgb(255, 0, 0, 0))
                        return DarkImage;

                    return LightImage;
                }
            }
            BitmapImage bitmapImage;
            ImageBrush imageBrush;

            public ImageSource BitmapImage
            {
                get
                {
                    // Built on first access and cached, so a later theme change does not alter the
                    // image once it has been created.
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
                    // Lazily wraps the cached bitmap in a single brush that is reused on every
                    // later read.
                    return (imageBrush == null) ? (imageBrush = new ImageBrush() { ImageSource = BitmapImage }) : imageBrush;
                }
            }
        }

        /// <summary>
        /// Keeps the cost to digits with at most one period. For example, "12a.5b" becomes "12.5"
        /// and "1.2.3" becomes "1.23".
        /// </summary>
        private void tboxGroomCost_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder newText = new StringBuilder();
            bool bTextChanged = false;
            bool bPeriodFound = false;

            foreach (char c in tboxGroomCost.Text)
            {
                // Once a period has been kept, only digits pass, so any second period is dropped.
                if (bPeriodFound)
                {
                    if ("0123456789".Contains(c.ToString()))
                    {
                        newText.Append(c);
                    }
                    else
                    {
                        bTextChanged = true;
                    }
                }
                else
                {
                    if ("0123456789.".Contains(c.ToString()))
                    {
                        newText.Append(c);
                        if (".".Contains(c.ToString()))
                        {
                            bPeriodFound = true;
                        }
                    }
                    else
                    {
                        bTextChanged = true;
                    }
                }
            }

            // Text is only reassigned when something was removed, and the caret is moved to the
            // end of the filtered text.
            if (bTextChanged)
            {
                tboxGroomCost.Text = newText.ToString();
                tboxGroomCost.SelectionStart = newText.Length;
            }


            // The length check uses the text after filtering, whether or not it changed.
            int intTotalLength = tboxGroomCost.Text.Length;

            // Removes the final character when the text grows past six characters. For example,
            // typing a seventh digit after "123456" gives "1234567", which is cut back to
            // "123456".
            if (intTotalLength > 6)
            {
                tboxGroomCost.Text = tboxGroomCost.Text.Substring(0, (intTotalLength - 1));
                tboxGroomCost.SelectionStart = intTotalLength; ;
            }

        }



    }
}
