/*
 * Internal token contract with synchronous getters for the access token and email. It also has
 * callback forms: an email overload that reports CommonStatusCodes, and an id token request keyed
 * by a server client id.
 */
namespace GooglePlayGames
{
using GooglePlayGames.BasicApi;
using System;

internal interface TokenClient
{
string GetAccessToken();
string GetEmail();
void GetEmail(Action<CommonStatusCodes, string> callback);
void GetIdToken(string serverClientId, Action<string> idTokenCallback);
void SetRationale(string rationale);
}
}
