/*
 * Exposes the most recently awakened controller through a static instance; its other methods have
 * empty bodies.
 */
using UnityEngine;

public class BattleLineController : MonoBehaviour {
    public static BattleLineController instance = null;

    void Awake() {
        instance = this;
    }

    public void ChangeBattleLine(Transform coverTransform, Transform fieldTransform) {
    }

    void Start() {

    }

    void Update() {

    }
}
