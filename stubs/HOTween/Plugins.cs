// Stand-in for HOTween's Holoville.HOTween.Plugins namespace: named in a using line, nothing in it is used.
namespace Holoville.HOTween.Plugins
{
}
