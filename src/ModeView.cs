/*
 * One item in the carousel. It stores the depth, local position and rotation of the slot it
 * currently occupies, and tweens itself into a neighbour's slot. ModeSelector links Prev and Next,
 * calls Init, and then calls MoveNext or MovePrev on every view in one loop. Each view reads its
 * neighbour's stored slot data as its target before yielding. The stored values are refreshed only
 * when a move's wait ends, or when LockAccessData forces a still-running tween to finish.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ModeView : MonoBehaviour
{

    #region Public Variable
    public int ViewId;

    public UISprite Image;
    public UISprite Mask;
    public UISprite Lock;

    public UISprite Indicator;
    #endregion //Public Variable

    #region Public Member
    public ModeSelector Selector { get; private set; }

    /// <summary>
    /// Position, Rotation and Depth describe the slot, not the live transform while a tween is
    /// running.
    /// </summary>
    public Vector3 Position { get; private set; }
    public Vector3 Rotation { get; private set; }
    public int Depth { get; private set; }

    /// <summary>
    /// Setting this also shows or hides the Indicator sprite.
    /// </summary>
    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            _isSelected = value;
            Indicator.gameObject.SetActive(_isSelected);
        }
    }

    public ModeView Prev { get; set; }
    public ModeView Next { get; set; }
    #endregion //Public Member

    Tweener tweener;

    #region Init
    public void Init(ModeSelector selector)
    {
        Selector = selector;
        Depth = Image.depth;
        Position = transform.localPosition;
        Rotation = transform.eulerAngles;
        IsSelected = false;
    }

    /// <summary>
    /// Places the view and sets the Mask one depth above the Image. The stored slot values only
    /// pick these up when Init runs afterwards.
    /// </summary>
    public void Setup(int id, Vector3 localPos, int depth, string spriteName)
    {
        ViewId = id;
        transform.localPosition = localPos;

        Image.depth = depth;
        Mask.depth = depth + 1;

        Image.spriteName = spriteName;
        Image.MakePixelPerfect();
    }
    #endregion //Init

    #region Move
    public Coroutine MoveNext()
    {
        return StartCoroutine(IEMoveNext());
    }
    IEnumerator IEMoveNext()
    {
        // If an earlier tween is still running, it is jumped to its end and that slot is stored
        // first, so the new move starts from a settled slot.
        LockAccessData();
        SetDepth(Next.Depth);
        tweener = HOTween.To(transform, Selector.AnimateTime, new TweenParms()
            .Prop("localPosition", Next.Position)
            .Prop("eulerAngles", Next.Rotation)
            .Ease(Selector.AnimateType)
            .OnComplete(() =>
            {

            }));
        // Waits slightly longer than the tween so the transform has reached its target before
        // ReleaseAccessData reads it.
        yield return new WaitForSeconds(Selector.AnimateTime + 0.01f);
        ReleaseAccessData();
    }
    public Coroutine MovePrev()
    {
        return StartCoroutine(IEMovePrev());
    }
    private IEnumerator IEMovePrev()
    {
        LockAccessData();
        SetDepth(Prev.Depth);
        tweener = HOTween.To(transform, Selector.AnimateTime, new TweenParms()
            .Prop("localPosition", Prev.Position)
            .Prop("eulerAngles", Prev.Rotation)
            .Ease(Selector.AnimateType)
            .OnComplete(() =>
            {

            }));
        yield return new WaitForSeconds(Selector.AnimateTime + 0.01f);
        ReleaseAccessData();
    }
    /// <summary>
    /// Keeps the Mask one level and the Lock two levels above the Image. Mask and Lock may be null
    /// here.
    /// </summary>
    void SetDepth(int depth)
    {
        Image.depth = depth;
        if (Mask != null)
        {
            Mask.depth = depth + 1;
        }
        if (Lock != null)
        {
            Lock.depth = depth + 2;
        }
    }

    void LockAccessData()
    {
        if (tweener != null && !tweener.isComplete)
        {
            tweener.Complete();
            ReleaseAccessData();
        }
    }
    void ReleaseAccessData()
    {
        Depth = Image.depth;
        Position = transform.localPosition;
        Rotation = transform.eulerAngles;
    }
    #endregion //Move

    public override string ToString()
    {
        // Requires both Next and Prev to be set.
        return string.Format("View: {0}, Next: {1}, Prev: {2}", name, Next.name, Prev.name);
    }

    private bool _isSelected;

    /// <summary>
    /// Write-only property that shows or hides the Mask and the Lock together.
    /// </summary>
    public bool IsLock
    {
        set
        {
            Mask.gameObject.SetActive(value);
            Lock.gameObject.SetActive(value);
        }
    }

    void OnDrawGizmosSelected()
    {
        if (Next == null)
            return;
        Gizmos.color = Color.green;
        Gizmos.DrawLine(Position, Next.Position);
    }
}
