/*
 * Exposes a UISlider's 0 to 1 value on a 0 to NumberSteps scale. For example, with 5 steps a Value
 * of 2 sets the slider to 0.4.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class FillSlider : MonoBehaviour
{
    private UISlider _slider;

    public int NumberSteps = 5;

    public float Value
    {
        get
        {
            return _slider.value * NumberSteps;
        }
        set
        {
            _slider.value = value / NumberSteps;
        }
    }

    private void Start()
    {
        _slider = GetComponent<UISlider>();
    }
}
