using UnityEngine;
/// <summary>
/// 基础管理者，继承它以管理各个管理系统
/// </summary>
public class BaseGameController : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
