using System;
using System.Windows.Forms;

namespace MemCleanApp
{
    internal static class Program
    {
        // --auto : 작업 스케줄러가 부를 때. 창 없이 정리하고 기록만 남긴다
        [STAThread]
        private static void Main(string[] args)
        {
            // The flag is found at any position among the arguments.
            if (Array.IndexOf(args, "--auto") >= 0)
            {
                string message;
                Cleaner.TrimAll(out message);
                // Nothing else runs in this mode, so the log is the only result.
                AutoTask.Log(message);
                return;
            }
            Application.Run(new MainForm());
        }
    }
}
