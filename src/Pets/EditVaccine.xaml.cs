/*
 * Edits one vaccine record held in an XML file in isolated storage, with the file name and the
 * record's guid taken from the navigation query string. On arrival the page sets a theme-dependent
 * background and fills its fields, either from unsaved values parked in AppSettings (when var1 is
 * "T") or from the matching vaccine element. After filling, it clears those parked values. The
 * LostFocus handler parks the fields again so typing survives a page reload. Saving writes the
 * fields back into the matching element, rewrites the file, clears the parked values and navigates
 * back.
 */
using Microsoft.Phone.Controls;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Windows.Resources;
using Microsoft.Advertising.Mobile.UI;
using DogManager.Classes;


namespace DogManager.Pets
{
    public partial class EditVaccine : PhoneApplicationPage
    {
      
        /// <summary>
        /// Chooses between a light and a dark image path from the theme's background colour, then
        /// lazily builds a BitmapImage and an ImageBrush from that choice.
        /// </summary>
        public class LightDarkImageSource
        {
            public string LightImage
            {
                get;
                set;
            }

            public string DarkImage
            {
                get;
                set;
            }

            /// <summary>
            /// Throws InvalidOperationException when there is no application or resource
            /// dictionary. Returns DarkImage when "PhoneBackgroundColor" is absent.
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
                        return this.DarkImage;
                    }
                    else
                    {
                        Color color = (Color)Application.Current.Resources["PhoneBackgroundColor"];
                        // Only exact opaque black counts as dark; a background of FF,10,10,10
                        // would still select LightImage.
                        if (color == Color.FromArgb(0xFF, 0x00, 0x00, 0x00))
                        {
                            return this.DarkImage;
                        }
                        else
                        {
                            return this.LightImage;
                        }
                    }
                }
            }

            BitmapImage bitmapImage;

            public ImageSource BitmapImage
            {
                get
                {
                    // Built on first read from CurrentImage and cached, so a later theme change
                    // does not alter the returned image.
                    if (bitmapImage == null)
                    {
                        bitmapImage = new BitmapImage(new Uri(this.CurrentImage, UriKind.Relative));
                    }
                    return bitmapImage;
                }
            }

            ImageBrush imageBrush;

            public ImageBrush ImageBrush
            {
                get
                {
                    // Wraps the cached BitmapImage, so the brush and BitmapImage share one image
                    // source.
                    if (imageBrush == null)
                    {
                        imageBrush = new ImageBrush { ImageSource = this.BitmapImage };
                    }
                    return imageBrush;
                }
            }
        }


        /// <summary>
        /// Both fields are filled from the query string in OnNavigatedTo and are then used by
        /// PopulatePage and ClickSaveVaccine to find the file and the record.
        /// </summary>
        private string sXMLFileName;
        private string SELECTION_GUID;

        // define the local app settings variable
        private AppSettings settings = new AppSettings();

        public EditVaccine()
        {
            InitializeComponent();
        }

        // When page is navigated to read the query string and fill the page
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // get the filename parameter from the query string
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            // The guid is matched against each vaccine's vac_guid child to pick the record to show
            // and save.
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

             // Assign background
            string _img_URI = PanoramaBackgroundImage;
            Image _img_Source = new Image();
            BitmapImage _img = new BitmapImage();
            // RelativeOrAbsolute accepts the component-style path returned by
            // PanoramaBackgroundImage.
            _img.UriSource = new Uri(_img_URI, UriKind.RelativeOrAbsolute);
            _img_Source.Stretch = Stretch.UniformToFill;
            _img_Source.Source = _img;
            mybackground.ImageSource = _img;

            // populate the page with data from the XML file
            PopulatePage();
        }

        /// <summary>
        /// Set as a side effect of reading PanoramaBackgroundImage rather than having its own
        /// property logic.
        /// </summary>
        private string sArrowColor;
        public bool LightThemeEnabled
        {
            get
            {
                return (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible;
            }
        }
        public string PanoramaBackgroundImage
        {
            get
            {
                bool lightThemeEnabled = LightThemeEnabled;
                // The light theme uses back11 and the dark theme uses back8; the arrow image name
                // follows the same switch.
                string s = lightThemeEnabled ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                this.sArrowColor = lightThemeEnabled ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return s;
            }
        }

        private void PopulatePage()
        {
            // "T" means function_LostFocus parked unsaved text, so those values win over the file.
            // The date picker is not restored on this path.
            if (settings.var1 == "T") // get out the temp details
            {
                    tboxVaccineName.Text = settings.var2;
                    tboxVaccineID.Text = settings.var3;
                    tboxDrName.Text = settings.var4;
                    tboxAnimalHos.Text = settings.var5;
                    tboxVacCost.Text = settings.var6;
                    textBoxNotes.Text = settings.var7;
            }
            else
            {
                // The file is opened for read and write here even though this branch only reads
                // it.
                IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                XDocument doc = null;
                IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, myIsolatedStorage);
                doc = XDocument.Load(isfs);

                // Each field repeats the same lookup. If no vaccine matches SELECTION_GUID,
                // FirstOrDefault yields null and a NullReferenceException is raised; the same
                // happens if the element is missing.
                tboxVaccineName.Text = doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_name").Value;
                tboxVaccineID.Text = doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_id").Value;
                tboxDrName.Text = doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_dr").Value;
                tboxAnimalHos.Text = doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_location").Value;
                // vac_cost may be absent from a record. Element then returns null, and the catch
                // shows an empty box instead of failing. Saving later adds the element.
                try
                {
                    tboxVacCost.Text = doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_cost").Value;
                }
                catch
                { tboxVacCost.Text = ""; }
                textBoxNotes.Text = doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_notes").Value;
                string strVacDate = doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_date").Value;
                // DateTime.Parse uses the current culture, matching the
                // dpVaccineDate.Value.ToString() text that ClickSaveVaccine writes.
                DateTime dtVacDate = DateTime.Parse(strVacDate);
                dpVaccineDate.Value = dtVacDate;

                // The stream and store are released only when every lookup above succeeded.
                isfs.Close();
                isfs.Dispose();
                myIsolatedStorage.Dispose();
            }

            // Clearing the parked values makes the next visit read from the file unless a
            // LostFocus sets "T" again.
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
   
        /// <summary>
        /// Clears the parked values so an abandoned edit is not restored on the next visit.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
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


            // Cancels the default back handling and then navigates back explicitly.
            e.Cancel = true;
            NavigationService.GoBack();
        }

        /// <summary>
        /// Loads the file, overwrites each child of the matching vaccine with the field values,
        /// rewrites the file and returns to the previous page.
        /// </summary>
        private void ClickSaveVaccine(object sender, EventArgs e)
        {
            IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument doc = null;

            IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, myIsolatedStorage);
            doc = XDocument.Load(isfs);

            doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_name").Value = tboxVaccineName.Text;
            doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_id").Value = tboxVaccineID.Text;
            doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_dr").Value = tboxDrName.Text;
            doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_location").Value = tboxAnimalHos.Text;
            // When vac_cost is missing, Element returns null and the assignment throws. The catch
            // then inserts a new vac_cost as the vaccine's first child.
            try
            { doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_cost").Value = tboxVacCost.Text; }

            catch
            {
                XElement vaccine = doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault();
                XElement costElement = new XElement("vac_cost", tboxVacCost.Text);
                vaccine.AddFirst(costElement);
            }

            doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_notes").Value = textBoxNotes.Text;
            // The picker value is stored as culture-formatted text, which PopulatePage reads back
            // with DateTime.Parse.
            doc.Descendants("pet").Descendants("vaccines").Descendants("vaccine").Where(x => x.Element("vac_guid").Value == SELECTION_GUID).FirstOrDefault().Element("vac_date").Value = dpVaccineDate.Value.ToString();
            // Saving into the stream used for loading writes after the bytes already read. Because
            // the file is deleted and written afresh below, the final file holds only doc.
            doc.Save(isfs);
            isfs.Close();
            isfs.Dispose();


            myIsolatedStorage.DeleteFile(sXMLFileName);

            // OpenOrCreate on the just-deleted path creates a new file, so no old content remains.
            IsolatedStorageFileStream isfs2 = new IsolatedStorageFileStream(sXMLFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, myIsolatedStorage);
            doc.Save(isfs2);
            isfs2.Close();
            myIsolatedStorage.Dispose();


            // Clearing the parked values makes a return to this page show the saved file contents.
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
        /// Shared LostFocus handler for all text boxes and the date picker. It snapshots every text
        /// field into settings and sets the "T" flag, so typing survives a page reload until save
        /// or back clears it.
        /// </summary>
        private void function_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // save text out too the variable
            this.settings.var1 = "T";
            this.settings.var2 = tboxVaccineName.Text;
            this.settings.var3 = tboxVaccineID.Text;
            this.settings.var4 = tboxDrName.Text;
            this.settings.var5 = tboxAnimalHos.Text;
            this.settings.var6 = tboxVacCost.Text;
            this.settings.var7 = textBoxNotes.Text;
        }

        /// <summary>
        /// Filters the cost box to digits and at most one decimal point. For example, "12a.3.4"
        /// becomes "12.34", with the caret moved to the end.
        /// </summary>
        private void tboxVacCost_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            StringBuilder newText = new StringBuilder();
            bool textChanged = false;
            bool decimalFound = false;

            foreach (char c in tboxVacCost.Text)
            {
                // After the first '.', only digits pass, so any later '.' is dropped.
                if (decimalFound)
                {
                    if ("0123456789".Contains(c.ToString()))
                    {
                        newText.Append(c);
                    }
                    else
                    {
                        textChanged = true;
                    }
                }
                else
                {
                    if ("0123456789.".Contains(c.ToString()))
                    {
                        newText.Append(c);
                        // Only the first '.' reaches this point, because later ones go through the
                        // decimalFound branch.
                        if (".".Contains(c.ToString()))
                        {
                            decimalFound = true;
                        }
                    }
                    else
                    {
                        textChanged = true;
                    }
                }
            }

            // The text is rewritten only when a character was removed. Setting Text raises
            // TextChanged again, but the filtered text passes unchanged, so the handler does not
            // loop.
            if (textChanged)
            {
                tboxVacCost.Text = newText.ToString();
                tboxVacCost.SelectionStart = newText.Length;
            }

            int ctrLen = tboxVacCost.Text.Length;

            // Above 16 characters, the last character is dropped. Because setting Text raises
            // TextChanged again, a longer pasted value is trimmed one character per call until 16
            // remain.
            if (ctrLen > 16)
            {
                tboxVacCost.Text = tboxVacCost.Text.Substring(0, ctrLen-1);
                tboxVacCost.SelectionStart = ctrLen;
            }
        }

    }
}
