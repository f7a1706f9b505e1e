/*
 * Handles Live sign-in on the start page. When the sign-in control reports a connected session,
 * the session is stored on the app object, the content and upload buttons appear, and a request
 * for the "me" profile fills in a greeting. Any other status hides those controls and clears the
 * shared session and client.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Live;
using Microsoft.Live.Controls;

namespace DogManager
{
    public partial class SkyDrive_Start : PhoneApplicationPage
    {
        /// <summary>
        /// Recreated for each connected session and set to null on sign-out; each new client gets
        /// its own GetCompleted handler.
        /// </summary>
        LiveConnectClient client;
        public SkyDrive_Start()
        {
            InitializeComponent();
        }

        private void btnSignin_SessionChanged(object sender, Microsoft.Live.Controls.LiveConnectSessionChangedEventArgs e)
        {
            if (e.Status == LiveConnectSessionStatus.Connected)
            {
                client = new LiveConnectClient(e.Session);
                // Stored on the application object so it outlives this page; it is set before the
                // buttons that navigate away become visible.
                App.Current.LiveSession = e.Session;
                txtLoginResult.Text = "Signed in.";
                txtWelcome.Visibility = Visibility.Visible;
                btnShowContent.Visibility = Visibility.Visible;
                btnAddFile.Visibility = Visibility.Visible;
                client.GetCompleted +=
                new EventHandler<LiveOperationCompletedEventArgs>(OnGetCompleted);
                // The handler is attached before GetAsync starts; "me" requests the signed-in
                // user's own profile.
                client.GetAsync("me");
            }
            else
            {
                txtLoginResult.Text = "Not signed in.";
                txtWelcome.Visibility = Visibility.Collapsed;
                btnShowContent.Visibility = Visibility.Collapsed;
                btnAddFile.Visibility = Visibility.Collapsed;
                App.Current.LiveSession = null;
                client = null;
            }
        }
        private void OnGetCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // If both name keys exist but either value is null, the welcome text is left
                // unchanged; only missing keys give the generic greeting. For example, first_name
                // A and last_name B give "Hello, A B!".
                if (e.Result.ContainsKey("first_name") && e.Result.ContainsKey("last_name"))
                {
                    if (e.Result["first_name"] != null && e.Result["last_name"] != null)
                    {
                        txtWelcome.Text = "Hello, " + e.Result["first_name"].ToString() + " " +
                            e.Result["last_name"].ToString() + "!";
                    }
                }
                else
                {
                    txtWelcome.Text = "Hello, signed-in user!";
                }
            }
            else
            {
                txtWelcome.Text =
                  "Error calling API: " + e.Error.ToString();
            }
        }

        private void btnShowContent_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Content.xaml", UriKind.Relative));
        }

        private void btnAddFile_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/AddFile.xaml", UriKind.Relative));
        }
    }
}
