namespace MIMETIA.Reference.Server
{
    using System;

    /// <summary>
    /// Starts the reference server (port 9099) and runs it until stdin closes or Ctrl+C.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            using (NetTCPServer server = new NetTCPServer())
            {
                Console.WriteLine("MIMETIA.Reference.Server on port 9099; close stdin or press Ctrl+C to stop.");
                while (Console.ReadLine() != null)
                {
                }
            }
        }
    }
}
