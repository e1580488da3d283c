/// <summary>
/// Events sent through EventManager.
/// </summary>
public enum GameEvent
{
    ObjectActionFinish,
    ResourceChanged,
    PlantActionFinished,
    LevelStarted,
    LevelFinished,
    OutroDialogue,
    ScorpionNotifiesActor,
    ActorNotifiesScorpion
}
