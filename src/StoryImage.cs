/*
 * Image counterpart of StoryChar for a UITexture on the story stage. Init fetches the widget and
 * tweens from this object, loads the texture and sizes the widget to it; HandleCommand then routes
 * show, hide and move. Unlike StoryChar, show and hide always run the alpha tween and set
 * isProgress, and a zero time keeps the tween's current duration instead of acting at once.
 */
using UnityEngine;

public class StoryImage : MonoBehaviour
{
    [SerializeField]
    UITexture uiTexture;
    UIWidget uiWidget;

    // 透明度制御に使用します.
    TweenAlpha tweenAlpha;

    // ずらし表現に使用します.
    TweenPosition tweenPosition;

    // 進捗管理
    private bool isProgress;

    // コマンド制御関係
    private bool posInitialized = false;

    public void Init(AssetBundleLoader loader, StoryData.Image data, int index)
    {
        this.uiWidget = this.GetComponent<UIWidget>();
        this.tweenAlpha = this.GetComponent<TweenAlpha>();
        // Components are fetched here, so commands must come after Init.
        this.tweenPosition = this.GetComponent<TweenPosition>();

        // The loaded object must be a Texture2D; any other result becomes null and reading its
        // width throws.
        Texture2D texture = loader.LoadObject(data.assetName, data.objName) as Texture2D;
        this.uiTexture.mainTexture = texture;
        this.uiTexture.width = texture.width;
        this.uiTexture.height = texture.height;
        // Draw order follows the load index until a show command sets a depth arg.
        this.uiTexture.depth = index;
    }

    public bool HandleCommand(string name, StoryData.Command cmd)
    {
        switch (name) {
            case "show":
                this.Show(cmd);
                return true;
            case "hide":
                this.Hide(cmd);
                return true;
            case "move":
                this.Move(cmd);
                return true;
        }
        return false;
    }

    private void Show(StoryData.Command cmd)
    {
        // 座標を設定
        if (!this.posInitialized) {
            transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);
            this.posInitialized = true;
        }
        else if (cmd.pos.x != 0 || cmd.pos.y != 0) {
            transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);
        }

        if (cmd.scale != 0)
            this.transform.localScale = new Vector3(cmd.scale, cmd.scale, 1.0f);

        if (cmd.args.ContainsKey("depth"))
            this.uiTexture.depth = int.Parse(cmd.args["depth"]);

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        // A zero time leaves the last duration in place, so the fade still runs and OnFinishedShow
        // still clears isProgress.
        if (cmd.time != 0)
            tweenAlpha.duration = cmd.time;
        this.isProgress = true;
        EventDelegate.Add(tweenAlpha.onFinished, this.OnFinishedShow, true);
        // Plays from the tween's own from value, not from the current alpha.
        tweenAlpha.PlayForward();
    }

    public void OnFinishedShow()
    {
        this.isProgress = false;
    }

    private void Hide(StoryData.Command cmd)
    {
        if (cmd.time != 0)
            tweenAlpha.duration = cmd.time;

        this.isProgress = true;
        // As in Show, the callback is one-shot, so each hide registers it again.
        EventDelegate.Add(tweenAlpha.onFinished, this.OnFinishedHide, true);
        tweenAlpha.PlayReverse();
    }

    public void OnFinishedHide()
    {
        gameObject.SetActive(false);
        this.isProgress = false;
    }

    private void Move(StoryData.Command cmd)
    {
        if (cmd.time == 0) {
            this.gameObject.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);
        }
        else {
            this.tweenPosition.from = this.transform.localPosition;
            this.tweenPosition.to = new Vector3(cmd.pos.x, cmd.pos.y, 0);
            this.tweenPosition.duration = cmd.time;
            this.tweenPosition.ResetToBeginning();
            this.tweenPosition.PlayForward();
        }
    }

    public bool IsProgress()
    {
        return this.isProgress;
    }

    void OnClick() { }
}
