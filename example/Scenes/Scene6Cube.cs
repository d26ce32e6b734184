// Scene 6, Cube (stack the cubes): the AR camera rig, GameCtrl_Cube with its UI (state, game over, tips),
// the ground and the cube root (inactive until the game starts) with its sliding rootObj and its cube prefab.
using GoogleARCore;
using UnityEngine;

public static class Scene6Cube
{
    // The AR camera rig of the AR games: the ARCore device (its session and ScanPlaneController) with its
    // first-person camera, held pointing 30° down at the floor; the plane visuals and the searching hint.
    public static Camera ArRig()
    {
        var device = Kit.ArDevice();
        var cam = Kit.MainCamera("First Person Camera", device.transform);
        cam.transform.localRotation = Quaternion.Euler(30, 0, 0);
        var hint = Kit.UI("SearchingForPlane", Kit.Canvas("ScanCanvas"), 540, 960, 1080, 1920, active: false);
        hint.Add<UI_SearchingForPlane>(("bg", Kit.Image("SearchBg", hint.transform, 540, 900, 600, 400)),
            ("hand", Kit.Image("SearchHand", hint.transform, 540, 900, 150, 150)),
            ("text", Kit.Text("SearchText", hint.transform, 540, 600, 800, 100)));
        device.Add<ScanPlaneController>(("SearchingForPlaneUI", hint), ("ArGenerators", Kit.Obj("ARGenerators")));
        return cam;
    }

    public static void Build()
    {
        var ctrl = Kit.Obj("GameCtrl_Cube");
        ArRig();
        Kit.EventSystem();
        var canvas = Kit.Canvas("Canvas");
        var state = Kit.UI("GameStatePanel", canvas, 540, 1700, 1080, 200).transform;
        var statePanel = state.gameObject.Add<UI_GameStatePanel>(("btn_Return", Kit.Button("Btn_Return", state, 120, 100, 150, 100)),
            ("Time", Kit.Text("Time", state, 540, 100, 200, 80)), ("Score", Kit.Text("Score", state, 900, 100, 300, 80, "得分: 0")));
        var over = Kit.Image("GameOverPanel", canvas, 540, 960, 800, 600, active: false).gameObject;
        over.Add<UI_GameOver>(("tex", Kit.Text("GameOverText", over.transform, 400, 450, 700, 150)),
            ("Btn_Restart", Kit.Button("Btn_Restart", over.transform, 250, 150)),
            ("Btn_Exit", Kit.Button("Btn_Exit", over.transform, 550, 150)));
        var tips = Kit.Image("TipsPanel", canvas, 540, 300, 1000, 150, active: false).gameObject;
        tips.Add<UI_Tips>(("tex", Kit.Text("TipsText", tips.transform, 500, 75, 950, 120)), ("targetColor", Color.red));
        var ui = canvas.gameObject.Add<UICtrl_Cube>(("overPanel", over.GetComponent<UI_GameOver>()), ("statePanel", statePanel),
            ("tipPanel", tips.GetComponent<UI_Tips>()));

        var ground = Kit.Obj("Ground");
        ground.Add<BoxCollider>(("center", new Vector3(0, -0.05f, 0)), ("size", new Vector3(3, 0.1f, 3)));

        var cube = Kit.Obj("Cube");
        cube.transform.localScale = new Vector3(0.3f, 0.1f, 0.3f);
        cube.Add<MeshFilter>().sharedMesh = UnitCube();
        cube.Add<MeshRenderer>();
        cube.Add<BoxCollider>();
        cube.Add<Rigidbody>(("isKinematic", true));
        cube.Add<DropDownBox>();
        Engine.MakeAsset(cube);
        var root = Kit.Obj("CubeRoot", active: false);
        var rootCtrl = root.Add<CubeRootController>(("rootObj", Kit.Obj("RootObj", root.transform).At(0, 0.8f, 0)), ("CubePrefab", cube));
        ctrl.Add<GameCtrl_Cube>(("uiCtrl", ui), ("cubeRoot", rootCtrl), ("ground", ground));
    }

    static Mesh UnitCube()
    {
        var v = new Vector3[8];
        for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
        return new Mesh { name = "Cube", vertices = v, triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4,
            2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 } };
    }
}
