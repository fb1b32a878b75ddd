using System;
using System.Threading.Tasks;
using System.Windows;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace go1984Silverlight.Tests
{
    /// <summary>Runs test code on the stand-in's UI thread: the one dispatcher queue, pumped here.</summary>
    internal static class Ui
    {
        public static void Run(Func<Task> body, int timeoutMilliseconds = 20000)
        {
            Task task = null;
            Deployment.Current.Dispatcher.BeginInvoke(() => task = body());
            Assert.True(Deployment.Current.Dispatcher.RunUntil(() => task != null && task.IsCompleted, TimeSpan.FromMilliseconds(timeoutMilliseconds)), "timed out");
            task.GetAwaiter().GetResult();
        }

        public static void Run(Action body) => Run(() => { body(); return Task.CompletedTask; });

        public static void Pump(int milliseconds) => Deployment.Current.Dispatcher.RunUntil(() => false, TimeSpan.FromMilliseconds(milliseconds));
    }
}
