/*
 * Edits sound, display, tutorial and cursor options, with a snapshot taken on open so the edits
 * can be undone. Show snapshots every option binding into defaults, then loads the OptionsManager
 * values into the controls. Some controls write their settings through right away, so the player
 * hears them: the volume sliders, the sound toggle and the system cursor toggle. The fullscreen
 * and tutorial toggles only take effect in Apply, which writes all the controls, hides the window,
 * saves and reports an analytics event. Discard puts every binding back from the snapshot.
 */
using UnityEngine;
using GartaLin.Services;
using GartaLin.Classes;
using uFrame.Kernel;
using uFrame.IOC;
using UFrame;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;

namespace GartaLin.Components
{
	public class UIOptionsWindow : BaseWindow
	{
		public static UIOptionsWindow instance;

		/// <summary>
		/// This holds one string per OptionBinding, in the order GetPossibleOptions returns,
		/// captured at the last Show.
		/// </summary>
		public string[] defaults;
		public SoundSlider musicSlider;
		public SoundSlider sfxSlider;
		public Toggle fullscreenToggle;
		public Toggle tutorialToggle;
		public Toggle soundToggle;
		public Toggle systemCursorToggle;

		public UIOptionsWindow()
		{

		}

		public override void Awake()
		{
			// The instance is assigned before base.Awake, so the static reference already exists
			// while the base setup runs.
			UIOptionsWindow.instance = this;
			base.Awake();

			// The listeners read the control's own value rather than the event argument. The
			// sliders write volume through live and also re-apply the current sound toggle.
			musicSlider.onValueChanged.AddListener(delegate { OnMusicSliderChanged(musicSlider.value); });
			sfxSlider.onValueChanged.AddListener(delegate { OnSfxSliderChanged(sfxSlider.value); });
			fullscreenToggle.onValueChanged.AddListener(delegate { OnFullscreenToggleChanged(fullscreenToggle.isOn); });
			tutorialToggle.onValueChanged.AddListener(delegate { OnTutorialToggleChanged(tutorialToggle.isOn); });
			soundToggle.onValueChanged.AddListener(delegate { OnSoundToggleChanged(soundToggle.isOn); });
			systemCursorToggle.onValueChanged.AddListener(delegate { OnSystemCursorToggleChanged(systemCursorToggle.isOn); });

			// Releasing a slider plays a test sound at the slider's value, so the player hears the
			// level only after dragging, not on every step.
			musicSlider.OnPointerUpCallback.AddListener(delegate { OnSoundTestMusic(); });
			sfxSlider.OnPointerUpCallback.AddListener(delegate { OnSoundTestSfx(); });

			// The window starts inactive; Show reveals it.
			gameObject.SetActive(false);
		}

		public void OnSoundTestMusic()
		{
			SoundManager.GetInstance().PlayTestSound(musicSlider.value);
		}

		public void OnSoundTestSfx()
		{
			SoundManager.GetInstance().PlayTestSound(sfxSlider.value);
		}

		public override void Show()
		{
			Analytics.CustomEvent("OptionsEnter");
            
			base.Show();
			
			// The snapshot must come before UpdateStates, because setting the controls fires their
			// change listeners. Those listeners write straight into OptionsManager.
			StoreDefaults();
			UpdateStates();
		}

		public void ShowInGame()
		{
			// Only this entry point pushes the "options" input context; Hide pops it only when it is
			// the current one, so a window opened with Show leaves the other contexts alone.
			uFrameKernel.Container.Resolve<InputService>().Push("options");
			Show();
		}

		public override void Hide()
		{
			base.Hide();

            if(uFrameKernel.Container != null)
			{
                InputService inputService = uFrameKernel.Container.Resolve<InputService>();
                if (inputService != null && inputService.GetCurrentFrame() == "options")
                    inputService.Pop();
            }
			
		}

		public void StoreDefaults()
		{
			OptionBinding[] bindings = OptionsManager.GetPossibleOptions();
			// The array is rebuilt on each call, sized to the current number of bindings; with six
			// bindings, for example, it gets indices 0 to 5.
			defaults = new string[bindings.Length];
			for (int i = 0; i < bindings.Length; i++)
				defaults[i] = bindings[i].GetCurrentValue();
		}

		public void RestoreDefaults()
		{
			OptionBinding[] bindings = OptionsManager.GetPossibleOptions();
			// Values are matched by index, so this needs GetPossibleOptions to return the same
			// bindings, in the same order and count, as when StoreDefaults ran.
			for (int i = 0; i < bindings.Length; i++)
				bindings[i].SetValue(defaults[i]);
		}

		public void UpdateStates()
		{
			// The sound toggle is set first, so the slider listeners fired by the next lines read
			// the toggle's loaded state when they re-apply SoundEnabled. Toggle.isOn and a changed
			// slider value invoke onValueChanged, so these assignments can also play the "assign"
			// sound.
			soundToggle.isOn = OptionsManager.SoundEnabled;
			musicSlider.value = OptionsManager.MusicVolume;
			sfxSlider.value = OptionsManager.SFXVolume;
			fullscreenToggle.isOn = OptionsManager.Fullscreen;
			tutorialToggle.isOn = OptionsManager.Tutorial;
			systemCursorToggle.isOn = OptionsManager.SystemCursor;
		}

		public void Apply()
		{
			SoundManager.GetInstance().PlaySound("assign");

			OptionsManager.MusicVolume = musicSlider.value;
			OptionsManager.SFXVolume = sfxSlider.value;
			OptionsManager.Fullscreen = fullscreenToggle.isOn;
			OptionsManager.Tutorial = tutorialToggle.isOn;
			OptionsManager.SoundEnabled = soundToggle.isOn;
			OptionsManager.SystemCursor = systemCursorToggle.isOn;

			// Hide runs before SaveOptions; the values are already in OptionsManager, so the order
			// does not change what gets saved.
			Hide();

			OptionsManager.SaveOptions();

			// The analytics event reports the control values as they are at Apply time.
			Analytics.CustomEvent("OptionsApply", 
			new System.Collections.Generic.Dictionary<string, object>{
                {"MusicVolume", musicSlider.value},
				{"SFXVolume", sfxSlider.value},
				{"Fullscreen", fullscreenToggle.isOn},
				{"Tutorial", tutorialToggle.isOn},
				{"SoundEnabled", soundToggle.isOn},
				{"SystemCursor", systemCursorToggle.isOn}
			});

		}

		public void Discard()
		{
			SoundManager.GetInstance().PlaySound("assign");

			// Restoring from the snapshot undoes the live changes the sliders and toggles already
			// wrote.
			RestoreDefaults();
			Hide();
		}


		public void OnMusicSliderChanged(float val)
		{
			OptionsManager.MusicVolume = val;
			OptionsManager.SoundEnabled = soundToggle.isOn;
		}

		public void OnSfxSliderChanged(float val)
		{
			OptionsManager.SFXVolume = val;
			OptionsManager.SoundEnabled = soundToggle.isOn;
		}

		/// <summary>
		/// Fullscreen is only played as a sound here; the setting itself changes in Apply.
		/// </summary>
		public void OnFullscreenToggleChanged(bool val)
		{
			SoundManager.GetInstance().PlaySound("assign");
		}

		public void OnTutorialToggleChanged(bool val)
		{
			SoundManager.GetInstance().PlaySound("assign");
		}

		public void OnSoundToggleChanged(bool val)
		{
			OptionsManager.SoundEnabled = val;
			SoundManager.GetInstance().PlaySound("assign");
		}

		public void OnSystemCursorToggleChanged(bool val)
		{
			OptionsManager.SystemCursor = val;
			SoundManager.GetInstance().PlaySound("assign");
		}
	}
}
