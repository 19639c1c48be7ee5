// Stand-in for the UnityEditor namespace: named in a using line of the build preferences; nothing in it is used.
namespace UnityEditor
{
}
