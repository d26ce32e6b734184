/*
 * Runs a block-stacking game in which a root object sways along x carrying the next block, and a
 * drop request lets that block fall onto the stack. Two downward rays at the block's edges decide
 * whether it lands on the block named topCube. A landing trims the block to its overlap with the
 * top, spawns a falling offcut, raises the score and clones the trimmed block as the next one. A
 * miss after the first block ends the game. creatorValve blocks new drops while a fall or floor
 * tween runs, and GameStart must run first because it creates the container and first block.
 */
using UnityEngine;
using DG.Tweening;

public partial class CubeRootController : MonoBehaviour
{
    public GameObject rootObj;
    public GameObject CubePrefab;
    private float moveRange;
    private float moveSpeed;
    private float dropDownSpeed;
    private GameObject topCube;//最上面的对象
    private GameObject currentGO;

    /// <summary>
    /// This is the input gate: true while a new drop may start. It is cleared during a fall, during
    /// the floor tween and after game over.
    /// </summary>
    private bool creatorValve;
    public bool IsGamePause;
    /// <summary>
    /// Width in world units of the carried block. GameStart measures it, and each trimmed landing
    /// narrows it to the overlap.
    /// </summary>
    private float currentGOWidth;
    private float cubeHight;
    private float prefabWidth;

    /// <summary>
    /// Parent of every dropped block. Restart destroys and recreates it, and FloorDropDown lowers
    /// it.
    /// </summary>
    private GameObject cubeContainers;
    // The ends of the moving root's path, captured on the first start.
    private Vector3 originPos;
    private Vector3 targetPos;

    private void Awake()
    {
        moveRange = GameCtrl_Cube.Instance.MoveRange;
        moveSpeed = GameCtrl_Cube.Instance.MoveSpeed;
        dropDownSpeed = GameCtrl_Cube.Instance.DropDownSpeed;
        IsGamePause = false;
    }

    public void Restart()
    {
        Destroy(cubeContainers);
        GameStart();
    }

    /// <summary>
    /// 游戏开始
    /// </summary>
    public void GameStart()
    {
        creatorValve = true;
        // A zero originPos marks the path as not yet captured, so restarts keep the path from the
        // first start even though LocalMove has since moved the root.
        if (originPos == Vector3.zero)
        {
            //将设置好打位置存储下来
            Debug.Log("赋值了:" + rootObj.transform.localPosition);
            // With moveRange 0.5 and the root at local x 0, the path runs from x -0.25 to x 0.25.
            originPos = rootObj.transform.localPosition - new Vector3(moveRange / 2, 0, 0);
            targetPos = rootObj.transform.localPosition + new Vector3(moveRange / 2, 0, 0);
        }
        //重新开始
        LocalMove();
        //创建一个新的游戏节点容器
        cubeContainers = new GameObject("cubeContainers");
        // The first block is a copy of the prefab; later blocks are copies of topCube.
        currentGO = CreateNextGO(CubePrefab);

        // Size is the mesh bounds times the block's local scale: a unit mesh at x scale 0.2 gives
        // a width of 0.2.
        Vector3 cubeSize = currentGO.GetComponent<MeshFilter>().mesh.bounds.size;
        currentGOWidth = cubeSize.x * currentGO.transform.localScale.x;
        prefabWidth = currentGOWidth;
        cubeHight = cubeSize.y * currentGO.transform.localScale.y;

    }

    /// <summary>
    /// 地面下降
    /// </summary>
    public void FloorDropDown()
    {
        creatorValve = false;
        // Lowers the whole stack by four block heights over half a second and reopens input on
        // completion. GameCtrl_Cube calls it at scores 5, 9, 13 and so on.
        cubeContainers.transform.DOMoveY(cubeContainers.transform.position.y - 4 * cubeHight, 0.5f).OnComplete(() => creatorValve = true);
    }

    /// <summary>
    /// 展示一个即将掉落的方块
    /// </summary>
    public void OnDropDownClick()
    {
        if (!creatorValve)
        {
            return;
        }
        // The gate closes at once so taps during the fall are ignored; OnDropDownComplete reopens
        // it.
        creatorValve = false;
        // Reparenting from the swaying root to the container stops the block from following the
        // sway while it falls.
        currentGO.transform.parent = cubeContainers.transform;
        Vector3 hitPointLeft = Vector3.zero;
        Vector3 hitPointRight = Vector3.zero;

        // Rays start at the block's left and right edges. Each one counts only if the first
        // collider below is named topCube, but the out point is set for any collider it hits.
        var isHitLeft = Raycast(new Ray(rootObj.transform.position + new Vector3(-currentGOWidth / 2, 0, 0), Vector3.down), out hitPointLeft);
        var isHitRight = Raycast(new Ray(rootObj.transform.position + new Vector3(currentGOWidth / 2, 0, 0), Vector3.down), out hitPointRight);

        if (isHitLeft || isHitRight)
        {
            // Either edge over the top block counts as a landing. The left edge's point is
            // preferred, and only its height is used by DropDown.
            Vector3 hitPoint = isHitLeft ? hitPointLeft : hitPointRight;
            DropDown(hitPoint, false);
        }
        else
        {
            // Neither edge is over topCube, so the block falls to the higher of the two impact
            // points. On the first block (score 0) this is a normal landing; after that it is game
            // over.
            Vector3 hitPoint = hitPointLeft.y >= hitPointRight.y ? hitPointLeft : hitPointRight;
            DropDown(hitPoint, GameCtrl_Cube.Instance.MyScore == 0 ? false : true);
        }
    }

    /// <summary>
    /// 自由下落
    /// </summary>
    private void DropDown(Vector3 hitPoint, bool isGameOver)
    {
        IsGamePause = isGameOver;
        DropDownBox box = currentGO.GetComponent<DropDownBox>();
        Vector3 tar = currentGO.transform.position;
        // The block's centre stops half a block height above the impact point, so its bottom rests
        // on the surface that was hit.
        tar.y = hitPoint.y + cubeHight / 2;
        // dropDownSpeed is in units per second; DoMove turns the distance into a duration.
        box.DoMove(tar, dropDownSpeed,
                ()=>
                OnDropDownComplete(isGameOver)
            );
    }

    /// <summary>
    /// 下落完成的回调
    /// </summary>
    private void OnDropDownComplete(bool isGameOver)
    {

        creatorValve = true;
        if (!isGameOver)
        {
            // The previous top loses its name so the edge rays find only the newest block.
            if (topCube != null)
            {
                //把掉下去的设置为原来的名称
                topCube.name = "Cube";
            }
            // The first block has nothing to cut against, so it becomes the top itself. Later
            // blocks are replaced by the trimmed piece OnCollision returns. MyScore is read here
            // before UpScore raises it.
            topCube = GameCtrl_Cube.Instance.MyScore == 0 ? currentGO : OnCollision(currentGO.transform.position, topCube.transform.position, topCube.transform.localScale);
            topCube.name = "topCube";//把最接近的方块设置为topCube
            GameCtrl_Cube.Instance.UpScore();
            // The next carried block is cloned from the trimmed top, so it starts with the
            // narrowed scale.
            currentGO = CreateNextGO(topCube);
        }
        else
        {
            creatorValve = false;
            // Physics is turned on for the missed block so it tumbles, and the root's sway tween
            // is stopped.
            currentGO.GetComponent<Rigidbody>().isKinematic = false;
            rootObj.transform.DOKill();
            GameCtrl_Cube.Instance.GameOver();
        }

    }

    /// <summary>
    /// 发生碰撞造成分裂
    ///距离轴近的切割出留下的
    /// 距离轴远的切割出掉下的
    /// </summary>
    private GameObject OnCollision(Vector3 topPos, Vector3 bottomPos, Vector3 topScale)
    {
        // isLeft means the new block overhangs to the left of the one below. For example, with
        // width 1, top x 0.3 and bottom x 0: the kept piece spans -0.2 to 0.5 (width 0.7, centre
        // 0.15) and the offcut spans 0.5 to 0.8. If the x values are exactly equal, the offcut has
        // zero width.
        bool isLeft = topPos.x < bottomPos.x ? true : false;
        Vector3 centerDistance = new Vector3(currentGOWidth / 2, 0, 0);
        Quaternion rotate = currentGO.transform.rotation;
        // The landed block is destroyed and replaced by two prefab copies that keep its rotation.
        Destroy(currentGO);
        Vector3 point1_A = isLeft ? bottomPos - centerDistance : topPos - centerDistance;
        Vector3 point1_B = isLeft ? topPos + centerDistance : bottomPos + centerDistance;
        point1_A.y = isLeft ? topPos.y : point1_A.y;
        point1_B.y = isLeft ? point1_B.y : topPos.y;
        // The kept piece runs from the lower block's edge on the overhang side to the new block's
        // opposite edge, at the new block's height.
        GameObject currentCreateBox = CreateCollisionCube(point1_A, point1_B, currentGOWidth,rotate,topScale);

        // The offcut runs from the new block's outer edge to the lower block's edge on that side.
        Vector3 pointA_A = isLeft ? topPos - centerDistance : bottomPos + centerDistance;
        Vector3 pointA_B = isLeft ? bottomPos - centerDistance : topPos + centerDistance;
        pointA_A.y = isLeft ? pointA_A.y : topPos.y;
        pointA_B.y = isLeft ? topPos.y : pointA_B.y;
        GameObject currentCreateBox1 = CreateCollisionCube(pointA_A, pointA_B, currentGOWidth, rotate, topScale);
        Rigidbody rigidbody = currentCreateBox1.GetComponent<Rigidbody>();
        // Only the offcut gets physics. It receives a small push and is removed after two seconds.
        rigidbody.isKinematic = false;
        rigidbody.AddForce(Vector3.left);
        Destroy(currentCreateBox1, 2f);
        
        // The kept width becomes the carried width for the next drop.
        currentGOWidth = Vector3.Distance(point1_A, point1_B);
        return currentCreateBox;
    }

    /// <summary>
    /// 发生碰撞造成分裂
    /// </summary>
    private GameObject OnCollision(GameObject topObj, GameObject bottomObj)
    {
        Debug.Log("碰撞了");

        bool isLeft = topObj.transform.position.x < bottomObj.transform.position.x ? true : false;

        Vector3 centerDistance = new Vector3(currentGOWidth / 2, 0, 0);
        //左
        if (isLeft)
        {
            Vector3 pointA = bottomObj.transform.position - centerDistance;
            pointA.y = topObj.transform.position.y;
            Vector3 pointB = topObj.transform.position + centerDistance;
            GameObject currentCreateBox = CreateCollisionCube(pointA, pointB,currentGOWidth,Quaternion.identity,topObj.transform.localScale);
            Destroy(topObj);
            currentGOWidth = Vector3.Distance(pointA, pointB);
            return currentCreateBox;
        }
        else
        {
            Vector3 pointA = topObj.transform.position - centerDistance;
            Vector3 pointB = bottomObj.transform.position + centerDistance;
            pointB.y = topObj.transform.position.y;
            GameObject currentCreateBox = CreateCollisionCube(pointA, pointB, currentGOWidth,Quaternion.identity,topObj.transform.localScale);
            currentGOWidth = Vector3.Distance(pointA, pointB);
            Destroy(topObj);
            return currentCreateBox;
        }
    }

    /// <summary>
    /// 创建叠起来的块 依据A,B两点创建
    /// </summary>
    private GameObject CreateCollisionCube(Vector3 pointA, Vector3 pointB, float parentX , Quaternion rotate , Vector3 topScale)
    {
        GameObject currentGameObject = Instantiate(CubePrefab);
        currentGameObject.transform.SetParent(cubeContainers.transform);
        currentGameObject.transform.position = (pointA + pointB) / 2;
        currentGameObject.transform.rotation = rotate;
        // X scale is the span divided by parentX, times the old x scale. A 0.7 span cut from a
        // width-1 block at scale 0.2 gives 0.14.
        currentGameObject.transform.localScale = new Vector3(Vector3.Distance(pointA, pointB) / parentX *topScale.x , topScale.y , topScale.z);
        return currentGameObject;
    }

    /// <summary>
    /// 创建下一个游戏节点
    /// </summary>
    private GameObject CreateNextGO(GameObject go)
    {
        // The copy is created under the moving root so it follows the sway, then snapped to the
        // root's position and rotation.
        GameObject cube = Instantiate(go, rootObj.transform, false);
        cube.name = "currentGO";
        cube.transform.rotation = rootObj.transform.rotation;
        cube.transform.position = rootObj.transform.position;
        return cube;
    }

    /// <summary>
    /// 射线投射 顶上的方块
    /// </summary>
    private bool Raycast(Ray ray, out Vector3 point)
    {
        RaycastHit hitInfo;

        if (Physics.Raycast(ray, out hitInfo))
        {
            point = hitInfo.point;//射线碰撞到的地方
            // Only a collider named topCube counts as a hit; the point of any other collider is
            // still returned.
            return hitInfo.collider.name == "topCube" ? true : false;
        }

        point = Vector3.zero;
        return false;
    }

    /// <summary>
    /// 移动
    /// </summary>
    private void LocalMove()
    {
        // Each start resets the root to one end and moves it linearly to the other and back,
        // looping forever. Each leg lasts 10 / moveSpeed seconds, so 5 s at speed 2.
        rootObj.transform.localPosition = originPos;
        rootObj.transform.DOLocalMove(targetPos, 10 / moveSpeed).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    private void Update()
    {
        // The Space key goes through the same creatorValve gate as touch input.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            OnDropDownClick();
        }
    }
}
