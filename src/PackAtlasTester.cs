/*
 * Loads textures from Resources at prefixPath plus each entry of texturesPaths and packs them into
 * one atlas on this object's material. Order lives in each Content's precedence, which starts as
 * its list index and is only ever swapped, so it stays a permutation of 0 to n-1 while list
 * positions never change; lookups map precedence back to index by linear search. ReLoad reorders
 * precedence by area, SwitchList swaps two entries, and GetTexture and CreateAtlas read textures
 * in precedence order.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackAtlasTester : MonoBehaviour {

	public class Content
	{
		public Texture2D	texture;
		public int precedence;
		public string path;
		public bool isSelect=false;
		
		public Content(string prefix ,string path,int i)
		{
			this.path = path;
			precedence = i;
			texture = Resources.Load(prefix + path) as Texture2D;
		}

		public int size
		{
			get
			{
				return  texture.width * texture.height;
			}
		}
	}
	
	List<Content> _textureList;
	public List<Content> textureList
	{
		get
		{
			if(_textureList==null)
			{
				ReLoad();
			}
			return  _textureList;
		}
	}
	
	public string prefixPath;
	public string[] texturesPaths;

	[HideInInspector]
	public Texture2D texture;
	
	public void ReLoad () {
		_textureList = new List< Content >();
		for(int i=0;i<texturesPaths.Length;i++)
		{
			_textureList.Add(new Content(prefixPath,texturesPaths[i] ,i));
		}
		
		for(int i=0;i<_textureList.Count;i++)
		{
			// For each rank i, any later-ranked texture with a larger pixel area swaps ranks with
			// it, so rank i ends with the largest of the rest and ties keep their order.
			for(int j=i;j<_textureList.Count;j++)
			{
				var precedenceA = GetIndexByPrecedence(i);
				var precedenceB = GetIndexByPrecedence(j);
				
				if( _textureList[precedenceA].size < _textureList[precedenceB].size)
				{
					var swap = _textureList[precedenceA].precedence;
					_textureList[precedenceA].precedence = _textureList[precedenceB].precedence;
					_textureList[precedenceB].precedence = swap;
				}
			}
		}
	}

	public void SwitchList(int a,int b)
	{
		int indexA = GetIndexByPrecedence(a);
		int indexB = GetIndexByPrecedence(b);

		int swap = textureList[indexA].precedence;
		textureList[indexA].precedence = textureList[indexB].precedence;
		textureList[indexB].precedence = swap;
		
		Debug.Log(textureList[indexA].precedence);
		Debug.Log(textureList[indexB].precedence);
	}
	

	public void CreateAtlas()
	{
		Texture2D atlas = new Texture2D(512, 512, TextureFormat.ARGB32,false);
		// Packs with 1 pixel padding into at most 512 by 512, keeping the atlas readable.
		atlas.PackTextures( GetTexture(), 1,512,false);
		
		texture = atlas;
		
		// ２：マテリアルの作成
		Material mat = new Material(Shader.Find("Diffuse"));
		mat.mainTexture = atlas;
		this.gameObject.renderer.material = mat;
		
	}
	public string Print()
	{
		return  string.Empty;
	}
	
	public int GetIndexByPrecedence(int precedence)
	{
		for(int i=0;i<textureList.Count;i++)
		{
			if(precedence == textureList[i].precedence)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	public int GetPrecedenceByIndex(int index)
	{
		return textureList[index].precedence;
	}
	
	public Texture2D[] GetTexture()
	{
		Texture2D[] re = new Texture2D[textureList.Count];
		
		for(int i=0;i< textureList.Count;i++)
		{
			re[i] = textureList[ GetIndexByPrecedence(i) ].texture;
		}
		
		return re;
	}

	public void AllSelectReset()
	{
		foreach(Content content in textureList){
			content.isSelect = false;
		}
	}
	
}
