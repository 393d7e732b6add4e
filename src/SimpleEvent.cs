/*
 * Invokes onStart once from Start when a handler is attached.
 */
using System;
using UnityEngine;

//付けたオブジェクトのStartを知らせる
public class SimpleEvent : MonoBehaviour
{
	public event Action onStart;

	void Start()
	{
		if (onStart != null) onStart();
	}
}
