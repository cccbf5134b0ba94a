/*
 * Alert channel that plays res/AlerSound/alert.wav from the base directory when bit 2 (Alert in
 * ModeCodec) of the trigger mode is set. Play is public so it can be called directly, and load or
 * playback errors are swallowed.
 */
using System;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Integration
{
	/// <summary>声音预警通道；仅当触发掩码含 Alert 位（2）时发声。</summary>
	public sealed class SoundAlert : IAlertChannel
	{
		public void OnTriggered(WarnEvent e)
		{
			if ((e.TriggerMode & 2) != 2) return;
			Play();
		}

		public static void Play()
		{
			try
			{
				using var player = new System.Media.SoundPlayer();
				player.SoundLocation = AppDomain.CurrentDomain.BaseDirectory + "res/AlerSound/alert.wav";
				player.Load();
				player.Play();
			}
			catch (Exception)
			{
			}
		}
	}
}
