/*
 * Serializable screen category holding a name, a height and a minimum and maximum aspect as
 * width-height pairs.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ScreenSizeType {
	/// <summary>
	/// Resoulationの名前
	/// </summary>
	[SerializeField]
	public string Name;

	/// <summary>
	/// 比率
	/// </summary>
	public float Ratio {
		// Midpoint of the two ratios: aspects of 4:3 and 16:9 give (1.333 + 1.778) / 2 ≈ 1.556.
		get { return ((MinASpect.x / MinASpect.y) + (MaxASpect.x / MaxASpect.y)) / 2.0f;}
	}
	public float MinRatio {
		get { return (MinASpect.x / MinASpect.y); }
	}
	public float MaxRatio {
		get { return (MaxASpect.x / MaxASpect.y); }
	}
	
	/// <summary>
	/// 高さ
	/// </summary>
	[SerializeField]
	public int Height;
	
	[SerializeField]
	private Vector2 MinASpect;
	[SerializeField]
	private Vector2 MaxASpect;
}
