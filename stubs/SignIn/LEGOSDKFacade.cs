// Stand-in for the identity SDK's facade: a local stand-in, not the service. Each call is answered
// on the next frame through the callback handler; log in always succeeds for LocalPlayerName, and its
// view then closes (dismissed); the session and the posted save are kept in files under
// persistentDataPath, so both outlive a restart.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class LEGOSDKFacade
{
	public static string LocalPlayerName = "LocalPlayer";

	private const string SESSION_FILE = "signin-session.txt";
	private const string STATE_FILE = "signin-state.xml";

	private static LEGOSDKFacade instance;

	private string callbackObjectName;

	public static LEGOSDKFacade Instance
	{
		get
		{
			if (instance == null)
				instance = new LEGOSDKFacade();
			return instance;
		}
	}

	public void SetUpCallbackParameters(string gameObjectName, string methodName)
	{
		callbackObjectName = gameObjectName;
	}

	public void SetUpConfigurationURLAndExperience(string experience, string configServiceUrl)
	{
		Answer(h => h.LEGOIDSetupEndpointCompleteImplementation());
	}

	public void LogIn()
	{
		Answer(h => {
			File.WriteAllText(FilePath(SESSION_FILE), LocalPlayerName);
			h.LEGOIDLogInUpdateImplementation(Profile());
			h.LEGOIDLogInDismissedImplementation();
		});
	}

	public void LogOutUser()
	{
		Answer(h => {
			File.Delete(FilePath(SESSION_FILE));
			h.LEGOIDLoggedOutImplementation("{\"Success\":true}");
		});
	}

	public void GetCurrentUser()
	{
		Answer(h => h.LEGOIDCurrentUserImplementation(Profile()));
	}

	// The body is the form "data=<escaped>&hash=<escaped>"; both are kept as sent, unchecked.
	public void GenericPostRequest(string url, byte[] body, string contentType)
	{
		string data = null, hash = string.Empty;
		foreach (string field in Encoding.UTF8.GetString(body).Split('&'))
		{
			int eq = field.IndexOf('=');
			if (eq < 0)
				continue;
			string value = WebUtility.UrlDecode(field.Substring(eq + 1));
			if (field.StartsWith("data="))
				data = value;
			else if (field.StartsWith("hash="))
				hash = value;
		}
		Answer(h => {
			if (data == null)
			{
				h.LEGOIDGenericPostRequestFailedImplementation("no data field");
				return;
			}
			File.WriteAllText(FilePath(STATE_FILE), "<response><data>" + data + "</data><hash>" + hash + "</hash></response>");
			h.LEGOIDGenericPostRequestUpdateImplementation(Encoding.UTF8.GetBytes("{\"Success\":true}"));
		});
	}

	// Answers the stored response exactly, or an empty string when nothing was posted.
	public void GetRequest(string url, string contentType)
	{
		Answer(h => {
			string path = FilePath(STATE_FILE);
			h.LEGOIDGetRequestUpdateImplementation(File.Exists(path) ? File.ReadAllText(path) : string.Empty);
		});
	}

	private static string Profile()
	{
		string path = FilePath(SESSION_FILE);
		if (!File.Exists(path))
			return "{\"Success\":true,\"Data\":{\"Authenticated\":false}}";
		return "{\"Success\":true,\"Data\":{\"UserName\":" + JsonSerializer.Serialize(File.ReadAllText(path)) + ",\"Authenticated\":true}}";
	}

	private static string FilePath(string fileName)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	// The handler is the object named in SetUpCallbackParameters, else the only handler in the scene.
	private void Answer(Action<LEGOIDCallbackHandler> answer)
	{
		LEGOIDCallbackHandler handler = null;
		GameObject go = callbackObjectName != null ? GameObject.Find(callbackObjectName) : null;
		if (go != null)
			handler = go.GetComponent<LEGOIDCallbackHandler>();
		if (handler == null)
			handler = UnityEngine.Object.FindObjectOfType<LEGOIDCallbackHandler>();
		if (handler == null)
		{
			Debug.LogWarning("LEGOSDKFacade: no callback handler to answer");
			return;
		}
		handler.StartCoroutine(NextFrame(handler, answer));
	}

	private static IEnumerator NextFrame(LEGOIDCallbackHandler handler, Action<LEGOIDCallbackHandler> answer)
	{
		yield return null;
		answer(handler);
	}
}
