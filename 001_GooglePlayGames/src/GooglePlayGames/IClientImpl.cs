/*
 * Internal contract that creates a PlatformConfiguration and a TokenClient for a player id with a
 * reset flag. It also fetches player stats for a native API client pointer and answers through a
 * callback with CommonStatusCodes and PlayerStats.
 */
namespace GooglePlayGames
{
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;
using System;

internal interface IClientImpl
{
PlatformConfiguration CreatePlatformConfiguration();
TokenClient CreateTokenClient(string playerId, bool reset);
void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
}
}
