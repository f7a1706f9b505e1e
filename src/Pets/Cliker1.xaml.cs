/*
 * Plays a two-part clicker sound and shows a background that follows the phone's light or dark
 * theme. The constructor loads two XNA SoundEffects from app resources and starts a 50 ms timer
 * that pumps the XNA dispatcher, which XNA audio needs inside a Silverlight phone app. The input
 * handlers play the down sound on press, key or pointer entry, and the up sound on release or
 * click. On each navigation, the theme's background path from PanoramaBackgroundImage is loaded
 * into mybackground. The nested LightDarkImageSource picks a light or dark image path from the
 * PhoneBackgroundColor resource and caches a bitmap and brush for it.
 */
using Microsoft.Phone.Controls;
using System.Windows;
using System;
using System.Windows.Navigation;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using DogManager.Classes;
namespace DogManager.Pets
{
    public partial class Cliker1 : PhoneApplicationPage
    {
        /// <summary>
        /// Each field stays null if its resource fails to load; every play handler then catches the
        /// resulting NullReferenceException and shows a message instead of crashing.
        /// </summary>
        private SoundEffect clickerDownSound;
        private SoundEffect clickerUpSound;
        public Cliker1()
        {
            this.InitializeComponent();
            // A load failure shows a message box from inside the constructor but does not stop the
            // page from being built.
            this.LoadSound("Resources/clickerDown.wav", out clickerDownSound);
            this.LoadSound("Resources/clickerUp.wav", out clickerUpSound);
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            // XNA's FrameworkDispatcher.Update must run regularly for SoundEffect playback to work
            // outside an XNA game loop; 50 ms gives about 20 updates per second, and any exception
            // it throws is swallowed so the timer keeps running.
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(50);
            dispatcherTimer.Tick +=
            delegate
            {
                try { FrameworkDispatcher.Update(); }
                catch { }
            };
            dispatcherTimer.Start();

        }

        /// <summary>
        /// Runs on every navigation to the page, including a return by Back, so the background is
        /// taken from whichever theme is current at that moment.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Image backgrounder = new Image();

            BitmapImage PanoramaBackgroundImage_newImg = new BitmapImage();
            // RelativeOrAbsolute lets the component-style path be used as given, for example
            // /DogManager;component/Images/back8.png in the dark theme.
            PanoramaBackgroundImage_newImg.UriSource = new Uri(PanoramaBackgroundImage, UriKind.RelativeOrAbsolute);

            backgrounder.Stretch = Stretch.UniformToFill;
            backgrounder.Source = PanoramaBackgroundImage_newImg;

            // mybackground comes from the page's XAML markup; its ImageSource takes the same
            // bitmap built above.
            mybackground.ImageSource = PanoramaBackgroundImage_newImg;
        }
        private string sArrowColor;

        /// <summary>
        /// True when the light theme is on, read from the platform's PhoneLightThemeVisibility
        /// resource; the cast expects that resource to hold a Visibility.
        /// </summary>
        public bool LightThemeEnabled
        {
            get
            {
                return ((Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible);
            }
        }

        /// <summary>
        /// Get the background image path for the current light or dark theme
        /// </summary>
        public string PanoramaBackgroundImage
        {
            get
            {
                // Reading this property also sets sArrowColor, so the arrow file name tracks the
                // theme seen at the last read; light gives back11.png with
                // arrow_right_light_noborder.png, dark gives back8.png with
                // arrow_right_dark_noborder.png.
                bool isLightTheme = LightThemeEnabled;
                string strPanoramaBackgroundImage = isLightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                sArrowColor = isLightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return strPanoramaBackgroundImage;
            }
        }
        /// <summary>
        /// Loads a WAV resource packaged with the app into an XNA SoundEffect. If the path names no
        /// resource, GetResourceStream returns null, and reading its Stream throws the
        /// NullReferenceException caught below, so Sound stays null and a message is shown; other
        /// exception types are not caught here.
        /// </summary>
        private void LoadSound(string SoundFilePath, out SoundEffect Sound)
        {
            Sound = null;
            try
            {
                Uri soundFileUri = new Uri(SoundFilePath, UriKind.Relative);
                StreamResourceInfo streamResourceInfo = Application.GetResourceStream(soundFileUri);
                Sound = SoundEffect.FromStream(streamResourceInfo.Stream);
                streamResourceInfo.Stream.Close();
            }
            catch (NullReferenceException)
            {
                MessageBox.Show("Couldn't load sound " + SoundFilePath);
            }
        }

        /// <summary>
        /// LoadSound reports its own failure and leaves Sound null, so CreateInstance then throws,
        /// a second message is shown, and SoundInstance stays null.
        /// </summary>
        private void LoadSoundInstance(string SoundFilePath, out SoundEffect Sound, out SoundEffectInstance SoundInstance)
        {
            Sound = null;
            SoundInstance = null;

            try
            {
                LoadSound(SoundFilePath, out Sound);
                SoundInstance = Sound.CreateInstance();
            }
            catch (NullReferenceException)
            {
                MessageBox.Show("Couldn't load sound instance " + SoundFilePath);
            }
        }

        /// <summary>
        /// If clickerUpSound failed to load, calling Play on null throws and the user sees a
        /// message; each handler below follows the same pattern.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try { clickerUpSound.Play(); }
            catch (NullReferenceException) { MessageBox.Show("Can't Click, sound is null."); }
        }

        /// <summary>
        /// Returns to the previous page in the back stack; GoBack throws if there is no earlier
        /// entry.
        /// </summary>
        private void ClickGoBack(object sender, EventArgs e)
        {
           
            NavigationService.GoBack();
        }

        /// <summary>
        /// Keyboard handler for the down sound; button1_Click2 pairs with it by playing the up
        /// sound.
        /// </summary>
        private void button1_Click1(object sender, KeyEventArgs e)
        {
            try { clickerDownSound.Play(); }
            catch (NullReferenceException) { MessageBox.Show("Can't Click, sound is null."); }
        }

        private void button1_Click2(object sender, KeyEventArgs e)
        {
            try { clickerUpSound.Play(); }
            catch (NullReferenceException) { MessageBox.Show("Can't Click, sound is null."); }
        }

        /// <summary>
        /// Pressing plays the down sound and Button_MouseLeftButtonUp plays the up sound, giving
        /// the two halves of one clicker press.
        /// </summary>
        private void Button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try { clickerDownSound.Play(); }
            catch (NullReferenceException) { MessageBox.Show("Can't Click, sound is null."); }
        }

        private void Button_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try { clickerUpSound.Play(); }
            catch (NullReferenceException) { MessageBox.Show("Can't Click, sound is null."); }
        }

        /// <summary>
        /// Entering the button area also plays the down sound, so sliding a finger onto the button
        /// sounds the first half without a fresh press.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            try { clickerDownSound.Play(); }
            catch (NullReferenceException) { MessageBox.Show("Can't Click, sound is null."); }
        }

        /// <summary>
        /// LightImage and DarkImage must be set before BitmapImage or ImageBrush is first read,
        /// since the chosen image is fixed at that moment.
        /// </summary>
        public class LightDarkImageSource
        {

            // Private fields
            private BitmapImage bitmapImage;
            private ImageBrush imageBrush;

            // Properties
            public string LightImage { get; set; }
            public string DarkImage { get; set; }

            /// <summary>
            /// Re-evaluated on every read, unlike BitmapImage, which keeps its first result; only
            /// exactly opaque black counts as dark, so a background of (255, 0, 0, 1) selects
            /// LightImage.
            /// </summary>
            public string CurrentImage
            {
                get
                {
                    // Sanity check - Does the current consumer
                    // of this class even have a value for
                    // Application.Current?
                    if (Application.Current == null)
                    {
                        throw new InvalidOperationException();
                    }

                    // Sanity check - Does the app have a
                    // resources collection?
                    if (Application.Current.Resources == null)
                    {
                        throw new InvalidOperationException();
                    }

                    // Ok, the app has resources available.
                    // Check to see if it has a resource named
                    // PhoneBackgroundColor ...
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                    {
                        // .. well, it doesn't.  Dark Theme is running in the background,
                        // Send back the image of whatever you have made for the dark theme.
                        return (this.DarkImage);
                    }
                    else
                    {
                        // Yep, the app has a resource named PhoneBackgroundColor.
                        // Check to see if the value of PhoneBackgroundColor = Colors.Black,
                        // meaning that we're still using the Dark Theme ...
                        Color backColor = (Color)Application.Current.Resources["PhoneBackgroundColor"];
                        if (backColor == Color.FromArgb(255, 0, 0, 0))
                        {
                            // Yep, we're still using Dark Theme.
                            // Return the Uri of whatever you've made for the dark theme.
                            return (this.DarkImage);
                        }
                        // Nope, we aren't using Dark Theme.  We're using the Light Theme!
                        // Return the Light Theme's image!
                        return (this.LightImage);
                    }
                }
            }


            /// <summary>
            /// Built on first read from CurrentImage as a relative Uri and then cached, so later
            /// theme changes or edits to LightImage and DarkImage are not reflected; a null path
            /// makes the Uri constructor throw.
            /// </summary>
            public ImageSource BitmapImage
            {
                get
                {
                    if (this.bitmapImage == null)
                    {
                        this.bitmapImage = new BitmapImage(new Uri(this.CurrentImage, UriKind.Relative));
                    }
                    return (bitmapImage);
                }
            }


            /// <summary>
            /// Wraps the cached BitmapImage, so the brush and the bitmap share one image; reading
            /// this first also creates the bitmap.
            /// </summary>
            public ImageBrush ImageBrush
            {
                get
                {
                    if (this.imageBrush == null)
                    {
                        this.imageBrush = new ImageBrush()
                        {
                            ImageSource = this.BitmapImage
                        };
                    }
                    return (this.imageBrush);
                }
            }

        }
    }
}
