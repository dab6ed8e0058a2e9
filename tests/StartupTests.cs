/*
 * Checks start-up state and the exit-list and lock machinery through Module1's statics. Start-up
 * runs once per process and later tests read the same lists, counts and handles. So every test
 * that changes them saves them first and restores them in a finally. The calls list records the
 * order in which registered functions run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public unsafe class StartupTests
{
    static readonly List<string> calls = new List<string>();
    static void First() => calls.Add("first");
    static void Middle() => calls.Add("middle");
    static void Last() => calls.Add("last");
    static void OnUnload() => calls.Add("unload");

    [Fact]
    public void StartUpRegistersTheModuleDestructorAndSetsUpTheLock()
    {
        // After start-up the process exit list holds exactly one entry, DestroyGlobalModule, with
        // room for 32; the app-domain list also has room for 32.
        Assert.True(Module1.HasLockObject());
        Assert.True(Module1.perProcessInitialized);
        Assert.Equal(1, Module1.moduleEntered);
        int* begin = (int*)Module1.DecodePointer(Module1.__onexitbegin_m);
        int* end = (int*)Module1.DecodePointer(Module1.__onexitend_m);
        Assert.Equal(1, end - begin);
        Assert.Equal((int)(delegate*<void>)&Module1.DestroyGlobalModule, *begin);
        Assert.Equal(32U, Module1.__exit_list_size);
        Assert.Equal(32U, Module1.__exit_list_size_app_domain);
    }

    [Fact]
    public void ExitListGrowsPast32AndRunsLastRegisteredFirst()
    {
        // The module's own list is saved so the test can build a fresh one and put the original
        // back afterwards.
        IntPtr* begin = Module1.__onexitbegin_m, end = Module1.__onexitend_m;
        uint size = Module1.__exit_list_size;
        try
        {
            calls.Clear();
            // _initatexit_m returns 1 and starts a new list. Forty registrations overflow its 32
            // slots, so the capacity becomes 64.
            Assert.Equal(1, Module1._initatexit_m());
            Assert.Equal(0, Module1._atexit_m(&First));
            for (int i = 0; i < 38; i++)
                Assert.Equal(0, Module1._atexit_m(&Middle));
            Assert.Equal(0, Module1._atexit_m(&Last));
            Assert.Equal(64U, Module1.__exit_list_size);
            // A null function is refused with -1.
            Assert.Equal(-1, Module1._atexit_m(null));
            // Running the list calls all 40 entries in reverse, frees the list and zeroes its
            // size. The lock object survives this TermLock.
            Module1._exit_callback();
            Assert.Equal(40, calls.Count);
            Assert.Equal("last", calls[0]);
            Assert.Equal("middle", calls[38]);
            Assert.Equal("first", calls[39]);
            Assert.Equal(0U, Module1.__exit_list_size);
            Assert.True(Module1.HasLockObject());
        }
        finally
        {
            Module1.__onexitbegin_m = begin;
            Module1.__onexitend_m = end;
            Module1.__exit_list_size = size;
        }
    }

    [Fact]
    public void FailingStartUpStepGivesModuleLoadExceptionWithItsMessage()
    {
        IntPtr* begin = Module1.__onexitbegin_m, end = Module1.__onexitend_m;
        uint size = Module1.__exit_list_size;
        IntPtr* appBegin = Module1.__onexitbegin_app_domain, appEnd = Module1.__onexitend_app_domain;
        uint appSize = Module1.__exit_list_size_app_domain;
        int lockCount = Module1.lockCount;
        ModuleUninitializer uninitializer = ModuleUninitializer._ModuleUninitializer;
        LanguageSupport* support = stackalloc LanguageSupport[1];
        Module1.ConstructLanguageSupport(support);
        try
        {
            ModuleUninitializer._ModuleUninitializer = null;
            // With the uninitializer cleared, registering the unload events fails with
            // NullReferenceException. It surfaces as a ModuleLoadException that names the step,
            // and appDomainCount is left at 1.
            var e = Assert.Throws<ModuleLoadException>(() => Module1.InitializeLanguageSupport(support));
            Assert.Equal("The C++ module failed to load during registration for the unload events.\n", e.Message);
            Assert.IsType<NullReferenceException>(e.InnerException);
            Assert.Equal(1, Module1.appDomainCount);
        }
        finally
        {
            Module1.DestroyLanguageSupport(support);
            ModuleUninitializer._ModuleUninitializer = uninitializer;
            Module1.__onexitbegin_m = begin;
            Module1.__onexitend_m = end;
            Module1.__exit_list_size = size;
            Module1.__onexitbegin_app_domain = appBegin;
            Module1.__onexitend_app_domain = appEnd;
            Module1.__exit_list_size_app_domain = appSize;
            Module1.lockCount = lockCount;
        }
    }

    [Fact]
    public void LockObjectGoesWithTheLastRelease()
    {
        int lockCount = Module1.lockCount;
        object lockObject = Module1.GetLockObject();
        try
        {
            // With two references, the first TermLock keeps the object and the second drops it,
            // after which TryEnterLock fails.
            Module1.lockCount = 2;
            Module1.TermLock();
            Assert.Same(lockObject, Module1.GetLockObject());
            Module1.TermLock();
            Assert.False(Module1.HasLockObject());
            Assert.False(Module1.TryEnterLock());
        }
        finally
        {
            // SetLockObject puts the original object back for the tests that follow.
            Module1.SetLockObject(lockObject);
            Module1.lockCount = lockCount;
        }
    }

    [Fact]
    public void DomainUnloadActsOnce()
    {
        IntPtr* appBegin = Module1.__onexitbegin_app_domain, appEnd = Module1.__onexitend_app_domain;
        uint appSize = Module1.__exit_list_size_app_domain;
        int appDomainCount = Module1.appDomainCount;
        try
        {
            calls.Clear();
            Module1._initatexit_app_domain();
            fixed (uint* size = &Module1.__exit_list_size_app_domain)
            fixed (IntPtr** listEnd = &Module1.__onexitend_app_domain)
            fixed (IntPtr** listBegin = &Module1.__onexitbegin_app_domain)
                Assert.Equal(0, Module1._atexit_helper(&OnUnload, size, listEnd, listBegin));
            // Another domain still uses the module, so the process part stays.
            Module1.appDomainCount = 2;
            // The second call runs nothing: the app-domain list runs once, and the count drops
            // once, from 2 to 1.
            Module1.DomainUnload(null, EventArgs.Empty);
            Module1.DomainUnload(null, EventArgs.Empty);
            Assert.Equal(new[] { "unload" }, calls);
            Assert.Equal(1, Module1.appDomainCount);
            Assert.True(Module1.perProcessInitialized);
        }
        finally
        {
            // Resetting unloadHandled to 0 undoes the state the repeated unload left behind.
            Module1.unloadHandled = 0;
            Module1.appDomainCount = appDomainCount;
            Module1.__onexitbegin_app_domain = appBegin;
            Module1.__onexitend_app_domain = appEnd;
            Module1.__exit_list_size_app_domain = appSize;
        }
    }

    [Fact]
    public void MethodTokenResolvesToItsEntryAddress()
    {
        MethodInfo method = typeof(Module1).GetMethod(nameof(Module1.HasPerProcessInitializers), BindingFlags.Static | BindingFlags.NonPublic);
        // The method's metadata token, cast to a function pointer, resolves to the entry point the
        // runtime reports for that method.
        void* address = Module1.ResolveMethodAddress((delegate*<void*>)method.MetadataToken);
        Assert.Equal(method.MethodHandle.GetFunctionPointer(), (IntPtr)address);
    }
}
