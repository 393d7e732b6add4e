/*
 * Each frame, copies the GameManager's additive and multiplicative background colors into every
 * material on this object's renderer. It skips frames while no QuestManager instance exists.
 */
using UnityEngine;

// アディションカラーとマルチプライカラーを水道管に毎フレームセットするスクリプト。
public class BGColorSetter : MonoBehaviour
{
    Material[] mats;

    void Start() {
        MeshRenderer cmp = GetComponent<MeshRenderer>();
        // Renderer.materials returns this renderer's own material instances, so the colors set
        // below affect only this object.
        mats = cmp.materials;
    }

    void Update () {
        if (EL_Singleton<QuestManager>.GetInstance() == null)
            return;

        // addColor, mulColor設定
        foreach (Material mat in mats) {
            if(mat.HasProperty("_AddColor")){
                mat.SetColor("_AddColor",EL_Singleton<GameManager>.GetInstance().addBGColor);
            }
            if(mat.HasProperty("_MultColor")){
                mat.SetColor("_MultColor",EL_Singleton<GameManager>.GetInstance().mulBGColor);
            }
        }
    }
}
