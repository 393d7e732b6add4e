using UnityEngine;

/// <summary>
/// One member tab of the party list on the defence battle UI.
/// </summary>
public class DefencePartyTab : MonoBehaviour {
}
