/*
 * Registers, checks and removes a Windows scheduled task that reruns the running executable with
 * --auto every few hours, by calling schtasks.exe and judging success from its exit code. The
 * interval is saved in the current user's registry only after schtasks accepts the task, so
 * GetHours returns the last successful interval or DefaultHours. Failure messages quote the first
 * non-blank line of schtasks output, and Log appends timestamped lines to a file next to the
 * executable.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MemCleanApp
{
    // 작업 스케줄러에 MemClean.exe --auto 를 일정 간격으로 실행하는 작업을 등록/해제한다.
    internal static class AutoTask
    {
        public const string TaskName = "MemClean 자동정리";
        private const string RegKey = @"Software\MemClean";   // 간격 등 기억할 값
        /// <summary>
        /// Interval options in hours; Enable itself does not check its argument against this list.
        /// </summary>
        public static readonly int[] Choices = { 1, 2, 3, 4, 6, 12 };
        public const int DefaultHours = 3;

        public static bool Exists()
        {
            int code;
            RunSchtasks("/Query /TN \"" + TaskName + "\"", out code);
            // Any non-zero code counts as "no task", including -1 when schtasks could not be
            // started or timed out.
            return code == 0;
        }

        public static int GetHours()
        {
            try
            {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(RegKey))
                {
                    if (k != null)
                    {
                        object v = k.GetValue("AutoHours");
                        int n;
                        // Converting through a string accepts both DWORD and string values; zero,
                        // negative or unparsable values fall back to DefaultHours.
                        if (v != null && int.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), out n) && n > 0)
                            return n;
                    }
                }
            }
            catch { }
            return DefaultHours;
        }

        private static void SetHours(int hours)
        {
            try
            {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(RegKey))
                    if (k != null) k.SetValue("AutoHours", hours, RegistryValueKind.DWord);
            }
            catch { }
        }

        public static bool Enable(int hours, out string message)
        {
            // The path is wrapped in escaped quotes inside /TR so a folder with spaces stays one
            // argument; with hours 3 the task runs "\"<path>\" --auto" every 3 hours, and /F
            // replaces an existing task of the same name.
            string exe = GetExecutablePath();
            // /IT : 로그인된 사용자의 세션에서 실행
            // /RL HIGHEST : 시스템 메모리를 손대려면 관리자 권한으로 실행해야 한다
            string args = string.Format(
                "/Create /TN \"{0}\" /TR \"\\\"{1}\\\" --auto\" /SC HOURLY /MO {2} /RL HIGHEST /IT /F",
                TaskName, exe, hours);

            int code;
            string output = RunSchtasks(args, out code);
            if (code == 0)
            {
                // Stored only on success, so a failed registration keeps the previously remembered
                // interval.
                SetHours(hours);
                message = string.Format("{0}시간마다 자동 정리하도록 등록했습니다", hours);
                return true;
            }
            message = "등록 실패: " + FirstLine(output);
            return false;
        }

        public static bool Disable(out string message)
        {
            int code;
            string output = RunSchtasks("/Delete /TN \"" + TaskName + "\" /F", out code);
            if (code == 0) { message = "자동 정리를 해제했습니다"; return true; }
            message = "해제 실패: " + FirstLine(output);
            return false;
        }

        // MemClean.exe 자신의 경로
        private static string GetExecutablePath()
        {
            // Falls back to the main module's file name if the WinForms path lookup throws.
            try { return Application.ExecutablePath; }
            catch { return Process.GetCurrentProcess().MainModule.FileName; }
        }

        private static string RunSchtasks(string args, out int exitCode)
        {
            var psi = new ProcessStartInfo("schtasks.exe", args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                // 한국어 시스템에서 schtasks는 콘솔 코드페이지(예: 949)로 출력한다.
                // Default 인코딩을 쓰지 않으면 한글이 깨진다.
                StandardOutputEncoding = Encoding.Default,
                StandardErrorEncoding = Encoding.Default
            };
            try
            {
                using (Process p = Process.Start(psi))
                {
                    // Stdout is read fully before stderr, and both are returned joined as one
                    // string.
                    string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                    p.WaitForExit(20000);
                    // After 20 seconds without exit the code is reported as -1 rather than waiting
                    // longer.
                    exitCode = p.HasExited ? p.ExitCode : -1;
                    return output;
                }
            }
            catch (Exception ex)
            {
                exitCode = -1;
                return ex.Message;
            }
        }

        private static string FirstLine(string s)
        {
            if (string.IsNullOrEmpty(s)) return "(원인 불명)";
            foreach (string line in s.Split('\n'))
            {
                // Trim also strips the '\r' left by splitting CRLF output on '\n'.
                string t = line.Trim();
                if (t.Length > 0) return t;
            }
            return "(원인 불명)";
        }

        // 기록을 실행 파일 폴더의 autoclean.log에 모은다
        public static void Log(string text)
        {
            try
            {
                string dir = Path.GetDirectoryName(GetExecutablePath());
                // Local time stamp, UTF-8 text; any I/O error is swallowed so logging never throws
                // to the caller.
                File.AppendAllText(Path.Combine(dir, "autoclean.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + text + Environment.NewLine,
                    Encoding.UTF8);
            }
            catch { }
        }
    }
}
