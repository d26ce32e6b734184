// Scene 8, DrawLine: drawing lines in the air (GameCtrl_DrawLine with its line prefab), the colour
// picker (a palette picture with a ColorCircle handle), the delete buttons and the record button;
// and drawPipe, whose clicks on the floor (tagged "plane") build tubes.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Scene8DrawLine
{
    public static void Build()
    {
        Kit.MainCamera().gameObject.At(0, 1.5f, 0);
        Kit.EventSystem();

        var line = Kit.Obj("Line");
        line.Add<LineRenderer>(("startWidth", 0.01f), ("endWidth", 0.01f)).sharedMaterial = new Material(Shader.Find("Custom/LineEmission")) { name = "LineMat" };
        Engine.MakeAsset(line);

        var canvas = Kit.Canvas("Canvas");
        var recordUI = Kit.UI("RecordUI", canvas, 540, 960, 1080, 1920);
        var record = Kit.Image("RecordButton", recordUI.transform, 540, 100, 200, 200, active: false).gameObject.Add<RecordButton>();
        recordUI.Add<RecordCtrl>(("rButton", record));

        var tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "DrawLine", "palette.png")));
        var palette = Kit.Image("Palette", canvas, 880, 1500, 256, 256);
        palette.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        var circle = Kit.Image("ColorHandle", palette.transform, 0, 0, 40, 40).gameObject.Add<ColorCircle>();

        var draw = Kit.Obj("GameCtrl_DrawLine").Add<GameCtrl_DrawLine>(("linePrefab", line), ("colorCircle", circle));
        Kit.Button("DeleteLastButton", canvas, 150, 100, draw, "DeleteLastLine");
        Kit.Button("DeleteAllButton", canvas, 930, 100, draw, "DeleteAllLine");

        Kit.Obj("drawPipe").Add<drawPipe>(("lineMaterial", new Material(Shader.Find("Standard")) { name = "PipeMat" }));
        var floor = Kit.Obj("Floor").At(0, 0, 5.5f);
        floor.tag = "plane";
        floor.Add<BoxCollider>(("size", new Vector3(4, 0.1f, 4)));
    }
}
