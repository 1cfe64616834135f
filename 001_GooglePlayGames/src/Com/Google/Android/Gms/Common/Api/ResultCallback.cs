/*
 * Declares a generic callback that receives one result, with the type argument constrained to
 * implement Result.
 */
namespace Com.Google.Android.Gms.Common.Api
{
    public interface ResultCallback<R> where R: Result
    {
        void onResult(R arg_Result_1);
    }
}
