/*
 * Edits one growth record of a pet, kept in an XML file in isolated storage and chosen by the
 * "filename" and "guid" query string values. OnNavigatedTo reads those values, sets a background
 * that depends on the theme and calls PopulatePage. PopulatePage fills the form from a snapshot in
 * the settings object's var1 to var10, or from the matching growth element when var1 is not "T".
 * function_LostFocus writes that snapshot, while PopulatePage, the back key and ClickSaveGrowth
 * reset it. ClickSaveGrowth writes the form back into the matching element and rewrites the file,
 * and the TextChanged handlers strip the measurement boxes to digits with at most one decimal
 * point.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using System.IO;
using DogManager.Classes;

namespace DogManager.Pets
{
    public partial class EditGrowth : PhoneApplicationPage
    {
        /// <summary>
        /// Shared snapshot slots: var1 is "T" while unsaved form values sit in var2 to var10, and
        /// "F" otherwise.
        /// </summary>
        AppSettings settings = new AppSettings();
        /// <summary>
        /// Isolated-storage path of the XML file, taken from the "filename" query key; it stays
        /// null if the key is missing, and then the file opens below throw.
        /// </summary>
        string sXMLFileName;
        /// <summary>
        /// The grow_guid value that picks which growth element is shown and saved, taken from the
        /// "guid" query key.
        /// </summary>
        string SELECTION_GUID;
        /// <summary>
        /// Set by PanoramaBackgroundImage to a light or dark arrow image file name, depending on
        /// the theme.
        /// </summary>
        string sArrowColor;

        public EditGrowth()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Both keys must be read before PopulatePage, which needs them to find the file and
            // the record; TryGetValue leaves a field null when its key is absent.
            NavigationContext.QueryString.TryGetValue("filename", out sXMLFileName);
            NavigationContext.QueryString.TryGetValue("guid", out SELECTION_GUID);

            // Reading this property also sets sArrowColor as a side effect.
            string backImage = PanoramaBackgroundImage;

            System.Windows.Controls.Image im = new System.Windows.Controls.Image();
            BitmapImage dummyBitmap = new BitmapImage();
            // The "/DogManager;component/..." form points to a resource inside the app assembly,
            // so the URI stays relative.
            dummyBitmap.UriSource = new Uri(backImage, UriKind.RelativeOrAbsolute);
            im.Stretch = System.Windows.Media.Stretch.UniformToFill;
            im.Source = dummyBitmap;
            // The bitmap reaches the page only through this line, as the source of the
            // mybackground brush.
            mybackground.ImageSource = dummyBitmap;

            // This runs on every arrival at the page, including a return from a picker page, which
            // is why PopulatePage first checks for a snapshot.
            PopulatePage();
        }

        public bool LightThemeEnabled
        {
            // Reads the platform resource PhoneLightThemeVisibility, which is Visible under the
            // light theme; the cast throws if the resource is missing or is not a Visibility.
            get { return (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible; }
        }

        public string PanoramaBackgroundImage
        {
            get
            {
                // The light theme picks back11.png and the light arrow; the dark theme picks
                // back8.png and the dark arrow.
                bool bLight = LightThemeEnabled;
                string sReturn = bLight ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                sArrowColor = bLight ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return sReturn;
            }
        }

        /// <summary>
        /// Holds a light and a dark image path and chooses one by the phone background colour; the
        /// bitmap and the brush are built on first read and then cached.
        /// </summary>
        public class LightDarkImageSource
        {

            public string LightImage { get; set; }
            public string DarkImage { get; set; }
            public string CurrentImage
            {
                get
                {
                    if (Application.Current == null)
                        throw new InvalidOperationException();
                    if (Application.Current.Resources == null)
                        throw new InvalidOperationException();
                    // When the PhoneBackgroundColor resource is absent, the dark image is assumed.
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                        return DarkImage;
                    var currentColor = (Color)Application.Current.Resources["PhoneBackgroundColor"];
                    // Only opaque pure black counts as dark; any other colour, such as white (255,
                    // 255, 255, 255), selects LightImage.
                    return (currentColor == Color.FromArgb(255, 0x00, 0x00, 0x00)) ? DarkImage : LightImage;
                }
            }

            private BitmapImage bitmapImage;
            public ImageSource BitmapImage
            {
                get
                {
                    // The bitmap is cached on first access, so a later theme change does not
                    // switch it; CurrentImage must be a relative URI.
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
                    // The brush wraps the cached bitmap, so the brush and BitmapImage share one
                    // image.
                    if (imageBrush == null)
                        imageBrush = new ImageBrush { ImageSource = BitmapImage };
                    return imageBrush;
                }
            }
        }

        private void PopulatePage()
        {
            string sGrowthDate;
            IsolatedStorageFile isf;
            XDocument xGrowthDoc;
            IsolatedStorageFileStream isfs;
            DateTime dateGrow;

            // "T" means function_LostFocus stored the form earlier and the page is being shown
            // again; the snapshot wins so that unsaved edits are not replaced by the file's
            // values.
            if (settings.var1 == "T")
            {
                tboxWeight.Text = settings.var2;
                tboxLenth.Text = settings.var3;
                tboxWidth.Text = settings.var4;
                tboxHight.Text = settings.var5;
                textBoxNotes.Text = settings.var6;
                // Assigning the stored strings back to SelectedItem relies on the picker items
                // being the same strings that ToString produced when the snapshot was taken.
                listPickerWeight.SelectedItem = settings.var7;
                listPickerHeight.SelectedItem = settings.var8;
                listPickerLenth.SelectedItem = settings.var9;
                listPickerWidth.SelectedItem = settings.var10;
            }
            else
            {
                isf = IsolatedStorageFile.GetUserStoreForApplication();
                xGrowthDoc = null;
                // FileMode.Open throws if the file does not exist.
                isfs = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, isf);
                xGrowthDoc = XDocument.Load(isfs);
                // Each field repeats the same query: it scans pet/grows/growth elements in
                // document order and takes the first whose grow_guid equals SELECTION_GUID. With
                // no match, FirstOrDefault returns null and the Element call throws
                // NullReferenceException. A growth element without grow_guid, or without the
                // requested child, also throws on .Value.
                tboxWeight.Text = ((from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
                                    where x.Element("grow_guid").Value == SELECTION_GUID
                                    select x).FirstOrDefault()).Element("grow_weight").Value;
                // Unit fields end in "U" and hold text that must match a picker item.
                listPickerWeight.SelectedItem = ((from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
                                                  where x.Element("grow_guid").Value == SELECTION_GUID
                                                  select x).FirstOrDefault()).Element("grow_weightU").Value;

                tboxHight.Text = ((from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
                                   where x.Element("grow_guid").Value == SELECTION_GUID
                                   select x).FirstOrDefault()).Element("grow_height").Value;
                listPickerHeight.SelectedItem = ((from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
                                                  where x.Element("grow_guid").Value == SELECTION_GUID
                                                  select x).FirstOrDefault()).Element("grow_heightU").Value;

                tboxLenth.Text = ((from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
                                   where x.Element("grow_guid").Value == SELECTION_GUID
                                   select x).FirstOrDefault()).Element("grow_length").Value;
                listPickerLenth.SelectedItem = ((from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
                                                 where x.Element("grow_guid").Value == SELECTION_GUID
                                                 select x).FirstOrDefault()).Element("grow_lengthU").Value;

                textBoxNotes.Text = ((from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
                                      where x.Element("grow_guid").Value == SELECTION_GUID
                                      select x).FirstOrDefault()).Element("grow_notes").Value;

                tboxWidth.Text = ((from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
                                   where x.Element("grow_guid").Value == SELECTION_GUID
                                   select x).FirstOrDefault()).Element("grow_width").Value;
                listPickerWidth.SelectedItem = ((from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
                                                 where x.Element("grow_guid").Value == SELECTION_GUID
                                                 select x).FirstOrDefault()).Element("grow_widthU").Value;


                sGrowthDate = ((from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
                                where x.Element("grow_guid").Value == SELECTION_GUID
                                select x).FirstOrDefault()).Element("grow_date").Value;

                // Parsed with the current culture, which is the same culture used by the ToString
                // call that wrote the value in ClickSaveGrowth; text in another format throws
                // FormatException.
                dateGrow = DateTime.Parse(sGrowthDate);
                dpGrowthDate.Value = dateGrow;
                isfs.Close();
                isfs.Dispose();
                isf.Dispose();
            }
            // Clearing the snapshot after use means the next arrival reloads from the file, unless
            // a LostFocus writes a new snapshot first.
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

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Clears var1 to var12, two more slots than the other reset blocks, so no snapshot
            // value remains after leaving by the back key.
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
            // GoBack is called directly, and the event is cancelled.
            e.Cancel = true;
            NavigationService.GoBack();
        }

        /// <summary>
        /// Copies ten form values into the matching growth element, rewrites the file, clears the
        /// snapshot and goes back. Every unit picker needs a selected item, because ToString on a
        /// null SelectedItem throws. The same lookup rules as in PopulatePage apply: a missing
        /// record or child element throws before anything is written.
        /// </summary>
        private void ClickSaveGrowth(object sender, EventArgs e)
        {
            //okay, grab the document, and when we find the correct record, we update the values.
            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument xGrowthDoc = null;
            // Opened with ReadWrite so the same stream can take the first Save after loading.
            IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(sXMLFileName, FileMode.Open, FileAccess.ReadWrite, isf);
            xGrowthDoc = XDocument.Load(isfs);

            (from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
             where x.Element("grow_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("grow_weight").Value = tboxWeight.Text;
            (from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
             where x.Element("grow_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("grow_weightU").Value = listPickerWeight.SelectedItem.ToString();

            (from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
             where x.Element("grow_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("grow_height").Value = tboxHight.Text;
            (from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
             where x.Element("grow_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("grow_heightU").Value = listPickerHeight.SelectedItem.ToString();

            (from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
             where x.Element("grow_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("grow_length").Value = tboxLenth.Text;
            (from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
             where x.Element("grow_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("grow_lengthU").Value = listPickerLenth.SelectedItem.ToString();

            (from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
             where x.Element("grow_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("grow_width").Value = tboxWidth.Text;
            (from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
             where x.Element("grow_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("grow_widthU").Value = listPickerWidth.SelectedItem.ToString();

            (from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
             where x.Element("grow_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("grow_notes").Value = textBoxNotes.Text;
            
            (from x in xGrowthDoc.Descendants("pet").Descendants("grows").Descendants("growth")
             where x.Element("grow_guid").Value == SELECTION_GUID
             select x).FirstOrDefault().Element("grow_date").Value = dpGrowthDate.Value.ToString();
            // After Load the stream sits at its end, so this Save writes after the loaded bytes.
            // The file is then deleted and written again below, so the stored file holds only the
            // second Save.
            xGrowthDoc.Save(isfs);
            isfs.Close();
            isfs.Dispose();
            // Deleting first makes OpenOrCreate start from an empty file; opening the existing
            // file would keep old bytes past the end of shorter new content.
            isf.DeleteFile(sXMLFileName);

            IsolatedStorageFileStream isfssave = new IsolatedStorageFileStream(sXMLFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, isf);
            xGrowthDoc.Save(isfssave);
            isfssave.Close();
            isf.Dispose();


            // The reset makes the next visit read the just-saved file instead of an old snapshot.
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
            NavigationService.GoBack();
        }

        /// <summary>
        /// Every text box, list picker and the date picker call this on LostFocus. It snapshots the
        /// whole form but the date, because leaving a field to open a picker is the moment the
        /// page may be left.
        /// SelectedItem must be non-null here, or ToString throws.
        /// </summary>
        private void function_LostFocus(object sender, RoutedEventArgs e)
        {
            // The slot mapping must mirror PopulatePage: var2 weight, var3 length, var4 width,
            // var5 height, var6 notes, var7 weight unit, var8 height unit, var9 length unit, var10
            // width unit. With no slot for the date, a restore from a snapshot leaves dpGrowthDate
            // untouched.
            settings.var1 = "T";
            settings.var2 = tboxWeight.Text;
            settings.var3 = tboxLenth.Text;
            settings.var4 = tboxWidth.Text;
            settings.var5 = tboxHight.Text;
            settings.var6 = textBoxNotes.Text;
            settings.var7 = listPickerWeight.SelectedItem.ToString();
            settings.var8 = listPickerHeight.SelectedItem.ToString();
            settings.var9 = listPickerLenth.SelectedItem.ToString();
            settings.var10 = listPickerWidth.SelectedItem.ToString();
        }

        /// <summary>
        /// Keeps digits and the first '.', and after that lets only digits through, so later dots
        /// and other characters are dropped. For "12a.5.3": '1' and '2' are kept, 'a' is dropped,
        /// '.' is kept and sets decimals, '5' is kept, the second '.' is dropped and '3' is kept,
        /// giving "12.53".
        /// </summary>
        private void tboxWeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder result = new StringBuilder();
            bool changed = false;
            bool decimals = false;
            foreach (char character in tboxWeight.Text)
            {
                if (decimals)
                {
                    if ("0123456789".Contains(character.ToString()))
                    {
                        result.Append(character);
                        continue;
                    }
                    else
                    {
                        changed = true;
                        continue;
                    }
                }
                if ("0123456789.".Contains(character.ToString()))
                {
                    result.Append(character);
                    // A dot starts the fractional part, where the branch above rejects every later
                    // dot.
                    if (".".Contains(character.ToString()))
                        decimals = true;
                    continue;
                }
                changed = true;
            }
            // Text is rewritten only when something was dropped. The assignment raises TextChanged
            // again, but that pass finds nothing to strip, so the recursion stops.
            if (changed)
            {
                tboxWeight.Text = result.ToString();
                // Puts the caret after the last kept character so typing carries on at the end.
                tboxWeight.SelectionStart = result.Length;
            }
        }

        /// <summary>
        /// Same filter as tboxWeight_TextChanged, applied to tboxLenth; for example "3..5" becomes
        /// "3.5".
        /// </summary>
        private void tboxLenth_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder result = new StringBuilder();
            bool changed = false;
            bool decimals = false;
            foreach (char character in tboxLenth.Text)
            {
                if (decimals)
                {
                    if ("0123456789".Contains(character.ToString()))
                    {
                        result.Append(character);
                        continue;
                    }
                    else
                    {
                        changed = true;
                        continue;
                    }
                }
                if ("0123456789.".Contains(character.ToString()))
                {
                    result.Append(character);
                    if (".".Contains(character.ToString()))
                        decimals = true;
                    continue;
                }
                changed = true;
            }
            // The box is rewritten only when a character was removed, which ends the nested
            // TextChanged call.
            if (changed)
            {
                tboxLenth.Text = result.ToString();
                tboxLenth.SelectionStart = result.Length;
            }
        }

        /// <summary>
        /// Same filter for tboxWidth; text with no dot, such as "4x2", keeps only its digits,
        /// giving "42".
        /// </summary>
        private void tboxWidth_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder result = new StringBuilder();
            bool changed = false;
            bool decimals = false;
            foreach (char character in tboxWidth.Text)
            {
                if (decimals)
                {
                    if ("0123456789".Contains(character.ToString()))
                    {
                        result.Append(character);
                        continue;
                    }
                    else
                    {
                        changed = true;
                        continue;
                    }
                }
                if ("0123456789.".Contains(character.ToString()))
                {
                    result.Append(character);
                    if (".".Contains(character.ToString()))
                        decimals = true;
                    continue;
                }
                changed = true;
            }
            if (changed)
            {
                tboxWidth.Text = result.ToString();
                tboxWidth.SelectionStart = result.Length;
            }
        }

        /// <summary>
        /// Same filter for tboxHight; an empty box produces no change and leaves Text alone.
        /// </summary>
        private void tboxHight_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder result = new StringBuilder();
            bool changed = false;
            bool decimals = false;
            foreach (char character in tboxHight.Text)
            {
                if (decimals)
                {
                    if ("0123456789".Contains(character.ToString()))
                    {
                        result.Append(character);
                        continue;
                    }
                    else
                    {
                        changed = true;
                        continue;
                    }
                }
                if ("0123456789.".Contains(character.ToString()))
                {
                    result.Append(character);
                    if (".".Contains(character.ToString()))
                        decimals = true;
                    continue;
                }
                changed = true;
            }
            // Rewriting Text re-enters this handler once, and the cleaned text passes unchanged on
            // that second run.
            if (changed)
            {
                tboxHight.Text = result.ToString();
                tboxHight.SelectionStart = result.Length;
            }
        }
    }
}
