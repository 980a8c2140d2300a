// Stand-in for the publisher's PII sender SPTNGPII (global namespace, a MonoBehaviour): Send records the player id,
// product version and e-mail it was given in SPTNGPII.sent, in memory only; nothing leaves the process.
using System.Collections.Generic;
using UnityEngine;

public class SPTNGPII : MonoBehaviour
{
	/// <summary>Every Send, in order, with the values set before it.</summary>
	public static readonly List<(string playerId, string productVersion, string email)> sent = new List<(string, string, string)>();

	string playerId, productVersion, email;

	public void setPlayerId(string id)
	{
		playerId = id;
	}

	public void setProductVersion(string version)
	{
		productVersion = version;
	}

	public void setEmail(string address)
	{
		email = address;
	}

	public void Send()
	{
		sent.Add((playerId, productVersion, email));
	}
}
