/*
 * Boots a fresh data folder, places two units in the scene and starts a server; a bare
 * NetworkClient then collects every NetworkGame.PartialMessage of types 100 to 106 until type 106
 * arrives. The parts are joined in arrival order and cut at each endOfMessage into whole Messages.
 * Networking is then shut down and the scene emptied, so that parsing the collected messages alone
 * must rebuild both units.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class NetworkTests
{
	// The server's scene goes to a client that connects as NetworkGame messages in parts of at most 1024 bytes; put
	// back together, the messages rebuild the same units in the same places.
	[Fact]
	public void AServersSceneGoesToAClientInPartsAndIsRebuiltThere()
	{
		TestBoot.Start(TestBoot.NewDataFolder("network"));
		Host.RunFrames(10);
		SceneManager.Create();
		SceneManager.Self.AddGameUnit("pawn", new Vector3(2f, 0f, 3f), Quaternion.identity);
		SceneManager.Self.AddGameUnit("apple", new Vector3(-1f, 0f, 5f), Quaternion.identity);
		NetworkGame.create();
		// With the port set to 0 the test does not connect to a fixed number; it reads the port
		// back from NetworkServer.listenPort.
		NetworkGame.Self.networkPort = 0;
		Assert.True(NetworkGame.Self.startServer());

		List<NetworkGame.PartialMessage> parts = new List<NetworkGame.PartialMessage>();
		bool complete = false;
		NetworkClient client = new NetworkClient();
		for (short type = 100; type <= 106; type++)
		{
			// The |= keeps complete true once a type 106 part has been seen, whatever arrives
			// later.
			client.RegisterHandler(type, m => { parts.Add(m.ReadMessage<NetworkGame.PartialMessage>()); complete |= m.msgType == 106; });
		}
		client.Connect("localhost", NetworkServer.listenPort);
		for (int frame = 0; frame < 120 && !complete; frame++)
		{
			Host.RunFrame();
		}
		Assert.True(complete);
		Assert.All(parts, p => Assert.True(p.data.Length <= NetworkGame.PartialMessage.maxBufferSize));
		// At least one part must lack endOfMessage, so some message really was split and the
		// rejoining below is exercised.
		Assert.Contains(parts, p => !p.endOfMessage);

		List<NetworkGame.Message> messages = new List<NetworkGame.Message>();
		List<byte> message = new List<byte>();
		foreach (NetworkGame.PartialMessage part in parts)
		{
			message.AddRange(part.data);
			if (part.endOfMessage)
			{
				messages.Add(NetworkGame.Message.ReadFrom(message.ToArray()));
				message.Clear();
			}
		}
		client.Shutdown();
		NetworkServer.Shutdown();
		// Iterating a copy lets RemoveGameUnit change the scene's unit collection without breaking
		// the loop.
		foreach (GameUnit unit in SceneManager.Self.gameUnits.ToList())
		{
			SceneManager.Self.RemoveGameUnit(unit, true);
		}

		foreach (NetworkGame.Message m in messages)
		{
			m.parseMessage();
		}
		// Units are compared in order by ID and by the position's string form with one decimal, so
		// (2, 0, 3) reads "(2.0, 0.0, 3.0)".
		Assert.Equal(new[] { "pawn (2.0, 0.0, 3.0)", "apple (-1.0, 0.0, 5.0)" },
			SceneManager.Self.gameUnits.Select(u => u.gameUnitID + " " + u.gameObject.transform.position).ToArray());
	}
}
