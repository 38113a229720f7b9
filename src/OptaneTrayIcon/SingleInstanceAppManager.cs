/*
 * Keeps the application to one running process. The check first tries to create a named mutex. The
 * process that creates it runs a background loop serving a named pipe. Any later process only
 * opens and closes a connection to that pipe and reports false. Each such connection makes the
 * first process run the callback it was given, then open a fresh pipe server for the next one.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using OptaneTrayIcon.Interfaces;
using Utils.Logging;

namespace OptaneTrayIcon
{
    /// <summary>
    /// SingleInstanceAppManager
    /// </summary>
    public class SingleInstanceAppManager : ISingleInstanceAppManager
    {
        /// <summary>
        /// Shared instance using the default mutex and pipe names.
        /// </summary>
        public static SingleInstanceAppManager Instance { get; } = new SingleInstanceAppManager();

        private const string OPTANE_PIPE_NAME = "OptaneUIPipe";
        private const string SINGLE_APPLICATION_INSTANCE_GUID = "{D68C0201-E324-4579-B4EC-835CFBC651F2}";
        private const string LOCAL_SERVER_PATH = ".";
        private const int BUFFER_SIZE = 0;
        /// <summary>
        /// Only one server end may exist for the pipe name at a time.
        /// </summary>
        private const int MAX_NUMBER_OF_SERVER_INSTANCES = 1;
        /// <summary>
        /// Milliseconds a later process waits for the running instance's pipe.
        /// </summary>
        private const int CONNECTION_TIMEOUT = 1000;
        /// <summary>
        /// Static, so the owned mutex stays referenced after the check returns.
        /// </summary>
        private static System.Threading.Mutex _singleApplicationInstanceMutex;
        /// <summary>
        /// Raised about 100 ms after each pipe server is created, only when a handler is attached.
        /// </summary>
        internal event EventHandler PipeInitialized;
        /// <summary>
        /// Raised for each listener failure; the loop then tries again with a new server.
        /// </summary>
        public event EventHandler<Exception> ErrorCreatingProcessListener;

        private SingleInstanceAppManager()
            : this(SINGLE_APPLICATION_INSTANCE_GUID, OPTANE_PIPE_NAME)
        {
        }

        /// <summary>
        /// Separate names give an independent mutex and pipe pair.
        /// </summary>
        internal SingleInstanceAppManager(string mutexGuid, string pipeName)
        {
            _mutexGuid = mutexGuid;
            _pipeName = pipeName;
        }

        public bool IsTheOnlyApplicationProcess(Action actionOnPingFromAnotherProcess)
        {
            // A later process pings the first one and starts no listener of its own.
            if (!IsTheOnlyApplicationProcess())
            {
                PingAnotherProcess();
                return false;
            }
            StartAnotherProcessListener(actionOnPingFromAnotherProcess);
            return true;
        }

        private readonly string _mutexGuid;
        private readonly string _pipeName;

        /// <summary>
        /// Start listening to new processes connections and invoke actionOnPingFromAnotherProcess if needed
        /// </summary>
        private void StartAnotherProcessListener(Action actionOnPingFromAnotherProcess)
        {
            // Runs the listener off the calling thread so this method returns true at once.
            Task.Factory.StartNew(() =>
            {
                // Each pass serves one connection and disposes the server, so every later launch
                // gets a fresh pipe to reach.
                while (true)
                {
                    try
                    {
                        var ps = new PipeSecurity();
                        // Grants read and write on the pipe to the World SID so clients under any
                        // account can connect.
                        var psrule = new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                                     PipeAccessRights.ReadWrite, AccessControlType.Allow);
                        ps.AddAccessRule(psrule);

                        using (var server = new NamedPipeServerStream(_pipeName,
                            PipeDirection.In,
                            MAX_NUMBER_OF_SERVER_INSTANCES,
                            PipeTransmissionMode.Message,
                            PipeOptions.Asynchronous,
                            BUFFER_SIZE, BUFFER_SIZE, ps))
                        {
                            if (PipeInitialized != null)
                            {
                                //add a little delay for pipe/server initializations, 
                                //otherwise we may face a problem of subscribe on PipeInitialized event
                                //earlier than in PingAnotherProcess() method.
                                Task.Factory.StartNew(() =>
                                {
                                    System.Threading.Thread.Sleep(100);
                                    PipeInitialized?.Invoke(this, EventArgs.Empty);
                                });
                            }

                            Log4NetMediator.Logger.Info("Start listening to new instances of application");
                            // Blocks until a client connects; nothing is read, since the
                            // connection itself is the signal.
                            server.WaitForConnection();
                            Log4NetMediator.Logger.Info("New instance of application connected");

                            // Runs on the background task's thread.
                            actionOnPingFromAnotherProcess.Invoke();
                        }
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        //Application closed, do nothing
                    }
                    catch (Exception e)
                    {
                        // Failures are logged and reported, but the loop continues.
                        Log4NetMediator.Logger.Error("Error occured while creating process listener", e);
                        ErrorCreatingProcessListener?.Invoke(this, e);
                    }
                }
            });
        }

        /// <summary>
        /// Send info to another process that we need to show application instead of start new process
        /// </summary>
        private void PingAnotherProcess()
        {
            try
            {
                Log4NetMediator.Logger.Info("Connecting to running instance of application");
                using (var pipeClient = new NamedPipeClientStream(LOCAL_SERVER_PATH, _pipeName, PipeDirection.Out))
                {
                    // Connecting is the whole message; the stream closes right after, and a
                    // timeout or missing server is only logged below.
                    pipeClient.Connect(CONNECTION_TIMEOUT);
                }
            }
            catch (Exception e)
            {
                Log4NetMediator.Logger.Error("Error while connecting to running instance of application", e);
            }
        }

        /// <summary>
        /// Check is this process only application instance
        /// </summary>
        private bool IsTheOnlyApplicationProcess()
        {
            try
            {
                // Requests initial ownership; isNewProcess is true only when this call created the
                // named mutex.
                _singleApplicationInstanceMutex = new System.Threading.Mutex(true, _mutexGuid, out var isNewProcess);

                if (isNewProcess)
                {
                    GC.KeepAlive(_singleApplicationInstanceMutex);
                }

                return isNewProcess;
            }
            catch (Exception e)
            {
                Log4NetMediator.Logger.Error("Error while checking is the only application process", e);
                // On failure the process treats itself as the only instance so the application
                // still starts.
                return true;
            }
        }
    }
}
