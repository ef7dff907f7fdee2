/*
 * Keeps the array of player profiles and a static Hashtable of global settings. The constructor
 * loads both from PlayerPrefs and Save writes both back. Profile names are stored as a list under
 * profiles.dat, and each profile is serialized under its name followed by /profile.dat, so the
 * list is read first and drives which profiles load. The constructor registers itself in the
 * static instance field that GetInstance checks, so the first access builds and loads the manager.
 * The current profile is found through each profile's selected flag, falling back to the first.
 * The static settings getters mirror UserProfile's but read the shared table.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using GartaLin.Utils;

namespace GartaLin.Classes
{
    public class UserProfileManager
    {
        /// <summary>
        /// Assigned by the constructor itself, so any new UserProfileManager replaces the previous
        /// one.
        /// </summary>
        public static UserProfileManager instance;

        /// <summary>
        /// Global settings shared by all profiles. It is static so the static getters work without
        /// an instance, and it is replaced wholesale when settings.dat loads.
        /// </summary>
        public static Hashtable storage = new Hashtable();
        public UserProfile[] profiles = new UserProfile[0];

        public UserProfileManager()
        {
            instance = this;

            // Without a saved name list, the profile array stays empty.
            if (PlayerPrefs.HasKey("profiles.dat") )
            {
                var loadedProfiles = BinarySerializer.Deserialize<List<string>>(PlayerPrefs.GetString("profiles.dat"));
                if (loadedProfiles != null)
                {
                    // One slot per saved name, filled in list order.
                    profiles = new UserProfile [loadedProfiles.Count];
                    for (int i = 0; i < loadedProfiles.Count; i++)
                    {
                        string prefName = loadedProfiles [i] + "/profile.dat";
                        if (PlayerPrefs.HasKey (prefName)) {
                            // A missing or unreadable entry becomes a fresh profile with that
                            // name, so this loop leaves no null slots.
                            profiles [i] = BinarySerializer.Deserialize<UserProfile> (PlayerPrefs.GetString (prefName) ) ?? new UserProfile (loadedProfiles [i]);
                        } else {
                            profiles [i] = new UserProfile (loadedProfiles [i]);
                        }
                    }
                } else {
                    // If the name list cannot be deserialized, the save folder on disk is wiped
                    // and no profiles remain.
                    Clear ();
                }
            }

            if(PlayerPrefs.HasKey("settings.dat"))
            {
                // Falls back to an empty table when the saved settings cannot be read.
                storage = BinarySerializer.Deserialize<Hashtable>(PlayerPrefs.GetString("settings.dat")) ?? new Hashtable();

                Debug.Log("Deserialize storage: " + storage.Count);
            }
            Debug.Log("Storage loaded:" + storage.Count);
        }

        public static string GetSaveDirectory ()
        {
            // Resolves a folder under the user's local application data and creates it on first
            // use, so callers receive an existing path.
            string folder = Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData);

            folder = System.IO.Path.Combine (folder, "ZentevelStudio/AliciaQuatermain2/");

            if (!Directory.Exists(folder)) {
                Directory.CreateDirectory(folder);
            }
            
            return folder;
        }

        public int GetCurrentProfileIndex()
        {
            // Returns the index of the first selected profile; with none selected, or no profiles
            // at all, the result is 0.
            for(int i = 0; i < profiles.Length; ++i)
            {
                if (profiles[i].selected)
                {
                    return i;
                }
            }
            return 0;
        }



        public void RemoveProfile(int idx)
        {
            // An idx outside the array throws before anything changes. Otherwise the array is
            // replaced by the result of RemoveFromArray and then saved.
            profiles = profiles.RemoveFromArray(profiles[idx]);

            Save();
        }

        public void CreateProfile (string name)
        {
            // Any exception from creating or saving is swallowed without logging.
            try {
                UserProfile newProfile = new UserProfile (name);
                System.Array.Resize<UserProfile> (ref profiles, profiles.Length + 1);
                profiles [profiles.Length - 1] = newProfile;
                // Resets the shared settings table, so creating any profile overwrites the volume,
                // tutorial, fullscreen and sound values for all profiles.
                SetDefaultSettings();
                Save ();
            } catch {
            }
        }

        private void SetDefaultSettings()
        {
            Debug.Log("Set default settings");
            // Volumes are stored as float and must be read with GetStorageFloat; GetStorageInt on
            // them would throw InvalidCastException.
            storage["music_volume"] = 76.1f;
            storage["common_volume"] = 76.1f;
            storage["sfx_volume"] = 76.1f;
            storage["tutorial"] = true;
            storage["Fullscreen"] = true;
            storage["sound_enabled"] = true;
        }

        public void Save ()
        {
            // The name list is built first; its order sets the profile order on the next load.
            string[] fileNames = new string[profiles.Length] ;
            for (int i = 0; i < fileNames.Length; i++) 
            {
                fileNames[i] = profiles [i].name;
            }
            
            try {
                PlayerPrefs.SetString("profiles.dat", BinarySerializer.Serialize(new List<string>(fileNames)) );

                for(int i = 0; i < profiles.Length; ++i)
                {
                    // Each profile's key is its name plus /profile.dat, matching what the
                    // constructor and Reload read.
                    PlayerPrefs.SetString(profiles[i].name + "/profile.dat", BinarySerializer.Serialize(profiles[i]));
                }                

                PlayerPrefs.SetString("settings.dat", BinarySerializer.Serialize(storage));

            } catch {
                // A failure partway through leaves the earlier PlayerPrefs writes in place.
                Debug.Log("Failed to store profile");
            }
        }

        /// <summary>
        /// Looks for the selected profile first, then the first profile. With an empty array and
        /// forceCreate true, it creates, saves and returns a profile named test; otherwise it
        /// returns null.
        /// </summary>
        public UserProfile GetCurrentProfile (bool forceCreate = true)
        {
            for (int i = 0; i < profiles.Length; ++i)
            {
                if (profiles [i].selected)
                {
                    return profiles [i];
                } 
            }
            if (profiles.Length > 0)
            {
                return profiles [0];
            }

            if (forceCreate) {
                CreateProfile ("test");
                return profiles [0];
            }
            return null;
        }

        public static string GetHash (string profileName)
        {
            int hash = profileName.GetHashCode ();
            // Uses the absolute value of string.GetHashCode as decimal text, e.g. hashes -42 and
            // 42 both give 42.
            return hash < 0 ? (-hash).ToString () : hash.ToString ();
        }

        public void Reload ()
        {
            // Rebuilds the profile array from PlayerPrefs as the constructor does, but leaves the
            // settings table untouched. It returns early, keeping the current array, when no name
            // list exists.
            if (!PlayerPrefs.HasKey ("profiles.dat"))
                return;
            
            List<string> saveFileNames = BinarySerializer.Deserialize<List<string>> (PlayerPrefs.GetString ("profiles.dat"));
            profiles = new UserProfile[saveFileNames.Count];
            for (int i = 0; i < saveFileNames.Count; i++) {
                profiles [i] = BinarySerializer.Deserialize<UserProfile> (PlayerPrefs.GetString (saveFileNames [i] + "/profile.dat")) ?? new UserProfile (saveFileNames [i]);
            }
        }

        public UserProfile GetProfile (string name)
        {
            for (int i = 0; i < profiles.Length; i++) 
            {
                // Matches case-insensitively by lowercasing both sides; the first match wins.
                if (profiles [i].name.ToLower () == name.ToLower ()) {
                    return profiles [i];
                }
            }
            return null;
        }

        public void SelectProfile (UserProfile profile)
        {
            for (int i = 0; i < profiles.Length; i++) 
            {
                // Compares by reference, so only the passed instance is marked selected and every
                // other entry is cleared. A profile not in the array leaves every entry
                // unselected.
                if (profiles [i] == profile) {
                    profile.selected = true;
                } else {
                    profiles [i].selected = false;
                }
            }
        }

        public void Clear ()
        {
            // Deletes the whole save folder recursively, then empties the in-memory array; this
            // method does not touch PlayerPrefs entries.
            Directory.Delete(GetSaveDirectory(), true);
            profiles = new UserProfile [0];
        }

        

        #region INSTANCE

        public static UserProfileManager GetInstance()
        {
            if (instance == null)
            {
                // The constructor stores itself in instance, so the result of new does not need to
                // be kept.
                new UserProfileManager();
            }
            return instance;
        }

        #region STORAGE

        /// <summary>
        /// Gets the storage float.
        /// </summary>
        /// <returns>The storage float.</returns>
        /// <param name="key">Key.</param>
        public static float GetStorageFloat(string key)
        {
            // Missing keys give the type's default; a key holding a different type throws
            // InvalidCastException.
            if (storage.ContainsKey(key))
            {
                return (float)storage[key];
            }
            return 0f;
        }

        /// <summary>
        /// Gets the storage int.
        /// </summary>
        /// <returns>The storage int.</returns>
        /// <param name="key">Key.</param>
        public static int GetStorageInt(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (int)storage[key];
            }
            return 0;
        }

        /// <summary>
        /// Gets the storage bool.
        /// </summary>
        /// <returns>The storage bool.</returns>
        /// <param name="key">Key.</param>
        public static bool GetStorageBool(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (bool)storage[key];
            }
            return false;
        }

        /// <summary>
        /// Gets the storage string.
        /// </summary>
        /// <returns>The storage string.</returns>
        /// <param name="key">Key.</param>
        public static string GetStorageString(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (string)storage[key];
            }
            return string.Empty;
        }


        #endregion

        #endregion

    }
}
