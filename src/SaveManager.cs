/*
 * Keeps the audio and interface settings in PlayerPrefs with defaults, and keeps a 1-based list of
 * player names. Each player's SaveData is stored as a BinaryFormatter file named after the player
 * under the Saves folder in persistent data. Awake seeds missing settings, creates that folder and
 * loads the current player's profile. Setting CurrentPlayer to a non-empty name loads or creates
 * that player's profile. A missing profile file is created and written at once, and the file is
 * written again when the object is destroyed if it still exists. Setting changes update the
 * AudioManager at once, but are only flushed to disk by SaveSettings or a later PlayerPrefs.Save.
 */
using System;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveManager : Singleton<SaveManager>
{
	public const float DEFAULT_MASTER_VOLUME = 1f;
	public const float DEFAULT_SOUND_VOLUME = 1f;
	public const float DEFAULT_MUSIC_VOLUME = 0.5f;
	public const float DEFAULT_AMBIENT_VOLUME = 1f;
	public const int DEFAULT_MUTE_SOUND = 0;
	public const int DEFAULT_MUTE_MUSIC = 0;
	public const int DEFAULT_MUTE_AMBIENT = 0;
	public const int DEFAULT_TUTORIALS = 1;
	public const int DEFAULT_PROGRESSBARS = 0;
	
	private string m_SavePath;

	private SaveData m_CurrentPlayerData;

	public SaveData ProfileData {
		get { return m_CurrentPlayerData; }
	}

	public string CurrentPlayer
	{
		get { return PlayerPrefs.GetString("currentPlayer"); }
		// The name is written and flushed before LoadProfile, because LoadProfile reads the file
		// name from PlayerPrefs rather than from the value.
		set {
			PlayerPrefs.SetString("currentPlayer", value);
			PlayerPrefs.Save();

			if (value.Length > 0)
				LoadProfile();
		}
	}

	public bool IsGoldProfile {
		// Needs a debug build, and the player name must contain "Gold" exactly as written.
		get { return Debug.isDebugBuild && CurrentPlayer.Contains("Gold"); }
	}

	// Settings

	public float MusicVolume {
		get { return PlayerPrefs.GetFloat("musicVolume"); }
	}
	
	public float FXVolume {
		get { return PlayerPrefs.GetFloat("soundVolume"); }
	}

	public float AmbientVolume {
		get { return PlayerPrefs.GetFloat("ambientVolume"); }
	}
	
	public bool IsMuteMusic {
		get { return PlayerPrefs.GetInt("muteMusic") == 1; }
	}

	public bool IsMuteAmbient {
		get { return PlayerPrefs.GetInt("muteAmbient") == 1; }
	}
	
	public bool IsMuteFX {
		get { return PlayerPrefs.GetInt("muteSound") == 1; }
	}
	
	public bool AreTutorialsOn{
		get { return PlayerPrefs.GetInt("tutorials") == 1; }
	}

	public bool AreProgressBarsOn{
		get { return PlayerPrefs.GetInt("progressbars") == 1; }
	}



	public override void Awake()
	{
		Load();
	}

	private void Load()
	{
		m_SavePath = Application.persistentDataPath + "/Saves/";

		// This is set before any profile is deserialized below; on Mono it selects the
		// reflection-based serializer.
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

		// Each key is written only if it is missing, so values the player chose are never reset to
		// defaults.
		if (!PlayerPrefs.HasKey("playerCount"))
			PlayerPrefs.SetInt("playerCount", 0);

		if (!PlayerPrefs.HasKey("muteSound"))
			PlayerPrefs.SetInt("muteSound", DEFAULT_MUTE_SOUND);
		
		if (!PlayerPrefs.HasKey("muteMusic"))
			PlayerPrefs.SetInt("muteMusic", DEFAULT_MUTE_MUSIC);

		if (!PlayerPrefs.HasKey("muteAmbient"))
			PlayerPrefs.SetInt("muteAmbient", DEFAULT_MUTE_AMBIENT);

		if (!PlayerPrefs.HasKey("masterVolume"))
			PlayerPrefs.SetFloat("masterVolume", DEFAULT_MASTER_VOLUME);
		
		if (!PlayerPrefs.HasKey("soundVolume"))
			PlayerPrefs.SetFloat("soundVolume", DEFAULT_SOUND_VOLUME);
		
		if (!PlayerPrefs.HasKey("musicVolume"))
			PlayerPrefs.SetFloat("musicVolume", DEFAULT_MUSIC_VOLUME);
		
		if (!PlayerPrefs.HasKey("ambientVolume"))
			PlayerPrefs.SetFloat("ambientVolume", DEFAULT_AMBIENT_VOLUME);
		
		if (!PlayerPrefs.HasKey("tutorials"))
			PlayerPrefs.SetInt("tutorials", DEFAULT_TUTORIALS);

		if (!PlayerPrefs.HasKey("progressbars"))
			PlayerPrefs.SetInt("progressbars", DEFAULT_PROGRESSBARS);

		Directory.CreateDirectory(Application.persistentDataPath + "/Saves");

		if (!PlayerPrefs.HasKey("currentPlayer")) {
			// Going through the setter stores and flushes an empty name; the setter skips
			// LoadProfile because the name has length 0.
			CurrentPlayer = string.Empty;
		} else {
			if (CurrentPlayer != string.Empty)
				LoadProfile();
		}
		
		PlayerPrefs.Save();
	}

	public void AddPlayer(string name)
	{
		int playerCount = PlayerPrefs.GetInt("playerCount");
		playerCount++;

		// Names are stored under 1-based keys; with two players, the new name goes under
		// playerName3.
		PlayerPrefs.SetString("playerName" + playerCount, name);
		PlayerPrefs.SetInt("playerCount", playerCount);
		PlayerPrefs.Save();
	}

	public void RemovePlayer(string name)
	{
		int playerCount = PlayerPrefs.GetInt("playerCount");
		for (int i = 1; i <= playerCount; ++i) {
			string playerName = PlayerPrefs.GetString("playerName" + i);
			if (playerName == name) {
				// Later names move down one slot and the last key is deleted. Removing player 2 of
				// 3 copies name 3 into key 2, then deletes key 3.
				for (int j = i + 1; j <= playerCount; ++j) {
					  PlayerPrefs.SetString("playerName" + (j-1), PlayerPrefs.GetString("playerName" + j));
				}
				
				PlayerPrefs.DeleteKey("playerName" + playerCount);
				break;
			}
		}
		
		DeleteProfile(name);
		
		playerCount--;
		PlayerPrefs.SetInt("playerCount", playerCount);

		
		if (playerCount == 0)
			PlayerPrefs.SetString("currentPlayer", String.Empty);
		
		PlayerPrefs.Save();
		
		Singleton<GameStateManager>.Instance.Delete(name);
	}
	
	private SaveData CreateNewProfile()
	{
		SaveData data = new SaveData();
		
		// A new profile starts with only level "a01" unlocked.
		SaveData.ProfileLevelData level = data.GetLevelData("a01");
		level.LevelUnlocked = true;
		
		if (IsGoldProfile) {
			data.FullAcess = true;
			data.VillaMoneyAmount = 1000000;
		}
		
		return data;
	}
	
	public void SaveProfile()
	{
		string saveFile = m_SavePath + PlayerPrefs.GetString("currentPlayer") + ".sav";
		
		// FileMode.Create overwrites any earlier save for this player.
		using (Stream stream = File.Open(saveFile, FileMode.Create)) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new VersionDeserializationBinder();
			bf.Serialize(stream, m_CurrentPlayerData);
			stream.Close();
		}
	}
	
	public void LoadProfile()
	{
		string saveFile = m_SavePath + PlayerPrefs.GetString("currentPlayer") + ".sav";
		Stream stream = null;
		
		// A missing file gets a new profile that is written at once, so OnDestroy will find the
		// file and keep saving to it.
		if (File.Exists(saveFile)) {
			using (stream = File.Open(saveFile, FileMode.Open)) {
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new VersionDeserializationBinder();
				m_CurrentPlayerData = (SaveData)bf.Deserialize(stream);
				stream.Close();
			}
		} else {
			m_CurrentPlayerData = CreateNewProfile();
			
			SaveProfile();
		}
	}
	
	// The profile (trophy counters, trophies) is kept when the scene ends or the game quits,
	// unless there is no current player or its profile was removed.
	private void OnDestroy()
	{
		if (File.Exists(m_SavePath + CurrentPlayer + ".sav"))
			SaveProfile();
	}

	private void DeleteProfile(string name)
	{
		string saveFile = m_SavePath + name + ".sav";
		
		try
		{
			// A failed delete is logged rather than thrown, so RemovePlayer still updates the list
			// and game state.
			if (File.Exists(saveFile))
				File.Delete(saveFile);
		}
		catch (Exception ex)
		{
			Debug.LogException(ex, this);
		}
	}

	public void MuteMusic(bool isTrue) {
		int value = isTrue ? 1 : 0;
		PlayerPrefs.SetInt("muteMusic", value);
		Singleton<AudioManager>.Instance.MuteMusic = isTrue;
	}
	
	public void MuteSound(bool isTrue) {
		// One switch drives both the sound and ambient keys, and the matching AudioManager flags.
		int value = isTrue ? 1 : 0;
		PlayerPrefs.SetInt("muteSound", value);
		PlayerPrefs.SetInt("muteAmbient", value);
		Singleton<AudioManager>.Instance.MuteFX = isTrue;
		Singleton<AudioManager>.Instance.MuteAmbient = isTrue;
	}
	
	public void ToggleTutorials(bool isTrue) {
		int value = isTrue ? 1 : 0;
		PlayerPrefs.SetInt("tutorials", value);
	}

	public void ToggleProgressBars(bool isTrue) {
		int value = isTrue ? 1 : 0;
		PlayerPrefs.SetInt("progressbars", value);
	}

	public void ChangeMusicVolume(float val) {
		// Not flushed here; SaveSettings writes it to disk.
		PlayerPrefs.SetFloat("musicVolume", val);
		Singleton<AudioManager>.Instance.VolumeMusic = val;
	}
	
	public void ChangeSoundVolume(float val) {
		PlayerPrefs.SetFloat("soundVolume", val);
		// The ambient volume always follows the sound volume.
		PlayerPrefs.SetFloat("ambientVolume", val);
		Singleton<AudioManager>.Instance.VolumeFX = val;
		Singleton<AudioManager>.Instance.VolumeAmbient = val;
	}
	
	public void SaveSettings() {
		PlayerPrefs.Save();
	}
}
