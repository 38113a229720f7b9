using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using OptaneUI.Optane.Checker.Models;
using OptaneUI.Optane.Checker.Models.Interfaces;
using OptaneUI.Optane.Models;
using StorageManager;
using StorageModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OptaneUI.Tests
{
    /// <summary>
    /// A machine for one test: the sample state, edited, in a folder of its own, read by a middleware
    /// and an Optane model made as the program makes them.
    /// </summary>
    internal class TestSystem
    {
        public MiddlewareManager Middleware { get; }
        public SystemDataManager SystemData { get; }
        public OptaneModel Model { get; }
        public string StateFile { get; }
        public string PendingFile { get; }

        public TestSystem(Action<XElement> editState = null, Func<TestSystem, ICheckModel[]> checks = null, MiddlewareManager middleware = null)
        {
            var folder = Path.Combine(Path.GetTempPath(), "OptaneUI.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            StateFile = Path.Combine(folder, "state.xml");
            PendingFile = Path.Combine(folder, "pending.xml");
            var state = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MockSystemState.xml"));
            editState?.Invoke(state.Root);
            state.Save(StateFile);

            Middleware = middleware ?? new MiddlewareManager();
            SystemData = middleware == null ? new SystemDataManager(Middleware) : SystemDataManager.Instance;
            Model = new OptaneModel(Middleware, SystemData, new CheckerModel(checks?.Invoke(this) ?? new ICheckModel[0]));
            Middleware.Init(true, StateFile, PendingFile, "test").Wait();
        }

        /// <summary>
        /// The state with the volume enabled over the module and the hard disk.
        /// </summary>
        public static void Enabled(XElement state)
        {
            var volume = state.Element("Volume");
            volume.SetAttributeValue("IsOptaneEnabled", "true");
            volume.SetAttributeValue("FastDiskId", "0");
            volume.SetAttributeValue("SlowDiskId", "1");
            volume.SetAttributeValue("ConcatenationType", "Concatenated");
        }

        public static void WaitUntil(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10)), "timed out");
        }
    }
}
