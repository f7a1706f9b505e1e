/*
 * Runs an about and settings page that also backs up pet records to SkyDrive and restores them. On
 * each visit it picks a theme-matched background and shows the saved interface choice. Export is a
 * chain of Live callbacks: create the backup folder, find its id in the drive root, list its
 * files, then upload each pet's XML under a timestamped name. Import finds the same folder, keeps
 * the newest backup per pet by the time encoded in its name, downloads them one at a time and adds
 * any pet whose guid file is not yet in pet_list.xml. The client, folderID, data, newestBackups
 * and the two counters carry state between these callbacks, and the client field is only set once
 * sign-in has connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Info;
using Microsoft.Advertising.Mobile.UI;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Live;
using Microsoft.Live.Controls;


namespace DogManager.Pets
{
    public partial class About : PhoneApplicationPage
    {
               
        /// <summary>
        /// Holds the persisted interface choice: set1 is read on navigation to select the picker
        /// item and written whenever the picker changes.
        /// </summary>
        DogManager.Classes.AppSettings settings = new DogManager.Classes.AppSettings();
        /// <summary>
        /// Set when sign-in connects and cleared on sign-out. Export and import callbacks chain
        /// their later requests through it, so they need a connected session first. backupPetFiles
        /// replaces it with a new client for each upload.
        /// </summary>
        private LiveConnectClient client;
        /// <summary>
        /// Raw listing of the backup folder from the current import. getxdocfiles looks up download
        /// ids in it by file name.
        /// </summary>
        List<object> data = new List<object>();
        /// <summary>
        /// One newest backup entry per pet group, filled by importFolderFetch_GetCompleted and
        /// walked in order by getxdocfiles.
        /// </summary>
        List<Object> newestBackups = new List<object>();
        // Constructor
        public About()
        {
            InitializeComponent();
            
        }
        /// <summary>
        /// Rebuilds the background brush on every visit, so the theme is read again each time the
        /// page is shown.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            string sImageURL = PanoramaBackgroundImage;
            Image image = new Image();
            BitmapImage bmi = new BitmapImage();
            bmi.UriSource = new Uri(sImageURL, UriKind.RelativeOrAbsolute);
            image.Stretch = Stretch.UniformToFill;
            image.Source = bmi;
            mybackground.ImageSource = bmi;
            // A stored value the picker cannot take must not stop the page from loading, so any
            // failure here is ignored and the picker keeps its current item.
            try
            {
                listPickerGUIType.SelectedItem = settings.set1;
            }
            catch
            {}
        
        // The bar rests collapsed and still on every visit; a backup or restore flips it on and
        // back off.
        customIndeterminateProgressBar.IsIndeterminate = false;

        customIndeterminateProgressBar.Visibility = System.Windows.Visibility.Collapsed;

        }
        /// <summary>
        /// True when the phone's light-theme visibility resource is Visible. The unboxing cast
        /// throws if that resource is absent.
        /// </summary>
        public bool LightThemeEnabled
        {
            get
            {
                return ((Visibility)Application.Current.Resources["PhoneLightThemeVisibility"]) == Visibility.Visible;
            }
        }
        private string sArrowColor;
        /// <summary>
        /// Returns the light or dark background path for the current theme. As a side effect it
        /// also sets sArrowColor to the matching arrow image name.
        /// </summary>
        public string PanoramaBackgroundImage
        {
            get
            {
                bool lightTheme = LightThemeEnabled;
                string sImage = lightTheme
                       ? "/DogManager;component/Images/back11.png" : "/DogManager;component/Images/back8.png";
                sArrowColor = lightTheme
                       ? "arrow_right_light_noborder.png" : "arrow_right_dark_noborder.png";
                return sImage;
            }
        }
        /// <summary>
        /// Chooses between two image paths by the phone background color. It caches the loaded
        /// bitmap and brush on first use, so one instance keeps its first choice even if the theme
        /// changes later.
        /// </summary>
        public class LightDarkImageSource
        {
            private BitmapImage bitmapImage;
            private ImageBrush imageBrush;
            public string LightImage { get; set; }
            public string DarkImage { get; set; }
            public string CurrentImage
            {
                get
                {
                    if (Application.Current == null) throw new InvalidOperationException();
                    if (Application.Current.Resources == null) throw new InvalidOperationException();
                    // Without a background color resource the dark image is the default.
                    if (!Application.Current.Resources.Contains("PhoneBackgroundColor"))
                        return DarkImage;
                    Color backgroundColor = (Color)Application.Current.Resources["PhoneBackgroundColor"];
                    // Only opaque pure black counts as dark; any other background color selects
                    // LightImage.
                    return backgroundColor == Color.FromArgb(255, 0, 0, 0) ? DarkImage : LightImage;
                }
            }
            public ImageSource BitmapImage
            {
                get
                {
                    if (bitmapImage == null)
                        bitmapImage = new BitmapImage(new Uri(CurrentImage, UriKind.Relative));
                    return bitmapImage;
                }
            }
            public ImageBrush ImageBrush
            {
                get
                {
                    if (imageBrush == null)
                        imageBrush = new ImageBrush { ImageSource = BitmapImage };
                    return imageBrush;
                }
            }
        }
        
       
        /// <summary>
        /// Opens the mail composer with a fixed recipient and subject. The user still chooses
        /// whether to send it. The report and developer handlers below differ only in subject.
        /// </summary>
        private void buttonContribute_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = "feedback@petapp.example";
            emailComposeTask.Subject = "Pet Buddy Comment";
            emailComposeTask.Show();
        }

        private void buttonReport_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = "feedback@petapp.example";
            emailComposeTask.Subject = "Pet Buddy Bug";
            emailComposeTask.Show();
        }

        private void ClickGoBack(object sender, EventArgs e)
        {
            // GoBack throws when there is no back entry, so this relies on the page having been
            // reached by navigation.
            this.NavigationService.GoBack();
        }

        private void buttonDeveloper_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = "feedback@petapp.example";
            emailComposeTask.Subject = "Developer";
            emailComposeTask.Show();
        }

        private void loadSamplesButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void fileNameLinkButton_Click(object sender, RoutedEventArgs e)
        {
            // The link's Content becomes the id query value through String.Format. For content abc
            // the target is /Memory?id=abc, so the button text must be the id the target page
            // expects.
            HyperlinkButton hlb = (HyperlinkButton)sender;
            string myUrl = String.Format("/Memory?id={0}", hlb.Content);
            NavigationService.Navigate(new Uri(myUrl, UriKind.RelativeOrAbsolute));
        }

        private void buttonRateApp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the store review page for this app.
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();
            marketplaceReviewTask.Show();
        }

        private void listPickerGUIType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
       
            try
            {
                // Saves the picker's text as the setting. A null selection throws inside the try
                // and leaves the stored value unchanged.
                settings.set1 = listPickerGUIType.SelectedItem.ToString();
            }
            catch
            {

            }
        }

        private void btnFacebookLogin_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Facebook/FacebookLoginPage.xaml", UriKind.Relative));
        }

        private void btnFacebookLogin2_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Facebook/FacebookLoginPage2.xaml", UriKind.Relative));
        }

        /// <summary>
        /// A connected status keeps a client, publishes the session app-wide and shows the export
        /// and import buttons. Any other status hides both buttons and clears the client and the
        /// session. Export and import build clients from App.Current.LiveSession, so they depend on
        /// this having run with a connected status.
        /// </summary>
        private void btnSignin_SessionChanged(object sender, LiveConnectSessionChangedEventArgs e)
        {
            if (e.Status == LiveConnectSessionStatus.Connected)
            {
                
                client = new LiveConnectClient(e.Session);
                App.Current.LiveSession = e.Session;

                btnSkyDriveExport.Visibility = System.Windows.Visibility.Visible;
                btnSkyDriveImport.Visibility = System.Windows.Visibility.Visible;

                // Requests the signed-in profile. A new client is made on each connect, so the
                // handler is attached once per client.
                client.GetCompleted += new EventHandler<LiveOperationCompletedEventArgs>(OnGetCompleted);
                client.GetAsync("me");
            }
            else 
            {
                btnSkyDriveExport.Visibility = System.Windows.Visibility.Collapsed;
                btnSkyDriveImport.Visibility = System.Windows.Visibility.Collapsed;
                client = null;
                App.Current.LiveSession = null;
            }

        }

        private void OnGetCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            // Reads the profile only when the request succeeded and both name keys are present.
            if (e.Error == null)
            {
                
                {
                    if (e.Result.ContainsKey("first_name") && e.Result.ContainsKey("last_name"))
                    {
                        if (e.Result["first_name"] != null)
                        {
                            object FI = e.Result["last_name"];
                        }
                    }


                }
            }
        }

        private void btnShowContent_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Content.xaml", UriKind.Relative));

        }

        private void btnAddFile_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/AddFile.xaml", UriKind.Relative));

        }

        private void btnExportToSkydrive_Click(object sender, RoutedEventArgs e)
        {
            // Starts the busy indicator. exportFolderFetch_GetCompleted hides it again once the
            // uploads are queued.
            customIndeterminateProgressBar.IsIndeterminate = !customIndeterminateProgressBar.IsIndeterminate;
            customIndeterminateProgressBar.Visibility = System.Windows.Visibility.Visible;

            // The POST body names the folder to create under the drive root.
            var skyDriveFolderData = new Dictionary<string, object>();
            skyDriveFolderData.Add("name", "PetBuddy_BackUp");

            // A separate client built from the stored session creates the folder. Every later
            // export step goes through the client field instead.
            var liveClient = new LiveConnectClient(App.Current.LiveSession);
            liveClient.PostCompleted += (s, args) => CreateFolder_Completed(s, args);
            // The first export step creates the backup folder. Success and "already exists" both
            // continue to the folder lookup; any other error is shown and stops the export.
            liveClient.PostAsync("me/skydrive", skyDriveFolderData);
            
        }
        /// <summary>
        /// The "already exists" case is recognised only by an exact match on the error message
        /// text. A differently worded message falls into the last branch and ends the export.
        /// </summary>
        void CreateFolder_Completed(object sender, LiveOperationCompletedEventArgs e)
        {
            if(e.Error==null)
            {  
                    client.GetCompleted += new EventHandler<LiveOperationCompletedEventArgs>(exportRootFetch_GetCompleted);
                    client.GetAsync("/me/skydrive/files");
            }
            else if (e.Error.Message == "The resource could not be created. The resource 'PetBuddy_BackUp' already exists.")
            {
                client.GetCompleted += new EventHandler<LiveOperationCompletedEventArgs>(exportRootFetch_GetCompleted);
                client.GetAsync("/me/skydrive/files");
            }
            else
            {
                // Ending here also reverses the progress bar toggle and hides it.
                MessageBox.Show("error exporting to SkyDrive: " + e.Error.Message);
                customIndeterminateProgressBar.IsIndeterminate = !customIndeterminateProgressBar.IsIndeterminate;
                customIndeterminateProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            }
            client.PostCompleted -= new EventHandler<LiveOperationCompletedEventArgs>(CreateFolder_Completed);
        }
        /// <summary>
        /// Id of the backup folder in the drive root, shared by export and import. The root scans
        /// only assign it when the folder is found, so once set it keeps its value for later runs.
        /// </summary>
        string folderID;
        /// <summary>
        /// Scans the root listing for the item named exactly PetBuddy_BackUp and keeps its id, then
        /// requests that folder's file listing. Any exception while reading the listing shows a
        /// message and ends this step.
        /// </summary>
        void exportRootFetch_GetCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            try
            {
                List<object> data = (List<object>)e.Result["data"];

                foreach (IDictionary<string, object> item in data)
                {
                    SkyDriveContent fileInfo = new SkyDriveContent();
                    fileInfo.Name = (string)item["name"];
                    if (((string)item["name"]) == "PetBuddy_BackUp")
                    {
                        folderID = (string)item["id"];
                    }
                }
                // Only a known folder id continues to the folder listing.
                if (folderID != null)
                {
                    client.GetCompleted += new EventHandler<LiveOperationCompletedEventArgs>(exportFolderFetch_GetCompleted);
                    client.GetAsync(folderID + "/files");
                    

                }
            }
            catch
            {
                MessageBox.Show("error importing from SkyDrive, error code 202. Please contact developer");
            }
            // Detaches this step, so the next GetAsync on the shared client does not run it again.
            client.GetCompleted -= new EventHandler<LiveOperationCompletedEventArgs>(exportRootFetch_GetCompleted);
        }
        /// <summary>
        /// Number of newest backups chosen in the current import. It stays fixed for the run and is
        /// the starting value of getxdocfiles' countdown.
        /// </summary>
        int filesToRestore;
        /// <summary>
        /// Backups still to download. It starts equal to filesToRestore and drops by one on each
        /// download completion; reaching zero ends the import.
        /// </summary>
        int filecount;
        /// <summary>
        /// Counts the files already in the backup folder, then uploads every pet whatever that
        /// count is. The bar is hidden once the uploads are queued, not when they finish.
        /// </summary>
        void exportFolderFetch_GetCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            
            int filesFound = 0;
            if (e.Error == null)
            {
                List<object> data = (List<object>)e.Result["data"];

                foreach (IDictionary<string, object> item in data)
                {
                    SkyDriveContent fileInfo = new SkyDriveContent();
                    fileInfo.Name = (string)item["name"];
                    filesFound++;
                }

            }

            // Uploads are asynchronous, so this returns after one upload per pet has been started.
            backupPetFiles();

            customIndeterminateProgressBar.IsIndeterminate = !customIndeterminateProgressBar.IsIndeterminate;
            customIndeterminateProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            client.GetCompleted -= new EventHandler<LiveOperationCompletedEventArgs>(exportFolderFetch_GetCompleted);
        }
        /// <summary>
        /// Reads pet_list.xml. For each listed pet file it loads the XML, makes sure a pet_guid is
        /// present, serializes the document and uploads it into folderID. Returns the number of pet
        /// entries visited.
        /// </summary>
        public int backupPetFiles()
        {
            IsolatedStorageFile ISF = IsolatedStorageFile.GetUserStoreForApplication();

            XDocument xdoc;
            // The list stream stays open through the whole loop and is closed only after all
            // uploads have been started.
            IsolatedStorageFileStream file = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("pet_list.xml", System.IO.FileMode.Open);
            xdoc = XDocument.Load(file);
            XElement root2 = xdoc.Root;
            string sName = null;
            int i=0;
            // Pet file names are the text of each pet element under the root pets element.
            foreach (var pet in from pets in xdoc.Elements("pets")
                                from pet in pets.Descendants("pet")
                                select pet)
            {
                i++;
                sName = pet.Value;
                 // Each listed file must exist in isolated storage, since GetXDoc returns null
                 // otherwise.
                 PetXDOC = GetXDoc(sName);
                 // The pet id is the file name before .xml, so rex.xml gives rex. A name without
                 // .xml makes IndexOf return -1, and Substring then throws.
                 string petId = sName.Substring(0, sName.IndexOf(".xml"));
                 try
                 {
                     // Probes for an existing pet_guid. First throws when there is none, which is
                     // what sends control to the catch below.
                     string SD = PetXDOC.Descendants("pet").Descendants("info").Descendants("pet_guid").First().ToString();
                 }
                 catch { 
                     // Adds the id as pet_guid at the start of info, so a restore can rebuild the
                     // file name as guid plus .xml. Only the uploaded copy gets this element; the
                     // local file is not rewritten here.
                     XElement infoElement = PetXDOC.Root.Element("info");
                     XElement guidElement = new XElement("pet_guid", petId  );
                     infoElement.AddFirst(guidElement);
                 }
                 var inMemoryCopy = new MemoryStream();
                 // This local XmlWriterSettings hides the settings field inside the loop.
                 var settings = new XmlWriterSettings();
                 // The output has no XML declaration and is indented. Restore reads it back with
                 // XDocument.Parse.
                 settings.OmitXmlDeclaration = true;
                 settings.Indent = true;

                 using (var writer = XmlWriter.Create(inMemoryCopy, settings))
                 {
                     PetXDOC.WriteTo(writer);
                 }
                 // The bytes are copied into a fresh stream positioned at zero, so the upload
                 // reads from the start.
                 var data = inMemoryCopy.ToArray();

                 MemoryStream DataStream;
                 DataStream = new MemoryStream(data);

                 client = new LiveConnectClient(App.Current.LiveSession);
                 client.UploadCompleted += new EventHandler<LiveOperationCompletedEventArgs>(uploadClient_UploadCompleted2);
                 string dateTimeStamp;
                // The remote name is the local file name followed by year, month, day, hour and
                // minute, joined by underscores and ending in .TXT. At hour 14, minute 7 the name
                // ends _14_7.TXT, because the fields are not zero-padded. StringToDate parses this
                // layout back, and two backups made in the same minute get the same name.
                dateTimeStamp = sName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute + ".TXT";
                client.UploadAsync(folderID, dateTimeStamp, DataStream);



            }
            
            file.Close();
            file.Dispose();
            return i;
        }
        void uploadClient_UploadCompleted2(object sender, LiveOperationCompletedEventArgs e)
        {
            // Detaches the handler from whichever client the field holds when this upload
            // completes.
            client.UploadCompleted -= new EventHandler<LiveOperationCompletedEventArgs>(uploadClient_UploadCompleted2);
        }
        void uploadClient_UploadCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            client.UploadCompleted -= new EventHandler<LiveOperationCompletedEventArgs>(uploadClient_UploadCompleted);
        }
         
        /// <summary>
        /// The pet document most recently loaded by backupPetFiles, reused on each loop iteration.
        /// </summary>
        XDocument PetXDOC;
        /// <summary>
        /// Loads an XML file from isolated storage, or returns null when no file of that name
        /// exists.
        /// </summary>
        private XDocument GetXDoc(string FILE_NAME)
        {
            IsolatedStorageFile ISF = IsolatedStorageFile.GetUserStoreForApplication();
            XDocument XDOC = null;
            if (ISF.FileExists(FILE_NAME))
            {
                IsolatedStorageFileStream ISFstream = new IsolatedStorageFileStream(FILE_NAME, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, ISF);
                XDOC = XDocument.Load(ISFstream);
                ISFstream.Close();
            }
            return XDOC;
        }

        private void btnImportFromSkyDrive_Click(object sender, RoutedEventArgs e)
        {
            // The indeterminate flag is toggled, not set, so it returns to off only when the end
            // of the run toggles it again.
            customIndeterminateProgressBar.IsIndeterminate = !customIndeterminateProgressBar.IsIndeterminate;
            customIndeterminateProgressBar.Visibility = System.Windows.Visibility.Visible;
            // Resets the guard so importFolderFetch_GetCompleted processes the listing of this
            // import run.
            iFetchCount = 0;
            var skyDriveFolderData = new Dictionary<string, object>();

            // Root listing request. importRootFetch_GetCompleted goes on with the shared client
            // field.
            var liveClient = new LiveConnectClient(App.Current.LiveSession);
            liveClient.GetCompleted += new EventHandler<LiveOperationCompletedEventArgs>(importRootFetch_GetCompleted);
            
            liveClient.GetAsync("/me/skydrive/files");

        }
        /// <summary>
        /// Finds the backup folder id the same way export does. pet_list.xml is opened and parsed
        /// before the folder listing is requested, so a missing or unreadable list ends the import
        /// with the error message.
        /// </summary>
        void importRootFetch_GetCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            try
            {
                List<object> data = (List<object>)e.Result["data"];



                foreach (IDictionary<string, object> item in data)
                {
                    SkyDriveContent fileInfo = new SkyDriveContent();
                    fileInfo.Name = (string)item["name"];
                    if (((string)item["name"]) == "PetBuddy_BackUp")
                    {
                        folderID = (string)item["id"];
                    }
                }
                // folderID can still hold an id from an earlier run, so this branch is reached
                // only when no run has found the folder.
                if (folderID != null)
                {

                    IsolatedStorageFile ISF = IsolatedStorageFile.GetUserStoreForApplication();

                    string pet_list_file = "pet_list.xml";
                    IsolatedStorageFileStream file = new IsolatedStorageFileStream(pet_list_file, System.IO.FileMode.Open, ISF);

                    XDocument xdoc = XDocument.Load(file);
                    XElement root2 = xdoc.Root;

                    file.Close();
                    file.Dispose();

                    client.GetCompleted += new EventHandler<LiveOperationCompletedEventArgs>(importFolderFetch_GetCompleted);
                    client.GetAsync(folderID + "/files");
                }
                else
                {
                    MessageBox.Show("Backup not found");
                }
            }
            catch
            {
                MessageBox.Show("problems importing files error code 201, Please contact developer");
            }
            client.GetCompleted -= new EventHandler<LiveOperationCompletedEventArgs>(importRootFetch_GetCompleted);
        }
        /// <summary>
        /// Guard that lets importFolderFetch_GetCompleted process one listing per import; the
        /// import click resets it to zero.
        /// </summary>
        int iFetchCount = 0;
        /// <summary>
        /// Groups the folder's files by the part before .xml, keeps the newest file of each group,
        /// then starts the downloads one by one.
        /// </summary>
        void importFolderFetch_GetCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            string sfilename;
            string sbfilename;
            string subfile;
            string sNewestName = null;
            Object newestEntry=null;
            // Only the first completion after an import click is processed. Any later completion
            // delivered to this handler is ignored. A failed listing is shown and ends the import.
            if (e.Error != null)
            {
                MessageBox.Show("problems importing files: " + e.Error.Message);
                customIndeterminateProgressBar.IsIndeterminate = !customIndeterminateProgressBar.IsIndeterminate;
                customIndeterminateProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (iFetchCount==0)
            {
                iFetchCount++;
                // The listing is kept in the data field, because getxdocfiles later maps each
                // chosen name to its id through it.
                data = (List<object>)e.Result["data"];
                int indexend;
                DateTime dt1;
                DateTime dt2;

                // candidates is the same list object as data. The nested loops compare every pair
                // of entries, so the work grows with the square of the file count.
                List<object> candidates = (List<object>)e.Result["data"];
                List<object> newestOfEach = new List<object>();

                foreach (IDictionary<string, object> entry in data)
                {
                    
                    SkyDriveContent fileInfo1 = new SkyDriveContent();
                    sfilename = (string)entry["name"] ;
                    // Every file in the folder must contain .xml; otherwise IndexOf gives -1 and
                    // Substring throws out of the handler.
                    indexend = sfilename.IndexOf(".xml");
                    subfile = sfilename.Substring(0, indexend);
                    sNewestName = null;
                    foreach (IDictionary<string, object> candidate in candidates)
                    {
                        SkyDriveContent fileInfo2 = new SkyDriveContent();
                        sbfilename = (string)candidate["name"];
                        indexend = sbfilename.IndexOf(".xml");

                        // Compares the newest entry so far with every entry in the same group,
                        // itself included. newestEntry ends up as the newest entry of that group.
                        // For a pet with backups at 14:07 and 15:00, it is the 15:00 one.
                        if (subfile == sbfilename.Substring(0, indexend))
                        {
                            dt1 = StringToDate(sNewestName ?? sfilename);
                            dt2 = StringToDate(sbfilename);
                            int compare = DateTime.Compare(dt1, dt2);
                            if (compare < 0)
                            {
                                sNewestName = sbfilename;
                                newestEntry = candidate; 
                            }
                            else if (compare == 0)
                            {
                                if (sNewestName == null)
                                {
                                    sNewestName = sfilename;
                                    newestEntry = entry;
                                }
                            }
                            else if (compare > 0)
                            {
                                if (sNewestName == null)
                                {
                                    sNewestName = sfilename;
                                    newestEntry = entry;
                                }
                            }
                        }

                    }
                    // Each outer entry adds its group's newest entry, so a group of n files adds
                    // the same entry n times.
                    newestOfEach.Add(newestEntry);
        
                }
                // Distinct collapses these repeats by reference, leaving one entry per group. With
                // three rex files and one bella file, the count is 2.
                newestBackups = newestOfEach.Distinct().ToList();
                filesToRestore = newestBackups.Count;
                filecount = newestBackups.Count;
                // Downloads start only when at least one backup was chosen.
                if (filesToRestore != 0)
                {
                    // Detached before the downloads begin, so this handler is off the shared
                    // client while they run.
                    client.GetCompleted -= new EventHandler<LiveOperationCompletedEventArgs>(importFolderFetch_GetCompleted);
                    getxdocfiles();
                }
            }
            try
            {
                // Detaches again for the error path and the ignored path. Removing a handler that
                // is not attached does nothing.
                client.GetCompleted -= new EventHandler<LiveOperationCompletedEventArgs>(importFolderFetch_GetCompleted);
            }
            catch { 
            }
        }
        /// <summary>
        /// Downloads one backup per call, the entry at position filesToRestore - filecount of
        /// newestBackups. For 3 pets, the call with filecount 3 fetches entry 0, filecount 2 fetches
        /// entry 1, and filecount 1 fetches entry 2. OnDownloadCompleted lowers filecount and calls
        /// this method again.
        /// </summary>
        void getxdocfiles()
        {
            string sBackupName;
            string sListedName;
            string fileId = null;
            int ifilecount=filesToRestore;
            foreach (IDictionary<string, object> item in newestBackups)
            {
                // ifilecount counts down from filesToRestore, so it equals filecount for exactly
                // one entry per call.
                if (ifilecount == filecount)
                {
                    // Finds the id by matching the chosen entry's name against the whole listing.
                    // A name that appears twice starts two downloads.
                    foreach (IDictionary<string, object> item2 in data)
                    {
                        sBackupName = ((string)item["name"]);
                        sListedName = ((string)item2["name"]);
                        if (sBackupName == sListedName)
                        {
                            fileId = ((string)item2["id"]);
                            // Attached once per download and detached in OnDownloadCompleted, so
                            // each completion runs the handler once.
                            client.DownloadCompleted += new EventHandler<LiveDownloadCompletedEventArgs>(OnDownloadCompleted);
                            try
                            {
                                MemoryStream stream = new MemoryStream();
                                // The stream comes back on the completion as e.UserState, where
                                // the failure branch checks for it before showing the error.
                                client.DownloadAsync(fileId + "/content", stream);
                            }
                            catch (Exception ExcActive)
                            {
                                MessageBox.Show("Error: " + ExcActive.Message);
                            }
                            
                        }
                    }
                }
                ifilecount--;
            }
        }
        /// <summary>
        /// Parses each downloaded backup as XML and hands it to comparexdoc. Parse and merge
        /// failures are swallowed, so a bad backup is skipped without a message. It then requests
        /// the next backup or, when filecount reaches zero, stops the progress bar.
        /// </summary>
        void OnDownloadCompleted(object sender, LiveDownloadCompletedEventArgs e)
        {
            // Every download lowers filecount, so a failed one is not requested again.
            filecount--;
            if (e.Result != null)
            {
                try
                {
                    StreamReader SR = new StreamReader(e.Result);
                    StreamReader SR2 = new StreamReader(e.Result);
                    // Reads the whole content as text before parsing it.
                    string filenamestext = SR.ReadToEnd();
                    
                    XDocument newVersion = new XDocument();
                    try
                    {
                        newVersion = XDocument.Parse(filenamestext);
                        comparexdoc(newVersion);
                    }
                    catch (Exception)
                    {
                    }

                    SR.Close();
                    SR.Dispose();

                    MemoryStream newStream = (e.UserState as MemoryStream);
                }

                catch(Exception errors)
                {
                    MessageBox.Show("error: "+errors.Message);
                }
            }
            else
            {
                // A failed download shows its error only when the user state is the MemoryStream
                // passed to DownloadAsync.
                MemoryStream newStream = (e.UserState as MemoryStream);
                if (newStream != null)
                {
                    MessageBox.Show("error: " + e.Error.Message);
                }
            }
            // Detached before getxdocfiles attaches it again, which keeps one subscription per
            // download.
            client.DownloadCompleted -= new EventHandler<LiveDownloadCompletedEventArgs>(OnDownloadCompleted);
            if (filecount != 0)
            {
                getxdocfiles();
            }
            else
            {
                customIndeterminateProgressBar.IsIndeterminate = !customIndeterminateProgressBar.IsIndeterminate;
                customIndeterminateProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Restores a downloaded pet only if its file is not already listed. The file name is
        /// rebuilt from the pet_guid plus .xml and checked against every pet entry in pet_list.xml.
        /// On a miss, the document is saved under that name and a pet entry is added, so pets
        /// already listed are not overwritten here.
        /// </summary>
        void comparexdoc(XDocument xdoc1)
        {
            IsolatedStorageFile ISF = IsolatedStorageFile.GetUserStoreForApplication();

            XDocument xdoc;
            string pet_list_file = "pet_list.xml";
            IsolatedStorageFileStream file = new IsolatedStorageFileStream(pet_list_file, System.IO.FileMode.Open, ISF);

            xdoc = XDocument.Load(file);
            XElement root2 = xdoc.Root;

            file.Close();
            file.Dispose();  
            Boolean bexists = false;
            // First throws when the backup has no pet_guid; the inner catch in OnDownloadCompleted
            // swallows it and the backup is skipped. For guid rex the name is rex.xml, which
            // matches the id that backupPetFiles took from the file name.
            string filetosearch = xdoc1.Descendants("pet").Descendants("info").Descendants("pet_guid").First().Value+".xml"; 
            foreach (var pet in from pets in xdoc.Elements("pets")
                                 from pet in pets.Descendants("pet")
                                 select pet)
            {                
                if (pet.Value == filetosearch)
                {
                    bexists = true;
                }

            }
            if (bexists != true)
            {
                try
                {
                    IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
                    // FileMode.Create replaces any unlisted file of the same name.
                    IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(filetosearch, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, isoStore);
                    xdoc1.Save(isoStream);
                    isoStream.Close();
                    // The list is updated only once the pet file is confirmed to exist.
                    if (isoStore.FileExists(filetosearch))
                    {
                        file = new IsolatedStorageFileStream("pet_list.xml", System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, ISF);
                        xdoc = XDocument.Load(file);
                        // Rewinds after loading, so Save writes from the start of the file instead
                        // of appending after the old content.
                        file.Position = 0L;
                        var writer = new StreamWriter(file);
                        root2 = xdoc.Root;
                        XElement newPet = new XElement("pet", filetosearch);
                        // AddFirst puts the restored pet at the top of the root's children.
                        root2.AddFirst(newPet);
                        xdoc.Save(file);
                        file.Close();                        
                    }
                }
                catch (Exception ExcAct)
                {
                    MessageBox.Show(ExcAct.Message);
                }
            }

        }
        /// <summary>
        /// Parses a backup name of the form name.xml_Y_M_D_h_m.TXT by walking the underscores after
        /// .xml. The search starts four characters past .xml, so underscores inside the pet file
        /// name are skipped. For a name ending _14_7.TXT, the hour is 14 and the minute 7, and
        /// seconds are always 0.
        /// </summary>
        private DateTime StringToDate(string stringDate)
        {
            int indexend = stringDate.IndexOf(".xml");

            int indexstart=stringDate.IndexOf("_", indexend + 4);
            int indexnext;
            indexnext = stringDate.IndexOf("_", indexstart + 1);
            string year = stringDate.Substring(indexstart + 1, indexnext - indexstart - 1);
            int iyear = Convert.ToInt32(year);
            indexstart = indexnext;
            indexnext = stringDate.IndexOf("_", indexstart + 1);
            string month = stringDate.Substring(indexstart + 1, indexnext - indexstart - 1);
            int imonth = Convert.ToInt32(month);
            indexstart = indexnext;
            indexnext = stringDate.IndexOf("_", indexstart + 1);
            string day = stringDate.Substring(indexstart + 1, indexnext - indexstart - 1);
            int iday = Convert.ToInt32(day);
            indexstart = indexnext;
            indexnext = stringDate.IndexOf("_", indexstart + 1);
            string hour = stringDate.Substring(indexstart + 1, indexnext - indexstart - 1);
            int ihour = Convert.ToInt32(hour);
            indexstart = indexnext;
            indexnext = stringDate.IndexOf(".TXT");
            string minute = stringDate.Substring(indexstart + 1, indexnext - indexstart - 1);
            // A missing part or a non-numeric field throws here or in Substring. Out-of-range
            // values throw from the DateTime constructor.
            int iminute = Convert.ToInt32(minute);

            DateTime dtReturn = new DateTime (iyear,imonth,iday,ihour,iminute,0);
            return dtReturn;
        }

        private void gotoVideo1_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed video page in the phone's browser. The other two video handlers differ
            // only in the address.
            WebBrowserTask objWebBrowserTask = new WebBrowserTask();
            objWebBrowserTask.URL = "http://www.youtube.com/watch?v=P-MhV35R6ho";
            objWebBrowserTask.Show();
        }

        private void gotoVideo2_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask objWebBrowserTask = new WebBrowserTask();
            objWebBrowserTask.URL = "http://www.youtube.com/watch?v=WOjlnxhFTcc";
            objWebBrowserTask.Show();
        }

        private void gotoVideo3_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask objWebBrowserTask = new WebBrowserTask();
            objWebBrowserTask.URL = "http://www.youtube.com/watch?v=6NUzwOsKn3Q";
            objWebBrowserTask.Show();
        }
        

   }
}
