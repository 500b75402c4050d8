/*
 * Popup scene that looks up a multi skill by id and shows its name and info text.
 */
using UnityEngine;

namespace Popup
{
    public class MultiSkillDetail : MonoBehaviour
    {
        [SerializeField] private GameObject main;
        [SerializeField] private UILabel skillNameLabel;
        [SerializeField] private UILabel effectInfoLabel;

        void OnStartScene(object param)
        {
            // param must be a boxed long; a boxed int fails this unboxing cast.
            MasterData.MultiSkill id = MonoSingleton<DataManager>.instance.GetMultiMaster((long)param);

            main.SetActive(true);
            skillNameLabel.text = id.name;
            effectInfoLabel.text = id.info;
            
        }

        public void OnClickCancel()
        {
            MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.MultiSkillDetail);
        }
    }
}
