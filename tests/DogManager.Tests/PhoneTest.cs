/*
 * Base of every test class here. Its constructor empties the isolated store and removes all Start
 * tiles, and its helpers seed and read the pet XML files the app keeps there. The store, the tiles
 * and the environment variables are shared by the whole process, so parallel test runs are turned
 * off.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using WindowsPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DogManager.Tests
{
    // Each test starts from an empty store, no settings and no Start tiles.
    public abstract class PhoneTest
    {
        /// <summary>
        /// Screen output is discarded; tests read what Start, Touch and Show return instead.
        /// </summary>
        protected readonly Phone Phone = new Phone(TextWriter.Null);

        protected PhoneTest()
        {
            IsolatedStorageFile store = Store;
            // Files go first, then top-level directories, then every pinned tile.
            foreach (string file in store.GetFileNames())
            {
                store.DeleteFile(file);
            }
            foreach (string directory in store.GetDirectoryNames())
            {
                store.DeleteDirectory(directory);
            }
            foreach (ShellTile tile in ShellTile.ActiveTiles)
            {
                tile.Delete();
            }
        }

        /// <summary>
        /// Fetched anew on each use, and every helper goes through it.
        /// </summary>
        protected static IsolatedStorageFile Store
        {
            get { return IsolatedStorageFile.GetUserStoreForApplication(); }
        }

        protected static XDocument Load(string file)
        {
            using (var stream = new IsolatedStorageFileStream(file, FileMode.Open, Store))
            {
                return XDocument.Load(stream);
            }
        }

        protected static void Save(string file, XDocument doc)
        {
            // Create replaces any existing file, so Pets and Record overwrite rather than append.
            using (var stream = new IsolatedStorageFileStream(file, FileMode.Create, Store))
            {
                doc.Save(stream);
            }
        }

        // Writes pet files and the list that names them, as addPet leaves them.
        protected static void Pets(params string[][] pets)
        {
            var list = new XElement("pets");
            foreach (string[] pet in pets)
            {
                // Each pet array holds file, name, type, gender and breed. The other info fields
                // get the same fixed values for every pet, and each of the eight groups starts
                // empty.
                string[] fields = { "pet_name", "pet_type", "pet_gender", "pet_color", "pet_eyecolor", "pet_breed", "pet_birthday",
                    "pet_reg_num", "pet_chip_num", "pet_rabies_id", "pet_vac_date", "pet_insurance", "pet_spaded", "pet_spaded_date" };
                string[] values = { pet[1], pet[2], pet[3], "Brown", "Black", pet[4], "5/1/2010 12:00:00 AM",
                    "R1", "C1", "", "5/1/2011 12:00:00 AM", "", "No", "5/1/2011 12:00:00 AM" };
                var doc = new XDocument(new XElement("pet",
                    new XElement("info", fields.Select((f, i) => new XElement(f, values[i]))),
                    new[] { "vaccines", "grows", "exercises", "groomings", "medications", "neutrients", "allergies", "vets" }.Select(g => new XElement(g))));
                Save(pet[0], doc);
                list.Add(new XElement("pet", pet[0]));
            }
            // The list is rewritten with just these pets, in argument order.
            Save("pet_list.xml", new XDocument(list));
        }

        // Adds an entry to one of a pet's groups: field names and values alternate.
        protected static void Record(string file, string group, string entry, params string[] fields)
        {
            // The pet file must exist and contain the group. Fields holds name, value pairs, so an
            // odd count runs past the end at fields[i + 1] and throws.
            XDocument doc = Load(file);
            var element = new XElement(entry);
            for (int i = 0; i < fields.Length; i += 2)
            {
                element.Add(new XElement(fields[i], fields[i + 1]));
            }
            doc.Root.Element(group).Add(element);
            Save(file, doc);
        }

        protected static string Info(string file, string field)
        {
            return Load(file).Root.Element("info").Element(field).Value;
        }

        protected static string[] Listed()
        {
            // Returns the file names in list order.
            return Load("pet_list.xml").Root.Elements("pet").Select(p => p.Value).ToArray();
        }
    }
}
