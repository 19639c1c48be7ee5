/*
 * Shows a heart count as up to NumberSteps icons plus a capped extra counter, with a countdown
 * label while the count is below full.
 */
using UnityEngine;

public class InfoHeart : MonoBehaviour
{
    public UISprite[] HeartIcons;
    public int NumberSteps { get; private set; }
    public NumberImage ExtraNum;
    public UILabel TimerLabel;

    private int _value;

    void Start() 
    {
        NumberSteps = HeartIcons.Length;
        this.Value = 1;
        this.TimerLabel.text = "0:0";
    }

    public int Value
    {
        get { return _value; }
        set { 

            // Negative values become 0. With 5 icons, a value of 7 shows all 5 hearts and +2, and
            // a value of 120 shows +99.
            _value = value > 0 ? value : 0;

            int heartState = _value >= NumberSteps ? NumberSteps : _value;
            int heartExtra = _value >= NumberSteps ? _value - NumberSteps : 0;
            int extraDisplay = heartExtra > 99 ? 99 : heartExtra;

            ExtraNum.SetNumber(extraDisplay);
            ExtraNum.signType = NumberImage.SignType.Plus;

            // Timer Display
            if (heartState < NumberSteps)
            {
                this.TimerLabel.text = "0:0";

                this.TimerLabel.gameObject.SetActive(true);
                this.ExtraNum.gameObject.SetActive(false);
            } 
            // Extra Heart Display
            else
            {
                this.TimerLabel.gameObject.SetActive(false);

                if (extraDisplay > 0)
                {
                    this.ExtraNum.gameObject.SetActive(true);
                }
                else
                {
                    this.ExtraNum.gameObject.SetActive(false);
                }
            }

            // Remain Heart
            for (int i = 0; i < heartState; ++i)
            {
                HeartIcons[i].gameObject.SetActive(true);
            }

            // Remove Heart
            for (int j = heartState; j < NumberSteps; ++j)
            {
                HeartIcons[j].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only the minutes and seconds components are shown, as two digits each, so 1 h 5 min 30 s
    /// displays as 05:30.
    /// </summary>
    public System.TimeSpan RemainTime
    {
        set
        {
            TimerLabel.text = string.Format("{0:00}:{1:00}", value.Minutes, value.Seconds);
        }
    }
}
