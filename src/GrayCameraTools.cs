/*
 * Turns the camera image gray in post-processing, using a material built from a shader loaded from
 * Resources and driven by GrayFactor between 0 and 1. ToGray starts a timed ramp that Update
 * advances each frame, and ExitGrayModel snaps straight back to color. OnRenderImage hands the
 * current factor to the shader on every rendered frame.
 */
using UnityEngine;

/// <summary>
/// 相机黑白滤镜类
/// </summary>
public class GrayCameraTools : MonoBehaviour {

    Material material; //当前后处理材质
    public Shader shader;
    [Range(0, 1)]
    public float GrayFactor = 0;//灰度因子
    bool toGray=false;//开始灰化标记
    float _changetime = 1f;
    // Use this for initialization
    void Start () {
        // The shader assigned in the inspector is replaced here by the Resources asset.
        shader = Resources.Load<Shader> ("GrayShader");//shader对象实例化
        material = new Material (shader);//改材质中存储着该shader
    }

    /// <summary>
    /// 开始渐变
    /// </summary>
    private void Update()
    {
        if(toGray)
        {
            // Each step is sized so the ramp spans changeTime seconds from 0. With changeTime 2 at
            // 60 frames per second, each frame adds about 0.0083 and GrayFactor reaches 1 after
            // about 2 seconds. The ramp continues from the current value rather than restarting at
            // 0.
            GrayFactor += Time.deltaTime / _changetime;
            if(GrayFactor>=1)
            {
                GrayFactor = 1;
                toGray = false;
            }
        }
    }
    /// <summary>
    /// 启用灰色过渡
    /// </summary>
    /// <param name="changeTime">过渡时间 单位/秒</param>
    public void ToGray(float changeTime)
    {
        // A zero time jumps to full gray at once, so Update never divides by zero.
        if(changeTime==0)
        {
            GrayFactor = 1;
            toGray = false;
        }
        else
        {
            _changetime = changeTime;
            toGray = true;
        }
    }
    /// <summary>
    /// 退出灰色
    /// </summary>
    public void ExitGrayModel()
    {
        GrayFactor = 0;
        toGray = false;
    }

    private void OnRenderImage (RenderTexture src, RenderTexture dest) {//该方法会完整后处理绘制流程

        if (material != null) {
            material.SetFloat ("_GrayFactor", GrayFactor);//shader中需要前端传过来的参数
            Graphics.Blit (src, dest, material);//拷贝到后处理目标缓存
        } else {
            // Without a material the image is copied through unchanged.
            Graphics.Blit (src, dest);
        }
    }
}
