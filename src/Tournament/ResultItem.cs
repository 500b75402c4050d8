/*
 * Formats one day's tournament result row through write-only properties. They set the day, the win
 * and lose counts and the games total, choose a colored day tag by type, and gray out either the
 * day part or every listed widget.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tournament
{
	public class ResultItem : MonoBehaviour
	{
		[SerializeField] private UISprite daySprite = null;
		[SerializeField] private UILabel dayLabel = null;
		[SerializeField] private UILabel winLabel = null;
		[SerializeField] private UILabel loseLabel = null;
		[SerializeField] private UILabel countLabel = null;
		[SerializeField] private List<UIWidget> widgets = new List<UIWidget>();

		public int day
		{
			set
			{
				dayLabel.text = Localization.Format("CMN_DAYS_FORMAT", value);
			}
		}

		public int win
		{
			set
			{
				winLabel.text = value.ToString();
			}
		}

		public int lose
		{
			set
			{
				loseLabel.text = value.ToString();
			}
		}

		public int count
		{
			set
			{
				countLabel.text = Localization.Format("TNMT_LOSE_TOTAL_GAME_FORMAT", value);
			}
		}

		/// <summary>
		/// 1 selects the red tag, 2 the blue tag, and any other value the green tag.
		/// MakePixelPerfect resizes the sprite to the newly chosen image.
		/// </summary>
		public int type
		{
			set
			{
				switch (value)
				{
					case 1:
						daySprite.spriteName = "tournament_tag_data_red";
						break;
					case 2:
						daySprite.spriteName = "tournament_tag_data_blue";
						break;
					default:
						daySprite.spriteName = "tournament_tag_data_green";
						break;
				}
				daySprite.MakePixelPerfect();
			}
		}

		/// <summary>
		/// Tints only the day sprite and label and toggles the gradient on the win and lose labels.
		/// isEnable tints every widget in the widgets list instead.
		/// </summary>
		public bool active
		{
			set
			{
				if (value)
				{
					daySprite.color = Color.white;
					dayLabel.color = Color.white;
					winLabel.applyGradient = true;
					loseLabel.applyGradient = true;
				}
				else
				{
					daySprite.color = Color.gray;
					dayLabel.color = Color.gray;
					winLabel.applyGradient = false;
					loseLabel.applyGradient = false;
				}
			}
		}

		public bool isEnable
		{
			set
			{
				if (value)
				{
					foreach (UIWidget widget in widgets)
					{
						widget.color = Color.white;
					}
				}
				else
				{
					foreach (UIWidget widget in widgets)
					{
						widget.color = Color.gray;
					}
				}
			}
		}
	}
}
