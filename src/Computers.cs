/*
 * Keeps machines in a dictionary keyed by name and rewrites the whole collection as JSON to
 * computers.json in isolated storage after every add, edit and removal. Add and edit refuse a name
 * that is already used, show a message box and return false without saving; on success they save
 * and return true. getComputer and getComputers give the pages single entries and the full list.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Windows;

namespace PCWaker
{
    [DataContract]
    public class Computers
    {
        [DataMember]
        public Dictionary<String, Computer> computers { get; set; }

        public Computers()
        {
            computers = new Dictionary<String, Computer>();
        }

        public bool addComputer(Computer comp)
        {
            try
            {
                // Dictionary.Add throws ArgumentException when the name is already a key, such as
                // adding "HOME" twice; a null name throws ArgumentNullException, which derives
                // from it and gets the same message.
                computers.Add(comp.name, comp);
            }
            catch (ArgumentException)
            {
                MessageBox.Show("Name is already taken.");
                return false;
            }
            catch (Exception)
            {
                MessageBox.Show("Something went wrong. Couldn't add the computer.");
                return false;
            }
            writeToFile();
            return true;
        }

        private void writeToFile()
        {
            IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
            // FileMode.Create empties an existing file, so a shorter JSON text leaves no old bytes
            // after it.
            IsolatedStorageFileStream fileStream = isolatedStorage.OpenFile("computers.json", System.IO.FileMode.Create, System.IO.FileAccess.Write);
            System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Computers));
            serializer.WriteObject(fileStream, this);
            fileStream.Close();
        }

        public bool editComputer(string oldComputerName, string newComputerName, string newIp, string newMac)
        {
            // A new name that belongs to another machine is refused before anything is removed.
            if (newComputerName != oldComputerName && computers.ContainsKey(newComputerName))
            {
                MessageBox.Show("Name is already taken.");
                return false;
            }
            // Removing first and then adding allows the name to change.
            computers.Remove(oldComputerName);
            computers.Add(newComputerName, new Computer(newComputerName, newIp, newMac));

            writeToFile();
            return true;
        }

        public Computer getComputer(string computerName)
        {
            // The dictionary indexer throws KeyNotFoundException for a name that isn't stored.
            return computers[computerName];
        }

        public void removeComputer(String computerName)
        {
            // Removing an absent name changes nothing, but the file is still rewritten.
            computers.Remove(computerName);
            writeToFile();
        }

        public List<Computer> getComputers()
        {
            // The list follows the dictionary's enumeration order, which the pages use as their
            // display order.
            Dictionary<String, Computer>.Enumerator e = computers.GetEnumerator();
            List<Computer> toRet = new List<Computer>();
            while (e.MoveNext())
            {
                toRet.Add(e.Current.Value);
            }

            return toRet;
        }

    }
}
