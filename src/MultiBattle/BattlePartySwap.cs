using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// The waiting room's order change: shown by the owner's "change" button; the first slot tapped is picked, the second
	/// is swapped with it, then the callback gets both (0-based) and the swap closes.
	/// </summary>
	public class BattlePartySwap : MonoBehaviour
	{
		public delegate void OnSwap(int prev, int next);

		[SerializeField] GameObject swapPanel;

		OnSwap onSwap;
		int selected = -1;

		public void Show(OnSwap callback)
		{
			onSwap = callback;
			selected = -1;
			swapPanel.SetActive(true);
		}

		public void HideSwap()
		{
			onSwap = null;
			selected = -1;
			swapPanel.SetActive(false);
		}

		/// <summary>A slot's button: picks it, or swaps the picked slot with it (the same slot twice picks none).</summary>
		public void OnPressSlot(int index)
		{
			if (selected < 0)
			{
				selected = index;
				return;
			}
			var callback = onSwap;
			int prev = selected;
			HideSwap();
			if (prev != index && callback != null) callback(prev, index);
		}
	}
}
