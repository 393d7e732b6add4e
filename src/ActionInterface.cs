/*
 * Contract for building a WWWForm from a string, connecting, and turning bytes into text.
 */
using UnityEngine;

public interface ActionInterface
{
	WWWForm setSendData (string encryptedValue);
	void openNetworkConnection ();
	string decryptWWW (byte[] data);
}
