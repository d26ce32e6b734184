/*
 * Shows page-indicator dots. ResetPaging grows or shrinks the dot list to match a page count and
 * then reapplies the current index. SetIndex colors and scales the dot at that index as active and
 * every other dot as inactive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_PagingsPanel : MonoBehaviour
{
    public Color ActiveColor;
    public Color unActiveColor;
    public Vector3 ActiveSize = Vector3.one;
    public Vector3 unActiveSize = Vector3.one;

    [SerializeField]
    private GameObject pagingPrefab;

    private List<Image> myPagings = new List<Image>();

    private int currentIndex;
    void Start()
    {

    }
    public void ResetPaging(int count)
    {
        // A page count of zero still shows one dot.
        if (count == 0)
        {
            count = 1;
        }
        if (count > myPagings.Count)
        {
            int needCount = count - myPagings.Count;
            for (int i = 0; i < needCount; i++)
            {
                GameObject go = GameObject.Instantiate(pagingPrefab, this.transform);
                myPagings.Add(go.GetComponent<Image>());
            }
        }
        else
        {
            int needRemove = myPagings.Count - count;
            for (int i = 0; i < needRemove; i++)
            {
                // Removes dots from the front of the list.
                GameObject tempGo = myPagings[0].gameObject;
                myPagings.RemoveAt(0);
                Destroy(tempGo);
            }
        }
        // If the stored index is no longer below the new count, no dot matches it and all dots
        // show as inactive.
        SetIndex(currentIndex);
    }

    public void ChangeIndex(bool isNext)
    {
        if (isNext)
        {
            // Keeps the index between 0 and the dot count minus 1; a step past either end is
            // ignored.
            if (currentIndex + 1 >= myPagings.Count)
            {
                return;
            }
            currentIndex++;
        }
        else
        {
            if (currentIndex - 1 < 0)
            {
                return;
            }
            currentIndex--;
        }
        SetIndex(currentIndex);
    }

    public void SetIndex(int index)
    {
        // Stored without a range check; an index outside the list leaves every dot inactive.
        currentIndex = index;
        for (int i = 0; i < myPagings.Count; i++)
        {
            if (i == index)
            {
                myPagings[i].color = ActiveColor;
                myPagings[i].rectTransform.localScale = ActiveSize;
            }
            else
            {
                myPagings[i].color = unActiveColor;
                myPagings[i].rectTransform.localScale = unActiveSize;
            }
        }
    }
}
