/*
 * Spawns effect prefabs at positions and directions given by gameplay code through the shared
 * static Instance. Only while RollbackManager.IsRollback is true, it records each spawned object's
 * BashDeadTime in a fixed buffer. __RB__FixedUpdate steps the recorded effects by Global.deltaTime
 * during rollback. OnRollbackFinished then finalizes them all and empties the buffer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : BaseAction
{
	/// <summary>
	/// Count of used slots in _rollbackGeneratedEffects; reset to 0 only by OnRollbackFinished.
	/// </summary>
	private int _effectSize;
	private BashDeadTime[] _rollbackGeneratedEffects = new BashDeadTime[256];
	public GameObject[] textPrefab;
	public GameObject impactGuard;
	public GameObject chargeFullTextEffect;
	public GameObject impactHit;
	public GameObject impactHitStrong;
	public GameObject impactLastHit;
	public GameObject landEffect;
	public GameObject jumpLandEffect;
	public GameObject jumpAirEffect;
	public GameObject dashEffect;
	public GameObject swoopLandEffect;
	public GameObject guardEffect;
	public GameObject dizzEffect;

	public GameObject Sway;
	public GameObject HitSmoke;
	public GameObject DashTurn;
	public GameObject Run;

	/// <summary>
	/// Object names already reported as lacking BashDeadTime, so each name is logged once.
	/// </summary>
	private HashSet<string> _errorObjectLog = new HashSet<string>();

	/// <summary>
	/// Cache of loaded CharaEffect assets keyed by character name, filled on first use by
	/// AttackEffect.
	/// </summary>
	private Dictionary<string, CharaEffect> charaTable = new Dictionary<string, CharaEffect>();
	
	public static EffectManager Instance
	{
		get
		{
			return SingleInstance<EffectManager>.Instance;
		}
	}

	private void AddEffect(GameObject go)
	{
		var bashDeadTime = go.GetComponent<BashDeadTime>();
		// Effects without BashDeadTime can't be stepped or finalized, so they stay out of the
		// buffer and run untracked.
		if (bashDeadTime == null)
		{
			if (_errorObjectLog.Contains(go.name))
			{
				// log already printed
				return;
			}
			var errorLog = string.Format("BashDeadTime is needed for {0}", go.name);
			Debug.LogError(errorLog);
			LiveDebug.Log(errorLog);
			_errorObjectLog.Add(go.name);
			return;
		}
		// The +1 means at most 255 of the 256 slots fill: with 255 stored, 256 >= 256 rejects the
		// next effect, which then runs untracked.
		if (_effectSize + 1 >= _rollbackGeneratedEffects.Length)
		{
			Debug.LogError(string.Format("Length exceeds buffer {0} -- {1}", _effectSize, _rollbackGeneratedEffects.Length));
			return;
		}
		_rollbackGeneratedEffects[_effectSize++] = bashDeadTime;
	}
	
	public static void AttackEffect(Transform tr, Vector3 dir, string charaName, bool charged)
	{
		// The asset is loaded from Resources/CharaEffects/<charaName> once per name and reused
		// after.
		if (!Instance.charaTable.ContainsKey(charaName)) {
			Instance.charaTable[charaName] = Resources.Load("CharaEffects/" + charaName, typeof(CharaEffect)) as CharaEffect;
		}
		
		GameObject go;
		// Positive dir.x selects the L prefab and anything else, including zero, the R prefab;
		// charged picks the charge variants.
		if (charged) {
			if (dir.x > 0) {
				go = Instance.charaTable[charaName].chargeAttackL;
			} else {
				go = Instance.charaTable[charaName].chargeAttackR;
			}
		} else {
			if (dir.x > 0) {
				go = Instance.charaTable[charaName].normalAttackL;
			} else {
				go = Instance.charaTable[charaName].normalAttackR;
			}
		}
		
		var ef = Instance.Instantiate(go, tr.position, Quaternion.identity) as GameObject;
		ef.transform.LookAt(tr.position + dir);
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(ef);
		}
	}

	public static void InasiEffect(Vector3 pos, Vector3 dir)
	{
		var ef = Instance.Instantiate(Instance.Sway.gameObject, pos, Quaternion.identity) as GameObject;
		ef.transform.LookAt(pos + dir);
		
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(ef);
		}
	}

	public static void ImpactTextEffect(Transform tr, AttackType _type)
	{
		// Sword uses textPrefab[0], Shot textPrefab[1], and every other type textPrefab[2], so the
		// array needs at least three entries.
		var index = 2;
		if(_type == AttackType.Sword) {
			index = 0;
		} else if(_type == AttackType.Shot) {
			index = 1;
		}
		
		var go = Instance.Instantiate(Instance.textPrefab[index].gameObject,
			tr.position + Vector3.up * 1.5f + Vector3.right,
			Quaternion.identity) as GameObject;
		
		go.transform.localScale = Vector3.one * 1.2f;
		go.animation.Play();
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(go);
		}
	}

	public static void ChargeFullTextEffect(GameObject targetObject, Vector3 displacement)
	{
		var go = Instance.Instantiate(Instance.chargeFullTextEffect.gameObject, targetObject.transform.position + displacement, Quaternion.identity) as GameObject;
		// Parenting keeps the text at the same offset from the target as it moves, and BillBoard
		// is given the camera to face.
		go.transform.parent = targetObject.transform;
		var billboard = go.GetComponent<BillBoard>();
		billboard.Camera = BashCamera.instance.camera;
		go.animation.Play();
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(go);
		}
	}

	public static void ImpactGuardEffect(Transform tr, Vector3 dir, BasePlayer player)
	{
		// Moves the passed transform itself, against the sign of dir.x, by 1 - GuardPoint * 0.3
		// units: GuardPoint 0 moves it 1 unit, GuardPoint 2 moves it 0.4. The effect is then
		// spawned at the moved position.
		if(dir.x > 0) {
			tr.position -= Vector3.right * (1f - player.GuardPoint * 0.3f);
		} else {
			tr.position += Vector3.right * (1f - player.GuardPoint * 0.3f);
		}
		// Calls any GuardImpact method on the object's components; having no receiver is allowed.
		tr.gameObject.SendMessage("GuardImpact", SendMessageOptions.DontRequireReceiver);
		BashCamera.instance.GuardShake(0.2f, 0.2f);
		
		var go = Instance.Instantiate(Instance.impactGuard.gameObject, tr.position, Quaternion.identity) as GameObject;
		go.transform.LookAt(tr.position + dir);
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(go);
		}
	}

	public static void ImpactHitEffect(Vector3 pos, Vector3 dir)
	{
		// The spawn point is pushed a third of a unit along dir, whatever dir's length: dir
		// (6,0,0) gives pos + (0.33,0,0).
		var go = Instance.Instantiate(Instance.impactHit.gameObject, pos + (dir.normalized / 3f), Quaternion.identity) as GameObject;
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(go);
		}
	}
	public static void ImpactHitStrongEffect(Vector3 pos, Vector3 dir)
	{
		var go = Instance.Instantiate(Instance.impactHitStrong.gameObject, pos + (dir.normalized / 3f), Quaternion.identity) as GameObject;
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(go);
		}
	}
	public static void ImpactLastHitEffect(Vector3 pos, Vector3 dir)
	{
		var go = Instance.Instantiate(Instance.impactLastHit.gameObject, pos + (dir.normalized / 3f), Quaternion.identity) as GameObject;
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(go);
		}
	}

	public static void JumpLandEffect(Vector3 pos, Vector3 dir)
	{
		var go = Instance.Instantiate(Instance.jumpLandEffect.gameObject, pos, Quaternion.identity) as GameObject;
		go.transform.LookAt(pos + dir);
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(go);
		}
	}

	public static void LandEffect(Vector3 pos, Vector3 dir)
	{
		var go = Instance.Instantiate(Instance.landEffect.gameObject, pos, Quaternion.identity) as GameObject;
		go.transform.LookAt(pos + dir);
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(go);
		}
	}

	public static void JumpAirEffect(Vector3 pos)
	{
		var go = Instance.Instantiate(Instance.jumpAirEffect.gameObject, pos, Quaternion.identity) as GameObject;
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(go);
		}
	}

	public static void DashEffect(BasePlayer player, Vector3 dir)
	{
		// Spawned at the origin, then moved to the player's current position and faced along dir.
		var effect = Instance.Instantiate(Instance.dashEffect.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
		var pos = player.transform.position;
		effect.transform.position = pos;
		effect.transform.LookAt(effect.transform.position + dir);
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(effect);
		}
	}

	public static void DashTurnEffect(BasePlayer player, Vector3 dir)
	{
		var effect = Instance.Instantiate(Instance.DashTurn.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
		var pos = player.transform.position;
		effect.transform.position = pos;
		effect.transform.LookAt(effect.transform.position + dir);
		
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(effect);
		}
	}

	public static void RunEffect(BasePlayer player, Vector3 dir)
	{
		var effect = Instance.Instantiate(Instance.Run.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
		var pos = player.transform.position;
		effect.transform.position = pos;
		effect.transform.LookAt(effect.transform.position + dir);
		
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(effect);
		}
	}

	public static void SwoopLandEffect(Vector3 pos)
	{
		var go = Instance.Instantiate(Instance.swoopLandEffect.gameObject, pos, Quaternion.identity) as GameObject;
		if (RollbackManager.IsRollback)
		{
			Instance.AddEffect(go);
		}
	}
	
	internal override void __RB__FixedUpdate()
	{
		base.__RB__FixedUpdate();
		// Only during rollback are recorded effects stepped, each by one Global.deltaTime per
		// fixed update.
		if (RollbackManager.IsRollback)
		{
			for (var i = 0; i < _effectSize; i++)
			{
				// A destroyed Unity object compares equal to null, so a slot whose effect was
				// destroyed elsewhere is skipped and logged.
				if (_rollbackGeneratedEffects[i] != null)
				{
					_rollbackGeneratedEffects[i].Simulate(Global.deltaTime);
				}
				else
				{
					Debug.LogError("Some effect has been destroyed outside the system");
				}
			}
		}
	}

	internal override void OnRollbackFinished()
	{
		base.OnRollbackFinished();
		// Runs without checking IsRollback. Every recorded effect is finalized once, then the
		// count reset lets the next rollback reuse slots from index 0 without clearing old
		// references.
		for (var i = 0; i < _effectSize; i++)
		{
			if (_rollbackGeneratedEffects[i] != null)
			{
				_rollbackGeneratedEffects[i].Finalize();
			}
			else
			{
				Debug.LogError("Some effect has been destroyed outside the system");
			}
		}
		_effectSize = 0;
	}

	public override void DebugState (List<object> list)
	{

	}
}
