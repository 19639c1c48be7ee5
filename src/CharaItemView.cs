/*
 * Displays one character thumbnail in the selection list with its selection indicator, lock icon
 * and lock mask, and reports clicks through OnClickFunc. Setting Data picks sprites by character
 * id and type, and sizes the overlays from the thumbnail's native size. Depth, IsLock and IsSelect
 * then control stacking and which overlays are visible.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class CharaItemView : MonoBehaviour
{
    public delegate void OnClickCallback(CharaItemView v);
    public OnClickCallback OnClickFunc = null;

    #region Object Components and Settings
    
	public UISprite Image;
	public UISprite Indicator;
	public UISprite Lock;
	public UISprite Mask;
	public Vector3 Scale;
	public EaseType AnimType;

	private UICenterOnClickEx _uiCenterOnClick;

	void Awake()
	{
		_uiCenterOnClick = GetComponent<UICenterOnClickEx>();
	}

	public void DoClickToCenter()
	{
		// Items without a UICenterOnClickEx component ignore this call.
		if(_uiCenterOnClick != null)
		{
			_uiCenterOnClick.OnClick();
		}
	}
	
    #endregion

    #region  Unit Data

    private CharaData _data;

    public CharaData Data
    {
        get { return _data; }

        set
        {
            _data = value;

			// Thumbnail names are 1-based (Id 0 uses "tumbnail_1@sprite"), while the overlays are
			// chosen by CharaType.
			Image.spriteName = string.Format("tumbnail_{0}@sprite", _data.Id + 1);
            Indicator.spriteName = string.Format("overlay_thumbnail_{0}", _data.CharaType);
            Lock.spriteName = string.Format("icon_lock_{0}", _data.CharaType);
			Mask.spriteName = string.Format("overlay_lock_{0}", _data.CharaType);

			Image.MakePixelPerfect();
			Lock.MakePixelPerfect();
			_size = Image.localSize;
			
			Mask.SetDimensions((int)_size.x, (int)_size.y);

			// Example: an 80 x 80 thumbnail gives an 80 x 80 mask and a 100 x 100 indicator that
			// frames the image.
			_size *= 1.25f;

			Indicator.SetDimensions((int)_size.x, (int)_size.y);
        }
    }
	
    #endregion

	Vector2 _size;

	private int _depth;

	public int Depth
	{
		get { return _depth; }
		set 
		{
			// Each item takes four consecutive depths, drawing the image first, then the mask, the
			// lock and the indicator on top.
			_depth = value;
			Image.depth = _depth;
			Mask.depth = _depth + 1;
			Lock.depth = _depth + 2;
			Indicator.depth = _depth + 3;
		}
	}

    private bool _isLock;

    public bool IsLock
    {
        get { return _isLock; }
        set
        {
            _isLock = value;
            Mask.gameObject.SetActive(_isLock);
            Lock.gameObject.SetActive(_isLock);
        }
    }

    public void OnClick()
    {
        if (OnClickFunc != null)
        {
            OnClickFunc(this);
        }
    }

    private bool _isSelect;

    public bool IsSelect
    {
        get { return _isSelect; }
        set
        {
            _isSelect = value;
            Indicator.gameObject.SetActive(_isSelect);
        }
    }

    Tweener _tweener;
}
