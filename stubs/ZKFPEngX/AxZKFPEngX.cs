// Stand-in for the ZK fingerprint reader (the ActiveX control ZKFPEngX through its AxInterop
// wrapper): a device, not rebuilt. Only the members 014 calls. It reports a connected sensor; a
// finger is presented only by a caller's own PresentFinger call (a test); the template is the
// string given there, and identification finds a cached template equal to it. No image, no
// matching algorithm.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxZKFPEngXControl
{
    public class IZKFPEngXEvents_OnImageReceivedEvent { }

    public class IZKFPEngXEvents_OnFeatureInfoEvent
    {
        public int aQuality;
        public IZKFPEngXEvents_OnFeatureInfoEvent(int aQuality) { this.aQuality = aQuality; }
    }

    public class IZKFPEngXEvents_OnEnrollEvent
    {
        public bool actionResult;
        public IZKFPEngXEvents_OnEnrollEvent(bool actionResult) { this.actionResult = actionResult; }
    }

    public class IZKFPEngXEvents_OnCaptureEvent
    {
        public bool actionResult;
        public object aTemplate;
        public IZKFPEngXEvents_OnCaptureEvent(bool actionResult, object aTemplate) { this.actionResult = actionResult; this.aTemplate = aTemplate; }
    }

    public delegate void IZKFPEngXEvents_OnImageReceivedEventHandler(object sender, IZKFPEngXEvents_OnImageReceivedEvent e);
    public delegate void IZKFPEngXEvents_OnFeatureInfoEventHandler(object sender, IZKFPEngXEvents_OnFeatureInfoEvent e);
    public delegate void IZKFPEngXEvents_OnEnrollEventHandler(object sender, IZKFPEngXEvents_OnEnrollEvent e);
    public delegate void IZKFPEngXEvents_OnCaptureEventHandler(object sender, IZKFPEngXEvents_OnCaptureEvent e);

    public class AxZKFPEngX : Control, ISupportInitialize
    {
        public event IZKFPEngXEvents_OnImageReceivedEventHandler OnImageReceived;
        public event IZKFPEngXEvents_OnFeatureInfoEventHandler OnFeatureInfo;
        public event IZKFPEngXEvents_OnEnrollEventHandler OnEnroll;
        public event IZKFPEngXEvents_OnCaptureEventHandler OnCapture;

        readonly Dictionary<int, Dictionary<int, string>> caches = new Dictionary<int, Dictionary<int, string>>();
        readonly List<string> presses = new List<string>();
        string enrolledTemplate = "";
        bool engineOn;

        /// <summary>The control's saved state from the form's resources; nothing is kept in it.</summary>
        public AxHost.State OcxState { get; set; }
        public int FakeFunOn { get; set; }
        public string FPEngineVersion { get; set; }
        public int LowestQuality { get; set; }
        public int LastQuality { get; private set; }
        public int ImageWidth { get { return 0; } }
        public int ImageHeight { get { return 0; } }
        public bool IsRegister { get; private set; }
        public int EnrollCount { get; set; } = 3;
        /// <summary>Presses still wanted, plus one.</summary>
        public int EnrollIndex { get; private set; }

        /// <summary>0: the sensor is connected.</summary>
        public int InitEngine() { engineOn = true; return 0; }
        public void EndEngine() { engineOn = false; IsRegister = false; }

        public void BeginEnroll() { presses.Clear(); EnrollIndex = EnrollCount + 1; IsRegister = true; }
        public void CancelEnroll() { IsRegister = false; }

        /// <summary>The sensor image: none here.</summary>
        public void PrintImageAt(int hdc, int x, int y, int width, int height) { }

        public string GetTemplateAsStringEx(string version) { return enrolledTemplate; }
        public object DecodeTemplate1(string template) { return template; }

        public int CreateFPCacheDB() { int handle = caches.Count + 1; caches[handle] = new Dictionary<int, string>(); return handle; }
        /// <summary>Empties the cache; the handle stays usable.</summary>
        public void FreeFPCacheDB(int handle) { caches[handle] = new Dictionary<int, string>(); }
        public int AddRegTemplateToFPCacheDB(int handle, int fpid, object template) { return AddRegTemplateStrToFPCacheDB(handle, fpid, (string)template); }
        public int AddRegTemplateStrToFPCacheDB(int handle, int fpid, string template) { caches[handle][fpid] = template; return 1; }
        public int RemoveRegTemplateFromFPCacheDB(int handle, int fpid) { return caches[handle].Remove(fpid) ? 1 : 0; }

        /// <summary>The id of the cached template equal to this one, else -1.</summary>
        public int IdentificationInFPCacheDB(int handle, object template, ref int score, ref int processedNumber)
        {
            foreach (var entry in caches[handle])
                if (entry.Value == (string)template) return entry.Key;
            return -1;
        }

        /// <summary>
        /// A finger on the sensor (called by a test): while enrolling, one accepted press, and after
        /// EnrollCount presses the enrollment ends (a success when every press gave the same
        /// template); otherwise a capture of this template.
        /// </summary>
        public void PresentFinger(string template)
        {
            if (!engineOn) return;
            OnImageReceived?.Invoke(this, new IZKFPEngXEvents_OnImageReceivedEvent());
            if (!IsRegister)
            {
                OnCapture?.Invoke(this, new IZKFPEngXEvents_OnCaptureEvent(true, template));
                return;
            }
            presses.Add(template);
            EnrollIndex = EnrollCount - presses.Count + 1;
            LastQuality = 100;
            OnFeatureInfo?.Invoke(this, new IZKFPEngXEvents_OnFeatureInfoEvent(0));
            if (presses.Count < EnrollCount) return;
            IsRegister = false;
            bool same = presses.TrueForAll(p => p == presses[0]);
            enrolledTemplate = same ? presses[0] : "";
            OnEnroll?.Invoke(this, new IZKFPEngXEvents_OnEnrollEvent(same));
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
