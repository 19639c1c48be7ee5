/*
 * Shows a step value as a foreground bar whose width is a fraction of the background width.
 */
using UnityEngine;

public class InfoSlider : MonoBehaviour
{
    public UISprite Foreground;
    public UISprite Background;

    public int NumberSteps = 10;

    private int _height;
    private int _width;

    private float _value;

    void Start() 
    {
        _width = (int)Background.localSize.x;
        _height = (int)Background.localSize.y;

        this.Value = 1;
    }

    public int Value
    {
        get { 
            return (int)(_value * NumberSteps); 
        }
        set { 
            // With 10 steps and a background 200 wide, Value 3 gives a fraction of 0.3 and a bar
            // 60 wide; the bar's height stays the background's.
            _value = (value * 1f / NumberSteps);
            Foreground.SetDimensions((int)(_value * _width), _height);
        }
    }
}
