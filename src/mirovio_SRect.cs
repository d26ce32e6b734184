/*
 * Makes a horizontal ScrollRect snap page by page. listPageValue holds the normalized position of
 * each page stop, and nowindex is the current page. Update eases the content toward m_targetPos
 * whenever no drag is in progress. With AutoInit, every existing child of root counts as a page.
 * Otherwise AddImages builds pages from PagePrefab, ten items per page. Drag end, the arrow
 * buttons and OnDisable each set nowindex and m_targetPos, and they keep pagingsPanel and the
 * arrows in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class mirovio_SRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [Header("是否自动初始化,非动态添加则自动初始化")]
    public bool AutoInit;

    /// <summary>
    /// Scales Time.deltaTime into the Lerp factor in Update, so a higher value gives faster
    /// snapping.
    /// </summary>
    public float Smooting = 5f;

    /// <summary>
    /// Added in the drag direction before the nearest stop is chosen, so a short drag can still
    /// reach the next page.
    /// </summary>
    public float sensitivity = 0.15f;

    /// <summary>
    /// Number of pages: the child count of root with AutoInit, or the pages built by AddImages.
    /// </summary>
    private int itemCount = 0;

    //每页数量
    private int pageItemCount = 1;

    public GameObject PagePrefab;

    [SerializeField]
    UI_PagingsPanel pagingsPanel;

    [SerializeField]
    Transform root;

    [SerializeField]
    Button btn_Last;

    [SerializeField]
    Button btn_Next;

    [SerializeField]
    Button btn_Close;

    ScrollRect sRect;

    bool isDrag = false;

    /// <summary>
    /// Always starts at a single stop of 0. ListPageValueInit appends to it, so it must be reset to
    /// [0] first, which ClearAllIcons does.
    /// </summary>
    List<float> listPageValue = new List<float>() { 0f };

    float m_targetPos;

    int nowindex = 0;

    float beginDragPos;

    float endDragPos;

    public Action<bool> OnPageChanged;

    List<GameObject> tempPages;

    Dictionary<string, UI_ModelIcon> myIcons;

    private void Awake()
    {
        sRect = GetComponent<ScrollRect>();
        // myIcons and tempPages are created only in the dynamic branch, so AddImages and
        // ClearAllIcons work only when AutoInit is false.
        if (AutoInit)
        {
            itemCount = root.childCount;
            ListPageValueInit();
        }
        else
        {
            myIcons = new Dictionary<string, UI_ModelIcon>();
            tempPages = new List<GameObject>();
            pageItemCount = PagePrefab.transform.childCount;
        }

        // The arrows are wired only when both are assigned.
        if (btn_Last != null && btn_Next != null)
        {
            btn_Last.onClick.AddListener(BtnLeftGo);
            btn_Next.onClick.AddListener(BtnRightGo);
        }
        if(btn_Close != null)
        {
            btn_Close.onClick.AddListener(() => { this.gameObject.SetActive(false); });
        }
    }

    private void OnDisable()
    {
        // Returns to the first page at once, so reopening starts on page 0 instead of easing back
        // from the old position, with the buttons set as on page 0.
        m_targetPos = listPageValue[0];
        nowindex = 0;
        sRect.horizontalNormalizedPosition = m_targetPos;
        if (pagingsPanel != null)
        {
            pagingsPanel.ResetPaging(itemCount);
            pagingsPanel.SetIndex(0);
        }
        if (btn_Last != null && btn_Next != null)
        {
            btn_Last.gameObject.SetActive(false);
            // With a single page, the Next arrow is hidden.
            btn_Next.gameObject.SetActive(!(itemCount - 1 == 0));
        }
    }

    /// <summary>
    /// 添加多个图片
    /// </summary>
    public void AddImages(object[] infos)
    {
        if (AutoInit)
        {
            Debug.Log("滑块设置错误!");
            return;
        }
        // Example: 23 infos give ceil(2.3) = 3 pages holding 10, 10 and 3 items. No infos gives 0
        // pages.
        itemCount = (int)Math.Ceiling(infos.Length / 10f);
        if (pagingsPanel != null)
        {
            pagingsPanel.ResetPaging(itemCount);
        }
        // Old pages are destroyed and the stops are reset before new pages are built. Destroy is
        // deferred to the end of the frame.
        ClearAllIcons();
        for (int i = 0; i < itemCount; i++)
        {
            List<object> temp = new List<object>();
            for (int j = 0; j < 10; j++)
            {
                // Page i takes items i*10 to i*10+9. The last page stops early at the end of
                // infos.
                int index = i * 10 + j;
                if (index >= infos.Length)
                {
                    break;
                }
                temp.Add(infos[index]);
            }
            // The prefab must carry UI_IconPage, because its items are filled right away.
            GameObject tempPage = UnityEngine.Object.Instantiate(PagePrefab, root);
            tempPages.Add(tempPage);
            tempPage.GetComponent<UI_IconPage>().AddItems(temp.ToArray());
        }
        // The stops are rebuilt after the new page count is known.
        ListPageValueInit();
    }

    /// <summary>
    /// 清除所有模型Icon信息
    /// </summary>
    public void ClearAllIcons()
    {
        for (int i = 0; i < tempPages.Count; i++)
        {
            Destroy(tempPages[i]);
        }
        tempPages.Clear();
        myIcons.Clear();
        listPageValue.Clear();
        listPageValue.Add(0);
    }

    public void ListPageValueInit()
    {
        //拿到当前容器下Item总数， 先减一
        if (root != null && itemCount - 1 != 0)
        {
            // i is a float, so the division is fractional. Example: 4 pages give stops 0, 1/3, 2/3
            // and 1. With one page, this block is skipped and only stop 0 remains.
            for (float i = 1; i <= itemCount - 1; i++)
            {
                //根据总个数分割数值（滑动条取值为0到1的float类型值）
                listPageValue.Add(i / (itemCount - 1));
            }
            // Resets to page 0 only when the block runs.
            m_targetPos = listPageValue[0];
            nowindex = 0;
            if (pagingsPanel != null)
            {
                pagingsPanel.ResetPaging(itemCount);
                pagingsPanel.SetIndex(0);
            }
        }
    }

    void Update()
    {
        if (!isDrag)
        {
            //设置滑动条插值 根据总个数，容器总长度等比例插值
            sRect.horizontalNormalizedPosition = Mathf.Lerp(sRect.horizontalNormalizedPosition, m_targetPos, Time.deltaTime * Smooting);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
        // Recorded so that OnEndDrag can tell the drag direction.
        beginDragPos = sRect.horizontalNormalizedPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
        endDragPos = sRect.horizontalNormalizedPosition;
        // No movement keeps the current page and target.
        if(endDragPos == beginDragPos)
        {
            return;
        }
        // Example: with stops 0, 0.5 and 1, a drag from 0 to 0.2 becomes 0.35. That is 0.15 from
        // stop 0.5 and 0.35 from stop 0, so page 1 is chosen. Without the bias, page 0 would be
        // chosen.
        endDragPos = endDragPos > beginDragPos ? endDragPos + sensitivity : endDragPos - sensitivity;
        int index = 0;
        float offset = Mathf.Abs(listPageValue[index] - endDragPos);
        for (int i = 1; i < listPageValue.Count; i++)
        {
            float temp = Mathf.Abs(endDragPos - listPageValue[i]);
            // The comparison is strict, so on a tie the lower page is kept.
            if (temp < offset)
            {
                index = i;
                offset = temp;
            }
        }
        // Fires once with true for a drag toward higher positions, even if the drag skips several
        // pages.
        if(nowindex != index && OnPageChanged!=null)
        {
            OnPageChanged(endDragPos > beginDragPos);
        }
        if (pagingsPanel != null)
        {
            pagingsPanel.SetIndex(index);
        }
        // Update then eases the content onto the chosen stop.
        m_targetPos = listPageValue[index];
        nowindex = index;
    }

    public void BtnLeftGo()
    {
        ChangeIndex(false);
    }

    public void BtnRightGo()
    {
        ChangeIndex(true);
    }

    /// <summary>
    /// 索引修改
    /// </summary>
    /// <param name="isNext"></param>
    private void ChangeIndex(bool isNext)
    {
        // Clamped to the page range, or to 0 with no pages. The result indexes listPageValue, which
        // holds itemCount stops once itemCount is at least 2, and one stop before that.
        nowindex = Mathf.Clamp(nowindex + (isNext ? 1 : -1), 0, Mathf.Max(itemCount - 1, 0));                               //X 索引
        // The new index always stays within listPageValue, so this lookup cannot go out of range.
        m_targetPos = this.listPageValue[nowindex];                                      //X 展示
        if (pagingsPanel != null)
        {
            pagingsPanel.SetIndex(nowindex);
        }

        if(btn_Last != null && btn_Next != null)
        {
            // Each arrow is hidden at its own end. With 3 pages, index 2 hides Next and index 0
            // hides Last.
            btn_Last.gameObject.SetActive(!(nowindex == 0));
            btn_Next.gameObject.SetActive(!(nowindex == (itemCount) - 1));                         //活动 按钮显示
        }
    }
}
