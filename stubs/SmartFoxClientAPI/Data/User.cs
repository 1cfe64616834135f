// Stands in for SmartFoxClientAPI.Data.User: a user in a room (the framework only stores it).
namespace SmartFoxClientAPI.Data
{
    public class User
    {
        internal readonly int mId;
        internal readonly string mName;

        internal User(int id, string name)
        {
            mId = id;
            mName = name;
        }
    }
}
