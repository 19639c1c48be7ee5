using System;
using Beltelio;
using UnityEngine;
using Xunit;

public class Scratch
{
	static void S(string tag)
	{
		var p = Global.player; var e = Global.enemy;
		Console.WriteLine(tag + " P " + p.transform.position + " " + p.Animator.CurrentReverseStateHash + " grd=" + p.IsGrounded + " E " + e.transform.position + " hp=" + e.HPController.HP + " " + e.Animator.CurrentReverseStateHash);
	}
	static void W(float s, string tag) { for (int i = 0; i < (int)(s / 0.1f); i++) { Play.Wait(0.1f); S(tag + i); } }
	[Fact]
	public void Explore()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				Play.Boot(args[0]);
				FightTests.Training();
				S("start");
				Play.Command("press JoyMove"); Play.Command("drag JoyMove 30 0"); W(1.2f, "walk"); Play.Command("release JoyMove");
				Play.Command("press JoyAttack"); Play.Command("drag JoyAttack -40 0"); W(0.5f, "guard"); Play.Command("release JoyAttack"); W(0.3f, "unguard");
				Play.Command("press JoyAttack"); Play.Command("drag JoyAttack 0 -40"); Play.Wait(0.05f); Play.Command("release JoyAttack"); W(1.2f, "sway");
				Play.Command("press JoyAttack"); W(2.5f, "charge"); Play.Command("release JoyAttack"); W(3f, "strong");
				Play.Command("press JoyMove"); Play.Command("drag JoyMove 60 0"); W(0.5f, "run"); Play.Command("release JoyMove");
				Play.Command("press JoyAttack"); W(2.5f, "charge"); Play.Command("release JoyAttack"); W(4f, "strong2");
				Play.Command("press JoyMove"); Play.Command("drag JoyMove 60 0"); W(0.5f, "run"); Play.Command("release JoyMove");
				Play.Command("press JoyAttack"); Play.Wait(0.05f); Play.Command("release JoyAttack"); W(0.8f, "atk");
			}, server.Url);
		}
	}
}
