/*
 * Lets a spawned effect act as if it had already been running for some time, and keeps its
 * progress across disable and enable. Awake caches the child particle systems and animation states
 * and asks EffectManager to call OnFinish after deadTime. Callers add elapsed time with Simulate,
 * then call Finalize to fast-forward every particle system and animation by that total. OnDisable
 * saves times and OnEnable replays them, while OnFinish zeroes everything and passes the object to
 * EffectManager.Destroy.
 */
using UnityEngine;

public class BashDeadTime : MonoBehaviour
{
	// Deadtime in second
	public float deadTime;
	
	
	private ParticleSystem[] _ps;
	private AnimationState[][] _animState;
	private Animation[] _anim;
	
	private float[] _savedParticleTime;
	private float[] _savedAnimationTime;
	private bool[] _animPlayingStates;
	
	private float _deltaTime;
	
	
	private void Awake()
	{
		EffectManager.Instance.Invoke(OnFinish, deadTime);
		
		// The arrays are built once; later passes through Awake reuse the cached ones.
		if (_ps == null && _animState == null && _savedAnimationTime == null && _savedParticleTime == null)
		{
			_ps = GetComponentsInChildren<ParticleSystem>();
			
			_anim = GetComponentsInChildren<Animation>();
			
			_animState = new AnimationState[_anim.Length][];
			for (int i = 0; i < _animState.Length; i++)
			{
				// Each row is sized by GetClipCount and filled by enumerating the Animation, which
				// yields its AnimationStates.
				_animState[i] = new AnimationState[_anim[i].GetClipCount()];
				
				int j = 0;
				foreach (AnimationState e in _anim[i])
					_animState[i][j++] = e;
			}
			
			_savedParticleTime = new float[_ps.Length];
			
			_savedAnimationTime = new float[_animState.Length];
			_animPlayingStates = new bool[_animState.Length];
		}
		
		foreach (ParticleSystem ps in _ps)
		{
			// A fixed seed makes each Clear-and-resimulate produce the same particles.
			ps.randomSeed = 23;
		}
		
		foreach (Animation anim in _anim)
		{
			anim.animatePhysics = true; // Enable physic anim
		}
		
		_deltaTime = 0f;
	}

	public void Simulate(float deltaTime)
	{
		_deltaTime += deltaTime;
	}

	public void Finalize()
	{
		// A negative total skips the fast-forward; zero still restarts every system and animation
		// from the start.
		if (_deltaTime < 0)
			return;

		foreach (ParticleSystem ps in _ps)
		{
			ps.Stop();
			ps.Clear();
			ps.randomSeed = 23;
			// Simulate restarts and runs to _deltaTime without children, since every child system
			// is already in _ps.
			ps.Simulate(_deltaTime, false, true);
			ps.Play();
		}

		for (int i = 0; i < _anim.Length; i++)
		{
			_anim[i].Rewind();
			foreach (AnimationState e in _animState[i])
				e.time += _deltaTime;
			_anim[i].Sample();
			_anim[i].Play(); // Update physic info
		}
	}
	
	void OnEnable()
	{
		for (int i = 0; i < _ps.Length; i++)
		{
			_ps[i].Stop();
			_ps[i].Clear();
			_ps[i].randomSeed = 23;
			_ps[i].Simulate(_savedParticleTime[i], false, true);
			_ps[i].Play();
		}

		for (int i = 0; i < _animState.Length; i++)
		{
			_anim[i].Rewind();
			foreach (AnimationState e in _animState[i])
				e.time = _savedAnimationTime[i];
			_anim[i].Sample();
			// Only animations that were playing at disable are resumed.
			if (_animPlayingStates[i])
				_anim[i].Play(); // Update physic info
		}
	}
	
	void OnDisable()
	{
		for (int i = 0; i < _ps.Length; i++)
		{
			_savedParticleTime[i] = _ps[i].time;
		}

		for (int i = 0; i < _animState.Length; i++)
		{
			// Only the first state's time is saved per Animation, and OnEnable restores it to all
			// of that Animation's states.
			_savedAnimationTime[i] = _animState[i][0].time;
			_animPlayingStates[i] = _anim[i].isPlaying;
		}
	}
	
	private void OnFinish()
	{
		for (int i = 0; i < _savedAnimationTime.Length; i++)
		{
			_savedAnimationTime[i] = 0f;
			_animPlayingStates[i] = false;
		}
		
		for (int i = 0; i < _savedParticleTime.Length; i++)
		{
			_savedParticleTime[i] = 0f;
		}
		
		for (int i = 0; i < _ps.Length; i++)
		{
			_ps[i].Stop();
			_ps[i].Clear();
			_ps[i].time = 0f;
		}
		
		for (int i = 0; i < _animState.Length; i++)
		{
			_anim[i].Rewind();
			foreach (AnimationState e in _animState[i])
				e.time = 0f;
			_anim[i].Sample();
			_anim[i].Stop(); // Update physic info
		}
		
		EffectManager.Instance.Destroy(this.gameObject);
	}
}
