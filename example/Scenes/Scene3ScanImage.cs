// Scene 3, ScanImage: the AR camera rig with ScanImageController (the fit-to-scan overlay), GameCtrl_ScanImage with
// its AugmentedImageVisualizer prefab, and the canvas with UICtrl_ScanImage and the record UI of scene 2.
using UnityEngine;

public static class Scene3ScanImage
{
    public static void Build()
    {
        var device = Scene2ScanPlane.Rig();
        var ui = Kit.Canvas("Canvas");
        var overlay = Kit.Image("FitToScan", ui, 540, 1000, 800, 800, false);
        Kit.Text("FitToScanText", overlay.transform, 400, 400, 800, 100, "请将相机对准识别图");
        device.Add<ScanImageController>(("FitToScanOverlay", overlay.gameObject));
        var visualizer = Kit.Obj("AugmentedImageVisualizer").Add<AugmentedImageVisualizer>();
        Engine.MakeAsset(visualizer.gameObject);
        var (rec, teach) = Scene2ScanPlane.RecordUI(ui);
        Kit.Obj("GameCtrl_ScanImage").Add<GameCtrl_ScanImage>(("ImageVisualizerPrefab", visualizer),
            ("uiCtrl", ui.gameObject.Add<UICtrl_ScanImage>(("recordCtrl", rec), ("tPanelA", teach))));
    }
}
