/*
 * Shows one gacha result as either a character icon or an accessory icon, plus a "new" label. Data
 * reads a server dictionary with string keys, then fills rarity from DataManager master data by
 * mid, and attribute too for characters. Init chooses which icon component to show from the
 * category, initializes it with the matching loader asset, and sets a click handler that opens a
 * detail scene in master mode for that icon's mid.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gacha
{
	public class GachaCharIcon : MonoBehaviour
	{
		#region SerializeField
		[SerializeField]
		private CharacterIconBase charIcon = default;

		[SerializeField]
		private AccessoryIconBase acceIcon = default;

		[SerializeField]
		private UILabel newMark = default;
		#endregion SerializeField

		#region Class
		/// <summary>
		/// Data extends the character icon data so Init can pass it straight to charIcon. A key
		/// missing from the dictionary leaves its field at the default, and category defaults to
		/// CARD.
		/// </summary>
		public class Data : CharacterIconBase.Data
		{
			#region Field
			public bool newMark = default;
			public int seed = default;
			public int seedChg = default;
			public int frame = default;
			public BonusData.ITEMCATEGORY category = BonusData.ITEMCATEGORY.CARD;
			#endregion Field

			#region Public
			public Data(IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("category", out obj))
				{
					// Every value is parsed from its string form, so a present but non-numeric
					// value throws FormatException. Category is read from its integer code.
					category = (BonusData.ITEMCATEGORY)int.Parse(obj.ToString());
				}

				if (data.TryGetValue("mid", out obj))
				{
					mid = long.Parse(obj.ToString());
				}

				if (data.TryGetValue("cid", out obj))
				{
					cid = obj.ToString();
				}

				if (data.TryGetValue("fnew", out obj))
				{
					var newInt = 0;
					// Any non-zero "fnew" marks the entry as new. For example, "2" sets newMark to
					// true and "0" sets it to false.
					newMark = (int.Parse(obj.ToString()) != newInt);
				}

				if (data.TryGetValue("seed", out obj))
				{
					seed = int.Parse(obj.ToString());
				}

				if (data.TryGetValue("seedchg", out obj))
				{
					seedChg = int.Parse(obj.ToString());
				}

				if (data.TryGetValue("frame", out obj))
				{
					frame = int.Parse(obj.ToString());
				}

				// This runs after every key is read, so it uses the parsed mid and category. Any
				// category other than EQUIPMENT looks up a character. If the lookup returns null,
				// rare and attr keep their defaults.
				if (category == BonusData.ITEMCATEGORY.EQUIPMENT)
				{
					var mst = MonoSingleton<DataManager>.instance.GetEquipment(mid);
					if (mst != null)
					{
						rare = mst.rare;
					}
				}
				else
				{
					var mst2 = MonoSingleton<DataManager>.instance.GetCharacter(mid);
					if (mst2 != null)
					{
						attr = mst2.attr;
						rare = mst2.rare;
					}
				}
			}
			#endregion Public
		}
		#endregion Class

		#region Public
		public void Init(Data data, BonusData.Loaders loaders)
        {
            // Only one of the two icons is active after either branch, because the other icon is
            // hidden explicitly.
            if (data.category == BonusData.ITEMCATEGORY.EQUIPMENT)
            {
                acceIcon.gameObject.SetActive(true);
                charIcon.gameObject.SetActive(false);
                // The accessory icon takes its own data type, so only mid and rare are copied
                // over, with awake fixed at 0.
                var initData = new AccessoryIconBase.Data()
                {
					 mid = data.mid, 
					 rare = data.rare, 
					 awake = 0 
				};
				acceIcon.Init(initData, loaders.accsAsset, null);
				acceIcon.onClickCallback = OnClickAccessory;
            }
			else
			{
				charIcon.gameObject.SetActive(true);
				acceIcon.gameObject.SetActive(false);
				charIcon.Init(data, loaders.iconAsset, null);
				charIcon.onClickCallback = OnClickCharacter;
			}
			
			// Runs on both branches, so the label follows the parsed "fnew" whatever the category.
			newMark.gameObject.SetActive(data.newMark);
		}

		public void OnClickCharacter(CharacterIconBase icon)
		{
			var param = new CharacterDetailData.BootParam()
			{
				 mid = icon.data.mid, 
				 isMaster = true 
			};
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
		}

		public void OnClickAccessory(AccessoryIconBase icon)
		{
			var param = new AcceDetail.BootParam()
			{
				 mid = icon.data.mid, 
				 isMaster = true 
			};
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
		}
		#endregion Public
	}
}
