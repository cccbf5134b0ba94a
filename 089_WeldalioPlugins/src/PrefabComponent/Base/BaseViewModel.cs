using System;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;

namespace PrefabComponent.Base
{
    /// <summary>
    /// Base of the ready-made components' view models: observable properties, and the start and
    /// stop of the component's data (the plug-in that shows it starts and stops it with its own
    /// data feed).
    /// </summary>
    public class BaseViewModel : ObservableObject, IDisposable
    {
        private bool _isRunning;

        public bool IsRunning
        {
            get => _isRunning;
            private set => SetProperty(ref _isRunning, value);
        }

        public virtual void Start()
        {
            IsRunning = true;
        }

        public virtual void Stop()
        {
            IsRunning = false;
        }

        public virtual Task StartAsync()
        {
            Start();
            return Task.CompletedTask;
        }

        public virtual Task StopAsync()
        {
            Stop();
            return Task.CompletedTask;
        }

        public virtual void Dispose()
        {
            Stop();
        }
    }
}
