/*
 * Binds one option row's toggle to a QuestionData.Option so that toggle changes are written back
 * to isSelected. For SELECT questions every row shares one NGUI toggle group, which makes the
 * choices exclusive; other types leave the group as set on the prefab.
 */
using UnityEngine;

namespace UserEnquete
{
    // アンケート選択式入力フィールドの選択肢アイテムプレハブ
    internal class UserEnqueteAnswerSelectPrefab : MonoBehaviour
    {
        private const int group = 123456789;

        [SerializeField]
        private UIToggle toggle = default;

        [SerializeField]
        private UILabel optionDesc = default;

        private QuestionData.Option option = default;

        internal void Init(QuestionData data, QuestionData.Option option)
        {
            this.option = option;

            // 選択式ならグループを同一にする
            if (data.enqueteType == EnqueteType.SELECT) {
                this.toggle.group = group;
            }

            this.toggle.value = option.isSelected;

            // Clearing first keeps handlers from piling up when Init runs again on the same row.
            this.toggle.onChange.Clear();
            this.toggle.onChange.Add(new EventDelegate(this.OnValueChange));

            this.optionDesc.text = option.desc;
        }

        // 選択状態の変更通知
        private void OnValueChange()
        {
            this.option.isSelected = this.toggle.value;
        }
    }
}
