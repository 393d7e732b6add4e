/*
 * A singleton that reports a categorised text payload to the server as a fire-and-forget POST,
 * then logs it locally.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AsyncManager : EL_Singleton<AsyncManager> {

	public enum PostType
	{
		IMAGE_ERROR,
		CHEAT_USER,
		AD,
		MAX,
	};

	protected override void Initialize(){

	}

	/// <summary>
	/// サーバーにデータを送信する
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="data">Data.</param>
	public void PostSubData(PostType type, string data){
		SimpleNetworkAction action = new SimpleNetworkAction();
		action.setURL("/client/post");
		List<PostData> postData = new List<PostData>();
		// The enum goes out as its integer position, so PostType.AD is sent as type 2.
		postData.Add(new PostData("type",(int)type));
		postData.Add(new PostData("body",data));
		action.preparePostData( postData );
		action.doAction();
		
		Debug.Log("PostSubData:" + type + " - " + data);
	}
}
