/*
 * Installs, starts, stops and removes a Windows service through the Service Control Manager
 * functions of advapi32. Each public method connects to the manager with the rights it needs,
 * opens the named service, acts on that handle, and closes the service handle before the
 * manager's, in finally blocks where an exception can intervene. Starting and stopping send the
 * request and then poll WaitForServiceStatus until the service leaves its pending state. Checked
 * failures are thrown as ApplicationException, except that ServiceIsInstalled answers false when
 * the service cannot be opened.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

public static class ServiceInstaller
{
    /// <summary>
    /// Service type given to CreateService: the service runs in a process of its own.
    /// </summary>
    private const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;

    /// <summary>
    /// As a class with sequential layout and only integer fields, an instance is passed to native
    /// code as a pointer to its fields, so QueryServiceStatus and ControlService write straight
    /// into it; WaitForServiceStatus relies on that. Field order must match the native
    /// SERVICE_STATUS.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private class SERVICE_STATUS
    {
        public int dwServiceType;
        public ServiceState dwCurrentState;
        public int dwControlsAccepted;
        public int dwWin32ExitCode;
        public int dwServiceSpecificExitCode;
        public int dwCheckPoint;
        /// <summary>
        /// Milliseconds the service expects its pending start or stop to take; WaitForServiceStatus
        /// bases its deadline on it.
        /// </summary>
        public int dwWaitHint;
    }

    /// <summary>
    /// SetLastError lets Marshal.GetLastWin32Error report why a call failed; only Uninstall reads
    /// it.
    /// </summary>
    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern IntPtr OpenSCManager(string machineName, string databaseName, ScmAccessRights dwDesiredAccess);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, ServiceAccessRights dwDesiredAccess);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName, ServiceAccessRights dwDesiredAccess, int dwServiceType, ServiceBootFlag dwStartType, ServiceError dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);

    [DllImport("advapi32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool CloseServiceHandle(IntPtr hSCObject);

    /// <summary>
    /// Zero means the query failed, which is why callers compare the result with 0.
    /// </summary>
    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern int QueryServiceStatus(IntPtr hService, SERVICE_STATUS lpServiceStatus);

    [DllImport("advapi32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool DeleteService(IntPtr hService);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern int ControlService(IntPtr hService, ServiceControl dwControl, SERVICE_STATUS lpServiceStatus);

    /// <summary>
    /// The entry point is renamed so that the managed name StartService is left to the public and
    /// private overloads below.
    /// </summary>
    [DllImport("advapi32.dll", EntryPoint = "StartService", SetLastError = true)]
    private static extern int StartServiceNative(IntPtr hService, int dwNumServiceArgs, IntPtr lpServiceArgVectors);

    /// <summary>
    /// Asks only for QueryStatus rights. A zero handle for any reason, a missing service or refused
    /// access alike, counts as not installed, but an unreachable manager still throws from
    /// OpenSCManager.
    /// </summary>
    public static bool ServiceIsInstalled(string serviceName)
    {
        IntPtr scm = OpenSCManager(ScmAccessRights.Connect);
        try
        {
            IntPtr service = OpenService(scm, serviceName, ServiceAccessRights.QueryStatus);
            if (service == IntPtr.Zero)
                return false;
            CloseServiceHandle(service);
            return true;
        }
        finally
        {
            CloseServiceHandle(scm);
        }
    }

    /// <summary>
    /// An existing service of that name is reused as it is: its display name and binary path are
    /// not updated. Called twice, the second call just starts the service again, which passes if it
    /// is already running.
    /// </summary>
    public static void InstallAndStart(string serviceName, string displayName, string fileName)
    {
        // Full access to the manager is needed here because CreateService may be called.
        IntPtr scm = OpenSCManager(ScmAccessRights.AllAccess);
        try
        {
            IntPtr service = OpenService(scm, serviceName, ServiceAccessRights.AllAccess);
            if (service == IntPtr.Zero)
                service = CreateService(scm, serviceName, displayName, ServiceAccessRights.AllAccess, SERVICE_WIN32_OWN_PROCESS, ServiceBootFlag.AutoStart, ServiceError.Normal, fileName, null, IntPtr.Zero, null, null, null);
            // Catches a failed CreateService, and with it any case where the service could be
            // neither opened nor created.
            if (service == IntPtr.Zero)
                throw new ApplicationException("Failed to install service.");
            try
            {
                StartService(service);
            }
            finally
            {
                CloseServiceHandle(service);
            }
        }
        finally
        {
            CloseServiceHandle(scm);
        }
    }

    public static void Uninstall(string serviceName)
    {
        RunOnService(serviceName, ServiceAccessRights.AllAccess, service =>
        {
            StopService(service);
            if (!DeleteService(service))
                throw new ApplicationException("Could not delete service " + Marshal.GetLastWin32Error());
        });
    }

    /// <summary>
    /// Opens the service with only the rights its action needs: QueryStatus for the polling plus
    /// Start.
    /// </summary>
    public static void StartService(string serviceName)
    {
        RunOnService(serviceName, ServiceAccessRights.QueryStatus | ServiceAccessRights.Start, StartService);
    }

    public static void StopService(string serviceName)
    {
        RunOnService(serviceName, ServiceAccessRights.QueryStatus | ServiceAccessRights.Stop, StopService);
    }

    /// <summary>
    /// Unlike ServiceIsInstalled, a service that cannot be opened is an exception here. Both
    /// handles are closed even when action throws, the service's first.
    /// </summary>
    private static void RunOnService(string serviceName, ServiceAccessRights rights, Action<IntPtr> action)
    {
        IntPtr scm = OpenSCManager(ScmAccessRights.Connect);
        try
        {
            IntPtr service = OpenService(scm, serviceName, rights);
            if (service == IntPtr.Zero)
                throw new ApplicationException("Could not open service.");
            try
            {
                action(service);
            }
            finally
            {
                CloseServiceHandle(service);
            }
        }
        finally
        {
            CloseServiceHandle(scm);
        }
    }

    private static void StartService(IntPtr service)
    {
        // The native result is ignored; the outcome is judged only by the state that follows. A
        // service already Running is not StartPending, so the wait returns true at once; one that
        // stays Stopped gives false and the exception below.
        StartServiceNative(service, 0, IntPtr.Zero);
        if (!WaitForServiceStatus(service, ServiceState.StartPending, ServiceState.Running))
            throw new ApplicationException("Unable to start service");
    }

    private static void StopService(IntPtr service)
    {
        // Only a buffer that ControlService fills; its contents are not read afterwards.
        SERVICE_STATUS status = new SERVICE_STATUS();
        // The result is ignored as in StartService: an already stopped service is not StopPending,
        // so the wait sees Stopped and succeeds, which lets Uninstall delete a stopped service.
        ControlService(service, ServiceControl.Stop, status);
        if (!WaitForServiceStatus(service, ServiceState.StopPending, ServiceState.Stopped))
            throw new ApplicationException("Unable to stop service");
    }

    // Polls while the service stays in waitStatus, for at most its wait hint (or 10 seconds),
    // and tells whether it reached desiredStatus.
    private static bool WaitForServiceStatus(IntPtr service, ServiceState waitStatus, ServiceState desiredStatus)
    {
        SERVICE_STATUS status = new SERVICE_STATUS();
        if (QueryServiceStatus(service, status) == 0)
            return false;
        // The deadline is fixed from the first query as the larger of the wait hint and 10 000 ms:
        // a hint of 30 000 waits up to 30 s, a hint of 0 waits 10 s. Hints reported later are not
        // used.
        DateTime deadline = DateTime.Now.AddMilliseconds(Math.Max(status.dwWaitHint, 10000));
        // The loop ends as soon as the state is anything but waitStatus, so a start that falls
        // back to Stopped ends the wait early and gives false.
        while (status.dwCurrentState == waitStatus && DateTime.Now < deadline)
        {
            // At 250 ms a poll, a 10 s deadline allows about 40 queries.
            Thread.Sleep(250);
            if (QueryServiceStatus(service, status) == 0)
                return false;
        }
        // Still pending when the deadline passes gives false, so callers throw.
        return status.dwCurrentState == desiredStatus;
    }

    private static IntPtr OpenSCManager(ScmAccessRights rights)
    {
        // Null machine and database names open the active database on the local machine. Throwing
        // on failure means callers never see a zero manager handle.
        IntPtr scm = OpenSCManager(null, null, rights);
        if (scm == IntPtr.Zero)
            throw new ApplicationException("Could not connect to service control manager.");
        return scm;
    }
}
