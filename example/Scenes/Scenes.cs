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
            Scene1ARMain.Build, // 1 ARMain: the model browser, placing and handling models
            Scene2ScanPlane.Build, // 2 ScanPlane
            Scene3ScanImage.Build, // 3 ScanImage
            Scene4Shoot.Build,  // 4 Shoot (bat)
            Scene5Zhuagui.Build, // 5 Zhuagui
            Scene6Cube.Build,   // 6 Cube
            Scene7Basketball.Build, // 7 Basketball
            Scene8DrawLine.Build, // 8 DrawLine: drawing in the air, the colour picker, drawPipe
            Scene9Tools.Build,  // 9 Tools: the remaining components, helpers and debug scripts
        });
    }
}
