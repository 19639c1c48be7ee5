/*
 * Holds one character's sound-effect clips and plays them through RollbackAudio from per-action
 * methods. SetUp fills the clip properties from a JSON table in Resources. Each row names a
 * property under "Type" and a clip file under a column named after this object. The ready, go, ko,
 * win and lose clips are public fields, which the reflection lookup in SetUp does not reach. The
 * only state is a flag that keeps chargeStart from replaying the charge clip until chargeStop.
 */
using UnityEngine;
using LitJson;
using System;
using System.Reflection;

public class CharaSE : MonoBehaviour
{
	public AudioClip attackHitSE { get; set; } //ガードされた時の音もこれ
	public AudioClip chargeAttackHitSE { get; set; }
	
	public AudioClip attackSE { get; set; }
	public AudioClip chargeAttackSE { get; set; }
	
	public AudioClip jumpAttackHitSE { get; set; }
	public AudioClip fallAttackHitSE { get; set; }
	public AudioClip dashAttackHitSE { get; set; }
	
	public AudioClip jumpAttackSE { get; set; }
	public AudioClip fallAttackSE { get; set; }
	public AudioClip dashAttackSE { get; set; }
	
	public AudioClip shotSE { get; set; }
	public AudioClip chargeShotSE { get; set; }
	
	public AudioClip runSE { get; set; }
	public AudioClip dashSE { get; set; }
	
	public AudioClip landSE{ get; set; }
	public AudioClip jumpLandSE{ get; set; }
	public AudioClip jumpAirSE{ get; set; }
	
	public AudioClip piyo { get; set; }
	
	public AudioClip charge { get; set; }
	public AudioClip chargeFull { get; set; }
	
	public AudioClip swaySE { get; set; }
	
	
	public AudioClip readySE;
	public AudioClip goSE;
	public AudioClip koSE;
	
	public AudioClip winSE;
	public AudioClip loseSE;


	private bool isCharged;

    public void SetUp()
    {		
		TextAsset json = Resources.Load("Datas/SE.json", typeof(TextAsset)) as TextAsset;
		JsonData list = JsonMapper.ToObject(json.text);
		
		for (int i = 0; i < list.Count; i++)
		{			
			JsonData data = list[i];			
			string property = (string) data["Type"];
			// The column read is this object's name, so one table can serve several characters.
			string mapping = (string) data[this.name];
			
			// GetProperty finds only public properties, so rows whose Type names one of the fields
			// below, or nothing, are skipped.
			PropertyInfo prop = this.GetType().GetProperty(property);
			if(prop != null)
			{
				// The result is assigned even when Resources.Load finds nothing, leaving the
				// property null.
				AudioClip clip = Resources.Load("Sounds/BTSE/" + mapping, typeof(AudioClip)) as AudioClip;
				prop.SetValue(this, clip, null);
			}
		}
	}



	/// <summary>
	/// The parameter shadows the isCharged field, so the choice depends only on the caller's
	/// argument.
	/// </summary>
	public void attackHit(bool isCharged = false)
	{
		if(!isCharged)
        {
			RollbackAudio.Play(attackHitSE);
		}
		else
        {
			RollbackAudio.Play(chargeAttackHitSE);
		}
	}
	
	public void attack(bool isCharged = false)
	{
		if(!isCharged)
        {
			RollbackAudio.Play(attackSE);
		}
		else
        {
			RollbackAudio.Play(chargeAttackSE);
		}
	}
	
	public void jumpAttackHit(bool isCharged = false)
	{
		RollbackAudio.Play(jumpAttackHitSE);
	}
	
	public void fallAttackHit(bool isCharged = false)
    {
		RollbackAudio.Play(fallAttackHitSE);
	}

	public void dashAttackHit(bool isCharged = false)
    {
		RollbackAudio.Play(dashAttackHitSE);
	}
	
	public void shot(bool isCharged = false)
	{
		RollbackAudio.Play(shotSE);
	}

	public void run()
	{
		RollbackAudio.Play(runSE);
	}
	
	public void dash()
    {
		RollbackAudio.Play(dashSE);
	}
	
	public void land()
    {
		RollbackAudio.Play(landSE);
	}


	public void jumpAttack()
    {
		RollbackAudio.Play(jumpAttackSE);
	}
	
	public void fallAttack()
    {
		RollbackAudio.Play(fallAttackSE);
	}

	public void dashAttack()
    {
		RollbackAudio.Play(dashAttackSE);
	}
	
	public void jumpAir()
    {
		RollbackAudio.Play(jumpAirSE);
	}
	
	public void jumpLand()
    {
		RollbackAudio.Play(jumpLandSE);
	}
	
	public void piyoSE()
    {
		RollbackAudio.Play(piyo);
    }

	public void sway()
    {
		RollbackAudio.Play(swaySE);
    }
	
	public void ready()
	{
		RollbackAudio.Play(readySE);
	}
	
	public void go()
	{
		RollbackAudio.Play(goSE);
	}
	
	public void ko()
	{
		RollbackAudio.Play(koSE);
	}
	
	public void win()
	{
		RollbackAudio.Play(winSE);
	}
	
	public void lose()
	{
		RollbackAudio.Play(loseSE);
	}
	
	/// <summary>
	/// The field latches after the first call, so calling this every frame during a charge plays
	/// the clip once.
	/// </summary>
	public void chargeStart()
	{
		if(!isCharged)
		{
			RollbackAudio.Play(charge);
			isCharged = true;
		}
	}

	/// <summary>
	/// Returns without clearing the flag when no charge clip is set.
	/// </summary>
	public void chargeStop()
	{
		if (charge == null) {
			return;
		}

		try {
			// Stops the clip through AudioManager's source keyed by its name rather than through
			// RollbackAudio. Any exception is swallowed, so the flag is still cleared.
			AudioManager.Stop(charge);
		} catch {

		}

		isCharged = false;
	}

	public void ChargeFull()
	{
		RollbackAudio.Play(chargeFull);
	}
}
