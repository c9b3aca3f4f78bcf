// Stand-in for the Unity engine: yield instructions, Time, Random, Debug, Application, Input
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
	internal MonoBehaviour owner;
	internal IEnumerator root;
	internal string method;
	internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
	internal bool done;
	internal object wait;
	internal double wake;
	internal int readyFrame;
}

public sealed class WaitForSeconds : YieldInstruction
{
	internal readonly float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class WaitForSecondsRealtime : YieldInstruction
{
	public float waitTime { get; set; }
	public WaitForSecondsRealtime(float time) { waitTime = time; }
}

public abstract class CustomYieldInstruction
{
	public abstract bool keepWaiting { get; }
}

public class AsyncOperation : YieldInstruction
{
	internal string scene;
	internal int frame;
	public bool allowSceneActivation = true;
	public bool isDone { get; internal set; }
	public float progress { get; internal set; }
}

public static class Time
{
	public static float time => (float)EngineRuntime.time;
	public static float deltaTime => EngineRuntime.deltaTime;
	public static float unscaledTime => (float)EngineRuntime.unscaledTime;
	public static float unscaledDeltaTime => EngineRuntime.unscaledDeltaTime;
	/// <summary>
	/// Follows the stepped clock here, not the wall clock that Unity reads.
	/// </summary>
	public static float realtimeSinceStartup => (float)EngineRuntime.unscaledTime;
	public static float timeSinceLevelLoad => (float)(EngineRuntime.time - EngineRuntime.levelLoadTime);
	public static float timeScale { get => EngineRuntime.timeScale; set => EngineRuntime.timeScale = value; }
}

/// <summary>
/// Draws from EngineRuntime.random, seeded with 1, so every run gives the same numbers; Unity seeds
/// its generator randomly at startup.
/// </summary>
public static class Random
{
	public static int Range(int min, int max) => max <= min ? min : EngineRuntime.random.Next(min, max);
	public static float Range(float min, float max) => min + (float)EngineRuntime.random.NextDouble() * (max - min);
	public static float value => (float)EngineRuntime.random.NextDouble();
}

public static class Debug
{
	public static void Log(object message) => Console.Out.WriteLine(message);
	public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
	public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
	public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
	public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
	public static void LogException(Exception exception)
	{
		EngineRuntime.Exceptions.Add(exception);
		Console.Error.WriteLine("Exception: " + exception);
	}
}

public static class Application
{
	public static int targetFrameRate = -1;
	public static string persistentDataPath => System.IO.Directory.CreateDirectory(EngineRuntime.DataPath).FullName;
	public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);
	public static void Quit() => EngineRuntime.Quit();
}

public enum KeyCode { None = 0, Escape = 27 }

public static class Input
{
	/// <summary>
	/// Only Escape can read true, during the one Step after EngineRuntime.PressEscape and only
	/// until LateUpdate.
	/// </summary>
	public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && EngineRuntime.escapeDown;
}
