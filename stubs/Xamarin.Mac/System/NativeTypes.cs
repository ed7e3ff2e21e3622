// Stand-in for Xamarin.Mac's native-sized numbers in namespace System: nfloat, nint and nuint,
// all 64-bit here. Conversions go the way the app's code uses them (widening ones implicit).
// Mono's JIT treats System.nint/nuint/nfloat in an assembly named Xamarin.Mac as native numbers
// and expects their one field to be called "v".
namespace System
{
	public struct nfloat : IComparable, IComparable<nfloat>, IEquatable<nfloat>, IFormattable
	{
		readonly double v;
		public double Value => v;
		public nfloat (double v) { this.v = v; }
		public nfloat (float v) { this.v = v; }

		public static implicit operator nfloat (float v) => new nfloat (v);
		public static implicit operator nfloat (int v) => new nfloat (v);
		public static explicit operator nfloat (double v) => new nfloat (v);
		public static implicit operator double (nfloat v) => v.Value;
		public static explicit operator long (nfloat v) => (long) v.Value;

		public static nfloat operator + (nfloat a, nfloat b) => new nfloat (a.Value + b.Value);
		public static nfloat operator - (nfloat a, nfloat b) => new nfloat (a.Value - b.Value);
		public static nfloat operator * (nfloat a, nfloat b) => new nfloat (a.Value * b.Value);
		public static nfloat operator / (nfloat a, nfloat b) => new nfloat (a.Value / b.Value);
		public static bool operator == (nfloat a, nfloat b) => a.Value == b.Value;
		public static bool operator != (nfloat a, nfloat b) => a.Value != b.Value;
		public static bool operator < (nfloat a, nfloat b) => a.Value < b.Value;
		public static bool operator > (nfloat a, nfloat b) => a.Value > b.Value;

		/// <summary>
		/// Any argument that is not an nfloat, null included, gives 1 here, in nint and nuint
		/// alike; Xamarin.Mac returns 1 only for null and throws ArgumentException for another
		/// type.
		/// </summary>
		public int CompareTo (object o) => o is nfloat n ? Value.CompareTo (n.Value) : 1;
		public int CompareTo (nfloat o) => Value.CompareTo (o.Value);
		public bool Equals (nfloat o) => Value == o.Value;
		public override bool Equals (object o) => o is nfloat n && n.Value == Value;
		public override int GetHashCode () => Value.GetHashCode ();
		public override string ToString () => Value.ToString ();
		public string ToString (string format, IFormatProvider provider) => Value.ToString (format, provider);
	}

	public struct nint : IComparable, IComparable<nint>, IEquatable<nint>, IFormattable
	{
		readonly long v;
		public long Value => v;
		public nint (long v) { this.v = v; }
		public nint (int v) { this.v = v; }

		public static implicit operator nint (int v) => new nint (v);
		public static implicit operator nint (long v) => new nint (v);
		public static implicit operator long (nint v) => v.Value;
		public static explicit operator int (nint v) => (int) v.Value;

		public static nint operator + (nint a, nint b) => new nint (a.Value + b.Value);
		public static bool operator == (nint a, nint b) => a.Value == b.Value;
		public static bool operator != (nint a, nint b) => a.Value != b.Value;
		public static bool operator < (nint a, nint b) => a.Value < b.Value;
		public static bool operator > (nint a, nint b) => a.Value > b.Value;
		public static bool operator <= (nint a, nint b) => a.Value <= b.Value;
		public static bool operator >= (nint a, nint b) => a.Value >= b.Value;

		public int CompareTo (object o) => o is nint n ? Value.CompareTo (n.Value) : 1;
		public int CompareTo (nint o) => Value.CompareTo (o.Value);
		public bool Equals (nint o) => Value == o.Value;
		public override bool Equals (object o) => o is nint n && n.Value == Value;
		public override int GetHashCode () => Value.GetHashCode ();
		public override string ToString () => Value.ToString ();
		public string ToString (string format, IFormatProvider provider) => Value.ToString (format, provider);
	}

	public struct nuint : IComparable, IComparable<nuint>, IEquatable<nuint>, IFormattable
	{
		readonly ulong v;
		public ulong Value => v;
		public nuint (ulong v) { this.v = v; }
		public nuint (uint v) { this.v = v; }

		public static implicit operator nuint (uint v) => new nuint (v);
		public static implicit operator nuint (ulong v) => new nuint (v);

		public static nuint operator ++ (nuint a) => new nuint (a.Value + 1);
		public static bool operator == (nuint a, nuint b) => a.Value == b.Value;
		public static bool operator != (nuint a, nuint b) => a.Value != b.Value;
		public static bool operator < (nuint a, nuint b) => a.Value < b.Value;
		public static bool operator > (nuint a, nuint b) => a.Value > b.Value;

		public int CompareTo (object o) => o is nuint n ? Value.CompareTo (n.Value) : 1;
		public int CompareTo (nuint o) => Value.CompareTo (o.Value);
		public bool Equals (nuint o) => Value == o.Value;
		public override bool Equals (object o) => o is nuint n && n.Value == Value;
		public override int GetHashCode () => Value.GetHashCode ();
		public override string ToString () => Value.ToString ();
		public string ToString (string format, IFormatProvider provider) => Value.ToString (format, provider);
	}
}
