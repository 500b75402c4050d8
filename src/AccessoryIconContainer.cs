/*
 * Shows one row of AccessoryIcon views from a list that is split into rows of five. DataSet.Add
 * fills the current LineData and starts a new row after its fifth entry. SetLineData binds one row
 * to this container's icons by index, hides icons that have no data, and routes icon taps to
 * onSelect and onSelectLong.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccessoryIconContainer : MonoBehaviour
{
    public class LineData
    {
        public bool isEnableAwakeMark = true;
        public List<AccessoryIcon.Data> line = new List<AccessoryIcon.Data>();

        /// <summary>
        /// Returns true once the row holds five entries, which tells DataSet to start a new row.
        /// The Add itself is never refused.
        /// </summary>
        public bool Add(AccessoryIcon.Data data)
        {
            line.Add(data);
            return (line.Count >= 5);
        }

        /// <summary>
        /// An index past the end returns null and hides that icon slot, but a negative index
        /// throws.
        /// </summary>
        public AccessoryIcon.Data Get(int idx)
        {
            if (idx < line.Count)
            {
                return line[idx];
            }
            return null;
        }

        public void Clear()
        {
            line.Clear();
        }
    }

    public class DataSet
    {
        private AccessoryIconContainer.LineData current;

        public bool isEnableAwakeMark = true;

        public List<AccessoryIconContainer.LineData> lines = new List<LineData>();

        public int numLine
        {
            get { return lines.Count; }
        }

        /// <summary>
        /// For example, 12 adds produce rows of 5, 5 and 2. current stays on the short row, so the
        /// next Add continues it.
        /// </summary>
        public void Add(AccessoryIcon.Data data)
        {
            if (current == null)
            {
                AccessoryIconContainer.LineData line = new LineData();
                // Each row copies the flag when it is created, so later changes to
                // DataSet.isEnableAwakeMark do not affect existing rows.
                line.isEnableAwakeMark = this.isEnableAwakeMark;
                lines.Add(line);
                current = line;
            }

            if (current.Add(data))
            {
                current = null;
            }
        }

        public LineData Get(int idx)
        {
            // Unlike LineData.Get, an out-of-range index throws here.
            return lines[idx];
        }

        public void Clear()
        {
            foreach (var line in lines)
            {
                line.Clear();
            }
            lines.Clear();
            // Resetting current makes the next Add start a new row.
            current = null;
        }
    }

    public delegate void OnSelectCallback(AccessoryIcon icon);
    public AccessoryIconContainer.OnSelectCallback onSelect;
    public AccessoryIconContainer.OnSelectCallback onSelectLong;
    public List<AccessoryIcon> icons = new List<AccessoryIcon>();
    private int sortDispParamFontSize = 16;

    public void SetLineData(AccessoryIconContainer.LineData lineData, AccessoryIconAsset iconAsset)
    {
        for (int i = 0; i < icons.Count; ++i)
        {
            AccessoryIcon icon = icons[i];

            // Both callbacks are reassigned on every call, replacing any set on the icons
            // elsewhere.
            icon.onClickCallback = this.OnClickIcon;
            icon.onClickLongCallback = this.OnLongClickIcon;

            // With null lineData, every icon is hidden.
            icon.gameObject.SetActive(SetIconData(icon, lineData, i, iconAsset));
            // When a row is given, the awake-mark flag is applied even to icons that were just hidden.
            if (lineData != null)
            {
                icon.enableAwakeMark = lineData.isEnableAwakeMark;
            }
        }
    }

    public void OnClickIcon(AccessoryIcon icon)
    {
        if (this.onSelect != null)
        {
            this.onSelect(icon);
        }
    }

    public void OnLongClickIcon(AccessoryIcon icon)
    {
        if (this.onSelectLong != null)
        {
            this.onSelectLong(icon);
        }
    }

    private bool SetIconData(AccessoryIcon icon, AccessoryIconContainer.LineData lineData, int idx, AccessoryIconAsset iconAsset)
    {
        if (lineData != null)
        {
            AccessoryIcon.Data data = lineData.Get(idx);
            if (data != null)
            {
                icon.Init(data, iconAsset);
                // Only a non-empty sort text is shown as the second name, which matches the check
                // in AccessoryIcon.Redraw.
                if (data.sortDispParam != null && data.sortDispParam.Length > 0)
                {
                    icon.SetSecondName(data.sortDispParam);
                }
                return true;
            }
        }
        return false;
    }

    public AccessoryIcon GetIcon(int index)
    {
        AccessoryIcon icon = null;
        // Out-of-range indexes return null instead of throwing.
        if (0 <= index && index < icons.Count)
        {
            icon = icons[index];
        }
        return icon;
    }

    public void Redraw()
    {
        foreach (AccessoryIcon icon in icons)
        {
            icon.Redraw();
        }
    }

    public void SetButtonParam(float expireTime = 0.5f, float infoDuration = 0f)
    {
        // The defaults give a 0.5 expire time and a zero info duration to every icon.
        foreach (var icon in icons)
        {
            icon.expireTime = expireTime;
            icon.infoDuration = infoDuration;
        }
    }
}
