/*
 * Shows the 3D preview of the chosen character under CharacterPivot and keeps the info panel in
 * step with it. LoadCharacter takes a model instance from the cache by model name, parents it to
 * the pivot, hands it to the animator and rotator, and applies the lock-dependent material.
 * SetChara replaces the model with a slide-in and then a jump or attack animation, while
 * UpdateModel swaps it at once. Start must run before any of these, because it fetches every
 * collaborator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CharaView : MonoBehaviour, IFadeIn
{
    public float AnimateTime = 0.25f; 

    public UITweener.Method Method;

    public Transform CharacterPivot;
    
    private CacheManager  _cache;
    private CharaMasterData _masterData;
    private CharaLoader   _loader;
    private CharaCamera   _previewCam;
    private CharaRotator  _rotator;
    private CharaAnim     _anim;
    private CharaInfoView _infoView;

    private Transform _loadedChara;

    private CharaData _data;
    private CharaItemView  _selectedItemView;

    private Vector3 _initPosition;
    private bool _isLock;

    void Start() 
    {
        _cache = CacheManager.Instance;
        _masterData = CharaMasterData.Instance;
        _loader = SingleInstance<CharaLoader>.Instance;
        _rotator = CharacterPivot.GetComponent<CharaRotator>();
        _anim = CharacterPivot.GetComponent<CharaAnim>();
        _previewCam = SingleInstance<CharaCamera>.Instance;
        _infoView = SingleInstance<CharaInfoView>.Instance;

        // Resting pivot position, which the fade-in slides back to.
        _initPosition = CharacterPivot.localPosition;
    }

    public void SetData(CharaData data)
    {
        _data = data;
        _infoView.Data = data;
    }

    public Coroutine Load()
    {
        return _loader.Load();
    }

    public void UpdateTex(bool isLock)
    {
        // The material is looked up by model name and texture variant; if none is found, the
        // renderers keep the material they had.
        MaterialData data = MaterialDataManager.Instance.Find(_data.Mode, _data.TexId);

        if (data != null)
        {
            // Locked characters get a different colour factor from unlocked ones.
            float colorFactor = isLock ? data.LockColorFactor : data.NormalColorFactor;

            SkinnedMeshRenderer[] renderers = _loadedChara.GetComponentsInChildren<SkinnedMeshRenderer>();

            for (int i = 0; i < renderers.Length; ++i)
            {
                renderers[i].material = data.Material;
                // Reading material after assigning it gives each renderer its own instance, so the
                // factor is set per renderer.
                renderers[i].material.SetFloat("_TexColorFactor", colorFactor);
            }
        }
    }

    public void UpdateModel(CharaData charaData, bool isLock)
    {
        // Releases the current model through the cache before loading the new one, so only one
        // model sits under the pivot.
        if (_loadedChara != null)
        {
            _cache.Destroy(_loadedChara.gameObject);
            _loadedChara = null;
        }

        _isLock = isLock;
        _data = charaData;
        _infoView.Data = _data;

        LoadCharacter();
    }

    public void SetChara(CharaData charaData, bool isLock)
    {
        _isLock = isLock;
        _data = charaData;

        // Both calls use the string form because StopCoroutine by name only stops coroutines
        // started by name. Restarting cancels a selection that is still in progress.
        StopCoroutine("IESelect");
        StartCoroutine("IESelect");
    }

    bool _playJumpNext = true;
    IEnumerator IESelect()
    {
        Hide();
        // Short pause between removing the old model and showing the new one.
        yield return new WaitForSeconds(0.01f);
        _infoView.Data = _data;
        yield return FadeIn();
    
        if (_playJumpNext)
        {
            _anim.PlayJump();
        }
        else
        {
            _anim.PlayAttack();
        }

        // Successive selections alternate between jump and attack, starting with jump.
        _playJumpNext = !_playJumpNext;
    }

    public void LoadCharacter()
    {
        // Camera framing is chosen by character type before the model appears.
        _previewCam.LookType(_data.CharaType);

        GameObject loadedGameObject = _cache.GetInstanceObject(_data.Mode);
        _loadedChara = loadedGameObject.transform;
        _loadedChara.parent = CharacterPivot;
        _loadedChara.localScale = Vector3.one;
        _loadedChara.localPosition = Vector3.zero;
        _loadedChara.localRotation = Quaternion.identity;

        _anim.SetTarget(_loadedChara);
        // The rotator also resets the model's yaw to its starting angle.
        _rotator.SetTarget(_loadedChara);
        
        UpdateTex(_isLock);
    }

    private IEnumerator IEFadeIn()
    {
        // Does not remove an earlier model, so callers release it first, as IESelect does through
        // Hide.
        LoadCharacter();

        // The pivot starts 1 unit left of rest and tweens back over AnimateTime. The coroutine
        // waits the same time, so callers yielding on FadeIn resume once the model lands.
        Vector3 startPivot = new Vector3(_initPosition.x - 1f, _initPosition.y, _initPosition.z);

        CharacterPivot.localPosition = startPivot;

        TweenPosition tweenPosition = TweenPosition.Begin(CharacterPivot.gameObject, AnimateTime, _initPosition);
        tweenPosition.method = Method;  

        yield return new WaitForSeconds(AnimateTime);
    }

    public Coroutine FadeIn()
    {
        gameObject.SetActive(true);

        return StartCoroutine(IEFadeIn());
    }

    public void Hide()
    {
        if (_loadedChara != null)
        {
            _cache.Destroy(_loadedChara.gameObject);
            _loadedChara = null;
        }
    }
}
