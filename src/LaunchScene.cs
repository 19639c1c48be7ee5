/*
 * Empty scene root; all behaviour comes from SceneRoot.
 */
using UnityEngine;

public class LaunchScene : SceneRoot {
}
