/*
 * Holds one player's saved progress in a single Hashtable keyed by strings, with typed getters and
 * setters for level records, castle parts, worlds, puzzles, achievements, counters and spells.
 * Level, castle and world keys pass through MODE_PREFIX, which puts a fixed text in front. Puzzle,
 * achievement, counter, spell and game mode keys are stored bare. Level record keys come from
 * ScoreService, so reads here only match values written under the same keys. Most setters change
 * memory only; UnlockWorld is the one that also asks UserProfileManager to persist every profile.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using GartaLin.Utils;
using GartaLin.Services;

namespace GartaLin.Classes
{
    /// <summary>
    /// Marked serializable because UserProfileManager.Save passes whole profiles, storage included,
    /// to BinarySerializer, and the manager loads them back the same way.
    /// </summary>
    [System.Serializable ()]
    public class UserProfile
    {
        /// <summary>
        /// Set by UserProfileManager.SelectProfile; the manager treats the first profile with this
        /// flag as the current one.
        /// </summary>
        public bool selected = false ;
        /// <summary>
        /// The manager uses this as the PlayerPrefs key stem for the profile, and GetDirectory uses
        /// its hash as the folder name.
        /// </summary>
        public string name;
        /// <summary>
        /// Holds every per-profile value. Absent keys read as false, zero or empty through the
        /// getters. Reading a key stored under a different type throws InvalidCastException when it
        /// is unboxed.
        /// </summary>
        public Hashtable storage = new Hashtable();
        
        public UserProfile(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Every call returns the key with the same fixed text in front, e.g. castle_3 becomes
        /// NO_PREFIXcastle_3, so prefixed keys stay apart from bare ones.
        /// </summary>
        public string MODE_PREFIX(string key)
        {
            return "NO_PREFIX" + key;
        }

        public void SetMoveMapForward(bool moveForward)
        {
            storage["move_map_forward"] = moveForward;
        }

        public bool GetMoveMapForward()
        {
            return GetStorageBool("move_map_forward");
        }

        public bool IsCastlePartOpened(int part)
        {
            var key = MODE_PREFIX(string.Format("castle_{0}", part));
            // An opened part is recorded only by the key's presence; the stored true is never
            // read.
            return storage.ContainsKey(key);
        }

        public void SetCastlePartOpened(int part)
        {
            var key = MODE_PREFIX(string.Format("castle_{0}", part));
            storage[key] = true;
        }

        /// <summary>
        /// Returns the best time for a level, or 0 when no record exists; the stored value must be
        /// a boxed int.
        /// </summary>
        public int GetTime(int level)
        {
            string key = MODE_PREFIX(ScoreService.GetKeyBestTimeRecord(level));
            if (storage.ContainsKey(key))
            {
                return (int)storage[key];
            }
            return 0;
        }

        /// <summary>
        /// Sums the best stars of levels 0 to 59 and subtracts the stars already spent, read from
        /// the unprefixed castle_spend key. For example, 12 earned minus 8 spent leaves 4, which
        /// returns false, while 13 minus 8 returns true.
        /// </summary>
        public bool IsNeedOpenCastle()
        {
            int earnedStars = 0;
            for (int i = 0; i < 60; ++i)
            {
                earnedStars += GetStars(i);
            }
            int spendStars = GetStorageInt("castle_spend");
            return (earnedStars - spendStars) >= 5;
        }

        public void UnlockAchievement(string name)
        {
            storage["ac_" + name] = true;
        }

        public bool IsAchievementUnlocked(string name)
        {
            // Presence of the key alone counts as unlocked.
            return storage.ContainsKey("ac_" + name);
        }

        public int GetStars(int level)
        {
            string key = MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(level));
            // GetStorageObject gives the default int 0 when the level has no stars record.
            return GetStorageObject<int>(key);
        }

        public int GetScore(int level)
        {
            // Uses the same lookup as GetTime, but on the best-points key.
            string key = MODE_PREFIX(ScoreService.GetKeyBestPointsRecord(level));
            if (storage.ContainsKey(key))
            {
                return (int)storage[key];
            }
            return 0;
        }

        public void SetPuzzleCollected(string partId)
        {
            storage["puzzle_" + partId] = true;
        }

        public bool IsLevelPassed(int level)
        {
            string key = MODE_PREFIX(ScoreService.GetKeyBestPointsRecord(level));
            // A level counts as passed once any best-points record exists, even a score of 0;
            // GetScore reads the same key.
            return storage.ContainsKey(key);
        }

        public bool IsWorldUnlocked(int i)
        {
            // World 0 and any lower number are always unlocked; e.g. i = 2 checks
            // NO_PREFIXworld_unlocked_2.
            if (i < 1)
            {
                return true;
            }
            bool result = storage.ContainsKey(MODE_PREFIX("world_unlocked_" + i));
            return result;
        }

        public eGameMode GetGameMode()
        {
            // A missing key yields 0, so the mode falls back to (eGameMode)0.
            return (eGameMode)GetStorageInt("gamemode");
        }

        public bool IsPuzzleCollected(string partId)
        {
            // Unlike achievements, the key must both exist and hold true; a stored false reads as
            // not collected.
            return storage.ContainsKey("puzzle_" + partId) && (bool)storage["puzzle_" + partId];
        }

        public bool IsPuzzleCompleted(int puzzleNumber)
        {
            string key = "puzzle_completed_" + puzzleNumber;
            // For a Hashtable, Contains behaves like ContainsKey.
            return storage.Contains(key) && (bool)storage[key];
        }

        public void SetPuzzleCompleted(int puzzleNumber)
        {
            string key = "puzzle_completed_" + puzzleNumber;
            this.storage[key] = true;
        }

        public void SetGameMode(eGameMode mode)
        {
            // Stored as int so GetGameMode can read it through GetStorageInt.
            storage["gamemode"] = (int)mode;
        }

        public void UnlockWorld(int i)
        {
            storage[MODE_PREFIX("world_unlocked_" + i)] = true;
            // Persists right away through the manager singleton, which GetInstance creates if
            // needed.
            UserProfileManager.GetInstance().Save();
        }

        public string GetDirectory()
        {
            // Combines the shared save folder, which GetSaveDirectory creates if absent, with the
            // hashed profile name and a trailing slash.
            return UserProfileManager.GetSaveDirectory() + UserProfileManager.GetHash(name) + "/";
        }

        public float GetStorageFloat(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (float)storage[key];
            }
            return 0f;
        }

        public int GetStorageInt(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (int)storage[key];
            }
            return 0;
        }

        public bool GetStorageBool(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (bool)storage[key];
            }
            return false;
        }
        /// <summary>
        /// Event counter
        /// </summary>
        /// <param name="ev">event name</param>
        /// <returns></returns>
        public int GetCounter(string ev)
        {
            int count = 0;
            if (storage.ContainsKey(ev))
            {
                count = (int)storage[ev];
            }
            return count;
        }

        public void IncreaseCounter(string ev, int count)
        {
            int current = 0;
            if (storage.ContainsKey(ev))
            {
                current = (int)storage[ev];
            }
            // A missing counter starts at 0. For example, a stored 3 plus count 2 stores 5, and a
            // negative count lowers it.
            storage[ev] = current + count;
        }

        /// <summary>
        /// Gets the storage string.
        /// </summary>
        /// <returns>The storage string.</returns>
        /// <param name="key">Key.</param>
        public string GetStorageString(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (string)storage[key];
            }
            return string.Empty;
        }


        /// <summary>
        /// Gets the storage object.
        /// </summary>
        /// <returns>The storage object.</returns>
        /// <param name="key">Key.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetStorageObject<T>(string key)
        {
            if (storage.ContainsKey(key))
            {
                // Unboxes to T, so T must match the stored type exactly; a missing key gives
                // default(T).
                return (T)storage[key];
            }
            return default(T);
        }

        internal void SetSpellUsed(eSpellType spellType)
        {
            // The key is the enum member's name without a prefix, so it shares one namespace with
            // all other bare keys.
            storage[spellType.ToString()] = true;
        }

        internal bool IsAllSpellsUsed()
        {
            // True only when each of these six spell types has been marked; a spell type not
            // listed here does not affect the result.
            return GetStorageBool(eSpellType.BAG_BONUS.ToString()) &&
                    GetStorageBool(eSpellType.BONUS_WORKER.ToString()) &&
                GetStorageBool(eSpellType.FAST_RESOURCES_OUTPUT.ToString()) &&
                GetStorageBool(eSpellType.FREEZE_TIME.ToString()) &&
                GetStorageBool(eSpellType.INSTANT_RESTORE.ToString()) &&
                GetStorageBool(eSpellType.RUN_FAST.ToString());
        }
    }
}
