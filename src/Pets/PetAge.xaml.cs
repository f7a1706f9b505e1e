/*
 * Converts a dog's and a cat's age, typed as years plus months, into an equivalent human age. The
 * result is shown as months, as years and months, or as whole years. Each species has a
 * TextChanged handler that strips non-digits from its two boxes and clears both boxes with a
 * message when years exceed 90 or months exceed 1200. It then adds years to months/12 and applies
 * a piecewise linear formula; an empty box counts as zero. On navigation the page paints a
 * theme-dependent background, and the cat handler also opens a developer page when all four boxes
 * hold one fixed combination.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
using System.Windows.Media.Imaging;using System;
using Microsoft.Phone.Tasks;

using System.Windows.Input;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;

namespace DogManager.Pets
{
    public partial class PetAge : PhoneApplicationPage
    {
        /// <summary>
        /// Chooses a light or dark image path from the phone's background colour and caches a
        /// bitmap and a brush built from that path.
        /// </summary>
        public class LightDarkImageSource
        {
            public string LightImage { get; set; }
            public string DarkImage { get; set; }

            /// <summary>
            /// A missing theme colour resource or an opaque black background gives DarkImage; any
            /// other colour gives LightImage. A missing application or resource dictionary throws
            /// InvalidOperationException.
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

                    if ((Color)Application.Current.Resources["PhoneBackgroundColor"] == Color.FromArgb(255, 0, 0, 0))
                    {
                        return DarkImage;
                    }

                    return LightImage;
                }
            }

            /// <summary>
            /// Built from CurrentImage on first read and kept afterwards, so a later theme change
            /// does not reload it; the brush wraps this same bitmap.
            /// </summary>
            private BitmapImage bitmapImage;
            public ImageSource BitmapImage
            {
                get
                {
                    if (bitmapImage == null)
                    {
                        bitmapImage = new BitmapImage(new Uri(CurrentImage, UriKind.Relative));
                    }
                    return bitmapImage;
                }
            }

            private ImageBrush imageBrush;
            public ImageBrush ImageBrush
            {
                get
                {
                    if (imageBrush == null)
                    {
                        imageBrush = new ImageBrush
                        {
                            ImageSource = BitmapImage
                        };
                    }

                    return imageBrush;
                }
            }
        }
        // Constructor
        public PetAge()
        {
            // Creates the XAML-defined controls that the handlers below use by name.
            InitializeComponent();

            
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
           
                // Loads back11 or back8 according to the theme and paints it into the mybackground
                // brush.
                string sImageURI = this.PanoramaBackgroundImage;

                System.Windows.Controls.Image testImage = new System.Windows.Controls.Image();
                BitmapImage myBitMapImage = new BitmapImage();
                myBitMapImage.UriSource = new Uri(sImageURI, UriKind.RelativeOrAbsolute);
                testImage.Stretch = System.Windows.Media.Stretch.UniformToFill;
                testImage.Source = myBitMapImage;
                this.mybackground.ImageSource = myBitMapImage;
            
        }
        /// <summary>
        /// True only when the platform's PhoneLightThemeVisibility resource is Visible, which is
        /// the case under the light theme.
        /// </summary>
        public bool LightThemeEnabled
        {
            get
            {
                Visibility visibility =
             (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"];
                if (visibility == Visibility.Visible)
                    return true;

                else
                    return false;
            }
        }
        /// <summary>
        /// Set as a side effect of reading PanoramaBackgroundImage, to the light or dark arrow file
        /// name.
        /// </summary>
        private string sArrowColor;
        public string PanoramaBackgroundImage
        {
            get
            {
                bool bLight = this.LightThemeEnabled;
                string sImage;
                if (bLight == true)
                    sImage = "/DogManager;component/Images/back11.png";
                else
                    sImage = "/DogManager;component/Images/back8.png";

                if (bLight == true)
                    sArrowColor = "arrow_right_light_noborder.png";
                else
                    sArrowColor = "arrow_right_dark_noborder.png";

                return sImage;
            }
        }

        /// <summary>
        /// Recomputes the dog result from both tbYears and tbMonths each time it runs, so the
        /// outcome does not depend on which box changed. Rewriting or clearing a box here raises
        /// TextChanged again, and that nested run sees text that is already clean.
        /// </summary>
        private void textBoxDog_TextChanged(object sender, TextChangedEventArgs e)
        {

            StringBuilder yearDigits = new StringBuilder();
            StringBuilder monthDigits = new StringBuilder();
            bool bEraseYears = false;
            bool bEraseMonths = false;
            // Every number starts at 0, so a box whose conversion fails adds nothing to the age.
            Double dDogAge=0;
            Double dDogTemp=0;
            Double dDogMonths=0;
            Double dDogYears=0;
            Double dDogHumanAge=0;
            Double dDogAgeInYears=0;
            Double dDogAgeInRoundMonths = 0;
            // Only 0-9 survive; for example "1a2" becomes "12" with the caret at the end. The box
            // is rewritten only when something was dropped, so clean text is not assigned again.
            foreach (char c in tbYears.Text)
            {
                if ("0123456789".Contains(c.ToString()))
                {
                    yearDigits.Append(c);
                }
                else {
                    bEraseYears = true;      
                }
            }
            if(bEraseYears)
            {
                this.tbYears.Text = yearDigits.ToString();
                this.tbYears.SelectionStart = yearDigits.Length;
            }
            try
            {
                if (Convert.ToDouble(tbYears.Text) > 90)
                {
                    string strMessage;
                    strMessage = "The oldest dog was Bluey from Australia lived to be 29! Enter a number less than 90 for years";
                    MessageBox.Show(strMessage, "Age Exceeded", MessageBoxButton.OK);

                    tbYears.Text = "";
                    tbMonths.Text = "";
                }
            }
            catch { }
           
            foreach (char c in tbMonths.Text)
            {
                if ("0123456789".Contains(c.ToString()))
                {
                    monthDigits.Append(c);
                    
                }
                else {
                    bEraseMonths = true;      
                }

                
            }
            if (bEraseMonths)
            {
                this.tbMonths.Text = monthDigits.ToString();
                this.tbMonths.SelectionStart = monthDigits.Length;
            }
           
            // Months are checked on their own, so a yearDigits of 1200 or less is accepted here even
            // when it spans many years.
            try
            {               
                if (Convert.ToDouble(tbMonths.Text) > 1200)
                {
                    string strMessage;
                    strMessage = "The oldest dog was Bluey from Australia lived to be 29! Enter a number less than 1200 for months";
                    MessageBox.Show(strMessage, "Age Exceeded", MessageBoxButton.OK);

                    tbYears.Text = "";
                    tbMonths.Text = "";
                }
            }
            catch { }

            // Reached when either box has text. The empty box stays at 0 because its conversion
            // throws and the exception is caught.
            if (tbYears.Text != "" || tbMonths.Text != "")
            {
                try
                {
                    dDogYears = Convert.ToDouble(tbYears.Text);
                }
                catch
                { }
                try
                {
                     dDogMonths = Convert.ToDouble(tbMonths.Text);
                }
                catch
                { }

                // Months become a fraction of a year with no carry limit, so 0 years 18 months
                // gives 1.5, the same as 1 year 6 months.
                if (dDogMonths > 0)
                {
                    dDogTemp = (dDogMonths / 12);
                }

                dDogAge = dDogYears + dDogTemp;

                // Up to 2 years each dog year counts as 10.5 human years, and after that it is 4
                // per year plus 13. Both branches give 21 at age 2, so the curve has no jump. For
                // example, 3 years gives 25.
                if (dDogAge <= 2)
                {
                    dDogHumanAge = (10.5 * dDogAge);
                }
                else
                {
                    dDogHumanAge = (4 * dDogAge) + 13;
                }

              
                // A human age below 1 needs a dog age under 1/10.5 year. For example, 0 years 0
                // months gives 0 and shows "0 months", while 1 month gives about 0.875, or about
                // 10.5 months before rounding. The return skips the other display branches.
                if (dDogHumanAge < 1)
                {

                    dDogAgeInRoundMonths = dDogHumanAge * 12;
                    dDogAgeInRoundMonths = Math.Round(dDogAgeInRoundMonths, 0);
                    DogAge.Text = dDogAgeInRoundMonths.ToString() + " months";                     
                    textBlock4.Visibility = Visibility.Visible;
                    return;

                }
                else if (Math.Round(dDogHumanAge, 0) != Math.Round(dDogHumanAge, 2))
                {
                    //try to split on "."
                    string strTemp;
                    // This branch runs when the age is not within 0.005 of a whole number, because
                    // then rounding to 0 and to 2 decimals differ. The invariant-culture string is
                    // split at '.': the part before it is the years, and the fraction times 12,
                    // rounded, is the months. For example, 1 year 6 months gives 15.75, shown as
                    // "15 years, 9 months". Invariant culture ensures that '.' is the separator
                    // whatever the phone's locale, which IndexOf and the fraction parse depend on.
                    strTemp = dDogHumanAge.ToString(CultureInfo.InvariantCulture);
                    strTemp =strTemp.Substring(0, strTemp.IndexOf("."));
                    string strFraction = dDogHumanAge.ToString(CultureInfo.InvariantCulture);
                    strFraction = strFraction.Substring(strFraction.IndexOf("."));
                    Double dFraction = Convert.ToDouble(strFraction, CultureInfo.InvariantCulture);
                    dFraction = dFraction * 12;

                    dDogAgeInRoundMonths = Math.Round(dFraction, 0);
                    DogAge.Text = strTemp + " years, " + dDogAgeInRoundMonths.ToString() + " months";
                    textBlock4.Visibility = Visibility.Visible;
                }
                else
                {
                    // Reached when the yearDigits is whole to two decimals, so the text reads as plain
                    // years, for example "21 years".
                    dDogAgeInYears = Math.Round(dDogHumanAge, 2);
                    DogAge.Text = dDogAgeInYears.ToString() + " years"; ;
                    textBlock4.Visibility = Visibility.Visible;
                }
                
            }
            else
            {
                // With both boxes empty, the result text is cleared and its label textBlock4 is
                // hidden.
                DogAge.Text = "";
                textBlock4.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Follows the same steps as the dog handler, but on tbYearsC and tbMonthsC with the cat
        /// formula, and writes to CatAge and textBlock41. The months branch has no early return, so
        /// the four-box check at the end always runs.
        /// </summary>
        private void textBoxCat_TextChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder yearDigits = new StringBuilder();
            StringBuilder monthDigits = new StringBuilder();
            bool bEraseYears = false;
            bool bEraseMonths = false;
            Double dCatAge=0;
            Double dCatTemp = 0;
            Double dCatMonths = 0;
            Double dCatYears = 0;
            Double dCatHumanAge = 0;
            Double dCatAgeInYears = 0;
            Double dCatAgeInRoundMonths = 0;
            foreach (char c in tbYearsC.Text)
            {
                if ("0123456789".Contains(c.ToString()))
                {
                    yearDigits.Append(c);
                }
                else {
                    bEraseYears = true;      
                }

               
            }
            // The box is rewritten only when a non-digit was dropped, and the caret moves to the
            // end of the cleaned text.
            if (bEraseYears)
            {
                this.tbYearsC.Text = yearDigits.ToString();
                this.tbYearsC.SelectionStart = yearDigits.Length;
            }
            
            try
            {
                // An empty box throws FormatException here, which is caught, so the 90-year limit
                // applies only to typed years. Exceeding it clears both cat boxes.
                if (Convert.ToDouble(tbYearsC.Text) > 90)
                {
                    string strMessage;
                    strMessage = "The oldest cat was Creme Puff from Austin, TX lived to be 38! Enter a number less than 90 for years";
                    MessageBox.Show(strMessage, "Age Exceeded", MessageBoxButton.OK);

                    tbYearsC.Text = "";
                    tbMonthsC.Text = "";
                }
            }
            catch { }
           
           foreach (char c in tbMonthsC.Text)
            {
                if ("0123456789".Contains(c.ToString()))
                {
                    monthDigits.Append(c);
                            
                }
                
                else {
                    bEraseMonths = true;      
                }
                

            }
           if (bEraseMonths)
           {
               this.tbMonthsC.Text = monthDigits.ToString();
               this.tbMonthsC.SelectionStart = monthDigits.Length;
           }

           try
           {
               if (Convert.ToDouble(tbMonthsC.Text) > 1200)
               {
                   string strMessage;
                   strMessage = "The oldest cat was Creme Puff from Austin, TX lived to be 38! Enter a number less than 1200 for months";
                   MessageBox.Show(strMessage, "Age Exceeded", MessageBoxButton.OK);

                   tbYearsC.Text = "";
                   tbMonthsC.Text = "";
               }
           }
           catch { }

            // Runs when either cat box has text; the empty one contributes 0 because its
            // conversion fails and is caught.
            if (tbYearsC.Text != "" || tbMonthsC.Text != "")
            {
                try
                {
                    dCatYears = Convert.ToDouble(tbYearsC.Text);
                }
                catch
                { }
                try
                {
                    dCatMonths = Convert.ToDouble(tbMonthsC.Text);
                }
                catch
                { }
                if (dCatMonths > 0)
                {
                    dCatTemp = (dCatMonths / 12);
                }

                dCatAge = dCatYears + dCatTemp;
                // Three linear pieces that meet at their ends. It is 15 per year up to age 1 (15
                // at 1), then 10 per year plus 5 (25 at 2), then 4 per year plus 17. For example,
                // 3 years gives 29 and 1 year 6 months gives 20.
                if (dCatAge <= 1)
                {
                    dCatHumanAge = (15 * dCatAge);
                }
                else if (dCatAge > 1 && dCatAge <= 2)
                {
                    dCatHumanAge = (10 * dCatAge) + 5;
                }
                else
                {
                    dCatHumanAge = (4 * dCatAge) + 17;
                }
                // This is reached only when the cat's total age is 0, because a single month
                // already gives about 1.25. In that case it shows "0 months".
                if (dCatHumanAge < 1) 
                {

                    dCatAgeInRoundMonths = dCatHumanAge * 12;
                    dCatAgeInRoundMonths = Math.Round(dCatAgeInRoundMonths, 0);
                    CatAge.Text = dCatAgeInRoundMonths.ToString() + " months";
                    textBlock41.Visibility = Visibility.Visible;
                }
                else if (Math.Round(dCatHumanAge, 0) != Math.Round(dCatHumanAge, 2))
                {
                    //try to split on "."
                    string strTemp;
                    // Splits at '.' as in the dog branch; for example, 1 year 3 months gives 17.5,
                    // shown as "17 years, 6 months".
                    strTemp = dCatHumanAge.ToString(CultureInfo.InvariantCulture);
                    strTemp =strTemp.Substring(0, strTemp.IndexOf("."));
                    string strFraction = dCatHumanAge.ToString(CultureInfo.InvariantCulture);
                    strFraction = strFraction.Substring(strFraction.IndexOf("."));
                    Double dFraction = Convert.ToDouble(strFraction, CultureInfo.InvariantCulture);
                    dFraction = dFraction * 12;

                    dCatAgeInRoundMonths = Math.Round(dFraction, 0);
                    CatAge.Text = strTemp + " years, " + dCatAgeInRoundMonths.ToString() + " months";
                    textBlock41.Visibility = Visibility.Visible;
                }
                else
                {
                    // For example, 2 years gives exactly 25, shown as "25 years".
                    dCatAgeInYears = Math.Round(dCatHumanAge, 2);
                    CatAge.Text = dCatAgeInYears.ToString() + " years"; ;

                    textBlock41.Visibility = Visibility.Visible;
                }

                
                 
            }
            else
            {
                CatAge.Text = "";
                textBlock41.Visibility = Visibility.Collapsed;
            }

            // Compares the exact text of all four boxes, dog boxes included, so leading zeros
            // count; the digit filter keeps them as typed. It is checked only when this handler
            // runs, after the cat result is shown. Assigning Text raises TextChanged on each box
            // before the page navigates to the "/Developer" relative URI.
            if (tbYears.Text == "019" && tbMonths.Text == "077" && tbYearsC.Text == "053" && tbMonthsC.Text == "058")
            {
                //clear values
                tbYears.Text = "";
                tbMonths.Text = "";
                tbYearsC.Text = "";
                tbMonthsC.Text = "";
                //call developer page
                this.NavigationService.Navigate(new Uri("/Developer", UriKind.RelativeOrAbsolute));
            }
            
        }

        /// <summary>
        /// Reads the pressed key into a local and has no other effect, so input is neither blocked
        /// nor changed.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;
        }



        /// <summary>
        /// Pops back to the previous page on the navigation stack.
        /// </summary>
        private void ClickGoBack(object sender, EventArgs e)
        {
            this.NavigationService.GoBack();
        }
    }
}
