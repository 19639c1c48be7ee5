/*
 * Moves the camera to a fixed viewpoint chosen by character type, using the type-to-transform
 * pairs set in FixTargets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharaCamera : MonoBehaviour
{
    public float Distance = 10.0f;
    public float Height = 5.0f;
    public float HeightDamping = 2.0f;
    public float RotationDamping = 3.0f;

    public Transform Target;

    public float DebugAngle;

    [SerializeField]
    public LookData[] FixTargets;

    private Dictionary<CharaType, Transform> _lookDict;

    [System.Serializable]
    public class LookData
    {
        public Transform FixTarget;
        public CharaType CharaType;
    }

    void Awake()
    {
        _lookDict = new Dictionary<CharaType, Transform>();
        foreach (LookData l in FixTargets)
        {
            // Each CharaType may appear only once in FixTargets, since Dictionary.Add throws on a
            // duplicate key.
            _lookDict.Add(l.CharaType, l.FixTarget);
        }
    }

    public void LookType(CharaType type)
    {
        // Only the position is copied. A type with no entry makes the lookup throw
        // KeyNotFoundException.
        transform.position = _lookDict[type].position;
    }
}
