// Stand-in for the ShareREC screen recorder (cn.sharerec). There is no video encoder: StopRecorder writes <id>.mp4 into
// the cache folder holding a short text record of the frames captured (counted on Engine.LateTick while recording).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace cn.sharerec
{
    public class ShareREC : MonoBehaviour
    {
        public delegate void OnRecorderStarted();
        public delegate void OnRecorderStopped();
        public static OnRecorderStarted OnRecorderStartedHandler;
        public static OnRecorderStopped OnRecorderStoppedHandler;

        internal static string folder;
        static bool recording, paused;
        static int frames;
        static float seconds, startedAt;
        static long lastId;
        static readonly List<(long id, string path)> videos = new List<(long, string)>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.LateTick += () => { if (recording && !paused) { frames++; seconds += Time.deltaTime; } };
            Engine.Resetting += () =>
            {
                OnRecorderStartedHandler = null; OnRecorderStoppedHandler = null; folder = null;
                recording = paused = false; videos.Clear(); lastId = 0;
            };
        }

        /// <summary>
        /// Always true in this stub, whereas the real recorder reports whether the device supports
        /// recording.
        /// </summary>
        public static bool IsAvailable() => true;

        public static void StartRecorder()
        {
            if (recording) return;
            recording = true; paused = false; frames = 0; seconds = 0; startedAt = Time.time;
            OnRecorderStarted h = OnRecorderStartedHandler;
            if (h != null) Engine.Run(() => h(), "ShareREC.OnRecorderStarted");
        }

        public static void PauseRecorder() => paused = recording;
        public static void ResumeRecorder() => paused = false;

        public static void StopRecorder()
        {
            if (!recording) return;
            recording = false;
            string dir = folder ?? Application.persistentDataPath + "/TempVideo";
            Directory.CreateDirectory(dir);
            // Ids increase and never reuse a file name already in the folder.
            foreach (string f in Directory.GetFiles(dir, "*.mp4"))
                if (long.TryParse(Path.GetFileNameWithoutExtension(f), out long n)) lastId = Math.Max(lastId, n);
            long id = ++lastId;
            string path = Path.Combine(dir, id + ".mp4");
            File.WriteAllText(path, "ShareREC stand-in recording (no video encoder): " + frames + " frames, "
                + seconds.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " s, from t=" + startedAt.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\n");
            videos.Add((id, path));
            OnRecorderStopped h = OnRecorderStoppedHandler;
            if (h != null) Engine.Run(() => h(), "ShareREC.OnRecorderStopped");
        }

        public static long[] ListLocalVideos() => videos.Select(v => v.id).ToArray();
        public static string GetLocalVideoPath(long id) => videos.FirstOrDefault(v => v.id == id).path;
    }

    public class ShareRECImpl
    {
        public static void SetCacheFolder(string path) => ShareREC.folder = path;
    }
}
