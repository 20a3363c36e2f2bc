/*
 * Exposes one shared event that is raised from within this assembly when the weather file changes.
 */
using System;

namespace Umi.RhinoServices.Weather
{
    /// <summary>Global notifier for weather file switch events.</summary>
    public class WeatherFileSwitchNotifier
    {
        public event EventHandler<WeatherFileSwitchEventArgs> WeatherFileSwitched;

        internal void NotifyWeatherFileSwitched(WeatherFileSwitchEventArgs e)
        {
            // With no subscribers the call is skipped; otherwise handlers run synchronously on the
            // caller's thread.
            this.WeatherFileSwitched?.Invoke(this, e);
        }

        public static WeatherFileSwitchNotifier Instance { get; } = new WeatherFileSwitchNotifier();
    }
}
