using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;
using msclr;
using System.Security.Permissions;
using System.Diagnostics;
using PelmeVel.Logging;
using msclr.interop;
using System.Reflection;
using b;

internal unsafe partial class Module1
{
    /// <summary>
    /// Progress markers for the vtable, native, per-process and per-app-domain start-up stages; the
    /// Reset*Progress methods put each back to m_progress_none. [FixedAddressValueType] keeps each
    /// of these statics at a fixed address that the garbage collector does not move.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress initializedVtables;
    /// <summary>
    /// DomainUnload sets this to 1 with Interlocked.Exchange, so only the first unload notification
    /// that finds moduleEntered set does the teardown; ResetUnloadHandled clears it.
    /// </summary>
    [FixedAddressValueType]
    internal static int unloadHandled;
    [FixedAddressValueType]
    internal static Progress initializedNative;
    /// <summary>
    /// While this is zero, DomainUnload returns without touching any state.
    /// </summary>
    [FixedAddressValueType]
    internal static int moduleEntered;
    [FixedAddressValueType]
    internal static Progress initializedPerProcess;
    /// <summary>
    /// Cleared by ResetDefaultDomainFlag.
    /// </summary>
    [FixedAddressValueType]
    internal static bool defaultDomainInitialized;
    [FixedAddressValueType]
    internal static Progress initializedPerAppDomain;
    /// <summary>
    /// End of the used part of the per-app-domain exit list, held only in EncodePointer form;
    /// _initatexit_app_domain copies the begin value into it so the list starts empty.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Raw GCHandle value for the monitor object that guards the exit lists. Null means no lock
    /// object exists, and then TryEnterLock and TryExitLock do nothing and return false.
    /// </summary>
    [FixedAddressValueType]
    internal static void* lockHandle;
    /// <summary>
    /// Number of outstanding AddLockRef calls; when ReleaseLockRef brings it to 0 the lock handle
    /// is freed.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockCount;
    /// <summary>
    /// Capacity of the per-app-domain exit list in entries, not bytes: it starts at 32, which is
    /// the 128-byte block at 4 bytes per entry.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    /// <summary>
    /// Start of the per-app-domain exit list, also encoded; it has to pass through DecodePointer
    /// before any pointer arithmetic.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Reverses EncodePointer; the exit-list begin and end pointers are stored encoded and come
    /// through here before they are subtracted or advanced.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint="DecodePointer")]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern void* DecodePointer(void* _Ptr);
    
    /// <summary>
    /// Every begin or end pointer that _initatexit_m, _initatexit_app_domain and _atexit_helper
    /// store is produced by this call or copied from its result.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint="EncodePointer")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* EncodePointer(void* _Ptr);
    
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint _wWinMainCRTStartup();
    
    
    [DllImport("VCRUNTIME140.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="NewArray")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* NewArray(uint p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="RaiseException")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void RaiseException(uint p0, uint p1, uint p2, uint* p3);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void delete(void* p0);
    
    [DllImport("VCRUNTIME140.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="__std_exception_copy")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void DeleteArray(void* p0, uint p1);
    
    [DllImport("VCRUNTIME140.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="DeleteArray")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void DeleteArray(void* p0);
    
    [DllImport("VCRUNTIME140.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="__std_exception_destroy")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __std_exception_destroy(__std_exception_data* p0);
    
    /// <summary>
    /// Returns zero on failure, and then InitCriticalSection converts GetLastError into an HRESULT.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="InitializeCriticalSectionEx")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int InitCriticalSectionEx(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void AtlComModuleTerm(ATL.CAtlComModule* p0);
    
    [DllImport("OLEAUT32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SafeArrayGetDim")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint SafeArrayGetDim(tagSAFEARRAY* p0);
    
    [DllImport("OLEAUT32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SafeArrayDestroy")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SafeArrayDestroy(tagSAFEARRAY* p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="WideCharToMultiByte")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);
    
    [DllImport("OLEAUT32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SafeArrayGetUBound")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SafeArrayGetUBound(tagSAFEARRAY* p0, uint p1, int* p2);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="DeleteCriticalSection")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);
    
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="free")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void free(void* p0);
    
    [DllImport("VCRUNTIME140.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="_CxxThrowException")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);
    
    [DllImport("OLEAUT32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SafeArrayUnlock")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SafeArrayUnlock(tagSAFEARRAY* p0);
    
    [DllImport("OLEAUT32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SafeArrayGetLBound")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SafeArrayGetLBound(tagSAFEARRAY* p0, uint p1, int* p2);
    
    [DllImport("OLEAUT32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SysFreeString")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void SysFreeString(char* p0);
    
    [DllImport("OLEAUT32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SafeArrayCopy")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SafeArrayCopy(tagSAFEARRAY* p0, tagSAFEARRAY** p1);
    
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="_errno")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int* _errno();
    
    [DllImport("OLEAUT32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SafeArrayGetVartype")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SafeArrayGetVartype(tagSAFEARRAY* p0, ushort* p1);
    
    /// <summary>
    /// UnlockServer signals the event whose handle is at offset 48 of the module, the same handle
    /// MonitorShutdown waits on.
    /// </summary>
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SetEvent")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SetEvent(void* p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetLastError")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetLastError();
    
    [DllImport("OLEAUT32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SysAllocString")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern char* SysAllocString(char* p0);
    
    [DllImport("VCRUNTIME140.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="delete")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void delete(void* p0, uint p1);
    
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="_invalid_parameter_noinfo")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo();
    
    [DllImport("OLEAUT32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SafeArrayLock")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SafeArrayLock(tagSAFEARRAY* p0);
    
    [DllImport("VCRUNTIME140.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="new")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* @new(uint p0);
    
    /// <summary>
    /// AllocConversionBuffer and AddArrayElement grow buffers through this to count × size bytes; a
    /// null result is treated as failure, and the old block is left as it was.
    /// </summary>
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="_recalloc")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* _recalloc(void* p0, uint p1, uint p2);
    
    /// <summary>
    /// Both shutdown paths post message 18 with zero arguments to the thread id stored at offset 44
    /// of the module.
    /// </summary>
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="PostThreadMessageW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int PostThreadMessageW(uint p0, uint p1, uint p2, int p3);
    
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="calloc")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* calloc(uint p0, uint p1);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern PelmeVel.Logging.CLogComponent* LogComponentCreate(PelmeVel.Logging.CLogComponent* p0, _GUID* p1);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void LogComponentDestroy(PelmeVel.Logging.CLogComponent* p0);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void LogComponentAddEventClass(PelmeVel.Logging.CLogComponent* p0, PelmeVel.Logging.CEventClassPDB* p1);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint LogComponentRegister(PelmeVel.Logging.CLogComponent* p0);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern PelmeVel.Logging.CEventClassPDB* EventClassCreate(PelmeVel.Logging.CEventClassPDB* p0, byte p1, uint p2, byte p3, uint p4);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool EventClassAddField(PelmeVel.Logging.CEventClassPDB* p0, _MOF_FIELD p1);
    
    /// <summary>
    /// Returns the process reference count after the release; UnlockServer starts shutdown when
    /// this reaches 0.
    /// </summary>
    [DllImport("OLE32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CoReleaseServerProcess")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint CoReleaseServerProcess();
    
    [DllImport("OLE32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CoAddRefServerProcess")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint CoAddRefServerProcess();
    
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetMessageW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetMessageW(tagMSG* p0, HWND__* p1, uint p2, uint p3);
    
    [DllImport("OLE32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CoInitializeEx")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int CoInitializeEx(void* p0, uint p1);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetModuleHandleW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern HINSTANCE__* GetModuleHandleW(char* p0);
    
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="DispatchMessageW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int DispatchMessageW(tagMSG* p0);
    
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="TranslateMessage")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int TranslateMessage(tagMSG* p0);
    
    [DllImport("OLE32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CoUninitialize")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void CoUninitialize();
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetCommandLineW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern char* GetCommandLineW();
    
    [DllImport("VCRUNTIME140.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="__CxxQueryExceptionSize")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();
    
    [DllImport("VCRUNTIME140.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="__CxxDetectRethrow")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxDetectRethrow(void* p0);
    
    [DllImport("VCRUNTIME140.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="__CxxUnregisterExceptionObject")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __CxxUnregisterExceptionObject(void* p0, int p1);
    
    [DllImport("VCRUNTIME140.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="__CxxExceptionFilter")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void delete(void* p0, std.nothrow_t* p1);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="LeaveCriticalSection")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* @new(uint p0, std.nothrow_t* p1);
    
    [DllImport("VCRUNTIME140.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="__CxxRegisterExceptionObject")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxRegisterExceptionObject(void* p0, void* p1);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="EnterCriticalSection")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);
    
    [DllImport("VCRUNTIME140.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="__local_stdio_printf_options")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ulong* __local_stdio_printf_options();
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void AtlComModuleRegisterServer(ATL.CAtlComModule* p0, [MarshalAs(UnmanagedType.U1)] bool p1);
    
    [DllImport("OLE32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CoRevokeClassObject")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int CoRevokeClassObject(uint p0);
    
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="DestroyWindow")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int DestroyWindow(HWND__* p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetProcessHeap")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* GetProcessHeap();
    
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CreateWindowExW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern HWND__* CreateWindowExW(uint p0, char* p1, char* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern AtlThunkData_t* AtlThunk_AllocateData();
    
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="RegisterClassExW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ushort RegisterClassExW(tagWNDCLASSEXW* p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="HeapDestroy")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int HeapDestroy(void* p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="HeapAlloc")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* HeapAlloc(void* p0, uint p1, uint p2);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="ResetEvent")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int ResetEvent(void* p0);
    
    [DllImport("SHLWAPI.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="PathAppendW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int PathAppendW(char* p0, char* p1);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CloseHandle")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int CloseHandle(void* p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="HeapReAlloc")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* HeapReAlloc(void* p0, uint p1, void* p2, uint p3);
    
    /// <summary>
    /// GetFormattedLength calls this with a null buffer and a size of 0.
    /// </summary>
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="__stdio_common_vswprintf")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __stdio_common_vswprintf(ulong p0, char* p1, uint p2, char* p3, __crt_locale_pointers* p4, sbyte* p5);
    
    [DllImport("VERSION.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetFileVersionInfoW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetFileVersionInfoW(char* p0, uint p1, uint p2, void* p3);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void AtlThunk_FreeData(AtlThunkData_t* p0);
    
    [DllImport("SHLWAPI.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="PathFileExistsW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int PathFileExistsW(char* p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="Sleep")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetPrivateProfileStringW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetPrivateProfileStringW(char* p0, char* p1, char* p2, char* p3, uint p4, char* p5);
    
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="wcstok_s")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern char* wcstok_s(char* p0, char* p1, char** p2);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CreateEventW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* CreateEventW(_SECURITY_ATTRIBUTES* p0, int p1, int p2, char* p3);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="HeapSize")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint HeapSize(void* p0, uint p1, void* p2);
    
    [DllImport("OLE32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CoResumeClassObjects")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int CoResumeClassObjects();
    
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="wcscpy_s")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int wcscpy_s(char* p0, uint p1, char* p2);
    
    [DllImport("SHELL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SHGetFolderPathW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SHGetFolderPathW(HWND__* p0, int p1, void* p2, uint p3, char* p4);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="ReleaseMutex")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int ReleaseMutex(void* p0);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ProxyStubHelper* ProxyStubHelperCreate(ProxyStubHelper* p0);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ProxyStubHelperDestroy(ProxyStubHelper* p0);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int ProxyStubHelperRegister(ProxyStubHelper* p0, char* p1);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ProxyStubHelperUnregister(ProxyStubHelper* p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetCurrentThreadId")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetCurrentThreadId();
    
    /// <summary>
    /// MonitorShutdown waits here with the maximum timeout value, which Win32 treats as no timeout.
    /// </summary>
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="WaitForSingleObject")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint WaitForSingleObject(void* p0, uint p1);
    
    [DllImport("OLE32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CoRegisterClassObject")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int CoRegisterClassObject(_GUID* p0, IUnknown* p1, uint p2, uint p3, uint* p4);
    
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="_wtoi")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int _wtoi(char* p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CreateMutexW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* CreateMutexW(_SECURITY_ATTRIBUTES* p0, int p1, char* p2);
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="LoadCursorW")]
    internal static extern HICON__* LoadCursorW(HINSTANCE__* p0, char* p1);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void AtlThunk_InitData(AtlThunkData_t* p0, void* p1, uint p2);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SetErrorMode")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint SetErrorMode(uint p0);
    
    [DllImport("SHLWAPI.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="PathRemoveFileSpecW")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int PathRemoveFileSpecW(char* p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="InitializeCriticalSection")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);
    
    [DllImport("VERSION.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="VerQueryValueW")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int VerQueryValueW(void* p0, char* p1, void** p2, uint* p3);
    
    [DllImport("SHELL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SHCreateDirectoryExW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SHCreateDirectoryExW(HWND__* p0, char* p1, _SECURITY_ATTRIBUTES* p2);
    
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SetWindowLongW")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int SetWindowLongW(HWND__* p0, int p1, int p2);
    
    [DllImport("OLE32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="CoCreateInstance")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);
    
    /// <summary>
    /// CreateVersionInfo passes a null module handle and a 260-character limit, so the path of the
    /// running executable fills at most the first 520 bytes of the version object.
    /// </summary>
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetModuleFileNameW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetModuleFileNameW(HINSTANCE__* p0, char* p1, uint p2);
    
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetClassInfoExW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetClassInfoExW(HINSTANCE__* p0, char* p1, tagWNDCLASSEXW* p2);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="SetLastError")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void SetLastError(uint p0);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="HeapFree")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int HeapFree(void* p0, uint p1, void* p2);
    
    /// <summary>
    /// CopyMemorySafe copies with memmove, so overlapping source and destination ranges are copied
    /// correctly.
    /// </summary>
    [DllImport("VCRUNTIME140.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="memmove")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void* memmove(void* p0, void* p1, uint p2);
    
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="__stdio_common_vswprintf_s")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int __stdio_common_vswprintf_s(ulong p0, char* p1, uint p2, char* p3, __crt_locale_pointers* p4, sbyte* p5);
    
    [DllImport("VERSION.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetFileVersionInfoSizeW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetFileVersionInfoSizeW(char* p0, uint* p1);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="WritePrivateProfileStringW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int WritePrivateProfileStringW(char* p0, char* p1, char* p2, char* p3);
    
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="wcsnlen")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint wcsnlen(char* p0, uint p1);
    
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetWindowLongW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetWindowLongW(HWND__* p0, int p1);
    
    [DllImport("KERNEL32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="OpenMutexW")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* OpenMutexW(uint p0, int p1, char* p2);
    
    [DllImport("USER32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall, EntryPoint="KillTimer")]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int KillTimer(HWND__* p0, uint p1);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* _getFiberPtrId();
    
    /// <summary>
    /// ExitCallback calls this only when native initialisation came from the constructor.
    /// </summary>
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="_cexit")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _cexit();
    
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="abort")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void abort();
    
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void __security_init_cookie();
    
    [DllImport("VCRUNTIME140.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="__FrameUnwindFilter")]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
    
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("ucrtbase.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="terminate")]
    internal static extern void terminate();
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_wait(uint p0);
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_unlock();
    
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();
    
    /// <summary>
    /// Packs eight bytes into two 32-bit words, most significant byte first: bytes 01 02 03 04 05
    /// 06 07 08 give 0x01020304 and 0x05060708. The pointers are advanced by casting them to int
    /// and adding, and the eighth byte is read at outof + 1 without moving the pointer again.
    /// </summary>
    internal static void BytesToWords(byte* outof, uint* into)
    {
        *((int*)into) = ((int)(*outof)) << 24;
        outof = ((byte*)(((int)outof) + 1));
        *((int*)into) |= ((int)(*outof)) << 16;
        outof = ((byte*)(((int)outof) + 1));
        *((int*)into) |= ((int)(*outof)) << 8;
        outof = ((byte*)(((int)outof) + 1));
        *((int*)into) |= (int)(*outof);
        outof = ((byte*)(((int)outof) + 1));
        // Moves to the second output word, 4 bytes on.
        into = ((uint*)(((int)into) + 4));
        *((int*)into) = ((int)(*outof)) << 24;
        outof = ((byte*)(((int)outof) + 1));
        *((int*)into) |= ((int)(*outof)) << 16;
        outof = ((byte*)(((int)outof) + 1));
        *((int*)into) |= ((int)(*outof)) << 8;
        *((int*)into) |= (int)(*(((byte*)(((int)outof) + 1))));
    }
    
    /// <summary>
    /// Inverse of BytesToWords. Each word's bytes are written from offset 3 down to offset 0, which
    /// on the little-endian x86 layout is most significant first, so 0x01020304 becomes 01 02 03
    /// 04. The lowest byte is taken by truncating the whole word to sbyte instead of reading offset
    /// 0.
    /// </summary>
    internal static void WordsToBytes(uint* outof, byte* into)
    {
        *into = *((byte*)(((int)outof) + 3));
        into = ((byte*)(((int)into) + 1));
        *into = *((byte*)(((int)outof) + 2));
        into = ((byte*)(((int)into) + 1));
        *into = *((byte*)(((int)outof) + 1));
        into = ((byte*)(((int)into) + 1));
        *((sbyte*)into) = (sbyte)(*((int*)outof));
        into = ((byte*)(((int)into) + 1));
        // The second word follows the same order into the next four output bytes.
        outof = ((uint*)(((int)outof) + 4));
        *into = *((byte*)(((int)outof) + 3));
        into = ((byte*)(((int)into) + 1));
        *into = *((byte*)(((int)outof) + 2));
        into = ((byte*)(((int)into) + 1));
        *into = *((byte*)(((int)outof) + 1));
        *((sbyte*)(((int)into) + 1)) = (sbyte)(*((int*)outof));
    }
    
    /// <summary>
    /// Rounds a length up to a multiple of 8 by clearing the low three bits and adding 8 when any
    /// of them was set: 13 gives 16, while 16 and 0 stay as they are.
    /// </summary>
    internal static uint RoundUpToBlock(uint uInLen)
    {
        uint result = uInLen;
        if (0U != (7U & uInLen)) 
            result = (0XFFFFFFF8U & uInLen) + 8U;
        return result;
    }
    
    /// <summary>
    /// Frees the array whose address is in the exception object's first field, skipping a zero
    /// address; the field itself is not cleared.
    /// </summary>
    internal static void FreeExceptionData(std.exception* p)
    {
        int i = *((int*)p);
        if (0 != i) 
            DeleteArray(((void*)(i)));
    }
    
    /// <summary>
    /// Same release as FreeExceptionData.
    /// </summary>
    internal static void FreeTypeidExceptionData(std.exception* p)
    {
        int i = *((int*)p);
        if (0 != i) 
            DeleteArray(((void*)(i)));
    }
    
    /// <summary>
    /// Raises a structured exception with the given code and flags and no arguments (count 0, null
    /// argument array).
    /// </summary>
    internal static void RaiseSehException(uint dwExceptionCode, uint dwExceptionFlags)
    {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0U, (uint*)0);
    }
    
    /// <summary>
    /// Stores the HRESULT in the first field and returns the same pointer, so a call can stand
    /// where a constructed object is expected.
    /// </summary>
    internal static ATL.CAtlException* InitAtlException(ATL.CAtlException* p, int hr)
    {
        *((int*)p) = hr;
        return p;
    }
    
    internal static void InitCriticalSectionObject(ATL.CComCriticalSection* p)
    {
    }
    
    /// <summary>
    /// Returns 0 on success; on failure it converts the Win32 error from GetLastError into an
    /// HRESULT.
    /// </summary>
    internal static int InitCriticalSection(ATL.CComCriticalSection* p)
    {
        int result = 0;
        if (0 == InitCriticalSectionEx(((_RTL_CRITICAL_SECTION*)p), 0U, 0U))
        {
            uint hr = GetLastError();
            // A value that reads as zero or negative as an int passes through unchanged; any other
            // keeps its low 16 bits ORed with 0x80070000, so error 8 becomes 0x80070008.
            result = (int)((0 >= ((int)hr))?hr: ((0XFFFFU & hr) | 2147942400U));
        }
        return result;
    }
    
    /// <summary>
    /// Reports the array's element type, replacing type 13 with 9 in one case; a failed
    /// SafeArrayGetVartype is returned before any override.
    /// </summary>
    internal static int GetSafeArrayVartype(tagSAFEARRAY* psaArray, ushort* pvtType)
    {
        int hr = SafeArrayGetVartype(psaArray, pvtType);
        if (0 > hr) 
            return hr;
        // The override needs a non-null output pointer, type 13, a non-null array, and both flag
        // bits 64 and 1024 set in the 16-bit word at offset 2 of the array header.
        if (((0 != ((int)pvtType)) && (13 == (*((short*)pvtType)))) && (0 != ((int)psaArray))) {
            ushort d = *((ushort*)(((int)psaArray) + 2));
            if ((0 != (64 & ((int)d))) && (0 != (1024 & ((int)d))))
                *((short*)pvtType) = 9;
        }
        return hr;
    }
    
    /// <summary>
    /// Frees the string held in the first field; the field keeps its old pointer.
    /// </summary>
    internal static void FreeBstr(ATL.CComBSTR* p)
    {
        SysFreeString(*((char**)p));
    }
    
    /// <summary>
    /// Registers DestroyGlobalModule with _atexit_m so it runs when the managed module exits.
    /// </summary>
    internal static void RegisterExitHandler()
    {
        _atexit_m(&DestroyGlobalModule);
    }
    
    /// <summary>
    /// A null native pointer gives null; otherwise a new managed string is built from the
    /// characters up to the terminating zero.
    /// </summary>
    internal static string ToManagedString(char** _from_object)
    {
        int s = (int)(*_from_object);
        if (0U == s)
            return null;
        return new string(((char*)(s)));
    }
    
    /// <summary>
    /// GetRequest and GetRequestConst both return the target of the GCHandle stored in the holder.
    /// </summary>
    internal static TelemetryManagement.Request GetRequest(msclr.auto_gcroot<TelemetryManagement.Request, TelemetryManagement.Request>* p)
    {
        return GetRequestHandleTarget(((b.auto_gcroot_holder<TelemetryManagement.Request>*)p));
    }
    
    internal static TelemetryManagement.Request GetRequestConst(msclr.auto_gcroot<TelemetryManagement.Request, TelemetryManagement.Request>* p)
    {
        return GetRequestHandleTarget(((b.auto_gcroot_holder<TelemetryManagement.Request>*)p));
    }
    
    /// <summary>
    /// Stores a new GCHandle for the request in the holder's first field and returns the holder.
    /// </summary>
    internal static msclr.auto_gcroot<TelemetryManagement.Request, TelemetryManagement.Request>* AttachRequest(msclr.auto_gcroot<TelemetryManagement.Request, TelemetryManagement.Request>* p, TelemetryManagement.Request _ptr)
    {
        AllocRequestHandle(((b.auto_gcroot_holder<TelemetryManagement.Request>*)p), _ptr);
        return p;
    }
    
    /// <summary>
    /// Releases the character array whose address is in the holder's first field.
    /// </summary>
    internal static void FreeCharBuffer(msclr.interop.details.auto_delete_var<char>* p)
    {
        DeleteArray(((void*)(*((int*)p))));
    }
    
    /// <summary>
    /// Drops one COM server process reference; the count returned by CoReleaseServerProcess
    /// reaching 0 starts shutdown, and the count is returned as the result.
    /// </summary>
    internal static int UnlockServer(ATL.CAtlExeModule* p)
    {
        int hr = (int)CoReleaseServerProcess();
        if (0 == hr)
        {
            // With the byte at offset 60 set, shutdown goes through the monitor: offset 61 is set
            // to 1 and the event at offset 48 is signalled for MonitorShutdown. Otherwise message
            // 18 goes straight to the thread whose id is at offset 44.
            if (0 != (*((byte*)(((int)p) + 60))))
            {
                *((sbyte*)(((int)p) + 61)) = 1;
                SetEvent(((void*)(*((int*)(((int)p) + 48)))));
            }
            else
            {
                PostThreadMessageW(((uint)(*((int*)(((int)p) + 44)))), 18U, 0U, 0);
            }
        }
        return hr;
    }
    
    /// <summary>
    /// Adds a COM server process reference and returns the new count as an int; UnlockServer undoes
    /// each call.
    /// </summary>
    internal static int LockServer(ATL.CAtlExeModule* p)
    {
        return (int)CoAddRefServerProcess();
    }
    
    /// <summary>
    /// Delegates to DestroySafeArray and discards its HRESULT.
    /// </summary>
    internal static void DestroySafeArrayHolder(ATL.CComSafeArrayBase* p)
    {
        DestroySafeArray(p);
    }
    
    /// <summary>
    /// The converted text is heap memory only when its pointer differs from the inline buffer
    /// starting at offset 4; the inline buffer is never passed to free.
    /// </summary>
    internal static void FreeConvertedString(ATL.CW2WEX* p)
    {
        char* s = *((char**)p);
        if (((char*)(((int)p) + 4)) != s)
            free(s);
    }
    
    /// <summary>
    /// Reads the GCHandle value from the first field and casts its target to Request; the holder
    /// must contain a handle from AllocRequestHandle.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static TelemetryManagement.Request GetRequestHandleTarget(b.auto_gcroot_holder<TelemetryManagement.Request>* p)
    {
        return (TelemetryManagement.Request)System.Runtime.InteropServices.GCHandle.FromIntPtr(((System.IntPtr)(*((int*)p)))).Target;
    }
    
    /// <summary>
    /// Frees the GCHandle and zeroes the field, so the holder no longer refers to any handle.
    /// </summary>
    [System.Security.SecurityCritical()]
    [DebuggerStepThrough()]
    internal static void FreeRequestHandle(b.auto_gcroot_holder<TelemetryManagement.Request>* p)
    {
        System.Runtime.InteropServices.GCHandle.FromIntPtr(((System.IntPtr)(*((int*)p)))).Free();
        *((int*)p) = 0;
    }
    
    /// <summary>
    /// Allocates a normal, non-pinned GCHandle for t, even when t is null, and stores its value in
    /// the first field as a 32-bit int.
    /// </summary>
    internal static b.auto_gcroot_holder<TelemetryManagement.Request>* AllocRequestHandle(b.auto_gcroot_holder<TelemetryManagement.Request>* p, TelemetryManagement.Request t)
    {
        *((int*)p) = (int)((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(t))).ToPointer();
        return p;
    }
    
    /// <summary>
    /// True when the stored handle's target is non-null; the handle itself must already exist.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasRequest(msclr.auto_gcroot<TelemetryManagement.Request, TelemetryManagement.Request>* p)
    {
        return (null != GetRequestHandleTarget(((b.auto_gcroot_holder<TelemetryManagement.Request>*)p)));
    }
    
    /// <summary>
    /// A null array pointer returns 0. Otherwise the array is unlocked and then destroyed, stopping
    /// at the first negative HRESULT, and the field is zeroed only when both calls succeed, so a
    /// failure leaves the pointer in place.
    /// </summary>
    internal static int DestroySafeArray(ATL.CComSafeArrayBase* p)
    {
        int hr = 0;
        uint bSA = (uint)(*((int*)p));
        if (0U != bSA)
        {
            hr = SafeArrayUnlock((tagSAFEARRAY*)bSA);
            if (0 <= hr)
            {
                hr = SafeArrayDestroy(*((tagSAFEARRAY**)p));
                if (0 <= hr)
                    *((int*)p) = 0;
            }
        }
        return hr;
    }
    
    /// <summary>
    /// Copies a wide string into the holder. A null source stores a null pointer. Otherwise the
    /// text and its terminator go into the inline buffer at offset 4, or into a heap buffer when
    /// longer than 128 characters.
    /// </summary>
    internal static void ConvertString(ATL.CW2WEX* p, char* psz)
    {
        if (0 == ((int)psz)) {
            *((char**)p) = ((char*)0);
        } else {
            char* pszTemp;
            for (pszTemp = psz; 0 != ((short)(*pszTemp)); pszTemp = ((char*)(((int)pszTemp) + 2))) {
            ;}
            // Length in characters including the terminator: for "abc" the scan stops 6 bytes in,
            // 6 >> 1 is 3, so nLen is 4 and 8 bytes are copied.
            int nLen = ((int)(((int)pszTemp) - ((int)psz)) >> 1) + 1;
            *((char**)p) = ((char*)(((int)p) + 4));
            AllocConversionBuffer(((char**)p), nLen, ((char*)(((int)p) + 4)), 128);
            void* pBuff;
            pBuff = *((void**)p);
            // Destination and source sizes are the same byte count, so the size check in
            // CopyMemorySafe passes whenever both pointers are non-null.
            int r = CopyMemorySafe(pBuff, ((uint)(nLen * 2)), psz, ((uint)(nLen * 2)));
            switch (r) {
                // Results 0 and 80 count as success. 12 maps to E_OUTOFMEMORY, 22 and 34 to
                // E_INVALIDARG, and anything else to E_FAIL, each raised through ThrowHResult.
                case 0:
                case 80:
                    return;
                case 12 : {
                    ThrowHResult(-2147024882);
                    break;
                }
                case 22:
                case 34 : {
                    ThrowHResult(-2147024809);
                    break;
                }
                default : {
                    ThrowHResult(-2147467259);
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Makes *ppBuff large enough for nLength wide characters, choosing between the caller's fixed
    /// buffer and the heap. A null ppBuff, a negative nLength or a null fixed buffer each raise
    /// E_INVALIDARG through ThrowHResult before anything changes.
    /// </summary>
    internal static void AllocConversionBuffer(char** ppBuff, int nLength, char* pszFixedBuffer, int nFixedBufferLength)
    {
        if (0 == ((int)ppBuff)) {
            ThrowHResult(-2147024809);
        }
        if (0 > nLength) {
            ThrowHResult(-2147024809);
        }
        if (0 == ((int)pszFixedBuffer)) {
            ThrowHResult(-2147024809);
        }
        char* pAllocatedBuffer = *((char**)ppBuff);
        // A heap buffer already in use is resized with _recalloc when the fixed buffer is too
        // small, or freed in favour of the fixed buffer when that is big enough. Starting from the
        // fixed buffer, a zeroed heap block is taken only when nLength exceeds nFixedBufferLength:
        // 200 against 128 gives calloc(200, 2), 400 bytes.
        if (((int)pAllocatedBuffer) != ((int)pszFixedBuffer)) {
            if (nLength > nFixedBufferLength) {
                char* pTempBuffer = ((char*)(_recalloc(pAllocatedBuffer, ((uint)nLength), 2)));
                if (0 == ((int)pTempBuffer)) {
                    ThrowHResult(-2147024882);
                }
                *((char**)ppBuff) = pTempBuffer;
            }
            else {
                free(pAllocatedBuffer);
                *((char**)ppBuff) = pszFixedBuffer;
            }
        }
        else if (nLength > nFixedBufferLength) {
            *((char**)ppBuff) = ((char*)(calloc(((uint)nLength), 2)));
        }
        else {
            *((char**)ppBuff) = pszFixedBuffer;
        }
        // A failed calloc leaves a null pointer and is caught here as out of memory; a failed
        // _recalloc has already thrown above, leaving the old heap block in *ppBuff.
        if (0 == (*((int*)ppBuff))) {
            ThrowHResult(-2147024882);
        }
    }
    
    internal static int RunServer(ATL.CAtlExeModule* p, int nShowCmd)
    {
        // Zero runs the loop, then PostMessageLoop; another non-negative result skips the loop, and
        // a negative one is returned without calling it.
        int hr = PreMessageLoop(((TelemetryModule*)p), nShowCmd);
        if (0 == hr)
            RunMessageLoop(p);
        else if (0 > hr)
            return hr;
        hr = PostMessageLoop(((TelemetryModule*)p));
        return hr;
    }
    
    /// <summary>
    /// Compares two GUIDs as four 32-bit words: each pair is XORed, the results are ORed, and a
    /// zero total means every word matched, giving 1; otherwise 0.
    /// </summary>
    internal static int InlineIsEqualGUID(_GUID* rguid1, _GUID* rguid2)
    {
        bool equal = (0 == (((((*((int*)rguid1)) ^ (*((int*)rguid2))) | (((*((int*)(((int)rguid1) + 4))) ^ (*((int*)(((int)rguid2) + 4))))) | (((*((int*)(((int)rguid1) + 8))) ^ (*((int*)(((int)rguid2) + 8))))) | ((*((int*)(((int)rguid1) + 12))) ^ (*((int*)(((int)rguid2) + 12))))))));
        return (equal?1:0);
    }
    
    /// <summary>
    /// Tests one GUID against a fixed value with the same XOR and OR pattern: the first two words
    /// must be zero, and the last two must equal 192 and 1174405120. Returns 1 on a match.
    /// </summary>
    internal static int IsEqualIUnknown(_GUID* rguid1)
    {
        bool equal = (0 == (((((*((int*)rguid1)) | (*((int*)(((int)rguid1) + 4)))) | ((*((int*)(((int)rguid1) + 8))) ^ 192)) | ((*((int*)(((int)rguid1) + 12))) ^ 1174405120))));
        return (equal?1:0);
    }
    
    internal static void InitObjectRootBase(ATL.CComObjectRootBase* p)
    {
    }
    
    internal static ATL._ATL_CATMAP_ENTRY* GetCategoryMap()
    {
        return ((ATL._ATL_CATMAP_ENTRY*)(0));
    }
    
    internal static int GetDefaultResult(int A_0)
    {
        return 0;
    }
    
    /// <summary>
    /// A null pv creates a plain instance; a non-null pv is handed to CreateAggregatedInstance
    /// together with the interface id and output slot.
    /// </summary>
    internal static int QueryInterfaceHelper(void* pv, _GUID* riid, void** ppv)
    {
        if (0 == ((int)pv)) {
            return CreateObjectInstance(null, riid, ppv);
        }
        return CreateAggregatedInstance(pv, riid, ppv);
    }
    
    internal static char* GetNullString()
    {
        return ((char*)(0));
    }
    
    /// <summary>
    /// The lock object's address is in the first field, and a zero address means nothing was
    /// entered; the critical section starts 4 bytes into that object.
    /// </summary>
    internal static void LeaveThreadPoolLock(ATL.AtlAutoThreadPoolCriticalSection* p)
    {
        uint s = (uint)(*((int*)p));
        if (0U != s)
            LeaveCriticalSection(((_RTL_CRITICAL_SECTION*)(s + 4)));
    }
    
    /// <summary>
    /// The critical section lives at offset 20 of the model object; on success the byte 24 bytes
    /// past it is set to 1 to record initialisation. Any non-negative HRESULT is reported as 0.
    /// </summary>
    internal static int InitGlobalsLock(ATL.CComGlobalsThreadModel* p)
    {
        ATL.CComSafeDeleteCriticalSection* cs = ((ATL.CComSafeDeleteCriticalSection*)(((int)p) + 20));
        int hr = InitCriticalSection(((ATL.CComCriticalSection*)cs));
        if (0 <= hr)
            *((sbyte*)(((int)cs) + 24)) = 1;
        return ((0 > hr) ? hr : 0);
    }
    
    internal static void InitThreadModel(ATL.CComMultiThreadModelNoCS* p)
    {
    }
    
    /// <summary>
    /// The checks run in this order. A zero source size returns 0 before either pointer is
    /// examined. A null destination or a null source sets errno to 22, calls the invalid-parameter
    /// handler and returns 22. A destination smaller than the source does the same with 34. memmove
    /// runs only after all checks pass.
    /// </summary>
    internal static int CopyMemorySafe(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
    {
        {
            if (0U == _SourceSize)
            {
                return 0;
            }
            if (0 == ((int)_Destination))
            {
                {
                    *(_errno()) = 22;
                    _invalid_parameter_noinfo();
                }
                return 22;
            }
            
            if (0 == ((int)_Source))
            {
                {
                    *(_errno()) = 22;
                    _invalid_parameter_noinfo();
                }
                return 22;
            }
            
            if (_DestinationSize < _SourceSize)
            {
                {
                    *(_errno()) = 34;
                    _invalid_parameter_noinfo();
                }
                return 34;
            }
            memmove(_Destination, _Source, _SourceSize);
        }
        return 0;
    }
    
    /// <summary>
    /// Closes a non-zero handle and zeroes the field, so a second call finds 0 and does nothing.
    /// </summary>
    internal static void CloseAtlHandle(ATL.CHandle* p)
    {
        uint h = ((uint)(*((int*)p)));
        if (0U != h)
        {
            CloseHandle(((void*)(h)));
            *((int*)p) = 0;
        }
    }
    
    /// <summary>
    /// The module's lock count is the int at offset 8.
    /// </summary>
    internal static int GetModuleLockCount(ATL.CAtlModule* p)
    {
        return *((int*)(((int)p) + 8));
    }
    
    internal static void InitModule70(ATL._ATL_MODULE70* p)
    {
    }
    
    /// <summary>
    /// The Win32 heap handle is at offset 4 of the CWin32Heap object; HeapAllocate, HeapRelease and
    /// HeapGetSize all pass it with flags 0.
    /// </summary>
    internal static void* HeapAllocate(ATL.CWin32Heap* p, uint nBytes)
    {
        return HeapAlloc(((void*)(*((int*)(((int)p) + 4)))), 0U, nBytes);
    }
    
    /// <summary>
    /// A null block is skipped, so releasing null is allowed.
    /// </summary>
    internal static void HeapRelease(ATL.CWin32Heap* s, void* p)
    {
        if (null != p)
            HeapFree(((void*)(*((int*)(((int)s) + 4)))), 0U, p);
    }
    
    internal static uint HeapGetSize(ATL.CWin32Heap* s, void* p)
    {
        return HeapSize(((void*)(*((int*)(((int)s) + 4)))), 0U, p);
    }
    
    /// <summary>
    /// Sets up the shared empty string data: the int at offset 12 becomes 2 and the other ints and
    /// both 16-bit slots become 0. GetStringBuffer and PrepareStringWrite treat a value above 1 at
    /// offset 12 as shared and fork instead of writing in place, so this data is never grown
    /// directly.
    /// </summary>
    internal static ATL.CNilStringData* InitNilStringData(ATL.CNilStringData* p)
    {
        *((int*)p) = 0;
        *((int*)(((int)p) + 12)) = 2;
        *((int*)(((int)p) + 4)) = 0;
        *((int*)(((int)p) + 8)) = 0;
        *((short*)(((int)p) + 16)) = 0;
        *((short*)(((int)p) + 18)) = 0;
        return p;
    }
    
    /// <summary>
    /// Asks the CRT formatter for the output with a null buffer and a size of 0, ORing 6 into the
    /// thread's printf option bits. Any negative result becomes -1; otherwise the formatter's count
    /// is returned.
    /// </summary>
    internal static int GetFormattedLength(char* pszFormat, sbyte* args)
    {
        int retval = __stdio_common_vswprintf((6 | (*__local_stdio_printf_options())), null, 0U, pszFormat, null, args);
        return ((0 > retval)?-1:retval);
    }
    
    internal static ATL.IAtlStringMgr* GetStringManager(ATL.CAtlStringMgr* p)
    {
        return ((ATL.IAtlStringMgr*)p);
    }
    
    internal static void InitStatics()
    {
    }
    
    internal static void DestroyStringManager(ATL.CAtlStringMgr* p)
    {
    }
    
    /// <summary>
    /// Writes the module file name of the running executable into the object's first 520 bytes (260
    /// wide characters), which is where the three fields at 520, 524 and 528 begin. They are zeroed
    /// first so ReadVersionInfo and DestroyVersionInfo start from empty values.
    /// </summary>
    internal static CVersionInfo* CreateVersionInfo(CVersionInfo* p)
    {
        *((int*)(((int)p) + 520)) = 0;
        *((int*)(((int)p) + 524)) = 0;
        *((int*)(((int)p) + 528)) = 0;
        GetModuleFileNameW(((HINSTANCE__*)0), ((char*)p), 260U);
        ReadVersionInfo(p);
        return p;
    }
    
    /// <summary>
    /// The block at 520 is freed with DeleteArray. The block at 524 is deleted only when the
    /// ownership flag at 528 is set, and then the pointer and the flag are cleared, so a second
    /// call frees nothing.
    /// </summary>
    internal static void DestroyVersionInfo(CVersionInfo* p)
    {
        uint m = (uint)(*((int*)(((int)p) + 520)));
        if (0U != m)
        {
            DeleteArray(((void*)(m)));
            *((int*)(((int)p) + 520)) = 0;
        }
        if (0 != (*((int*)(((int)p) + 528))))
        {
            delete((void*)(*((int*)(((int)p) + 524))), 0U);
            *((int*)(((int)p) + 524)) = 0;
            *((int*)(((int)p) + 528)) = 0;
        }
    }
    
    /// <summary>
    /// Allocates a 52-byte fixed file info block owned by this object (flag at 528 = 1) and stores
    /// the version as two packed words: major &lt;&lt; 16 | minor at offset 16, update &lt;&lt; 16
    /// | build at offset 20. Each part is truncated to 16 bits, so (2, 5, 1, 300) stores 0x00020005
    /// and 0x0001012C. If the allocation returns null, GetVersionPart returns 0 for every part.
    /// </summary>
    internal static void SetVersion(CVersionInfo* p, uint dwMajor, uint dwMinor, uint dwUpdate, uint dwBuild)
    {
        *((int*)(((int)p) + 520)) = 0;
        void* pInfo = @new(52U);
        *((int*)(((int)p) + 524)) = ((int)pInfo);
        *((int*)(((int)p) + 528)) = 1;
        if (null != pInfo)
        {
            tagVS_FIXEDFILEINFO* pFFInfo = ((tagVS_FIXEDFILEINFO*)(pInfo));
            *((int*)(((int)pFFInfo) + 16)) = (((ushort)dwMajor) << 16) | ((ushort)dwMinor);
            *((int*)(((int)pFFInfo) + 20)) = (((ushort)dwUpdate) << 16) | ((ushort)dwBuild);
        }
    }
    
    /// <summary>
    /// Picks one 16-bit part of the packed version. Major-high reads offset 18 and major-low the
    /// low half of the word at 16; the second pair works the same way with 22 and 20. With
    /// 0x00020005 at offset 16, (1, 1) gives 2 and (1, 0) gives 5. A missing block gives 0.
    /// </summary>
    internal static int GetVersionPart(CVersionInfo* p, int bGetMajor, int bGetHi)
    {
        tagVS_FIXEDFILEINFO* pFFInfo = ((tagVS_FIXEDFILEINFO*)(*((int*)(((int)p) + 524))));
        if (0U == ((int)pFFInfo))
        {
            return 0;
        }
        if (0 != bGetMajor)
        {
            if (0 != bGetHi)
            {
                return *((ushort*)(((int)pFFInfo) + 18));
            }
            else
            {
                return ((ushort)(*((int*)(((int)pFFInfo) + 16))));
            }
        }
        else
        {
            if (0 != bGetHi)
            {
                return *((ushort*)(((int)pFFInfo) + 22));
            }
            else
            {
                return ((ushort)(*((int*)(((int)pFFInfo) + 20))));
            }
        }
    }
    
    /// <summary>
    /// Compares the four parts in the order SetVersion packs them (major, minor, update, build) and
    /// returns 1 or -1 at the first difference, reading each part again for each test.
    /// </summary>
    internal static int CompareVersion(CVersionInfo* p, CVersionInfo* info)
    {
        if (GetVersionPart(p, 1, 1) > GetVersionPart(info, 1, 1))
        {
            return 1;
        }
        if (GetVersionPart(p, 1, 1) < GetVersionPart(info, 1, 1))
        {
            return -1;
        }
        if (GetVersionPart(p, 1, 0) > GetVersionPart(info, 1, 0))
        {
            return 1;
        }
        if (GetVersionPart(p, 1, 0) < GetVersionPart(info, 1, 0))
        {
            return -1;
        }
        if (GetVersionPart(p, 0, 1) > GetVersionPart(info, 0, 1))
        {
            return 1;
        }
        if (GetVersionPart(p, 0, 1) < GetVersionPart(info, 0, 1))
        {
            return -1;
        }
        if (GetVersionPart(p, 0, 0) > GetVersionPart(info, 0, 0))
        {
            return 1;
        }
        // Reaching here means the first three parts matched and the last is not greater: equal
        // gives -1, whose complement is 0, and smaller gives 0, whose complement is -1.
        int result = ((GetVersionPart(p, 0, 0) >= GetVersionPart(info, 0, 0))?-1: 0);
        return ~result;
    }
    
    /// <summary>
    /// Frees the thunk data pointed to 12 bytes into the thunk at offset 8 of the window object,
    /// skipping a zero pointer. DestroyWindowImplRoot, DestroyWindowImplBase and
    /// DestroyWndProcThunk free the same field from their own starting object.
    /// </summary>
    internal static void DestroyModuleWindow(TelemetryModuleWindow* p)
    {
        ATL.CWndProcThunk* thunk = ((ATL.CWndProcThunk*)(((int)p) + 8));
        uint pThunk = (uint)(*((int*)(((int)thunk) + 12)));
        if (0U != pThunk)
            AtlThunk_FreeData((AtlThunkData_t*)pThunk);
    }
    
    internal static void DestroyWindowImplRoot(ATL.CWindowImplRoot* p)
    {
        ATL.CWndProcThunk* thunk = ((ATL.CWndProcThunk*)(((int)p) + 8));
        uint pThunk = (uint)(*((int*)(((int)thunk) + 12)));
        if (0U != pThunk)
            AtlThunk_FreeData((AtlThunkData_t*)pThunk);
    }
    
    /// <summary>
    /// Ignores the command line, sets the return code to 0 and always returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ParseCommandLine(TelemetryModule* p, char* lpCmdLine, int* pnRetCode)
    {
        *pnRetCode = 0;
        return true;
    }
    
    /// <summary>
    /// Releases the module's string data, reading the module as a CSimpleStringT.
    /// </summary>
    internal static void DestroyAutoThreadModule(ATL.CComAutoThreadModule* p)
    {
        ReleaseStringData(((ATL.CSimpleStringT*)p));
    }
    
    /// <summary>
    /// Retargets the existing GCHandle instead of allocating a new one. Passing the object already
    /// held does nothing, not even Dispose. Otherwise a non-null old target that implements
    /// IDisposable is disposed first, and then the handle points at the new object, which may be
    /// null.
    /// </summary>
    internal static void ResetManager(msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* p, TelemetryManagement.TelemetryManager _new_ptr)
    {
        if ((object)GetManagerHandleTarget(((b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>*)p)) != (object)_new_ptr)
        {
            if (HasManager(p))
            {
                System.IDisposable idispose = ((object)GetManagerHandleTarget(((b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>*)p)) as System.IDisposable);
                if (null != (object)idispose) {
                    idispose.Dispose();
                }
            }
            SetManagerHandleTarget(((b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>*)p), _new_ptr);
        }
    }
    
    /// <summary>
    /// GetManager and GetManagerConst both return the target of the stored GCHandle.
    /// </summary>
    internal static TelemetryManagement.TelemetryManager GetManager(msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* p)
    {
        return GetManagerHandleTarget(((b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>*)p));
    }
    
    internal static TelemetryManagement.TelemetryManager GetManagerConst(msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* p)
    {
        return GetManagerHandleTarget(((b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>*)p));
    }
    
    /// <summary>
    /// AssignManager goes through AssignManagerRoot to ResetManager, so assigning disposes the
    /// manager it replaces.
    /// </summary>
    internal static msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* AssignManager(msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* p, TelemetryManagement.TelemetryManager _right)
    {
        return AssignManagerRoot(p, _right);
    }
    
    /// <summary>
    /// Stores a fresh GCHandle for the manager in the holder's first field and returns the holder.
    /// </summary>
    internal static msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* AttachManager(msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* p, TelemetryManagement.TelemetryManager _ptr)
    {
        AllocManagerHandle(((b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>*)p), _ptr);
        return p;
    }
    
    internal static void DestroyWindowImplBase(ATL.CWindowImplBaseT* p)
    {
        ATL.CWndProcThunk* thunk = ((ATL.CWndProcThunk*)(((int)p) + 8));
        uint pThunk = (uint)(*((int*)(((int)thunk) + 12)));
        if (0U != pThunk)
            AtlThunk_FreeData((AtlThunkData_t*)pThunk);
    }
    
    /// <summary>
    /// Appends one element to an array whose data pointer, size and capacity are at offsets 0, 4
    /// and 8, growing the storage when size equals capacity. Returns 1 on success and 0 when growth
    /// fails.
    /// </summary>
    internal static int AddArrayElement(ATL.CSimpleArray<ushort>* p, ushort* t)
    {
        int* pAllocSize = ((int*)(((int)p) + 8));
        int* pSize = ((int*)(((int)p) + 4));
        int nSize = *pSize;
        int nAllocSize = *pAllocSize;
        if (nSize == nAllocSize)
        {
            uint aT = (uint)(*((int*)p));
            // t must not point into the current storage, because _recalloc may move the block and
            // leave t pointing at freed memory; an address inside [aT, aT + 2 × capacity) raises
            // E_FAIL.
            if (!(((uint)t) < aT) && !(((uint)t) >= ((uint)((nAllocSize * 2) + ((int)aT)))))
                ThrowHResult(-2147467259);
            int nNewAllocSize;
            // Capacity goes 0, 1, 2, 4, 8 and so on; a doubled value that is negative or above
            // 0x3FFFFFFF returns 0 without changing the array.
            if (0 == nAllocSize)
            {
                nNewAllocSize = 1;
            }
            else
            {
                nNewAllocSize = nSize << 1;
                if ((0 > nNewAllocSize) || (((uint)nNewAllocSize) > 1073741823U))
                    return 0;
            }
            // A failed _recalloc leaves the old block, so returning 0 here leaves the array
            // intact.
            ushort* aNew = ((ushort*)(_recalloc(((void*)aT), ((uint)nNewAllocSize), 2U)));
            if (null == aNew)
                return 0;
            *pAllocSize = nNewAllocSize;
            *((int*)p) = ((int)aNew);
        }
        int index = *pSize;
        ushort* slot = ((ushort*)((index * 2) + (*((int*)p))));
        bool constructed = false;
        // DestroyArrayElement runs only if the copy does not finish, and the size grows only after
        // the copy.
        try {
            if (null != slot)
                *slot = *t;
            constructed = true;
        }
        finally {
            if (!constructed) {
                DestroyArrayElement(((void*)slot), ((ushort*)((*((int*)p)) + (index * 2))));
            }
        }
        *pSize = *pSize + 1;
        return 1;
    }
    
    internal static void DestroyWndProcThunk(ATL.CWndProcThunk* p)
    {
        uint pThunk = (uint)(*((int*)(((int)p) + 12)));
        if (0U != pThunk)
            AtlThunk_FreeData((AtlThunkData_t*)pThunk);
    }
    
    [System.Security.SecuritySafeCritical()]
    internal static TelemetryManagement.TelemetryManager GetManagerHandleTarget(b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>* p)
    {
        return (TelemetryManagement.TelemetryManager)System.Runtime.InteropServices.GCHandle.FromIntPtr(((System.IntPtr)(*((int*)p)))).Target;
    }
    
    [System.Security.SecurityCritical()]
    [DebuggerStepThrough()]
    internal static b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>* SetManagerHandleTarget(b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>* p, TelemetryManagement.TelemetryManager t)
    {
        System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(((System.IntPtr)(*((int*)p))));
        handle.Target = t;
        return p;
    }
    
    [System.Security.SecurityCritical()]
    [DebuggerStepThrough()]
    internal static void FreeManagerHandle(b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>* p)
    {
        System.Runtime.InteropServices.GCHandle.FromIntPtr(((System.IntPtr)(*((int*)p)))).Free();
        *((int*)p) = 0;
    }
    
    internal static b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>* AllocManagerHandle(b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>* p, TelemetryManagement.TelemetryManager t)
    {
        *((int*)p) = (int)((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(t))).ToPointer();
        return p;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasManager(msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* p)
    {
        return (null != GetManagerHandleTarget(((b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>*)p)));
    }
    
    internal static msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* AssignManagerRoot(msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* p, TelemetryManagement.TelemetryManager _right)
    {
        ResetManager(p, _right);
        return p;
    }
    
    /// <summary>
    /// Returns a writable buffer for at least nLength characters; a negative length raises
    /// E_INVALIDARG. The string header starts 16 bytes before the character pointer.
    /// </summary>
    internal static char* GetStringBuffer(ATL.CSimpleStringT* p, int nLength)
    {
        if (0 > nLength)
        {
            ThrowHResult(-2147024809);
        }
        ATL.CStringData* pData = ((ATL.CStringData*)((*((int*)p)) - 16));
        // Both conditions are folded into one sign test: 1 - refcount is negative when the data is
        // shared, max length - nLength is negative when it is too short, and the OR keeps either
        // sign bit. With refcount 1, max 10 and nLength 20 the value is -10, so PrepareStringWrite
        // runs.
        if (0 > ((1 - (*((int*)(((int)pData) + 12)))) | ((*((int*)(((int)pData) + 8))) - nLength)))
            PrepareStringWrite(p, nLength);
        return (*((char**)p));
    }
    
    /// <summary>
    /// Thread entry for the shutdown monitor: it blocks in MonitorShutdown and then returns 0.
    /// </summary>
    internal static uint ShutdownMonitorProc(void* pv)
    {
        MonitorShutdown(((ATL.CAtlExeModule*)pv));
        return 0U;
    }
    
    /// <summary>
    /// The requested length is raised to the current length so existing text is never cut off.
    /// </summary>
    internal static void PrepareStringWrite(ATL.CSimpleStringT* p, int nLength)
    {
        ATL.CStringData* pData = ((ATL.CStringData*)((*((int*)p)) - 16));
        int nOldLength = *((int*)(((int)pData) + 4));
        nLength = ((nOldLength <= nLength) ? nLength : nOldLength);
        // Shared data is copied out with ForkStringData, not grown in place.
        if (1 < (*((int*)(((int)pData) + 12)))) {
            ForkStringData(p, nLength);
            return;
        }
        int nOldMaxLen = *((int*)(((int)pData) + 8));
        if (nOldMaxLen >= nLength) {
            return;
        }
        // The new capacity is 1.5 times the old, or the old plus 1048576 once it exceeds
        // 1073741824, and never less than requested: capacity 100 with 120 requested gives 150,
        // and with 200 requested gives 200.
        int nNewMaxLen = nOldMaxLen;
        if (nNewMaxLen > 1073741824) {
            nNewMaxLen = (nNewMaxLen + 1048576);
        }
        else {
            nNewMaxLen = (nNewMaxLen / 2) + nNewMaxLen;
        }
        if (nNewMaxLen < nLength) {
            nNewMaxLen = nLength;
        }
        ReallocStringData(p, nNewMaxLen);
    }
    
    /// <summary>
    /// Waits on the event at offset 48 that UnlockServer signals, then closes it and zeroes the
    /// field, and posts message 18 to the thread at offset 44, the same message UnlockServer posts
    /// when no monitor is in use.
    /// </summary>
    internal static void MonitorShutdown(ATL.CAtlExeModule* p)
    {
        WaitForSingleObject(((void*)(*((int*)(((int)p) + 48)))), 4294967295U);
        CloseHandle(((void*)(*((int*)(((int)p) + 48)))));
        *((int*)(((int)p) + 48)) = 0;
        PostThreadMessageW(((uint)(*((int*)(((int)p) + 44)))), 18U, 0U, 0);
    }
    
    internal static void ThrowOutOfMemory()
    {
        ThrowHResult(-2147024882);
    }
    
    /// <summary>
    /// Records the critical section and a locked flag at offset 4, entering the section only when
    /// bInitialLock is true.
    /// </summary>
    internal static ATL.CComCritSecLock<ATL.CComAutoCriticalSection>* InitCritSecLock(ATL.CComCritSecLock<ATL.CComAutoCriticalSection>* p, ATL.CComCriticalSection* cs, [MarshalAs(UnmanagedType.U1)] bool bInitialLock)
    {
        *((int*)p) = ((int)cs);
        *((sbyte*)(((int)p) + 4)) = 0;
        if (bInitialLock)
        {
            EnterCriticalSection(((_RTL_CRITICAL_SECTION*)cs));
            *((sbyte*)(((int)p) + 4)) = 1;
        }
        return p;
    }
    
    /// <summary>
    /// Leaves only when the flag is set and then clears it, so a second release does nothing.
    /// </summary>
    internal static void ReleaseCritSecLock(ATL.CComCritSecLock<ATL.CComAutoCriticalSection>* p)
    {
        if (0 != ((int)(*((byte*)(((int)p) + 4)))))
        {
            LeaveCriticalSection(*((_RTL_CRITICAL_SECTION**)p));
            *((sbyte*)(((int)p) + 4)) = 0;
        }
    }
    
    internal static void DestroyArrayElement(void* pv, ushort* t)
    {
    }
    
    /// <summary>
    /// Only message map 0 is handled, and any other id returns 0 at once. Messages 2, 22 and 275 go
    /// to OnDestroy, OnEndSession and OnTimer, whose result is written to *lResult before 1 is
    /// returned; any other message returns 0 and leaves *lResult untouched.
    /// </summary>
    internal static int ProcessWindowMessage(TelemetryModuleWindow* p, HWND__* hWnd, uint uMsg, uint wParam, int lParam, int* lResult, uint dwMsgMapID)
    {
        if (0U != dwMsgMapID)
            return 0;
        bool matched;
        int msg = ((int)uMsg);
        if (msg == (2)) {
            *lResult = OnDestroy(p, 2U, wParam, lParam, 1);
            matched = true;
            return (matched?1:0);
        }
        if (msg == (22)) {
            *lResult = OnEndSession(p, 22U, wParam, lParam, 1);
            matched = true;
            return (matched?1:0);
        }
        if (msg == (275)) {
            *lResult = OnTimer(p, 275U, wParam, lParam, 1);
            matched = true;
            return (matched?1:0);
        }
        else {
            matched = false;
            return (matched?1:0);
        }
    }
    
    /// <summary>
    /// Calls OnWindowDestroyed and returns 1 whatever the arguments.
    /// </summary>
    internal static int OnDestroy(TelemetryModuleWindow* p, uint message, uint wParam, int lParam, int handled)
    {
        OnWindowDestroyed(p);
        return 1;
    }
    
    internal static void ReleaseCategories(ATL.CSimpleMap<ATL.CComBSTR, ATL.CCategory, ATL.CSimpleMapEqualHelper<ATL.CComBSTR>>* p, HWND__* hWnd)
    {
    }

    /// <summary>
    /// Carries both the load failure and the failure raised while cleaning up after it, so neither
    /// is lost.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }
    
    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }
    
    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }
    
    internal static void RegisterUninitializer(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
    
    /// <summary>
    /// Copies the native layout field by field: a 32-bit value at offset 0, 16-bit values at 4 and
    /// 6, and single bytes at offsets 8 to 15.
    /// </summary>
    [SecuritySafeCritical()]
    internal static Guid ToManagedGuid(_GUID* guid)
    {
        Guid g = new Guid(((uint)(*((int*)guid))), *((ushort*)(((int)guid) + 4)), *((ushort*)(((int)guid) + 6)), *(((byte*)(((int)guid) + 8))), *(((byte*)(((int)guid) + 9))), *(((byte*)(((int)guid) + 10))), *(((byte*)(((int)guid) + 11))), *(((byte*)(((int)guid) + 12))), *(((byte*)(((int)guid) + 13))), *(((byte*)(((int)guid) + 14))), *(((byte*)(((int)guid) + 15))));
        return g;
    }
    
    /// <summary>
    /// True only when __scrt_native_dllmain_reason is greater than 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        return ((__scrt_native_dllmain_reason > 1U)?1:0) != 0;
    }
    
    [SecuritySafeCritical()]
    internal static int KeepAliveCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }
    
    [SecuritySafeCritical()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsNativeInitialization()
    {
        // Native initialization is needed for per-process initialisers that have not run yet, or
        // for native ones that have not run while native startup has not begun.
        return (HasPerProcessInitializers() && !perProcessInitialized) || (HasNativeInitializers() && !nativeInitialized && (__scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized));
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeInitialized()
    {
        return isNativeInitialized;
    }
    
    /// <summary>
    /// These resets return the load-state fields to their start values: moduleEntered and
    /// unloadHandled to 0, the default-domain flag to false, and each progress marker to
    /// m_progress_none.
    /// </summary>
    internal static void ResetModuleEntered()
    {
        moduleEntered = 0;
    }
    
    internal static void ResetUnloadHandled()
    {
        unloadHandled = 0;
    }
    
    internal static void ResetDefaultDomainFlag()
    {
        defaultDomainInitialized = false;
    }
    
    internal static void ResetPerAppDomainProgress()
    {
        initializedPerAppDomain = Progress.m_progress_none;
    }
    
    internal static void ResetPerProcessProgress()
    {
        initializedPerProcess = Progress.m_progress_none;
    }
    
    internal static void ResetVtablesProgress()
    {
        initializedVtables = Progress.m_progress_none;
    }
    
    internal static void ResetNativeProgress()
    {
        initializedNative = Progress.m_progress_none;
    }
    
    /// <summary>
    /// The stage message is set before the work, so a failure in InitializeProcessExitList produces
    /// a ModuleLoadException built from GetErrorMessage that names this stage.
    /// </summary>
    [SecuritySafeCritical()]
    internal static void InitializeDefaultDomain(LanguageSupport* p)
    {
        SetErrorMessage(((b.auto_gcroot_holder<string>*)p), "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeProcessExitList();
    }
    
    /// <summary>
    /// Sets this stage's message in the same way, then hooks DomainUnload into module
    /// uninitialisation.
    /// </summary>
    [SecurityCritical()]
    [DebuggerStepThrough()]
    internal static void RegisterUnloadEvents(LanguageSupport* p)
    {
        SetErrorMessage(((b.auto_gcroot_holder<string>*)p), "The C++ module failed to load during registration for the unload events.\n");
        RegisterUninitializer(DomainUnload);
    }
    
    [SecurityCritical()]
    internal static void CallAppExitCallback()
    {
        _app_exit_callback();
    }
    
    [SecurityCritical()]
    internal static int ExitCallback(void* cookie)
    {
        _exit_callback();
        perProcessInitialized = false;
        // _cexit and the startup state reset need nativeInitializedFromConstructor; the other flags
        // are cleared either way.
        if (nativeInitializedFromConstructor)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            nativeInitializedFromConstructor = false;
        }
        nativeInitialized = false;
        return 0;
    }

    /// <summary>
    /// Interlocked.Exchange lets only the first call that sees moduleEntered set go on; later calls
    /// find unloadHandled already 1 and return.
    /// </summary>
    [SecurityCritical()]
    [PrePrepareMethod()]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void DomainUnload(object sender, EventArgs e)
    {
        if (((0 != moduleEntered) && (0 == System.Threading.Interlocked.Exchange(ref unloadHandled, 1))))
        {
            // The decrement is captured before the app exit callback runs, so only the domain
            // that brings appDomainCount to 0 calls UninitializeLastDomain.
            bool lastDomain = (0 == System.Threading.Interlocked.Decrement(ref appDomainCount));
            CallAppExitCallback();
            if (lastDomain)
            {
                UninitializeLastDomain();
            }
        }
    }
    
    /// <summary>
    /// Undoes the app-domain count taken by InitializeLanguageSupport and runs the app exit
    /// callback, uninitialising the last domain when the count reaches 0. Anything thrown here,
    /// managed or not, becomes a nested load exception that also carries the original failure.
    /// </summary>
    [SecurityCritical()]
    [DebuggerStepThrough()]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void CleanupOnLoadFailure(LanguageSupport* p, Exception innerException)
    {
        try
        {
            bool lastDomain = (0 == System.Threading.Interlocked.Decrement(ref appDomainCount));
            CallAppExitCallback();
            if (lastDomain)
            {
                UninitializeLastDomain();
            }
        }
        catch (Exception nestedException)
        {
            ThrowNestedModuleLoadException(innerException, nestedException);
        }
        catch //catch additional unmanaged exceptions
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }
    
    /// <summary>
    /// Allocates the error-message GCHandle that every later SetErrorMessage and GetErrorMessage on
    /// this object depends on.
    /// </summary>
    [SecurityCritical()]
    internal static LanguageSupport* ConstructLanguageSupport(LanguageSupport* p)
    {
        AllocErrorMessage(((b.auto_gcroot_holder<string>*)p));
        return p;
    }
    
    /// <summary>
    /// Frees the error-message handle and zeroes the field.
    /// </summary>
    [SecurityCritical()]
    internal static void DestroyLanguageSupport(LanguageSupport* p)
    {
        FreeErrorMessage(((b.auto_gcroot_holder<string>*)p));
    }
    
    /// <summary>
    /// Loads the module's runtime support: sets a generic error message, counts this app domain,
    /// then runs the startup steps. Any failure, managed or not, becomes a ModuleLoadException
    /// whose message is the stage text set last.
    /// </summary>
    [SecurityCritical()]
    [DebuggerStepThrough()]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void InitializeLanguageSupport(LanguageSupport* p)
    {
        bool domainCounted = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetErrorMessage(((b.auto_gcroot_holder<string>*)p), "The C++ module failed to load.\n");
            // The increment and domainCounted are set inside the finally of a constrained region,
            // which a thread abort does not interrupt, so the flag matches whether the count was
            // taken.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment(ref appDomainCount);
                domainCounted = true;
            }
            RunStartupSteps(p);
        }
        catch (Exception ex)
        {
            // The count is undone only if it was incremented, so a failure before that point does
            // not drive appDomainCount below its starting value.
            if (domainCounted)
            {
                CleanupOnLoadFailure(p, ex);
            }
            ThrowModuleLoadException(GetErrorMessage(((b.auto_gcroot_holder<string>*)p)), ex);
        }
        catch //catch additional unmanaged exceptions
        {
            if (domainCounted)
            {
                CleanupOnLoadFailure(p, null);
            }
            ThrowModuleLoadException(GetErrorMessage(((b.auto_gcroot_holder<string>*)p)), null);
        }
    }
    
    /// <summary>
    /// Returns the string target of the GCHandle in the first field.
    /// </summary>
    [SecuritySafeCritical()]
    internal static string GetErrorMessage(b.auto_gcroot_holder<string>* p)
    {
        return (string)System.Runtime.InteropServices.GCHandle.FromIntPtr(((System.IntPtr)(*((int*)p)))).Target;
    }
    
    /// <summary>
    /// Changes the target of the existing handle, so AllocErrorMessage must have run first.
    /// </summary>
    [DebuggerStepThrough()]
    [SecurityCritical()]
    internal static b.auto_gcroot_holder<string>* SetErrorMessage(b.auto_gcroot_holder<string>* p, string t)
    {
        System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(((System.IntPtr)(*((int*)p))));
        handle.Target = t;
        return p;
    }
    
    [SecurityCritical()]
    [DebuggerStepThrough()]
    internal static void FreeErrorMessage(b.auto_gcroot_holder<string>* p)
    {
        System.Runtime.InteropServices.GCHandle.FromIntPtr(((System.IntPtr)(*((int*)p)))).Free();
        *((int*)p) = 0;
    }
    
    /// <summary>
    /// Starts the error-message handle with a null target.
    /// </summary>
    [SecuritySafeCritical()]
    [DebuggerStepThrough()]
    internal static b.auto_gcroot_holder<string>* AllocErrorMessage(b.auto_gcroot_holder<string>* p)
    {
        *((int*)p) = (int)((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(null))).ToPointer();
        return p;
    }
    
    /// <summary>
    /// Returns the lock's GCHandle boxed as a ValueType, or null when lockHandle is null.
    /// </summary>
    [SecurityCritical()]
    [DebuggerStepThrough()]
    internal static ValueType GetLockHandle()
    {
        return (null != lockHandle)
            ? (ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(lockHandle))
            : null;
    }
    
    /// <summary>
    /// lockHandle is cleared before AllocLockHandle stores a handle for the new object.
    /// </summary>
    [SecurityCritical()]
    [DebuggerStepThrough()]
    internal static void SetLockObject(object value)
    {
        lockHandle = null;
        AllocLockHandle(value);
    }

    [SecurityCritical()]
    [DebuggerStepThrough()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasLockObject()
    {
        return (null != GetLockObject());
    }
    
    [SecurityCritical()]
    [DebuggerStepThrough()]
    internal static void AddLockRef()
    {
        // The lock object is created on first use, which starts the count at 0. The last
        // ReleaseLockRef then calls FreeLockHandle.
        if (!(HasLockObject()))
        {
            SetLockObject(new object());
            lockCount = 0;
        }
        lockCount = lockCount + 1;
    }
    
    /// <summary>
    /// Each TermLock call lowers the count; the handle is freed only when it reaches exactly 0.
    /// </summary>
    [SecurityCritical()]
    [DebuggerStepThrough()]
    internal static void ReleaseLockRef()
    {
        lockCount = lockCount - 1;
        if (0 == lockCount) {
            FreeLockHandle();
        }
    }
    
    [SecurityCritical()]
    [DebuggerStepThrough()]
    internal static void EnterLock()
    {
        System.Threading.Monitor.Enter(GetLockObject());
    }
    
    [SecurityCritical()]
    [DebuggerStepThrough()]
    internal static void ExitLock()
    {
        System.Threading.Monitor.Exit(GetLockObject());
    }
    
    /// <summary>
    /// Enters the monitor only when a lock object exists and reports whether it did; TryExitLock
    /// mirrors this for leaving.
    /// </summary>
    [SecurityCritical()]
    [DebuggerStepThrough()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        bool fLockTaken = false;
        if (HasLockObject())
        {
            EnterLock();
            fLockTaken = true;
        }
        return fLockTaken;
    }

    [SecurityCritical()]
    [DebuggerStepThrough()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        bool fLockTaken = false;
        if (HasLockObject())
        {
            ExitLock();
            fLockTaken = true;
        }
        return fLockTaken;
    }
    
    /// <summary>
    /// Takes a lock reference, creating the lock object on first use, and reports whether the
    /// object now exists.
    /// </summary>
    [SecurityCritical()]
    [DebuggerStepThrough()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitLock()
    {
        AddLockRef();
        return HasLockObject();
    }
    
    [SecurityCritical()]
    [DebuggerStepThrough()]
    internal static void TermLock()
    {
        ReleaseLockRef();
    }
    
    /// <summary>
    /// Appends func to an exit list whose begin and end pointers are stored encoded and whose
    /// capacity is counted in 4-byte entries. Returns 0 once func is stored, and -1 when func is
    /// null, no lock object exists, or memory cannot be obtained.
    /// </summary>
    [SecurityCritical()]
    internal static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
    {
        delegate*<void> registered = null;
        if (null == func)
            return -1;
        if (TryEnterLock()) {
            try {
                try {
                    delegate*<void>* _onexitbegin = (delegate*<void>*)DecodePointer(((void*)(*__ponexitbegin_e)));
                    delegate*<void>* _onexitend = (delegate*<void>*)DecodePointer(((void*)(*__ponexitend_e)));
                    int usedBytes = (int)(((int)_onexitend) - ((int)_onexitbegin));
                    // Growth happens when the used entries reach capacity: with capacity 32 and
                    // 128 bytes used, 31 < 32 triggers it.
                    if (((uint)((*__pexit_list_size) - 1)) < (((uint)usedBytes) >> 2)) {
                        try {
                            // The byte size grows by min(capacity × 4, 2048) and the capacity by
                            // min(capacity, 512) entries, the same amount: 32 entries become 64
                            // (256 bytes), and lists over 512 entries grow by 512 at a time.
                            uint _size = (uint)((*__pexit_list_size) * 4);
                            uint _grow = _size < 2048U ? _size : 2048U;
                            // ReAllocHGlobal may move the block, so the end pointer is rebuilt
                            // from the saved byte offset.
                            System.IntPtr newBlock = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(new System.IntPtr((void*)_onexitbegin), new System.IntPtr((int)(_size + _grow)));
                            _onexitend = ((delegate*<void>*)(((int)newBlock.ToPointer()) + usedBytes));
                            _onexitbegin = ((delegate*<void>*)newBlock.ToPointer());
                            uint oldCount = (uint)(*__pexit_list_size);
                            uint count = (0x200U < oldCount ? 0x200U : oldCount);
                            *__pexit_list_size = (uint)(oldCount + count);
                        }
                        catch (System.OutOfMemoryException) {
                            // If doubling runs out of memory, the list is retried with room for
                            // just four more entries (16 bytes), as many as the capacity count
                            // grows by.
                            System.IntPtr newBlock = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(new System.IntPtr((void*)_onexitbegin), new System.IntPtr((int)(((*__pexit_list_size) * 4) + 16)));
                            _onexitend = (delegate*<void>*)((((int)_onexitend) - ((int)_onexitbegin)) + ((int)newBlock.ToPointer()));
                            _onexitbegin = (delegate*<void>*)newBlock.ToPointer();
                            *__pexit_list_size = (uint)(*__pexit_list_size + 4);
                        }
                    }
                    *_onexitend = func;
                    // The end moves on by 4 bytes, one 32-bit function pointer, and both pointers
                    // are then stored in encoded form again.
                    _onexitend = ((delegate*<void>*)(((int)_onexitend) + 4));
                    registered = func;
                    *__ponexitbegin_e = (delegate*<void>*)EncodePointer((void*)_onexitbegin);
                    *__ponexitend_e = (delegate*<void>*)EncodePointer((void*)_onexitend);
                }
                catch (System.OutOfMemoryException) {
                }
            }
            finally {
                // The lock is released even when growing the list throws.
                TryExitLock();
            }
            // registered stays null when an OutOfMemoryException was swallowed, including one from
            // the smaller retry, and then the call returns -1.
            if (null != registered) {
                return 0;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Creates the module exit list: 128 bytes for 32 four-byte entries, with begin and end set to
    /// the same encoded pointer so the list starts empty. Returns 1 only when InitLock found a lock
    /// object; otherwise nothing is allocated and the result is 0.
    /// </summary>
    [DebuggerStepThrough()]
    [SecurityCritical()]
    internal static int _initatexit_m()
    {
        int retValue = 0;
        if (InitLock()) {
            System.IntPtr block = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(block.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32U;
            retValue = 1;
        }
        return retValue;
    }
    
    /// <summary>
    /// Same set-up for the per-app-domain list, but 1 is returned even when InitLock fails, and
    /// then the list pointers are not set.
    /// </summary>
    [SecurityCritical()]
    [DebuggerStepThrough()]
    internal static int _initatexit_app_domain()
    {
        if (InitLock()) {
            System.IntPtr block = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(block.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32U;
        }
        return 1;
    }
    
    /// <summary>
    /// Module handle of the module that defines ThisModule; ResolveMethodAddress resolves tokens
    /// against it.
    /// </summary>
    [DebuggerStepThrough()]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(b.ThisModule).Module.ModuleHandle;
    }
    
    /// <summary>
    /// Takes the pointer value as a metadata method token, resolves it in this module and returns
    /// the method's native entry point.
    /// </summary>
    [DebuggerStepThrough()]
    [SecurityCritical()]
    internal static delegate*<void*> ResolveMethodAddress(delegate*<void*> methodToken) {
        IntPtr pFunc;
        {
            pFunc = GetThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
        }
        return (delegate*<void*>)pFunc.ToPointer();
    }
}
