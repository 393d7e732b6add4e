/*
 * MonoBehaviour exposing an Initialize method whose body is empty.
 */
using UnityEngine;

public class RaidCoopQuiz : MonoBehaviour
{

	public void Initialize()
	{
	}
}
