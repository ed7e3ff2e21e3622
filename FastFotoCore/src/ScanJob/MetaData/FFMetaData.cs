/*
 * Packs five photo flags into one byte written as two hex digits and reads them back; dateTag is
 * not part of the packed value.
 */
using System;
using System.Globalization;

namespace FastFotoCore.ScanJob.MetaData {
	public class FFMetaData {
		public bool isRedEyes = false;
		public bool isAutoEnh = false;
		public bool isColorRestorated = false;
		public bool isScanned = false;
		public bool isBack = false;
		public string dateTag = string.Empty;

		public string GetSerializedValue () {

			byte value = 0;

			// Bits 4 to 0 hold red-eye, auto-enhance, color restore, scanned and back; for example
			// isAutoEnh and isBack give 8 + 1 = 9, serialized as "09".
			value = (byte) ((Convert.ToInt64 (this.isRedEyes) << 4) |
				(Convert.ToInt64 (this.isAutoEnh) << 3) |
				(Convert.ToInt64 (this.isColorRestorated) << 2) |
				(Convert.ToInt64 (this.isScanned) << 1) |
				(Convert.ToInt64 (this.isBack) << 0));

			return $"{value:x2}";
		}

		public static FFMetaData GetFromByte (string serializedValue) {
			FFMetaData metaData = new FFMetaData ();
			byte value;
			// Text that is not a valid hex byte leaves every flag false.
			if (Byte.TryParse (serializedValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) {
				metaData.isRedEyes = Convert.ToBoolean ((value >> 4) & 1);
				metaData.isAutoEnh = Convert.ToBoolean ((value >> 3) & 1);
				metaData.isColorRestorated = Convert.ToBoolean ((value >> 2) & 1);
				metaData.isScanned = Convert.ToBoolean ((value >> 1) & 1);
				metaData.isBack = Convert.ToBoolean ((value >> 0) & 1);
			}
			return metaData;
		}
	}
}
