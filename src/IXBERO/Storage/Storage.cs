using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using IXBEROEngine;
using UnityEngine;

namespace IXBERO.Storage
{
	/// <summary>
	/// One dictionary per lifecycle, kept in storage_&lt;Lifecycle&gt;.dat in the save folder. The
	/// file is JSON in which every value is a [tag, payload] pair, so values load back with their
	/// types: s string, b bool, i int (and enums), l long, f float, d double, m decimal,
	/// t DateTime, c Currencies, o dictionary, a List&lt;object&gt;, a|type another list type.
	/// </summary>
	public class Storage
	{
		private static readonly Dictionary<StorageLifecycle, Storage> _storages = new Dictionary<StorageLifecycle, Storage>();

		private readonly StorageLifecycle _lifecycle;

		private Storage(StorageLifecycle lifecycle)
		{
			_lifecycle = lifecycle;
			Root = File.Exists(FilePath) ? Decode(File.ReadAllBytes(FilePath)) : new Dictionary<string, object>();
		}

		#region Public API

		/// <summary>
		/// Raised when a save failed because the disk is full; DiskFullListener reads it.
		/// </summary>
		public static bool ShouldShowDiskFullWarning { get; set; }

		public Dictionary<string, object> Root { get; private set; }

		public static Storage Get(StorageLifecycle lifecycle)
		{
			Storage storage;
			if (!_storages.TryGetValue(lifecycle, out storage))
			{
				storage = new Storage(lifecycle);
				_storages[lifecycle] = storage;
			}
			return storage;
		}

		/// <summary>
		/// Writes every loaded storage; inBackground writes the files on a worker thread (the
		/// contents are taken now).
		/// </summary>
		public static void SaveAll(bool inBackground)
		{
			foreach (Storage storage in _storages.Values)
			{
				storage.Save(inBackground);
			}
		}

		/// <summary>
		/// Drops the loaded storages, so the next Get reads the files again.
		/// </summary>
		public static void Reset()
		{
			_storages.Clear();
			ShouldShowDiskFullWarning = false;
		}

		/// <summary>
		/// A nested dictionary under key, created when missing.
		/// </summary>
		public Dictionary<string, object> GetDictionary(string key)
		{
			object value;
			if (!Root.TryGetValue(key, out value))
			{
				value = new Dictionary<string, object>();
				Root[key] = value;
			}
			return (Dictionary<string, object>)value;
		}

		/// <summary>
		/// Empties this storage (a new game clears Game storage).
		/// </summary>
		public void Clear()
		{
			Root.Clear();
		}

		private void Save(bool inBackground)
		{
			byte[] data = Encode(Root);
			string path = FilePath;
			if (inBackground)
			{
				Task.Run(() => Write(path, data));
			}
			else
			{
				Write(path, data);
			}
		}

		#endregion

		private string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "storage_" + _lifecycle + ".dat"); }
		}

		private static void Write(string path, byte[] data)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
				// Written beside the file first, so a failed write leaves the last save intact.
				string temporaryPath = path + ".tmp";
				File.WriteAllBytes(temporaryPath, data);
				File.Move(temporaryPath, path, true);
			}
			catch (IOException e) when (IsDiskFull(e))
			{
				Debug.LogWarning("Saving " + path + " failed, the disk is full: " + e.Message);
				ShouldShowDiskFullWarning = true;
			}
		}

		private static bool IsDiskFull(IOException e)
		{
			int code = e.HResult & 0xFFFF;
			return code == 0x70 || code == 0x27 || (e.Message != null && e.Message.Contains("No space left on device"));
		}

		private static byte[] Encode(Dictionary<string, object> root)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					WriteValue(writer, root);
				}
				return stream.ToArray();
			}
		}

		private static void WriteValue(Utf8JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNullValue();
				return;
			}
			writer.WriteStartArray();
			switch (value)
			{
				case string text: writer.WriteStringValue("s"); writer.WriteStringValue(text); break;
				case bool flag: writer.WriteStringValue("b"); writer.WriteBooleanValue(flag); break;
				case int number: writer.WriteStringValue("i"); writer.WriteNumberValue(number); break;
				case Enum number: writer.WriteStringValue("i"); writer.WriteNumberValue(Convert.ToInt32(number)); break;
				case long number: writer.WriteStringValue("l"); writer.WriteNumberValue(number); break;
				case float number: writer.WriteStringValue("f"); writer.WriteNumberValue(number); break;
				case double number: writer.WriteStringValue("d"); writer.WriteNumberValue(number); break;
				case decimal number: writer.WriteStringValue("m"); writer.WriteNumberValue(number); break;
				case DateTime date: writer.WriteStringValue("t"); writer.WriteNumberValue(date.ToBinary()); break;
				case Currencies currencies:
					writer.WriteStringValue("c");
					writer.WriteStartObject();
					foreach (KeyValuePair<string, decimal> pair in currencies)
					{
						writer.WriteNumber(pair.Key, pair.Value);
					}
					writer.WriteEndObject();
					break;
				case Dictionary<string, object> dictionary:
					writer.WriteStringValue("o");
					writer.WriteStartObject();
					foreach (KeyValuePair<string, object> pair in dictionary)
					{
						writer.WritePropertyName(pair.Key);
						WriteValue(writer, pair.Value);
					}
					writer.WriteEndObject();
					break;
				case IList list:
					Type type = list.GetType();
					writer.WriteStringValue(type == typeof(List<object>) || type.IsArray ? "a" : "a|" + type.AssemblyQualifiedName);
					writer.WriteStartArray();
					foreach (object item in list)
					{
						WriteValue(writer, item);
					}
					writer.WriteEndArray();
					break;
				default:
					throw new ArgumentException("Storage cannot keep a " + value.GetType());
			}
			writer.WriteEndArray();
		}

		private static Dictionary<string, object> Decode(byte[] data)
		{
			using (JsonDocument document = JsonDocument.Parse(data))
			{
				return (Dictionary<string, object>)ReadValue(document.RootElement);
			}
		}

		private static object ReadValue(JsonElement element)
		{
			if (element.ValueKind == JsonValueKind.Null)
			{
				return null;
			}
			string tag = element[0].GetString();
			JsonElement payload = element[1];
			switch (tag)
			{
				case "s": return payload.GetString();
				case "b": return payload.GetBoolean();
				case "i": return payload.GetInt32();
				case "l": return payload.GetInt64();
				case "f": return payload.GetSingle();
				case "d": return payload.GetDouble();
				case "m": return payload.GetDecimal();
				case "t": return DateTime.FromBinary(payload.GetInt64());
				case "c":
					Currencies currencies = Currencies.Zero;
					foreach (JsonProperty property in payload.EnumerateObject())
					{
						currencies += new Currencies(property.Name, property.Value.GetDecimal());
					}
					return currencies;
				case "o":
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in payload.EnumerateObject())
					{
						dictionary[property.Name] = ReadValue(property.Value);
					}
					return dictionary;
				default:
					IList list = tag == "a" ? new List<object>() : (IList)Activator.CreateInstance(Type.GetType(tag.Substring(2), true));
					foreach (JsonElement item in payload.EnumerateArray())
					{
						list.Add(ReadValue(item));
					}
					return list;
			}
		}
	}
}
