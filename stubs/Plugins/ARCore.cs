// Stand-in for Google ARCore for Unity (GoogleARCore): the AR device is fed by the host through GoogleARCore.Device
// (planes seen at a point, lost or back; images seen by name, lost or stopped); Session, Frame and the trackables report it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GoogleARCoreInternal;

namespace GoogleARCore
{
    public enum SessionStatus { None, Initializing, Tracking, LostTracking, NotTracking, FatalError }
    public enum TrackingState { Tracking, Paused, Stopped }
    public enum TrackableQueryFilter { All, New, Updated }
    [Flags] public enum TrackableHitFlags { None = 0, PlaneWithinPolygon = 1, PlaneWithinBounds = 2, PlaneWithinInfinity = 4, FeaturePoint = 8, Default = PlaneWithinPolygon | FeaturePoint }
    public enum DetectedPlaneFindingMode { Disabled, Horizontal, Vertical, HorizontalAndVertical }
    public enum ApkAvailabilityStatus { UnknownError, UnknownChecking, UnsupportedDeviceNotCapable, SupportedNotInstalled, SupportedApkTooOld, SupportedInstalled }

    // Host-facing (stand-in only): what the phone's camera sees. Changes show from the next frame on.
    public static class Device
    {
        internal static readonly List<Trackable> all = new List<Trackable>();
        internal static readonly List<Trackable> fresh = new List<Trackable>(), updated = new List<Trackable>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.EarlyUpdate += Roll;
            Engine.Resetting += () =>
            {
                all.Clear(); fresh.Clear(); updated.Clear();
                ARCoreSession.current = null; ARCoreAndroidLifecycleManager.Instance.m_CachedConfig = null;
            };
        }

        // A horizontal plane tracked at centre: a 2 m square.
        public static DetectedPlane AddPlane(Vector3 centre)
        {
            var p = new DetectedPlane { CenterPose = new Pose(centre, Quaternion.identity) };
            all.Add(p);
            return p;
        }

        public static void LosePlanes() => SetPlanes(TrackingState.Tracking, TrackingState.Paused);
        public static void RecoverPlanes() => SetPlanes(TrackingState.Paused, TrackingState.Tracking);
        static void SetPlanes(TrackingState from, TrackingState to)
        {
            foreach (var p in all.OfType<DetectedPlane>().Where(p => p.TrackingState == from)) p.Set(to);
        }

        // The image NAME 1 m in front of the AR camera, facing it; reported while NAME is in the session's database.
        public static AugmentedImage SeeImage(string name)
        {
            Pose cam = Frame.Pose;
            AugmentedImage img = Image(name);
            if (img == null) all.Add(img = new AugmentedImage { Name = name });
            img.CenterPose = new Pose(cam.position + cam.forward, Quaternion.LookRotation(cam.up, -cam.forward));
            img.TrackingState = TrackingState.Tracking;
            img.dirty = true;
            return img;
        }

        public static void LoseImage(string name) => Image(name)?.Set(TrackingState.Paused);
        public static void StopImage(string name) => Image(name)?.Set(TrackingState.Stopped);
        static AugmentedImage Image(string name) => all.OfType<AugmentedImage>().FirstOrDefault(i => i.Name == name && i.TrackingState != TrackingState.Stopped);

        internal static ARCoreSessionConfig Config => ARCoreSession.current != null ? ARCoreSession.current.SessionConfig : null;

        internal static bool Visible(Trackable t)
        {
            ARCoreSessionConfig c = Config;
            if (c == null) return false;
            if (t is DetectedPlane) return c.PlaneFindingMode != DetectedPlaneFindingMode.Disabled;
            var img = (AugmentedImage)t;
            int i = c.AugmentedImageDatabase == null ? -1 : c.AugmentedImageDatabase.m_Images.FindIndex(e => e.Name == img.Name);
            if (i >= 0) img.DatabaseIndex = i;
            return i >= 0;
        }

        // Per-frame change sets, computed at the start of each frame.
        static void Roll()
        {
            fresh.Clear(); updated.Clear();
            all.RemoveAll(t => t.TrackingState == TrackingState.Stopped && (!t.dirty || !t.reported));
            foreach (Trackable t in all)
            {
                if (!Visible(t)) continue;
                if (!t.reported) { t.reported = true; fresh.Add(t); updated.Add(t); }
                else if (t.dirty) updated.Add(t);
                t.dirty = false;
            }
        }
    }

    public static class Session
    {
        /// <summary>
        /// Reports Tracking as soon as any ARCoreSession is enabled, with no initializing or lost
        /// states; ARCore's Session.Status passes through those as the device starts and loses
        /// tracking.
        /// </summary>
        public static SessionStatus Status => ARCoreSession.current == null ? SessionStatus.None : SessionStatus.Tracking;

        public static void GetTrackables<T>(List<T> trackables, TrackableQueryFilter filter = TrackableQueryFilter.All) where T : Trackable
        {
            trackables.Clear();
            var src = filter == TrackableQueryFilter.New ? Device.fresh : filter == TrackableQueryFilter.Updated ? Device.updated : Device.all;
            trackables.AddRange(src.Where(t => t.reported && Device.Visible(t)).OfType<T>());
        }

        /// <summary>
        /// Always answers SupportedInstalled at once, and WaitForCompletion never waits; ARCore
        /// queries the device and may take time.
        /// </summary>
        public static AsyncTask<ApkAvailabilityStatus> CheckApkAvailability() => new AsyncTask<ApkAvailabilityStatus>(ApkAvailabilityStatus.SupportedInstalled);
    }

    public static class Frame
    {
        public static Pose Pose
        {
            get
            {
                Camera cam = Camera.main;
                return cam != null ? new Pose(cam.transform.position, cam.transform.rotation) : new Pose(Vector3.zero, Quaternion.identity);
            }
        }

        /// <summary>
        /// Only detected planes can be hit. Unlike ARCore, the FeaturePoint flag finds nothing
        /// here, and PlaneWithinBounds is tested against the same square as PlaneWithinPolygon.
        /// </summary>
        public static bool Raycast(float x, float y, TrackableHitFlags filter, out TrackableHit hitResult)
        {
            hitResult = default;
            Camera cam = Camera.main;
            if (cam == null || Session.Status != SessionStatus.Tracking) return false;
            Ray ray = cam.ScreenPointToRay(new Vector3(x, y, 0));
            bool inside = (filter & (TrackableHitFlags.PlaneWithinPolygon | TrackableHitFlags.PlaneWithinBounds)) != 0;
            float best = float.PositiveInfinity;
            foreach (DetectedPlane p in Device.all.OfType<DetectedPlane>())
            {
                if (!p.reported || p.TrackingState != TrackingState.Tracking || !Device.Visible(p) || MathF.Abs(ray.direction.y) < 1e-6f) continue;
                Vector3 c = p.CenterPose.position;
                float d = (c.y - ray.origin.y) / ray.direction.y;
                Vector3 at = ray.GetPoint(d);
                bool within = MathF.Abs(at.x - c.x) <= p.ExtentX / 2 && MathF.Abs(at.z - c.z) <= p.ExtentZ / 2;
                if (d <= 0 || d >= best || !((filter & TrackableHitFlags.PlaneWithinInfinity) != 0 || inside && within)) continue;
                best = d;
                hitResult = new TrackableHit(new Pose(at, p.CenterPose.rotation), d, p);
            }
            return best < float.PositiveInfinity;
        }
    }

    public struct TrackableHit
    {
        public TrackableHit(Pose pose, float distance, Trackable trackable) { Pose = pose; Distance = distance; Trackable = trackable; }
        public Pose Pose { get; }
        public float Distance { get; }
        public Trackable Trackable { get; }
    }

    public abstract class Trackable
    {
        internal bool reported, dirty;
        public TrackingState TrackingState { get; internal set; }

        internal void Set(TrackingState s)
        {
            if (s != TrackingState) { TrackingState = s; dirty = true; }
        }

        public virtual Anchor CreateAnchor(Pose pose)
        {
            var go = new GameObject("Anchor");
            go.transform.position = pose.position;
            go.transform.rotation = pose.rotation;
            Anchor a = go.AddComponent<Anchor>();
            a.trackable = this;
            return a;
        }
    }

    public class DetectedPlane : Trackable
    {
        public Pose CenterPose { get; internal set; }
        /// <summary>
        /// Every plane is a fixed 2 m square; ARCore's extents grow and change as the plane is
        /// refined.
        /// </summary>
        public float ExtentX => 2;
        public float ExtentZ => 2;

        /// <summary>
        /// Always the four corners of that square at the plane's centre height; ARCore gives the
        /// detected outline, which may have more points and changes as the plane updates.
        /// </summary>
        public void GetBoundaryPolygon(List<Vector3> boundaryPolygonPoints)
        {
            boundaryPolygonPoints.Clear();
            Vector3 c = CenterPose.position;
            foreach (var (x, z) in new[] { (-1, -1), (-1, 1), (1, 1), (1, -1) })
                boundaryPolygonPoints.Add(c + new Vector3(x * ExtentX / 2, 0, z * ExtentZ / 2));
        }
    }

    public class AugmentedImage : Trackable
    {
        public string Name { get; internal set; }
        public int DatabaseIndex { get; internal set; }
        public Pose CenterPose { get; internal set; }
        /// <summary>
        /// A fixed 0.2 m; ARCore estimates the physical size of the image.
        /// </summary>
        public float ExtentX => 0.2f;
        public float ExtentZ => 0.2f;
    }

    // Holds the pose it was made at; its tracking is its trackable's.
    public class Anchor : MonoBehaviour
    {
        internal Trackable trackable;
        public TrackingState TrackingState => trackable != null ? trackable.TrackingState : TrackingState.Stopped;
    }

    public class AsyncTask<T>
    {
        public AsyncTask(T result) { Result = result; }
        public T Result { get; }
        public CustomYieldInstruction WaitForCompletion() => new Done();
        sealed class Done : CustomYieldInstruction { public override bool keepWaiting => false; }
    }

    public class ARCoreSessionConfig : ScriptableObject
    {
        public DetectedPlaneFindingMode PlaneFindingMode = DetectedPlaneFindingMode.HorizontalAndVertical;
        public AugmentedImageDatabase AugmentedImageDatabase;
    }

    [Serializable]
    public class AugmentedImageDatabaseEntry
    {
        public string Name;
        public Texture2D Texture;
    }

    public class AugmentedImageDatabase : ScriptableObject
    {
        public List<AugmentedImageDatabaseEntry> m_Images = new List<AugmentedImageDatabaseEntry>();
        public int Count => m_Images.Count;
        public AugmentedImageDatabaseEntry this[int index] => m_Images[index];

        public int AddImage(string name, Texture2D image)
        {
            if (image == null) return -1;
            m_Images.Add(new AugmentedImageDatabaseEntry { Name = name, Texture = image });
            return m_Images.Count - 1;
        }
    }

    // While enabled it is the running session.
    public class ARCoreSession : MonoBehaviour
    {
        internal static ARCoreSession current;
        public ARCoreSessionConfig SessionConfig;

        void OnEnable()
        {
            current = this;
            ARCoreAndroidLifecycleManager.Instance.m_CachedConfig = SessionConfig;
        }

        void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}

namespace GoogleARCoreInternal
{
    public class ARCoreAndroidLifecycleManager
    {
        public static ARCoreAndroidLifecycleManager Instance { get; } = new ARCoreAndroidLifecycleManager();
        public GoogleARCore.ARCoreSessionConfig m_CachedConfig;
    }
}
