/*
 * xUnit tests that drive the training fight headless through the touch-pad commands and check the
 * fighters' state. Each test passes its body to Run, which keeps a Server alive for the whole test
 * and hands its Url to Play.Fresh; the body then calls Play.Boot with args[0] and opens training.
 * Input goes in as text commands (press, drag, release) through Play.Command, and game time moves
 * only through Play.Wait and Play.Until. The body reads both fighters through Global and checks
 * their flags, positions, HP and animator states.
 */
using System;
using Beltelio;
using UnityEngine;
using Xunit;

// The training fight in GameScene as the scene table builds it: the player's fighter on the touch
// pad (the stick JoyMove, the button JoyAttack) against the standing dummy.
public class FightTests
{
	static SceneManager Scenes { get { return Singleton<SceneManager>.Instance; } }
	/// <summary>
	/// Me and Dummy read Global on every access, so after a scene change or a reset they give
	/// whatever fighters the scene has set there.
	/// </summary>
	static BasePlayer Me { get { return Global.player; } }
	static BasePlayer Dummy { get { return Global.enemy; } }

	// Signs a new player in up to the lobby, then opens training as the lobby does: GameScene
	// directly, or through TutorialScene.
	internal static void Training(bool tutorial = false)
	{
		Play.ToLobby();
		var master = Singleton<CharaMasterData>.Instance;
		var session = new SessionParams { VsType = VsTypes.TrainingMode, GameType = NewGameTypes.Single };
		// The character master data needs at least two entries: the first becomes the player's
		// fighter and the second the dummy.
		session.SelfChara = master.DataList[0];
		session.RivalChara = master.DataList[1];
		if(tutorial) Scenes.ChangeScene<TutorialScene>(session); else Scenes.ChangeScene<GameScene>(session);
		// Returns only once the fight is in BATTLE, so the first input of each test lands in a
		// running fight, on the tutorial path as well.
		Play.Until(() => GameScene.currentState == GameState.BATTLE);
	}

	static void Run(Action<string[]> body)
	{
		// The server is disposed when the body returns or throws, so no test shares it with
		// another.
		using(var server = new Server()) Play.Fresh(body, server.Url);
	}

	static void Stick(float dx, float dy, float seconds)
	{
		// Stick holds the move stick at the given offset for the given time and then lets go;
		// Stick(0, 40, 0.1f) pushes it up for a tenth of a second, which the tests use as a jump.
		Play.Command("press JoyMove");
		Play.Command(FormattableString.Invariant($"drag JoyMove {dx} {dy}"));
		Play.Wait(seconds);
		Play.Command("release JoyMove");
	}

	static void Flick(float dx, float dy)
	{
		// The button is held for only 0.05 s, so it counts as a flick rather than a hold; Flick(0,
		// 0) is a plain tap with no drag.
		Play.Command("press JoyAttack");
		Play.Command(FormattableString.Invariant($"drag JoyAttack {dx} {dy}"));
		Play.Wait(0.05f);
		Play.Command("release JoyAttack");
	}

	// Walks toward the dummy until it is within reach.
	static void Approach(float reach)
	{
		Play.Command("press JoyMove");
		// The direction comes from the sign of the x gap. For example, with the dummy at 2, the
		// player at -2 and a reach of 1.3, the player walks right at offset 30 until the gap drops
		// below 1.3.
		Play.Command("drag JoyMove " + (Dummy.transform.position.x > Me.transform.position.x ? "30 0" : "-30 0"));
		Play.Until(() => Math.Abs(Dummy.transform.position.x - Me.transform.position.x) < reach);
		Play.Command("release JoyMove");
		Play.Wait(0.1f);
	}

	/// <summary>
	/// A fighter is in a state when its animator's current state hash equals that AnimState
	/// constant.
	/// </summary>
	static bool In(BasePlayer p, int state) { return p.Animator.CurrentStateHash == state; }

	[Fact]
	public void TheStickWalksRunsAndJumps()
	{
		Run(args =>
		{
			Play.Boot(args[0]);
			Training();
			// The starting x and sDynamicTime are saved so the half-second walk can be checked
			// against both distance and elapsed time.
			float x = Me.transform.position.x, time = RollbackHelper.sDynamicTime;
			Play.Command("press JoyMove");
			Play.Command("drag JoyMove 30 0");
			Play.Wait(0.5f);
			Assert.True(Me.MoveController.IsMoving && !Me.IsRunning && In(Me, AnimState.Walk));
			Assert.True(Me.transform.position.x > x + 0.5f);
			// A wait of 0.5 s must move sDynamicTime by 0.5 s, give or take 0.05.
			Assert.InRange(RollbackHelper.sDynamicTime - time, 0.45f, 0.55f);
			Assert.Equal(GameState.BATTLE, GameScene.currentState);
			// Dragging farther (40 instead of 30) switches the walk to a run.
			Play.Command("drag JoyMove 40 0");
			Play.Wait(0.2f);
			Assert.True(Me.IsRunning && In(Me, AnimState.Run));
			Play.Command("release JoyMove");
			Play.Wait(0.2f);
			Assert.False(Me.MoveController.IsMoving);
			Assert.True(In(Me, AnimState.Fighting));

			// The second push in the air is followed only by a check that the fighter lands and is
			// back in Fighting.
			Stick(0, 40, 0.1f);
			Play.Wait(0.2f);
			Assert.True(!Me.IsGrounded && Me.transform.position.y > 1f && In(Me, AnimState.Jump));
			Stick(0, 40, 0.1f);
			Play.Until(() => Me.IsGrounded, 3f);
			Play.Wait(0.5f);
			Assert.True(In(Me, AnimState.Fighting));
		});
	}

	[Fact]
	public void HoldingTheFlickAwayGuardsUntilItWearsOutAndAFlickDownSways()
	{
		Run(args =>
		{
			Play.Boot(args[0]);
			Training();
			// The player starts on the left, so dragging the attack pad to -40 points it away from
			// the dummy; while held this is a guard.
			Play.Command("press JoyAttack");
			Play.Command("drag JoyAttack -40 0");
			Play.Wait(0.3f);
			Assert.True(Me.IsGuard && In(Me, AnimState.Guard));
			// Holding the guard for GuardLimitTime breaks it and leaves the fighter dizzy (Piyo)
			// until DizzinessTime has passed.
			Play.Wait(Me.GuardController.GuardLimitTime);
			Assert.True(!Me.IsGuard && Me.Dizziness && In(Me, AnimState.Piyo));
			Play.Command("release JoyAttack");
			Play.Wait(Me.GuardController.DizzinessTime + 0.2f);
			Assert.True(!Me.Dizziness && In(Me, AnimState.Fighting));

			// A downward flick sways the fighter off the z = 0 line; after 1 s it must be back at
			// exactly z = 0.
			Flick(0, -40);
			Play.Wait(0.2f);
			Assert.True(Me.IsInasi && Me.transform.position.z < -1f);
			Play.Wait(1f);
			Assert.True(!Me.IsInasi && Me.transform.position.z == 0f);
		});
	}

	[Fact]
	public void ATapHitsTheDummyAndAChargedReleaseHitsHarder()
	{
		Run(args =>
		{
			Play.Boot(args[0]);
			Training();
			// From the start marks (x = -2 and 2, a gap of 4) a tap falls short, so HP must stay
			// at 100.
			Flick(0, 0);
			Play.Wait(0.5f);
			Assert.Equal(100f, Dummy.HPController.HP);

			Approach(1.3f);
			Flick(0, 0);
			Play.Until(() => Dummy.HPController.HP < 100f, 0.5f);
			// The top bar's enemy gauge must drop below 0.98 along with the HP.
			Assert.True(In(Dummy, AnimState.DamageLow) && TopbarUIController.instance.enemyBar.value < 0.98f);

			Play.Wait(1f);
			Approach(1.3f);
			// Holding the button for 2.5 s charges the attack; on release the dummy must lose more
			// than 45 HP and be thrown.
			Play.Command("press JoyAttack");
			Play.Wait(2.5f);
			Assert.True(Me.IsCharged);
			Play.Command("release JoyAttack");
			Play.Until(() => Dummy.HPController.HP < 55f, 0.5f);
			Assert.True(Dummy.IsThrowing);
			Play.Until(() => In(Me, AnimState.Fighting) && !Me.IsCharged, 5f);
		});
	}

	[Fact]
	public void FlicksRushJumpAttackAndFallAttack()
	{
		Run(args =>
		{
			Play.Boot(args[0]);
			Training();
			// Each attack needs its own reach: 2.2 for the rush (flick right), 0.9 for the jump
			// attack (flick up) and 1 for the fall attack (jump, then flick down).
			Approach(2.2f);
			Flick(40, 0);
			Play.Wait(0.1f);
			Assert.True(Me.IsRushAttack);
			Play.Until(() => Dummy.HPController.HP < 90f, 1f);
			Play.Until(() => Me.CanAction, 3f);

			GameScene.ResetGame();
			Approach(0.9f);
			Flick(0, 40);
			Play.Wait(0.1f);
			Assert.True(Me.IsJumpAttack);
			Play.Until(() => Dummy.HPController.HP < 90f, 1f);
			Play.Until(() => Me.IsGrounded && Me.CanAction, 3f);

			GameScene.ResetGame();
			Approach(1f);
			Stick(0, 40, 0.1f);
			Play.Wait(0.3f);
			Flick(0, -40);
			Play.Wait(0.1f);
			Assert.True(Me.IsFallAttack);
			Play.Until(() => Dummy.HPController.HP < 92f, 1f);
			Play.Until(() => Me.IsGrounded && Me.CanAction, 3f);
		});
	}

	// A charged attack released within reach.
	static void StrongHit(Action beforeRelease = null)
	{
		// The charge starts before the approach, so the walk happens with the button still held.
		Play.Command("press JoyAttack");
		Play.Wait(2.3f);
		Approach(1.3f);
		// beforeRelease runs after the approach and just before the release, so the test can
		// change the dummy's state right before the hit lands.
		if(beforeRelease != null) beforeRelease();
		Play.Command("release JoyAttack");
		Play.Until(() => Dummy.IsThrowing, 0.5f);
	}

	static bool RoundReset()
	{
		// Positions and HP are compared exactly, so this is true only once the round has put both
		// fighters back on their start marks at full HP.
		return Dummy.transform.position.x == 2f && Me.transform.position.x == -2f && Dummy.HPController.HP == 100f;
	}

	// Through TutorialScene: a ring-out, then a KO, resets the round and the dummy can be hit again;
	// the menu button leads back to the lobby.
	[Fact]
	public void ARingOutOrAKoResetsTheRoundAndTheMenuLeavesForTheLobby()
	{
		Run(args =>
		{
			Play.Boot(args[0]);
			Training(true);
			StrongHit();
			Play.Until(() => Me.CanAction && !Dummy.IsThrowing, 5f);
			StrongHit();
			// The second strong hit must carry the dummy off the ring (y below -3), and the round
			// must then reset.
			Play.Until(() => Dummy.transform.position.y < -3f, 5f);
			Play.Until(RoundReset, 5f);

			Play.Wait(0.5f);
			// Taking 70 HP off just before the release lets the strong hit finish the dummy, so
			// this checks the KO path.
			StrongHit(() => Dummy.HPController.GetDamage(70f));
			Assert.True(Dummy.IsDie);
			Play.Until(RoundReset, 5f);
			Assert.False(Dummy.IsDie);
			Approach(1.3f);
			Flick(0, 0);
			Play.Until(() => Dummy.HPController.HP < 100f, 0.5f);

			// The send command calls OnMenuButton on TopbarUIController; the test passes once
			// LobiScene is the current main scene.
			Play.Command("send TopbarUIController OnMenuButton");
			Play.Until(() => Scenes.currentMainScene == typeof(LobiScene));
		});
	}

	// A camera shake lasts its duration, not as long as its strength: a rush's start shakes for
	// 0.1 s (strength 0.2), a guard's shake as long as it is given.
	[Fact]
	public void ACameraShakeLastsItsDuration()
	{
		Run(args =>
		{
			Play.Boot(args[0]);
			Training();
			// The shake moves the camera's parent, which rests at zero, so any offset from zero
			// means a shake is running.
			Transform rig = BashCamera.instance.transform.parent;
			Flick(40, 0);
			Play.Until(() => Me.RushAttackController.IsRushing, 1f);
			Assert.NotEqual(Vector3.zero, rig.position);
			Play.Wait(0.15f);
			// 0.15 s after the rush starts, the rig must be back at zero, which holds only if the
			// 0.1 s shake has ended.
			Assert.Equal(Vector3.zero, rig.position);
			// After 0.15 s the rig is at zero only if this shake ends after 0.1 s rather than
			// running for 0.3 s.
			BashCamera.instance.GuardShake(0.1f, 0.3f);
			Play.Wait(0.15f);
			Assert.Equal(Vector3.zero, rig.position);
		});
	}
}
