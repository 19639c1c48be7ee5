/*
 * Drives a scrolling carousel of character item views and reports which one sits under a fixed
 * selection ray. Awake creates one view per master entry, parents it to the wrap content and marks
 * it locked unless the user owns that character. Once the fade-in and centering have both
 * finished, Update raycasts each frame between two marker transforms. The first tagged view it
 * hits becomes the new selection and fires OnSelectedFunc. Select has to run before FadeIn,
 * because the fade ends by centering on the selected view; Hide and FadeOut pause selection again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class CharaSelector : MonoBehaviour
{
    public delegate void OnCharacterSelected(CharaData charaData);
    public delegate void OnItemViewClick();

    public OnCharacterSelected OnSelectedFunc;
    public OnItemViewClick OnItemViewClickFunc;

    public UITweener.Method Method;

    public GameObject ItemPrefab;

    public Transform RaySelector;
    public Transform RayStart;
    public Transform RayEnd;

    /// <summary>
    /// Reads the current selection, so Select must have run first.
    /// </summary>
    public GameObject Indicator
    {
        get {
            return _selected.Indicator.gameObject;
        }
    }

    private Vector3 _initPosition;

    private List<CharaData>    _dataList;
    public List<CharaItemView> ItemViews;

    private CharaItemView _selected;

    private TexSelector _texView;

    /// <summary>
    /// Update only works while both flags are true. The centering callback sets _isInit, and the
    /// end of the fade-in sets _isReady.
    /// </summary>
    private bool _isInit = false;
    private bool _isReady = false;

    private UICenterOnChildEx _uiCenterOnChildEx;
    private UIWrapContentEx _uiWrapEx;
    private UIPanel _uiPanel;

    public bool DebugEnable = true;

    public float AnimateTime = 0.3f;
    public float WaitStepTime = 0.15f;

    private void Awake()
    {
        _initPosition = this.transform.localPosition;

        _uiPanel = GetComponent<UIPanel>();
        
        UserData userData = ApplicationDataLoader.Instance.AppData.UserData;

        // Uses the master list in its descending Sort order, so the carousel order matches it.
        _dataList = CharaMasterData.Instance.DataList;

        ItemViews = new List<CharaItemView>();
        _texView = SingleInstance<TexSelector>.Instance;
        _uiWrapEx = GetComponentInChildren<UIWrapContentEx>();
        _uiCenterOnChildEx = GetComponentInChildren<UICenterOnChildEx>();

        for (int i = 0; i < _dataList.Count; ++i)
        {
            GameObject itemObject = Instantiate(ItemPrefab) as GameObject;
            CharaItemView itemView = itemObject.GetComponent<CharaItemView>();
            
            CharaData data = _dataList[i];

            itemObject.name = string.Format("ItemView_{0}", i);
            itemObject.transform.parent = _uiWrapEx.transform;
            itemObject.transform.localScale = Vector3.one;
            
            itemView.Data = data;
            // Initial draw depth follows list order in steps of 5; the wrap update below rewrites
            // it by position.
            itemView.Depth = i * 5;
            bool isLock = !userData.IsHaveChara(data.Id);
            itemView.IsLock = isLock;
            itemView.IsSelect = false;
            itemView.OnClickFunc = OnItemClick;
            
            ItemViews.Add(itemView);
        }

        _uiCenterOnChildEx.onFinished = ()=> {
            _isInit = true;
        };

        // Whenever the wrap content updates an item, every view's depth is recomputed from its x
        // position, so views further right draw above those to their left. For example, views at x
        // -200, 0 and 200 get depths 0, 5 and 10.
        _uiWrapEx.OnItemUpdateFunc = (Transform t, int i)=> {
            CharaItemView[] items = ItemViews.ToArray();
            Array.Sort<CharaItemView>(items, (CharaItemView a, CharaItemView b)=> {
                return a.transform.localPosition.x.CompareTo(b.transform.localPosition.x);
            });
            
            for (int k = 0; k < items.Length; ++k)
            {
                items[k].Depth = k * 5;
            }
        };
    }

    public void OnMove()
    { }

    private void Change()
    {
        if (OnSelectedFunc != null && _selected != null) {
            OnSelectedFunc(_selected.Data);
        }
    }

    public void Update()
    {
        if (!_isReady || !_isInit) {
            return;
        }

        Ray ray = new Ray(RayStart.position, RayEnd.position - RayStart.position);
        // The cast length is the distance between the two markers' local positions.
        float dis = (RayEnd.localPosition - RayStart.localPosition).magnitude;
        int layerMask = 1 << 11; // ItemView

        RaycastHit[] hits = Physics.RaycastAll(ray, dis, layerMask);

        foreach (var hit in hits)
        {
            Transform target = hit.transform;

            if (target.CompareTag("charaItemView"))
            {
                // Hitting the view that is already selected ends this frame's check, so the sound
                // and callback fire only on a change.
                if (_selected != null && _selected.gameObject == target.gameObject)
                {
                    return;
                }

               _selected.IsSelect = false;
               _selected = target.GetComponent<CharaItemView>();
               _selected.IsSelect = true;

                Sound.SE("9");

                if (OnSelectedFunc != null)
                {
                    OnSelectedFunc(_selected.Data);
                }
            
                // Only the first matching hit in the array is acted on.
                return;
            }
        }
    }

    public void OnItemClick(CharaItemView view) 
    {
        // Clicks only count on the currently selected view; clicks on any other view are ignored
        // here.
        if (_selected != view)
        {
            return;
        }
        else if (OnItemViewClickFunc != null)
        {
            OnItemViewClickFunc();
        }
    }

    public void Select(int charaId)
    {
        // Clearing both flags pauses Update until the fade-in and recentering complete.
        _isInit = false;
        _isReady = false;

        _selected = ItemViews.Find(x => x.Data.Id == charaId);
        _selected.IsSelect = true;
    }

    public void UnlockSelectedItem()
    {
        _selected.IsLock = false;
    }

    public void LockSelectedItem()
    {
        _selected.IsLock = true;
    }

    public void Hide()
    {
        _isReady = false;

        // Alpha drops to 0 at once, so the next fade-in starts from transparent.
        TweenAlpha.Begin(_uiPanel.gameObject, 0f, 0f);
        gameObject.SetActive(false);
    }

    public Coroutine FadeIn()
    {
        gameObject.SetActive(true);

        // The object is activated first because a coroutine cannot start on an inactive object;
        // the returned Coroutine lets callers wait for the fade.
        return this.StartCoroutine(IEFadeIn());
    }

    private IEnumerator IEFadeIn()
    {   
        TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 1f);

        // The panel slides in from 500 units right of its start position while its alpha rises
        // over AnimateTime.
        this.transform.localPosition = new Vector3(_initPosition.x + 500f, _initPosition.y, _initPosition.z);

        TweenPosition tweenPosition = TweenPosition.Begin(this.gameObject, AnimateTime, _initPosition);
        tweenPosition.method = Method;  
        
        yield return new WaitForSeconds(AnimateTime);

        // Selection resumes only after the slide. The carousel is then recentred and scrolled to
        // the selected view, and the centering callback sets _isInit.
        _isReady = true;
        _uiCenterOnChildEx.Recenter();
        _selected.DoClickToCenter();
    }

    public Coroutine FadeOut()
    {
        if (!gameObject.activeSelf)
        {
            // Returns null when already hidden, so no fade starts.
            return null;
        }

        return this.StartCoroutine(IEFadeOut());
    }

    private IEnumerator IEFadeOut()
    {
        // Selection stops before the slide, so views moving past the ray cannot change the choice.
        _isReady = false;

        TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 0f);

        Vector3 fadeToPosition = new Vector3(_initPosition.x + 500f, _initPosition.y, _initPosition.z);

        TweenPosition tweenPosition = TweenPosition.Begin(this.gameObject, AnimateTime, fadeToPosition);
        tweenPosition.method = Method;  

        yield return new WaitForSeconds(AnimateTime);

        gameObject.SetActive(false);
    }

    private void DebugLog(string format, params object[] args)
    {
        if (DebugEnable) 
        { 
            Debug.Log(string.Format("[CharaSelector]" + format, args)); 
        }
    }
}
