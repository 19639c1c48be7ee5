/*
 * Displays one texture thumbnail with a lock icon and a lock overlay sized to it, and forwards
 * Select to the owner's callback.
 */
using UnityEngine;

public class TexView : MonoBehaviour
{
	private const string TexName = "thumbnail_{0}_{1}@sprite";
	public int TexId { get; private set; }

	public delegate void OnSelect(TexView texView);
	public OnSelect OnSelectFunc;

	public UISprite LockIcon;
	public UISprite MaskIcon;
	public UISprite Thumbnai;

	public CharaData Data { get; private set; }

	public void Set(CharaData chara, int texId, bool isUnLock)
	{
		Data = chara;
		TexId = texId;


		// texId serves both as TexId and as an index into Data.TexIds, so it must lie within that
		// array's range.
		Thumbnai.spriteName = string.Format(TexName, Data.Id, Data.TexIds[texId]);
		Thumbnai.MakePixelPerfect();

		LockIcon.gameObject.SetActive(!isUnLock);
		MaskIcon.gameObject.SetActive(!isUnLock);

		LockIcon.spriteName = string.Format("icon_lock_{0}", Data.CharaType);
		LockIcon.MakePixelPerfect();
		Vector2 lockSize = LockIcon.localSize * 0.75f;
		LockIcon.SetDimensions((int)lockSize.x, (int)lockSize.y);


		MaskIcon.spriteName = string.Format("overlay_lock_{0}", Data.CharaType);
		MaskIcon.MakePixelPerfect();
		Vector2 thumbnailSize = Thumbnai.localSize;
		// The mask takes the thumbnail's pixel-perfect size so that it covers the thumbnail
		// exactly.
		MaskIcon.SetDimensions((int)thumbnailSize.x, (int)thumbnailSize.y);
	}


	public Vector3 LocalPosition {
		get {
			return transform.localPosition;
		}
	}

	public void Select()
	{
		if(OnSelectFunc != null) {
			OnSelectFunc (this);
		}
	}
}
