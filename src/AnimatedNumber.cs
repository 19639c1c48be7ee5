/*
 * Animates the digits of the NumberImage on the same object: it counts up from zero to a target
 * with an eased tween, and it can make the digits blink by fading their alpha. Setting Number and
 * calling the short SetNumber overload both lead to the four-argument SetNumber, which tweens the
 * NumberImage's number field. SetBlink tweens this component's own Alpha property. Each tween is
 * kept in a field, so a new request first forces an unfinished one to complete. Awake caches the
 * NumberImage, and every other member relies on it.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// 数値表示アニメーションのクラス
/// </summary>
[RequireComponent(typeof(NumberImage))]
public class AnimatedNumber : MonoBehaviour {
	/// <summary>
	/// イージングの種類
	/// </summary>
	public EaseType AnimateType;

	/// <summary>
	/// アニメーションにかける時間
	/// </summary>
	public float AnimateTime;

	/// <summary>
	/// 表示しているNumberImage
	/// </summary>
	private NumberImage _numberImage;

	/// <summary>
	/// Tweenのインスタンス
	/// </summary>
	private Tweener _runner;

	/// <summary>
	/// Blinkのインスタンス
	/// </summary>
	private Tweener _blink;

	/// <summary>
	/// リアルタイムにアルファプロパティを確認したいので持っておく
	/// </summary>
	private float _alpha;

	void Awake() {
		this._numberImage = this.GetComponent<NumberImage>();
	}

	/// <summary>
	/// NumberImageにくっついている数値の取得・設定
	/// </summary>
	public int Number {
		get { return _numberImage.number; }
		set { SetNumber(value); }
	}
	
	/// <summary>
	/// アルファプロパティ
	/// </summary>
	public float Alpha {
		get { return this._alpha; }
		set {
			this._alpha = value;
			// Setting Alpha stores the value and pushes it to every widget of the NumberImage, so
			// one tweened property drives all digits. The getter returns the stored copy, not a
			// widget's alpha.
			foreach (var widget in this._numberImage.widgets) {
				widget.alpha = this._alpha;
			}
		}
	}

	/// <summary>
	/// もし傾いていたら直立させる
	/// </summary>
	public void FixRotation() {
		if (_numberImage.NumbersContainer != null) {
			_numberImage.NumbersContainer.localEulerAngles = Vector3.zero;
		}
	}

	/// <summary>
	/// 任意の数字に向かって、適当なアニメーションをさせる
	/// </summary>
	/// <param name="value">変化させる値</param>
	/// <param name="callback">コールバック</param>
	public void SetNumber(int value, Action callback = null) {
		SetNumber(value, 0, AnimateTime, callback);
	}

	/// <summary>
	/// 任意の数字に向かって、任意のアニメーションをさせる
	/// </summary>
	/// <param name="value">変化させる値</param>
	/// <param name="delay">ディレイ</param>
	/// <param name="duration">持続時間</param>
	/// <param name="callback">コールバック</param>
	public void SetNumber(int value, float delay, float duration, Action callback = null) {
		// Completing an unfinished count before replacing it stops two tweens from writing the
		// same number field.
		if (_runner != null && !this._runner.isComplete) {
			this._runner.Complete();
		}

		// The count always restarts from zero and stays invisible until the delay has passed and
		// OnStart sets alpha back to 1.
		_numberImage.number = 0;
		Alpha = 0.0f;

		_runner = HOTween.To(this._numberImage, duration,
		                     new TweenParms()
		                     .Prop("number", value)
		                     .Ease(AnimateType)
		                     .OnStart(delegate() {
									FixRotation();
									Alpha = 1.0f;
								})
		                     .OnComplete(delegate() {
									// Writing the target again at the end leaves exactly that
									// value displayed once the tween finishes.
									_numberImage.number = value;
									if (callback != null) {
										callback();
									}
								})
		                     .Delay(delay)
		);
	}

	/// <summary>
	/// 点滅をさせる
	/// </summary>
	/// <param name="delay">ディレイ</param>
	/// <param name="duration">持続時間</param>
	/// <param name="loop">ループ回数</param>
	/// <param name="callback">コールバック</param>
	public void SetBlink(float delay, float duration, int loop, Action callback = null) {
		if (_blink != null && !this._blink.isComplete) {
			this._blink.Complete();
		}

		// Each loop fades Alpha from 1 to 0 over duration, and OnStepComplete restores 1 between
		// loops. For example, SetBlink(0, 0.1f, 5) gives five 0.1 s fades, about 0.5 s in all,
		// before OnComplete restores full alpha and calls back.
		_blink = HOTween.To(this, duration,
		                    new TweenParms()
		                    .Prop("Alpha", 0.0f)
		                    .Ease(EaseType.Linear)
		                    .Loops(loop)
		                    .OnStepComplete(delegate() {
									Alpha = 1.0f;
								})
		                    .OnComplete(delegate() {
									Alpha = 1.0f;
									if (callback != null) {
										callback();
									}
								})
		                    .Delay(delay)
		);
	}
}
