/*
 * Lets the user change one stored meal of a pet. OnNavigatedTo reads the file name and meal guid,
 * sets the background, and calls PopulatePage, which fills the type, cost and notes boxes and the
 * date picker either from the XML file in isolated storage or from input kept in AppSettings. Each
 * LostFocus copies the three text boxes into settings. The back key and a save clear them. A save
 * reloads the file, writes the four fields into the matching meal element and saves the document.
 * The cost box's TextChanged handler keeps only digits with at most one decimal point and caps the
 * length.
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
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using DogManager.Classes;

namespace DogManager.Pets
{
    /// <summary>
    /// Edits one meal of a pet. The query string names the pet file ("filename") and the meal
    /// ("guid"); the meal is found by its neutri_guid.
    /// </summary>
    public partial class EditNeutrition : PhoneApplicationPage
    {
        /// <summary>
        /// Both fields are set from the query string on each navigation; TryGetValue leaves a
        /// missing key as null.
        /// </summary>
        private string sXMLFileName;
        private string SELECTION_GUID;
        /// <summary>
        /// var1 to var4 carry unsaved input between visits: var1 is "T" or "F", and var2 to var4
        /// hold type, cost and notes in that order.
        /// </summary>
        private AppSettings settings = new AppSettings();

        public EditNeutrition()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

            mybackground.ImageSource = new BitmapImage(new Uri(PanoramaBackgroundImage, UriKind.RelativeOrAbsolute));

            PopulatePage();
        }

        public bool LightThemeEnabled
        {
            get
            {
                // The platform resource PhoneLightThemeVisibility is Visible only under the light
                // theme, so this reads the current theme.
                return (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible;
            }
        }

        public string PanoramaBackgroundImage
        {
            get
            {
                return LightThemeEnabled ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
            }
        }

        private void PopulatePage()
        {
            // "T" means the user left this page with unsaved input, so that input is shown instead
            // of the saved meal.
            if (settings.var1 == "T")
            {
                tboxNeutritionType.Text = settings.var2;
                tboxNeutritionCost.Text = settings.var3;
                textBoxNotes.Text = settings.var4;
            }
            else
            {
                IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, myIsolatedStorage);
                XDocument doc = XDocument.Load(isfs);

                // Matches meal elements under neutrients under pet at any depth, and takes the
                // first whose neutri_guid equals the guid from the query string.
                XElement meal = doc.Descendants("pet").Descendants("neutrients").Descendants("meal").Where(x => x.Element("neutri_guid").Value == SELECTION_GUID).FirstOrDefault();
                tboxNeutritionType.Text = meal.Element("neutri_type").Value;
                tboxNeutritionCost.Text = meal.Element("neutri_cost").Value;
                textBoxNotes.Text = meal.Element("neutri_notes").Value;
                // neutri_date is written by ClickSaveNeutrition with ToString in the current
                // culture, and DateTime.Parse reads it back in that culture.
                dpNeutritionDate.Value = DateTime.Parse(meal.Element("neutri_date").Value);

                // The stream stays open while the fields are filled and is closed only after.
                isfs.Close();
                isfs.Dispose();
                myIsolatedStorage.Dispose();
            }

            // The kept input is cleared once shown; a later visit reloads from the file.
            settings.var1 = "F";
            settings.var2 = "";
            settings.var3 = "";
            settings.var4 = "";
        }

        /// <summary>
        /// Clears the kept input so a later visit reads from the file, then cancels the default
        /// back action and goes back through the navigation service.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            settings.var1 = "F";
            settings.var2 = "";
            settings.var3 = "";
            settings.var4 = "";
            e.Cancel = true;
            NavigationService.GoBack();
        }

        private void ClickSaveNeutrition(object sender, EventArgs e)
        {
            IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
            IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, myIsolatedStorage);
            XDocument doc = XDocument.Load(isfs);
            // The reading stream is closed before the same file is opened again for writing.
            isfs.Close();
            isfs.Dispose();

            XElement meal = doc.Descendants("pet").Descendants("neutrients").Descendants("meal").Where(x => x.Element("neutri_guid").Value == SELECTION_GUID).FirstOrDefault();
            meal.Element("neutri_type").Value = tboxNeutritionType.Text;
            meal.Element("neutri_cost").Value = tboxNeutritionCost.Text;
            meal.Element("neutri_notes").Value = textBoxNotes.Text;
            meal.Element("neutri_date").Value = dpNeutritionDate.Value.ToString();

            // The file is written anew, so nothing of the earlier content remains.
            IsolatedStorageFileStream isfs2 = new IsolatedStorageFileStream(sXMLFileName, FileMode.Create, FileAccess.ReadWrite, myIsolatedStorage);
            doc.Save(isfs2);
            isfs2.Close();
            myIsolatedStorage.Dispose();

            // Cleared as on the back key, so the next visit shows the saved meal from the file.
            settings.var1 = "F";
            settings.var2 = "";
            settings.var3 = "";
            settings.var4 = "";
            NavigationService.GoBack();
        }

        /// <summary>
        /// Marks the input as unsaved and keeps the three text boxes. The date is not kept, and
        /// PopulatePage's "T" branch does not set the date picker.
        /// </summary>
        private void function_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.settings.var1 = "T";
            this.settings.var2 = tboxNeutritionType.Text;
            this.settings.var3 = tboxNeutritionCost.Text;
            this.settings.var4 = textBoxNotes.Text;
        }

        /// <summary>
        /// Rebuilds the text from allowed characters: digits and a point until the first point,
        /// then digits only. For example, "12a.3.4" keeps 1 and 2, drops a, keeps the point, keeps
        /// 3, drops the second point and keeps 4. The result is "12.34", with bErase set.
        /// </summary>
        private void tboxNeutritionCost_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            bool bErase = false;
            bool bDecimalFound = false;

            foreach (char ch in tboxNeutritionCost.Text)
            {
                if (bDecimalFound == true)
                {
                    if ("0123456789".Contains(ch.ToString()))
                        sb.Append(ch);
                    else
                        bErase = true;
                }
                else
                {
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

            // Setting Text raises TextChanged again. That pass finds nothing to drop, so the
            // rewrite stops after one extra run.
            if (bErase)
            {
                tboxNeutritionCost.Text = sb.ToString();
                tboxNeutritionCost.SelectionStart = sb.Length;
            }

            int stringLength = tboxNeutritionCost.Text.Length;
            // Each pass drops only the last character. Since setting Text raises TextChanged
            // again, an 18-character value loses one character per pass until 16 remain.
            if (stringLength > 16)
            {
                tboxNeutritionCost.Text = tboxNeutritionCost.Text.Substring(0, stringLength - 1);
                tboxNeutritionCost.SelectionStart = stringLength;
            }
        }
    }
}
