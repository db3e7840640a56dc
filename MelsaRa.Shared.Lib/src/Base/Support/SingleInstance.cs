using System;
using System.Threading;

namespace MelsaRa.Shared.Lib.Base.Support;

/// <summary>
/// One running instance per application and user session, claimed through a named mutex.
/// </summary>
public class SingleInstance
{
    /// <summary>
    /// Window message that asks the running instance to show itself; see
    /// Controls.MetroWindow.Extensions.SingleInstance.
    /// </summary>
    internal static int ShowFirstInstanceMessage;

    /// <summary>
    /// The instance holding the claim in this process, released by ProcessStart before a restart.
    /// </summary>
    internal static SingleInstance Current;

    private readonly string MutexName;
    private Mutex Mutex;

    public SingleInstance(Guid applicationGuid)
    {
        MutexName = @"Local\" + applicationGuid.ToString("B");
        ShowFirstInstanceMessage = NativeMethods.RegisterWindowMessage("ShowFirstInstance" + applicationGuid.ToString("B"));
    }

    /// <summary>
    /// True when no other instance runs; this one then holds the claim until DeInitialize or its
    /// end. Otherwise, with activateFirstInstance, the running instance is asked to come to the
    /// front.
    /// </summary>
    public bool IsFirstInstanceOfApplication(bool activateFirstInstance)
    {
        var mutex = new Mutex(true, MutexName, out bool createdNew);
        if (createdNew)
        {
            Mutex = mutex;
            Current = this;
            return true;
        }

        mutex.Dispose();
        if (activateFirstInstance)
        {
            const int ASFW_ANY = -1;
            NativeMethods.AllowSetForegroundWindow(ASFW_ANY);
            NativeMethods.PostMessage(NativeMethods.HWND_BROADCAST, ShowFirstInstanceMessage, IntPtr.Zero, IntPtr.Zero);
        }

        return false;
    }

    /// <summary>
    /// Gives up the claim, so that another instance may start; does nothing when none is held.
    /// </summary>
    public void DeInitialize()
    {
        if (Mutex == null)
        {
            return;
        }

        Mutex.ReleaseMutex();
        Mutex.Dispose();
        Mutex = null;
        if (Current == this)
        {
            Current = null;
        }
    }
}
