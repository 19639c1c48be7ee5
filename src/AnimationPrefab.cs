/*
 * Holds a BaseGameAnimation prefab and creates one clone of it as a child of this object. The
 * clone is made in Init when _loadOnInit is set, or otherwise on the first read of animation.
 * DestroyAnimation removes the clone, so the next read creates a fresh one.
 */
using UnityEngine;
using Beltelio.Scene;

public class AnimationPrefab : BaseScript
{
    [SerializeField]
    private BaseGameAnimation       animationPrefab;
    protected BaseGameAnimation     _animation;
    public BaseGameAnimation        animation
    {
        get
        {
            if (_animation == null)
                CreateAnimation();

            return _animation;
        }
    }

    [SerializeField]
    private bool                    _loadOnInit = true;

    public override void Init()
    {
        if(_loadOnInit && _animation == null)
            CreateAnimation();

        base.Init();
    }

    /// <summary>
    /// An override must store its result in _animation, or the getter will call this again on every
    /// read.
    /// </summary>
    protected virtual void CreateAnimation()
    {
        _animation = Beltelio.Util.ObjectUtil.CloneGameObject<BaseGameAnimation>(animationPrefab, transform);
    }

    public void DestroyAnimation()
    {
        if (_animation != null)
        {
            GameObject.Destroy(_animation.gameObject);
            _animation = null;
        }
    }

    public BaseGameAnimation GetAnimationPrefab()
    {
        return animationPrefab;
    }
}
