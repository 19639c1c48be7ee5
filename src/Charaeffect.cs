/*
 * Holds per-mode references to effect prefabs that are set in the Unity inspector. ChargeEffect
 * loads one of these assets from Resources under "CharaEffects/" followed by the player's mode. In
 * the code shown here it instantiates only the charge and chargeFull prefabs.
 */
using UnityEngine;
using DebugUtil;

public class CharaEffect : MonoBehaviour
{
	public GameObject charge;
	public GameObject chargeFull;
	public GameObject normalAttackL;
	public GameObject normalAttackR;
	public GameObject chargeAttackL;
	public GameObject chargeAttackR;
	public GameObject normalDashAttack;
	public GameObject chargeDashAttack;
	public GameObject normalJumpAttack;
	public GameObject chargeJumpAttack;
	public GameObject normalFallAttackL;
	public GameObject normalFallAttackR;
	public GameObject chargeFallAttackL;
	public GameObject chargeFallAttackR;
	public GameObject shot;
	public GameObject chargeShot;
	public GameObject dashShot;
	public GameObject chargeDashShot;
	public GameObject fallShot;
	public GameObject chargeFallShot;
	public GameObject normalPeak;
	public GameObject chargePeak;
    public float ChargeAttackEffectInterval = 10;
}
