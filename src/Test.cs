/*
 * A MonoBehaviour exposing a GUIStyle and an integer; its Update and OnGUI do nothing.
 */
using UnityEngine;


public class Test : MonoBehaviour {

    public GUIStyle style;
    public int ji = 0;
  
    void Update () {
       
    }
    void OnGUI () {
       
    }
}
