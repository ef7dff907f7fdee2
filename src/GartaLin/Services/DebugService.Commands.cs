/*
 * Console commands for testing, each bound to a name by WBCommand and given the console's argument
 * array. Commands taking a value read it from args[1] and log a usage or parse error otherwise.
 * The profile commands change the current user profile and then save it. The others act on
 * services resolved from the uFrame container or on Time.timeScale.
 */
using System.Linq;
using GartaLin.Classes;
using UnityEngine;
using Invert.Serialization;
using uFrame.Kernel;
using uFrame.IOC;

namespace GartaLin.Services
{
    public partial class DebugService : SystemServiceMonoBehavior
    {
        [WBCommand("opencomics", "Unlock all comicses", false)]
        public static void OpenComicses(object[] args)
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(true);

            for (int i = 0; i < 10; i++)
            {
                // Sets comics0_open through comics9_open to true in the profile storage; the Save
                // below writes them out.
                profile.storage[string.Format("comics{0}_open", i)] = true;
            }

            UserProfileManager.GetInstance().Save();
        }

        [WBCommand("guide", "Start guide wizard", false)]
        public static void Guide(object[] args)
        {
            int currentLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            // The recording is named by the level number, so level 3 reads ../Rec/3.txt, which
            // holds a serialized Vector3Serializable array.
            string filePath = PathUtils.GetPath("../Rec/" + currentLevel + ".txt");
            if (System.IO.File.Exists(filePath))
            {
                Vector3Serializable[] positions = Utils.BinarySerializer.Deserialize(filePath) as Vector3Serializable[];
                Vector3[] converted = positions.Select(x => x.ToVector3()).ToArray();

                // The command is static, so the coroutine is started on the DebugService instance
                // from the container, which runs GuideWizard over the recorded positions.
                uFrameKernel.Container.Resolve<DebugService>().StartCoroutine(uFrameKernel.Container.Resolve<DebugService>().GuideWizard(converted));
            }
            else
            {
                WBConsole.LogError("No record founded for this level! Can't start guide wizard.");
            }
        }

        [WBCommand("setspeed", "Setting timescale\nUsage: setspeed [floatmultiplier]", false)]
        public static void SetSpeed(object[] args)
        {
            if (args.Length > 1)
            {
                string multiplierStr = (args[1]) as string;
                float multiplier = 1.0f;
                // float.TryParse uses the current culture. On success, "0.5" halves game speed and
                // "0" stops everything driven by Time.deltaTime, including the level clock.
                if (float.TryParse(multiplierStr, out multiplier))
                {
                    Time.timeScale = multiplier;
                }
                else
                {
                    WBConsole.LogError("Error to parse [multiplier]: " + args[1]);
                }
            }
            else
            {
                WBConsole.LogError("Usage: setspeed [multiplier]");
            }
        }

        [WBCommand("ai", "Enable AI\nUsage: ai true|false", false)]
        public static void AI(object[] args)
        {
            if (args.Length > 1)
            {
                string isEnabledStr = (args[1]) as string;
                bool isEnabled = false;
                // bool.TryParse accepts "true" or "false" in any letter case; Toggle also restarts
                // the bot's timer.
                if (bool.TryParse(isEnabledStr, out isEnabled))
                {
                    uFrameKernel.Container.Resolve<BotService>().Toggle(isEnabled);
                }
                else
                {
                    WBConsole.LogError("Error to parse [flag]: " + args[1]);
                }
            }
            else
            {
                WBConsole.LogError("Require argument [flag]");
            }
        }

        [WBCommand("collectpuzzles", "Collect all puzzle pieces", false)]
        public static void CollectPuzzlePieces(object[] args)
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(true);

            // Five groups of ten pieces: keys "0_0" to "4_9", 50 in all.
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    string key = string.Format("{0}_{1}", i, j);
                    profile.SetPuzzleCollected(key);
                }
            }

            UserProfileManager.GetInstance().Save();
        }

        [WBCommand("maxresources", "Setup max resources", false)]
        public static void MaxResources(object[] args)
        {
            // Fills every resource type to the current max.
            uFrameKernel.Container.Resolve<ResourceManager>().SetMax();
        }

        [WBCommand("cheat", "Setup max resources and ignorepath", false)]
        public static void Cheat(object[] args)
        {
            uFrameKernel.Container.Resolve<ResourceManager>().SetMax();
            // Besides filling resources, sets the static ignorepath flag of DebugService.
            ignorepath = true;
        }
    }
}
