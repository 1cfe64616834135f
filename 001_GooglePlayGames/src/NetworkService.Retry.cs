using Cyterix;

/// <summary>
/// The retry half of NetworkService: what happens when the message waiting for a reply gets none
/// within WaitTime, and after a re-login.
/// </summary>
public partial class NetworkService
{
	/// <summary>
	/// Sends the message still waiting for its reply again, at most mRetryCountInit times (the
	/// count is reset by its reply, by going offline, and here when it runs out). Once the retries
	/// are used up the connection counts as failed and the player is asked to log in again; the
	/// login's end calls this again to send the message. Nothing waits: nothing to do.
	/// </summary>
	void OnTimeUp()
	{
		if( mNeedCheckMo == null )
			return;

		if( mRetryCount > 0 )
		{
			mRetryCount--;
			// Sent as the original was: online it restarts the timer, offline it is parked again.
			SendServerMessage( mNeedCheckMo , false , mWaitMissionEnd );
		}
		else
		{
			mRetryCount = mRetryCountInit;
			mWaitTimer.Stop();
			LoginService.Instance.IsNotifyConnectFail = true;
			LoginService.Instance.IsRequestingDataToServer = true;
			LoginService.Instance.ReLogin(false);
		}
	}
}
