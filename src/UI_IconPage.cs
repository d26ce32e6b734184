/*
 * Fills the UI_ModelIcon slots under one page with model info, in child order. Slots beyond the
 * supplied data are deactivated.
 */
using System;
using UnityEngine;

public class UI_IconPage : MonoBehaviour
{
    UI_ModelIcon[] imags;

    void Awake()
    {
        imags = GetComponentsInChildren<UI_ModelIcon>(true);
    }

    /// <summary>
    /// 添加多个模型icon
    /// </summary>
    public void AddItems(object[] infos)
    {
        // Each element is cast to ARModelInfo_server, so an element of any other type throws
        // InvalidCastException.
        AddItems(infos == null ? null : Array.ConvertAll(infos, info => (ARModelInfo_server)info));
    }

    /// <summary>
    /// 添加多个模型icon
    /// </summary>
    public void AddItems(ARModelInfo_server[] infos)
    {
        // Fills the slot cache if AddItems runs before Awake.
        if(imags == null)
        {
            imags = GetComponentsInChildren<UI_ModelIcon>(true);
        }
        for (int i = 0; i < imags.Length; i++)
        {
            // Example: 10 slots and 7 infos fill slots 0–6 and deactivate slots 7–9. Infos beyond
            // the slot count are ignored.
            if(i<infos.Length)
            {
                imags[i].Active(infos[i]);
            }
            else
            {
                imags[i].UnActive();
            }
        }
    }
}
