/*
 * Holds the player settings as a single shared instance, stored as bools and strings in the Player
 * storage root. Every setting reads as true, or English for the language, until it has been
 * written. The setters pass each change on to its side effects: the AudioManager, localization and
 * number formatting, and two events that listeners can subscribe to.
 */
using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;

public class CIGSettings
{
	private const string MusicEnabledKey = "MusicEnabled";
	private const string SoundEffectsEnabledKey = "SoundEffectsEnabled";
	public delegate void SfxSettingChangedHandler(bool enabled);
	public event SfxSettingChangedHandler SfxSettingChanged;

	private const string NotificationsEnabledKey = "NotificationsEnabled";

	private const string LanguageKey = "Language";

	private const string TimedEventsEnabledKey = "TimedEventsEnabled";
	public delegate void EventsSettingChangedHandler(bool active);
	public event EventsSettingChangedHandler EventsSettingChanged;

	private static CIGSettings _instance = new CIGSettings();
	
	public static CIGSettings Instance
	{
		get
		{
			return _instance;
		}
	}


	public bool MusicEnabled
	{
		get
		{
			return GetBool(MusicEnabledKey, true);
		}
		set
		{
			// Storage is written only when the value changes, but the AudioManager is told every
			// time, so assigning the current value re-applies it.
			if (value != MusicEnabled)
			{
				SetBool(MusicEnabledKey, value);
			}
			
			SingletonMonobehaviour<AudioManager>.Instance.EnableMusic(value);
		}
	}

	public bool SoundEffectsEnabled
	{
		get
		{
			return GetBool(SoundEffectsEnabledKey, true);
		}
		set
		{
			if (value != SoundEffectsEnabled)
			{
				SetBool(SoundEffectsEnabledKey, value);
			}
			SingletonMonobehaviour<AudioManager>.Instance.EnableSFX(value);
			// Fires even when the value did not change.
			FireSfxSettingChanged(value);
		}
	}
	
	public bool NotificationsEnabled
	{
		get
		{
			return GetBool(NotificationsEnabledKey, true);
		}
		set
		{
			SetBool(NotificationsEnabledKey, value);
		}
	}


	public Language Language
	{
		get
		{
			// When no language has been stored, the English name is looked up.
			return Language.Get(GetString(LanguageKey, Language.English.Name));
		}
		set
		{
			// Saves the name, switches localization to it and resets the formatter to its locale,
			// so text and formatted numbers change together.
			SetString(LanguageKey, value.Name);
			Localization.language = value.Name;
			Formatter.Reset(value.LocaleIdentifier);
		}
	}

	public bool TimedEventsEnabled
	{
		get
		{
			return GetBool(TimedEventsEnabledKey, true);
		}
		set
		{
			// Unlike the audio setters, this always writes and always fires the event.
			SetBool(TimedEventsEnabledKey, value);
			FireEventsSettingChanged(value);
		}
	}


	private void FireEventsSettingChanged(bool active)
	{
		if (EventsSettingChanged != null)
		{
			EventsSettingChanged(active);
		}
	}

	private void FireSfxSettingChanged(bool active)
	{
		if (SfxSettingChanged != null)
		{
			SfxSettingChanged(active);
		}
	}

	private bool GetBool(string key, bool defaultValue)
	{
		object value;
		
		if (Storage.Get(StorageLifecycle.Player).Root.TryGetValue(key, out value))
		{
			// A stored entry under this key is cast directly to bool; only a missing key falls
			// back to the default.
			return (bool)value;
		}
		
		return defaultValue;
	}
	
	private void SetBool(string key, bool value)
	{
		Storage.Get(StorageLifecycle.Player).Root[key] = value;
	}
	
	private string GetString(string key, string defaultValue)
	{
		object value;
		
		if (Storage.Get(StorageLifecycle.Player).Root.TryGetValue(key, out value))
		{
			return (string)value;
		}
		
		return defaultValue;
	}
	
	private void SetString(string key, string value)
	{
		Storage.Get(StorageLifecycle.Player).Root[key] = value;
	}
}
