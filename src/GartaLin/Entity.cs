using UniRx;
using uFrame.Kernel;
using GartaLin.Classes.Pool;
using GartaLin.Services;

namespace GartaLin
{
    /// <summary>
    /// The base of every map, FX and UI object wired to the kernel. It carries the designer's id and
    /// guid, reads its config section (table GetTableKey, section GetConfigKey) on demand, runs
    /// OnUpdate each frame while IsNeedUpdate (not while the pause menu is shown), loads its config when the kernel is loaded, calls
    /// OnSceneLoaded once the level scene has loaded, and can be pooled by its prototype's name.
    /// </summary>
    public class Entity : BaseComponent, IPoolable
    {
        public string id;
        public string guid;

        protected IniSectionAccessor _config;
        private bool sceneLoaded;

        public IniSectionAccessor config
        {
            get
            {
                if (_config == null)
                {
                    _config = ConfigDatabase.instance.GetSection(GetTableKey(), GetConfigKey());
                }
                return _config;
            }
        }

        public virtual string GetTableKey()
        {
            return "mapobjects";
        }

        public virtual string GetConfigKey(int overrideLevel = -1)
        {
            return id;
        }

        public virtual void LoadConfig()
        {
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            LoadConfig();

            Scene scene = FindObjectOfType<Scene>();
            if (scene != null && scene.IsLoaded)
            {
                SceneLoaded();
            }
            else
            {
                OnEvent<SceneLoaderEvent>().Where(e => e.State == SceneState.Loaded).Subscribe(e => SceneLoaded());
            }
        }

        private void SceneLoaded()
        {
            if (sceneLoaded) return;
            sceneLoaded = true;
            OnSceneLoaded();
        }

        public virtual void OnSceneLoaded()
        {
        }

        /// <summary>The level's world holds still while its pause menu is on screen (also under the options or a prompt opened from it).</summary>
        public virtual bool IsNeedUpdate()
        {
            if (!uFrameKernel.IsKernelLoaded || !sceneLoaded)
            {
                return false;
            }
            PauseService pause = uFrameKernel.Container.Resolve<PauseService>();
            return pause == null || !pause.btnContinue.gameObject.activeInHierarchy;
        }

        public override void Update()
        {
            if (IsNeedUpdate())
            {
                OnUpdate();
            }
        }

        public virtual string GetPoolName()
        {
            return name;
        }

        public virtual void OnPoolFetch()
        {
            gameObject.SetActive(true);
        }

        public virtual void OnPoolRelease()
        {
            gameObject.SetActive(false);
        }
    }
}
