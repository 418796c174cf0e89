// Stand-in for the Android types that the head's files call (Mono.Android). There is no Android
// here: an activity is a plain class that the stand-in host creates, as Android would.
using System;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    public class Activity
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }

        internal void Create(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>No library brings resources here, so no ids are renumbered.</summary>
        public static void UpdateIdValues() { }
    }
}
