/*
 * Runs a keyword search over characters, accessories and skills and shows the hits as icons in a
 * recycled scroll list, five per row. OnStartScene wires the input, mode buttons and loader, then
 * requests a precheck whose reply supplies ids to hide and reveals the panel. SearchMasterData
 * filters local master lists into three id lists, then either builds display data locally
 * (ShowMasterData) or sends the ids to the server and builds it from the reply (LoadUserData).
 * Both end in ConvertSetData, which fills the shared contents rows and starts the loader, whose
 * onLoad handler rebuilds the scroll view.
 */
namespace SearchGameData {
	using System.Linq;
	public class SearchGameData:UnityEngine.MonoBehaviour {
		#region SerializeField
		[UnityEngine.SerializeField]
		AssetBundleLoader loader;
		[UnityEngine.SerializeField]
		UnityEngine.GameObject main;
		[UnityEngine.SerializeField]
		UIInputEx input;
		[UnityEngine.SerializeField]
		UILabel inputLabel;
		[UnityEngine.SerializeField]
		UIScrollView scrollView;
		[UnityEngine.SerializeField]
		UnityEngine.GameObject prefab;
		[UnityEngine.SerializeField]
		System.Collections.Generic.List<SearchGameDataTypeToggleButton> selectSearchModeButtons;
		#endregion
		private void Awake() {
			// Stays hidden until the precheck response in OnStartScene activates it.
			main.SetActive( false );
			inputLabel.text = Localization.Get( "SRCH_INPUT_INIT_STR" );
		}

		#region OnStart
		/// <summary>
		/// Ids to leave out of results, filled from the precheck reply; they stay empty if the
		/// reply lacks the key.
		/// </summary>
		long[] hideCharacterMids = new long[0];
		long[] hideAccessoryMids = new long[0];
		int[] hideSkillids = new int[0];
		/// <summary>
		/// Shared by the result builders, which register each icon's master id here before the
		/// loader runs.
		/// </summary>
		CharacterIconAsset charAsset;
		AccessoryIconAsset accsAsset;
		/// <summary>
		/// Rows of exactly five entries read by the scroll view; cleared when a search passes the
		/// repeat check and refilled by ConvertSetData.
		/// </summary>
		System.Collections.Generic.List<object[]> contents = new System.Collections.Generic.List<object[]>();
		SEARCH_TYPE selectedSearchType = SEARCH_TYPE.MASTER_DATA;
		/// <summary>
		/// Mode and text of the last executed search, written only when a search actually runs, so
		/// an identical repeat can be skipped.
		/// </summary>
		SEARCH_TYPE beforeSearchType = default(SEARCH_TYPE);
		string beforeInputText = string.Empty;
		/// <summary>
		/// Must run before any search, since it registers the loader's onLoad handler that displays
		/// results; it also shows the connect indicator while the precheck is pending.
		/// </summary>
		internal void OnStartScene( object param ) {
			input.onSubmit.Add( new EventDelegate( () => {
				this.SearchMasterData( input.value );
			} ) );

			foreach( var b in this.selectSearchModeButtons ) {
				// Recolors all buttons and reruns the current text; the repeat check lets it
				// through only when the mode actually changes.
				b.onTapThisButton = ( searchType ) => {
					this.selectedSearchType = searchType;
					this.UpdateSearchModeButtons();
					this.SearchMasterData( input.value );
				};
			}

			// Fires after every loader.Load, so each finished search rebuilds the scroll view from
			// contents and dismisses its loading indicator.
			this.loader.onLoad.Add( new EventDelegate( () => {
				Commons.ScrollViewUtility.SetScrollView<object[]>( this.scrollView, this.prefab, contents, OnInitializeItem );
				MonoSingleton<SceneManager>.instance.HideLoading();
			} ) );
			this.charAsset = new CharacterIconAsset( loader );
			this.accsAsset = new AccessoryIconAsset( loader );

			var service = new ProtocolService.DefaultService();
			service.url = "book/search/precheck/";
			// The lambda reuses OnStartScene's param as the out variable. Values are parsed via
			// ToString, so numbers and numeric strings both work.
			service.onRecieveResponse += (response) => {
				var res = service.responseObject.param;
				if( res.TryGetValue( "hide_charmids", out param ) ) {
					this.hideCharacterMids = ( param as object[] ).Select( p => long.Parse( p.ToString() ) ).ToArray();
				}
				if( res.TryGetValue( "hide_accsmids", out param ) ) {
					this.hideAccessoryMids = ( param as object[] ).Select( p => long.Parse( p.ToString() ) ).ToArray();
				}
				if( res.TryGetValue( "hide_skillids", out param ) ) {
					this.hideSkillids = ( param as object[] ).Select( p => int.Parse( p.ToString() ) ).ToArray();
				}

				// Only now is the panel shown and the buttons colored for the initial MASTER_DATA
				// selection.
				this.main.SetActive( true );
				this.UpdateSearchModeButtons();
				MonoSingleton<SceneManager>.instance.HideLoading();
			};
			service.isLoading = false;
			ProtocolManager.Request( service );
			MonoSingleton<SceneManager>.instance.ShowLoading( loadingType: Loading.TYPE.CONNECT );
		}
		#endregion

		private void UpdateSearchModeButtons() {
			foreach( var b in this.selectSearchModeButtons ) {
				b.OnResultTapThisButton( this.selectedSearchType );
			}
		}

		#region Function
		private void SearchMasterData( string rawText ) {
			// The repeat check comes before the empty check, so empty input returns without
			// changing the stored text, mode or current results.
			if( this.beforeSearchType == this.selectedSearchType && this.beforeInputText == rawText ) {
				return;
			}
			if( string.IsNullOrEmpty( rawText ) ) {
				return;
			}
			this.beforeInputText = rawText;
			this.beforeSearchType = this.selectedSearchType;
			contents.Clear();
			var charMidList = new System.Collections.Generic.List<long>();
			var accsMidList = new System.Collections.Generic.List<long>();
			var skillIdList = new System.Collections.Generic.List<int>();
			// Matching is case-insensitive substring search; splitting on ASCII and full-width
			// spaces turns "  Fire   bolt" into "fire" and "bolt".
			var texts = rawText.ToLower().Split( new string[] { " ", "　" }, System.StringSplitOptions.RemoveEmptyEntries );

			// load target filter
			var allSkillList = MonoSingleton<DataManager>.instance.AllSkill2List()
				.Where( sk => {
					// A skill passes if its name contains every keyword; otherwise each keyword
					// must appear in the name or in at least one info value. For example, with keywords "fire"
					// and "heal", a skill named "Fire Bolt" whose info mentions "heal" still
					// matches.
					bool found = false;
					var sname = sk.name.ToLower();
					foreach( var text in texts ) {
						if( sname.IndexOf( text ) == -1 ) {
							found = true;
							break;
						}
					}
					if( found ) {
						foreach( var text in texts ) {
							bool find = sname.IndexOf( text ) == -1;
							foreach( var item in sk.info.Values ) {
								if( item.ToLower().IndexOf( text ) != -1 ) {
									find = false;
									break;
								}
							}
							if( find ) {
								return false;
							}
						}
					}

					return true;
				} );
			// character
			charMidList.AddRange(
				MonoSingleton<DataManager>.instance.AllCharacterList()
					.Where( ch => {
						// 探索出力しないキャラがいる
						if( System.Array.IndexOf( hideCharacterMids, ch.id ) != -1 ) {
							// Hidden ids are dropped first; every keyword must then appear in the
							// name.
							return false;
						}
						var cname = ch.name.ToLower();
						foreach( var text in texts ) {
							if( cname.IndexOf( text ) == -1 ) {
								return false;
							}
						}
						return true;
					} )
					.Select( ch => ch.id )
			);

			// equipment
			accsMidList.AddRange(
				MonoSingleton<DataManager>.instance.AllEquipmentList()
					.Where( ac => {
						// 探索出力しないキャラがいる
						if( System.Array.IndexOf( hideAccessoryMids, ac.id ) != -1 ) {
							return false;
						}
						var aname = ac.name.ToLower();
						foreach( var text in texts ) {
							if( aname.IndexOf( text ) == -1 ) {
								return false;
							}
						}
						return true;
					} )
					.Select( ac => ac.id )
			);
			// allSkillList is a deferred query, so this section and the skill section each rerun
			// the keyword filter. A nonzero acceMid marks a skill as an accessory effect, adding
			// that accessory to the results.
			accsMidList.AddRange(
				allSkillList
					.Where( sk => {
						if( sk.acceMid == 0 ) {
							return false;
						}
						// 探索出力しないキャラがいる
						if( System.Array.IndexOf( hideAccessoryMids, sk.acceMid ) != -1 ) {
							return false;
						}
						return true;
					} )
					.Select( sk => sk.acceMid )
					);
			// An accessory found by name and through a skill appears twice; Distinct keeps first
			// occurrences, so [500, 501, 500] becomes [500, 501].
			accsMidList = accsMidList.Distinct().ToList();

			// skill
			skillIdList.AddRange(
				allSkillList
					.Where( sk => {
						// 探索出力しないスキルがいる
						if( System.Array.IndexOf( hideSkillids, sk.id ) != -1 ) {
							return false;
						}
						// null skill
						if( sk.attr == 0 ) {
							return false;
						}
						// 装備効果
						if( sk.acceMid != 0 ) {
							return false;
						}
						// スキルキャラ
						if( sk.type == 2 && sk.level == 0 ) {
							return false;
						}
						return true;
					} )
					.Select( sk => sk.id )
			);

			// Dismissed by the loader's onLoad handler once ConvertSetData starts a load.
			MonoSingleton<SceneManager>.instance.ShowLoading( false, loadingType: Loading.TYPE.CONNECT );
			if( this.selectedSearchType == SEARCH_TYPE.MASTER_DATA ) {
				this.ShowMasterData( charMidList, accsMidList, skillIdList );
			} else {
				this.LoadUserData( charMidList, accsMidList, skillIdList );
			}
		}

		/// <summary>
		/// Sends the three id lists to the search endpoint and builds display data from whichever
		/// of chars, accss and skills the reply holds; skill entries become character icons ordered
		/// by skill type, then rarity descending, then attribute.
		/// </summary>
		void LoadUserData( System.Collections.Generic.List<long> charMidList, System.Collections.Generic.List<long> accsMidList, System.Collections.Generic.List<int> skillIdList ) {
			var service = new ProtocolService.DefaultService();
			service.url = "book/search/";
			service.request.param.Add( "cmids", charMidList.ToArray() );
			service.request.param.Add( "amids", accsMidList.ToArray() );
			service.request.param.Add( "skids", skillIdList.ToArray() );
			service.onRecieveResponse += (response) => {
				System.Collections.Generic.List<object> showDataList = new System.Collections.Generic.List<object>();
				var res = service.responseObject.param;
				object param;
				if( res.TryGetValue( "chars", out param ) ) {
					showDataList.AddRange(
						(param as object[])
						.Select( p => {
							var data = new CharacterIconBase.Data( p as System.Collections.Generic.IDictionary<string, object> );
							this.charAsset.AddLoadMasterId( data.mid );
							return data;
						} )
						.OrderByDescending( ch => ch.rare )
						.ThenBy( ch => ch.attr )
						.Select( ch => (object)ch )
					);
				}
				if( res.TryGetValue( "accss", out param ) ) {
					showDataList.AddRange(
						(param as object[])
						.Select( p => {
							var data = new AccessoryIconBase.Data( p as System.Collections.Generic.IDictionary<string, object> );
							this.accsAsset.AddLoadMasterId( data.mid );
							return data;
						} )
						.OrderByDescending( ac => ac.rare )
						.Select( ac => (object)ac )
					);
				}
				if( res.TryGetValue( "skills", out param ) ) {
					showDataList.AddRange(
						(param as object[])
						.Select( p => {
							var data = new CharacterIconBase.Data( p as System.Collections.Generic.IDictionary<string, object> );
							this.charAsset.AddLoadMasterId( data.mid );
							return data;
						} )
						.OrderBy( ch => MonoSingleton<DataManager>.instance.GetSkill2( ch.skillid ).type )
						.ThenByDescending( ch => ch.rare )
						.ThenBy( ch => ch.attr )
						.Select( ch => (object)ch )
					);
				}
				this.ConvertSetData( showDataList );
			};
			service.isLoading = false;
			ProtocolManager.Request( service );
		}
		/// <summary>
		/// Builds icon data directly from master data as dictionaries of string fields; ids with no
		/// master record are logged and dropped.
		/// </summary>
		void ShowMasterData( System.Collections.Generic.List<long> charMidList, System.Collections.Generic.List<long> accsMidList, System.Collections.Generic.List<int> skillIdList ) {
			System.Collections.Generic.List<object> showDataList = new System.Collections.Generic.List<object>();
			// char
			showDataList.AddRange(

				charMidList
				.Select( id => {
					var chara = MonoSingleton<DataManager>.instance.GetCharacter( id );
					if( chara == null ) {
						UnityEngine.Debug.LogError( "no char:" + id );
						return null;
					}
					var param = new System.Collections.Generic.Dictionary<string, object>();
					param.Add( "mid", id.ToString() );
					param.Add( "rare", chara.rare.ToString() );
					param.Add( "attr", chara.attr.ToString() );
					charAsset.AddLoadMasterId( id );
					return new CharacterIconBase.Data( param );
				} )
				.Where( ch => ch != null )
				.OrderByDescending( ch => ch.rare )
				.ThenBy( ch => ch.attr )
				.Select( ch => (object)ch )
			);

			// acce
			showDataList.AddRange(
				accsMidList
				.Select( id => {
					var acce = MonoSingleton<DataManager>.instance.GetEquipment( id );
					if( acce == null ) {
						UnityEngine.Debug.LogError( "no acce:" + id );
						return null;
					}
					var param = new System.Collections.Generic.Dictionary<string, object>();
					param.Add( "mid", id.ToString() );
					param.Add( "rare", acce.rare.ToString() );
					accsAsset.AddLoadMasterId( id );
					return new AccessoryIconBase.Data( param );
				} )
				.Where( ac => ac != null )
				.OrderByDescending( ac => ac.rare )
				.Select( ac => (object)ac )
			);


			var skl = skillIdList.Select( skid => MonoSingleton<DataManager>.instance.GetSkill2( skid ) );
			// normal skill
			showDataList.AddRange(
				skl
				.Where( sk => sk.type == 1 )
				.Select( sk => {
					// Type 1 skills give one icon each, using the card ConvertFromSkillToCard
					// returns; the skill's rarity, not the card's, drives ordering.
					var chara = MonoSingleton<DataManager>.instance.ConvertFromSkillToCard( sk );
					if( chara == null ) {
						UnityEngine.Debug.LogError( sk.id + ":" + sk.name );
						return null;
					}
					var param = new System.Collections.Generic.Dictionary<string, object>();
					param.Add( "mid", chara.id.ToString() );
					param.Add( "attr", chara.attr.ToString() );
					param.Add( "rare", sk.rare );
					param.Add( "skillid", sk.id.ToString() );
					charAsset.AddLoadMasterId( chara.id );
					return new CharacterIconBase.Data( param );
				} )
				.Where( sk => sk != null )
				.OrderByDescending( sk => sk.rare )
				.ThenBy( sk => sk.attr )
				.Select( sk => (object)sk )
			);
			// end skill
			showDataList.AddRange(
				skl
				.Where( sk => sk.type == 2 )
					.Select( ab => ab.group )
					.Distinct()
					.Select( group => MonoSingleton<DataManager>.instance.GetGroupSkill2List( group ).Where( ab => ab.level == 1 ).ToArray() )
					.Where( array => array != null && array.Length > 0 )
					.Select( array => array[ 0 ] )
					.Select( ab => {
						// Type 2 skills collapse to one icon per group using its level-1 skill:
						// matches at levels 2 and 3 of one group give a single icon, and a group
						// with no level-1 entry gives none.
						var chara = MonoSingleton<DataManager>.instance.ConvertFromSkillToCard( ab );
						if( chara == null ) {
							UnityEngine.Debug.LogError( ab.id + ":" + ab.name );
							return null;
						}
						var param = new System.Collections.Generic.Dictionary<string, object>();
						param.Add( "mid", chara.id.ToString() );
						param.Add( "attr", chara.attr.ToString() );
						param.Add( "rare", ab.rare );
						param.Add( "skillid", ab.id.ToString() );
						charAsset.AddLoadMasterId( chara.id );
						return new CharacterIconBase.Data( param );
					} )
					.Where( ab => ab != null )
					.OrderByDescending( ab => ab.rare )
					.ThenBy( ab => ab.attr )
					.Select( ab => (object)ab )
			);
			this.ConvertSetData( showDataList );
		}

		/// <summary>
		/// Packs entries in order into five-slot rows, keeping a trailing partial row padded with
		/// nulls: 12 items give rows of 5, 5 and 2, so contents gains 3 rows. Load then fetches the
		/// assets registered while building the list.
		/// </summary>
		void ConvertSetData( System.Collections.Generic.List<object> showDataList ) {
			var temp = new object[ 5 ];
			foreach( var data in showDataList ) {
				if( temp[ 0 ] == null ) {
					temp[ 0 ] = data;
				} else if( temp[ 1 ] == null ) {
					temp[ 1 ] = data;
				} else if( temp[ 2 ] == null ) {
					temp[ 2 ] = data;
				} else if( temp[ 3 ] == null ) {
					temp[ 3 ] = data;
				} else if( temp[ 4 ] == null ) {
					temp[ 4 ] = data;
					contents.Add( temp );
					temp = new object[ 5 ];
				}
			}
			if( temp[ 0 ] != null ) {
				contents.Add( temp );
			}
			this.loader.Load( true );
		}

		/// <summary>
		/// realIndex selects the row in contents; the item may be recycled, so Init resets all five
		/// slots.
		/// </summary>
		void OnInitializeItem( UnityEngine.GameObject go, int wrapIndex, int realIndex ) {
			var m = go.GetComponent<SearchGameDataResultListItemPrefab>();
			m.Init( this.loader, this.contents[ realIndex ] );
		}
		#endregion

		#region Buttons
		/// <summary>
		/// Goes through the same repeat check, so tapping again with unchanged text and mode does
		/// nothing.
		/// </summary>
		public void OnTapSearchExecuteButton() {
			this.SearchMasterData( this.input.value );
		}

		public void OnClose() {
			MonoSingleton<SceneManager>.instance.RemoveScene( SceneId.SearchGameData );
		}
		#endregion
	}
}
