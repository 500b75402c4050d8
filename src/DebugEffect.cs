/*
 * Debug screen that previews camera filter components on a character. OnStartScene asks the server
 * for character IDs, OnReceiveCharaList queues the first ID's bundle and starts the loader, and
 * OnLoadAsset builds the character, shows the main panel and fills the popup with filter names.
 * Picking a name calls OnValueChange, which swaps the filter component on the camera and builds
 * one slider for each public int or float field of the new filter. nameList and filters share
 * indices, so a popup position maps straight to a filter type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;

public class DebugEffect : MonoBehaviour {

	/// <summary>
	/// Filter types offered in the popup. The order matters because InitFilterList copies names in
	/// this order and SetupFields indexes this list with the popup position.
	/// </summary>
	private static List<System.Type> filters = new List<System.Type>() { typeof(CameraFilterPack_AAA_Blood), typeof(CameraFilterPack_AAA_SuperComputer), typeof(CameraFilterPack_AAA_SuperHexagon), typeof(CameraFilterPack_AAA_WaterDrop), typeof(CameraFilterPack_Alien_Vision), typeof(CameraFilterPack_Atmosphere_Snow_8bits), typeof(CameraFilterPack_Blizzard), typeof(CameraFilterPack_Blur_Bloom), typeof(CameraFilterPack_Blur_BlurHole), typeof(CameraFilterPack_Blur_Blurry), typeof(CameraFilterPack_Blur_Dithering2x2), typeof(CameraFilterPack_Blur_DitherOffset), typeof(CameraFilterPack_Blur_Focus), typeof(CameraFilterPack_Blur_GaussianBlur), typeof(CameraFilterPack_Blur_Movie), typeof(CameraFilterPack_Blur_Noise), typeof(CameraFilterPack_Blur_Radial), typeof(CameraFilterPack_Blur_Radial_Fast), typeof(CameraFilterPack_Blur_Regular), typeof(CameraFilterPack_Blur_Steam), typeof(CameraFilterPack_Blur_Tilt_Shift), typeof(CameraFilterPack_Blur_Tilt_Shift_Hole), typeof(CameraFilterPack_Blur_Tilt_Shift_V), typeof(CameraFilterPack_Color_BrightContrastSaturation), typeof(CameraFilterPack_Color_Chromatic_Aberration), typeof(CameraFilterPack_Color_Contrast), typeof(CameraFilterPack_Color_GrayScale), typeof(CameraFilterPack_Color_Invert), typeof(CameraFilterPack_Color_Noise), typeof(CameraFilterPack_Color_RGB), typeof(CameraFilterPack_Color_Sepia), typeof(CameraFilterPack_Color_Switching), typeof(CameraFilterPack_Color_YUV), typeof(CameraFilterPack_Colors_Adjust_ColorRGB), typeof(CameraFilterPack_Colors_Adjust_FullColors), typeof(CameraFilterPack_Colors_Adjust_PreFilters), typeof(CameraFilterPack_Colors_Brightness), typeof(CameraFilterPack_Colors_DarkColor), typeof(CameraFilterPack_Colors_HSV), typeof(CameraFilterPack_Colors_HUE_Rotate), typeof(CameraFilterPack_Colors_NewPosterize), typeof(CameraFilterPack_Colors_Threshold), typeof(CameraFilterPack_Distortion_Aspiration), typeof(CameraFilterPack_Distortion_BigFace), typeof(CameraFilterPack_Distortion_BlackHole), typeof(CameraFilterPack_Distortion_Dissipation), typeof(CameraFilterPack_Distortion_Dream), typeof(CameraFilterPack_Distortion_Dream2), typeof(CameraFilterPack_Distortion_FishEye), typeof(CameraFilterPack_Distortion_Flag), typeof(CameraFilterPack_Distortion_Flush), typeof(CameraFilterPack_Distortion_Half_Sphere), typeof(CameraFilterPack_Distortion_Heat), typeof(CameraFilterPack_Distortion_Lens), typeof(CameraFilterPack_Distortion_Noise), typeof(CameraFilterPack_Distortion_ShockWave), typeof(CameraFilterPack_Distortion_Water_Drop), typeof(CameraFilterPack_Distortion_Wave_Horizontal), typeof(CameraFilterPack_Drawing_BluePrint), typeof(CameraFilterPack_Drawing_CellShading), typeof(CameraFilterPack_Drawing_CellShading2), typeof(CameraFilterPack_Drawing_Comics), typeof(CameraFilterPack_Drawing_Crosshatch), typeof(CameraFilterPack_Drawing_Curve), typeof(CameraFilterPack_Drawing_EnhancedComics), typeof(CameraFilterPack_Drawing_Halftone), typeof(CameraFilterPack_Drawing_Laplacian), typeof(CameraFilterPack_Drawing_Lines), typeof(CameraFilterPack_Drawing_Manga), typeof(CameraFilterPack_Drawing_Manga_Color), typeof(CameraFilterPack_Drawing_Manga_Flash), typeof(CameraFilterPack_Drawing_Manga_FlashWhite), typeof(CameraFilterPack_Drawing_Manga2), typeof(CameraFilterPack_Drawing_Manga3), typeof(CameraFilterPack_Drawing_Manga4), typeof(CameraFilterPack_Drawing_Manga5), typeof(CameraFilterPack_Drawing_NewCellShading), typeof(CameraFilterPack_Drawing_Paper), typeof(CameraFilterPack_Drawing_Paper2), typeof(CameraFilterPack_Drawing_Paper3), typeof(CameraFilterPack_Drawing_Toon), typeof(CameraFilterPack_Edge_BlackLine), typeof(CameraFilterPack_Edge_Edge_filter), typeof(CameraFilterPack_Edge_Golden), typeof(CameraFilterPack_Edge_Neon), typeof(CameraFilterPack_Edge_Sigmoid), typeof(CameraFilterPack_Edge_Sobel), typeof(CameraFilterPack_EXTRA_Rotation), typeof(CameraFilterPack_EXTRA_SHOWFPS), typeof(CameraFilterPack_EyesVision_1), typeof(CameraFilterPack_EyesVision_2), typeof(CameraFilterPack_Film_ColorPerfection), typeof(CameraFilterPack_Film_Grain), typeof(CameraFilterPack_FX_8bits), typeof(CameraFilterPack_FX_8bits_gb), typeof(CameraFilterPack_FX_Ascii), typeof(CameraFilterPack_FX_DarkMatter), typeof(CameraFilterPack_FX_DigitalMatrix), typeof(CameraFilterPack_FX_DigitalMatrixDistortion), typeof(CameraFilterPack_FX_Dot_Circle), typeof(CameraFilterPack_FX_Drunk), typeof(CameraFilterPack_FX_Drunk2), typeof(CameraFilterPack_FX_EarthQuake), typeof(CameraFilterPack_FX_Funk), typeof(CameraFilterPack_FX_Glitch1), typeof(CameraFilterPack_FX_Glitch3), typeof(CameraFilterPack_FX_Grid), typeof(CameraFilterPack_FX_Hexagon), typeof(CameraFilterPack_FX_Hexagon_Black), typeof(CameraFilterPack_FX_Hypno), typeof(CameraFilterPack_FX_InverChromiLum), typeof(CameraFilterPack_FX_Mirror), typeof(CameraFilterPack_FX_Plasma), typeof(CameraFilterPack_FX_Psycho), typeof(CameraFilterPack_FX_Scan), typeof(CameraFilterPack_FX_Screens), typeof(CameraFilterPack_FX_Spot), typeof(CameraFilterPack_FX_ZebraColor), typeof(CameraFilterPack_Glitch_Mozaic), typeof(CameraFilterPack_Glow_Glow), typeof(CameraFilterPack_Glow_Glow_Color), typeof(CameraFilterPack_Gradients_Ansi), typeof(CameraFilterPack_Gradients_Desert), typeof(CameraFilterPack_Gradients_ElectricGradient), typeof(CameraFilterPack_Gradients_FireGradient), typeof(CameraFilterPack_Gradients_Hue), typeof(CameraFilterPack_Gradients_NeonGradient), typeof(CameraFilterPack_Gradients_Rainbow), typeof(CameraFilterPack_Gradients_Stripe), typeof(CameraFilterPack_Gradients_Tech), typeof(CameraFilterPack_Gradients_Therma), typeof(CameraFilterPack_Light_Rainbow), typeof(CameraFilterPack_Light_Rainbow2), typeof(CameraFilterPack_Light_Water), typeof(CameraFilterPack_Light_Water2), typeof(CameraFilterPack_NightVision_4), typeof(CameraFilterPack_NightVisionFX), typeof(CameraFilterPack_Oculus_NightVision1), typeof(CameraFilterPack_Oculus_NightVision2), typeof(CameraFilterPack_Oculus_NightVision3), typeof(CameraFilterPack_Oculus_NightVision5), typeof(CameraFilterPack_Oculus_ThermaVision), typeof(CameraFilterPack_OldFilm_Cutting1), typeof(CameraFilterPack_OldFilm_Cutting2), typeof(CameraFilterPack_Pixel_Pixelisation), typeof(CameraFilterPack_Pixelisation_Dot), typeof(CameraFilterPack_Pixelisation_OilPaint), typeof(CameraFilterPack_Pixelisation_OilPaintHQ), typeof(CameraFilterPack_Real_VHS), typeof(CameraFilterPack_Retro_Loading), typeof(CameraFilterPack_Sharpen_Sharpen), typeof(CameraFilterPack_Special_Bubble), typeof(CameraFilterPack_TV_50), typeof(CameraFilterPack_TV_80), typeof(CameraFilterPack_TV_ARCADE), typeof(CameraFilterPack_TV_ARCADE_2), typeof(CameraFilterPack_TV_Artefact), typeof(CameraFilterPack_TV_BrokenGlass), typeof(CameraFilterPack_TV_BrokenGlass2), typeof(CameraFilterPack_TV_Chromatical), typeof(CameraFilterPack_TV_Chromatical2), typeof(CameraFilterPack_TV_CompressionFX), typeof(CameraFilterPack_TV_Distorted), typeof(CameraFilterPack_TV_LED), typeof(CameraFilterPack_TV_Noise), typeof(CameraFilterPack_TV_Old), typeof(CameraFilterPack_TV_Old_Movie), typeof(CameraFilterPack_TV_Old_Movie_2), typeof(CameraFilterPack_TV_PlanetMars), typeof(CameraFilterPack_TV_Posterize), typeof(CameraFilterPack_TV_Rgb), typeof(CameraFilterPack_TV_Tiles), typeof(CameraFilterPack_TV_Vcr), typeof(CameraFilterPack_TV_VHS), typeof(CameraFilterPack_TV_VHS_Rewind), typeof(CameraFilterPack_TV_Video3D), typeof(CameraFilterPack_TV_Videoflip), typeof(CameraFilterPack_TV_Vintage), typeof(CameraFilterPack_TV_WideScreenCircle), typeof(CameraFilterPack_TV_WideScreenHorizontal), typeof(CameraFilterPack_TV_WideScreenHV), typeof(CameraFilterPack_TV_WideScreenVertical), typeof(CameraFilterPack_VHS_Tracking), typeof(CameraFilterPack_Vision_Aura), typeof(CameraFilterPack_Vision_AuraDistortion), typeof(CameraFilterPack_Vision_Blood), typeof(CameraFilterPack_Vision_Blood_Fast), typeof(CameraFilterPack_Vision_Crystal), typeof(CameraFilterPack_Vision_Drost), typeof(CameraFilterPack_Vision_Hell_Blood), typeof(CameraFilterPack_Vision_Plasma), typeof(CameraFilterPack_Vision_Psycho), typeof(CameraFilterPack_Vision_Rainbow), typeof(CameraFilterPack_Vision_Tunnel), typeof(CameraFilterPack_Vision_Warp), typeof(CameraFilterPack_Vision_Warp2) };

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	public SpineUtility character;

	[SerializeField]
	private UIScrollablePopupList filterList;

	/// <summary>
	/// Camera that receives the filter component; OnCheck also changes its depth.
	/// </summary>
	public Camera camera;

	/// <summary>
	/// Instantiated under grid once per numeric field; SetupFields reads a FieldSlider component
	/// from each instance, so the prefab needs one.
	/// </summary>
	public GameObject fieldprefab;

	public UIGrid grid;

	/// <summary>
	/// Display names parallel to filters: entry i is the type name of filters[i] without the
	/// CameraFilterPack_ prefix.
	/// </summary>
	private List<string> nameList = new List<string>();

	/// <summary>
	/// The panel stays hidden until OnLoadAsset has built the character.
	/// </summary>
	void Awake () {
		main.gameObject.SetActive(false);
	}

	void OnStartScene (object param) {
		ProtocolService.DefaultService ds = new ProtocolService.DefaultService();
		ds.url = "debug/charlist/";
		ds.onRecieveResponse += OnReceiveCharaList;
		ds.request.param.Add("platform", ApplicationManager.platform);
		ds.request.param.Add("language", ApplicationManager.language);
		ds.isLoading = false;
		ProtocolManager.Request(ds);

		// The loading overlay stays up until OnLoadAsset hides it.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	// キャラIDリスト要求のコールバック.
	public void OnReceiveCharaList (ProtocolService.ProtocolServiceBase service) {
		loader.Clear();

		List<string> cidList = new List<string>();

		// ここからはレスポンスをパラメータを見て処理する
		var resParam = service.responseObject.param;
		{
			object param;
			// A response without "chars" leaves cidList empty. Each element is stored in its
			// string form.
			if (resParam.TryGetValue("chars", out param))
			{
				foreach (var item in param as object[])
				{
					cidList.Add(item.ToString());
				}
			}
		}

		loader.Clear();

		// With no IDs nothing is queued, but Load below still runs.
		if (cidList.Count > 0)
		{
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			// Only the first ID is previewed, and it is parsed as an int. For chars [1001, 1002]
			// the asset is set from 1001 and 1002 is ignored.
			character.SetAsset("char", System.Int32.Parse(cidList[0]), "motion");
			// Queues the bundle name that SetAsset derived, so Load fetches it.
			loader.Add(character.asset.assetName);
		}

		loader.Load(true);
	}

	/// <summary>
	/// character.LoadAsset reads from the same loader, so the bundle queued in OnReceiveCharaList
	/// must already be loaded when this runs.
	/// </summary>
	public void OnLoadAsset () {
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f);

		main.gameObject.SetActive(true);

		character.LoadAsset(this.loader);
		character.sortingOrder = -1;
		character.Create(string.Empty);
		character.SetAnimation(CHRANIM.WAIT, true);

		// The filter list is filled last, once the character already exists.
		InitFilterList();
	}

	/// <summary>
	/// Rebuilds nameList from filters, hands it to the popup and selects the first name.
	/// Type.ToString gives the full type name, so CameraFilterPack_TV_VHS becomes TV_VHS.
	/// </summary>
	private void InitFilterList()
	{
		nameList.Clear();
		foreach (var type in filters)
		{
			nameList.Add(type.ToString().Replace("CameraFilterPack_", string.Empty));
		}

		if (nameList.Count > 0)
		{
			// The popup gets this same list, so IndexOf in OnValueChange returns positions that
			// match filters.
			filterList.items = nameList;
			filterList.value = nameList[0];
		}
	}

	/// <summary>
	/// Removes all filter components from the camera and all sliders under grid. For an index in
	/// range it then adds filters[index] to the camera and one slider for each public instance int
	/// or float field. An index out of range, such as -1, leaves the camera unfiltered and the grid
	/// empty. The check uses nameList.Count, so any index is rejected before InitFilterList has
	/// run.
	/// </summary>
	private void SetupFields(int index)
	{
		// camera以下のFilterPackを削除
		var compos = camera.GetComponents<Component>();
		foreach (var compo in compos)
		{
			var type = compo.GetType();
			// Matching on the type-name prefix removes every filter component on the camera, not
			// only the one this screen last added. Unity defers Destroy to the end of the frame,
			// so the old filter is still attached while the new one is added.
			if (type.ToString().StartsWith("CameraFilterPack_"))
			{
				Destroy(compo);
			}
		}

		// grid以下削除
		NGUITools.DestroyChildren(grid.transform);

		if(index >= 0 && index < nameList.Count)
		{
			var type = filters[index];

			// filterをcameraに追加
			var addcomp = camera.gameObject.AddComponent(type);

			// スライダー作成
			var fields = addcomp.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
			foreach (var field in fields)
			{
				// Only float and int fields get a slider; bool, color, vector and other field
				// types are skipped.
				if(field.FieldType == typeof(float) || field.FieldType == typeof(int))
				{
					var obj = NGUITools.AddChild(grid.gameObject, fieldprefab);
					var slider = obj.GetComponent<FieldSlider>();
					// Binds the slider to this field on the newly added component instance.
					slider.SetField(addcomp, field);
				}
			}
		}
		// Runs in both branches, so the grid is laid out again even when it ends up empty.
		grid.Reposition();
	}

	public void OnValueChange()
	{
		try
		{
			// Maps the selected name back to its index. A name not found in items gives -1, which
			// SetupFields treats as clear-only. Any exception thrown during the rebuild is caught
			// and dropped, so the screen stays as far as SetupFields got.
			SetupFields(filterList.items.IndexOf(filterList.value));
		}
		catch(System.Exception)
		{
		}
	}

	public void OnCheck(UIToggle toggle)
	{
		// Checked sets depth 6 and unchecked sets depth 1. Cameras with higher depth render later,
		// so this moves the filter camera above or below any camera whose depth lies between the
		// two.
		camera.depth = toggle.value ? 6 : 1;
	}

	void OnPress(bool isDown)
	{
		if (isDown)
		{
			// Closes the popup list when a press begins on this object.
			filterList.CloseSelf();
		}
	}
}
