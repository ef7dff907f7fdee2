using UnityEngine;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    /// <summary>
    /// Knows which level is running and reads its config: the level's section of table "levels" and
    /// the buildings' maximum levels from table "maxlevels". Once the level scene has loaded it
    /// tells the others with LevelSettingsServiceLoadedEvent.
    /// </summary>
    public class LevelSettingsService : SystemServiceMonoBehavior
    {
        public int currentLevel;
        public IniSectionAccessor levelConfig;
        public IniSectionAccessor maxLevelConfig;

        public override void Setup()
        {
            base.Setup();

            GameScene scene = FindObjectOfType<GameScene>();
            if (scene != null)
            {
                currentLevel = scene.Settings.levelNumber;
            }
            levelConfig = ConfigDatabase.instance.GetSection("levels", "level_" + currentLevel);
            maxLevelConfig = ConfigDatabase.instance.GetSection("maxlevels", "level_" + currentLevel);

            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene)
                .Subscribe(x => Publish(new LevelSettingsServiceLoadedEvent()));
        }
    }
}
