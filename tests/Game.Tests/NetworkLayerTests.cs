/*
 * Tests the layers beneath the screens: the JSON data readers, one request from
 * NetworkRequestManager through to its caller's delegate, the battle log cipher against a fixed
 * vector, and SaveData's encrypted write-back. The tests that build engine state reset Engine
 * first and again at the end, so nothing carries over into the next test of the non-parallel
 * "Engine" collection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class NetworkLayerTests
{
	[Fact]
	public void DataReadersDecodeEscapesAndDefaultMissingFields()
	{
		var stage = new StageData();
		stage.json2Data(new JSONObject(@"{""id"":""7"",""name"":""\u732b\u306e\u68ee"",""x"":""120"",""questNew"":true}"));
		Assert.Equal(7, stage.id);
		Assert.Equal("猫の森", stage.name);
		Assert.Equal(120f, stage.x);
		Assert.Equal(0f, stage.y);
		Assert.Equal(0, stage.state);
		Assert.True(stage.questNew);
	}

	// NRM → FriendTotalNumAction → server stand-in → doAction → NRM receive → the caller's delegate.
	[Theory]
	[InlineData("friendtop-ok", 1, 3)]
	[InlineData("friendtop-refused", -101, -1)]
	public void RequestGoesThroughTheActionToTheCallersDelegate(string answers, int result, int follows)
	{
		Engine.Reset();
		// Binding to port 0 makes the system pick a free port, which is read back and released for
		// the server.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		string dir = Path.Combine(Path.GetDirectoryName(typeof(GameRun).Assembly.Location), "..", "..", "..", "data", answers);
		using var server = StubServer.Start(port, dir);
		AbstractNetworkAction.HOST = server.Url;
		// The manager is a component on a placeholder object, where GetInstance finds it.
		Engine.NewPlaceholder("NetworkRequestManager").AddComponent<NetworkRequestManager>();
		int got = 0;
		FriendTotalNumData data = null;
		NetworkRequestManager.GetInstance().requestFollowerFollowingNum((r, d) => { got = r; data = d; });
		// got stays 0 until the delegate runs, so frames step with a 1 ms sleep for at most 3000
		// rounds; the refused case expects a result of -101 there.
		for (int n = 0; n < 3000 && got == 0; n++) { Engine.Frame(); System.Threading.Thread.Sleep(1); }
		Assert.Equal(result, got);
		// A null data is mapped to -1, so the refused case asserts that no data came back.
		Assert.Equal(follows, data == null ? -1 : data.followNum);
		Engine.Reset();
	}

	[Fact]
	public void BattleLogCipherIsRijndael256()
	{
		// The vector comes from an independent Rijndael implementation (256-bit block and key, CBC, PKCS7).
		Assert.Equal("p842Fclt81SDWtr/Dg+r/w/idKDyKtWIMB5nbhzNZh0=",
			SimpleHash.EncryptRJ256("db16c89f75ed9bff018b3b4a0b2fb5d1", "0123456789abcdef0123456789abcdef", "{\"a\":1}"));
	}

	[Fact]
	public void SaveDataWritesBackEncrypted()
	{
		Engine.Reset();
		Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Game.SaveData.SetString("deviceId", "dev-42");
		// SetString changes only memory; CryptoPrefs reads nothing until Save.
		Assert.Equal("", CryptoPrefs.GetString("deviceId", ""));
		Game.SaveData.Save();
		string file = File.ReadAllText(Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.txt"));
		// Neither the value nor the key may appear as plain text in the saved file.
		Assert.DoesNotContain("dev-42", file);
		Assert.DoesNotContain("deviceId", file);
		Engine.Reset();
		// After a reset, CryptoPrefs reads the value back from the file.
		Assert.Equal("dev-42", CryptoPrefs.GetString("deviceId", ""));
		Directory.Delete(Engine.PersistentDataPath, true);
	}
}
