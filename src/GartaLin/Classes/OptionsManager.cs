/*
 * Holds the game's user options as static properties stored in UserProfileManager.storage, and
 * applies audio, cursor and display side effects when they are set. Each option property carries
 * an option attribute, so GetPossibleOptions can find it by reflection and wrap it in an
 * OptionBinding. LoadOptions must run first. It either pushes stored values back through the
 * setters or writes defaults, then applies command-line overrides and sets isLoaded. Volumes are
 * kept as 0–100 and turned into mixer decibels by PreprocessVolume. The display coroutines change
 * the stored Resolution in steps across frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GartaLin.Classes
{
	public static class OptionsManager
	{

		/// <summary>
		/// When true, the Tutorial getter reports false whatever is stored.
		/// </summary>
		public static bool isTestMode = false;

		[VolumeOption("_OPTIONS_C_GAME", "_MUSIC_VOLUME")]
		public static float MusicVolume
		{
			get
			{
				return UserProfileManager.GetStorageFloat("music_volume");
			}

			set
			{
				UserProfileManager.storage["music_volume"] = value;
				Debug.Log("Change music volume: " + value);

				// Storage keeps 0–100 but the mixer takes decibels, so 80 becomes 0.8 and then -10
				// dB through PreprocessVolume.
				GartaLin.Services.SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("MusicVolume", PreprocessVolume(value / 100f));

			}
		}

		[VolumeOption("_OPTIONS_C_GAME", "_COMMON_VOLUME")]
		public static float CommonVolume
		{
			get
			{
				return UserProfileManager.GetStorageFloat("common_volume");
			}

			set
			{
				// Only stored; no mixer parameter is changed here.
				UserProfileManager.storage["common_volume"] = value;
			}
		}

		[VolumeOption("_OPTIONS_C_GAME", "_SFX_VOLUME")]
		public static float SFXVolume
		{
			get
			{
				return UserProfileManager.GetStorageFloat("sfx_volume");
			}

			set
			{
				UserProfileManager.storage["sfx_volume"] = value;
				GartaLin.Services.SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("SFXVolume", PreprocessVolume(value / 100f));
			}
		}

		[BoolOption("_OPTIONS_C_GAME", "_SOUND_ENABLED")]
		public static bool SoundEnabled
		{
			get
			{
				return UserProfileManager.GetStorageBool("sound_enabled");
			}

			set
			{
				UserProfileManager.storage["sound_enabled"] = value;
				if (!value)
				{
					// -80 dB is the bottom of PreprocessVolume's range, so both groups are
					// silenced while the stored volumes stay untouched, ready for the else branch
					// to reapply them.
					GartaLin.Services.SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("MusicVolume", -80);
					GartaLin.Services.SoundManager.GetInstance().sfxMixer.audioMixer.SetFloat("SFXVolume", -80);
				}
				else
				{
					GartaLin.Services.SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("MusicVolume", PreprocessVolume(MusicVolume / 100f));
					GartaLin.Services.SoundManager.GetInstance().sfxMixer.audioMixer.SetFloat("SFXVolume", PreprocessVolume(SFXVolume / 100f));
				}
			}
		}

		[BoolOption("_OPTIONS_C_GAME", "_TUTORIAL_ENABLED")]
		public static bool Tutorial
		{

			get
			{
				return UserProfileManager.GetStorageBool("tutorial") && !isTestMode;
			}

			set
			{
				UserProfileManager.storage["tutorial"] = value;
			}
		}

		[BoolOption("_OPTIONS_C_GAME", "_SYSTEM_CURSOR")]
		public static bool SystemCursor
		{
			get
			{
				return UserProfileManager.GetStorageBool("systemcursor");
			}

			set
			{
				UserProfileManager.storage["systemcursor"] = value;
				// True restores the platform cursor; false loads the cursor texture from Resources
				// with a fixed hotspot and forces software rendering.
				if (value)
				{
					Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
				}
				else
				{
					Cursor.SetCursor(Resources.Load("Cursor/mouse_cursor") as Texture2D, new Vector2(0.22f, 0.93f), CursorMode.ForceSoftware);
				}
			}
		}

		/// <summary>
		/// Set at the end of LoadOptions; stays false until it has run.
		/// </summary>
		public static bool isLoaded = false;

		/// <summary>
		/// The comparison is strict: a 1920x1080 request on a 1920x1080 screen returns false, so
		/// only sizes smaller than the current screen resolution fit.
		/// </summary>
		public static bool IsResolutionFit(int width, int height)
		{
			int currentWidth = Screen.currentResolution.width;
			int currentHeight = Screen.currentResolution.height;

			return currentWidth > width && currentHeight > height;
		}

		[FullscreenOption("_OPTIONS_C_VIDEO", "_OPTION_FULLSCREEN")]
		public static bool Fullscreen
		{
			get
			{
				return UserProfileManager.GetStorageBool("Fullscreen");
			}

			set
			{
				UserProfileManager.storage["Fullscreen"] = value;
			}
		}

		[DisplayOption("_OPTIONS_C_VIDEO", "_OPTION_DISPLAY")]
		public static int DisplayNumber
		{
			get
			{
				return UserProfileManager.GetStorageInt("DisplayNumber");
			}
			set
			{
				UserProfileManager.storage["DisplayNumber"] = value;
			}
		}

		[ResolutionOption("_OPTIONS_C_VIDEO", "_OPTION_RESOLUTION")]
		public static string Resolution
		{
			get
			{
				string resolution = UserProfileManager.GetStorageString("Resolution");
				// With nothing stored, the current window size is reported instead, for example
				// "1280x720".
				if (String.IsNullOrEmpty(resolution))
				{
					resolution = Screen.width + "x" + Screen.height;
				}
				return resolution;
			}

			set
			{
				// The value must have the form WxH with integer parts; otherwise Split indexing or
				// int.Parse throws before anything is stored.
				string[] size = value.Split('x');
				int width = int.Parse(size[0]);
				int height = int.Parse(size[1]);
				UserProfileManager.storage["Resolution"] = value;

			}
		}

		public static void ResetToDefaultOptions()
		{
			MusicVolume = 80;
			CommonVolume = 80;
			SFXVolume = 80;
			Tutorial = true;
			SoundEnabled = true;
			SystemCursor = false;
		}

		public static void LoadOptions()
		{
			UserProfileManager.GetInstance();
			// On later runs each property is assigned to itself so its setter reapplies side
			// effects from storage. SoundEnabled comes after the volumes, so a disabled state ends
			// at -80 dB. In test mode Tutorial reads false, so false is written back to storage.
			if (UserProfileManager.storage.ContainsKey("options_initialized"))
			{
				Debug.Log("Load saved options!");
				Debug.Log(MusicVolume);
				MusicVolume = MusicVolume;
				
				CommonVolume = CommonVolume;
				SFXVolume = SFXVolume;
				Tutorial = Tutorial;
				SoundEnabled = SoundEnabled;
				SystemCursor = SystemCursor;
			}
			else
			{
				Debug.Log("Reset options");
				// First run: the marker is set before the defaults, so the saved profile records
				// that options exist.
				UserProfileManager.storage["options_initialized"] = true;
				ResetToDefaultOptions();
				SaveOptions();
				Debug.Log("Storage music volume:");
				Debug.Log(UserProfileManager.GetStorageFloat("music_volume"));
			}

			// Command-line overrides come after stored values so they take precedence, and each
			// one saves the profile at once.
			string[] args = System.Environment.GetCommandLineArgs();
			if (args != null)
			{
				for (int i = 0; i < args.Length; i++)
				{
					// get execute parameter 
					if (args[i].StartsWith("--display") && i + 1 < args.Length)
					{
						// The prefix test also matches longer flags such as --display2. The number
						// is taken from the next argument, and a non-numeric one is ignored.
						int displayNumber = 0;
						if (Int32.TryParse(args[i + 1], out displayNumber))
						{
							DisplayNumber = displayNumber;

							UserProfileManager.GetInstance().Save();
						}
					}

					// Exact match only; stores windowed mode.
					if(args[i] == "--windowed")
                    {
						Fullscreen = false;
						UserProfileManager.GetInstance().Save();
					}
				}
			}

			isLoaded = true;
		}

		public static void SaveOptions()
		{
			UserProfileManager.GetInstance().Save();
		}

		/// <summary>
		/// Walks the public static properties by reflection, and each BaseOption attribute found,
		/// inherited ones included, becomes its own OptionBinding. A null or empty tag returns
		/// every option; otherwise only attributes whose GetTag equals it are kept.
		/// </summary>
		public static OptionBinding[] GetPossibleOptions(string tag = null)
		{
			var result = new List<OptionBinding>();
			Type type = typeof(OptionsManager);
			PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.Static);

			for (int i = 0; i < properties.Length; i++)
			{
				var prop = properties[i];
				var attributes = prop.GetCustomAttributes(typeof(BaseOption), true);                
                for (int j = 0; j < attributes.Length; j++)
				{
					var attribute = attributes[j];
					if (attribute is BaseOption)
					{
						if (string.IsNullOrEmpty(tag) || tag == (attribute as BaseOption).GetTag())
						{
							result.Add(new OptionBinding(prop, attribute as BaseOption, type));
						}
						else
						{
							
						}
					}
				}
			}

			return result.ToArray();
		}

		public static void SetMonitorIndex(int newMonitorIndex)
		{
			// Acts only when the requested index differs from the one in PlayerPrefs (0 if unset)
			// and fullscreen is stored. The stored resolution is then set to that display's native
			// size. An index outside Display.displays throws.
			if (PlayerPrefs.GetInt("UnitySelectMonitor", 0) != newMonitorIndex)
			{
				if (Fullscreen)
				{
					PlayerPrefs.SetInt("UnitySelectMonitor", newMonitorIndex);
					Display display = Display.displays[newMonitorIndex];
					int width = display.systemWidth;
					int height = display.systemHeight;
					Resolution =  width + "x" + height;
				}
			}
			else
			{
				if (Fullscreen && !Screen.fullScreen)
				{
				}
			}
		}

		/// <summary>
		/// With two or more displays and fullscreen active, this coroutine hops to the other of
		/// displays 0 and 1, then back to idx, running SwitchDisplay at each stop. It then restores
		/// the resolution stored at the start. For idx 0 the hop goes to 1; for any other idx it
		/// goes to 0.
		/// </summary>
		public static System.Collections.IEnumerator FalloffSwitching(int idx)
		{
			yield return null;

			string storedResolution = Resolution;

			if (Display.displays.Length > 1)
			{
				if (Screen.fullScreen)
				{
					int switchIdx;
					if (idx == 0)
					{
						switchIdx = 1;
					}
					else
					{
						switchIdx = 0;
					}
					PlayerPrefs.SetInt("UnitySelectMonitor", switchIdx);
					Display display = Display.displays[switchIdx];
					int resWidth = display.systemWidth;
					int resHeight = display.systemHeight;
					Resolution = resWidth + "x" + resHeight;

					yield return SwitchDisplay(switchIdx);

					switchIdx = idx;
					PlayerPrefs.SetInt("UnitySelectMonitor", switchIdx);
					display = Display.displays[switchIdx];
					resWidth = display.systemWidth;
					resHeight = display.systemHeight;
					Resolution = resWidth + "x" + resHeight;

					yield return SwitchDisplay(switchIdx);
				}
			}


			yield return null;
			Resolution = storedResolution;
		}

		/// <summary>
		/// This coroutine writes the display's native size, then 1024x768, then the resolution
		/// stored on entry, with one frame between steps.
		/// </summary>
		public static System.Collections.IEnumerator SwitchDisplay(int idx)
		{
			yield return null;

			yield return null;

			string storedResolution = Resolution;

			yield return null;

			Resolution = Display.displays[idx].systemWidth + "x" + Display.displays[idx].systemHeight;
			yield return null;
			Resolution = "1024x768";
			yield return null;


			Resolution = storedResolution;
			yield return null;
		}

        /// <summary>
        /// Maps a 0–1 level to decibels in two linear parts: 0–0.2 maps to -80..-40 and 0.2–1 maps
        /// to -40..0. So 0.1 gives -60 and 0.8 gives -10. Input is not clamped, so 1.2 gives +10.
        /// </summary>
        public static float PreprocessVolume(float volume)
        {
			if (volume > 0.2f)
			{
				return Remap(volume, 0.2f, 1, -40, 0);
			}
			else
			{
				return Remap(volume, 0, 0.2f, -80, -40);
			}
        }

		/// <summary>
		/// Linear map of value from [low1, high1] onto [low2, high2], without clamping; low1 must
		/// differ from high1.
		/// </summary>
		private static float Remap(float value, float low1, float high1, float low2, float high2)
		{
			return low2 + (value - low1) * (high2 - low2) / (high1 - low1);
		}
	}
}
