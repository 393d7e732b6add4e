// Tests of the plug-in replacements in stubs/Plugins: JSONObject, iTween callbacks, IteratorTasks errors.
using System;
using System.Collections;
using UnityEngine;
using Xunit;

public class TweenReceiver : MonoBehaviour
{
	public int calls;
	public object param;

	void Done(object p) { calls++; param = p; }
}

public class TaskHost : MonoBehaviour { }

[Collection("Engine")]
public class PluginsTests
{
	[Fact]
	public void JsonRoundTripKeepsStructureNumbersAndEscapes()
	{
		string text = "{\"id\":1400000000123,\"f\":-2.5,\"e\":1e2,\"ok\":true,\"no\":null,"
			+ "\"list\":[1,{\"a\":[]},\"x\"],\"s\":\"l1\\nq\\\"b\\\\s\\/\\u4e2d\"}";
		JSONObject j = new JSONObject(text);
		Assert.Equal(JSONObject.Type.OBJECT, j.type);
		Assert.Equal(1400000000123L, j.GetField("id").i);
		Assert.Equal(-2.5f, j.GetField("f").n);
		Assert.Equal(3, j.GetField("list").list.Count);
		Assert.Equal(JSONObject.Type.ARRAY, j["list"][1].GetField("a").type);
		Assert.Equal("l1\nq\"b\\s/\\u4e2d", j.GetField("s").str);
		Assert.Equal(JSONObject.Type.NULL, j.GetField("no").type);
		Assert.Null(j.GetField("missing"));
		string printed = j.print();
		Assert.Equal("{\"id\":1400000000123,\"f\":-2.5,\"e\":100,\"ok\":true,\"no\":null,"
			+ "\"list\":[1,{\"a\":[]},\"x\"],\"s\":\"l1\\nq\\\"b\\\\s/\\u4e2d\"}", printed);
		Assert.Equal(printed, new JSONObject(printed).print());
		Assert.Equal(printed, new JSONObject(j.print(true)).print());

		JSONObject built = new JSONObject(JSONObject.Type.OBJECT);
		built.AddField("n", 3);
		built.AddField("t", "a\tb");
		JSONObject arr = new JSONObject();
		arr.AddField(4);
		arr.Add(5);
		built.AddField("arr", arr);
		Assert.Equal("{\"n\":3,\"t\":\"a\\tb\",\"arr\":[4,5]}", built.print());
		Assert.Equal(3, built.GetInt("n"));
		Assert.Equal(-1, built.GetInt("none", -1));
	}

	[Fact]
	public void MalformedJsonGivesNull()
	{
		// An empty element reads as null, as the old parser did (GameManager's story deck table has "[,51,...]").
		JSONObject gap = new JSONObject("{\"QUID\":[,51,53]}");
		Assert.Equal(3, gap.GetField("QUID").list.Count);
		Assert.Equal(51f, ((JSONObject)gap.GetField("QUID").list[1]).n);
		foreach (string bad in new[] { "{\"a\":", "[1,2]x", "", "not json" })
		{
			JSONObject j = new JSONObject(bad);
			Assert.Equal(JSONObject.Type.NULL, j.type);
			Assert.False((bool)j);
			Assert.Equal("null", j.print());
		}
	}

	[Fact]
	public void TweenOnCompleteReachesItsTargetOnce()
	{
		Engine.Reset();
		GameObject mover = new GameObject("mover");
		GameObject listener = new GameObject("listener");
		TweenReceiver r = listener.AddComponent<TweenReceiver>();
		iTween.MoveTo(mover, iTween.Hash("x", 10f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad,
			"oncomplete", "Done", "oncompletetarget", listener, "oncompleteparams", 7));
		Engine.RunFor(0.25f);
		Assert.Equal(0, r.calls);
		Engine.RunFor(1f);
		Assert.Equal(1, r.calls);
		Assert.Equal(7, r.param);
		Assert.Equal(10f, mover.transform.localPosition.x, 3);
		Assert.Null(mover.GetComponent<iTween>());
	}

	static IEnumerator Failing(Action<int> done)
	{
		yield return null;
		throw new InvalidOperationException("boom");
	}

	[Fact]
	public void TaskErrorHoldsWhatTheRoutineThrew()
	{
		Engine.Reset();
		Exception seen = null;
		IteratorTasks.Task task = new IteratorTasks.Task<int>(Failing).OnComplete(t => seen = t.Error);
		new GameObject("host").AddComponent<TaskHost>().StartCoroutine(task);
		Engine.RunFor(0.2f);
		Assert.IsType<InvalidOperationException>(seen);
		Assert.Equal("boom", task.Error.Message);
		Assert.False(task.IsCanceled);
	}
}
