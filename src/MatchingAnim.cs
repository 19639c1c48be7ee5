/*
 * Drives the pre-match presentation: two character models on a shared pivot, plus avatars, names,
 * win counts and high scores for both players, with UI panels faded in and out. Awake turns the
 * inspector's per-character fixed positions into two dictionaries and hides the 3D camera.
 * MatchingScene calls Init, which fills the UI and places the models before calling back a frame
 * later, then FadeIn, then FadeOut. When the local player is not master, the avatar and info sides
 * are swapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Beltelio;

/// <summary>
/// 	マッチング演出部分のスクリプト
/// </summary>
public class MatchingAnim : MonoBehaviour
{
    public Transform selfInfo;
    public Transform rivalInfo;
    public GameObject leftAnchor;
    public GameObject rightAnchor;
    public UITexture	Background;		// 背景
    public UITexture	PlayerAvatar;	// プレイヤーアバター
    public UITexture	RivalAvatar;	// 対戦相手アバター
    public UILabel RivalName;           // 相手のニックネーム
    public UILabel SelfName;            // 自分のニックネーム
    public NumberImage	SelfWin;		// 自分の勝利数
    public NumberImage	SelfHighScore;	// 自分のハイスコア
    public NumberImage	RivalWin;		// 相手の勝利数
    public NumberImage	RivalHighScore;	// 相手のハイスコア
    public Transform Pivot;
    public Camera Camera3D;
    /// <summary>
    /// 自分のアバターが動く速度
    /// </summary>
    public float SelfAngle;
    /// <summary>
    /// 相手のアバターが動く速度
    /// </summary>
    public float RivalAngle;
    /// <summary>
    /// 演出にかける時間
    /// </summary>
    public float AnimTime = 5.0f;
    /// <summary>
    /// フェードアウトされるUIパネル
    /// </summary>
    public UIPanel[] UIPanels;
    /// <summary>
    /// 固定位置用のデータ
    /// </summary>
    [System.Serializable]
    public class LookData
    {
        public Transform FixTarget;
        public CharaType CharaType;
    }
    /// <summary>
    /// 自分用側の固定位置
    /// </summary>
    [SerializeField]
    public LookData[] SelfFixTargets;
    [SerializeField]
    public LookData[] RivalFixTargets;

    /// <summary>
    /// Maps CharaType to the fixed transform on the master side; the rival dictionary holds the
    /// opposite slot. Which dictionary a model uses depends on IsMaster, not on which player the
    /// model belongs to.
    /// </summary>
    private Dictionary<CharaType, Transform> _selfLookDict;
    private Dictionary<CharaType, Transform> _rivalLookDict;
    GameObject selfGameObject;        // 自分のキャラクター
    GameObject rivalGameObject;       // 対戦相手のキャラクター
    Vector3 selfInitPosition;
    Vector3 rivalInitPosition;


    /// <summary>
    /// インスペクタに設定したものを辞書化
    /// </summary>
    void Awake()
    {
        // Dictionary.Add throws on a repeated CharaType, so each array may list a type at most
        // once. A type missing from an array makes the later lookup in IEInit throw.
        this._selfLookDict = new Dictionary<CharaType, Transform>();
        foreach (var fixTarget in this.SelfFixTargets )
        {
            this._selfLookDict.Add(fixTarget.CharaType, fixTarget.FixTarget);
        }
        this._rivalLookDict = new Dictionary<CharaType, Transform>();
        foreach (var fixTarget in this.RivalFixTargets)
        {
            this._rivalLookDict.Add(fixTarget.CharaType, fixTarget.FixTarget);
        }
        Camera3D.gameObject.SetActive(false);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="info">遷移前に渡された情報</param>
    /// <param name="onComplete">初期化完了時に呼ばれるハンドラ</param>
    public void Init(MatchingParams info, Action onComplete = null)
    {
        StartCoroutine(IEInit(info, onComplete));
    }

    IEnumerator IEInit(MatchingParams info, Action onComplete = null)
    {
        Camera3D.gameObject.SetActive(false);
        foreach (var panel in UIPanels)
        {
            // A zero-duration tween to alpha 0 hides the panels at once, so nothing shows before
            // FadeIn.
            TweenAlpha.Begin(panel.gameObject, 0.0f, 0.0f);
        }

        // Anchors are added at runtime and pinned once to the bottom-left and bottom-right corners
        // of the 2D UI camera.
        var left = leftAnchor.AddComponent<UIAnchor>();
        var right = rightAnchor.AddComponent<UIAnchor>();

        left.uiCamera = CameraManager.Instance.UI2DCamera.camera;
        left.side = UIAnchor.Side.BottomLeft;
        left.runOnlyOnce = true;
        right.uiCamera = CameraManager.Instance.UI2DCamera.camera;
        right.side = UIAnchor.Side.BottomRight;
        right.runOnlyOnce = true;

        // アバター用のデータ読込
        var selfAvatarData = AvatarDataManager.Instance.Load(info.SelfChara.Id);
        var rivalAvataData = AvatarDataManager.Instance.Load(info.RivalChara.Id);

        // マスターかどうかで表示位置を変更
        if (!info.IsMaster) {
            var pos = PlayerAvatar.transform.localPosition;
            var rot = PlayerAvatar.transform.localRotation;
            var scale = PlayerAvatar.transform.localScale;
            PlayerAvatar.transform.localPosition = RivalAvatar.transform.localPosition;
            PlayerAvatar.transform.localRotation = RivalAvatar.transform.localRotation;
            PlayerAvatar.transform.localScale = RivalAvatar.transform.localScale;
            RivalAvatar.transform.localPosition = pos;
            RivalAvatar.transform.localRotation = rot;
            RivalAvatar.transform.localScale = scale;
            selfInfo.parent = rightAnchor.transform;
            rivalInfo.parent = leftAnchor.transform;
        }

        // This runs after any swap and takes each anchor's first child as its info block. Each
        // block is offset by half its bounds plus a 10-unit margin: a 200×80 block ends up at
        // (110, 50) on the left and at (-110, 50) on the right.
        var leftInfo = leftAnchor.transform.GetChild(0);
        var leftInfoBounds = NGUIMath.CalculateRelativeWidgetBounds(leftInfo);
        leftInfo.transform.localPosition = new Vector3(leftInfoBounds.size.x / 2.0f + 10.0f, leftInfoBounds.size.y / 2.0f + 10.0f);

        var rightInfo = rightAnchor.transform.GetChild(0);
        var rightInfoBounds = NGUIMath.CalculateRelativeWidgetBounds(rightInfo);
        rightInfo.transform.localPosition = new Vector3(-rightInfoBounds.size.x / 2.0f - 10.0f, rightInfoBounds.size.y / 2.0f + 10.0f);


        // UIに情報を乗せていく
        PlayerAvatar.mainTexture = selfAvatarData.Texture;
        RivalAvatar.mainTexture = rivalAvataData.Texture;
        SelfName.text = info.SelfNickName.ToUpper();
        RivalName.text = info.RivalNickName.ToUpper();
        SelfWin.SetNumber(info.SelfWin);
        RivalWin.SetNumber(info.RivalWin);
        SelfHighScore.SetNumber(info.SelfHighScore);
        RivalHighScore.SetNumber(info.RivalHighScore);

        // キャラクター用のデータ読込
        this.selfGameObject = CacheManager.Instance.GetInstanceObject(info.SelfChara.Mode);
        this.selfGameObject.transform.parent = this.Pivot;
        // Position and rotation come from the slot the model occupies: the self dictionary for the
        // local model when IsMaster and the rival one otherwise, always keyed by the character's
        // own CharaType.
        this.selfGameObject.transform.localPosition = info.IsMaster ?
			this._selfLookDict[info.SelfChara.CharaType].localPosition :
			this._rivalLookDict[info.SelfChara.CharaType].localPosition;
        this.selfGameObject.transform.localScale = Vector3.one;
        this.selfGameObject.transform.localRotation = info.IsMaster ?
			this._selfLookDict[info.SelfChara.CharaType].localRotation :
			this._rivalLookDict[info.SelfChara.CharaType].localRotation;
        this.SetTex(this.selfGameObject, info.SelfChara);

        this.rivalGameObject = CacheManager.Instance.GetInstanceObject(info.RivalChara.Mode);
        this.rivalGameObject.transform.parent = this.Pivot;
        this.rivalGameObject.transform.localPosition = info.IsMaster ?
			this._rivalLookDict[info.RivalChara.CharaType].localPosition :
			this._selfLookDict[info.RivalChara.CharaType].localPosition;
        this.rivalGameObject.transform.localScale = Vector3.one;
        this.rivalGameObject.transform.localRotation = info.IsMaster ?
			this._rivalLookDict[info.RivalChara.CharaType].localRotation :
			this._selfLookDict[info.RivalChara.CharaType].localRotation;
        this.SetTex(this.rivalGameObject, info.RivalChara);


        // Defers onComplete by one frame, after the placements above.
        yield return new WaitForEndOfFrame();

        if (onComplete != null) onComplete();
    }

    /// <summary>
    /// modelにcharaから取得したマテリアルを代入する
    /// </summary>
    void SetTex(GameObject model, global::CharaData chara)
    {
        // Without a MaterialData entry for the character's mode and texture id, the model keeps
        // its current materials. Otherwise every skinned mesh renderer gets that material with
        // _TexColorFactor set to the entry's normal color factor. Reading .material gives each
        // renderer its own instance, so the factor is set per renderer.
        MaterialData data = MaterialDataManager.Instance
            .Find(chara.Mode, chara.TexId);
        if (data != null)
        {
            float colorFactor = data.NormalColorFactor;

            SkinnedMeshRenderer[] rs = model.GetComponentsInChildren<SkinnedMeshRenderer>();
            Material[] mats = new Material[rs.Length];

            for (int i = 0; i < rs.Length; ++i)
            {
                mats[i] = data.Material;
                rs[i].material = data.Material;
                rs[i].material.SetFloat("_TexColorFactor", colorFactor);
            }
        }
    }

    /// <summary>
    /// フェードイン
    /// </summary>
    public void FadeIn(Action onComplete = null)
    {
        StartCoroutine(this.IEFaceIn(onComplete));
    }
    IEnumerator IEFaceIn(Action onComplete = null)
    {
        this.Camera3D.gameObject.SetActive(true);
        foreach (var panel in UIPanels)
        {
            TweenAlpha.Begin(panel.gameObject, 0.1f, 1.0f);
        }

        // The panels fade in over 0.1 s, but the callback waits the full AnimTime (5 s by
        // default), so the presentation holds that long before the caller moves on.
        yield return new WaitForSeconds(AnimTime);
        if (onComplete != null) onComplete();
    }

    /// <summary>
    /// フェードアウト
    /// </summary>
    public void FadeOut(Action onComplete = null)
    {
        StartCoroutine(this.IEFadeOut(onComplete));
    }

    IEnumerator IEFadeOut(Action onComplete = null)
    {
        // The 3D camera is switched off at once while the panels fade over 1 s, which matches the
        // 1 s wait before the callback.
        Camera3D.gameObject.SetActive(false);
        foreach (var panel in UIPanels)
        {
            TweenAlpha.Begin(panel.gameObject, 1.0f, 0.0f);
        }

        yield return new WaitForSeconds(1.0f);
        if (onComplete != null) onComplete();
    }
}
