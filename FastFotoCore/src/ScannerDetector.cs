using System.Timers;

namespace FastFotoCore
{
	/// <summary>
	/// Polls GetIsDeviceConnected on a timer and fires eventOnDeviceDetected once, then stops; call
	/// StartDetecting again to wait for the next detection.
	/// </summary>
	public abstract class ScannerDetector
	{
		#region private fields

		/// <summary>
		/// Timer for detecting device every time interval.
		/// </summary>
		Timer _timer = new Timer { Interval = Config.ConfigConstant.delayDeviceDetectionInterval };

		/// <summary>
		/// Is scanning job started detection device.
		/// </summary>
		private bool _isDetecting = false;

		#endregion
		#region public events

		/// <summary>
		/// Occurs when scanning job newly detect scanner device. Used as one-time event.
		/// </summary>
		public event System.Action eventOnDeviceDetected = () => { };

		#endregion

		#region protected methods

		/// <summary>
		/// For each platform tries to find scanner device.
		/// </summary>
		/// <returns>Whether the device was found.</returns>
		protected abstract bool GetIsDeviceConnected ();

		#endregion

		#region private methods

		protected ScannerDetector(double detectingInterval)
		{
			// Replaces the 1-second default timer before any handler is attached.
			_timer = new Timer { Interval = detectingInterval };

			StartDetecting();
		}

		/// <summary>
		/// Starts timer for detecting scanning device.
		/// </summary>
		public void StartDetecting ()
		{
			// The flag keeps OnTimerTick from being subscribed twice, which would run the check
			// twice per tick.
			if(_isDetecting) return;

			_isDetecting = true;

			_timer.Elapsed += OnTimerTick;
			_timer.Start();
		}

		/// <summary>
		/// Disable scanner detection.
		/// </summary>
		public void StopDetecting ()
		{
			if (!_isDetecting) return;

			_isDetecting = false;

			_timer.Elapsed -= OnTimerTick;
			_timer.Stop();
		}

		/// <summary>
		/// Whether scanning device connected or not.
		/// </summary>
		/// <returns>Is device connected or not.</returns>
		public bool	IsDeviceConnected ()
		{
			return GetIsDeviceConnected();
		}

		/// <summary>
		/// Runs on a timer thread, so handlers of eventOnDeviceDetected are not on the UI thread.
		/// </summary>
		private void OnTimerTick (object sender, System.EventArgs eventArgs)
		{
			if (IsDeviceConnected ())
			{
				StopDetecting ();
				eventOnDeviceDetected ();
			}
		}

		#endregion// private methods
	}
}//: end namespace
