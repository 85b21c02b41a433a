/*
 * Empties the working set of each running process that can be opened, using EmptyWorkingSet from
 * psapi.dll, and counts the successes. For each one it also adds up how far the working set shrank
 * and reports the total in megabytes.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MemCleanApp
{
    // 실행 중인 모든 프로세스의 작업 집합(working set)을 비운다.
    internal static class Cleaner
    {
        [DllImport("psapi.dll")]
        private static extern bool EmptyWorkingSet(IntPtr process);

        // 비운 프로세스 수를 돌려준다
        public static int TrimAll(out string message)
        {
            int count = 0;
            long freed = 0;
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    long before = p.WorkingSet64;
                    if (EmptyWorkingSet(p.Handle))
                    {
                        // WorkingSet64 keeps the value read earlier, so without Refresh the
                        // after-value would equal before and freed would stay zero.
                        p.Refresh();
                        freed += before - p.WorkingSet64;
                        count++;
                    }
                }
                catch { }   // 열 수 없는 프로세스(접근 거부)는 건너뛴다
                finally { p.Dispose(); }
            }
            // Bytes are divided by 1048576 (1024 × 1024), so 3145728 freed bytes shows as 3.0 MB.
            message = string.Format("프로세스 {0}개를 정리해 {1:0.0} MB를 비웠습니다", count, freed / 1048576.0);
            return count;
        }
    }
}
