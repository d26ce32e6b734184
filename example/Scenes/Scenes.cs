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
            Empty,              // 1 ARMain
            Empty,              // 2 ScanPlane
            Empty,              // 3 ScanImage
            Empty,              // 4 Shoot
            Empty,              // 5 Zhuagui
            Empty,              // 6 Cube
            Empty,              // 7 Basketball
            Empty,              // 8 DrawLine
            Scene9Tools.Build,  // 9 Tools: the remaining components, the helpers, the debug and demo scripts
        });
    }

    // A scene not built yet: its camera and event system.
    static void Empty()
    {
        Kit.MainCamera();
        Kit.EventSystem();
    }
}
