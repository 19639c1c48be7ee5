using UnityEngine;

/// <summary>
/// Sits on each fighter and, before the model is loaded, sets the fighter's controllers from the
/// character master data of the chosen character and texture variant (texNo 1-3 reads the _1.._3
/// columns): shot fighters ("Attack Type" Shot) fire shots for their normal, rush and fall attacks;
/// Attack is the normal attack's strength, Speed the walking speed, Defense the guard's defense point.
/// </summary>
public class LoadMasterData : MonoBehaviour
{
	public void AutoSetupCharaData(string mode, int texNo)
	{
		CharaData data = new CharaData(Beltelio.Singleton<CharaMasterData>.Instance.DataList.Find(x => x.Mode == mode));
		data.TexId = texNo - 1;

		bool useShot = data.AttackType == AttackType.Shot;
		AttackController attack = GetComponent<AttackController>();
		attack.UseShot = useShot;
		attack.Attack = data.Attack;
		GetComponent<RushAttackController>().RushAttackUseShot = useShot;
		GetComponent<FallAttackController>().FallAttackUseShot = useShot;

		GetComponent<MoveController>().moveSpeed = data.Speed;
		GetComponent<GuardController>().DefensePoint = data.Defense;
	}
}
