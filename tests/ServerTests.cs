/*
 * Tests the server's lifetime: start-up, the time-out, ending on session end or a signal, and quit
 * handling in the message loop. TestServer runs RunServer for the global module on a worker thread
 * after writing the time-out into the module. It treats the appearance of the module window as the
 * sign that start-up has finished. Stop posts message 18 to the server's thread to end a run that
 * a failing test left behind. ServerTests also launches the program as a separate process and
 * checks its stderr and exit code.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// Runs the global module's server on a thread of its own, as Main does, with a time-out of its own.
internal static unsafe class TestServer
{
    internal static TelemetryModule* Module
    {
        get { fixed (TelemetryModule* p = &Module1._AtlModule) return p; }
    }

    /// <summary>
    /// The window handle is the int at +68, 4 bytes into the window part that starts at +64.
    /// </summary>
    internal static HWND__* Window => (HWND__*)(*(int*)((byte*)Module + 68));

    static Task<int> running;

    internal static Task<int> Start(int timeoutMs)
    {
        var result = new TaskCompletionSource<int>();
        running = result.Task;
        new Thread(() =>
        {
            // The time-out in milliseconds is written at +52 after ConstructExeModule has set up
            // the module, so RunServer sees the test's value.
            Module1.ConstructExeModule(Module);
            *(int*)((byte*)Module + 52) = timeoutMs;
            result.SetResult(Module1.RunServer((ATL.CAtlExeModule*)Module, 0));
        }).Start();
        // The window is made last, once the class object is registered.
        for (int i = 0; i < 200 && null == Window; i++)
            Thread.Sleep(10);
        // Polls up to 200 times at 10 ms, about 2 s, before the start counts as failed.
        Assert.True(null != Window);
        return result.Task;
    }

    // After each test: a server that a failing test left running is ended.
    internal static void Stop()
    {
        if (null != running && !running.IsCompleted)
        {
            // Message 18 goes to the thread id stored at +44 of the module; the unlock test below
            // sees the same message.
            Module1.PostThreadMessageW(*(uint*)((byte*)Module + 44), 18U, 0U, 0);
            running.Wait(3000);
        }
    }
}

public unsafe class ServerTests : IDisposable
{
    public void Dispose() => TestServer.Stop();

    // Runs the program as a user does; gives how long it ran.
    static long RunProgram(Action<Process> whileRegistered)
    {
        var watch = Stopwatch.StartNew();
        // Runs the test host's executable with the module's assembly as its argument, so the
        // program runs in a process of its own. Its stderr reports registration and revocation.
        var start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + typeof(Module1).Assembly.Location + "\"")
        {
            UseShellExecute = false,
            RedirectStandardError = true,
        };
        using (Process server = Process.Start(start))
        {
            Assert.Contains("registered", server.StandardError.ReadLine());
            whileRegistered(server);
            // A server still running after 10 s is killed so the test cannot hang, and the
            // assertion then fails.
            bool exited = server.WaitForExit(10000);
            if (!exited)
                server.Kill();
            Assert.True(exited);
            Assert.Contains("revoked", server.StandardError.ReadToEnd());
            Assert.Equal(0, server.ExitCode);
        }
        return watch.ElapsedMilliseconds;
    }

    [Fact]
    public void ServerRegistersItsClassObjectAndEndsByItselfAfterTheTimeOut()
    {
        // No client connects, so the server must end on its own after its time-out, and the run
        // must last at least 4.9 s.
        Assert.InRange(RunProgram(server => { }), 4900, 10000);
    }

    [Fact]
    public void SigtermEndsTheSessionAndTheServerExitsZero()
    {
        Assert.InRange(RunProgram(server =>
        {
            Thread.Sleep(500); // the module window, which the session's end reaches, comes next
            // The run must end within 4 s, well before the time-out, so it is the signal that ends
            // it.
            Process.Start("kill", "-TERM " + server.Id).WaitForExit();
        }), 0, 4000);
    }

    [Fact]
    public void EndSessionEndsTheServerOnlyWhenTheSessionEnds()
    {
        Task<int> run = TestServer.Start(10000);
        // Message 22 with wParam 0 leaves the server running. With wParam 1 the server ends, and
        // RunServer returns 0.
        Module1.ModuleWindowProc(TestServer.Window, 22U, 0U, 0);
        Assert.False(run.Wait(300));
        Module1.ModuleWindowProc(TestServer.Window, 22U, 1U, 0);
        Assert.True(run.Wait(3000));
        Assert.Equal(0, run.Result);
    }

    [Fact]
    public void UnlockingWithoutDelayedShutdownPostsQuitItself()
    {
        TelemetryModule module = default;
        Module1.ConstructExeModule(&module);
        *((byte*)&module + 60) = 0;
        // With the byte at +60 cleared, the unlock posts message 18 at once. GetMessageW returns 0
        // for that message, and its id sits at +4.
        Module1.LockServer((ATL.CAtlExeModule*)&module);
        Module1.UnlockServer((ATL.CAtlExeModule*)&module);
        tagMSG msg;
        Assert.Equal(0, Module1.GetMessageW(&msg, null, 0U, 0U));
        Assert.Equal(18, *(int*)((byte*)&msg + 4));
    }

    [Fact]
    public void FailingPreMessageLoopIsReturnedWithoutRunningTheLoop()
    {
        int hr = 0;
        var thread = new Thread(() =>
        {
            TelemetryModule module = default;
            Module1.ConstructExeModule(&module);
            // The thread enters COM with flag 2 first. RunServer then returns 0x80010106 without
            // running its loop, and the thread ends within 3 s.
            Module1.CoInitializeEx(null, 2U);
            hr = Module1.RunServer((ATL.CAtlExeModule*)&module, 0);
            Module1.CoUninitialize();
        });
        thread.Start();
        Assert.True(thread.Join(3000));
        Assert.Equal(unchecked((int)0x80010106), hr);
    }
}
