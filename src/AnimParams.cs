/*
 * Caches the integer ids that Unity's Animator uses in place of parameter and state name strings,
 * so callers can pass an int to calls such as SetFloat or SetBool, or compare it with a state
 * hash, without hashing a string each time. Three static holder classes split the ids by kind:
 * float parameters, bool parameters and qualified state paths. Each class fills its read-only
 * properties in a static constructor. The runtime runs that constructor once, before the first
 * read of any member, so every id is ready on first use and never changes afterwards.
 */
using UnityEngine;

/// <summary>
/// Animator Controllerで使用している
/// アニメーションパラメータ
/// </summary>
public static class AnimFloat
{
	/// <summary>
	/// The strings must match the float parameter names in the Animator Controller character for
	/// character. StringToHash returns a value for any string, so a renamed or misspelled parameter
	/// gives an id that silently matches nothing instead of failing here.
	/// </summary>
	static AnimFloat()
	{
		MoveSpeed = Animator.StringToHash("MoveSpeed");
		Direction = Animator.StringToHash("Direction");
	}
	/// <summary>
	/// Private setters leave the static constructor as the only writer, so these ids stay fixed for
	/// the life of the process.
	/// </summary>
	public static int MoveSpeed { get; private set; }
	public static int Direction { get; private set; }
}

/// <summary>
/// Animator Controllerで使用している
/// アニメーションフラグ
/// </summary>
public static class AnimBool
{
	/// <summary>
	/// Same hashing as AnimFloat but for bool parameters. The properties below are declared in a
	/// different order than they are assigned here, which changes nothing because each one is set
	/// by name.
	/// </summary>
	static AnimBool()
	{
		Moving = Animator.StringToHash("Moving");
		Jumping = Animator.StringToHash("Jumping");
		JumpReady = Animator.StringToHash("JumpReady");
		Jump = Animator.StringToHash("Jump");
		JumpFall = Animator.StringToHash("JumpFall");
		JumpLand = Animator.StringToHash("JumpLand");
		Guard = Animator.StringToHash("Guard");
		DamageHigh = Animator.StringToHash("DamageHigh");
		DamageMiddle = Animator.StringToHash("DamageMiddle");
		DamageLow = Animator.StringToHash("DamageLow");
		Down = Animator.StringToHash("Down");
		DownFall = Animator.StringToHash("DownFall");
		DownLand = Animator.StringToHash("DownLand");
		Die = Animator.StringToHash("Die");
		Piyo = Animator.StringToHash("Piyo");
		AttackStrong = Animator.StringToHash("AttackStrong");
		Attack = Animator.StringToHash("Attack");
		AttackRecovery = Animator.StringToHash("AttackRecovery");
		AttackSwoop = Animator.StringToHash("AttackSwoop");
		AttackDash = Animator.StringToHash("AttackDash");
		AttackShoryuken = Animator.StringToHash("AttackShoryuken");
		AttackShoryukenFall = Animator.StringToHash("AttackShoryukenFall");
		AttackShoryukenLand = Animator.StringToHash("AttackShoryukenLand");
		Win = Animator.StringToHash("Win");
		Lose = Animator.StringToHash("Lose");
		AttackReady = Animator.StringToHash("AttackReady");
	}
	public static int Moving { get; private set; }
	public static int Jumping { get; private set; }
	public static int JumpReady { get; private set; }
	/// <summary>
	/// The parameter "Jump" hashes to a different id from the state path "Jump.Jump" in AnimState,
	/// so an id from this class cannot be compared with a state hash, and the reverse also holds.
	/// </summary>
	public static int Jump { get; private set; }
	public static int JumpFall { get; private set; }
	public static int JumpLand { get; private set; }
	public static int Guard { get; private set; }
	public static int DamageHigh { get; private set; }
	public static int DamageMiddle { get; private set; }
	public static int DamageLow { get; private set; }
	public static int Down { get; private set; }
	public static int DownFall { get; private set; }
	public static int DownLand { get; private set; }
	public static int Die { get; private set; }
	public static int AttackStrong { get; private set; }
	public static int Attack { get; private set; }
	public static int AttackDash { get; private set; }
	public static int AttackSwoop { get; private set; }
	public static int AttackShoryuken { get; private set; }
	public static int AttackShoryukenFall { get; private set; }
	public static int AttackShoryukenLand { get; private set; }
	public static int Piyo { get; private set; }
	public static int Win { get; private set; }
	public static int Lose { get; private set; }
	public static int AttackReady { get; private set; }
	public static int AttackRecovery { get; private set; }
}

/// <summary>
/// Animator Controllerで使用している
/// ステート
/// </summary>
public static class AnimState
{
	/// <summary>
	/// State hashes are taken over "Prefix.StateName" paths, where the prefix is the layer or
	/// sub-state machine that holds the state, for example "Base Layer" for Unity's default layer.
	/// Such a hash equals the full-path hash Unity reports for a state only when both parts match.
	/// Moving a state into another layer or sub-machine, or renaming either part, therefore means
	/// changing the string here.
	/// </summary>
	static AnimState()
	{
		Jump = Animator.StringToHash("Jump.Jump");
		JumpLand = Animator.StringToHash("Jump.JumpLand");
		JumpFall = Animator.StringToHash("Jump.JumpFall");
		JumpReady = Animator.StringToHash("Jump.JumpReady");
		
		Run = Animator.StringToHash("Run.Run");
		RunBack = Animator.StringToHash("Run.RunBack");
		Walk = Animator.StringToHash("Run.Walk");
		WalkBack = Animator.StringToHash("Run.WalkBack");
		
		// Attack3Combo, the Run group and the Impact states have no bool parameter of the same
		// name in AnimBool.
		Attack3Combo = Animator.StringToHash("Attack.Attack3Combo");
		Attack = Animator.StringToHash("Attack.Attack");
		AttackReady = Animator.StringToHash("Attack.AttackReady");
		AttackImpact = Animator.StringToHash("Attack.AttackImpact");
		AttackRecovery = Animator.StringToHash("Attack.AttackRecovery");

		AttackStrong = Animator.StringToHash("AttackStrong.AttackStrong");
		AttackStrongReady = Animator.StringToHash("AttackStrong.AttackStrongReady");
		AttackStrongImpact = Animator.StringToHash("AttackStrong.AttackStrongImpact");
		AttackStrongRecovery = Animator.StringToHash("AttackStrong.AttackStrongRecovery");

		AttackShoryukenReady = Animator.StringToHash("Shoryuken.AttackShoryukenReady");
		AttackShoryuken = Animator.StringToHash("Shoryuken.AttackShoryuken");
		AttackShoryukenFall = Animator.StringToHash("Shoryuken.AttackShoryukenFall");
		AttackShoryukenLand = Animator.StringToHash("Shoryuken.AttackShoryukenLand");

		AttackSwoopReady = Animator.StringToHash("AttackSwoop.AttackSwoopReady");
		AttackSwoop = Animator.StringToHash("AttackSwoop.AttackSwoop");
		AttackSwoopImpact = Animator.StringToHash("AttackSwoop.AttackSwoopImpact");
		AttackSwoopRecovery = Animator.StringToHash("AttackSwoop.AttackSwoopRecovery");

		AttackDashReady = Animator.StringToHash("AttackDash.AttackDashReady");
		AttackDash = Animator.StringToHash("AttackDash.AttackDash");
		AttackDashImpact = Animator.StringToHash("AttackDash.AttackDashImpact");
		AttackDashRecovery = Animator.StringToHash("AttackDash.AttackDashRecovery");

		// These states sit directly in the base layer and not in a sub-state machine, so their
		// prefix is the layer name itself.
		Down = Animator.StringToHash("Base Layer.Down");
		DownLand = Animator.StringToHash("Base Layer.DownLand");
		DownFall = Animator.StringToHash("Base Layer.DownFall");
		DamageHigh = Animator.StringToHash("Base Layer.DamageHigh");
		DamageMiddle = Animator.StringToHash("Base Layer.DamageMiddle");
		DamageLow = Animator.StringToHash("Base Layer.DamageLow");
		Piyo = Animator.StringToHash("Base Layer.Piyo");
		Guard = Animator.StringToHash("Base Layer.Guard");
		
		// Fighting has no bool parameter in AnimBool, so this hash is the only id these classes
		// give for it.
		Fighting = Animator.StringToHash("Base Layer.Fighting");
	}
	
	public static int Jump { get; private set; }
	public static int JumpLand { get; private set; }
	public static int JumpFall { get; private set; }
	public static int JumpReady { get; private set; }
	
	public static int Run { get; private set; }
	public static int RunBack { get; private set; }
	public static int Walk { get; private set; }
	public static int WalkBack { get; private set; }
	
	public static int Attack3Combo { get; private set; }
	public static int AttackReady { get; private set; }
	public static int Attack { get; private set; }
	public static int AttackImpact { get; private set; }
	public static int AttackRecovery { get; private set; }

	public static int AttackStrong { get; private set; }
	public static int AttackStrongReady { get; private set; }
	public static int AttackStrongImpact { get; private set; }
	public static int AttackStrongRecovery { get; private set; }

	public static int AttackShoryukenReady { get; private set; }
	public static int AttackShoryuken { get; private set; }
	public static int AttackShoryukenFall { get; private set; }
	public static int AttackShoryukenLand { get; private set; }

	public static int AttackSwoopReady { get; private set; }
	public static int AttackSwoop { get; private set; }
	public static int AttackSwoopImpact { get; private set; }
	public static int AttackSwoopRecovery { get; private set; }

	public static int AttackDashReady { get; private set; }
	public static int AttackDash { get; private set; }
	public static int AttackDashImpact { get; private set; }
	public static int AttackDashRecovery { get; private set; }

	public static int Down { get; private set; }
	public static int DownLand { get; private set; }
	public static int DownFall { get; private set; }
	public static int DamageHigh { get; private set; }
	public static int DamageMiddle { get; private set; }
	public static int DamageLow { get; private set; }
	public static int Piyo { get; private set; }
	public static int Guard { get; private set; }
	
	public static int Fighting { get; private set; }
}
