// One on-screen button event: the button's name, or an axis name with its value.
public class InputButtonParam
{
	public string buttonName;
	public bool isAxis;
	public float axisValue;
}
