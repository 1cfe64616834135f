// Stands in for SmartFoxClientAPI.Data.Room: a room from the server's room list, with its users.
using System.Collections.Generic;

namespace SmartFoxClientAPI.Data
{
    public class Room
    {
        internal readonly int mId;
        private readonly string mName;
        private readonly bool mIsPrivate;
        private readonly Dictionary<int, User> mUsers = new Dictionary<int, User>();

        internal Room(int id, string name, bool isPrivate)
        {
            mId = id;
            mName = name;
            mIsPrivate = isPrivate;
        }

        internal void AddUser(User user)
        {
            mUsers[user.mId] = user;
        }

        public bool IsPrivate()
        {
            return mIsPrivate;
        }

        public string GetName()
        {
            return mName;
        }

        /// <summary>
        /// Null when no user with that id is in the room.
        /// </summary>
        public User GetUser(int id)
        {
            User user;
            mUsers.TryGetValue(id, out user);
            return user;
        }
    }
}
