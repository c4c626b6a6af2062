// Stand-in for the Ixdalor SDK's entry class: init is recorded; the UI-visible event is raised by the bank dialog stand-in.
using System.Collections.Generic;

namespace Ixdalor
{
    public enum ServerEnvironment { Sandbox, Production }

    public class Ixdalor
    {
        public static List<string> Calls = new List<string>();

        public class IxdalorUIVisibleNotification
        {
            public bool visible;
        }

        public delegate void IxdalorUIVisibleHandler(IxdalorUIVisibleNotification notification);

        public static event IxdalorUIVisibleHandler IxdalorUIVisible;

        public static void initializeIxdalorWithStandardParameters(ServerEnvironment environment, string appName, string appVersion, string key, string secret)
        {
            Calls.Add("initializeIxdalorWithStandardParameters");
        }

        internal static void RaiseUIVisible(bool visible)
        {
            var handler = IxdalorUIVisible;
            if (handler != null) handler(new IxdalorUIVisibleNotification { visible = visible });
        }
    }
}
