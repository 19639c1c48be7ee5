/*
 * Shows a rank by turning on the first Value star icons and turning the rest off.
 */
using UnityEngine;

public class InfoRank : MonoBehaviour
{
    public UISprite[] StarIcons;
    public int NumberSteps { get; private set; }

    private int _value;

    void Start() 
    {
        NumberSteps = StarIcons.Length;
        this.Value = 1;
    }

    public int Value
    {
        get { return _value; }
        set {
            // Values above the number of stars are ignored and leave the previous display. For
            // example, with 3 stars, setting 2 shows two stars and setting 5 changes nothing.
            if (value <= NumberSteps)
            {
                _value = value;

                for (int i = 0; i < _value; ++i)
                {
                    StarIcons[i].gameObject.SetActive(true);
                }

                for (int j = _value; j < NumberSteps; ++j)
                {
                    StarIcons[j].gameObject.SetActive(false);
                }
            }
        }
    }
}
