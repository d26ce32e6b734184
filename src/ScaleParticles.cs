/*
 * Scales a particle effect uniformly by _scaleSize. Awake records each child particle system's
 * start size and its renderer's length and velocity scales. Start multiplies those values, and the
 * object's own scale, by _scaleSize. Both passes walk the same child list in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 设置粒子大小类
/// </summary>
public class ScaleParticles : MonoBehaviour
{
    [SerializeField]
    private float _scaleSize = 1f; //粒子系统大小
    /// <summary>
    /// A flat list with one entry per system, or three when the system has a
    /// ParticleSystemRenderer: startSize, then lengthScale, then velocityScale.
    /// </summary>
    private List<float> initialSizes = new List<float>(); //粒子系统中心大小
    void Awake()
    {
        ParticleSystem[] systems = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem system in systems)
        {
            initialSizes.Add(system.startSize);
            var meshRenderer = system.GetComponent<ParticleSystemRenderer>();
            if(meshRenderer)
            {
                this.initialSizes.Add(meshRenderer.lengthScale);
                this.initialSizes.Add(meshRenderer.velocityScale);
            }
        }
    }
	// Use this for initialization
	void Start ()
    {
        this.gameObject.transform.localScale = new Vector3(this._scaleSize, this._scaleSize, this._scaleSize);
        // index walks initialSizes in the order Awake filled it, so the child systems and
        // renderers must not change between Awake and Start. Example: with _scaleSize 2 and one
        // system of start size 0.5, lengthScale 1 and velocityScale 0, the new values are 1, 2 and
        // 0.
        int index = 0;
        ParticleSystem[] systems = this.gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (var system in systems)
        {
            // Each size is multiplied by the configured scale.
            system.startSize = this.initialSizes[index++] * this._scaleSize;
            var meshRenderer = system.GetComponent<ParticleSystemRenderer>();
            if (meshRenderer)
            {
                meshRenderer.lengthScale = this.initialSizes[index++] * this._scaleSize;
                meshRenderer.velocityScale = this.initialSizes[index++] * this._scaleSize;
            }
        }
    }
}
