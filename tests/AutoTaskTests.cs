/*
 * Runs AutoTask against the real machine. One test registers a 4-hour task, confirms it exists
 * with 4 hours, then removes it and expects a second removal to fail with the scheduler's error
 * text. The other runs the built executable with --auto and checks the log it writes next to it.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MemCleanApp.Tests
{
    // 레지스트리와 작업 폴더를 함께 쓰므로 한 클래스에 모아 차례로 돌린다
    public class AutoTaskTests
    {
        [Fact]
        public void EnableThenDisable()
        {
            string message;
            Assert.True(AutoTask.Enable(4, out message));
            Assert.Equal("4시간마다 자동 정리하도록 등록했습니다", message);
            Assert.True(AutoTask.Exists());
            Assert.Equal(4, AutoTask.GetHours());

            Assert.True(AutoTask.Disable(out message));
            Assert.False(AutoTask.Exists());
            Assert.False(AutoTask.Disable(out message));
            Assert.Equal("해제 실패: ERROR: The system cannot find the file specified.", message);
        }

        [Fact]
        public void AutoTrimsAndLogs()
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(AutoTask).Assembly.Location), "MemClean.exe");
            string log = Path.Combine(Path.GetDirectoryName(exe), "autoclean.log");
            // The old log is removed first, so a match can only come from this run.
            File.Delete(log);
            using (Process p = Process.Start(exe, "--auto"))
                p.WaitForExit();
            // The count must be at least 1, with no leading zero, after two leading spaces.
            Assert.Matches(@"  프로세스 [1-9]\d*개를 정리해 ", File.ReadAllText(log));
        }
    }
}
