/*
 * Shows one required material as an item icon with a count label, and parses material entries from
 * response dictionaries. Init hides the whole object when given null and stores the material
 * either way, so the matelial property returns whatever the last Init received.
 */
using UnityEngine;
using System.Collections.Generic;

public class LatentSkillItem : MonoBehaviour
{
    [SerializeField] private ItemIcon icon;
    [SerializeField] private UILabel label;
    [SerializeField] private bool useOwned =  true;

    public LatentSkillItem.Material matelial
    {
        get
        {
            return this._matelial;
        }
    }

    private LatentSkillItem.Material _matelial;

    public void Init(ItemIconAsset asset, Material mat)
    {
        this._matelial = mat;
        if (mat != null)
        {
            this.gameObject.SetActive(true);
            this.icon.Init(asset, mat.category, mat.type, mat.mid);
            // With useOwned, owned 2 and need 5 shows "2/5" in red, while owned equal to need
            // turns it white; otherwise only the need is shown, as "x5".
            if (this.useOwned)
            {
                this.label.text = string.Format("{0}/{1}", mat.owned, mat.need);
                this.label.color = mat.owned < mat.need ? Color.red : Color.white;
            }
            else
            {
                this.label.text = string.Format("x{0}", mat.need);
                this.label.color = Color.white;
            }
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public class Material
    {
        public BonusData.ITEMCATEGORY category = BonusData.ITEMCATEGORY.ITEM;
        public int type;
        public int mid;
        public int need;
        public int owned;

        public Material(IDictionary<string, object> data)
        {
            // A null dictionary leaves category ITEM and every count at zero.
            if (data == null)
            {
                return;
            }
            object tmp;
            if (data.TryGetValue("category", out tmp))
            {
                // The numeric category is cast straight to the enum, so any number produces an
                // enum value, even one with no named member.
                this.category = (BonusData.ITEMCATEGORY)int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("type", out tmp))
            {
                this.type = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("mid", out tmp))
            {
                this.mid = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("need", out tmp))
            {
                this.need = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("owned", out tmp))
            {
                this.owned = int.Parse(tmp.ToString());
            }
        }
    }
}
