using UnityEngine;

/// <summary>
/// Tagged logging over Debug.Log: the tag (or the type of the object that logs) goes in front of the message.
/// </summary>
public static class LogIt
{
	static string Tag(object context)
	{
		return context as string ?? (context == null ? "null" : context.GetType().Name);
	}

	public static void Log(string msg)
	{
		Debug.Log(msg);
	}

	public static void Log(object context, string msg)
	{
		Debug.Log("[" + Tag(context) + "] " + msg);
	}

	public static void LogFormat(string format, params object[] args)
	{
		Debug.LogFormat(format, args);
	}

	public static void Warn(string msg)
	{
		Debug.LogWarning(msg);
	}

	public static void Warn(string tag, string msg)
	{
		Debug.LogWarning("[" + tag + "] " + msg);
	}

	public static void Error(object context, string msg)
	{
		Debug.LogError("[" + Tag(context) + "] " + msg);
	}

	public static void ErrorFormat(string tag, string format, params object[] args)
	{
		Error(tag, string.Format(format, args));
	}
}
