using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

// The start and the server: the global module, its message loop, its hidden window and the class
// factory it registers. TelemetryModule: +44 main thread id, +48 shutdown event, +52 time-out,
// +56 pause, +60 delay-shutdown flag, +62 COM initialised; +64 its window, +88 the class-object
// cookie, +92 the class factory.
internal unsafe partial class Module1
{
    [FixedAddressValueType]
    internal static TelemetryModule _AtlModule;

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate int WindowProc(HWND__* hWnd, uint uMsg, uint wParam, int lParam);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate int QueryInterfaceProc(int* self, _GUID* riid, void** ppv);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate uint RefCountProc(int* self);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate int CreateInstanceProc(int* self, void* pUnkOuter, _GUID* riid, void** ppv);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate int LockServerProc(int* self, int fLock);

    internal static readonly WindowProc moduleWindowProc = ModuleWindowProc;
    // IClassFactory: QueryInterface, AddRef, Release, CreateInstance, LockServer.
    internal static readonly int* classFactoryVtable = MakeVtable(new QueryInterfaceProc(FactoryQueryInterface), new RefCountProc(ComAddRef), new RefCountProc(FactoryRelease), new CreateInstanceProc(FactoryCreateInstance), new LockServerProc(FactoryLockServer));

    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SetTimer")]
    internal static extern uint SetTimer(HWND__* p0, uint p1, uint p2, void* p3);

    internal static int Main()
    {
        fixed (TelemetryModule* p = &_AtlModule)
        {
            ConstructExeModule(p);
            int ret;
            if (ParseCommandLine(p, GetCommandLineW(), &ret))
                ret = RunServer(((ATL.CAtlExeModule*)p), 0);
            return ret;
        }
    }

    /// <summary>
    /// The module's defaults: the calling thread runs the loop, shutdown is delayed by 5000 ms
    /// with a pause of 1000 ms.
    /// </summary>
    internal static void ConstructExeModule(TelemetryModule* p)
    {
        *((uint*)(((int)p) + 44)) = GetCurrentThreadId();
        *((int*)(((int)p) + 52)) = 5000;
        *((int*)(((int)p) + 56)) = 1000;
        *((sbyte*)(((int)p) + 60)) = 1;
    }

    /// <summary>
    /// Before the loop: COM, the class object registered and resumed, the shutdown monitor, the
    /// module window and its one-shot time-out timer. Returns the first failing HRESULT.
    /// </summary>
    internal static int PreMessageLoop(TelemetryModule* p, int nShowCmd)
    {
        int hr = CoInitializeEx(null, 0U);
        if (0 > hr)
            return hr;
        *((sbyte*)(((int)p) + 62)) = 1;
        int* factory = (int*)@new(12U);
        factory[0] = (int)classFactoryVtable;
        factory[1] = 1;
        factory[2] = (int)p;
        *((int*)(((int)p) + 92)) = (int)factory;
        Guid clsid = typeof(TelemetryManagement.TelemetryManager).GUID;
        // CLSCTX_LOCAL_SERVER, REGCLS_MULTIPLEUSE | REGCLS_SUSPENDED.
        hr = CoRegisterClassObject(((_GUID*)&clsid), ((IUnknown*)factory), 4U, 5U, ((uint*)(((int)p) + 88)));
        if (0 > hr)
            return hr;
        hr = CoResumeClassObjects();
        if (0 > hr)
            return hr;
        if (0 != (*((byte*)(((int)p) + 60))))
        {
            void* hEvent = CreateEventW(null, 0, 0, null);
            if (null == hEvent)
                return -2147467259;
            *((int*)(((int)p) + 48)) = (int)hEvent;
            int module = (int)p;
            Thread monitor = new Thread(() => ShutdownMonitorProc((void*)module));
            monitor.IsBackground = true;
            monitor.Start();
        }
        TelemetryModuleWindow* window = (TelemetryModuleWindow*)(((int)p) + 64);
        tagWNDCLASSEXW wc = default;
        fixed (char* name = "TelemetryModuleWindow")
        {
            *((int*)&wc) = sizeof(tagWNDCLASSEXW);
            *((int*)(((int)&wc) + 8)) = (int)Marshal.GetFunctionPointerForDelegate(moduleWindowProc);
            *((int*)(((int)&wc) + 40)) = (int)name;
            // A class left registered by an earlier run is used as it is.
            RegisterClassExW(&wc);
            HWND__* hWnd = CreateWindowExW(0U, name, name, 0U, 0, 0, 0, 0, null, null, null, null);
            if (null == hWnd)
                return -2147467259;
            *((int*)(((int)window) + 4)) = (int)hWnd;
            SetWindowLongW(hWnd, -21, (int)window);
            SetTimer(hWnd, 1U, *((uint*)(((int)p) + 52)), null);
        }
        return 0;
    }

    internal static void RunMessageLoop(ATL.CAtlExeModule* p)
    {
        tagMSG msg;
        while (0 < GetMessageW(&msg, null, 0U, 0U))
        {
            TranslateMessage(&msg);
            DispatchMessageW(&msg);
        }
    }

    /// <summary>
    /// After the loop: the class object revoked, the factory released, the window destroyed if
    /// it is still there. A loop that ended otherwise than through the shutdown monitor (the
    /// session ended) lets the monitor end too: a thread left waiting would keep the process.
    /// </summary>
    internal static int PostMessageLoop(TelemetryModule* p)
    {
        void* hEvent = (void*)(*((int*)(((int)p) + 48)));
        if (null != hEvent)
            SetEvent(hEvent);
        CoRevokeClassObject(*((uint*)(((int)p) + 88)));
        FactoryRelease((int*)(*((int*)(((int)p) + 92))));
        *((int*)(((int)p) + 92)) = 0;
        HWND__* hWnd = (HWND__*)(*((int*)(((int)p) + 68)));
        if (null != hWnd)
            DestroyWindow(hWnd);
        return 0;
    }

    // The window procedure of the module window: the window object was stored in the window's
    // user data (GWLP_USERDATA) when it was created.
    internal static int ModuleWindowProc(HWND__* hWnd, uint uMsg, uint wParam, int lParam)
    {
        TelemetryModuleWindow* window = (TelemetryModuleWindow*)GetWindowLongW(hWnd, -21);
        int lResult = 0;
        if (null != window)
            ProcessWindowMessage(window, hWnd, uMsg, wParam, lParam, &lResult, 0U);
        return lResult;
    }

    // WM_DESTROY: the window is gone, and the loop of the module that holds it (at +64) ends.
    internal static void OnWindowDestroyed(TelemetryModuleWindow* p)
    {
        *((int*)(((int)p) + 4)) = 0;
        PostThreadMessageW(*((uint*)(((int)p) - 64 + 44)), 18U, 0U, 0);
    }

    // WM_ENDSESSION: when the session ends, the window is destroyed.
    internal static int OnEndSession(TelemetryModuleWindow* p, uint message, uint wParam, int lParam, int handled)
    {
        if (0U != wParam)
            DestroyWindow((HWND__*)(*((int*)(((int)p) + 4))));
        return 0;
    }

    // WM_TIMER: the one-shot time-out. Locking and unlocking the module once shuts down a server
    // that no client holds.
    internal static int OnTimer(TelemetryModuleWindow* p, uint message, uint wParam, int lParam, int handled)
    {
        KillTimer((HWND__*)(*((int*)(((int)p) + 4))), wParam);
        ATL.CAtlExeModule* module = (ATL.CAtlExeModule*)(((int)p) - 64);
        LockServer(module);
        UnlockServer(module);
        return 0;
    }

    // The global module's destructor.
    internal static void DestroyGlobalModule()
    {
        fixed (TelemetryModule* p = &_AtlModule)
        {
            DestroyModuleWindow((TelemetryModuleWindow*)(((int)p) + 64));
            if (0 != (*((byte*)(((int)p) + 62))))
                CoUninitialize();
        }
    }

    // A COM vtable in native memory; its delegates are kept alive for the life of the process.
    internal static int* MakeVtable(params Delegate[] methods)
    {
        int* vtbl = (int*)Marshal.AllocHGlobal(methods.Length * 4);
        for (int i = 0; i < methods.Length; i++)
        {
            GCHandle.Alloc(methods[i]);
            vtbl[i] = (int)Marshal.GetFunctionPointerForDelegate(methods[i]);
        }
        return vtbl;
    }

    // The class factory: +0 vtable, +4 reference count, +8 the module.
    internal static int FactoryQueryInterface(int* self, _GUID* riid, void** ppv)
    {
        Guid iidClassFactory = new Guid("00000001-0000-0000-c000-000000000046");
        if ((0 == IsEqualIUnknown(riid)) && (0 == InlineIsEqualGUID(riid, ((_GUID*)&iidClassFactory))))
        {
            *ppv = null;
            return -2147467262;
        }
        ComAddRef(self);
        *ppv = self;
        return 0;
    }

    internal static uint ComAddRef(int* self)
    {
        return (uint)Interlocked.Increment(ref self[1]);
    }

    internal static uint FactoryRelease(int* self)
    {
        int count = Interlocked.Decrement(ref self[1]);
        if (0 == count)
            delete(self, 12U);
        return (uint)count;
    }

    internal static int FactoryCreateInstance(int* self, void* pUnkOuter, _GUID* riid, void** ppv)
    {
        return QueryInterfaceHelper(pUnkOuter, riid, ppv);
    }

    internal static int FactoryLockServer(int* self, int fLock)
    {
        if (0 != fLock)
            LockServer((ATL.CAtlExeModule*)self[2]);
        else
            UnlockServer((ATL.CAtlExeModule*)self[2]);
        return 0;
    }
}
