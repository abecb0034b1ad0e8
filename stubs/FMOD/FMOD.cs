// Stand-in for the FMOD audio engine (not FMOD's code): no sound is made; each call is recorded for the host to read.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        // One line a call: "PlayOneShot <path>", "PlayOneShotAttached <path>", "CreateInstance <path>",
        // "start <path>", "setParameterByName <path> <name> <value>".
        public static readonly List<string> log = new List<string>();

        static RuntimeManager()
        {
            Host.Resetting += () => log.Clear();
        }

        public static void PlayOneShot(string path, Vector3 position = default)
        {
            log.Add("PlayOneShot " + path);
        }

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            log.Add("PlayOneShotAttached " + path);
        }

        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            log.Add("CreateInstance " + path);
            return new FMOD.Studio.EventInstance(path);
        }
    }
}

namespace FMOD.Studio
{
    public struct EventInstance
    {
        private readonly string path;

        internal EventInstance(string path) { this.path = path; }

        public void start() { FMODUnity.RuntimeManager.log.Add("start " + path); }

        public void setParameterByName(string name, float value, bool ignoreSeekSpeed = false)
        {
            FMODUnity.RuntimeManager.log.Add("setParameterByName " + path + " " + name + " " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
