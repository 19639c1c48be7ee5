/*
 * Holds version constants; as consts, their values are compiled into any calling assemblies.
 */
using UnityEngine;

namespace GooglePlayGames
{
    public class PluginVersion
    {
        public const int VersionInt = 2305;
        public const string VersionString = "0.9.01";
        public const long MinGmsCoreVersionCode = 4323030L;
    }
}
