// Scene 7, Basketball: the AR camera rig, GameCtrl_Basketball, the stand (inactive until the game starts: a
// placeholder whose hoop holds the triggers Trigger_Start, above, and Trigger_End, below) and the ball.
using UnityEngine;

public static class Scene7Basketball
{
    public static void Build()
    {
        Scene6Cube.ArRig();
        Kit.EventSystem();
        var stand = Kit.Obj("BasketballStands", active: false);
        var hoop = Kit.Obj("Hoop", stand.transform).At(0, 1.5f, 0.4f);
        foreach (var (name, y) in new[] { ("Trigger_Start", 0.1f), ("Trigger_End", -0.1f) })
            Kit.Obj(name, hoop.transform).At(0, y, 0).Add<BoxCollider>(("isTrigger", true), ("size", new Vector3(0.4f, 0.1f, 0.4f)));
        var ball = Kit.Obj("Basketball", active: false);
        ball.Add<SphereCollider>(("radius", 0.12f));
        ball.Add<Rigidbody>(("mass", 0.6f), ("isKinematic", true));
        var ctrl = Kit.Obj("GameCtrl_Basketball").Add<GameCtrl_Basketball>(("BasketballStands", stand),
            ("_ball", ball.Add<Basketball>()), ("ballOriginPos", new Vector3(0, -0.2f, 0.5f)));
        ball.GetComponent<Basketball>().ctrl = ctrl;
    }
}
