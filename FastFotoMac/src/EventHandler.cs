/*
 * Handles the Apple Event raised when a scanner starts a job. It reads the scanner name from the
 * event and tells EventManager whether that name matches the one supported device.
 */
using System;

using Foundation;
using AppKit;

using FastFotoCore;
using FastFotoCore.PushButtonCore;
using FastFotoCore.Config;


namespace FastFotoMac
{
	[Register("EventHandler")]
	public class EventHandler : NSObject
	{
		public EventHandler()
		{}

		public EventHandler(IntPtr handle) : base(handle)
		{}

		[Export("myDidReceiveStartJobEvent:withReplyEvent:")]
		public void DidReceiveStartJobEvent(NSAppleEventDescriptor jobEvent, NSAppleEventDescriptor replyEvent)
		{
			string scannerName = jobEvent.DescriptorForKeyword(_kParamKeyScannerName).StringValue;
			int buttonNumber = jobEvent.DescriptorForKeyword(_kParamKeyButtonNumber).Int32Value;

			// The comparison is exact and case-sensitive, so any other spelling of the device name
			// passes false.
			EventManager.HandleCallback(scannerName == _supportedDevice);
		}

		#region Private

		/// <summary>
		/// These are the keywords used to look up the scanner-name and button-number parameters
		/// inside the incoming event.
		/// </summary>
		const uint _kParamKeyScannerName = 1247957859U;
		const uint _kParamKeyButtonNumber = 1247953524U;
		const string _supportedDevice = "MIVOLIX FF-640";

		#endregion
	}
}
