/*
 * Builds a row of model-type buttons from a prefab, keyed by type code. Clicking one notifies
 * GameCtrl_ARMain and then highlights only that button. The collection button raises
 * CollectListClickEvent and unhighlights every type button.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_ModelTypeBanner : MonoBehaviour
{
    [SerializeField]
    private Transform UIRoot;
    [SerializeField]
    private GameObject buttonPrefab;
    [SerializeField]
    private Button btn_Collection;
    private Dictionary<string, UI_BannerButton> myChilds = new Dictionary<string, UI_BannerButton>();

    public Action CollectListClickEvent { get; set; }
    void Start()
    {
        btn_Collection.onClick.AddListener(CollectionClick);
    }
    public void AddButton(string btnName, string btnCode)
    {
        GameObject go = GameObject.Instantiate(buttonPrefab, UIRoot);
        UI_BannerButton ubb = go.GetComponent<UI_BannerButton>();
        // The button calls back into btnClickEvent with its code. A duplicate code still creates
        // the button, but it is not tracked, so it is never highlighted or cleared.
        ubb.SetInfo(btnName, btnCode, btnClickEvent);
        if (!myChilds.ContainsKey(btnCode))
        { myChilds.Add(btnCode, ubb); }
        else
        { Debug.LogError("An element with the same key already exists in the dictionary!"); }
    }

    public void btnClickEvent(string btnCode)
    {
        // The controller is notified before any highlight changes.
        GameCtrl_ARMain.Instance.OnModelTypeClick(btnCode);
        foreach (var item in myChilds)
        {
            if (item.Key == btnCode)
            {
                item.Value.Active();
            }
            else
            {
                item.Value.UnActive();
            }
        }
    }

    private void CollectionClick()
    {
        if (CollectListClickEvent != null)
        {
            CollectListClickEvent();
        }
        foreach (var item in myChilds)
        {
            item.Value.UnActive();
        }
    }
}
