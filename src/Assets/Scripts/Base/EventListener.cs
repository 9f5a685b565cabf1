/// <summary>
/// Receiver contract for GameEvent objects; implementers react in HandleEvent.
/// </summary>
public interface EventListener
{
    void HandleEvent(GameEvent e);
}
