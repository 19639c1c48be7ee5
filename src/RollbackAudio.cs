/*
 * Plays sound effects so that rolling back and resimulating frames neither replays nor cuts off
 * sounds already heard. Play records, per clip, the frame a sound started. LoadState moves those
 * records into a hold table when state is restored. During resimulation, Play claims a held record
 * for the same frame instead of restarting the sound. OnRollbackFinished then seeks kept sounds to
 * the right offset and stops held ones never claimed.
 */
using UnityEngine;
using System.Collections.Generic;
using Beltelio;

public class RollbackAudio : BaseAction
{
    public static RollbackAudio Instance { get; private set; }

    /// <summary>
    /// A clip already started this frame is ignored. A clip held from before the rollback for this
    /// exact frame moves back to played without touching its AudioSource. Otherwise, the clip's own
    /// AudioSource (created on first use and reused afterwards) is stopped and restarted.
    /// </summary>
    public static void Play(AudioClip clip)
    {
        if (_playedAudio.ContainsKey(clip) && _playedAudio[clip] == Global.frameCount)
        {
            return;
        }

        if (_onHoldAudio.ContainsKey(clip) && _onHoldAudio[clip] == Global.frameCount)
        {
            _playedAudio[clip] = _onHoldAudio[clip];
            _onHoldAudio.Remove(clip);
            return;
        }

        AudioSource source = null;

        if (!_audioSources.TryGetValue(clip, out source))
        {
            source = _emitterTransform.gameObject.AddComponent<AudioSource>();
            source.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
            _audioSources[clip] = source;
        }

        source.Stop();

        source.volume = Singleton<SoundManager>.Instance.SEVolume;
        source.PlayOneShot(clip);

        _playedAudio[clip] = Global.frameCount;
    }

    /// <summary>
    /// Every clip key in _playedAudio or _onHoldAudio got there through Play, which creates the
    /// clip's AudioSource first. The _audioSources lookups in OnRollbackFinished therefore always
    /// find an entry.
    /// </summary>
    private static Dictionary<AudioClip, int> _playedAudio;
    private static Dictionary<AudioClip, int> _onHoldAudio;
    private static Dictionary<AudioClip, AudioSource> _audioSources;
    private static Transform _emitterTransform;


    /// <summary>
    /// Play is static but depends on these tables and the emitter, so it only works between this
    /// Awake and OnDestroy.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Instance = this;

        _emitterTransform = transform;
        _playedAudio = new Dictionary<AudioClip, int>();
        _onHoldAudio = new Dictionary<AudioClip, int>();
        _audioSources = new Dictionary<AudioClip, AudioSource>();
    }

    protected override void Start()
    {
        base.Start();
    }

    private void OnDestroy()
    {
        Instance = null;

        _audioSources = null;
        _emitterTransform = null;
        _onHoldAudio = null;
        _playedAudio = null;
    }

    internal override void __RB__FixedLateUpdate()
    {
        base.__RB__FixedLateUpdate();
    }

    internal override void __RB__FixedUpdate()
    {
        base.__RB__FixedUpdate();
    }

    internal override void OnRollbackFinished()
    {
        base.OnRollbackFinished();
        foreach (var clip in _playedAudio.Keys)
        {
            if (_audioSources[clip].isPlaying)
            {
                // Seeks to the time elapsed since the recorded start frame. For example, started
                // at frame 100, now frame 103, with a fixed step of 0.02 s, the time becomes 3 *
                // 0.02 = 0.06 s.
                _audioSources[clip].time = (Global.frameCount - _playedAudio[clip]) * Time.fixedDeltaTime;
            }
        }

        // Held clips still here were not played again during resimulation, so their sound is
        // stopped.
        foreach (var clip in _onHoldAudio.Keys)
        {
            if (_audioSources[clip].isPlaying)
            {
                _audioSources[clip].Stop();
            }
        }
        _onHoldAudio.Clear();
    }

    public override void LoadState(ByteStream readOnlyData)
    {
        base.LoadState(readOnlyData);
        // Every played record becomes a held record and _playedAudio is emptied, so the
        // resimulated Play calls decide which sounds stay.
        foreach (var clip in _playedAudio.Keys)
        {
            _onHoldAudio[clip] = _playedAudio[clip];
        }
        _playedAudio.Clear();
    }

    public override void SaveState(ByteStream writeOnlyData)
    {
        base.SaveState(writeOnlyData);
    }

    public override void DebugState(List<object> list)
    {
        
    }
}
