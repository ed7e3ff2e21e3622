// Stand-in for the TWAIN Working Group's C# toolkit (TWAINCS): the members of TWAINCSToolkit, TWAIN and Log
// that the scanner helper (ScanService) calls. The toolkit talks to the simulated scanner in Scanner.cs
// instead of a data source manager. Capabilities are written as CSV, "NAME,TWON_ONEVALUE,TWTY_x,value".
using System;
using System.Drawing;
using System.Globalization;

namespace TWAINWorkingGroup
{
	/// <summary>The toolkit's trace sink.</summary>
	public static class Log
	{
		public static Action<string> logger = delegate { };

		internal static void Info(string text) => logger?.Invoke(text);
	}

	public partial class TWAIN
	{
		/// <summary>
		/// Capabilities known here: TWAIN's own ids, and the scanner maker's custom ones (their numbers
		/// above CUSTOMBASE are this stand-in's own).
		/// </summary>
		internal enum CAP : ushort
		{
			ICAP_PIXELTYPE = 0x0101, ICAP_XFERMECH = 0x0103, CAP_INDICATORS = 0x100b, CAP_DUPLEXENABLED = 0x1013,
			ICAP_IMAGEFILEFORMAT = 0x110c, ICAP_XRESOLUTION = 0x1118, ICAP_YRESOLUTION = 0x1119, ICAP_BITORDER = 0x111c,
			ICAP_GAMMA = 0x1120, ICAP_AUTOMATICBORDERDETECTION = 0x1150, ICAP_AUTOMATICDESKEW = 0x1151,
			ICAP_AUTOMATICROTATE = 0x1152, ICAP_AUTOSIZE = 0x1156,
			CAP_EP_DESKEWTYPE = 0x8001, ICAP_EP_EDGEFILL, ICAP_EP_COLORRESTORATION, ICAP_EP_COLORCORRECTION,
			CAP_EP_SUPPRESSDEVICEERROR, ICAP_EP_BLANKPAGESKIP, ICAP_EP_VERTICALNOISEREDUCTION, ICAP_EP_AUTOSIZETYPE,
			ICAP_EP_DOUBLEFEEDDETECTION, ICAP_EP_UNEVENNESSCORRECTION
		}

		internal enum TWTY : ushort { TWTY_UINT16 = 4, TWTY_BOOL = 6, TWTY_FIX32 = 7 }

		public struct TW_CAPABILITY
		{
			public ushort Cap;
			public ushort ConType;
			/// <summary>The one value of a TWON_ONEVALUE container, as invariant text.</summary>
			internal string Value;
		}

		const ushort TWON_ONEVALUE = 5;
		readonly SimulatedScanner _scanner;

		internal TWAIN(SimulatedScanner scanner)
		{
			_scanner = scanner;
		}

		/// <summary>
		/// Fills a capability from its CSV form; a_szContainer gets the value part. False (and nothing set)
		/// for an unknown capability or type, a container other than TWON_ONEVALUE, or a value that is no number.
		/// </summary>
		public bool CsvToCapability(ref TW_CAPABILITY a_twcapability, ref string a_szContainer, string a_szCsv)
		{
			string[] fields = a_szCsv.Split(',');
			CAP cap;
			TWTY type;
			double number;
			if (fields.Length != 4 || !Enum.TryParse(fields[0], out cap) || fields[1] != "TWON_ONEVALUE"
				|| !Enum.TryParse(fields[2], out type)
				|| !double.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				Log.Info("CsvToCapability: cannot read '" + a_szCsv + "'");
				return false;
			}
			a_twcapability.Cap = (ushort)cap;
			a_twcapability.ConType = TWON_ONEVALUE;
			a_twcapability.Value = a_szContainer = fields[3];
			return true;
		}

		public STS DatCapability(DG a_dg, MSG a_msg, ref TW_CAPABILITY a_twcapability)
		{
			return _scanner.Capability(a_msg, ref a_twcapability);
		}

		/// <summary>
		/// Starts the twain thread, on which the driver works and reports images, then runs the application's main
		/// loop on the calling thread, as the toolkit does on the Mac for the driver's own windows. Returns when
		/// that loop ends.
		/// </summary>
		public void RunTwainThread()
		{
			_scanner.RunThread();
			AppKit.NSApplication.SharedApplication.Run();
		}
	}
}

namespace TWAINWorkingGroupToolkit
{
	using TWAINWorkingGroup;

	public partial class TWAINCSToolkit
	{
		public delegate MSG ReportImage(string a_szTag, string a_szDg, string a_szDat, string a_szMsg, STS a_sts,
			Bitmap a_bitmap, string a_szFile, string a_szTwimageinfo, byte[] a_abImage, int a_iImageOffset);

		readonly SimulatedScanner _scanner;
		readonly TWAIN _twain;
		readonly Action<string> _writeOutput;

		/// <summary>Raised for a device error during a batch, before the batch ends.</summary>
		public event Action<TWAIN.STS, string> eventTwainError;

		/// <summary>
		/// The application's identity is only logged; the window handle, message filter, DSM choice and the
		/// last two callbacks play no part here.
		/// </summary>
		public TWAINCSToolkit(IntPtr a_intptrHwnd, Action<string> a_writeOutput, ReportImage a_reportImage,
			Action<bool> a_setMessageFilter, string a_szManufacturer, string a_szProductFamily, string a_szProductName,
			ushort a_u16ProtocolMajor, ushort a_u16ProtocolMinor, string[] a_aszSupportedGroups, string a_szTwcy,
			string a_szInfo, string a_szTwlg, ushort a_u16MajorNum, ushort a_u16MinorNum, bool a_blUseLegacyDSM,
			bool a_blUseCallbacks, Delegate a_deviceEvent, Delegate a_scanCallback)
		{
			_writeOutput = a_writeOutput ?? delegate { };
			_scanner = new SimulatedScanner(a_reportImage, (sts, text) => eventTwainError?.Invoke(sts, text));
			_twain = new TWAIN(_scanner);
			Log.Info(string.Format("TWAINCSToolkit for {0} / {1} / {2}", a_szManufacturer, a_szProductFamily, a_szProductName));
		}

		public TWAIN Twain() => _twain;

		/// <summary>
		/// Sends one triplet to the scanner. a_szMemref carries the data source identity (GETFIRST, GETNEXT,
		/// OPENDS); a_szStatus gets the status's name.
		/// </summary>
		public STS Send(TWAIN.DG a_dg, TWAIN.DAT a_dat, TWAIN.MSG a_msg, ref string a_szMemref, ref string a_szStatus)
		{
			STS sts = (STS)_scanner.Send(a_dg, a_dat, a_msg, ref a_szMemref);
			a_szStatus = sts.ToString();
			_writeOutput(string.Format("DG_{0}/DAT_{1}/MSG_{2} -> {3}", a_dg, a_dat, a_msg, sts));
			return sts;
		}

		/// <summary>Ends a batch in progress and disables the source.</summary>
		public void StopSession() => _scanner.Stop(false);

		/// <summary>Ends a batch in progress and closes the source.</summary>
		public void CloseDriver() => _scanner.Stop(true);

		/// <summary>Folder for the scanned images, and the number the first image file is named with.</summary>
		public void SetImagePath(string a_szImagePath, int a_iImageCount) => _scanner.SetImagePath(a_szImagePath, a_iImageCount);
	}
}
