/*
 * Shows a party member's name in a single text field.
 */
using UnityEngine;

public class RaidPartyList : MonoBehaviour
{
	[SerializeField] 
	SysFontText m_name;
	
	public void SetName(string name)
	{
		m_name.Text = name;
	}
}
