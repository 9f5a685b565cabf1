/// <summary>
/// Defines an event as a type plus a loose argument array. MESSAGE is the only type so far.
/// </summary>
public enum GameEventType
{
    MESSAGE,
}

public class GameEvent
{
    public GameEventType type;
    public object[] args;

    public GameEvent(GameEventType type, params object[] args)
    {
        this.type = type;
        this.args = args;
    }
}
