/*
 * Shows the pets kept in isolated storage and links them to the other pages. An index file,
 * pet_list.xml, has one pet element per pet, and each element's text names a separate pet XML
 * file. Loading reads the index (or creates it from a packaged template), and a LINQ query turns
 * each entry into a PetList row by calling GetName. GetName passes breed, gender and type back
 * through the shared sTemp fields, which the query reads right after the call. Selection and the
 * context menu store the chosen file name in fields that the edit, delete and pin handlers read
 * later.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging; //for images
using System.Xml; //for xml
using System.Xml.Linq;
using System.Linq; //for xml file manipulation
using System.Collections.Generic;
using System.Windows.Navigation;
using Microsoft.Phone.Controls; //for PhoneApplicationPage class
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using DogManager.Classes;

namespace DogManager
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Scratch fields filled by GetName for the pet file it read last; callers read them right
        /// after the call, so any later GetName call overwrites them.
        /// </summary>
        private string sTempName;
        private string sTempBreed;
        private string sTempGender;
        private string sTempType;
        /// <summary>
        /// File name of the selected row, set in listBoxPetList_SelectionChanged and read by the
        /// edit and delete buttons; it is null until a row has been selected.
        /// </summary>
        private string sXMLFileName;
        /// <summary>
        /// Arrow image file name for list rows; only the PanoramaBackgroundImage getter sets it,
        /// and it depends on the theme.
        /// </summary>
        private string sArrowColor;
        /// <summary>
        /// File name taken from the Tag of the context menu that opened last; the pin handler reads
        /// it, so Opened must run before the menu item is clicked.
        /// </summary>
        private string sContextMenuFileName;
        /// <summary>
        /// Starts at 0; button1_Click raises it to 1 on the first click, which stops any later
        /// clicks from doing anything.
        /// </summary>
        private int backgroundindex;

        /// <summary>
        /// A new AppSettings for this page; NavigateToPet reads set1 from it and
        /// PhoneApplicationPage_Loaded resets the var fields.
        /// </summary>
        private AppSettings settings = new AppSettings();
        private ImageBrush myBrush = new ImageBrush();

        public MainPage()
        {
            // The brush source is set before InitializeComponent, so it already has an image when
            // the XAML is built.
            myBrush.ImageSource = new BitmapImage(new Uri("/DogManager;component/Images/back4.png", UriKind.Relative));
            InitializeComponent();
        }

        /// <summary>
        /// Each time the page is shown, it sets the background for the current theme and selects
        /// the first row.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            //set the background for the current theme
            string imagePath = PanoramaBackgroundImage;
            Image img = new Image();
            BitmapImage bi = new BitmapImage();
            bi.UriSource = new Uri(imagePath, UriKind.RelativeOrAbsolute);
            img.Stretch = Stretch.UniformToFill;
            img.Source = bi;
            // Only the BitmapImage goes to the XAML brush; the Image created above is just a
            // holder for it.
            mybackground.ImageSource = bi;

            try
            {
                // Selecting index 0 raises SelectionChanged, which stores the first row's file
                // name in sXMLFileName; any exception from this is ignored.
                listBoxPetList.SelectedIndex = 0;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs when the page loads and fills the pet list. It takes one of three paths: the index
        /// has pets, so they are shown; the index is empty, so the welcome prompt appears; or there
        /// is no index, so it is created from the template and the prompt appears.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Resets the settings fields on every load: var1 becomes "F" and var2 to var12 become
            // empty strings.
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

            try
            {
                // Clearing the selection raises SelectionChanged, which tries to select the last
                // row instead.
                listBoxPetList.SelectedIndex = -1;
            }
            catch
            {
            }

            IsolatedStorageFile storageLocation = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument xmlDocument = null;
            string listFileName = "pet_list.xml";
            int petCount = 0;

            if (storageLocation.FileExists(listFileName))
            {
                // Opened before the directory cleanup but read only after it; it is closed once
                // the rows are bound.
                IsolatedStorageFileStream filestream = new IsolatedStorageFileStream(listFileName, FileMode.Open, storageLocation);

                //delete folders whose names contain a dash
                string[] directoryNames = storageLocation.GetDirectoryNames();
                foreach (string directoryName in directoryNames)
                {
                    // Only directories at the root of the store whose names contain a dash are
                    // removed; other directories and all files stay.
                    if (directoryName.Contains("-"))
                    {
                        storageLocation.DeleteDirectory(directoryName);
                    }
                }

                xmlDocument = XDocument.Load(filestream);

                // Counting first lets the method choose, after binding, between showing the list
                // and showing the welcome prompt.
                foreach (XElement pet in xmlDocument.Elements("pets").Descendants("pet"))
                {
                    petCount++;
                }

                // The query is deferred: GetName runs for each pet when the sequence is
                // enumerated, not here. In the initializer, Pet_Name = GetName(...) must come
                // first, because it fills the sTemp fields that the later assignments read.
                // Pet_Type must also come before Pet_Gender, because the Pet_Gender setter uses
                // the type to pick the icon.
                IEnumerable<PetList> petQuery = from query in xmlDocument.Elements("pets").Descendants("pet")
                                                select new PetList()
                                                {
                                                    // The element's text is the pet file name; for
                                                    // example, <pet>rex.xml</pet> gives "rex.xml".
                                                    Pet_FileName = query.Value,
                                                    Pet_Name = GetName(query.Value),
                                                    Pet_Type = sTempType,
                                                    Pet_Gender = sTempGender,
                                                    Pet_Breed = sTempBreed,
                                                    Arrow_Color = sArrowColor
                                                };

                try
                {
                    listBoxPetList.ItemsSource = petQuery;
                }
                catch (Exception ex)
                {
                    // A failure while binding (for example, a pet file that lacks an info element)
                    // is shown as a message and loading goes on; the stream is still closed.
                    string errorMessage = ex.Message;
                    MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK);
                }

                filestream.Close();

                // With at least one pet, the list is shown and the method returns before the
                // welcome prompt.
                if (petCount > 0)
                {
                    PageTitle.Text = "Pet List";
                    listBoxPetList.Visibility = Visibility.Visible;
                    return;
                }

                StartMessage();
                return;
            }

            //first run, create the pet list from the template
            xmlDocument = XDocument.Load("pet_list_start.xml");
            // CreateNew is used because this branch is reached only after FileExists returned
            // false.
            IsolatedStorageFileStream newFileStream = new IsolatedStorageFileStream(listFileName, FileMode.CreateNew, storageLocation);
            xmlDocument.Save(newFileStream);
            newFileStream.Close();
            newFileStream.Dispose();
            StartMessage();
        }

        /// <summary>
        /// Rebuilds the list from pet_list.xml after a change such as a delete. It works like the
        /// loading path but does not clean up directories or create the index, so the index must
        /// already exist or opening it throws.
        /// </summary>
        private void PopulatePage()
        {
            IsolatedStorageFile storageLocation = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument xmlDocument = null;
            string listFileName = "pet_list.xml";
            int petCount = 0;

            IsolatedStorageFileStream filestream = new IsolatedStorageFileStream(listFileName, FileMode.Open, storageLocation);
            xmlDocument = XDocument.Load(filestream);

            foreach (XElement pet in xmlDocument.Elements("pets").Descendants("pet"))
            {
                petCount++;
            }

            IEnumerable<PetList> petQuery = from query in xmlDocument.Elements("pets").Descendants("pet")
                                            select new PetList()
                                            {
                                                Pet_FileName = query.Value,
                                                Pet_Name = GetName(query.Value),
                                                Pet_Type = sTempType,
                                                Pet_Gender = sTempGender,
                                                Pet_Breed = sTempBreed,
                                                Arrow_Color = sArrowColor
                                            };

            try
            {
                listBoxPetList.ItemsSource = petQuery;
            }
            catch
            {
                // Unlike the loading path, the exception text is dropped and a plain "Error"
                // message is shown.
                string errorMessage = "Error";
                MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK);
            }

            filestream.Close();

            if (petCount > 0)
            {
                PageTitle.Text = "Pet List";
                listBoxPetList.Visibility = Visibility.Visible;
                return;
            }

            // Reached when the index has no pet entries, for example after the last pet is
            // deleted; the prompt can navigate away from the page.
            StartMessage();
        }

        //read name, breed, gender and type from a pet file
        private string GetName(string FILE_NAME)
        {
            IsolatedStorageFile storageLocation = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument xmlDocument = null;

            string shortName = FILE_NAME;
            int extensionIndex = shortName.IndexOf(".xml");
            if (extensionIndex >= 0)
            {
                shortName = shortName.Substring(0, extensionIndex);
            }

            string petFile = null;
            if (storageLocation.FileExists(FILE_NAME))
            {
                petFile = FILE_NAME;
            }
            else if (storageLocation.FileExists(shortName))
            {
                petFile = shortName;
            }
            else if (storageLocation.FileExists(FILE_NAME + ".xml"))
            {
                petFile = FILE_NAME + ".xml";
            }

            if (petFile != null)
            {
                // Opened with read/write access, but the file is only read here.
                IsolatedStorageFileStream filestream = new IsolatedStorageFileStream(petFile, FileMode.Open, FileAccess.ReadWrite, storageLocation);
                xmlDocument = XDocument.Load(filestream);

                // Each value is the first matching element under pet/info; if any of the four
                // elements is missing, First() throws and the stream stays open.
                sTempBreed = xmlDocument.Elements("pet").Elements("info").Elements("pet_breed").First().Value;
                sTempGender = xmlDocument.Elements("pet").Elements("info").Elements("pet_gender").First().Value;
                sTempType = xmlDocument.Elements("pet").Elements("info").Elements("pet_type").First().Value;
                sTempName = xmlDocument.Elements("pet").Elements("info").Elements("pet_name").First().Value;

                filestream.Close();
            }
            else
            {
                // When no file matches, the fields are cleared so they hold nothing from an
                // earlier pet.
                sTempName = sTempBreed = sTempGender = sTempType = "";
                MessageBox.Show("file does not exist");
            }

            // Returns the shared sTempName; when no matching file exists the message is shown and
            // the fields are emptied, so the row shows "No name" and no icon.
            return sTempName;
        }

        /// <summary>
        /// Welcome prompt for an empty list. OK goes to the add-pet page; Cancel only changes the
        /// title; any other result leaves the page as it is.
        /// </summary>
        private void StartMessage()
        {
            string message = "Thanks for choosing Pet Buddy, Windows Phone 7 first comprehensive tool for managing your pet(s). To start click on the OK button to create your first pet profile";
            MessageBoxResult result = MessageBox.Show(message, "Hello", MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK)
            {
                NavigationService.Navigate(new Uri("/addPet", UriKind.RelativeOrAbsolute));
                return;
            }

            if (result == MessageBoxResult.Cancel)
            {
                PageTitle.Text = "No pets yet";
            }
        }

        /// <summary>
        /// Turns on the first three app bar buttons on any selection change, even when the
        /// selection is cleared, and records the file name of the newly selected row.
        /// </summary>
        private void listBoxPetList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
            (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = true;
            (ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = true;

            try
            {
                int itemCount = listBoxPetList.Items.Count;
                if (listBoxPetList.SelectedIndex < 0)
                {
                    // When the selection is cleared, this selects the last row, which raises this
                    // handler again and stores that row's file name. For example, with 3 items,
                    // index 2 is chosen; with an empty list, -1 is set again.
                    listBoxPetList.SelectedIndex = itemCount - 1;
                }
                // Throws when AddedItems is empty (a cleared selection); the empty catch keeps the
                // value stored by the nested call.
                sXMLFileName = ((PetList)e.AddedItems[0]).Pet_FileName;
            }
            catch
            {
            }
        }

        private void AppBarAddPet_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/addPet", UriKind.RelativeOrAbsolute));
        }

        private void AppBarEditPet_Click(object sender, EventArgs e)
        {
            // Sends the selected file name in the query string as it is; if nothing was selected,
            // msg is empty.
            NavigationService.Navigate(new Uri("/PetEdit?msg=" + sXMLFileName, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// After confirmation, deletes the selected pet. It removes the pet's pinned tile, removes
        /// its entry from the index, deletes the pet file, writes the index again and rebuilds the
        /// list.
        /// </summary>
        private void AppBarDeletePet_Click(object sender, EventArgs e)
        {
            int petCount = 0;
            string message = "Are you sure you want to delete this pet?";
            MessageBoxResult result = MessageBox.Show(message, "Deleting", MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK)
            {
                //remove the pinned tile of this pet
                ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith("msg=" + sXMLFileName));
                // Tiles are matched by the end of their URI, the same "msg=" suffix that
                // contextMenuAction_Click uses when it pins, so only a tile pinned for this file
                // name is removed.
                if (tile != null)
                {
                    tile.Delete();
                }

                IsolatedStorageFile storageLocation = IsolatedStorageFile.GetUserStoreForApplication();
                XDocument xmlDocument = null;

                IsolatedStorageFileStream filestream = new IsolatedStorageFileStream("pet_list.xml", FileMode.Open, FileAccess.ReadWrite, storageLocation);
                xmlDocument = XDocument.Load(filestream);

                foreach (XElement pet in xmlDocument.Elements("pets").Descendants("pet"))
                {
                    petCount++;
                    // Gets the file name from the element's markup by cutting off the five
                    // characters of "<pet>" and everything from the next "<". For example,
                    // "<pet>rex.xml</pet>" becomes "rex.xml". This works only when the element has
                    // no attributes and no whitespace before its text.
                    string petFileName = pet.ToString();
                    petFileName = petFileName.Substring(5);
                    petFileName = petFileName.Substring(0, petFileName.IndexOf("<"));
                    if (petFileName == sXMLFileName)
                    {
                        petCount--;
                        // Removing inside the loop is followed by break, so enumeration ends right
                        // after the document changes; only the first matching entry is removed.
                        pet.Remove();
                        break;
                    }
                }

                filestream.Close();
                filestream.Dispose();

                // The old index is deleted and a new one is written, so the saved file holds only
                // the edited document.
                storageLocation.DeleteFile("pet_list.xml");
                if (storageLocation.FileExists(sXMLFileName))
                {
                    storageLocation.DeleteFile(sXMLFileName);
                }

                // The store was not disposed earlier, so it is still used here; it is disposed
                // just after, and PopulatePage gets a new store of its own.
                IsolatedStorageFileStream newFileStream = new IsolatedStorageFileStream("pet_list.xml", FileMode.OpenOrCreate, FileAccess.ReadWrite, storageLocation);
                xmlDocument.Save(newFileStream);
                newFileStream.Close();
                storageLocation.Dispose();

                // Rebuilding after the save means the list shows the new index; with no pets left,
                // this also shows the welcome prompt.
                PopulatePage();

                // Edit and delete go off only when no pet is left in the list.
                if (listBoxPetList.Items.Count == 0)
                {
                    ApplicationBarIconButton editButton = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
                    ApplicationBarIconButton deleteButton = ApplicationBar.Buttons[2] as ApplicationBarIconButton;
                    editButton.IsEnabled = false;
                    deleteButton.IsEnabled = false;
                }
            }
        }

        //open the pet whose file name is in the tag
        private void NavigateToPet(FrameworkElement element)
        {
            string petFileName;
            try
            {
                petFileName = element.Tag.ToString();
            }
            catch
            {
                petFileName = "nothing";
            }

            if (settings.set1 == "Panorama")
            {
                NavigationService.Navigate(new Uri("/PetMain2?msg=" + petFileName, UriKind.RelativeOrAbsolute));
                return;
            }

            NavigationService.Navigate(new Uri("/PetMain?msg=" + petFileName, UriKind.RelativeOrAbsolute));
        }

        private void ClickGotoPet(object sender, RoutedEventArgs e)
        {
            NavigateToPet((Button)sender);
        }

        /// <summary>
        /// Handler for mouse events; the overload below, with the same name, takes tap gesture
        /// events. Both open the pet named in the grid's Tag.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            NavigateToPet((Grid)sender);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Only the first click does anything; it sets myBrush to the same back4 image that the
            // constructor used.
            if (backgroundindex == 0)
            {
                backgroundindex++;
                myBrush.ImageSource = new BitmapImage(new Uri("/DogManager;component/Images/back4.png", UriKind.Relative));
            }
        }

        private void AppBarAbout_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/About", UriKind.RelativeOrAbsolute));
        }

        private void ClickClicker(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Clicker1", UriKind.RelativeOrAbsolute));
        }

        public bool LightThemeEnabled
        {
            // True when the phone resource PhoneLightThemeVisibility is Visible, which is how the
            // light theme is detected here; the cast throws if the resource is missing.
            get
            {
                return (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"] == Visibility.Visible;
            }
        }

        public string PanoramaBackgroundImage
        {
            get
            {
                // Besides returning the background, the getter sets sArrowColor, so rows built
                // after any read of this property use the matching arrow.
                bool isLightTheme = LightThemeEnabled;
                string backgroundImage = isLightTheme ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                sArrowColor = isLightTheme ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return backgroundImage;
            }
        }

        private void AppBarAge_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/AgeCalculator", UriKind.RelativeOrAbsolute));
        }

        private void MyContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            Microsoft.Phone.Controls.ContextMenu menu = (Microsoft.Phone.Controls.ContextMenu)sender;
            // The menu's Tag holds the row's file name; it is stored for contextMenuAction_Click,
            // which cannot get the row itself.
            sContextMenuFileName = menu.Tag.ToString();
        }

        //pin the pet to the start screen
        private void contextMenuAction_Click(object sender, RoutedEventArgs e)
        {
            // A tile already pinned for this file name, found by the end of its URI, stops a second
            // pin; nothing happens in that case.
            ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith("msg=" + sContextMenuFileName));
            string tileImage = "";

            if (tile == null)
            {
                // Called only for its side effects, sTempGender and sTempType, which choose the
                // tile icon below.
                GetName(sContextMenuFileName);

                // A gender other than Female or Male, or a type outside the ten cases, leaves
                // tileImage empty. The names here are bare relative file names, unlike the
                // component paths used in PetList.
                switch (sTempGender)
                {
                    case "Female":
                        switch (sTempType)
                        {
                            case "Dog":
                                tileImage = "dog_pink.png";
                                break;
                            case "Cat":
                                tileImage = "cat_pink.png";
                                break;
                            case "Bird":
                                tileImage = "bird_pink.png";
                                break;
                            case "Lizard":
                                tileImage = "lizard_pink.png";
                                break;
                            case "Snake":
                                tileImage = "snake_pink.png";
                                break;
                            case "Turtle":
                                tileImage = "turtle_pink.png";
                                break;
                            case "Rabit":
                                tileImage = "rabit_pink.png";
                                break;
                            case "Fish":
                                tileImage = "fish_pink.png";
                                break;
                            case "Rodent":
                                tileImage = "rat_pink.png";
                                break;
                            case "Other":
                                tileImage = "paw_pink.png";
                                break;
                        }
                        break;
                    case "Male":
                        switch (sTempType)
                        {
                            case "Dog":
                                tileImage = "dog_blue.png";
                                break;
                            case "Cat":
                                tileImage = "cat_blue.png";
                                break;
                            case "Bird":
                                tileImage = "bird_blue.png";
                                break;
                            case "Lizard":
                                tileImage = "lizard_blue.png";
                                break;
                            case "Snake":
                                tileImage = "snake_blue.png";
                                break;
                            case "Turtle":
                                tileImage = "turtle_blue.png";
                                break;
                            case "Rabit":
                                tileImage = "rabit_blue.png";
                                break;
                            case "Fish":
                                tileImage = "fish_blue.png";
                                break;
                            case "Rodent":
                                tileImage = "rat_blue.png";
                                break;
                            case "Other":
                                tileImage = "paw_blue.png";
                                break;
                        }
                        break;
                }

                StandardTileData tileData = new StandardTileData();
                // GetName is read a second time just to get the title; it returns sTempName, which
                // is empty if the file is not found.
                tileData.Title = GetName(sContextMenuFileName);
                // Only the front image depends on the pet; the back of the tile always uses
                // petPaw.png and the title "Pet Buddy".
                tileData.BackBackgroundImage = new Uri("petPaw.png", UriKind.RelativeOrAbsolute);
                tileData.BackgroundImage = new Uri(tileImage, UriKind.RelativeOrAbsolute);
                tileData.BackTitle = "Pet Buddy";

                // Pinned tiles always open PetMain, whatever settings.set1 says, and they use the
                // same "msg=" suffix that the delete handler searches for.
                string tileUri = "/PetMain?msg=" + sContextMenuFileName;
                ShellTile.Create(new Uri(tileUri, UriKind.RelativeOrAbsolute), tileData);
            }
        }

        private void Grid_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigateToPet((Grid)sender);
        }

        /// <summary>
        /// Handler with an empty body, so the mouse event it is attached to has no effect.
        /// </summary>
        private void Donothing(object sender, MouseEventArgs e)
        {
        }

        private void enter_pet(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigateToPet((Grid)sender);
        }

        private void button1_Click_1(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/contacts", UriKind.RelativeOrAbsolute));
        }

        //class for the pet ListBox
        public class PetList
        {
            private string _petName;
            public string Pet_Name
            {
                get
                {
                    return _petName;
                }
                set
                {
                    // A null or empty name is shown as "No name". A name longer than 18 characters
                    // keeps its first 18 and gets "...", so a 20-character name becomes 21
                    // characters.
                    if (value == null | value == "") { _petName = "No name"; }
                    else
                    {
                        _petName = value;
                        //shorten the string if needed
                        if (_petName.Length > 18)
                        {
                            _petName = _petName.Substring(0, 18) + "...";
                        }
                    }
                }
            }
            private string _petGender;
            public string Pet_Gender
            {
                get
                {
                    return _petGender;
                }
                set
                {
                    _petGender = value;
                    // The icon is chosen here, not in the Pet_Type setter, so Pet_Type must be set
                    // first. With an unknown gender or type, _petImage keeps its earlier value,
                    // which is null on a new row.
                    switch (_petGender)
                    {
                        case "Female":
                            switch (_petType)
                            {
                                case "Dog":
                                    _petImage = "/DogManager;component/Images/dog_pink.png";
                                    break;
                                case "Cat":
                                    _petImage = "/DogManager;component/Images/cat_pink.png";
                                    break;
                                case "Bird":
                                    _petImage = "/DogManager;component/Images/bird1_pink.png";
                                    break;
                                case "Lizard":
                                    _petImage = "/DogManager;component/Images/lizard1_pink.png";
                                    break;
                                case "Snake":
                                    _petImage = "/DogManager;component/Images/snake_pink.png";
                                    break;
                                case "Turtle":
                                    _petImage = "/DogManager;component/Images/turtle_pink.png";
                                    break;
                                case "Rabit":
                                    _petImage = "/DogManager;component/Images/rabit_pink.png";
                                    break;
                                case "Fish":
                                    _petImage = "/DogManager;component/Images/fish_pink.png";
                                    break;
                                case "Rodent":
                                    _petImage = "/DogManager;component/Images/rat_pink.png";
                                    break;
                                case "Other":
                                    _petImage = "/DogManager;component/Images/paw1_pink.png";
                                    break;
                            }
                            break;
                        case "Male":
                            switch (_petType)
                            {
                                case "Dog":
                                    _petImage = "/DogManager;component/Images/dog_blue.png";
                                    break;
                                case "Cat":
                                    _petImage = "/DogManager;component/Images/cat_blue.png";
                                    break;
                                case "Bird":
                                    _petImage = "/DogManager;component/Images/bird1_blue.png";
                                    break;
                                case "Lizard":
                                    _petImage = "/DogManager;component/Images/lizard1_blue.png";
                                    break;
                                case "Snake":
                                    _petImage = "/DogManager;component/Images/snake_blue.png";
                                    break;
                                case "Turtle":
                                    _petImage = "/DogManager;component/Images/turtle_blue.png";
                                    break;
                                case "Rabit":
                                    _petImage = "/DogManager;component/Images/rabit_blue.png";
                                    break;
                                case "Fish":
                                    _petImage = "/DogManager;component/Images/fish_blue.png";
                                    break;
                                case "Rodent":
                                    _petImage = "/DogManager;component/Images/rat_blue.png";
                                    break;
                                case "Other":
                                    _petImage = "/DogManager;component/Images/paw1_blue.png";
                                    break;
                            }
                            break;
                    }
                }
            }
            private string _petBreed;
            public string Pet_Breed
            {
                get
                {
                    return _petBreed;
                }
                set
                {
                    _petBreed = value;
                    //shorten the string if needed
                    if (_petBreed.Length > 15)
                    {
                        _petBreed = _petBreed.Substring(0, 15) + "...";
                    }
                }
            }
            private string _petType;
            public string Pet_Type
            {
                get
                {
                    return _petType;
                }
                set
                {
                    _petType = value;
                }
            }
            private string _petfileName;
            public string Pet_FileName
            {
                get
                {
                    return _petfileName;
                }
                set
                {
                    _petfileName = value;
                }
            }
            private string _petImage;
            public string Pet_Image
            {
                get
                {
                    return _petImage;
                }
                set
                {
                    _petImage = value;
                }
            }
            private string _arrowColor;
            public string Arrow_Color
            {
                get
                {
                    return _arrowColor;
                }
                set
                {
                    _arrowColor = value;
                }
            }
            //another image source
            public ImageSource MyImageSource
            {
                get
                {
                    Image img = new Image();
                    BitmapImage bi = new BitmapImage();
                    bi.UriSource = new Uri(_arrowColor, UriKind.RelativeOrAbsolute);
                    img.Stretch = Stretch.UniformToFill;
                    img.Source = bi;
                    return bi;
                }

                set
                {
                }
            }
        }//end of class PetList

        //hold light and dark backgrounds
        public class LightDarkImageSource
        {
            /// <summary>
            /// Gets or sets the URI for a light background image.
            /// </summary>
            public string LightImage { get; set; }

            /// <summary>
            /// Gets or sets the URI for a dark background image.
            /// </summary>
            public string DarkImage { get; set; }

            /// <summary>
            /// Gets the URI for the current background image.
            /// </summary>
            public string CurrentImage
            {
                get
                {
                    // Both checks throw when no application or resource dictionary is available,
                    // such as in a designer.
                    if (Application.Current == null)
                    {
                        throw new InvalidOperationException();
                    }

                    if (Application.Current.Resources == null)
                    {
                        throw new InvalidOperationException();
                    }

                    // A missing PhoneBackgroundColor is treated as the dark theme.
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                    {
                        return DarkImage;
                    }

                    Color backgroundColor = (Color)Application.Current.Resources["PhoneBackgroundColor"];
                    // Only opaque black counts as dark; any other background color picks the light
                    // image.
                    if (backgroundColor == Color.FromArgb(0xFF, 0x00, 0x00, 0x00))
                    {
                        return DarkImage;
                    }
                    else
                    {
                        return LightImage;
                    }
                }
            }

            private BitmapImage bitmapImage;

            /// <summary>
            /// Gets an ImageSource for the current background image.
            /// </summary>
            public ImageSource BitmapImage
            {
                get
                {
                    // The image is built on the first read and cached, so a later change of theme
                    // does not change it.
                    if (bitmapImage == null)
                    {
                        bitmapImage = new BitmapImage(new Uri(CurrentImage, UriKind.Relative));
                    }
                    return bitmapImage;
                }
            }

            private ImageBrush imageBrush;

            /// <summary>
            /// Gets an ImageBrush for the current background image.
            /// </summary>
            public ImageBrush ImageBrush
            {
                get
                {
                    if (imageBrush == null)
                    {
                        // Built from the cached BitmapImage, so the brush keeps the image chosen
                        // on its first read.
                        imageBrush = new ImageBrush { ImageSource = BitmapImage };
                    }
                    return imageBrush;
                }
            }
        } //end of public class LightDarkImageSource
    }
}
