/*
 * Tracks a character's hit points from 100 down to a floor of 0 and pushes each change to the top
 * bar. Each fixed step it declares the match result once the character falls below y -7.
 */
using UnityEngine;
using System.Collections.Generic;

public class HPController : BaseAction {
	
	private float _hp = 0f;
	public float HP {
		get { return _hp; }
	}
	
	/// <summary>
	/// GetDamage(0) only pushes the reset value to the bar.
	/// </summary>
	public void ResetHP() {
		_hp = 100f;
		GetDamage(0f);
	}
	
	public void GetDamage(float point) {
		_hp -= point;
		if (_hp < 0f) {
			_hp = 0f;
		}
		// Training always uses the enemy bar. Otherwise the master instance shows its own
		// character on the player bar, and a non-master instance uses the opposite mapping.
		if (GameScene.IsTrainingMode) {
			TopbarUIController.instance.SetEnemyBar(_hp);
		} else if (GameScene.isMaster) {
			if (Player.IsSelf == true) {
				TopbarUIController.instance.SetPlayerBar(_hp);
			} else {
				TopbarUIController.instance.SetEnemyBar(_hp);
			}
		} else {
			if (Player.IsSelf == false) {
				TopbarUIController.instance.SetPlayerBar(_hp);
			} else {
				TopbarUIController.instance.SetEnemyBar(_hp);
			}
		}
	}
	
	protected override void Start () {
		base.Start();
		_hp = 100f;
	}
	
	internal override void __RB__FixedUpdate () {
		base.__RB__FixedUpdate ();
		
		if (transform.localPosition.y < -7f) { // 落下死
			if (Player.IsSelf == false) {
				ResultSync.Win();
			} else {
				ResultSync.Lose();
			}
		}
		
		// Adds 0.12 per step while below 100.
		if (GameScene.IsTrainingMode == true) { // トレーニングモードの時敵のHPを回復し続けとく
			if (_hp < 100f) {
				_hp += 0.12f;
				TopbarUIController.instance.SetEnemyBar(_hp);
			}
		}
	}

	public override void SaveState(ByteStream writeOnlyData) {
		base.SaveState(writeOnlyData);
		writeOnlyData.Write(ref _hp);
	}
	
	public override void LoadState(ByteStream readOnlyData) {
		base.LoadState(readOnlyData);
		readOnlyData.Read(ref _hp);
	}
	
	public override void DebugState (List<object> list) {
		list.Add(_hp);
		list.Add(transform.position.x);
		list.Add(transform.position.y);
		list.Add(transform.position.z);
	}
}
