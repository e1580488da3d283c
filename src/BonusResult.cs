/// <summary>
/// Outcome of a level's bonus design rule; BonusDesignGoals parses it back by name.
/// </summary>
public enum BonusResult
{
    Neutral,
    Complete,
    Fail
}
