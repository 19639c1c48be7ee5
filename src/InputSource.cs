using UnityEngine;

/// <summary>
/// A fighter's controls. inputType[0] (set in the inspector: the own fighter OSD, the rival NETWORK)
/// says which of InputSourceManager's tables this fighter reads. The flick directions and Attack read
/// as held; the ...ButtonUp members are true in the step a button is let go.
/// </summary>
public class InputSource : MonoBehaviour
{
	public InputSourceManager.InputType[] inputType;

	public static InputSource GetComponentFor(GameObject go)
	{
		return go.GetComponent<InputSource>();
	}

	public void ChangeInputType(InputSourceManager.InputType type)
	{
		inputType = new InputSourceManager.InputType[] { type };
	}

	public float Horizontal { get { return InputSourceManager.GetAxis(this, "Horizontal"); } }
	public float Vertical { get { return InputSourceManager.GetAxis(this, "Vertical"); } }

	public bool Attack { get { return InputSourceManager.GetButton(this, "Attack"); } }
	public bool AttackButtonUp { get { return InputSourceManager.GetButtonUp(this, "Attack"); } }

	public bool AttackUp { get { return InputSourceManager.GetButton(this, "AttackUp"); } }
	public bool AttackDown { get { return InputSourceManager.GetButton(this, "AttackDown"); } }
	public bool AttackLeft { get { return InputSourceManager.GetButton(this, "AttackLeft"); } }
	public bool AttackRight { get { return InputSourceManager.GetButton(this, "AttackRight"); } }

	public bool AttackLeftButtonUp { get { return InputSourceManager.GetButtonUp(this, "AttackLeft"); } }
	public bool AttackRightButtonUp { get { return InputSourceManager.GetButtonUp(this, "AttackRight"); } }
}
