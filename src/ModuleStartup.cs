/*
 * Runs the module's start-up the first time the type is touched and drains its exit lists on the
 * way out. The static constructor builds a LanguageSupport on the stack, runs
 * InitializeLanguageSupport, and destroys it in the finally whether or not start-up threw.
 * RunStartupSteps is the body of that start-up. It does default-domain work, registers the process
 * exit handler when native initialisation is needed, sets up the per-domain exit list, marks the
 * module as entered and hooks the unload events. Each exit list is a begin pointer, an end pointer
 * and a capacity, read through DecodePointer; _atexit_m appends to the process list, and
 * RunExitList runs either list backwards and drops a lock reference.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

// Module start-up and shut-down: the static constructor, the start-up steps, the exit lists and
// the lock object.
internal unsafe partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps each of these statics at one fixed address, which the fixed
    /// statements below and the pointer-taking helpers rely on.
    /// </summary>
    [FixedAddressValueType]
    internal static bool perProcessInitialized;
    [FixedAddressValueType]
    internal static bool nativeInitialized;
    [FixedAddressValueType]
    internal static bool nativeInitializedFromConstructor;
    [FixedAddressValueType]
    internal static bool isNativeInitialized;
    [FixedAddressValueType]
    internal static int appDomainCount;
    /// <summary>
    /// The begin and end pointers bound the filled part of the process exit list. RunExitList
    /// decodes them before use and nulls both once the list has run.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitbegin_m;
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitend_m;
    /// <summary>
    /// Capacity of the process exit list, in entries. The start-up tests expect 32 after start-up
    /// and 64 after 40 registrations; 0 means there is no list.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size;
    [FixedAddressValueType]
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
    [FixedAddressValueType]
    internal static __scrt_native_startup_state __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;

    static Module1()
    {
        LanguageSupport languageSupport;
        // Constructed before the try, so the finally always has a constructed object to destroy.
        ConstructLanguageSupport(&languageSupport);
        try
        {
            InitializeLanguageSupport(&languageSupport);
        }
        finally
        {
            // Runs even when a start-up step throws; the start-up tests see such a failure as a
            // ModuleLoadException from InitializeLanguageSupport.
            DestroyLanguageSupport(&languageSupport);
        }
    }

    [SecurityCritical()]
    internal static void RunStartupSteps(LanguageSupport* p)
    {
        if (AppDomain.CurrentDomain.IsDefaultAppDomain())
            InitializeDefaultDomain(p);
        if (NeedsNativeInitialization())
        {
            RegisterExitHandler();
            // Set only after the handler is registered, so the flag records that the registration
            // took place.
            perProcessInitialized = true;
        }
        // The per-domain exit list exists before the unload events that run it are registered.
        _initatexit_app_domain();
        moduleEntered = 1;
        RegisterUnloadEvents(p);
    }

    [SecurityCritical()]
    internal static void InitializeProcessExitList()
    {
        _initatexit_m();
    }

    [SecurityCritical()]
    internal static void UninitializeLastDomain()
    {
        ExitCallback(null);
    }

    // The module has one per-process initialiser (the one that registers its destructor) and no
    // native initialisers.
    internal static bool HasPerProcessInitializers()
    {
        return true;
    }

    internal static bool HasNativeInitializers()
    {
        return false;
    }

    [SecurityCritical()]
    internal static void AllocLockHandle(object o)
    {
        // A normal GCHandle keeps the lock object alive, and its pointer is stored in lockHandle
        // for GetLockObject and FreeLockHandle to read back.
        lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(o)).ToPointer();
    }

    [SecurityCritical()]
    internal static object GetLockObject()
    {
        ValueType handle = GetLockHandle();
        // A null handle gives null instead of a cast, so callers may ask before the lock exists or
        // after it is freed.
        return (null == handle) ? null : ((GCHandle)handle).Target;
    }

    [SecurityCritical()]
    internal static void FreeLockHandle()
    {
        ValueType handle = GetLockHandle();
        if (null != handle)
        {
            ((GCHandle)handle).Free();
            // Clearing the pointer after Free turns a second call into a no-op instead of a second
            // Free.
            lockHandle = null;
        }
    }

    [SecurityCritical()]
    internal static int _atexit_m(delegate*<void> func)
    {
        // Pins the three list fields so _atexit_helper can update them in place. The tests show it
        // returns 0 on success and -1 for a null function, and that it grows a full list of 32 to
        // 64.
        fixed (uint* size = &__exit_list_size)
        fixed (delegate*<void>** end = &__onexitend_m)
        fixed (delegate*<void>** begin = &__onexitbegin_m)
            return _atexit_helper(func, size, end, begin);
    }

    [SecurityCritical()]
    internal static void _exit_callback()
    {
        // _exit_callback and _app_exit_callback differ only in which list's fields they hand to
        // RunExitList.
        fixed (uint* size = &__exit_list_size)
        fixed (delegate*<void>** end = &__onexitend_m)
        fixed (delegate*<void>** begin = &__onexitbegin_m)
            RunExitList(size, end, begin);
    }

    [SecurityCritical()]
    internal static void _app_exit_callback()
    {
        fixed (uint* size = &__exit_list_size_app_domain)
        fixed (delegate*<void>** end = &__onexitend_app_domain)
        fixed (delegate*<void>** begin = &__onexitbegin_app_domain)
            RunExitList(size, end, begin);
    }

    /// <summary>
    /// Calls the functions of an exit list, last registered first, then frees the list and drops
    /// the lock reference that set it up. A list that was never set up has size 0.
    /// </summary>
    [SecurityCritical()]
    internal static void RunExitList(uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
    {
        // The size is zeroed at the end, so a second run finds 0 here and does nothing.
        if (0U == *__pexit_list_size)
            return;
        delegate*<void>* _onexitbegin = (delegate*<void>*)DecodePointer(((void*)(*__ponexitbegin_e)));
        delegate*<void>* _onexitend = (delegate*<void>*)DecodePointer(((void*)(*__ponexitend_e)));
        // Walks back from end to begin, 4 bytes per entry as in the x86 layouts, so the last one
        // registered runs first. With First, then 38 Middle, then Last registered, Last runs first
        // and First last.
        while (((int)_onexitend) > ((int)_onexitbegin))
        {
            _onexitend = ((delegate*<void>*)(((int)_onexitend) - 4));
            // The slot is cleared before its call, and empty slots are skipped.
            delegate*<void> func = *_onexitend;
            *_onexitend = null;
            if (null != func)
                func();
        }
        // Frees the buffer at the decoded begin, then nulls both pointers and zeroes the size, so
        // the list reads as never set up.
        Marshal.FreeHGlobal(new IntPtr((void*)_onexitbegin));
        *__ponexitbegin_e = null;
        *__ponexitend_e = null;
        *__pexit_list_size = 0U;
        // Drops one lock reference. The lock test shows the object survives until the last
        // reference goes.
        TermLock();
    }
}
