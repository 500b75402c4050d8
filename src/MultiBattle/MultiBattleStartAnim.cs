using System.Collections.Generic;
using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// One pairing of the waiting room's opening: a room member and the opponent matched to them (the object's name is the
	/// pairing's number). Play shows them after a delay with the versus sound, then reports onFinished.
	/// </summary>
	public class MultiBattleStartAnim : MonoBehaviour
	{
		public delegate void Callback(MultiBattleStartAnim item);

		public MultiBattleMember player;
		public MultiBattleStartEnemy enemiy;
		public Callback onFinished;
		public Callback onPressEnemy;

		List<AudioClip> vsSE = new List<AudioClip>();

		public void Ready(AssetBundleLoader loader, List<AudioClip> se)
		{
			vsSE = se ?? new List<AudioClip>();
			player.gameObject.SetActive(false);
			enemiy.gameObject.SetActive(false);
		}

		public void Play(float delay)
		{
			CancelInvoke("OnAppear");
			Invoke("OnAppear", delay);
		}

		void OnAppear()
		{
			player.gameObject.SetActive(true);
			enemiy.gameObject.SetActive(true);
			if (vsSE.Count > 0 && vsSE[0] != null) MonoSingleton<SoundManager>.instance.PlaySE(vsSE[0]);
			if (onFinished != null) onFinished(this);
		}

		public void Reset()
		{
			CancelInvoke("OnAppear");
			onFinished = null;
		}

		/// <summary>The opponent's plate was tapped.</summary>
		public void OnPressEnemy()
		{
			if (onPressEnemy != null) onPressEnemy(this);
		}
	}

	/// <summary>The opponent's plate of a pairing: its favourite (a character or a monster), name and level.</summary>
	public class MultiBattleStartEnemy : MonoBehaviour
	{
		[SerializeField] MultiCharaIcon icon;
		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel levelLabel;

		[HideInInspector] public CharacterIconAsset chAsset;
		[HideInInspector] public MonsterIconAsset mnAsset;

		MemberData _data;

		public MemberData data
		{
			get { return _data; }
			set
			{
				_data = value;
				icon.Init(_data == null ? null : _data.favorite, chAsset, mnAsset);
				nameLabel.text = _data == null ? string.Empty : _data.uname;
				levelLabel.text = _data == null ? string.Empty : _data.level.ToString();
			}
		}
	}
}
