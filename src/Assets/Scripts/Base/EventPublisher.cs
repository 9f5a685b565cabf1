/*
 * Keeps listeners without duplicates and hands each published event to them in the order they were
 * added.
 */
using System.Collections.Generic;

public class EventPublisher
{
    private List<EventListener> listeners = new List<EventListener>();

    public void AddListener(EventListener listener)
    {
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    public void RemoveListener(EventListener listener)
    {
        listeners.Remove(listener);
    }

    public void Publish(GameEvent e)
    {
        // Iterates over a snapshot, so handlers may add or remove listeners. Listeners removed
        // during a publish are skipped, and listeners added during it wait until the next publish.
        foreach (EventListener listener in listeners.ToArray())
        {
            if (listeners.Contains(listener))
            {
                listener.HandleEvent(e);
            }
        }
    }
}
