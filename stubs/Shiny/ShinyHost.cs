// Stand-in for Shiny's ShinyHost, job manager and notification manager: jobs and notifications are
// kept in process, so a test can read what is registered or pending; running a job calls its Run;
// a notification is printed by the device when it is due ("[device] notification title: message").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Shiny.Jobs;
using Shiny.Notifications;

namespace Shiny
{
    public static class ShinyHost
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>
        {
            [typeof(IJobManager)] = new JobManager(),
            [typeof(INotificationManager)] = new NotificationManager()
        };

        public static T Resolve<T>() => services.TryGetValue(typeof(T), out var service) ? (T)service : default;
    }
}

namespace Shiny.Jobs
{
    public interface IJob
    {
        Task Run(JobInfo jobInfo, CancellationToken cancelToken);
    }

    public class JobInfo
    {
        public JobInfo(Type jobType, string identifier)
        {
            Type = jobType;
            Identifier = identifier;
        }

        public Type Type { get; }
        public string Identifier { get; }
        public bool Repeat { get; set; } = true;
    }

    public class JobRunResult
    {
        public JobRunResult(JobInfo job, Exception exception)
        {
            Job = job;
            Exception = exception;
        }

        public JobInfo Job { get; }
        public Exception Exception { get; }
        public bool Success => Exception == null;
    }

    public interface IJobManager
    {
        Task Register(JobInfo jobInfo);
        Task<IEnumerable<JobInfo>> GetJobs();
        Task Cancel(string jobName);
        Task<IEnumerable<JobRunResult>> RunAll(CancellationToken cancelToken = default, bool runSequentially = false);
    }

    class JobManager : IJobManager
    {
        readonly Dictionary<string, JobInfo> jobs = new Dictionary<string, JobInfo>();

        public Task Register(JobInfo jobInfo)
        {
            lock (jobs) jobs[jobInfo.Identifier] = jobInfo;
            return Task.CompletedTask;
        }

        public Task<IEnumerable<JobInfo>> GetJobs()
        {
            lock (jobs) return Task.FromResult<IEnumerable<JobInfo>>(jobs.Values.ToList());
        }

        public Task Cancel(string jobName)
        {
            lock (jobs) jobs.Remove(jobName);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The runSequentially argument is ignored, so jobs always run one after another in this
        /// stub, whereas Shiny runs them in parallel unless it is true.
        /// </summary>
        public async Task<IEnumerable<JobRunResult>> RunAll(CancellationToken cancelToken = default, bool runSequentially = false)
        {
            var results = new List<JobRunResult>();
            foreach (var job in await GetJobs())
            {
                try
                {
                    await ((IJob)Activator.CreateInstance(job.Type)).Run(job, cancelToken);
                    results.Add(new JobRunResult(job, null));
                }
                catch (Exception ex)
                {
                    results.Add(new JobRunResult(job, ex));
                }
                if (!job.Repeat)
                    await Cancel(job.Identifier);
            }
            return results;
        }
    }
}

namespace Shiny.Notifications
{
    public enum AccessState
    {
        Denied, Available
    }

    public class Notification
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public DateTime? ScheduleDate { get; set; }
    }

    public interface INotificationManager
    {
        Task<AccessState> RequestAccess();
        Task Send(Notification notification);
        Task<IEnumerable<Notification>> GetPending();
        Task Cancel(int id);
    }

    // A notification with a later ScheduleDate is pending until then; a cancelled one never shows.
    class NotificationManager : INotificationManager
    {
        readonly List<Notification> pending = new List<Notification>();

        public Task<AccessState> RequestAccess() =>
            Task.FromResult(DeviceState.Grants("notifications") ? AccessState.Available : AccessState.Denied);

        public Task Send(Notification notification)
        {
            var delay = (notification.ScheduleDate ?? DateTime.Now) - DateTime.Now;
            if (delay <= TimeSpan.Zero)
                Show(notification);
            else
            {
                lock (pending) pending.Add(notification);
                // A ScheduleDate at least int.MaxValue milliseconds (about 24.8 days) ahead only
                // stays pending and never shows in this stub, whereas Shiny schedules it with the
                // platform for that date.
                if (delay.TotalMilliseconds < int.MaxValue)
                    Task.Delay(delay).ContinueWith(_ =>
                    {
                        lock (pending)
                            if (pending.Remove(notification))
                                Show(notification);
                    });
            }
            return Task.CompletedTask;
        }

        static void Show(Notification notification) =>
            DeviceState.Print("notification " + notification.Title + ": " + notification.Message);

        public Task<IEnumerable<Notification>> GetPending()
        {
            lock (pending) return Task.FromResult<IEnumerable<Notification>>(pending.ToList());
        }

        public Task Cancel(int id)
        {
            lock (pending) pending.RemoveAll(n => n.Id == id);
            return Task.CompletedTask;
        }
    }
}
