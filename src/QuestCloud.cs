/*
 * Moves a cloud sprite a fixed step each frame. Once it leaves a box centred on the local origin,
 * it either wraps to the opposite side at a random height or raises onHide once and stops
 * updating.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class QuestCloud : MonoBehaviour {

    public UISprite sprite;

    public List<EventDelegate> onHide = new List<EventDelegate>();
    private Vector2 move;
    private Vector2 area;
    private bool cyclic;
    private bool active = true;

    public void Init(Vector2 pos, Vector2 move, Vector2 area, bool cyclic = false) {
        this.move = move;
        // The bounds use the sprite's size at this moment, and a later SetSprite does not
        // recompute them.
        this.area = AreaFilter(area);
        this.cyclic = cyclic;

        this.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        this.gameObject.SetActive(true);
    }

    public void SetSprite(UIAtlas atlas, string spriteName) {
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;

        // 位置補正
        Vector3 currentPos = sprite.gameObject.transform.localPosition;
        // The widget is resized to the atlas sprite's own size, and the position saved just above
        // is restored afterwards so the resize does not move it.
        UISpriteData data = sprite.GetAtlasSprite();
        if (data != null) {
            UIRect rect = sprite.GetComponent<UIRect>();
            rect.SetRect(0, 0, data.width, data.height);
        }
        sprite.gameObject.transform.localPosition = currentPos;
    }

    void Start() {
        // These defaults apply only when Init left move or area at zero; a zero area becomes
        // AreaFilter of 700 by 750.
        if (move == Vector2.zero) {
            move.x = 1;
        }

        if (area == Vector2.zero) {
            area = AreaFilter(new Vector2(700f, 750f));
        }
    }

    void Update() {
        if (!active) {
            return;
        }

        // 移動
        Vector3 pos = this.transform.localPosition;
        // The step is applied per frame and is not scaled by frame time.
        pos.x += move.x;
        pos.y += move.y;
        this.transform.localPosition = pos;

        // 画面外判定
        if (area.x < Math.Abs(pos.x) || area.y < Math.Abs(pos.y)) {
            if (cyclic) {
                // A wrapped cloud restarts at the x edge opposite its direction (moving left, it
                // reappears at +area.x), with y random within half the vertical bound.
                float loopArea = area.y / 2;
                pos.x = (move.x < 0) ? area.x : area.x * -1;
                pos.y = UnityEngine.Random.Range(loopArea * -1, loopArea);
                this.transform.localPosition = pos;
            }
            else {
                EventDelegate.Execute(this.onHide);
                active = false;
            }
        }
    }

	public Vector2 AreaFilter (Vector2 area) {
		// Halves the given size and adds half the sprite's size, so 700 by 750 with a 100 by 50
		// sprite gives 400 by 400.
		area.x = ((area.x / 2) + sprite.width / 2);
		area.y = ((area.y / 2) + sprite.height / 2);
		return area;
	}
}
