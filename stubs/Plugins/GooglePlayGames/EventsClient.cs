// Stand-in for Google Play Games: the events client (accepts and drops event increments).
namespace GooglePlayGames.BasicApi
{
    public class EventsClient
    {
        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
        }
    }
}
