using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Keeps the state of a level left unfinished: when the game quits or another level is loaded,
/// every live StateBehaviour with a UniqueID saves into a GameState, written with BinaryFormatter
/// to Saves/&lt;player&gt;/&lt;level&gt;.state. GameWorld asks for it back when the same player starts
/// that level again. A finished level's save is removed.
/// </summary>
public class GameStateManager : Singleton<GameStateManager>
{
    private string m_Player;
    private string m_Level;
    private bool m_Active;

    public override void Awake()
    {
        base.Awake();
        Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, (param) => OnLevelFinished());
    }

    /// <summary>
    /// Called by GameWorld when the level starts: each saved object gets its Load(ctx), the others
    /// StateContextNotFound(), then all Postload(). From now on the level is saved when left.
    /// </summary>
    public void LoadLevelState()
    {
        m_Player = Singleton<SaveManager>.Instance.CurrentPlayer;
        m_Level = Application.loadedLevelName;
        m_Active = !string.IsNullOrEmpty(m_Player);

        string path = GetStatePath(m_Player, m_Level);
        if (!m_Active || !File.Exists(path))
            return;

        GameState state;
        using (Stream stream = File.Open(path, FileMode.Open))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new VersionDeserializationBinder();
            state = (GameState)bf.Deserialize(stream);
        }

        StateBehaviour[] behaviours = FindObjectsOfType<StateBehaviour>();
        foreach (StateBehaviour behaviour in behaviours)
        {
            string id = behaviour.UniqueID;
            if (id == null)
                continue;

            StateContext ctx;
            if (state.TryGetValue(id, out ctx))
                behaviour.Load(ctx);
            else
                behaviour.StateContextNotFound();
        }

        foreach (StateBehaviour behaviour in behaviours)
        {
            if (behaviour && behaviour.UniqueID != null)
                behaviour.Postload();
        }
    }

    // Removes every saved level of the player.
    public void Delete(string player)
    {
        if (string.IsNullOrEmpty(player))
            return;

        string folder = GetSaveFolder(player);
        try
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex, this);
        }
    }

    private void OnApplicationQuit()
    {
        SaveLevelState();
    }

    private void OnDestroy()
    {
        SaveLevelState();
    }

    private void SaveLevelState()
    {
        if (!m_Active)
            return;
        m_Active = false;

        GameState state = new GameState();
        foreach (StateBehaviour behaviour in FindObjectsOfType<StateBehaviour>())
        {
            string id = behaviour.UniqueID;
            if (id == null)
                continue;
            if (state.ContainsKey(id))
            {
                Debug.LogError("GameStateManager: UniqueID '" + id + "' is used twice; the second is not saved.");
                continue;
            }

            StateContext ctx = new StateContext();
            behaviour.Save(ctx);
            state[id] = ctx;
        }

        Directory.CreateDirectory(GetSaveFolder(m_Player));
        using (Stream stream = File.Open(GetStatePath(m_Player, m_Level), FileMode.Create))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new VersionDeserializationBinder();
            bf.Serialize(stream, state);
        }
    }

    // A finished level is not resumed: its save goes and nothing more is saved.
    private void OnLevelFinished()
    {
        if (!m_Active)
            return;
        m_Active = false;

        string path = GetStatePath(m_Player, m_Level);
        if (File.Exists(path))
            File.Delete(path);
    }

    private static string GetSaveFolder(string player)
    {
        return Path.Combine(Application.persistentDataPath, "Saves", player);
    }

    private static string GetStatePath(string player, string level)
    {
        return Path.Combine(GetSaveFolder(player ?? string.Empty), level + ".state");
    }
}
