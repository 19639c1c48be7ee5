// Stand-in for the PsdLayerSpriteFont component (sprite-font text): keeps its text.
using UnityEngine;

public class PsdLayerSpriteFont : MonoBehaviour
{
	public string text;
}
