/*
 * Creates a new pet entry from a packaged sample document. A dash-free GUID name is first
 * registered in pet_list.xml in isolated storage. The application's kinko.xml is then copied
 * unchanged into a new isolated-storage file under the returned name plus ".xml". The list file
 * must already exist, because it is opened rather than created.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
namespace DogManager.Pets
{
    public partial class Developer : PhoneApplicationPage
    {
        public Developer()
        {
            InitializeComponent();
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
             //訂製檔名 240f5e4f336c42e8b2819c49cedc18ea
            string FILE_NAME = Guid.NewGuid().ToString();
            FILE_NAME = FILE_NAME.Replace("-", "");

            // The returned name differs from FILE_NAME when a file by that name already exists, so
            // the copy is written under the returned name.
            string RETURN_FILE_NAME = addPetToPetList(FILE_NAME);
            RETURN_FILE_NAME = RETURN_FILE_NAME + ".xml";
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
            // A relative path given to XDocument.Load is read from the application package, not
            // from isolated storage.
            XDocument myDoc = XDocument.Load("kinko.xml");
            IsolatedStorageFileStream _IOstream = new IsolatedStorageFileStream(RETURN_FILE_NAME, FileMode.Create, FileAccess.ReadWrite, isoFile);
          
            myDoc.Save(_IOstream);
            _IOstream.Close();
           

         


        }
        private string addPetToPetList(string FILE_NAME)
        {
            IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
            
      
            XDocument myDoc = null;
            IsolatedStorageFileStream _IOstream = null;

            // On a clash a new GUID is drawn once and not checked again. The check is made on the
            // name as stored, with ".xml".
            if (isoFile.FileExists(FILE_NAME + ".xml"))
            {
                 FILE_NAME = Guid.NewGuid().ToString();
                 FILE_NAME = FILE_NAME.Replace("-", "");
            }
                _IOstream = new IsolatedStorageFileStream("pet_list.xml", FileMode.Open, FileAccess.ReadWrite, isoFile);
              
              myDoc = XDocument.Load(_IOstream);
                // Rewinding after the load lets the save below write the updated list back from
                // the start of the same stream.
                _IOstream.Position = 0;
                StreamWriter _writer = (new StreamWriter(_IOstream));
                var root = myDoc.Root;
                XElement newPet = new XElement("pet", FILE_NAME + ".xml");
                // AddFirst puts the newest entry at the top of the list.
                root.AddFirst(newPet);

                myDoc.Save(_IOstream);
                _IOstream.Close();
                isoFile.Dispose();
            
            return FILE_NAME;
        }
    }
     
}
