/*
 * Windows Phone page that builds its XAML layout and, when the button is clicked, moves to the
 * PGLogin page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
namespace DogManager.Pets
{
    public partial class Settings : PhoneApplicationPage
    {
        public Settings()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The leading slash makes this relative URI start from the app's root rather than from
            // this page's folder.
            NavigationService.Navigate(new Uri("/PGLogin.xaml", UriKind.Relative));
        }
    }
}
