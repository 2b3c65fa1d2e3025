using System.Timers;

namespace ControllerLib.Business.Function
{
    /// <summary>
    /// One-shot delay: Start() (re)starts the count of the milliseconds given, and when they have
    /// passed TimeElapsedComplete is raised once, on a thread-pool thread.
    /// </summary>
    public class DuFunction
    {
        public delegate void TimeElapsedCompleteEventArgs();

        public event TimeElapsedCompleteEventArgs TimeElapsedComplete;

        private readonly Timer timer;

        public DuFunction(int Milliseconds)
        {
            timer = new Timer(Milliseconds) { AutoReset = false };
            timer.Elapsed += (sender, e) => TimeElapsedComplete?.Invoke();
        }

        public void Start()
        {
            timer.Stop();
            timer.Start();
        }
    }
}
