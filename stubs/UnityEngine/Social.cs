// Part of the plain stand-in of the Unity engine: the social platform; no player is signed in to any service.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        class LocalUser : ILocalUser
        {
            // The id of a user who has not signed in.
            public string id
            {
                get { return "0"; }
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
    }
}
