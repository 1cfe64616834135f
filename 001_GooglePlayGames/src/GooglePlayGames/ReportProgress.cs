/*
 * Internal delegate shape that reports a double progress value against a string id and delivers
 * the outcome as a bool to a callback.
 */
namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using System;

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
