using System;
using uFrame.Kernel;

namespace GartaLin
{
    /// <summary>The scene root of a level; its settings say which level the scene is.</summary>
    public class GameScene : Scene
    {
        public GameSceneSettings Settings = new GameSceneSettings();
    }

    [Serializable]
    public class GameSceneSettings
    {
        public int levelNumber;
    }
}
