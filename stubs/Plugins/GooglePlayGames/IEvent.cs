// Stands in for the Play Games plug-in's GooglePlayGames.BasicApi.Events.IEvent (named by the in-tree IEventsClient).
namespace GooglePlayGames.BasicApi.Events
{
	public interface IEvent
	{
	}
}
