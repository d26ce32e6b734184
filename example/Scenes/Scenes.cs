// The build list: the scenes in build order, as the host's scene ids name them.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.BuildList.Clear();
        SceneManager.BuildList.AddRange(new System.Action[]
        {
            Scene0Main.Build,   // 0 Main: the launcher and the kept managers
            Scene1ARMain.Build, // 1 ARMain: the model browser, models placed on a plane
            Empty,              // 2 ScanPlane
            Empty,              // 3 ScanImage
            Empty,              // 4 Shoot
            Empty,              // 5 Zhuagui
            Empty,              // 6 Cube
            Empty,              // 7 Basketball
            Empty,              // 8 DrawLine
            Empty,              // 9 Tools
        });
    }

    // A scene not built yet: its camera and event system.
    static void Empty()
    {
        Kit.MainCamera();
        Kit.EventSystem();
    }
}
