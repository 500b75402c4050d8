/*
 * Shows the entry panel for a battleship event and hands the chosen area id to the caller. Init
 * only stores the type, event data and callback, and Show and Update read them, so Init must run
 * before the object becomes active. Show picks the logo and description by type and lays out the
 * area popup and entry button. A non-empty lock reason then replaces the description. The nested
 * StateField swaps between a start-time countdown and a description, fed each frame by Update with
 * the seconds left until data.timeLimit.
 */
using UnityEngine;
using System;
using System.Linq;

namespace BattleShip
{
	public class BattleShipEntryView : MonoBehaviour
	{
		[Serializable]
		class StateField
		{
			[SerializeField] UITable labelTable = null;
			[SerializeField] GameObject timeViewer = null;
			[SerializeField] GameObject descViewer = null;
			[SerializeField] UILabel startTimeLabel = null;
			[SerializeField] UILabel descLabel = null;

			string shipTypeName = string.Empty;

			bool isTimeShowing = false;
			int beforeSecond = 0;
			int lastMin = 0;

			internal void Init(BattleShipType shipType, TopData data)
			{
				shipTypeName = BattleShip.GetShipName(shipType);

				// Only WAITING shows the countdown and returns early, so the switch below runs
				// only for the other states.
				if(data.state == BattleShipState.WAITING)
				{
					isTimeShowing = true;
					timeViewer.gameObject.SetActive(true);
					descViewer.gameObject.SetActive(false);
					labelTable.Reposition();
					return;
				}
				else
				{
					isTimeShowing = false;
					timeViewer.gameObject.SetActive(false);
					descViewer.gameObject.SetActive(true);
				}

				switch (data.state)
				{
					case BattleShipState.IN_SESSION:
					case BattleShipState.WAITING:
						descLabel.text = Localization.Format("BTLSHP_IN_SESSION_FORMAT", shipTypeName);
						break;
					case BattleShipState.FINISH:
					case BattleShipState.NO_DATA:
						descLabel.text = Localization.Format("BTLSHP_FINISH_FORMAT", shipTypeName);
						break;
				}
			}

			/// <summary>
			/// Renders the remaining time as hours:minutes. When time runs out it falls back to the
			/// in-session text for good, because clearing isTimeShowing stops later calls at the
			/// first check.
			/// </summary>
			internal void UpdateRemainTimeLabel(int second)
			{
				if (!isTimeShowing) { return; }

				if(second < 0)
				{
					second = 0;
				}

				// beforeSecond keeps its initial 0, so this fires when the countdown reaches zero;
				// negative input is clamped to 0 above and lands here too.
				if(beforeSecond == second)
				{
					descLabel.text = Localization.Format("BTLSHP_IN_SESSION_FORMAT", shipTypeName);
					timeViewer.gameObject.SetActive(false);
					descViewer.gameObject.SetActive(true);
					labelTable.Reposition();
					isTimeShowing = false;
					return;
				}

				var hour = second / 3600;
				var minitie = second / 60 % 60;

				// Redraws only when the minute value changes, so the label is rewritten about once
				// a minute. Example: 3725 seconds gives hour 1 and minute 2, shown as "01:02".
				// Hours are not wrapped, so 90000 seconds shows "25:00".
				if(lastMin == minitie)
				{
					return;
				}

				lastMin = minitie;

				startTimeLabel.text = string.Format("{0:00}:{1:00}", hour, minitie);
				labelTable.Reposition();
			}
		}
		[SerializeField] UISprite titleLogoSprite = null;
		[SerializeField] StateField stateField = null;
		[SerializeField] UILabel entryDescLabel = null;

		[SerializeField] UIScrollablePopupList areaList = null;

		[SerializeField] GameObject entryButton = null;
		[SerializeField] GameObject entryLockMark = null;

		BattleShipType type = default(BattleShipType);
		TopData data = null;
		Action<int> onEntryCallback = null;

		internal void Init(AssetBundleLoader loader, BattleShipType type, TopData data, Action<int> onEntryCallback)
		{
			this.type = type;
			this.data = data;
			this.onEntryCallback = onEntryCallback;
		}

		internal void Show()
		{
			gameObject.SetActive(true);

			switch (type)
			{
				case BattleShipType.NORMAL:
					titleLogoSprite.spriteName = "logo_battleship";
					break;
				case BattleShipType.ROOKIE:
					titleLogoSprite.spriteName = "logo_rookieship";
					break;
			}

			stateField.Init(type ,data);

			switch (type)
			{
				case BattleShipType.NORMAL:
					if (data.areaList.Count > 1)
					{
						areaList.gameObject.SetActive(true);
						areaList.items = data.areaList.Select((AreaData area) => { return area.name; }).ToList();
						// Cleared so no area is preselected; OnTapEntryButton ignores taps until a
						// name is picked.
						areaList.value = string.Empty;
						entryDescLabel.text = Localization.Get("BTLSHP_DESC_MANY_STAGE");

						entryButton.transform.localPosition = new Vector2(120.0f, -260.0f);
					}
					else
					{
						areaList.gameObject.SetActive(false);
						entryDescLabel.text = Localization.Get("BTLSHP_DESC_NO_STAGE");

						entryButton.transform.localPosition = new Vector2(120.0f, -160.0f);
					}
					break;

				case BattleShipType.ROOKIE:
					areaList.gameObject.SetActive(false);
					entryDescLabel.text = Localization.Get("BTLSHP_DESC_ROOKIE_SHIP");

					entryButton.transform.localPosition = new Vector2(120.0f, -160.0f);
					break;
			}

			// Runs after the type switch, so a lock reason overrides whichever description was set
			// there.
			if (!string.IsNullOrEmpty(data.lockedReason))
			{
				entryLockMark.SetActive(true);
				entryDescLabel.text = data.lockedReason;
			}
			else
			{
				entryLockMark.SetActive(false);
			}
		}

		internal void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnTapEntryButton()
		{
			if(data.state == BattleShipState.FINISH || data.state == BattleShipState.NO_DATA)
			{
				Alert.cautionDesc = Localization.Get("BTLSHP_OUT_OF_TERM");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
				return;
			}

			int id = 0;
			if (data.areaList.Count > 1)
			{
				// Matched by display name, so with duplicate names the first wins. No match, e.g.
				// nothing selected, ends the tap without calling back.
				var area = data.areaList.FirstOrDefault((AreaData a) => { return a.name == areaList.value; });

				if (area != null)
				{
					id = area.aid;
				}
				else
				{
					return;
				}
			}
			else
			{
				// With one area the popup is hidden and that area is used; this reads element 0,
				// so at least one area is expected.
				id = data.areaList[0].aid;
			}

			if (onEntryCallback != null)
			{
				onEntryCallback(id);
			}
		}

		void Update()
		{
			// timeLimit is subtracted from UtcNow, so it is read as a UTC time. The int cast drops
			// fractions, e.g. 59.9 seconds becomes 59.
			var sec = (int)(data.timeLimit - DateTime.UtcNow).TotalSeconds;
			stateField.UpdateRemainTimeLabel(sec);
		}
	}
}
