/*
 * Horizontal carousel of battle parties, each paired with a radio toggle below it. Init rebuilds
 * the containers and toggles and names each one with its list index. Every handler parses that
 * name back into an index in actives, so the names are what link scene objects to party data.
 * Centering a container by drag, toggle or arrow runs OnCenter, which updates the title, the
 * toggle and the arrows. GetPartyID reads the pid of whichever party is centered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
    /// <summary>
    /// パーティ一覧を表示し、
    /// 対戦に出すパーティを選択できるようにするクラス
    /// </summary>
    public class PartySelector : MonoBehaviour
    {
        /// <summary>
        /// パーティを入れ込む用のコンテナ
        /// </summary>
        public class ContainerInfo
        {
            /// <summary>
            /// The party's display container, its toggle and its data, kept together at the same
            /// index in actives.
            /// </summary>
            public PartyContainer container;
            public UIToggle toggle;
            public BattlePartyData data;

            public ContainerInfo(PartyContainer container, UIToggle toggle, BattlePartyData data)
            {
                this.container = container;
                this.toggle = toggle;
                this.data = data;
            }
        }

        /// <summary>
        /// 自由にスクロールさせるためのビューのポインタ
        /// </summary>
        [SerializeField]
        private UIScrollView scrollView;

        /// <summary>
        /// パーティを横一列の中央に収めるために使用するグリッド
        /// </summary>
        [SerializeField]
        private UIGrid grid;

        /// <summary>
        /// 現在、中央に表示されているパーティの選択状態を切り替えるトグルを配置したグリッド
        /// </summary>
        [SerializeField]
        private UIGrid toggleGrid;

        /// <summary>
        /// パーティに対してのタイトルラベル
        /// </summary>
        [SerializeField]
        private UILabel titleLabel;

        /// <summary>
        /// パーティを表示するのに使用するプレハブ
        /// </summary>
        [SerializeField]
        private GameObject partyPrefab;

        /// <summary>
        /// 選択状態を切り替えるトグルを作成するのに使用するプレハブ
        /// </summary>
        [SerializeField]
        private GameObject togglePrefab;

        /// <summary>
        /// 左矢印ボタン
        /// </summary>
        [SerializeField]
        private ArrowButton leftArrow;

        /// <summary>
        /// 右矢印ボタン
        /// </summary>
        [SerializeField]
        private ArrowButton rightArrow;

        /// <summary>
        /// パーティを中央に表示させるためのもの
        /// </summary>
        private UICenterOnChild _centerOnChild;

        /// <summary>
        /// パーティを中央に表示させるためのもの
        /// </summary>
        private UICenterOnChild centerOnChild
        {
            get
            {
                // Looked up from the grid on first use and cached afterwards.
                return this._centerOnChild ?? (this._centerOnChild = this.grid.GetComponent<UICenterOnChild>());
            }
        }

        /// <summary>
        /// 表記されているパーティ
        /// </summary>
        private List<ContainerInfo> actives = new List<ContainerInfo>();

        /// <summary>
        /// パーティの表示と、トグルの作成を行う
        /// </summary>
        /// <param name="parties">パーティの情報</param>
        /// <param name="asset">キャラクターアイコンを作成するのに使用するアイコンアセット</param>
        /// <param name="group">同じグループ番号のラジオボタンを作成するのに使用するグループ番号</param>
        public void Init(List<BattlePartyData> parties, CharacterIconAsset asset, int group)
        {
            // The center callback is hooked before the children are created, so the first CenterOn
            // at the end of Init already updates the title and arrows.
            this.centerOnChild.onCenter = this.OnCenter;
            // The list is cleared together with the grid children so that list indices and child
            // names start again from 0.
            this.actives.Clear();

            NGUITools.DestroyChildren(this.grid.transform);
            NGUITools.DestroyChildren(this.toggleGrid.transform);

            for (var i = 0; i < parties.Count; ++i)
            {
                var chara = parties[i];
                var container = NGUITools.AddChild(this.grid.gameObject, partyPrefab).GetComponent<PartyContainer>();
                var toggle = NGUITools.AddChild(this.toggleGrid.gameObject, togglePrefab).GetComponent<UIToggle>();
                container.Init(chara.charas, asset);
                // Containers and toggles are named "0", "1" and so on. Renaming them, or
                // reordering actives without renaming, breaks every int.Parse lookup below.
                container.name = i.ToString();
                toggle.name = i.ToString();
                // Toggles that share a group behave as radio buttons. The group number passed in
                // keeps separate selectors from switching each other off.
                toggle.group = group;

                var button = toggle.GetComponent<UIButton>();
                // The button calls OnPressToggle by its name, passing this toggle as the argument.
                // Renaming that method breaks the link without a compile error.
                var delegate4Toggle = new EventDelegate();
                delegate4Toggle.target = this;
                delegate4Toggle.methodName = "OnPressToggle";
                delegate4Toggle.parameters[0].obj = toggle;
                EventDelegate.Set(button.onClick, delegate4Toggle);

                this.actives.Add(new ContainerInfo(container, toggle, chara));
            }

            // Both grids are laid out before the scroll position is reset, so the reset works on
            // the final layout.
            this.toggleGrid.Reposition();
            this.grid.Reposition();
            this.scrollView.ResetPosition();
            if (this.actives.Count > 0)
            {
                var first = this.actives[0];
                foreach (var item in this.actives)
                {
                    // Instant tweening is switched on while the first toggle is set, so it turns
                    // on without an animation. It is then switched back off for later changes.
                    item.toggle.instantTween = true ;
                }
                first.toggle.value = true;
                foreach (var item in this.actives)
                {
                    item.toggle.instantTween = false;
                }
                // 中央に表示させるよってそこが中央になるようにスクロールさせる
                this.centerOnChild.CenterOn(first.container.transform);
            }
        }

        /// <summary>
        /// パーティが中央に表示された時の処理
        /// </summary>
        /// <param name="obj"></param>
        private void OnCenter(GameObject obj)
        {
            // A null centered object changes nothing.
            if (obj != null)
            {
                var index = int.Parse(obj.name);
                var container = this.actives[index];

                if (string.IsNullOrEmpty(container.data.name))
                {
                    titleLabel.text = Localization.Format("BTL_PARTY_NO_FORMAT", container.data.pid);
                }
                else
                {
                    titleLabel.text = container.data.name;
                }
                // The toggle follows the centered party, including when the party was centered by
                // dragging.
                container.toggle.value = true;

                this.UpdateArrow();
            }
        }

        /// <summary>
        /// トグルボタンを押した時の処理
        /// </summary>
        /// <param name="toggle"></param>
        public void OnPressToggle(UIToggle toggle)
        {
            var idx = int.Parse(toggle.name);
            this.centerOnChild.CenterOn(this.actives[idx].container.transform);
        }

        private void UpdateArrow()
        {
            var centeredObject = this.centerOnChild.centeredObject;
            if (centeredObject == null)
            {
                return;
            }
            var idx = int.Parse(centeredObject.name);
            // The arrows are hidden at the ends. For example, with three parties, index 0 hides
            // the left arrow, index 2 hides the right arrow, and index 1 shows both.
            this.leftArrow.SetActive(idx > 0);
            this.rightArrow.SetActive(idx < this.actives.Count - 1);
        }
        /// <summary>
        /// 左右矢印を押した時の処理
        /// </summary>
        /// <param name="go"></param>
        public void OnPressButton(GameObject go)
        {
            var centeredObject = this.centerOnChild.centeredObject;
            if (centeredObject == null)
            {
                return;
            }

            var idx = int.Parse(centeredObject.name);
            var newIdx = idx;
            // Button names other than "left" and "right" leave newIdx equal to idx, so nothing
            // moves.
            if (go.name == "left")
            {
                newIdx = idx - 1;
            }
            else if (go.name == "right")
            {
                newIdx = idx + 1;
            }

            // Moves past either end are ignored rather than wrapped.
            if (newIdx != idx && 0 <= newIdx && newIdx < this.actives.Count)
            {
                this.centerOnChild.CenterOn(this.actives[newIdx].container.transform);
            }
        }

        /// <summary>
        /// 中央に表示されているパーティIDを取得する
        /// </summary>
        /// <returns>中央に表示されているパーティID</returns>
        public long GetPartyID()
        {
            var centeredObject = this.centerOnChild.centeredObject;
            if (centeredObject != null)
            {
                return this.actives[int.Parse(centeredObject.name)].data.pid;
            }
            // 0 is returned when no party is centered.
            return 0;
        }
    }
}
