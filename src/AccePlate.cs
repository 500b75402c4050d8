/*
 * Shows an accessory illustration plate that the user can tilt around its X axis by dragging;
 * after release, Update eases it back level. AddAssets queues the bundle for an id, and
 * OnLoadAssets must run after the loader finishes to assign the texture.
 */
using UnityEngine;

public class AccePlate : MonoBehaviour
{
	[SerializeField] UISprite frame;
	[SerializeField] UITexture plate;
	[SerializeField] TweenRotation tweenRot;

	public void AddAssets(AssetBundleLoader loader, int mid)
	{
		loader.Add("accs_illust/" + mid);
	}

	public void OnLoadAssets(AssetBundleLoader loader, int mid, int rarity)
	{
		plate.mainTexture = loader.LoadObject("accs_illust/" + mid, "Plate.png") as Texture2D;
	}

	Vector2 deltaStart;
	Vector2 deltaPosition;
	bool inDrag = false;

	private void OnDragStart()
	{
		Vector2 uiPosition = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition );
		// Drag origin in the plate's local space, so later offsets are measured from where the
		// touch began.
		deltaStart = transform.InverseTransformPoint(uiPosition);
		inDrag = true;
	}

	private void OnDrag(Vector2 delta)
	{
		Vector2 uiPosition = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition );
		Vector2 local = transform.InverseTransformPoint(uiPosition);
		deltaPosition.x = local.x - deltaStart.x;
		deltaPosition.y = local.y - deltaStart.y;
		// Example: offsets of 20 and 10 sum to 30; times 0.5 and Unity's radians-to-degrees factor
		// gives about 859.4, and times 0.01 gives a tilt of about 8.6 degrees.
		float num = deltaPosition.x + deltaPosition.y ;
		num = num * 0.5f * (57.29578f);
		plate.gameObject.transform.localRotation = Quaternion.Euler(num * 0.01f, 0, 0);
	}

	private void OnDragEnd()
	{
		inDrag = false;
	}

	private void Update()
	{
		if (!inDrag)
		{
			if (plate.gameObject.transform.localEulerAngles.x != 0)
			{
				var quaternion = plate.gameObject.transform.localRotation;
				// Moves the quaternion's x component 0.05 per frame toward zero and clamps it so
				// it never overshoots, e.g. 0.12, 0.07, 0.02, 0.
				if (quaternion.x < 0f)
				{
					quaternion.x += 0.05f;
					if (quaternion.x > 0) quaternion.x = 0;
				}else
				{
					quaternion.x -= 0.05f;
					if (quaternion.x < 0) quaternion.x = 0;
				}
				plate.gameObject.transform.localRotation = quaternion;
			}
		}
	}
}
