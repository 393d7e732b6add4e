/*
 * A short-lived particle effect that gives its Main and Sub child particle systems one shared
 * random start colour when it starts.
 */
using UnityEngine;

public class ex2dpt1 : MonoBehaviour {
    //----------------------------------------------
    private void Start() {
        // The object is destroyed one second after Start.
        Destroy(this.gameObject, 1);
        // The colour is computed once, so both children get the same value.
        var _paColor = Utils.GetRGBbyHSV(Random.Range(36f, 82f), 1, 1);
        Transform _pt = transform.FindChild("Main");
        // A child that is not found is skipped.
        if (_pt != null) {
            _pt.GetComponent<ParticleSystem>().startColor = _paColor;
        }
        _pt = transform.FindChild("Sub");
        if (_pt != null) {
            _pt.GetComponent<ParticleSystem>().startColor = _paColor;
        }
    }
    //----------------------------------------------
    void Update() {
    }

}
