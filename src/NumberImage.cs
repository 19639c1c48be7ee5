/*
 * Draws an integer as a row of NGUI sprites, one per character of its formatted text, kept under a
 * generated NumbersContainer child. SetNumber turns the value into text with optional grouping,
 * custom format and sign, then SetNumberFormat maps each character to a sprite name, reuses or
 * creates sprites by index, lays them out left to right, shrinks the container to maxWidth,
 * offsets it by pivot and hands the sprites to the widget group before reapplying depth.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class NumberImage : UIWidgetGroup
{
	public enum SignType
	{
		Default = 0,
		Plus = 1,
		Cross = 2,
	}

	public enum StretchDirection
	{
		WidthAndHeight,
		WidthOnly,
	}
	
	public int depth;
	public string numberPrefixName = "score_num_";
	public string commaSpriteName = string.Empty;

	public string format = string.Empty;

	public GameObject numberSpritePrefab;

	[SerializeField]
	private int _number;

	public UIWidget.Pivot pivot = UIWidget.Pivot.Center;
	[SerializeField]
	private Color _color = Color.white;

	[System.ObsoleteAttribute("signTypeを使う")]
	public bool activePlus = false;

	public bool numberColorOnly = false;
	public SignType signType = SignType.Default;
	public bool showSignWhenZero = false;

	public float padding;
	public float maxWidth;

	public StretchDirection stretch = StretchDirection.WidthAndHeight;

	public bool isDepthIncrement = false;

	private Transform numbersContainer;
	
	private List< UISprite > _numbers;
	
	//自動的にColor適用されます。
	public Color color
	{
		get
		{
			return _color;
		}
		set
		{
			// Recolours every sprite already in the container, not only digits, then stores the
			// value for later rebuilds.
			if (numbers != null) 
			{
				foreach(UISprite numSprite in numbers) 
				{
					numSprite.color = value;
				}
			}
			
			_color = value;
		}
	}
	
	public int number
	{
		get
		{
			return _number;
		}
		set
		{
			// Also rebuilds when the container does not exist yet, so the first assignment draws
			// even if the value equals the serialized one.
			if(_number != value || numbersContainer == null)
			{
				_number = value;
				SetNumber(_number);
			}
		}
	}

	private List< UISprite > numbers
	{
		get
		{
			// Built once from the container's existing children; stays null until the container
			// exists and afterwards is kept in sync by Add and RemoveAt rather than rescanned.
			if(numbersContainer != null && _numbers == null)
			{
				_numbers = new List< UISprite >();
				
				for(int i = 0; i < numbersContainer.childCount; i++)
				{
					UISprite numSprite = numbersContainer.GetChild(i).GetComponent< UISprite >();
					_numbers.Add(numSprite);
				}
			}
			
			return _numbers;
		}
	}

	public Transform NumbersContainer
	{
		get { return numbersContainer; }
	}

	void Awake()
	{
		if( activePlus )
		{
			Debug.LogWarning("signTypeを使うように修正してください");
			signType = SignType.Plus;
		}
	}
	
	public void SetNumber(int value)
	{
		_number = value;
	
		string strNewNumbers = null;

		// Grouping wins over format: 1234567 becomes "1,234,567".
		if( !string.IsNullOrEmpty(commaSpriteName) )
		{
			strNewNumbers = string.Format("{0:#,###0}", value);
		}
		else if( !string.IsNullOrEmpty(format) )
		{
			strNewNumbers = string.Format(format, value);
		}
		else
		{
			strNewNumbers = value.ToString();
		}

		switch( signType )
		{
		case SignType.Plus:
			// Negative values keep the '-' from formatting; zero gets the sign only with
			// showSignWhenZero, so Cross turns 5 into "x5".
			if( value > 0 || (showSignWhenZero && value == 0) )
			{
				strNewNumbers = "+" + strNewNumbers;
			}
			break;
		case SignType.Cross:
			if( value > 0 || (showSignWhenZero && value == 0) )
			{
				strNewNumbers = "x" + strNewNumbers;
			}
			break;
		default:
			break;
		}
			
		SetNumberFormat(strNewNumbers);
	}

	public void SetNumberFormat(string numberFormat)
	{
		if(numbersContainer == null)
		{
			numbersContainer = new GameObject("NumbersContainer").transform;
			numbersContainer.parent = this.gameObject.transform;
		}
		
		// Destroys sprites beyond the new length so only indexes still needed are reused.
		ClearNumber(numberFormat.Length);

		numbersContainer.localPosition = Vector3.zero;
		numbersContainer.localScale = Vector3.one;
		 
		List< UIWidget > sprites = new List< UIWidget >();
		
		Vector3 pos = new Vector3();
		int numCount = numbers.Count;
		
		float totalWidth = 0;
		float beforeWidth = 0;
		float sampleHeight = 0;

		for( int nextDigit = 0; nextDigit < numberFormat.Length; nextDigit++ )
		{
			string strNum = string.Empty;
			bool isNumberGlyph = false;
			switch(numberFormat[nextDigit])
			{
			case ',':
				strNum = commaSpriteName;
				isNumberGlyph = true;
				break;
			case '+':
				strNum = numberPrefixName + "plus";
				break;
			case '-':
				strNum = numberPrefixName + "minus";
				break;
			case 'x':
				strNum = numberPrefixName + "cross";
				break;
			case '.':
				strNum = numberPrefixName + "dot";
				isNumberGlyph = true;
				break;
			case '/':
				strNum = numberPrefixName + "slash";
				break;
			case ':':
				strNum = numberPrefixName + "colon";
				break;
			case '$':
				strNum = numberPrefixName + "dollar";
				break;
			case '¥':
				strNum = numberPrefixName + "yen";
				break;
			case 'c':
				strNum = numberPrefixName + "coin";
				break;
			case 'h':
				strNum = numberPrefixName + "heart";
				break;
			// Digits and other characters map to numberPrefixName plus the character, so '7' gives
			// "score_num_7" with the default prefix.
			default:
				strNum = numberPrefixName + numberFormat[nextDigit];
				isNumberGlyph = true;
				break;
			}

			if (!string.IsNullOrEmpty(strNum))
			{
				UISprite sprite = null;
				if( numCount <= nextDigit || numbers[nextDigit] == null)
				{
					GameObject digitObject = NGUITools.AddChild(numbersContainer.gameObject, numberSpritePrefab);
					sprite = digitObject.GetComponent<UISprite>();
					numbers.Add(sprite);
				}
				else
				{
					sprite = numbers[nextDigit];
				}

				sprite.spriteName = strNum;

				// With numberColorOnly, sign and symbol sprites keep their current colour; digits,
				// dot and comma take color.
				if(!numberColorOnly || isNumberGlyph)
				{
					sprite.color = color;
				}

				// 数字をサイズに合わせてリサイズ
				ResizeNumberImage(sprite);

				if( sampleHeight == 0 )
				{
					sampleHeight = sprite.height;
				}

				Vector2 size = new Vector2(sprite.width, sprite.height);

				float p = nextDigit > 0 ? padding : 0;

				// Each centre sits half the previous width plus half its own width plus padding
				// after the last: widths 20 and 30 with padding 2 give x 10 and 37 and totalWidth
				// 52.
				pos.x += ( (beforeWidth + size.x) / 2) + p;
				totalWidth += size.x + p;
				beforeWidth = size.x;
				
				sprite.transform.localPosition = pos;
				
				sprites.Add(sprite);			
			}
		}


		float ratio = 1f;

		// ストレッチ
		if(totalWidth > maxWidth && maxWidth > 0)
		{
			ratio = maxWidth / totalWidth;

			if( stretch == StretchDirection.WidthAndHeight )
			{
				numbersContainer.localScale = new Vector3(ratio, ratio, 1f);
			}
			else if( stretch == StretchDirection.WidthOnly )
			{
				numbersContainer.localScale = new Vector3(ratio, 1f, 1f);
			}
		}


		// アンカー設定
		FixByAnchor(totalWidth * ratio, sampleHeight * ratio);


		// Replaces the group's widgets with just these sprites before depth is reapplied to them.
		widgets = sprites.ToArray();
		
		SetDepth(depth);
	}

	protected virtual void ResizeNumberImage(UISprite numSprite)
	{
		numSprite.MakePixelPerfect();
	}

	private void FixByAnchor(float width, float height)
	{
		// Sprites start at x 0 and are centred on y 0, and SetNumberFormat has just reset the
		// container to the origin, so the pivot shifts it left by all or half of the width and up
		// or down by half the height.
		Vector3 containerPos = numbersContainer.localPosition;

		switch(pivot)
		{
		case UIWidget.Pivot.Center:	containerPos.x = -width / 2;													break;
		case UIWidget.Pivot.Top:		containerPos.y = -height / 2;	containerPos.x = -width / 2;					break;
		case UIWidget.Pivot.Bottom:	containerPos.y = height / 2;	containerPos.x = -width / 2;					break;
		case UIWidget.Pivot.Left:																					break;
		case UIWidget.Pivot.Right:	containerPos.x = -width;														break;
		case UIWidget.Pivot.TopLeft:	containerPos.y = -height / 2;													break;
		case UIWidget.Pivot.TopRight:	containerPos.y = -height / 2;	containerPos.x = -width;						break;
		case UIWidget.Pivot.BottomLeft:	containerPos.y = height / 2;													break;
		case UIWidget.Pivot.BottomRight:	containerPos.y = height / 2;	containerPos.x = -width;						break;
		default:																									break;
		}

		containerPos.z = numbersContainer.localPosition.z;

		numbersContainer.localPosition = containerPos;
	}

	private void ClearNumber(int numNextDigits = 0)
	{
		if(numbersContainer == null)
		{
			numbersContainer = new GameObject("NumbersContainer").transform;
			numbersContainer.parent = this.gameObject.transform;
		}

		// Removes from the end until numNextDigits entries remain; a shorter list is left as is.
		int length = numbers.Count - numNextDigits;
		
		for( int i = 0; i < length; ++ i )
		{
			int index = numbers.Count - 1;

			if (numbers[index] != null)
			{
				Transform numTransform = numbers[index].transform;
				// Destroy is not allowed outside play mode in the editor, hence the immediate
				// variant.
				if (!Application.isPlaying && Application.isEditor)
					DestroyImmediate(numTransform.gameObject);
				else
					Destroy(numTransform.gameObject);
			}
			
			numbers.RemoveAt(index);
		}
	}

	public override void SetDepth(int depth)
	{
		this.depth = depth;
		base.SetDepth(depth);

		if(isDepthIncrement && widgets != null)
		{
			int widgetCount = widgets.Length;
			
			for(int i = 0; i < widgetCount; ++i)
			{
				// Earlier sprites get higher offsets: with three widgets they add 2, 1 and 0 to
				// the depth left by base.SetDepth.
				widgets[i].depth += (widgetCount - i - 1);
			}
		}
	}
}
