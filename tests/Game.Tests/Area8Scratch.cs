using System.Collections.Generic;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;
using MessagePack;

[Collection("game")]
public class Area8Scratch
{
	static Dictionary<object, object> Call(string url, Dictionary<string, object> req)
	{
		return MessagePackSerializer.Deserialize<object>(GameWorld.server.api.Handle(url, null, MessagePackSerializer.Serialize<object>(req))) as Dictionary<object, object>;
	}

	[Fact]
	public void ScratchStory()
	{
		GameWorld.Boot();
		var c = Call("auth/create_user/", new Dictionary<string, object> { { "uuid", "x1" } });
		var d = Call("auth/direct_auth/", new Dictionary<string, object> { { "acc", c["acc"] }, { "password", c["password"] } });
		var l = Call("auth/login/", new Dictionary<string, object> { { "acc", c["acc"] }, { "token", d["token"] } });
		typeof(ProtocolManager).GetField("sessionid", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(MonoSingleton<ProtocolManager>.instance, l["gsessionid"]);
		bool finished = false;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, new StoryData.BootParam { scenarioName = "A10105002", onFinished = () => finished = true });
		typeof(Area8Tests).GetMethod("WireStory", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		PlayerHost.Wait(2.2f);
		System.Console.WriteLine("T1=" + PlayerHost.Find("Story/monoText").GetComponent<UILabel>().text);
		PlayerHost.Execute("send Story OnClickBackground");
		System.Console.WriteLine("T2=" + PlayerHost.Find("Story/monoText").GetComponent<UILabel>().text);
		PlayerHost.Execute("send Story OnClickBackground");
		PlayerHost.Wait(3f);
		System.Console.WriteLine("T3=" + PlayerHost.Find("Story/monoText").GetComponent<UILabel>().text + " fin=" + finished);
		PlayerHost.Execute("send Story OnClickBackground");
		System.Console.WriteLine("FIN=" + finished);
	}
}
