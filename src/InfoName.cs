/*
 * Shows a name as a sprite and fades it in each time the sprite changes.
 */
using UnityEngine;

public class InfoName : MonoBehaviour {

    public UISprite UISprite;

	void Start () {
	
	}

    void Update()
    {

    }

    public string Value
    {
        get
        {
            return this.UISprite.spriteName;
        }
        set
        {
            UISprite.spriteName = value;
            // Resizes the widget to the new sprite's native size, then fades it in from
            // transparent over 0.25 s.
            UISprite.MakePixelPerfect();

            OnChangeAnim();
        }
    }

    private void OnChangeAnim()
    {
        this.UISprite.alpha = 0f;

        TweenAlpha.Begin(this.UISprite.gameObject, 0.25f, 1f);
    }
}
