/*
 * Tracks a fighter's bash points and combo multiplier, pushes each new total to the top bar, and
 * writes both values into the rollback state stream.
 */
using UnityEngine;
using System.Collections.Generic;

public class BashPointController : BaseAction {

	int _point;
	int _combo;

	public int Point {
		get { return _point; }
	}

	protected override void Start() {
		base.Start();
		_point = 0;
		_combo = 1;
		TopbarUIController.instance.SetPlayerBashPoint(0);
		TopbarUIController.instance.SetEnemyBashPoint(0);
	}

	public void ComboUp() {
		_combo ++;
		if(_combo > 10) _combo = 10;
	}
	public void ComboReset() {
		_combo = 1;
	}
	public void GetPoint(float damage, int model) {
		// The combo stays within 1..10, so the multiplier runs from 10 to 19. Example: damage 10,
		// model 2, combo 3 adds (int)(10*2*12) = 240.
		_point += (int)(damage * model * (9 + 1 * _combo));
		// The master shows its own fighter on the player side; on the other peer the two sides
		// swap.
		if(GameScene.isMaster) {
			if(Player.IsSelf) {
				TopbarUIController.instance.SetPlayerBashPoint(_point);
			}
			else {
				TopbarUIController.instance.SetEnemyBashPoint(_point);
			}
		}
		else {
			if(Player.IsSelf) {
				TopbarUIController.instance.SetEnemyBashPoint(_point);
			}
			else {
				TopbarUIController.instance.SetPlayerBashPoint(_point);
			}
		}
	}

	internal override void __RB__FixedUpdate ()
	{
		base.__RB__FixedUpdate ();
	}

	public override void SaveState(ByteStream writeOnlyData) {
		base.SaveState(writeOnlyData);
		// LoadState must read in this same order.
		writeOnlyData.Write(ref _point);
		writeOnlyData.Write(ref _combo);
	}

	public override void LoadState(ByteStream readOnlyData) {
		base.LoadState(readOnlyData);
		readOnlyData.Read(ref _point);
		readOnlyData.Read(ref _combo);
	}

	public override void DebugState(List<object> list) {
		list.Add(_point);
		list.Add(_combo);
	}
}
