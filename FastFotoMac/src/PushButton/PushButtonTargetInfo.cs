/*
 * Records and reads, per scanner model, which of three app identifiers should receive push-button
 * scans, using a named NSUserDefaults suite. The setters merge into a dictionary stored under one
 * key, mapping the current ModelInfo.modelID to an identifier, and flush it at once. The Is*
 * checks read that entry again on every call and compare it with one identifier each. A missing
 * dictionary or a missing entry for the model counts as the FastFoto identifier.
 */
using AppKit;
using Foundation;
using FastFotoCore.ModelInfo;

namespace FastFotoMac.PushButton
{
	public class PushButtonTargetInfo
	{
		/// <summary>
		/// Suite name passed to every NSUserDefaults instance here, so readers and writers of the
		/// same suite see the same values.
		/// </summary>
		private static NSString _sharedUserDefaultsName = new NSString("MivolixScanAppSharedPref");
		/// <summary>
		/// Key under which the whole model-ID-to-identifier dictionary is stored, not a single
		/// identifier.
		/// </summary>
		private static NSString _pushScanTargetAppName = new NSString("PushScanTargetApp");
		private static NSString _documenentCaptureIdentifier = new NSString("com.mivolix.Document-Capture");
		private static NSString _scanSmartIdentifier = new NSString("com.mivolix.scan.ScanSmart");
		private static NSString _fastFotoIdentifier = new NSString("com.mivolix.FastFoto");

		public PushButtonTargetInfo()
		{
		}
	
		/// <summary>
		/// Nothing is cached, so each call reflects the most recent write to the suite.
		/// </summary>
		public static bool IsDocumentCapture()
		{
			string targetAppIdentifier = GetTargetAppIdentifier();
			return targetAppIdentifier == _documenentCaptureIdentifier;
		}
		
		public static bool IsScanSmart()
		{
			string targetAppIdentifier = GetTargetAppIdentifier();
			return targetAppIdentifier == _scanSmartIdentifier;
		}

		public static bool IsFastFoto()
		{
			string targetAppIdentifier = GetTargetAppIdentifier();
			return targetAppIdentifier == _fastFotoIdentifier;
		}

		public static void SetToDocumentCapture()
		{
			SetTargetAppIdentifeir(_documenentCaptureIdentifier);
		}
		
		public static void SetToScanSmart()
		{
			SetTargetAppIdentifeir(_scanSmartIdentifier);
		}

		public static void SetToFastFoto()
		{
			SetTargetAppIdentifeir(_fastFotoIdentifier);
		}

		/// <summary>
		/// Copies the stored dictionary first so entries for other models survive. Only the current
		/// model's entry is then replaced, e.g. stored {A: x} with model B set to y becomes {A: x,
		/// B: y}.
		/// </summary>
		private static void SetTargetAppIdentifeir(string appIdentifier)
		{
			NSMutableDictionary dictTargetAppIdentifier = new NSMutableDictionary();

			// copy existing dictionary
			NSUserDefaults sharedUserDefaults = new NSUserDefaults(_sharedUserDefaultsName, NSUserDefaultsType.SuiteName);
			var preExistValueForKey = sharedUserDefaults.ValueForKey(_pushScanTargetAppName);
			if (preExistValueForKey != null)
			{
				// The cast assumes whatever is stored under the key is a dictionary.
				NSDictionary dictExistsTargetAppIdentifiers = (NSDictionary)sharedUserDefaults.ValueForKey(_pushScanTargetAppName);
				dictTargetAppIdentifier.SetValuesForKeysWithDictionary(dictExistsTargetAppIdentifiers);
			}

			dictTargetAppIdentifier.SetValueForKey(new NSString(appIdentifier), new NSString(ModelInfo.modelID));
			sharedUserDefaults.SetValueForKey(dictTargetAppIdentifier, _pushScanTargetAppName);
			// Writes the change out immediately instead of waiting for the next automatic save.
			sharedUserDefaults.Synchronize();
		}

		/// <summary>
		/// Falls back to the FastFoto identifier when the suite has no dictionary or no entry for
		/// the current model, so exactly one Is* check is true in that case.
		/// </summary>
		private static string GetTargetAppIdentifier()
		{
			NSUserDefaults sharedUserDefaults = new NSUserDefaults(_sharedUserDefaultsName, NSUserDefaultsType.SuiteName);
			if (null != sharedUserDefaults)
			{
				var preExistValueForKey = sharedUserDefaults.ValueForKey(_pushScanTargetAppName);
				if (preExistValueForKey != null)
				{
					// Looks up the current model's entry through key-value coding on the stored
					// dictionary.
					var appIdentifier = preExistValueForKey.ValueForKey(new NSString(ModelInfo.modelID));
					if (null != appIdentifier)
					{
						return (NSString)appIdentifier;
					}
				}
			}

			// デフォルトに切り戻し
			return _fastFotoIdentifier;
		}
	}
}
