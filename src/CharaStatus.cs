/*
 * Shows a character's parameter and status icons as children of an NGUI widget and flows them into
 * rows inside the widget's bounds. SetParam and SetStatus take id-to-value maps. Through set_param
 * and set_status they create, update or destroy StatusIcon children so the children match the map,
 * and they raise mReset whenever a child appears or disappears. Update then sorts the active child
 * widgets by name and places them in rows, wrapping when a row would exceed the window width.
 * Awake must run before the first layout, because the layout uses the bounds it caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class CharaStatus : MonoBehaviour
{
    /// <summary>
    /// When true, rows start at the right edge and fill leftwards; otherwise they start at the left
    /// edge and fill rightwards.
    /// </summary>
    [SerializeField] public bool flip;
    [SerializeField] private GameObject paramPrefab;
    [SerializeField] private GameObject statusPrefab;

    // キャラステータスウィンドウ
    private float width;
    private float height;
    /// <summary>
    /// left and top come from localCorners[1], right and bottom from localCorners[3]; in NGUI these
    /// are the top-left and bottom-right corners in local space.
    /// </summary>
    private float left;
    private float top;
    private float right;
    private float bottom;

    /// <summary>
    /// Keyed by parameter id (statuses below by status id); every StatusIcon held here is a child
    /// of this object, created from the matching prefab.
    /// </summary>
    private Dictionary<int, StatusIcon> parameters = new Dictionary<int, StatusIcon>();
    private Dictionary<int, StatusIcon> statuses = new Dictionary<int, StatusIcon>();
    /// <summary>
    /// Starts true so the first Update also lays out any children that already exist.
    /// </summary>
    bool mReset = true;

    /// <summary>
    /// Each colour table has five levels, with alpha rising from 0.3 to 0.7 as duration falls from
    /// 1.5 to 0.25; status_infos holds thirteen lists of four entries each.
    /// </summary>
    static List<ParamInfo> param_up;
    static List<ParamInfo> param_down;
    static List<List<StatusInfo>> status_infos;
    /// <summary>
    /// Status ids whose icon hides its number sprite.
    /// </summary>
    static List<int> ignoreNumber;
    class ParamInfo{
      public Color color;
      public float duration;
      public ParamInfo(Color _color,float _duration){
        color = _color;
        duration = _duration;
      }
    
    }
    class StatusInfo{
      public Color basecol;
      public Color color;
      public float duration;
      public StatusInfo(Color _basecol,Color _color,float _duration){
        basecol = _basecol;
        color = _color;
        duration = _duration;
      }
    }
    /// <summary>
    /// Runs once, before the class is first used, so the tables are shared by every instance.
    /// </summary>
    static CharaStatus()
    {
      param_up = new List<ParamInfo>();
      param_up.Add(new ParamInfo(new Color(1f,1f,0f,0.3f), 1.5f));
      param_up.Add(new ParamInfo(new Color(1f,0.78431374f,0f,0.4f), 1.0f));
      param_up.Add(new ParamInfo(new Color(1f,0.5882353f,0f,0.5f), 0.75f));
      param_up.Add(new ParamInfo(new Color(1f,0.39215687f,0f,0.6f), 0.5f));
      param_up.Add(new ParamInfo(new Color(1f,0f,0f,0.7f), 0.25f));

      param_down = new List<ParamInfo>();
      param_down.Add(new ParamInfo(new Color(0f,1f,1f,0.3f), 1.5f));
      param_down.Add(new ParamInfo(new Color(0f,0.78431374f,1f,0.4f), 1.0f));
      param_down.Add(new ParamInfo(new Color(0f,0.5882353f,1f,0.5f), 0.75f));
      param_down.Add(new ParamInfo(new Color(0f,0.39215687f,1f,0.6f), 0.5f));
      param_down.Add(new ParamInfo(new Color(0f,0f  ,1f,0.7f), 0.25f));

    
      status_infos = new List<List<StatusInfo>>();
      //付与できるステータス
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.3f), 1.5f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.4f), 1.0f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.5f), 0.5f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.6f), 0.25f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.3f), 1.5f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.4f), 1.0f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.5f), 0.5f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.6f), 0.25f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.3f), 1.5f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.4f), 1.0f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.5f), 0.5f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.6f), 0.25f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.3f), 1.5f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.4f), 1.0f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.5f), 0.5f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.6f), 0.25f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.3f), 1.5f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.4f), 1.0f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.5f), 0.5f),
        new StatusInfo(Color.magenta, new Color(0.5882353f,0f,0.5882353f,0.6f), 0.25f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.black, new Color(0,0,0,0.3f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.4f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.5f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.6f), 1f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.black, new Color(0,0,0,0.3f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.4f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.5f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.6f), 1f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.black, new Color(0,0,0,0.3f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.4f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.5f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.6f), 1f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.3f), 1.5f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.4f), 1.0f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.5f), 0.5f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.6f), 0.25f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.3f), 1.5f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.4f), 1.0f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.5f), 0.5f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.6f), 0.25f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.3f), 1.5f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.4f), 1.0f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.5f), 0.5f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.6f), 0.25f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.3f), 1.5f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.4f), 1.0f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.5f), 0.5f),
        new StatusInfo(Color.yellow, new Color(0.5882353f,1f,0.5882353f,0.6f), 0.25f),
      });
      status_infos.Add(new List<StatusInfo>(){
        new StatusInfo(Color.black, new Color(0,0,0,0.3f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.4f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.5f), 1f),
        new StatusInfo(Color.black, new Color(0,0,0,0.6f), 1f),
      });

      ignoreNumber = new List<int>()
      {
        1,
        14,
        15
      };
    }

    /// <summary>
    /// Bounds are cached only here, so a later change to the widget's size does not affect the
    /// layout.
    /// </summary>
    private void Awake()
    {
        var windowur = GetComponent<UIWidget> ();
        width = windowur.width;
        height = windowur.height;
        left = windowur.localCorners [1].x;
        top = windowur.localCorners [1].y;
        right = windowur.localCorners [3].x;
        bottom = windowur.localCorners [3].y;
    }

    private void Update()
    {
        // Layout runs only on frames after something set mReset, not every frame.
        if (mReset) {
            float maxHeight = 0f;
            float topX = flip ? right : left;

            var infowindow = this.transform;

            var startX = topX;
            var startY = top;

            // Only active children that carry a UIWidget are laid out; inactive ones keep their
            // old positions.
            List<UIWidget> list = new List<UIWidget>();
            for (int i = 0; i < infowindow.childCount; i++)
            {
                var uiw = infowindow.GetChild(i).gameObject.GetComponent<UIWidget>();
                if (uiw != null)
                {
                    if (uiw.gameObject.activeSelf)
                    {
                        list.Add(uiw);
                    }
                }
            }
            // Icons are named "1_NN" for parameters and "2_NN" for statuses, so parameters come
            // first, then each group is ordered by id; the two-digit padding puts "1_09" before
            // "1_10".
            list.Sort((UIWidget a, UIWidget b) => {
                return string.Compare(a.name, b.name);
            }); 
            float w = 0;
            foreach (UIWidget uiw in list)
            {
                maxHeight = Mathf.Max(maxHeight, uiw.height);
                w += uiw.width;
                // w holds the width used in the current row; for example, with width 100 and
                // widgets 40 wide, w becomes 40, 80, then 120, so the third widget starts a new
                // row with w reset to 40.
                if (w > width)
                {
                    startX = topX;
                    // The drop is maxHeight, which already includes the wrapping widget's height,
                    // because the max is taken before this check.
                    startY -= maxHeight;
                    maxHeight = 0;
                    w = uiw.width;
                }

                // 回転しているので、座標を再設定
                if (flip){
                    // Subtracting the widget's own corner offsets puts its right edge (corner 3)
                    // at startX and its top (corner 1) at startY, whatever the widget's pivot.
                    uiw.transform.localPosition = new Vector3(startX - uiw.localCorners[3].x, startY - uiw.localCorners[1].y);
                    startX -= uiw.width;
                }else{
                    // Same as above, but aligns the left edge (corner 1) to startX.
                    uiw.transform.localPosition = new Vector3(startX - uiw.localCorners[1].x, startY - uiw.localCorners[1].y);
                    startX += uiw.width;
                }
                
            }
            // Sprite changes that neither add nor remove a child leave this false, so they do not
            // trigger a new layout.
            mReset = false;
        }


    }

    /// <summary>
    /// Premultiplies RGB by alpha and makes the result opaque; for example, (1, 0.5882353, 0, 0.5)
    /// becomes (0.5, about 0.294, 0, 1).
    /// </summary>
    Color convertColor(Color col){
      return new Color(col.r * col.a,col.g * col.a,col.b * col.a,1f);
    }

    /// <summary>
    /// Brings the parameter icons in line with the map and returns the largest value in it.
    /// </summary>
    public int SetParam(Dictionary<int, int> param)
    {
      int topNum = 0;
        foreach (var pair in param) {
            if (set_param(pair.Key, pair.Value)) {
                mReset = true;
            }
            // topNum starts at 0, so only positive values raise it; for {3: 2, 5: -1} the result
            // is 2, and an empty or all-negative map gives 0.
            if(pair.Value > topNum)
            {
                topNum = pair.Value;
            }
        }
        // Keys are gathered first and removed after the loop, because changing a Dictionary while
        // enumerating it throws.
        var eraselist = new List<int>();
        foreach (var pair in parameters) {
            if(!param.ContainsKey(pair.Key)){
                // DestroyImmediate takes the child out of the hierarchy at once, so the next
                // layout pass no longer counts it.
                DestroyImmediate(pair.Value.gameObject);
                eraselist.Add(pair.Key);
                mReset = true;
            }
        }
        foreach(var id in eraselist){
            parameters.Remove(id);
        }

        return topNum;
    }
    /// <summary>
    /// Returns true only when an icon was created or destroyed, since only those change the layout;
    /// a zero value removes the icon.
    /// </summary>
    bool set_param(int id,int num){
      bool ret = false;
      StatusIcon stat;
      if (num == 0) {
        if (parameters.TryGetValue (id, out stat)) {
          DestroyImmediate (stat.gameObject);
          parameters.Remove (id);
          ret =  true;
        }
        return ret;
      }
      if (!parameters.TryGetValue (id, out stat)) {
        
        // NGUITools.AddChild instantiates the prefab under this object, so the layout in Update
        // finds it.
        var go = NGUITools.AddChild (gameObject, paramPrefab);
        // On failure nothing is added to parameters and false is returned.
        if (go == null || ((stat = go.GetComponent<StatusIcon>()) == null)) {
          return false;
        }
        // For example, id 7 gives "1_07"; this name fixes the icon's place in the layout sort.
        stat.name = string.Format ("1_{0:00}",id);
        parameters.Add (id, stat);
        ret =  true;
      }
      if (num > 0) {
        // The sprite name joins the id and the absolute value; for example, id 3 with 2 gives
        // "up32", and id 3 with -2 gives "down32".
        stat.baseIcon.spriteName = string.Format ("up{0:0}{1:0}",id,num);
      } else {
          stat.baseIcon.spriteName= string.Format ("down{0:0}{1:0}",id,-num);
      }
      return ret;
    }

    /// <summary>
    /// Destroys every parameter icon and asks for a relayout.
    /// </summary>
    public void ResetParam()
    {
        foreach (var stat in parameters.Values) {
          DestroyImmediate (stat.gameObject);
        }
        parameters.Clear ();
        mReset = true;
    }
    /// <summary>
    /// Works like SetParam for status icons, but returns nothing.
    /// </summary>
    public void SetStatus(Dictionary<int,int> status){
      foreach (var pair in status) {
            if (set_status(pair.Key, pair.Value)) {
                mReset = true;
            }
      }
        var eraselist = new List<int>();
        foreach (var pair in statuses) {
            if(!status.ContainsKey(pair.Key)){
                DestroyImmediate(pair.Value.gameObject);
                eraselist.Add(pair.Key);
                mReset = true;
            }
        }
        foreach(var id in eraselist){
            statuses.Remove(id);
        }



    }
    /// <summary>
    /// Follows set_param: zero removes the icon, and the return value is true only when an icon was
    /// created or destroyed.
    /// </summary>
    bool set_status(int id,int num){
      bool ret = false;
      StatusIcon stat;
      if (num == 0) {
        if (statuses.TryGetValue (id, out stat)) {
          DestroyImmediate (stat.gameObject);
          statuses.Remove (id);
          ret =  true;
        }
        return ret;
      }
      if (!statuses.TryGetValue (id, out stat)) {

        var go = NGUITools.AddChild (gameObject, statusPrefab);
        if (go == null || ((stat = go.GetComponent<StatusIcon>()) == null)) {
          return false;
        }
        // For example, id 4 gives "2_04", which sorts after every parameter icon.
        stat.name = string.Format ("2_{0:00}",id);
        statuses.Add (id, stat);
        ret =  true;
      }

      // The base sprite depends only on the id; the value shows up only in the number icon.
      stat.baseIcon.spriteName = string.Format ("status{0}",id); 

      if (ignoreNumber.Contains (id)) {
        stat.numIcon.gameObject.SetActive (false);
      } else {
        stat.numIcon.gameObject.SetActive (true);
        // Values are shown in three bands: 7 gives "num7", 10 to 99 share "num10", and 100 or more
        // share "num100".
        if (num < 10) {
          stat.numIcon.spriteName = string.Format ("num{0}",num);
        } else if (num < 100) {
          stat.numIcon.spriteName = "num10";
        } else {
          stat.numIcon.spriteName = "num100";
        }
      }
      return ret;
    }
    /// <summary>
    /// Destroys every status icon and asks for a relayout.
    /// </summary>
    public void ResetStatus()
    {
      foreach (var stat in statuses.Values) {
        DestroyImmediate (stat.gameObject);
      }
      statuses.Clear ();
      mReset = true;
    }
}
