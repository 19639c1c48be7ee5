/*
 * Drives the computer-controlled fighter by pressing and releasing named virtual buttons and axis
 * values through InputSourceManager. Start binds _self to Global.enemy and _enemy to Global.player
 * and fills OperationList with coroutine names. Each physics step, FixedUpdate then either reacts
 * or starts a random routine by name. It reacts to a knock-down fall, runs counters in defense
 * mode, or returns from a stage edge. Routines set isOperating while they run, which keeps
 * FixedUpdate from starting another. Helpers such as CatchEnemy report back through catchSuccess
 * and stop early once CancelAction has set _isCancelAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoPlayer : MonoBehaviour {

	/// <summary>
	/// Edge limit for the bot's own position. Beyond ±BOUND, FixedUpdate starts an edge return, and
	/// the catch and escape loops stop moving outward.
	/// </summary>
	const float BOUND = 5.4f;
	/// <summary>
	/// Limit for where a rush or jump attack may end. JumpAttack and RushAttack step inward instead
	/// of attacking when the travel would pass it.
	/// </summary>
	const float REAL_BOUND = 6f;

	private InputSourceManager Manager;
	/// <summary>
	/// _self is the fighter this component steers and _enemy is its rival. Both are read from
	/// Global in Start, so Global must be filled before Start runs.
	/// </summary>
	private BasePlayer _self;
	private BasePlayer _enemy;

	/// <summary>
	/// Coroutine names FixedUpdate picks from with equal odds. Each entry must match an IEnumerator
	/// method here, because StartCoroutine(string) looks the method up by name.
	/// </summary>
	List<string> OperationList;

	/// <summary>
	/// Set only while IDLE02 runs. FixedUpdate then answers shots and predicted hits but starts no
	/// edge return or random routine. OnDisable also clears it, since stopped coroutines cannot.
	/// </summary>
	bool isDefense;

	/// <summary>
	/// While true, FixedUpdate returns at once. OnDisable also clears it, since stopped coroutines
	/// cannot.
	/// </summary>
	private bool isOperating;
	private bool isSwaying;
	/// <summary>
	/// Result of the last CatchEnemy. It is false after a cancel or a hand-off to a defensive
	/// routine, and true when the target distance or an edge was reached.
	/// </summary>
	private bool catchSuccess;

	/// <summary>
	/// Set by CancelAction and reset by the first movement loop that sees it.
	/// </summary>
	private bool _isCancelAction;
	/// <summary>
	/// Set by GuardImpact; it ends the guard wait in GuardAttack.
	/// </summary>
	private bool _isGuardImpact;

	/// <summary>
	/// On Level 1, horizontal axis input is scaled to 70%. SwayAttack, GuardAttack and IDLE01 also
	/// give up 90% of the time, and JumpReturn only waits 80% of the time.
	/// </summary>
	public int Level = 1;

	/// <summary>
	/// Used only to pick the OperationList index; every other roll reads rand.
	/// </summary>
	private static System.Random rnd = new System.Random();

	private void Attack() {
		Manager.OnAIButtonNamePress("Attack");
	}

	private void JumpAttack() {
		// Horizontal travel is estimated as jump height times the |speedX/speedY| ratio, e.g.
		// speeds 3 and 6 with height 2 give 1. If the landing would pass ±REAL_BOUND, this call
		// nudges inward at 0.7 axis instead of jumping.
		float dist = Mathf.Abs(_self.JumpAttackController.JumpAttackSpeedX/_self.JumpAttackController.JumpAttackSpeedY * _self.JumpAttackController.JumpAttackHeight);
		if (_self.transform.position.x + dist > REAL_BOUND) {
			Move(-0.7f, 0);
		} else if (_self.transform.position.x - dist < -REAL_BOUND) {
			Move(0.7f, 0);
		} else {
			Manager.OnAIButtonNamePress("AttackUp");
		}
	}

	private void FallAttack() {
		Manager.OnAIButtonNamePress("AttackDown");
	}

	private void Guard() {
		// Guard presses the direction pointing away from the rival: AttackRight when standing to
		// its right. RushAttack uses the opposite mapping to press toward it.
		if (_self.transform.position.x > _enemy.transform.position.x) {
			Manager.OnAIButtonNamePress("AttackRight");
		} else {
			Manager.OnAIButtonNamePress("AttackLeft");
		}
	}

	private void RushAttack() {
		// Shot rushes fire toward the rival with no edge check. Otherwise the rush distance is
		// tested first, e.g. at x=5 with RushDist 1.5 the sum 6.5 exceeds 6, so the bot moves left
		// instead.
		if (_self.RushAttackController.RushAttackUseShot) {
			if (_self.transform.position.x > _enemy.transform.position.x) {
				Manager.OnAIButtonNamePress("AttackLeft");
			} else {
				Manager.OnAIButtonNamePress("AttackRight");
			}
		} else {
			if (_self.transform.position.x + _self.RushAttackController.RushDist > REAL_BOUND) {
				Move(-0.7f, 0);
			} else if (_self.transform.position.x - _self.RushAttackController.RushDist < -REAL_BOUND) {
				Move(0.7f, 0);
			} else if (_self.transform.position.x > _enemy.transform.position.x) {
				Manager.OnAIButtonNamePress("AttackLeft");
			} else {
				Manager.OnAIButtonNamePress("AttackRight");
			}
		}
	}

	/// <summary>
	/// All movement goes through here. On Level 1 only x is scaled, so Move(1,1) sends (0.7,1) and
	/// the 0.7 edge nudge becomes 0.49.
	/// </summary>
	private void Move(float x, float y) {
		if (Level == 1) {
			Manager.OnAIAxisPress(x*0.7f, y);
		} else {
			Manager.OnAIAxisPress(x, y);
		}
	}

	/// <summary>
	/// Releases every attack button, so callers need not remember which direction Guard, RushAttack
	/// or JumpAttack pressed.
	/// </summary>
	private void ReleaseAttack() {
		Manager.OnAIButtonNameRelease("Attack");
		Manager.OnAIButtonNameRelease("AttackUp");
		Manager.OnAIButtonNameRelease("AttackDown");
		Manager.OnAIButtonNameRelease("AttackLeft");
		Manager.OnAIButtonNameRelease("AttackRight");
	}

	void OnDisable() {
		StopAllCoroutines();
		isOperating = false;
		isDefense = false;
		// The stopped routines can no longer release what they pressed.
		if (Manager != null) {
			ReleaseAttack();
			Move(0, 0);
		}
	}

	/// <summary>
	/// Shot fighters get shot01–shot03 in place of op01/op02, while op03, op04 and both IDLE
	/// routines are always listed. That gives each entry 1/7 odds for shot fighters and 1/6
	/// otherwise.
	/// </summary>
	void Start() {
		Manager = InputSourceManager.Instance;
		_self = Global.enemy;
		_enemy = Global.player;
		OperationList = new List<string>();
		if(_self.AttackController.UseShot) {
			OperationList.Add("shot01");
			OperationList.Add("shot02");
			OperationList.Add("shot03");
		} else {
			OperationList.Add("op01");
			OperationList.Add("op02");
		}
		OperationList.Add("op03");
		OperationList.Add("op04");
		OperationList.Add("IDLE01");
		OperationList.Add("IDLE02");

	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so the IsJumpAttackFall test applies only to the jump
	/// term: a jump attack counts just before its falling phase.
	/// </summary>
	private bool isEnemyAttacking {
		get {
			return _enemy.RushAttackController.IsRushAttack ||
				_enemy.FallAttackController.IsFallAttack ||
				_enemy.JumpAttackController.IsJumpAttack && !_enemy.JumpAttackController.IsJumpAttackFall ||
				_enemy.AttackController.IsAttacking;

		}
	}

	/// <summary>
	/// Checks the rival's attack kind in the order rush, fall, jump, then normal. It compares
	/// HitXDistance with that attack's reach plus its travel. Fall travel is the current height
	/// times the velocity ratio, e.g. |2/-4|*3 = 1.5. Charged fall and jump attacks double their
	/// reach, and a charged normal attack uses ChargeAttackReachX.
	/// </summary>
	private bool enemyWillHit {
		get {
			if (_enemy.RushAttackController.IsRushAttack) {
				if (_enemy.HitXDistance < _enemy.RushAttackController.RushAttackReachX + _enemy.RushAttackController.RushDist) {
					return true;
				} else {
					return false;
				}
			}
			if (_enemy.FallAttackController.IsFallAttack) {
				float dist = Mathf.Abs(_enemy.FallAttackController.FallVelocityX/_enemy.FallAttackController.FallVelocityY * _enemy.transform.position.y);
				if (_enemy.HitXDistance < _enemy.FallAttackController.FallAttackReachX*(_enemy.IsCharged ? 2 : 1) + dist) {
					return true;
				} else {
					return false;
				}
			}
			if (_enemy.JumpAttackController.IsJumpAttack && !_enemy.JumpAttackController.IsJumpAttackFall) {
				float dist = Mathf.Abs(_enemy.JumpAttackController.JumpAttackSpeedX/_enemy.JumpAttackController.JumpAttackSpeedY * _enemy.JumpAttackController.JumpAttackHeight);
				if (_enemy.HitXDistance < _enemy.JumpAttackController.JumpAttackReachX*(_enemy.IsCharged ? 2 : 1) + dist) {
					return true;
				} else {
					return false;
				}
			}
			if (_enemy.HitXDistance < (_enemy.IsCharged ? _enemy.AttackController.ChargeAttackReachX : _enemy.AttackController.AttackReachX) ) {
				return true;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// Order matters. A running routine blocks everything, and a knock-down fall is handled before
	/// the CanAction check. Defense mode returns before edge checks, and edge returns come before
	/// random picks.
	/// </summary>
	void FixedUpdate() {
		if (isOperating) {
			return;
		}
		if (_self.DamageController.isDamageFall) {
			StartCoroutine("JumpReturn");
			return;
		}
		if (!_self.CanAction) {
			return;
		}
		if (isDefense) {
			// A shot closer than 2 starts SwayCatch unless IsInasi. Otherwise a predicted hit picks
			// guard or sway with even odds.
			if (_enemy.BulletHitDist < 2 && !_self.IsInasi) {
				StartCoroutine("SwayCatch");
			} else if (isEnemyAttacking && enemyWillHit) {
				if (rand < 0.5f) {
					StartCoroutine("GuardAttack");
				} else {
					StartCoroutine("SwayAttack");
				}
			}
			return;
		}
		
		// Past ±BOUND the bot jumps back toward the centre before anything else.
		if (_self.transform.position.x > BOUND) {
			StartCoroutine("RightEdgeReturn");
			return;
		} else if (_self.transform.position.x < - BOUND) {
			StartCoroutine("LeftEdgeReturn");
			return;
		}

		if (!isOperating) {
			// rnd.Next(Count) yields 0 to Count-1, so every listed name can be chosen.
			int operationIndex = rnd.Next (OperationList.Count);
			string operation = OperationList[operationIndex];
			StartCoroutine(operation);

		}

	}

	/// <summary>
	/// Uniform float between 0 and 1; each read is a fresh roll.
	/// </summary>
	private float rand {
		get {
			return Random.Range(0, 1f);
		}
	}

	/// <summary>
	/// Jumps right and up for 0.2 s. Then, with 50% odds, it follows with a rush or a jump attack
	/// (25% each overall), held 0.2 s before release.
	/// </summary>
	IEnumerator LeftEdgeReturn() {

		isOperating = true;
		Move(1, 1);
		yield return new WaitForSeconds(0.2f);
		Move(0, 0);
		if (rand < 0.5f) {
			yield return new WaitForSeconds(0.2f);
			if (rand < 0.5f) {
				RushAttack();
			} else {
				JumpAttack();
			}
			yield return new WaitForSeconds(0.2f);
			ReleaseAttack();
		}
		isOperating = false;
	}

	/// <summary>
	/// Mirror of LeftEdgeReturn, jumping left away from the right edge.
	/// </summary>
	IEnumerator RightEdgeReturn() {
		isOperating = true;
		Move(-1, 1);
		yield return new WaitForSeconds(0.2f);
		Move(0, 0);
		if (rand < 0.5f) {
			yield return new WaitForSeconds(0.2f);
			if (rand < 0.5f) {
				RushAttack();
			} else {
				JumpAttack();
			}
			yield return new WaitForSeconds(0.2f);
			ReleaseAttack();
		}
		isOperating = false;
	}

	/// <summary>
	/// Zeroes only the outward x component past ±BOUND, e.g. at x=5.6 Move(1,1) becomes Move(0,1).
	/// </summary>
	private void SafeMove(float x, float y) {
		if (_self.transform.position.x > BOUND) {
			if (x > 0) {
				x = 0;
			}
		} else if (_self.transform.position.x < -BOUND) {
			if (x < 0) {
				x = 0;
			}
		}
		Move(x, y);
	}

	/// <summary>
	/// Recovery after a knock-down fall; on Level 1 it just waits for CanAction 80% of the time.
	/// Otherwise, 60% of the time it waits for CanAction and then counters. The other 40% it waits
	/// 0.1–0.4 s, jumps, and then either runs toward the centre or picks an air action. That action
	/// is a fall attack below 0.25, a rush below 0.4, a delayed jump attack below 0.6, and nothing
	/// from 0.6 up.
	/// </summary>
	IEnumerator JumpReturn() {
		isOperating = true;
		if (Level == 1 && rand < 0.8f) {
			while (!_self.CanAction) {
				yield return null;
			}
			isOperating = false;
			yield break;

		}
		if (rand < 0.6f) {
			while (!_self.CanAction) {
				yield return null;
			}
			// Cleared before the counter, because SwayCatch sets isOperating itself.
			isOperating = false;
			if (_enemy.BulletHitDist < 2 && !_self.IsInasi) {
				yield return StartCoroutine("SwayCatch");
			} else {
				if (rand < 0.5f) {
					yield return StartCoroutine("GuardAttack");
				} else {
					yield return StartCoroutine("SwayAttack");
				}
			}
		} else {
			yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
			Move(0, 1);
			yield return new WaitForSeconds(0.2f);
			Move(0, 0);
			if (rand < 0.5) {
				// Direction toward the centre is judged from this component's own transform.
				if (transform.position.x > 0) {
					Move(-1, 0);
				} else {
					Move(1, 0);
				}
				yield return new WaitForSeconds(0.5f);
				Move(0, 0);
			} else {
				float roll = rand;
				if (roll < 0.25f) {
					FallAttack();
				} else if (roll < 0.4f) {
					RushAttack();
				} else if (roll < 0.6f) {
					yield return new WaitForSeconds(0.3f);
					JumpAttack();
				}
				yield return new WaitForSeconds(0.1f);
				ReleaseAttack();
			}
			
			isOperating = false;
		}

	}

	/// <summary>
	/// Taps AttackDown for 0.1 s on the ground, with isSwaying set for that window.
	/// </summary>
	IEnumerator Sway02() {
		if (!_self.IsGrounded) {
			yield break;
		}
		isSwaying = true;
		FallAttack();
		yield return new WaitForSeconds(0.1f);
		ReleaseAttack();
		isSwaying = false;
	}

	/// <summary>
	/// Counter for a predicted hit: presses AttackDown, then closes to a distance fitting the
	/// follow-up. A jump attack (40%) closes to jump reach plus half the travel, a rush (40%) to
	/// rush distance plus reach, and a normal attack (20%) to AttackReachX. The Level 1 skip waits
	/// 0.3 s without setting isOperating.
	/// </summary>
	IEnumerator SwayAttack() {

		if (!_self.IsGrounded) {
			yield break;
		}
		if (Level == 1 && rand < 0.9f) {
			yield return new WaitForSeconds(0.3f);
			yield break;
		}

		isOperating = true;
		FallAttack();
		yield return new WaitForSeconds(0.1f);
		ReleaseAttack();
		yield return new WaitForSeconds(0.1f);
		float roll = rand;
		if (roll < 0.4f) {
			float jumpDist = Mathf.Abs(_self.JumpAttackController.JumpAttackSpeedX/_self.JumpAttackController.JumpAttackSpeedY * _self.JumpAttackController.JumpAttackHeight);
			// SwayCatchEnemy ends at once for shot fighters, so they attack from where they stand.
			yield return StartCoroutine(SwayCatchEnemy(_self.JumpAttackController.JumpAttackReachX + jumpDist/2));
			JumpAttack();
		} else if (roll < 0.8f) {
			yield return StartCoroutine(SwayCatchEnemy(_self.RushAttackController.RushDist + _self.RushAttackController.RushAttackReachX));
			RushAttack();
		} else {
			yield return StartCoroutine(SwayCatchEnemy(_self.AttackController.AttackReachX));
			Attack();
		}
		yield return new WaitForSeconds(0.2f);
		ReleaseAttack();
		isOperating = false;
	}
	
	/// <summary>
	/// Holds the guard until GuardImpact is called or the rival stops attacking, adding 0.1 s after
	/// an impact. It then strikes back with a jump (40%), rush (30%) or normal attack (30%). The
	/// closing 1 s keeps isOperating set so no new routine starts right away.
	/// </summary>
	IEnumerator GuardAttack() {

		if (!_self.IsGrounded) {
			yield break;
		}

		if (Level == 1 && rand < 0.9f) {
			yield return new WaitForSeconds(0.3f);
			yield break;
		}

		isOperating = true;
		// Reset first so an impact from an earlier guard cannot end this wait.
		_isGuardImpact = false;
		Guard();

		while (!_isGuardImpact && isEnemyAttacking) {
			yield return null;
		}
		ReleaseAttack();
		if (_isGuardImpact) {
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(0.1f);
		
		float roll = rand;
		if (roll < 0.4f) {
			JumpAttack();
		} else if (roll < 0.7f) {
			RushAttack();
		} else {
			Attack();
		}
		yield return new WaitForSeconds(0.2f);
		ReleaseAttack();
		yield return new WaitForSeconds(1f);
		isOperating = false;
	}

	/// <summary>
	/// Taps AttackDown for 0.07 s against a nearby shot, then keeps isOperating set for 1 s more.
	/// </summary>
	IEnumerator SwayCatch() {

		if (!_self.IsGrounded) {
			yield break;
		}

		isOperating = true;
		Manager.OnAIButtonNamePress("AttackDown");
		yield return new WaitForSeconds(0.07f);
		Manager.OnAIButtonNameRelease("AttackDown");
		yield return new WaitForSeconds(1f);
		isOperating = false;
	}

	/// <summary>
	/// Steps toward the rival each frame until HitXDistance is under catchXDist or the edge on that
	/// side is reached. It makes no defense checks and sets no result flag.
	/// </summary>
	IEnumerator SwayCatchEnemy(float catchXDist) {

		if (_self.AttackController.UseShot) {
			yield break;
		}

		bool catching = true;
		
		while (catching) {
			if (_isCancelAction) {
				_isCancelAction = false;
				Move(0, 0);
				yield break;
			}
			if (_self.transform.position.x > _enemy.transform.position.x) {
				if (_self.HitXDistance < catchXDist) {
					catching = false;
				} else if (_self.transform.position.x < -BOUND) {
					catching = false;
				} else {
					Move(-1, 0);
				}
			} else {
				if (_self.HitXDistance < catchXDist) {
					catching = false;
				} else if (_self.transform.position.x > BOUND) {
					catching = false;
				} else {
					Move(1, 0);
				}
			}
			yield return null;
		}
		Move(0, 0);

	}

	/// <summary>
	/// Like SwayCatchEnemy, but the target distance has a 0.2 floor and defensive hand-offs are
	/// checked each frame. Above Level 1 it also presses AttackDown each frame unless IsInasi. A
	/// cancel or hand-off leaves catchSuccess false, which makes the calling op routine stop.
	/// </summary>
	IEnumerator CatchEnemy(float catchXDist) {

		bool catching = true;
		catchSuccess = false;
		if (catchXDist < 0.2f) {
			catchXDist = 0.2f;
		}
		while (catching) {
			if (_isCancelAction) {
				_isCancelAction = false;
				Move(0, 0);
				yield break;
			}
			if (Level != 1 && !_self.IsInasi) {
				FallAttack();
			}
			if (_enemy.BulletHitDist < 2 && !_self.IsInasi) {
				Move(0, 0);
				yield return StartCoroutine("SwayCatch");
				yield break;
			} else if (isEnemyAttacking && enemyWillHit) {
				Move(0, 0);
				if (rand < 0.5f) {
					yield return StartCoroutine("GuardAttack");
				} else {
					yield return StartCoroutine("SwayAttack");
				}
				yield break;
			}

			if (_self.transform.position.x > _enemy.transform.position.x) {
				if (_self.HitXDistance < catchXDist) {
					catching = false;
				} else if (_self.transform.position.x < -BOUND) {
					catching = false;
				} else {
					Move(-1, 0);
				}
			} else {
				if (_self.HitXDistance < catchXDist) {
					catching = false;
				} else if (_self.transform.position.x > BOUND) {
					catching = false;
				} else {
					Move(1, 0);
				}
			}
			yield return null;
		}
		Move(0, 0);
		catchSuccess = true;
	}
	
	/// <summary>
	/// Backs away while the rival is within 1 unit, counting 0.1 s per step until escapeTime. When
	/// backing off would pass BOUND, it makes two jumps toward the rival's side instead, counted as
	/// 0.3 s. E.g. 1.5 s with no rival nearby is fifteen 0.1 s waits.
	/// </summary>
	IEnumerator EscapeFromEnemy(float escapeTime) {

		float t = 0f;

		while (t < escapeTime) {
			if (_isCancelAction) {
				_isCancelAction = false;
				Move(0, 0);
				yield break;
			}
			if (_self.transform.position.x > _enemy.transform.position.x) {
				if (_self.transform.position.x - _enemy.transform.position.x < 1) {
					if (_self.transform.position.x < BOUND) {
						Move(1, 0);
						yield return new WaitForSeconds(0.1f);
						t += 0.1f;
					} else {
						Move(-1, 1);
						yield return new WaitForSeconds(0.1f);
						Move(0, 0);
						yield return new WaitForSeconds(0.1f);
						Move(-1, 1);
						yield return new WaitForSeconds(0.1f);
						t += 0.3f;
					}
					Move(0, 0);
				} else {
					yield return new WaitForSeconds(0.1f);
					t += 0.1f;
					continue;
				}
			} else {
				if (_enemy.transform.position.x - _self.transform.position.x < 1) {
					if (_self.transform.position.x > -BOUND) {
						Move(-1, 0);
						yield return new WaitForSeconds(0.1f);
						t += 0.1f;
					} else {
						Move(1, 1);
						yield return new WaitForSeconds(0.1f);
						Move(0, 0);
						yield return new WaitForSeconds(0.1f);
						Move(+1, 1);
						yield return new WaitForSeconds(0.1f);
						t += 0.3f;
					}
					Move(0, 0);
				} else {
					yield return new WaitForSeconds(0.1f);
					t += 0.1f;

					continue;
				}
			}
		}
		Move(0, 0);
	}

	/// <summary>
	/// Same back-off as EscapeFromEnemy but triggered within 2 units, plus CatchEnemy's defensive
	/// hand-offs. It ends as soon as IsCharged is true, so escapeTime only caps the wait.
	/// </summary>
	IEnumerator WaitForCharge(float escapeTime) {
		
		float t = 0f;
		
		while (t < escapeTime) {
			if (_isCancelAction) {
				_isCancelAction = false;
				Move(0, 0);
				yield break;
			}
			if (_self.IsCharged) {
				Move(0, 0);
				yield break;
			}
			if (_enemy.BulletHitDist < 2 && !_self.IsInasi) {
				Move(0, 0);
				yield return StartCoroutine("SwayCatch");
				yield break;
			} else if (isEnemyAttacking && enemyWillHit) {
				Move(0, 0);
				if (rand < 0.5f) {
					yield return StartCoroutine("GuardAttack");
				} else {
					yield return StartCoroutine("SwayAttack");
				}
				yield break;
			}
			if (_self.transform.position.x > _enemy.transform.position.x) {
				if (_self.transform.position.x - _enemy.transform.position.x < 2) {
					if (_self.transform.position.x < BOUND) {
						Move(1, 0);
						yield return new WaitForSeconds(0.1f);
						t += 0.1f;
					} else {
						Move(-1, 1);
						yield return new WaitForSeconds(0.1f);
						Move(0, 0);
						yield return new WaitForSeconds(0.1f);
						Move(-1, 1);
						yield return new WaitForSeconds(0.1f);
						t += 0.3f;
					}
					Move(0, 0);
				} else {
					yield return new WaitForSeconds(0.1f);
					t += 0.1f;
					continue;
				}
			} else {
				if (_enemy.transform.position.x - _self.transform.position.x < 2) {
					if (_self.transform.position.x > -BOUND) {
						Move(-1, 0);
						yield return new WaitForSeconds(0.1f);
						t += 0.1f;
					} else {
						Move(1, 1);
						yield return new WaitForSeconds(0.1f);
						Move(0, 0);
						yield return new WaitForSeconds(0.1f);
						Move(1, 1);
						yield return new WaitForSeconds(0.1f);
						t += 0.3f;
					}
					Move(0, 0);
				} else {
					yield return new WaitForSeconds(0.1f);
					t += 0.1f;
					
					continue;
				}
			}
		}
		Move(0, 0);
	}

	/// <summary>
	/// Each shot routine taps one input for 0.1 s: a plain shot here, a jump then shot in shot02,
	/// and a directional shot in shot03.
	/// </summary>
	IEnumerator shot01() {
		isOperating = true;
		Attack();
		yield return new WaitForSeconds(0.1f);
		ReleaseAttack();
		isOperating = false;
	}

	IEnumerator shot02() {
		isOperating = true;
		Move(0, 1);
		yield return new WaitForSeconds(0.3f);
		Move(0, 0);
		Attack();
		yield return new WaitForSeconds(0.1f);
		ReleaseAttack();
		isOperating = false;
	}

	IEnumerator shot03() {
		isOperating = true;
		RushAttack();
		yield return new WaitForSeconds(0.1f);
		ReleaseAttack();
		isOperating = false;
	}

	/// <summary>
	/// Closes to normal-attack reach only when HitXDistanceRestrict exceeds it. A failed catch ends
	/// the routine without attacking.
	/// </summary>
	IEnumerator op01() {
		
		isOperating = true;
		
		if (_self.HitXDistanceRestrict > _self.AttackController.AttackReachX) {
			yield return StartCoroutine(CatchEnemy(_self.AttackController.AttackReachX));
			if (!catchSuccess) {
				isOperating = false;
				yield break;
			}
		}
		if (_self.transform.position.x - _enemy.transform.position.x < 0.5) {
			Attack();
			yield return new WaitForSeconds(0.1f);
		} else {
			Attack();
			yield return new WaitForSeconds(0.1f);
		}
		
		ReleaseAttack();
		isOperating = false;
	}

	/// <summary>
	/// Same pattern, targeting rush distance plus rush reach.
	/// </summary>
	IEnumerator op02() {
		
		isOperating = true;
		
		if (_self.HitXDistanceRestrict > _self.RushAttackController.RushDist + _self.RushAttackController.RushAttackReachX) {
			
			yield return StartCoroutine(CatchEnemy(_self.RushAttackController.RushDist + _self.RushAttackController.RushAttackReachX));
			if (!catchSuccess) {
				isOperating = false;
				yield break;
			}
		}
		
		RushAttack();
		yield return new WaitForSeconds(0.3f);
		
		ReleaseAttack();
		isOperating = false;
	}

	/// <summary>
	/// Targets jump reach plus half the jump travel, e.g. reach 1 and travel 2 give 2, while the
	/// pre-check compares against reach alone.
	/// </summary>
	IEnumerator op03() {
		
		isOperating = true;
		
		if (_self.HitXDistanceRestrict > _self.JumpAttackController.JumpAttackReachX) {
			float jumpDist = Mathf.Abs(_self.JumpAttackController.JumpAttackSpeedX/_self.JumpAttackController.JumpAttackSpeedY * _self.JumpAttackController.JumpAttackHeight);
			yield return StartCoroutine(CatchEnemy(_self.JumpAttackController.JumpAttackReachX + jumpDist/2));
			if (!catchSuccess) {
				isOperating = false;
				yield break;
			}
		}

		JumpAttack();
		yield return new WaitForSeconds(0.3f);

		ReleaseAttack();
		isOperating = false;
	}

	/// <summary>
	/// Closes to a random 0.3–1 distance and presses up twice with a 0.07 s gap. It then presses
	/// AttackDown after 0.6 s more of up input.
	/// </summary>
	IEnumerator op04() {

		isOperating = true;

		yield return StartCoroutine(CatchEnemy(Random.Range(0.3f, 1f)));
		if (!catchSuccess) {
			isOperating = false;
			yield break;
		}

		Move(0, 1);
		yield return new WaitForSeconds(0.3f);
		Move(0, 0);
		yield return new WaitForSeconds(0.07f);
		Move(0, 1);
		yield return new WaitForSeconds(0.6f);
		
		Move(0, 0);
		FallAttack();
		yield return new WaitForSeconds(0.3f);
		
		ReleaseAttack();
		isOperating = false;
	}

	/// <summary>
	/// Fires a rush from wherever the bot stands, held 0.1 s.
	/// </summary>
	IEnumerator op05() {
		
		isOperating = true;
		RushAttack();
		
		yield return new WaitForSeconds(0.1f);
		ReleaseAttack();
		isOperating = false;
	}

	/// <summary>
	/// Closes to a random 0.1–1 distance, then jump attacks.
	/// </summary>
	IEnumerator op06() {
		
		isOperating = true;
		yield return StartCoroutine(CatchEnemy(Random.Range(0.1f, 1f)));
		if (!catchSuccess) {
			isOperating = false;
			yield break;
		}
		JumpAttack();
		
		yield return new WaitForSeconds(0.1f);
		ReleaseAttack();
		isOperating = false;
	}

	/// <summary>
	/// Runs only within 1 unit: taps AttackDown, then jump attacks 0.1 s later.
	/// </summary>
	IEnumerator Advanced01() {
		if (_self.HitXDistance > 1) {
			yield break;
		}

		isOperating = true;
		
		Manager.OnAIButtonNamePress("AttackDown");
		yield return new WaitForSeconds(0.1f);
		Manager.OnAIButtonNameRelease("AttackDown");
		yield return new WaitForSeconds(0.1f);
		JumpAttack();
		yield return new WaitForSeconds(0.1f);
		ReleaseAttack();
		
		isOperating = false;
	}

	/// <summary>
	/// Same as Advanced01 but follows with a rush.
	/// </summary>
	IEnumerator Advanced02() {
		
		if (_self.HitXDistance > 1) {
			yield break;
		}
		
		isOperating = true;

		Manager.OnAIButtonNamePress("AttackDown");
		yield return new WaitForSeconds(0.1f);
		Manager.OnAIButtonNameRelease("AttackDown");
		yield return new WaitForSeconds(0.1f);
		RushAttack();
		yield return new WaitForSeconds(0.1f);
		ReleaseAttack();
		
		isOperating = false;
	}

	/// <summary>
	/// Presses Attack, then keeps its distance through WaitForCharge for up to 3 s or until
	/// charged.
	/// </summary>
	IEnumerator IDLE01() {

		if (Level == 1 && rand < 0.9f) {
			yield return new WaitForSeconds(0.5f);
			yield break;
		}

		isOperating = true;
		Attack();
		yield return StartCoroutine(WaitForCharge(3f));
		isOperating = false;
	}

	/// <summary>
	/// Skipped when already charged. Otherwise, isDefense limits FixedUpdate to counters during the
	/// 1.5 s escape.
	/// </summary>
	IEnumerator IDLE02() {

		if (_self.IsCharged) {
			yield break;
		}

		isDefense = true;
		
		yield return StartCoroutine(EscapeFromEnemy(1.5f));
		
		isDefense = false;
	}

	/// <summary>
	/// The next movement loop that checks the flag stops and resets it.
	/// </summary>
	public void CancelAction() {
		_isCancelAction = true;
	}

	/// <summary>
	/// Ends GuardAttack's guard wait on its next frame.
	/// </summary>
	public void GuardImpact() {
		_isGuardImpact = true;
	}
}
