/*
 * Times decorated methods through the method-decorator hooks: Init records a name, OnEntry logs
 * and restarts a stopwatch, and an OnExit overload stops it and logs the elapsed milliseconds.
 * When the returned value is a Task, timing runs until that task completes and any fault is passed
 * to OnException. The login subclass logs its extra info and posts the same duration to an APM
 * monitor.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using MethodDecorator.Fody.Interfaces;
using Weldalio.Core.Protocols;

namespace Product.Voyager
{
    /// <summary>
    /// 用于自动附加在函数上，打印函数执行时长
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false)]
    public class TimeLoggerAttribute : Attribute, IPartialDecoratorExit1, IMethodDecorator
    {
        protected string MethodName { get; set; }

        public virtual void Init(object instance, MethodBase method, object[] args)
        {
            // Uses the instance's string form, so a static method (null instance) gives "_"
            // followed by the method name.
            MethodName = instance + "_" + method.Name;
        }

        protected Stopwatch Watch = new Stopwatch();

        public virtual void OnEntry()
        {
            Logger.Info("TimeLogger start: " + MethodName + "!", true);
            Watch.Restart();
        }


        public virtual void OnException(Exception exception)
        {
            Logger.Error(MethodName + " : " + exception.Source + " " + exception.StackTrace + "!", true);
        }


        /// <summary>
        /// Async void, so the decorated method returns before the log line is written; the awaited
        /// task's completion sets when the stopwatch is read.
        /// </summary>
        public virtual async void OnExit(Object iRetval)
        {
            if (iRetval is Task task)
            {
                try
                {
                    // ConfigureAwait(false) lets the continuation run off the caller's context. A
                    // faulted task is logged through OnException rather than rethrown here.
                    await task.ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    OnException(e);
                }
                Logger.Info($"TimeLogger End Async: {MethodName} {Watch.ElapsedMilliseconds}!", true);
            }
            else
            {
                Logger.Info($"TimeLogger End Async: {MethodName} {Watch.ElapsedMilliseconds}!", true);
            }

            Watch.Stop();
        }

        public virtual void OnExit()
        {
            Watch.Stop();
            Logger.Info($"TimeLogger End: {MethodName} {Watch.ElapsedMilliseconds}!", true);
        }
    }

    public class LoginLoggerAttribute : TimeLoggerAttribute
    {
        private Weldalio.Sdk.ClientMonitor.ModuleType _moduleType = 0;
        private Weldalio.Sdk.ClientMonitor.SubModuleType _subModuleType = 0;
        private string _logInfo = string.Empty;

        /// <summary>
        /// Enum values are sent as their names; time is the elapsed milliseconds.
        /// </summary>
        public void PostLoginTimeToApm(long time)
        {
            var infoForLogin = new Weldalio.Sdk.LoginTimeApmInfo()
            {
                ModuleType = _moduleType.ToString(),
                SubModuleType = _subModuleType.ToString(),
                ModuleName = _logInfo,
                Time = time,
            };

            Weldalio.Sdk.LoginApmMonitor.LoginTimePostLogToApm(infoForLogin);
        }

        public LoginLoggerAttribute(Weldalio.Sdk.ClientMonitor.ModuleType moduleType, Weldalio.Sdk.ClientMonitor.SubModuleType subModuleType, string logInfo)
        {
            _moduleType = moduleType;
            _subModuleType = subModuleType;
            _logInfo = logInfo;
        }

        public override async void OnExit(Object iRetval)
        {
            if (iRetval is Task task)
            {
                try
                {
                    await task.ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    OnException(e);
                }
                Logger.Info($"TimeLogger End Async: {MethodName} {_logInfo} {Watch.ElapsedMilliseconds}!", true);
            }
            else
            {
                Logger.Info($"TimeLogger End Async: {MethodName} {_logInfo} {Watch.ElapsedMilliseconds}!", true);
            }

            Watch.Stop();

            // Posted after Stop, so the APM value covers the awaited task as well.
            PostLoginTimeToApm(Watch.ElapsedMilliseconds);
        }

        public override void OnExit()
        {
            Watch.Stop();
            Logger.Info($"TimeLogger End: {MethodName} {_logInfo} {Watch.ElapsedMilliseconds}!", true);
            // The synchronous path posts the same stopped duration that was just logged.
            PostLoginTimeToApm(Watch.ElapsedMilliseconds);
        }
    }
}
