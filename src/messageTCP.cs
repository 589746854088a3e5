using System;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Sends vplayer's debug text, one line per message, to a listener over TCP. Nothing is sent
/// unless host names the machine to send to.
/// </summary>
public static class messageTCP
{
	public static string host = null;
	public static int port = 9750;

	private static TcpClient client;
	private static NetworkStream stream;

	public static void sendTCP(string message)
	{
		if (string.IsNullOrEmpty(host))
		{
			return;
		}
		try
		{
			if (client == null)
			{
				client = new TcpClient(host, port);
				stream = client.GetStream();
			}
			byte[] data = Encoding.UTF8.GetBytes(message + "\n");
			stream.Write(data, 0, data.Length);
		}
		catch (Exception ex)
		{
			// A lost listener drops the link; the next message tries to connect again.
			disconnectTCP();
			Debug.Log("messageTCP: " + ex.Message);
		}
	}

	public static void disconnectTCP()
	{
		if (client != null)
		{
			client.Close();
		}
		client = null;
		stream = null;
	}
}
