using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Posts fields to a path of HOST and does not wait for the reply.
/// </summary>
public class SimpleNetworkAction : AbstractNetworkAction
{
	public void setURL(string path)
	{
		url = HOST + path;
	}

	/// <summary>
	/// Sends the prepared fields; nobody waits for the reply.
	/// </summary>
	public void doAction()
	{
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
	}
}
