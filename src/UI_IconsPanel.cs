/*
 * Splits an array of model infos into pages, creates one page object per chunk and keeps a
 * horizontal ScrollRect snapped to evenly spaced normalized positions, one per page. Page size is
 * the child count of the page prefab, read in Awake. Icons register themselves by name through
 * AddIconButton, and clicks and download-state calls are then routed by model id through that
 * dictionary. Update eases the scroll position toward the current target whenever no drag is in
 * progress. OnEndDrag chooses the nearest page position as the new target and reports its index to
 * the paging indicator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_IconsPanel : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Assigned in Awake; UI_ModelIcon reaches this panel through it.
    /// </summary>
    public static UI_IconsPanel Instance;

    #region Private Members

    /// <summary>
    /// Scales Time.deltaTime into the per-frame lerp factor in Update.
    /// </summary>
    private float smooting = 5f;

    private float highSpeed = 100f;
    /// <summary>
    /// Overwritten in Awake by the page prefab's child count; 1 is only the value before Awake.
    /// </summary>
    private int pageItemCount = 1;
    /// <summary>
    /// Holds the number of pages, not the number of items, as computed in AddImages.
    /// </summary>
    private int itemCount;


    private ScrollRect sRect;

    private bool isDrag;

    /// <summary>
    /// Normalized horizontal positions, one per page, always beginning with 0 for the first page.
    /// </summary>
    private List<float> listPageValue = new List<float>() { 0 };

    /// <summary>
    /// Position that Update eases toward; set by ListPageValueInit and OnEndDrag.
    /// </summary>
    private float m_targetPos;
    private float nowindex;
    private float beginDragPos;
    private float endDragPos;

    private float sensitivity = 0.35f;//拖拽灵敏度

    private int onePageCount = 10;
    private int modelCount;
    #endregion
    [SerializeField]
    private Transform root;

    [SerializeField]
    private GameObject pagePrefab;

    [SerializeField]
    private UI_PagingsPanel pagingsPanel;

    /// <summary>
    /// Keyed by the icon GameObject's name, which UI_ModelIcon.Active sets to the model id.
    /// </summary>
    private Dictionary<string, UI_ModelIcon> myIcons;
    private List<GameObject> tempPages;

    void Awake()
    {
        Instance = this;
        sRect = GetComponent<ScrollRect>();

        myIcons = new Dictionary<string, UI_ModelIcon>();
        tempPages = new List<GameObject>();
        pageItemCount = pagePrefab.transform.childCount;
    }

    void Start()
    {

    }

    public void AddImages(ARModelInfo_server[] infos)
    {
        // Example: 23 infos with 10 slots per page give Ceiling(2.3) = 3 pages; zero infos give 0,
        // which ResetPaging still shows as one dot.
        itemCount = (int)System.Math.Ceiling(infos.Length / (float)pageItemCount);

        pagingsPanel.ResetPaging(itemCount);
        // Runs before the empty check so that an empty array still removes the old pages.
        ClearAllIcons();
        if (infos.Length == 0)
        {
            return;
        }
        for (int pageIndex = 0; pageIndex < itemCount; pageIndex++)
        {
            List<ARModelInfo_server> tempinfo = new List<ARModelInfo_server>();
            for (int x = 0; x < pageItemCount; x++)
            {
                // Example with 23 infos and 10 per page: page 2 takes indexes 20 to 22, and its
                // other slots are skipped, so the last page can be partly filled.
                int index = pageIndex * pageItemCount + x;
                if (index < infos.Length)
                {
                    tempinfo.Add(infos[index]);
                }
            }
            GameObject go = GameObject.Instantiate(pagePrefab, root);
            tempPages.Add(go);
            // Icons that become active register back with this panel through AddIconButton.
            go.GetComponent<UI_IconPage>().AddItems(tempinfo.ToArray());
        }

        // Appends the positions for pages after the first to the leading 0 left by ClearAllIcons.
        ListPageValueInit();

    }

    public void ClearAllIcons()
    {
        for (int i = 0; i < tempPages.Count; i++)
        {
            Destroy(tempPages[i]);
        }
        tempPages.Clear();
        myIcons.Clear();
        // Resets to the single position 0, so a one-page list snaps to the start.
        listPageValue.Clear();
        listPageValue.Add(0);
    }

    /// <summary>
    /// A second icon with the same name replaces the first, so the latest registration wins.
    /// </summary>
    public void AddIconButton(UI_ModelIcon mi)
    {
        if (!myIcons.ContainsKey(mi.name))
        {
            myIcons.Add(mi.name, mi);
        }
        else
        {
            myIcons[mi.name] = mi;
        }
    }

    public void ModelIconClick(string mId)
    {
        // Ids that no icon has registered are ignored, here and in the three download-state
        // methods.
        if (!myIcons.ContainsKey(mId))
        {
            return;
        }
        GameCtrl_ARMain.Instance.OnModelIconClick(mId);
    }

    public void IsDownloaded(string mId)
    {
        if (!myIcons.ContainsKey(mId))
        {
            return;
        }
        myIcons[mId].IsDownloaded();
    }

    public void DownloadFailed(string mId)
    {
        if (!myIcons.ContainsKey(mId))
        {
            return;
        }
        myIcons[mId].DownloadFailed();
    }

    public void StartDownload(string mId)
    {
        if (!myIcons.ContainsKey(mId))
        { return; }
        myIcons[mId].StartDownload();
    }

    private void ListPageValueInit()
    {
        // With exactly one page, itemCount - 1 is 0 and the division below is skipped, leaving
        // only position 0.
        if (root != null && itemCount - 1 != 0)
        {
            for (float i = 1; i <= (itemCount - 1); i++)
            {
                // Example: 3 pages give 0, 0.5 and 1.
                listPageValue.Add(i / (itemCount - 1));
            }
            m_targetPos = listPageValue[0];
            nowindex = 0;
            pagingsPanel.SetIndex(0);
        }
    }

    void Update()
    {
        if (!isDrag)
        {
            // Each frame closes deltaTime * 5 of the remaining gap, so the scroll slows as it
            // nears the target.
            sRect.horizontalNormalizedPosition = Mathf.Lerp(sRect.horizontalNormalizedPosition, m_targetPos, Time.deltaTime * smooting);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
        // Kept so that OnEndDrag can tell which way the user dragged.
        beginDragPos = sRect.horizontalNormalizedPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
        endDragPos = sRect.horizontalNormalizedPosition;

        // Pushes the release point toward the drag direction. With pages at 0, 0.5 and 1, a drag
        // from 0 to 0.2 becomes 0.55 and lands on page 1. An unchanged position counts as a
        // backward drag.
        endDragPos = endDragPos > beginDragPos ? endDragPos + sensitivity : endDragPos - sensitivity;

        int tempIndex = 0;
        float dis1 = Mathf.Abs(listPageValue[tempIndex] - endDragPos);
        // The strict comparison keeps the earlier page when two positions are equally near.
        for (int i = 1; i < listPageValue.Count; i++)
        {
            float dis2 = Mathf.Abs(endDragPos - listPageValue[i]);
            if (dis2 < dis1)
            {
                tempIndex = i;
                dis1 = dis2;
            }
        }
        m_targetPos = listPageValue[tempIndex];
        nowindex = tempIndex;
        pagingsPanel.SetIndex(tempIndex);
    }

}
