/*
 * MonoBehaviour that redraws a static help panel through Unity's immediate-mode GUI on every OnGUI
 * call.
 */
using UnityEngine;

public class SampleInfo : MonoBehaviour
{
    void OnGUI()
    {
        GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency " +
            "\nand much more with each task needing only one line of code.");
        // Keeps the label and button on one row; each Begin must be matched by EndHorizontal.
        GUILayout.BeginHorizontal();
        GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
        if (GUILayout.Button("http://itween.pixelplacement.com")) Application.OpenURL("http://itween.pixelplacement.com");
        GUILayout.EndHorizontal();
    }
}
