/*
 * Drives a one-based page navigator with first, previous, next and last buttons, a "current/max"
 * label and a popup for picking a page directly. Setup stores the current page and page count and
 * updates the buttons. Every selection path, including the popup, ends in OnSelect, which reports
 * a changed page through onSelect and closes the popup.
 */
using UnityEngine;
using Commons;

public class Pager : MonoBehaviour
{
    public delegate void OnSelectCallback(int page);

    [SerializeField] LongTap prevTermBtn;
    [SerializeField] LongTap prevBtn;
    [SerializeField] LongTap nextBtn;
    [SerializeField] LongTap nextTermBtn;

    [SerializeField] UILabel countLabel;
    [SerializeField] GameObject popupMask;
    [SerializeField] PagerPopup pagerPopup;

    int pageCurrent;
    int pageMax;

    public OnSelectCallback onSelect;

    public int Current
    {
        get
        {
            return pageCurrent;
        }
    }

    void Awake()
    {
        pagerPopup.onSelect = new PagerPopup.OnSelectCallback(OnSelect);
    }

    public void Setup(int pageNum, int pageMax)
    {
        this.pageCurrent = pageNum;
        this.pageMax = pageMax;

        // With fewer than two pages the whole pager is hidden.
        if (pageMax < 2)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            pagerPopup.Setup(pageNum, pageMax);

            // Example: on page 1 of 3 the previous buttons hide and the next buttons show; on page
            // 3 of 3 the next buttons hide.
            bool existPrev = (0 < pageNum - 1);
            bool existNext = (pageNum + 1 <= pageMax);
            prevTermBtn.gameObject.SetActive(existPrev);
            prevBtn.gameObject.SetActive(existPrev);
            nextBtn.gameObject.SetActive(existNext);
            nextTermBtn.gameObject.SetActive(existNext);

            countLabel.text = string.Format("{0}/{1}", pageNum, pageMax);
        }
    }

    public void OnTapPrev()
    {
        int page = pageCurrent - 1;
        if (0 < page)
        {
            OnSelect(page);
        }
    }
    public void OnTapPrevTerm()
    {
        OnSelect(1);
    }

    public void OnTapNext()
    {
        int page = pageCurrent + 1;
        if (page <= pageMax)
        {
            OnSelect(page);
        }
    }
    public void OnTapNextTerm()
    {
        OnSelect(pageMax);
    }
    public void OnTapCenter()
    {
        popupMask.SetActive(true);
        pagerPopup.Show(pageCurrent, pageMax);
    }

    public void OnTapMask()
    {
        popupMask.SetActive(false);
        pagerPopup.Hide();
    }

    void OnSelect(int page)
    {
        // Selecting the current page reports nothing, and pageCurrent itself is not changed here;
        // it only changes through Setup.
        if (page != pageCurrent)
        {
            if (onSelect != null)
            {
                onSelect(page);
            }
        }

        popupMask.SetActive(false);
        pagerPopup.Hide();
    }
}
