// Stand-in for Microsoft.AppCenter (analytics and crash reports): no such service here, so Start
// only records that it was started and with which services.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Started { get; private set; }
        public static List<Type> Services { get; } = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            Started = true;
            Services.AddRange(services);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}
