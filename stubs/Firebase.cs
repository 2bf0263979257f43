// Stand-in for Firebase Analytics (Firebase.Analytics): prints each event instead of sending it.
using System;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => Console.WriteLine("Firebase event " + name);

        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            Console.WriteLine("Firebase event " + name + " " + parameterName + "=" + parameterValue);
    }
}
