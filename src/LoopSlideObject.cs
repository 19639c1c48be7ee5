/*
 * Slides the object along local x from its Awake position at move units per second while active,
 * wrapping every loopLength; Init applies _autoPlay.
 */
using UnityEngine;
using Beltelio.Scene;
using Beltelio.Logging;

public class LoopSlideObject : Beltelio.Scene.BaseScript
{
	public float					move;
	public float					loopLength;

	[SerializeField] private bool	_autoPlay;
	float							_offset				= 0f;
	bool							_isActive;
	Vector3							_defaultPosition;

	public override void Awake()
	{
		base.Awake();

		_defaultPosition		= transform.localPosition;
	}

	public override void Init()
	{
		base.Init();

		_isActive			= _autoPlay;
	}

	public void Play()
	{
		_isActive			= true;
	}

	public void Stop()
	{
		_isActive			= false;
	}

	void Update()
	{
		if( _isActive )
		{
			_offset					+= Time.deltaTime * move;
			// C# % keeps the sign, so a negative move gives offsets in (-loopLength, 0].
			_offset					%= loopLength;

			transform.localPosition = _defaultPosition + new Vector3(_offset, 0f, 0f);
		}
	}
}
