/*
 * Fills one result row of up to five slots, each holding a character icon and an accessory icon of
 * which at most one is shown. The slot's exact runtime type picks the icon, and its tap handler
 * opens the matching detail scene.
 */
namespace SearchGameData {
	using System.Collections.Generic;
	public class SearchGameDataResultListItemPrefab:UnityEngine.MonoBehaviour {
		[UnityEngine.SerializeField]
		List<CharacterIconBase> charIcons = new List<CharacterIconBase>();
		[UnityEngine.SerializeField]
		List<AccessoryIconBase> accsIcons = new List<AccessoryIconBase>();

		CharacterIconAsset charAsset;
		AccessoryIconAsset accsAsset;

		/// <summary>
		/// Icon assets are created on the first call and reused for later rows this instance shows.
		/// Both icon lists must hold at least five entries.
		/// </summary>
		internal void Init( AssetBundleLoader loader, object[] datas ) {
			if( this.charAsset == null ) {
				this.charAsset = new CharacterIconAsset( loader );
			}
			if( this.accsAsset == null ) {
				this.accsAsset = new AccessoryIconAsset( loader );
			}

			// Slots past the end of datas are hidden, so a shorter array leaves no
			// icons from an earlier row visible.
			for( var i = 0; i < 5; i++ ) {
				if( i < datas.Length ) {
					var data = datas[ i ];
					if( data != null ) {
						{
							// Exact type comparison: a subclass of either Data type falls to the
							// last branch and leaves the slot empty.
							if( data.GetType() == typeof( CharacterIconBase.Data ) ) {
								var charIcon = this.charIcons[ i ];
								charIcon.gameObject.SetActive( true );
								charIcon.Init( data as CharacterIconBase.Data, this.charAsset );
								// Assigned rather than added, so a recycled icon drops its
								// previous row's handler. Skill-type characters open the skill
								// book for the entry's skillid; others open character details,
								// treated as master data when cid is empty.
								charIcon.onClickCallback = ( icon ) => {
									if( MonoSingleton<DataManager>.instance.GetCharacter( icon.data.mid ).type == MasterData.Character.TYPE.SKILL ) {
										MonoSingleton<SceneManager>.instance.AddScene( SceneId.SkillBookDetail, new SkillBookDetail.Param( icon.data.skillid ) );
									} else {
										MonoSingleton<SceneManager>.instance.AddScene( SceneId.CharacterDetail, new CharacterDetailData.BootParam { mid = icon.data.mid, cid = icon.data.cid, isMaster = string.IsNullOrEmpty( icon.data.cid ) } );
									}
								};
								this.accsIcons[ i ].gameObject.SetActive( false );
							} else if( data.GetType() == typeof( AccessoryIconBase.Data ) ) {
								this.charIcons[ i ].gameObject.SetActive( false );
								var accsIcon = this.accsIcons[ i ];
								accsIcon.gameObject.SetActive( true );
								accsIcon.Init( data as AccessoryIconBase.Data, this.accsAsset );
								accsIcon.onClickCallback = ( icon ) => {
									MonoSingleton<SceneManager>.instance.AddScene( SceneId.AcceDetail, new AcceDetail.BootParam { mid = icon.data.mid, eid = icon.data.eid, isMaster = string.IsNullOrEmpty( icon.data.eid ) } );
								};
							} else {
								this.charIcons[ i ].gameObject.SetActive( false );
								this.accsIcons[ i ].gameObject.SetActive( false );
							}
						}
					} else {
						this.charIcons[ i ].gameObject.SetActive( false );
						this.accsIcons[ i ].gameObject.SetActive( false );
					}
				} else {
					this.charIcons[ i ].gameObject.SetActive( false );
					this.accsIcons[ i ].gameObject.SetActive( false );
				}
			}
		}
	}
}
