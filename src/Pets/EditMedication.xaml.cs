/*
 * Edits one medication entry inside a pet's XML file kept in isolated storage. OnNavigatedTo reads
 * the file name and the medication's guid from the query string, sets the theme background and
 * calls PopulatePage. PopulatePage fills the fields either from a draft held in the shared
 * AppSettings fields var1 to var12 or from the matching med element in the file. The LostFocus
 * handlers write such a draft, and ClickSaveMed writes the fields back into the file. The back key
 * and the save handler clear the draft so that the next visit reads the file again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.Text;
using System.IO.IsolatedStorage;
using System.Windows.Markup;
using System.ComponentModel;
using Microsoft.Phone.Controls.Primitives;

namespace DogManager.Pets
{
    public partial class EditMedication : PhoneApplicationPage
    {
        /// <summary>
        /// Isolated storage file name taken from the "filename" query value; PopulatePage and
        /// ClickSaveMed both open it.
        /// </summary>
        string sXMLFileName;
        /// <summary>
        /// The med_guid text that selects the one med element this page reads and writes.
        /// </summary>
        string SELECTION_GUID;
        /// <summary>
        /// Arrow image file name, set as a side effect whenever PanoramaBackgroundImage is read.
        /// </summary>
        string sArrowColor;
        /// <summary>
        /// Draft store: var1 is a tag ("T1", "T2", "T" or "F"), and var2 to var9 hold the field
        /// values that PopulatePage may restore.
        /// </summary>
        DogManager.Classes.AppSettings settings = new DogManager.Classes.AppSettings();
        //HistoryItems ***************BEGIN LIFE CYLE METHODS**********************
        public EditMedication()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // TryGetValue leaves the field null when the key is absent from the query string.
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

            // Reading this property also sets sArrowColor for the current theme.
            var sbackImage = PanoramaBackgroundImage;

            Image backImage = new Image();
            BitmapImage bitmap = new BitmapImage();
            bitmap.UriSource = new Uri(sbackImage, UriKind.RelativeOrAbsolute);
            backImage.Stretch = Stretch.UniformToFill;
            backImage.Source = bitmap;

            mybackground.ImageSource = bitmap;

            // Runs on every arrival at the page, including a return to it, which is what lets a
            // saved draft be restored.
            PopulatePage();
        }
        //HistoryItems **************END LIFE CYCLE METHODS***********************

        //HistoryItems ***************BEGIN UI PROPERTIES**********************
        public bool LightThemeEnabled
        {
            get
            {
                // The platform resource is Visible only under the light theme.
                return ((Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible);
            }
        }

        public string PanoramaBackgroundImage
        {
            get
            {
                bool lightTheme = LightThemeEnabled;
                // Light theme uses back11.png and dark theme uses back8.png, both packed in the
                // app assembly.
                string sBackImage = lightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                sArrowColor = lightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return sBackImage;
            }
        }
        //HistoryItems ***************END UI PROPERTIES**********************

        //HistoryItems ***************BEGIN MEMBER METHODS**********************

        private void PopulatePage()
        {
            // Only "T1" and "T2" restore a draft; any other tag, including "T" and "F", falls
            // through to reading the file.
            if (settings.var1 == "T1")
            {
                tboxMedName.Text = settings.var2;
                tboxDosage.Text = settings.var3;
                tboxFrequency.Text = settings.var8;
                tboxCost.Text = settings.var9;
                tboxCondition.Text = settings.var4;
                textBoxNotes.Text = settings.var5;


                    // Only the end date is restored here, from var7; the start date picker keeps
                    // whatever value it already holds.
                    DateTime parsedDate = DateTime.Parse(settings.var7);
                    dpMedEndDate.Value = parsedDate;

            }
            else if (settings.var1 == "T2")
            {
                tboxMedName.Text = settings.var2;
                tboxDosage.Text = settings.var3;
                tboxFrequency.Text = settings.var8;
                tboxCost.Text = settings.var9;
                tboxCondition.Text = settings.var4;
                textBoxNotes.Text = settings.var5;


                
                    // Only the start date is restored here, from var6; the end date picker keeps
                    // its current value.
                    DateTime parsedDate = DateTime.Parse(settings.var6);
                    dpStartDate.Value = parsedDate;
            }
            else
            {
                // Get the application's isolated storage.
                IsolatedStorageFile isoFile =
                IsolatedStorageFile.GetUserStoreForApplication();


                XDocument petSource = null;

                // The file must already exist, because FileMode.Open fails on a missing file.
                using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(sXMLFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, isoFile))
                {
                    petSource = XDocument.Load(fs);

                    // Each lookup finds the first med whose med_guid equals SELECTION_GUID; if
                    // none matches, FirstOrDefault yields null and the .Element call throws.
                    tboxMedName.Text = petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_name").Value;
                    tboxDosage.Text = petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_dosage").Value;
                    tboxFrequency.Text = petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_frequency").Value;
                    tboxCondition.Text = petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_condition").Value;
                    tboxCost.Text = petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_cost").Value;
                    textBoxNotes.Text = petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_notes").Value;

                    var sEndDate = petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_end").Value;
                    var sStartDate = petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_start").Value;
                    // DateTime.Parse reads the strings that ClickSaveMed stored with ToString(),
                    // both in the current culture.
                    DateTime dt = DateTime.Parse(sEndDate);
                    DateTime dt2 = DateTime.Parse(sStartDate);
                    dpMedEndDate.Value = dt;
                    dpStartDate.Value = dt2;

                    fs.Close();
                    fs.Dispose();
                    isoFile.Dispose();


                }

            }
            // Clearing the tag to "F" means the next call reads from the file unless a LostFocus
            // handler writes a new draft first; var11 and var12 are left as they are here.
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
        //HistoryItems ***************END MEMBER METHODS**********************

        //HistoryItems ***************BEGIN EVENT HANDLERS**********************

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Clears all twelve draft fields so that no stale draft reaches the next visit.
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
            // The default back action is cancelled and GoBack is called directly, so the draft is
            // cleared before the page is left.
            e.Cancel = true;
            NavigationService.GoBack();
        }

        /// <summary>
        /// Stores a draft tagged "T" without dates; PopulatePage does not match "T", so this draft
        /// is never restored and the file is read instead.
        /// </summary>
        private void function_LostFocus(object sender, RoutedEventArgs e)
        {
            settings.var1 = "T";
            settings.var2 = tboxMedName.Text;
            settings.var3 = tboxDosage.Text;
            settings.var4 = tboxCondition.Text;
            settings.var5 = textBoxNotes.Text;
            settings.var8 = tboxFrequency.Text;
            settings.var9 = tboxCost.Text;
        }

        /// <summary>
        /// Keeps digits plus the first '.', and drops every later '.' and any other character.
        /// Example: "1.2.5a" gives 1 kept, '.' kept (commaExist set), 2 kept, '.' cut, 5 kept, 'a'
        /// cut, so the result is "1.25".
        /// </summary>
        private void tboxDosage_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder res = new StringBuilder();
            bool anythingCut = false;
            bool commaExist = false;
            foreach (char ch in tboxDosage.Text)
            {
                if (commaExist)
                {
                    if ("0123456789".Contains(ch.ToString()))
                        res.Append(ch);
                    else
                        anythingCut = true;
                }
                else
                {
                    if ("0123456789.".Contains(ch.ToString()))
                    {
                        res.Append(ch);
                        if (".".Contains(ch.ToString()))
                            commaExist = true;
                    }
                    else
                        anythingCut = true;
                }
            }
            // The text is rewritten only when something was removed, so the TextChanged event
            // raised by this assignment finds nothing to cut and does not repeat.
            if (anythingCut)
            {
                tboxDosage.Text = res.ToString();
                // Puts the caret at the end of the filtered text; with "1.25" it lands at index 4.
                tboxDosage.SelectionStart = res.Length;
            }
        }


        /// <summary>
        /// Loads the whole document, changes eight child elements of the selected med in memory,
        /// and writes the document back before returning to the previous page.
        /// </summary>
        private void ClickSaveMed(object sender, EventArgs e)
        {
            // Get the application's isolated storage.
            IsolatedStorageFile isoFile =
                IsolatedStorageFile.GetUserStoreForApplication();

            XDocument petSource = null;

            using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(sXMLFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, isoFile))
            {
                petSource = XDocument.Load(fs);
            }

            // Each line repeats the guid lookup; a guid with no matching med throws here before
            // anything is written.
            petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_name").Value = tboxMedName.Text;
            petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_dosage").Value = tboxDosage.Text;
            petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_frequency").Value = tboxFrequency.Text;
            petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_condition").Value = tboxCondition.Text;
            petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_cost").Value = tboxCost.Text;
            petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_notes").Value = textBoxNotes.Text;
            // Dates are stored through ToString(), which is the form PopulatePage later passes to
            // DateTime.Parse.
            petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_start").Value = dpStartDate.Value.ToString();
            petSource.Descendants("pet").Descendants("medications").Descendants("med").FirstOrDefault(x => x.Element("med_guid").Value == SELECTION_GUID).Element("med_end").Value = dpMedEndDate.Value.ToString();

            using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(sXMLFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, isoFile))
            {
                petSource.Save(fs);

            }

            // Deleting the file and recreating it with CreateNew means the final file holds only
            // the new document, with no leftover bytes from a longer earlier version.
            isoFile.DeleteFile(sXMLFileName);

            using (IsolatedStorageFileStream fs3 = new IsolatedStorageFileStream(sXMLFileName, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, isoFile))
            {
                petSource.Save(fs3);
                fs3.Close();
            }

            isoFile.Dispose();

            // Clears the draft so that returning to this page later reads the saved file; var10 to
            // var12 are not cleared here.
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
        /// Draft tagged "T1"; PopulatePage restores the text fields and only the end date from it.
        /// </summary>
        private void function_LostFocus_First(object sender, RoutedEventArgs e)
        {
            settings.var1 = "T1";
            settings.var2 = tboxMedName.Text;
            settings.var3 = tboxDosage.Text;
            settings.var4 = tboxCondition.Text;
            settings.var5 = textBoxNotes.Text;
            settings.var6 = dpStartDate.Value.ToString();
            settings.var7 = dpMedEndDate.Value.ToString();
            settings.var8 = tboxFrequency.Text;
            settings.var9 = tboxCost.Text;
        }
        /// <summary>
        /// Draft tagged "T2"; PopulatePage restores the text fields and only the start date from
        /// it.
        /// </summary>
        private void function_LostFocus_Last(object sender, RoutedEventArgs e)
        {
            settings.var1 = "T2";
            settings.var2 = tboxMedName.Text;
            settings.var3 = tboxDosage.Text;
            settings.var4 = tboxCondition.Text;
            settings.var5 = textBoxNotes.Text;
            settings.var6 = dpStartDate.Value.ToString();
            settings.var7 = dpMedEndDate.Value.ToString();
            settings.var8 = tboxFrequency.Text;
            settings.var9 = tboxCost.Text;
        }
        /// <summary>
        /// Applies the same digits-and-one-dot filter as tboxDosage_TextChanged; for example,
        /// "12,5.0.1" becomes "125.01".
        /// </summary>
        private void tboxCost_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder res = new StringBuilder();
            bool anythingCut = false;
            bool commaExist = false;
            foreach (char ch in tboxCost.Text)
            {
                if (commaExist)
                {
                    if ("0123456789".Contains(ch.ToString()))
                        res.Append(ch);
                    else
                        anythingCut = true;
                }
                else
                {
                    if ("0123456789.".Contains(ch.ToString()))
                    {
                        res.Append(ch);
                        if (".".Contains(ch.ToString()))
                            commaExist = true;
                    }
                    else
                        anythingCut = true;
                }
            }
            if (anythingCut)
            {
                tboxCost.Text = res.ToString();
                tboxCost.SelectionStart = res.Length;
            }
        }





        //HistoryItems ***************END EVENT HANDLERS**********************

        public class LightDarkImageSource
        {
            public string LightImage { get; set; }
            public string DarkImage { get; set; }

            public string CurrentImage
            {
                get
                {
                    // A missing Application or resource dictionary raises
                    // InvalidOperationException instead of a silent default.
                    if (Application.Current == null)
                        throw new System.InvalidOperationException();

                    if (Application.Current.Resources == null)
                        throw new System.InvalidOperationException();

                    // With no PhoneBackgroundColor resource, the dark image is the default.
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                        return DarkImage;

                    Color bgcolor = (Color)Application
                            .Current
                            .Resources["PhoneBackgroundColor"];

                    // Only opaque black (255, 0, 0, 0) counts as dark, and any other background
                    // colour selects LightImage.
                    if (bgcolor == Color.FromArgb(255, 0, 0, 0))
                        return DarkImage;

                    return LightImage;
                }
            }

            BitmapImage bitmapImage;

            public ImageSource BitmapImage
            {
                get
                {
                    // Created once on first read, so a later change of theme or of LightImage or
                    // DarkImage does not change the image this object returns.
                    if (bitmapImage == null)
                        bitmapImage = new BitmapImage(new Uri(CurrentImage, UriKind.Relative));

                    return bitmapImage;
                }
            }

            ImageBrush imageBrush;

            public ImageBrush ImageBrush
            {
                get
                {
                    // Wraps the cached BitmapImage, so the brush is also fixed by the theme seen
                    // on its first read.
                    if (imageBrush == null)
                        imageBrush = new ImageBrush { ImageSource = BitmapImage };

                    return imageBrush;
                }
            }
        }
    }

}
