// Stand-in for the phone's Android side behind UnityEngine.AndroidJavaObject: the game's activity
// (bumperbattle.io.game.MainActivity). Each call is printed with its arguments; getCountryZipCode answers the
// country code that the host sets (default 1), test a plain string, showSystemParameter this machine's OS; Dispose
// prints the release of the Java object.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public static string countryCode = "1";
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args) => Call<string>(methodName, args);

        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log($"[android] {className}.{methodName}({string.Join(", ", args.Select(a => a?.ToString()))})");
            string answer = methodName == "getCountryZipCode" ? countryCode
                : methodName == "test" ? "MainActivity test"
                : methodName == "showSystemParameter" ? RuntimeInformation.OSDescription : null;
            return (T)(object)answer;
        }

        public void Dispose() => Debug.Log($"[android] {className} released");
    }
}
