// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared.Data), a host library that is not rebuilt.

using System.Collections.Generic;

namespace RALROVO.AlarmServer.Shared.Data
{
    /// <summary>
    /// The metadata keys met so far in this program, offered when a key is typed.
    /// </summary>
    public static class MetadataKeys
    {
        private static readonly SortedSet<string> s_Keys = new SortedSet<string>();

        /// <summary>
        /// The keys met so far, in order (a copy).
        /// </summary>
        public static IEnumerable<string> Collection
        {
            get
            {
                lock (s_Keys)
                {
                    return new List<string>(s_Keys);
                }
            }
        }

        /// <summary>
        /// Notes a key; a key already noted is kept once.
        /// </summary>
        public static void AddMetadataKey(string key)
        {
            lock (s_Keys)
            {
                s_Keys.Add(key);
            }
        }
    }
}
