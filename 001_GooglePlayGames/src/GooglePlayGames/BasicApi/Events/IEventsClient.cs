/*
 * Both fetch methods take a DataSource and answer through a callback carrying a ResponseStatus and
 * the events. IncrementEvent returns nothing and takes an unsigned step count, so a negative step
 * cannot be passed.
 */
namespace GooglePlayGames.BasicApi.Events
{
    using GooglePlayGames.BasicApi;
    using System;
    using System.Collections.Generic;

    public interface IEventsClient
    {
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
