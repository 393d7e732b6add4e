/*
 * A one-second particle effect that tints only its Main child particle system with a random start
 * colour.
 */
using UnityEngine;

public class ex2dpt2 : MonoBehaviour {
    //----------------------------------------------
    private void Start() {
        Destroy(this.gameObject, 1);
        // The random argument ranges from 36 to 82.
        var _paColor = Utils.GetRGBbyHSV(Random.Range(36f, 82f), 1, 1);
        Transform _pt = transform.FindChild("Main");
        if (_pt != null) {
            _pt.GetComponent<ParticleSystem>().startColor = _paColor;
        }

    }
    //----------------------------------------------
    void Update() {
    }
}
