using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;

namespace DogManager.Classes
{
    /// <summary>
    /// Thin wrapper over IsolatedStorageSettings.ApplicationSettings. Every property setter writes
    /// and saves immediately, and every getter falls back to an empty string when its key is
    /// absent.
    /// </summary>
    public class AppSettings
    {
        const string Variable1KeyName = "var1";
        const string Variable2KeyName = "var2";
        const string Variable3KeyName = "var3";
        const string Variable4KeyName = "var4";
        const string Variable5KeyName = "var5";
        const string Variable6KeyName = "var6";
        const string Variable7KeyName = "var7";
        const string Variable8KeyName = "var8";
        const string Variable9KeyName = "var9";
        const string Variable10KeyName = "var10";
        const string Variable11KeyName = "var11";
        const string Variable12KeyName = "var12";
        const string Variable13KeyName = "var13";
        const string Variable14KeyName = "var14";
        const string Variable15KeyName = "var15";
        const string Variable16KeyName = "var16";
        const string Variable17KeyName = "var17";
        


        const string VariableSetting1Name = "set1";

        /// <summary>
        /// Durty1KeyName and Durty1Default are declared but no property here reads them.
        /// </summary>
        const bool Durty1KeyName = false;
 
        // Store the defaults

        const string Variable1Default = "";
        const string Variable2Default = "";
        const string Variable3Default = "";
        const string Variable4Default = "";
        const string Variable5Default = "";
        const string Variable6Default = "";
        const string Variable7Default = "";
        const string Variable8Default = "";
        const string Variable9Default = "";
        const string Variable10Default = "";
        const string Variable11Default = "";
        const string Variable12Default = "";
        const string Variable13Default = "";
        const string Variable14Default = "";
        const string Variable15Default = "";
        const string Variable16Default = "";
        const string Variable17Default = "";


        const string VariableSetting1Default = "";


        const bool Durty1Default = false;



        /// <summary>
        /// Stays null if the constructor's lookup throws. Later calls then hit a null reference.
        /// </summary>
        IsolatedStorageSettings isolatedStore;

        public AppSettings()
        {
            try
            {
                // Any exception from obtaining the store is swallowed here.
                isolatedStore = IsolatedStorageSettings.ApplicationSettings;
            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Update a setting value for our application. If the setting does not
        /// exist, then add the setting.
        /// </summary>
        public bool AddOrUpdateValue(string Key, Object value)
        {

            // Returns true when the store was written, and false when the value was unchanged or
            // any unexpected exception occurred.
            bool valueChanged = false;
            try
            {
                // If the key exists
                if (isolatedStore[Key] != value)
                {
                    // If the value has changed
                    // Store the new value
                    isolatedStore[Key] = value;
                    valueChanged = true;
                }
            }
            catch (KeyNotFoundException)
            {
                isolatedStore.Add(Key, value);
                valueChanged = true;
            }
            catch (ArgumentException)
            {
                // Add on a key that already exists throws ArgumentException. That exception is not
                // caught at this point.
                isolatedStore.Add(Key, value);
                valueChanged = true;
            }
            catch (Exception)
            {

            }

            return valueChanged;
        }

        /// <summary>
        /// Get the current value of the setting, or if it is not found, return the
        /// default value.
        /// </summary>
        public valueType GetValueOrDefault<valueType>(string Key, valueType defaultValue)
        {
            try
            {
                // A missing key returns the default. A stored value of a different type throws
                // InvalidCastException, which is not caught. A null store also throws here, since
                // NullReferenceException is not caught.
                return (valueType)isolatedStore[Key];
            }
            catch (KeyNotFoundException)
            {
                return defaultValue;
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Save the settings.
        /// </summary>
        public void Save()
        {
            // Writes the settings to isolated storage. The setters below call this after each
            // change, so every assignment is persisted at once.
            isolatedStore.Save();
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var1
        {
            get
            {
                return GetValueOrDefault<String>(Variable1KeyName, Variable1Default);
            }
            set
            {
                // The return value of AddOrUpdateValue is ignored. Save runs even when nothing
                // changed.
                AddOrUpdateValue(Variable1KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var2
        {
            get
            {
                return GetValueOrDefault<String>(Variable2KeyName, Variable2Default);
            }
            set
            {
                AddOrUpdateValue(Variable2KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var3
        {
            get
            {
                return GetValueOrDefault<String>(Variable3KeyName, Variable3Default);
            }
            set
            {
                AddOrUpdateValue(Variable3KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var4
        {
            get
            {
                return GetValueOrDefault<String>(Variable4KeyName, Variable4Default);
            }
            set
            {
                AddOrUpdateValue(Variable4KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var5
        {
            get
            {
                return GetValueOrDefault<String>(Variable5KeyName, Variable5Default);
            }
            set
            {
                AddOrUpdateValue(Variable5KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var6
        {
            get
            {
                return GetValueOrDefault<String>(Variable6KeyName, Variable6Default);
            }
            set
            {
                AddOrUpdateValue(Variable6KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var7
        {
            get
            {
                return GetValueOrDefault<String>(Variable7KeyName, Variable7Default);
            }
            set
            {
                AddOrUpdateValue(Variable7KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var8
        {
            get
            {
                return GetValueOrDefault<String>(Variable8KeyName, Variable8Default);
            }
            set
            {
                AddOrUpdateValue(Variable8KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var9
        {
            get
            {
                return GetValueOrDefault<String>(Variable9KeyName, Variable9Default);
            }
            set
            {
                AddOrUpdateValue(Variable9KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var10
        {
            get
            {
                return GetValueOrDefault<String>(Variable10KeyName, Variable10Default);
            }
            set
            {
                AddOrUpdateValue(Variable10KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var11
        {
            get
            {
                return GetValueOrDefault<String>(Variable11KeyName, Variable11Default);
            }
            set
            {
                AddOrUpdateValue(Variable11KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var12
        {
            get
            {
                return GetValueOrDefault<String>(Variable12KeyName, Variable12Default);
            }
            set
            {
                AddOrUpdateValue(Variable12KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var13
        {
            get
            {
                return GetValueOrDefault<String>(Variable13KeyName, Variable13Default);
            }
            set
            {
                AddOrUpdateValue(Variable13KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var14
        {
            get
            {
                return GetValueOrDefault<String>(Variable14KeyName, Variable14Default);
            }
            set
            {
                AddOrUpdateValue(Variable14KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var15
        {
            get
            {
                return GetValueOrDefault<String>(Variable15KeyName, Variable15Default);
            }
            set
            {
                AddOrUpdateValue(Variable15KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var16
        {
            get
            {
                return GetValueOrDefault<String>(Variable16KeyName, Variable16Default);
            }
            set
            {
                AddOrUpdateValue(Variable16KeyName, value);
                Save();
            }
        }


        /// <summary>
        /// Property to get and set a variable Setting Key Value.
        /// </summary>
        public String var17
        {
            get
            {
                return GetValueOrDefault<String>(Variable17KeyName, Variable17Default);
            }
            set
            {
                AddOrUpdateValue(Variable17KeyName, value);
                Save();
            }
        }



        /// <summary>
        /// Property to get and set a setting Setting Key Value.
        /// </summary>
        public String set1
        {
            get
            {
                // The set1 key is stored alongside var1 to var17 in the same application settings
                // dictionary, with the same empty-string default.
                return GetValueOrDefault<String>(VariableSetting1Name, VariableSetting1Default);
            }
            set
            {
                AddOrUpdateValue(VariableSetting1Name, value);
                Save();
            }
        }
    }
}
