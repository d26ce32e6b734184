using UnityEngine;

public class TestPlayerMove : MonoBehaviour {

    public PlayerController player;

    public ETCJoystick Joystick;
	// Use this for initialization
	void Start () {
        Joystick = GetComponent<ETCJoystick>();
        Joystick.onMove.AddListener(player.Movement);
        // When the stick is released, a zero vector is sent, so the player stops instead of
        // keeping its last direction.
        Joystick.onMoveEnd.AddListener(TestUp);
    }

    void TestUp()
    {
        player.Movement(Vector2.zero);
    }
    // Update is called once per frame
    void Update () {
		
	}
}
