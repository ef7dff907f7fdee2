/*
 * Keeps one persistent loader object that covers scene changes with a black fader and a progress
 * panel showing a random hint. Awake allows only one instance and caches the panel, bar, fader and
 * canvas group. Outside the editor it also opens an optional guide asset bundle from streaming
 * assets, which GetGuide reads by level number. LoadScene runs a coroutine that fades to black,
 * destroys the uFrame kernel and loads the scene asynchronously while filling the bar. It then
 * waits for the new kernel if the scene has a kernel Scene, and fades the panel away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using uFrame.Kernel;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using GartaLin.Services;
using GartaLin.Classes;
using GartaLin.Components;

namespace GartaLin.Services {
    public class PreloaderService : MonoBehaviour {
        private static String SceneToLoad = "mainmenu";
        public Text versionText;

        /// <summary>
        /// Set by the first Awake. Any later copy destroys its own GameObject.
        /// </summary>
        private static PreloaderService _instance;
        public static PreloaderService instance {
            get {
                return _instance;
            }
        }

        private Transform preloaderTransform;
        private Image preloaderProgress;
        private Image fader;
        private CanvasGroup group;

        private Timer timer = new Timer(0.5f);

        AssetBundle guideBundle;

        public void Awake() {

            ConfigDatabase.GetProjectInstance(); // Instatiate the Project instance.

            // Device builds cap at 60 fps; in the editor -1 leaves the rate to the platform
            // default.
            if(!Application.isEditor)
            {
                Application.targetFrameRate = 60;
            }
            else
            {
                Application.targetFrameRate = -1;
            }

            TranslationsDataBase.SelectLanguage();

            // A duplicate is destroyed only after the config, frame-rate and language steps above
            // have already run again.
            if(_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            // These lookups need the panel and fader to be active objects in the scene when Awake
            // runs.
            preloaderTransform = GameObject.Find ("preloader-panel").transform;
            preloaderProgress = preloaderTransform.Find ("preloader-progress-front").GetComponent<Image> ();
            preloaderTransform.gameObject.SetActive (true);

            fader = GameObject.Find ("preloader-fade").GetComponent<Image> ();
            // The fader starts fully transparent, so it does not cover the first screen.
            fader.color = new Color (0, 0, 0, 0);

            group = preloaderTransform.gameObject.GetComponent<CanvasGroup> ();

            // Survives scene loads, which lets LoadSceneCoroutine keep running across its own
            // SceneManager load.
            DontDestroyOnLoad(gameObject);

            if (!Application.isEditor)
            {
                // Initialize is called before FileExists. The bundle is opened only when the file
                // is present, otherwise guideBundle stays null.
                BetterStreamingAssets.Initialize();
                string guideBundleName = "guides";
                if (BetterStreamingAssets.FileExists(guideBundleName))
                {
                    // Load guides
                    guideBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.streamingAssetsPath, guideBundleName));
                }
            }
        }

        /// <summary>
        /// Looks up the asset named by the level number, for example level 7 loads "7". Returns
        /// null in the editor or when the bundle is absent.
        /// </summary>
        public GuideAsset GetGuide(int levelNum)
        {
            if(guideBundle != null)
            {
                return guideBundle.LoadAsset<GuideAsset>(levelNum.ToString());
            }

            return null;
        }

        public void Start()
        {
            if (!OptionsManager.isLoaded)
            {
                // Initialize options
                OptionsManager.LoadOptions();
            }

            // At launch the main menu loads without fades, so the panel shows right away; with an
            // empty SceneToLoad the panel is just hidden.
            if(!string.IsNullOrEmpty(PreloaderService.SceneToLoad))
                LoadScene("mainmenu", false);
            else
                preloaderTransform.gameObject.SetActive(false);
        }

        public void LoadScene (string  scene, bool fadeTransition = true)
		{
            // The hint is set before the coroutine starts, so it is already in place when the
            // panel appears.
            SetupRandomHint();
            StartCoroutine(LoadSceneCoroutine(scene, fadeTransition));
        }

        public void SetupRandomHint()
        {
            // Random.Range with ints excludes the upper bound, so the keys used are hint.0 to
            // hint.12.
            transform.Find("preloader-panel/preloader-hint").GetComponent<Text>().text = TR._("ui.preloader.hint." + UnityEngine.Random.Range(0, 13));
        }

        /// <summary>
        /// Alpha rises by deltaTime times speed each frame and is clamped, so the last frame is
        /// fully opaque. At speed 3 this takes about a third of a second.
        /// </summary>
        IEnumerator FadeIn(float speed = 1.0f)
        {
            float alpha = 0;
            while(alpha < 1.0f)
            {
                alpha += Time.deltaTime * speed;
                if (alpha > 1.0f) alpha = 1.0f;
                fader.color = new Color(0, 0, 0, alpha);
                yield return null;
            }
        }

        IEnumerator FadeOut(float speed = 1.0f)
        {
            float alpha = 1.0f;
            while (alpha > 0.0f)
            {
                alpha -= Time.deltaTime * speed;
                if (alpha < 0.0f) alpha = 0.0f;
                fader.color = new Color(0, 0, 0, alpha);
                yield return null;
            }
        }

        IEnumerator LoadSceneCoroutine(string scene, bool fadeTransition)
        {
            fader.gameObject.SetActive(true);
            preloaderTransform.gameObject.SetActive(true);

            preloaderProgress.fillAmount = 0f;
            // The panel stays invisible while the screen goes black, and is revealed under the
            // fader further down.
            group.alpha = 0;
            if(fadeTransition)
            yield return StartCoroutine(FadeIn(3.0f));

            Cursor.visible = false;

            group.alpha = 1;
            // Destroy kernel instance for reinitializing all data on new scene
            if (uFrameKernel.Instance != null)
            {
                // The kernel is destroyed while the screen is covered, so the next scene builds
                // its services again.
                uFrameKernel.DestroyKernel();
            }
            if(fadeTransition)
            yield return StartCoroutine(FadeOut(3.0f));

            if (scene == UIGlobalMapWindow.GetMapScene()) {
                QualitySettings.vSyncCount = 1; // Fix for weird rotation of sprites on global map
            } else {
                QualitySettings.vSyncCount = 0; 
            }

			// Start async loading of scene
			AsyncOperation op = SceneManager.LoadSceneAsync(scene);
			// The bar follows op.progress while loading; any remaining gap is filled further down.
			while(!op.isDone)
			{
				preloaderProgress.fillAmount = op.progress;
				yield return null;
			}

            // After scene will load, wait for kernel initialization complete.
            uFrame.Kernel.Scene sceneInstance = UnityEngine.Object.FindObjectOfType<uFrame.Kernel.Scene>();
            // Only scenes that contain a kernel Scene wait here. Without that check, a scene with
            // no kernel would wait forever.
            if(sceneInstance != null)
            {
                while (!uFrameKernel.IsKernelLoaded)
                {
                    yield return null;
                }
            }
			
			// Fill preloader progress to 100% after loading scene
			while(preloaderProgress.fillAmount < 1.0f)
			{
				// Grows by 0.01 each frame, so a bar at 0.9 needs about ten frames to reach full.
				preloaderProgress.fillAmount += 0.01f;
				yield return null;
			}

            // Restore preloaderProgress and show fader for smooth transition
            if(fadeTransition)
                yield return StartCoroutine(FadeIn(3.0f));
            // Hides the panel while the screen is black, so the fade out shows the new scene
            // directly.
            group.alpha = 0;
            Cursor.visible = true;
            if (fadeTransition)
                yield return StartCoroutine(FadeOut(3.0f));

            // Both stay off until the next LoadSceneCoroutine turns them back on at its start.
            preloaderTransform.gameObject.SetActive(false);
            fader.gameObject.SetActive(false);
		}

		public void Update()
		{
			if(OptionsManager.isLoaded)
			{
                if (timer.Tick()) { 
				}
			}
		}

        
	}
}
