// Stand-in for NGUI's UIAtlas (headless): a sprite sheet that is only passed around and assigned.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
