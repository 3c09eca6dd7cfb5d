using UnityEngine.SceneManagement;

namespace Assets.Scenes
{
    /// <summary>
    /// The game's scenes, registered under the names the scripts load them by.
    /// </summary>
    public static class Scenes
    {
        public const string First = StartScene.Name;

        public static void Register()
        {
            SceneManager.Register(StartScene.Name, StartScene.Build);
            SceneManager.Register(MainMenuScene.Name, MainMenuScene.Build);
            SceneManager.Register(MachinePickerScene.Name, MachinePickerScene.Build);
            SceneManager.Register(MachineSceneScene.Name, MachineSceneScene.Build);
        }
    }
}
