// Stand-in for the TWAIN Working Group's C# toolkit (TWAINCS): TWAIN's data groups, data argument
// types, messages and status codes, with TWAIN's own names and values. A condition code is its
// TWCC_ value plus STSCC, as the toolkit folds return and condition codes into one STS.
// The members that 003 calls are in Toolkit.cs; the simulated scanner behind them is in Scanner.cs.
namespace TWAINWorkingGroup
{
	public partial class TWAIN
	{
		public const int STSCC = 0x10000;

		public enum DG : uint { CONTROL = 0x1 }

		public enum DAT : ushort
		{
			CAPABILITY = 0x1, IDENTITY = 0x3, USERINTERFACE = 0x9
		}

		public enum MSG : ushort
		{
			GET = 0x1, GETCURRENT = 0x2, GETFIRST = 0x4, GETNEXT = 0x5, SET = 0x6, RESET = 0x7, OPENDS = 0x401,
			CLOSEDS = 0x402, DISABLEDS = 0x501, ENABLEDS = 0x502, ENDXFER = 0x701, RESETALL = 0xa01
		}

		public enum STS
		{
			SUCCESS = 0, FAILURE = 1, CANCEL = 3, ENDOFLIST = 7, NODS = STSCC + 3, MAXCONNECTIONS = STSCC + 4,
			OPERATIONERROR = STSCC + 5, BADPROTOCOL = STSCC + 9, SEQERROR = STSCC + 11, CAPUNSUPPORTED = STSCC + 13,
			CAPBADOPERATION = STSCC + 14, NOMEDIA = STSCC + 29
		}
	}
}

namespace TWAINWorkingGroupToolkit
{
	using TWAINWorkingGroup;

	public partial class TWAINCSToolkit
	{
		public enum STS
		{
			SUCCESS = TWAIN.STS.SUCCESS, FAILURE = TWAIN.STS.FAILURE, CANCEL = TWAIN.STS.CANCEL,
			ENDOFLIST = TWAIN.STS.ENDOFLIST, MAXCONNECTIONS = TWAIN.STS.MAXCONNECTIONS
		}

		/// <summary>What the report-image callback asks of the driver next.</summary>
		public enum MSG { RESET = TWAIN.MSG.RESET, ENDXFER = TWAIN.MSG.ENDXFER }
	}
}
