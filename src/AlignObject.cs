/*
 * Positions the target so that the chosen pivot point of its NGUI widget bounds sits at its local
 * origin, then adds the offset. Reposition recomputes only when the bounds or pivot differ from
 * the last alignment, or when no alignment has happened yet. Update and OnEnable call it while
 * auto is set. Frozen axes and z keep the position the target had when the call began.
 */
using UnityEngine;

/// <summary>
/// 指定のObjをpivot.Center前提で指定の位置に合わせる
/// </summary>
[ExecuteInEditMode]
public class AlignObject : MonoBehaviour {
  [SerializeField] 
  Transform target;
  
  [SerializeField] 
  UIWidget.Pivot pivot = UIWidget.Pivot.Center;

  [SerializeField]
  Freeze freeze;
  [System.Serializable]
  public class Freeze {
    public bool x;
    public bool y;
  }

  [SerializeField]
  bool runOnlyOnce;

  Vector3 originPosition;
  Bounds lastBound;
  bool isAligned = false;
  UIWidget.Pivot lastPivot;

  void Awake() {
    Init();
  }
  bool isInited = false;
  void Init() {
    originPosition = target.localPosition;
    lastBound = new Bounds(Vector3.zero,Vector3.zero);
    isInited = true;
  }
  
  void Update () {
    if(auto) Reposition();
  }

  void OnEnable () {
    if(auto) Reposition();
  }

  [SerializeField]
  bool auto = true;
  public void Reposition () {
    if(!isInited) Init();
    // This is re-read on every call, so frozen axes and z follow the target's current position
    // rather than the one seen at Init.
    originPosition = target.localPosition;
    Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(target);
    if(lastBound != bound || lastPivot != pivot || !isAligned) {

      // pivotがcenterだから以下でよし
      Vector3 center = -1f * bound.center; 
      Vector3 pos = center;
      // For example, with bounds center (10, 4), size (20, 8) and pivot TopLeft, center becomes
      // (-10, -4), pos.y = -4 - 4 = -8 and pos.x = -10 + 10 = 0, which moves the bounds' top-left
      // corner onto the origin.
      switch (pivot) {
      case UIWidget.Pivot.Center:
        pos = center;
        break;
      case UIWidget.Pivot.Top:
        pos.y = center.y - bound.size.y / 2;
        break;
      case UIWidget.Pivot.Bottom:
        pos.y = center.y + bound.size.y / 2;
        break;
      case UIWidget.Pivot.Left:
        pos.x = center.x + bound.size.x / 2;
        break;
      case UIWidget.Pivot.Right:
        pos.x = center.x - bound.size.x / 2;
        break;

      case UIWidget.Pivot.TopLeft:
        pos.y = center.y - bound.size.y / 2;
        pos.x = center.x + bound.size.x / 2;
        break;

      case UIWidget.Pivot.TopRight:
        pos.y = center.y - bound.size.y / 2;
        pos.x = center.x - bound.size.x / 2;
        break;

      case UIWidget.Pivot.BottomLeft:
        pos.y = center.y + bound.size.y / 2;
        pos.x = center.x + bound.size.x / 2;
        break;

      case UIWidget.Pivot.BottomRight:
        pos.y = center.y + bound.size.y / 2;
        pos.x = center.x - bound.size.x / 2;
        break;
      }
      pos.z = originPosition.z;
      pos += offset;

      // This runs after the offset is added, so a frozen axis ignores both the pivot and the
      // offset.
      if(freeze.x) pos.x = originPosition.x;
      if(freeze.y) pos.y = originPosition.y;

      target.localPosition = pos;
      isAligned = true;
      lastPivot = pivot;
      lastBound = bound;
    }

    // The component is removed on the first call, whether or not that call moved anything.
    if(runOnlyOnce) Destroy(this);
  }

  [SerializeField]
  Vector3 offset = Vector3.zero;
}
