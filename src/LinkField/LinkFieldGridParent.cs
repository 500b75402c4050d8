/*
 * Builds and refreshes the 25-cell Link field grid with its frame and background effect. AddAsset
 * records member icons by uid, queues the background spine and grid atlas bundles, and hides the
 * object until OnLoadAsset. OnLoadAsset shows it, starts the looping effect, loads the atlas once
 * and creates the cells in their initial state. Reload then redraws every cell from a field
 * status, UpdateSingleGrid redraws a single cell from a spark effect, and the bonus spark button
 * taps the centre cell.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LinkField
{
    /// <summary>
    /// グリッドの親クラス
    /// </summary>
	public class LinkFieldGridParent : MonoBehaviour
	{
        [SerializeField]
        private UITable gridItemTable = null;
        [SerializeField]
        private GameObject gridItemPrefab = null;
        [SerializeField]
        private List<UISprite> frameSprites = new List<UISprite>();
        [HideInInspector]
        private List<LinkFieldGridChildPrefab> linkList = new List<LinkFieldGridChildPrefab>();
        [SerializeField]
        private SpineUtility spineBgEffect = null;
        [SerializeField]
        private GameObject bonusSparkObject = null;
        private const string bgSpineAssetName = "linkfield/spine/bg";
        private AssetBundleLoader loader = null;
        [HideInInspector]
        private UIAtlas gridAtlas;
        /// <summary>
        /// Set after the first load attempt, so the atlas is read at most once.
        /// </summary>
        private bool isTryToLoadGridAtlas = false;
        [HideInInspector]
        private LinkFieldGridChildPrefab centerGrid = null;

       // Dictionary<uid, icondata>
        private Dictionary<string, CharacterIconBase.Data> memberIconDict = new Dictionary<string, CharacterIconBase.Data>();

        private string atlasAssetName = string.Empty;

        internal void AddAsset(AssetBundleLoader loader, LinkFieldData data)
        {
            this.loader = loader;
            loader.Add(bgSpineAssetName);
            // A repeated uid keeps the first icon data, and the dictionary keeps its entries
            // across AddAsset calls.
            foreach (var item in data.memberList.Select(m => new object[] { m.uid, m.iconData }))
            {
                if (!this.memberIconDict.ContainsKey(item[0] as string))
                {
                    this.memberIconDict.Add(item[0] as string, item[1] as CharacterIconBase.Data);
                }
            }

            // Collaboration fields use their own atlas path, for example collaboId 2 gives
            // "collabo/2/linkfield/atlas"; other fields pick an atlas by atlasNo.
            if (data.collaboId > 0)
            {
                this.atlasAssetName = string.Format("collabo/{0}/linkfield/atlas", (object)data.collaboId);
            }
            else
            {
                this.atlasAssetName = string.Format("linkfield/atlas/{0}", (object)data.atlasNo);
            }

            loader.Add(this.atlasAssetName);
            // Hidden until OnLoadAsset, so the grid does not appear before its assets are loaded.
            gameObject.SetActive(false);
        }

        internal void OnLoadAsset()
        {
            gameObject.SetActive(true);
            SpineUtility.SpineAssetDirect assets = new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion");
            this.spineBgEffect.Create(SpineUtility.Load(assets, this.loader), string.Empty, null, -1);
            this.spineBgEffect.SetAnimation("ef", true);

            // A failed or empty atlas load leaves gridAtlas null and is not tried again.
            if (!this.isTryToLoadGridAtlas && !string.IsNullOrEmpty(this.atlasAssetName))
            {
                GameObject obj = this.loader.LoadObject(atlasAssetName, "atlas.prefab") as GameObject;
                if (obj != null)
                {
                    this.gridAtlas = obj.GetComponent<UIAtlas>();
                }
                this.isTryToLoadGridAtlas = true;
            }

            // The cells are only created while the list does not hold 25, so later loads reuse the
            // existing cells.
            if (this.linkList.Count != 25)
            {
                for (int i = 0; i < 25; i++)
                {
                    GameObject child = this.gridItemTable.gameObject.AddChild(this.gridItemPrefab);
                    LinkFieldGridChildPrefab comp = child.GetComponent<LinkFieldGridChildPrefab>();
                    if (comp != null)
                    {
                        this.linkList.Add(comp);
                        // The atlas is handed to the cells only here, at creation; later Init
                        // calls keep it.
                        comp.Init(i + 1, this.loader, Grid.INITIAL, null, this.memberIconDict, this.gridAtlas);
                        if (i == 12)
                        {
                            this.centerGrid = comp;
                        }
                    }
                }
                this.gridItemTable.Reposition();
            }
        }

        internal void Reload(int fieldNo, LinkFieldData.Status data, System.Action<LinkFieldGridChildPrefab> OnTapPrefab = null)
        {
            foreach (var item in this.frameSprites)
            {
                // Fields 1 to 25 map to frames 1 to 5, one frame per five fields, and fields above
                // 25 use frame 1. For example, fieldNo 12 gives (11/5 % 5) + 1 = 3, so
                // "linkfield_battleflame03", while fieldNo 30 gives 5 % 5 + 1 = 1.
                item.spriteName = string.Format("linkfield_battleflame0{0}", ((fieldNo <= 25 ? (fieldNo - 1) / 5 : 5) % 5) + 1);
                item.MakePixelPerfect();
            }

            bool isActiveSparkButton = data != null && data.bonusSparkData != null;
            int i = 0;
            foreach (var item in this.linkList)
            {
                // The pre-increment numbers the cells 1 to 25 while i-1 indexes the data. A null
                // status resets every cell to INITIAL; otherwise gridItemDataList needs at least
                // one entry per cell.
                item.Init(++i, this.loader, data == null ? Grid.INITIAL : data.gridItemDataList[i - 1], OnTapPrefab, this.memberIconDict);
            }
            this.bonusSparkObject.SetActive(isActiveSparkButton);
        }

        internal void UpdateSingleGrid(Spark.Effect data, LinkFieldData parentData, System.Action<LinkFieldGridChildPrefab> OnTapPrefab = null)
        {
            // data.gridNo must match the no of an existing cell, 1 to 25, once OnLoadAsset has
            // built the grid.
            LinkFieldGridChildPrefab item = this.linkList.FirstOrDefault((LinkFieldGridChildPrefab item) => item.no == data.gridNo);
            item.Init(data.gridNo, this.loader, data.convertGridData(parentData), OnTapPrefab, this.memberIconDict);
        }

        //Event Triggerから呼ばれる
        public void OnClickBonusSparkButton()
        {
            // The centre cell only exists after OnLoadAsset, and it only calls back when it is
            // tappable and has a callback.
            if (this.centerGrid != null)
            {
                this.centerGrid.OnTapThis();
            }
        }

        internal void HideBonusSparkObject()
        {
            this.bonusSparkObject.SetActive(false);
        }
	}
}
