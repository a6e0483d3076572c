using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net.Http;

/// <summary>
/// The scene's client of the web game API at url: each event goes out as an HTTP PUT.
/// </summary>
public class API_WebGame : MonoBehaviour {
	public static API_WebGame Instance;
	public string url;
	static readonly HttpClient client = new HttpClient ();

	void Awake () {
		Instance = this;
	}

	// Sent in the background, so the frame goes on; a failure only goes to the log.
	public async void PUT_LOG(string content, LOG_TYPE type) {
		try {
			HttpResponseMessage response = await client.PutAsync (url, new FormUrlEncodedContent (new Dictionary<string, string> {
				{ "content", content },
				{ "type", type.ToString () }
			}));
			response.EnsureSuccessStatusCode ();
		} catch (Exception e) {
			Debug.Log ("PUT_LOG " + content + " failed: " + e.Message);
		}
	}
}
