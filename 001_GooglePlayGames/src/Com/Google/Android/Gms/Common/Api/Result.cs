/*
 * Declares a result contract whose only member returns a Status object.
 */
namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
        Status getStatus();
    }
}
