/*
 * Redraws a row of star icons under its UIGrid. Each Set call destroys the previous stars, then
 * adds one prefab per entry with a sprite chosen by its TYPE and the configured depth. Finally it
 * repositions the grid.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tournament
{
	[RequireComponent(typeof(UIGrid))]
	public class ResultStar : MonoBehaviour
	{
		public enum TYPE
		{
			NONE,
			LOSE,
			WIN,
			EXCELENT,
		}

		[SerializeField] private GameObject starPrefab = null;
		[SerializeField] private int depth = 0;
		private UIGrid grid = null;

		/// <summary>
		/// Set uses the grid cached here, so it relies on Awake having run first.
		/// </summary>
		private void Awake()
		{
			grid = GetComponent<UIGrid>();
		}

		public void Set(List<TYPE> stars)
		{
			NGUITools.DestroyChildren(grid.transform);

			for (int i = 0; i < stars.Count; ++i)
			{
				var star = NGUITools.AddChild(grid.gameObject, starPrefab);
				var sprite = star.GetComponent<UISprite>();
				switch (stars[i])
				{
					case TYPE.LOSE:
						sprite.spriteName = "tournament_icon_star_lose";
						break;

					// WIN and EXCELENT share the win sprite. NONE and any unlisted value get the
					// none sprite.
					case TYPE.WIN:
					case TYPE.EXCELENT:
						sprite.spriteName = "tournament_icon_star_win";
						break;

					default:
						sprite.spriteName = "tournament_icon_star_none";
						break;
				}
				sprite.depth = depth;
			}
			grid.Reposition();
		}
	}
}
