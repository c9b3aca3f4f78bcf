// Stand-in for the Unity engine: WWW, reading file:// URLs and plain paths from disk (no network); done after one frame
using System;
using System.IO;
using System.Text;

namespace UnityEngine;

public class WWW : CustomYieldInstruction, IDisposable
{
	readonly int frame = EngineRuntime.frame;
	readonly byte[] data;
	readonly string failure, file;

	public WWW(string url)
	{
		string path = (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url).Split('?')[0];
		file = Path.GetFileNameWithoutExtension(path);
		if (path.Contains("://")) failure = "Cannot connect to destination host";
		else if (File.Exists(path)) data = File.ReadAllBytes(path);
		else failure = "404 Not Found";
	}

	public bool isDone => EngineRuntime.frame > frame;
	public override bool keepWaiting => !isDone;
	public string error => isDone ? failure : null;
	public byte[] bytes => isDone && data != null ? data : new byte[0];
	public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd();
	// The size comes from a PNG header; other data gives Unity's 8x8 placeholder.
	public Texture2D texture
	{
		get
		{
			byte[] b = bytes;
			bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
			Texture2D t = png ? new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) : new Texture2D(8, 8);
			t.name = file;
			return t;
		}
	}
	public void Dispose() { }
}
