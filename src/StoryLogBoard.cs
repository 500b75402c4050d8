/*
 * Slide-in backlog panel. Toggle only flips is_show; Open and Close then run the slide, and
 * OnFinished, when run after a slide, either shows and lays out the log list or deactivates the
 * whole board before reporting is_show through onFinished. AddLog appends one entry built from
 * logPrefab's StoryTextBoard.
 */
using UnityEngine;

public class StoryLogBoard : MonoBehaviour {
    public TweenPosition tweenPosition;
    public GameObject logList;
    public UIScrollView scrollView;
    public UITable logTable;
    public GameObject logPrefab;

    public bool is_show;

    public delegate void OnFinishedCallback(bool show);
    public OnFinishedCallback onFinished;

    public bool Toggle()
    {
        this.is_show = !this.is_show;
        return this.is_show;
    }

    public bool isShow()
    {
        return this.is_show;
    }

    public void Open()
    {
        this.gameObject.SetActive(true);
        this.tweenPosition.PlayForward();
    }

    public void Close()
    {
        // The list is hidden before sliding out, and ActivateLog shows it again only after a
        // slide-in finishes.
        this.DeactivateLog();
        this.tweenPosition.PlayReverse();
    }

    public void OnFinished()
    {
        if (this.is_show) {
            this.ActivateLog();
        } else {
            this.gameObject.SetActive(false);
        }
        if (onFinished != null) {
            onFinished(this.is_show);
        }
    }

    public void AddLog(string name, string text, string voice, StoryData.BOXTYPE type)
    {
        GameObject obj = GameObject.Instantiate(this.logPrefab) as GameObject;
        StoryTextBoard item = obj.GetComponent<StoryTextBoard>();
        item.Log(name, text, voice, type);
        obj.transform.parent = this.logTable.transform;
        obj.transform.localScale = Vector3.one;
        obj.SetActive(true);

        // Layout runs only while the board is active; an inactive board is laid out by ActivateLog
        // on the next open.
        if (this.gameObject.activeSelf) {
            this.logTable.Reposition();
            this.scrollView.ResetPosition();
        }
    }

    private void ActivateLog()
    {
        this.logList.SetActive(true);
        this.logTable.Reposition();
        this.scrollView.ResetPosition();
    }

    private void DeactivateLog()
    {
        this.logList.SetActive(false);
    }
}
