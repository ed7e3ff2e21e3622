/*
 * Reads and rewrites the metadata of a JPEG held in a seekable, writable stream by walking its
 * marker segments in place. The readers rewind, collect the segment bodies, take the last body
 * that starts with the XMP prefix, drop the text before its first '<' and parse the rest as XML.
 * AddMetaInfo and AddExif insert new APP1 segments right after the first segment that has a length
 * field, buffering and rewriting the rest of the file. The Modify methods read the current values,
 * delete the matching APP1 segments with RemoveApp1 and then rewrite them, but only when
 * GetCustomMetadata finds existing metadata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace FastFotoCore.ScanJob.MetaData
{
	public class MetaDataEditor
	{
		/// <summary>
		/// Prefix that marks the XMP segment; every packet AddMetaInfo writes starts with it, and
		/// the readers and RemoveApp1 match on it.
		/// </summary>
		private const string _xmpHeader = "http://ns.adobe.com/xap/1.0/\0<?xpacket";

		/// <summary>
		/// Ends inside the begin attribute's quotes: AddMetaInfo writes the three UTF-8 BOM bytes
		/// right after it, and part 2 closes the quote.
		/// </summary>
		private const string _xmpTemplatePart1 = "http://ns.adobe.com/xap/1.0/\0<?xpacket begin='";

		/// <summary>
		/// Filled by string.Format: {0} the rdf:li tag items, {1} padding, {2} the serialized
		/// FFMetaData, {3} the escaped caption, {4} font size, {5} font family. The Bag repeats the
		/// rdf namespace declaration so that GetTags can parse the Bag markup as a document of its
		/// own.
		/// </summary>
		private const string _xmpTemplatePart2 = "' id='W5M0MpCehiHzreSzNTczkc9d'?>" +
			"<x:xmpmeta xmlns:x=\"adobe:ns:meta/\">" +
			"<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">" +
			"<rdf:Description rdf:about=\"\" xmlns:ff=\"http://fastfoto.example/1.0/\">" +
			"<ff:FFMetaData>{2}</ff:FFMetaData>" +
			"<ff:TextCaption><ff:FontSize>{4}</ff:FontSize><ff:FontFamily>{5}</ff:FontFamily></ff:TextCaption>" +
			"</rdf:Description>" +
			"<rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"/>" +
			"<rdf:Description rdf:about=\"\"/>" +
			"<rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\">" +
			"<dc:subject>" +
			"<rdf:Bag xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">" +
				"{0}" +
			"</rdf:Bag>" +
			"</dc:subject>" +
			"<dc:description>" +
				"{3}" +
			"</dc:description>" +
			"</rdf:Description>" +
			"</rdf:RDF>" +
			"</x:xmpmeta>" +
			"{1}" +
			"<?xpacket end = 'w' ?>";

		private const string _liTemplate = "<rdf:li>{0}</rdf:li>";

		private enum App1Type
		{
			Exif,
			Xmp
		}

		/// <summary>
		/// Written verbatim as the start of the Exif segment that AddMetaInfo writes; the 20-byte
		/// ASCII date made from "yyyy:MM:dd HH:mm:ss" plus a NUL follows it.
		/// </summary>
		private static byte[] _dateTimeOriginalTemplate = new byte[] { 
			0xFF, 0xE1, 0x00, 0x48, 0x45, 0x78, 0x69, 0x66, 0x00, 0x00, 0x49, 0x49, 
			0x2A, 0x00, 0x08, 0x00, 0x00, 0x00, 0x01, 0x00, 0x69, 0x87, 0x04, 0x00, 
			0x01, 0x00, 0x00, 0x00, 0x1A, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
			0x01, 0x00, 0x03, 0x90, 0x02, 0x00, 0x14, 0x00, 0x00, 0x00, 0x2C, 0x00, 
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00						
		};

		/// <summary>
		/// AddExif writes this, then one orientation byte, then part 2 and then the 20-byte date,
		/// in that order.
		/// </summary>
		private static byte[] _dateTimeOriginalWithOrientationTemplatePart1 = new byte[] { 
			0xFF, 0xE1, 0x00, 0x54, 0x45, 0x78, 0x69, 0x66, 0x00, 0x00, 0x49, 0x49, 
			0x2A, 0x00, 0x08, 0x00, 0x00, 0x00, 0x02, 0x00, 0x12, 0x01, 0x03, 0x00, 
			0x01, 0x00, 0x00, 0x00
		};
		
		private static byte[] _dateTimeOriginalWithOrientationTemplatePart2 = new byte[] { 
			0x00, 0x00, 0x00, 0x69, 0x87, 0x04, 0x00, 0x01, 0x00, 0x00, 0x00, 0x26, 
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x03, 0x90, 0x02, 
			0x00, 0x14, 0x00, 0x00, 0x00, 0x38, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
			0x00
		};

		private static byte[] _orientationTemplatePart1 = new byte[] { 
			0xFF, 0xE1, 0x00, 0x1E, 0x45, 0x78, 0x69, 0x66, 0x00, 0x00, 0x49, 0x49, 
			0x2A, 0x00, 0x08, 0x00, 0x00, 0x00, 0x01, 0x00, 0x12, 0x01, 0x03, 0x00, 
			0x01, 0x00, 0x00, 0x00
		};
		
		private static byte[] _orientationTemplatePart2 = new byte[] { 
			0x00, 0x00, 0x00
		};

		/// <summary>
		/// Walks the JPEG segments from the current position and returns each segment body decoded
		/// as UTF-8, the encoding AddMetaInfo writes the XMP packet in. It stops at the first byte
		/// that is not a marker, at a short read, or at a length below 2.
		/// </summary>
		static List<string> GetHeaders(Stream stream) {
			var headerStrings = new List<string>();
			var sectionHeader = new byte[2];

			// The walk ends at the first bytes that do not form a marker, which in a normal file
			// is the scan data after the SOS header, so only the segments before the image data
			// are collected.
			while (stream.Position != stream.Length) {
				// 0xFF 0x00 and 0xFF 0xFF are not segment markers, so either pair ends the walk,
				// as a short read does.
				if (stream.Read(sectionHeader, 0, 2) != 2 || sectionHeader[0] != 0xFF || sectionHeader[1] == 0x00 || sectionHeader[1] == 0xFF)
					break;
				var jpegMarker = (JpegMarkers)sectionHeader[1];
				// SOI, EOI and RST0–RST7 stand alone with no length field, so the loop moves
				// straight on to the next two bytes.
				if (jpegMarker == JpegMarkers.SOI || jpegMarker == JpegMarkers.EOI || ((byte)jpegMarker >= 0xD0 && (byte)jpegMarker <= 0xD7))
					continue;

				var sectionLengthBytes = new byte[2];
				if (stream.Read(sectionLengthBytes, 0, 2) != 2)
					break;
				if (BitConverter.IsLittleEndian)
					Array.Reverse(sectionLengthBytes);
				// The big-endian length counts its own two bytes: 0x00 0x10 gives 16 and a 14-byte
				// body. A value of 0 or 1 goes negative and stops the walk.
				long sectionLength = BitConverter.ToUInt16(sectionLengthBytes, 0) - 2;
				if (sectionLength < 0)
					break;

				var blockbytes = new byte[sectionLength];
				if (stream.Read(blockbytes, 0, (int)sectionLength) != sectionLength)
					break;
				var s = System.Text.Encoding.UTF8.GetString(blockbytes);
				headerStrings.Add(s);
			}
			return headerStrings;
		}

		/// <summary>
		/// Gets metadata stored in the image
		/// </summary>
		/// <returns>Metadata. If no metadata stored, null will be returned.</returns>
		public static FFMetaData GetCustomMetadata(Stream stream) {
			stream.Seek(0, SeekOrigin.Begin);
			FFMetaData result = null;
			var headers = GetHeaders(stream);

			// The loop below does not break, so when there are several XMP segments the last one
			// wins.
			string xmpHeader = null;
			foreach (var header in headers)
				if (header.StartsWith(_xmpHeader))
					xmpHeader = header;
			
			if (!string.IsNullOrEmpty(xmpHeader)) {

				// The pattern always succeeds, possibly with an empty match; it removes the
				// namespace prefix and the NUL before "<?xpacket", so LoadXml sees only XML.
				Match match = Regex.Match(xmpHeader, @"[^<]*");
				if (match.Success) {
					xmpHeader = xmpHeader.Remove(0, match.Length);
				}

				string xmpData = string.Empty;
				XmlDocument doc = new XmlDocument();
				// A malformed packet makes LoadXml throw an XmlException, which reaches the
				// caller.
				doc.LoadXml(xmpHeader);
				foreach (XmlNode node in doc.GetElementsByTagName("ff:FFMetaData")) {
					xmpData = node.InnerText;
					break;
				}
				// An empty or missing element leaves null, the same result as no XMP at all;
				// ModifyMetaInfo and ModifyExif treat null as a reason to do nothing.
				if (!string.IsNullOrEmpty(xmpData)) {
					result = FFMetaData.GetFromByte(xmpData);
				}
			}
			return result;
		}

		/// <summary>
		/// Gets tags stored in the image
		/// </summary>
		/// <returns>Array of tags</returns>
		public static string[] GetTags(Stream stream) {
			stream.Seek(0, SeekOrigin.Begin);
			List<string> tags = new List<string>();
			var headers = GetHeaders (stream);
			string xmpHeader = null;
			foreach (var header in headers)
				if (header.StartsWith(_xmpHeader))
					xmpHeader = header;

			if (!string.IsNullOrEmpty(xmpHeader)) {
				Match match = Regex.Match(xmpHeader, @"[^<]*");
				if (match.Success) {
					xmpHeader = xmpHeader.Remove(0, match.Length);
				}

				string xmpTags = string.Empty;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xmpHeader);
				foreach (XmlNode node in doc.GetElementsByTagName("dc:subject")) {
					// InnerXml is the rdf:Bag markup with its own namespace declaration, which is
					// why it can be loaded below as a separate document.
					xmpTags = node.InnerXml;
					break;
				}
				if (string.IsNullOrEmpty(xmpTags)) {
					return tags.ToArray();
				}
				doc.LoadXml(xmpTags); //rdf:Bag
				string tagsBag = string.Empty;
				foreach (XmlNode node in doc.GetElementsByTagName("rdf:Bag")) {
					tagsBag = node.InnerXml;
					break;
				}
				if (string.IsNullOrEmpty(tagsBag)) {
					return tags.ToArray();
				}
				foreach (XmlNode node in doc.GetElementsByTagName("rdf:li")) {
					string tag = node.InnerText;
					// An empty item ends the scan and returns what came before it: the items "a",
					// "", "b" yield ["a"].
					if (string.IsNullOrEmpty(tag)) {
						return tags.ToArray();
					}
					// InnerText has already undone the escaping done by AddMetaInfo.
					tags.Add (tag);
				}
			}
			return tags.ToArray();
		}

		public static FFTextCaption GetTextCaption(Stream stream) {
			stream.Seek(0, SeekOrigin.Begin);
			// Returned as created when there is no XMP segment, so callers get an object even
			// then.
			FFTextCaption textCaption = new FFTextCaption();
			var headers = GetHeaders(stream);
			string xmpHeader = null;
			foreach (var header in headers)
				if (header.StartsWith(_xmpHeader))
					xmpHeader = header;

			if (!string.IsNullOrEmpty(xmpHeader)) {
				Match match = Regex.Match(xmpHeader, @"[^<]*");
				if (match.Success) {
					xmpHeader = xmpHeader.Remove(0, match.Length);
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xmpHeader);
				foreach (XmlNode node in doc.GetElementsByTagName("ff:TextCaption")) {
					foreach (XmlNode child in node.ChildNodes) {
						if (child.Name == "ff:FontSize") {
							string sizeVal = child.InnerText;
							int size = 0;
							// A missing or non-numeric size leaves 0, which is also what
							// AddMetaInfo writes when it gets no caption.
							Int32.TryParse(sizeVal, out size);
							textCaption.fontSize = size;
						}
						if (child.Name == "ff:FontFamily" && !string.IsNullOrEmpty(child.InnerText)) {
							textCaption.fontFamily = child.InnerText;
						}
					}
				}
				foreach (XmlNode node in doc.GetElementsByTagName("dc:description")) {
					// InnerText undoes the escaping done by AddMetaInfo, so a caption written back
					// with new tags is not escaped twice.
					string caption = node.InnerText;
					// There is no break, so the last non-empty description wins, and an empty one
					// keeps the earlier value.
					if (!string.IsNullOrEmpty(caption))
						textCaption.text = caption;
				}
			}
			return textCaption;
		}

		/// <summary>
		/// Method adds metada to an image through ApplicationData1. If an image already has metadata those will be overwritten.
		/// </summary>
		public static void AddMetaInfo(Stream stream, string[] tags, DateTime? dateTime, FFMetaData ffMeta, FFTextCaption ffTextCaption = null) {
			stream.Seek(0, SeekOrigin.Begin);
			var sectionHeader = new byte[2];
			long endPosition = 0;
			// Only the first segment that has a length is located, normally the one right after
			// SOI. Example: a marker at offsets 2–3 and a length of 16 at 4–5 leave Position at 6,
			// so endPosition = 6 − 2 + 16 = 20.
			while (stream.Position != stream.Length) {
				if (stream.Read(sectionHeader, 0, 2) != 2 || sectionHeader[0] != 0xFF || sectionHeader[1] == 0x00 || sectionHeader[1] == 0xFF)
					break;
				var jpegMarker = (JpegMarkers)sectionHeader[1];
				if (jpegMarker == JpegMarkers.SOI || jpegMarker == JpegMarkers.EOI || ((byte)jpegMarker >= 0xD0 && (byte)jpegMarker <= 0xD7))
					continue;

				var sectionLengthBytes = new byte[2];
				if (stream.Read(sectionLengthBytes, 0, 2) != 2)
					break;
				if (BitConverter.IsLittleEndian)
					Array.Reverse(sectionLengthBytes);
				long sectionLength = BitConverter.ToUInt16(sectionLengthBytes, 0);
				endPosition = stream.Position - 2 + sectionLength;
				break;
			}
			if (endPosition <= 0) 
				return;
			// The rest of the file is held in memory and written back after the new segments,
			// which overwrite it in place and make the stream longer.
			byte[] imageBodyBytes = new byte[stream.Length - endPosition];
			stream.Seek(endPosition, SeekOrigin.Begin);
			stream.Read(imageBodyBytes, 0, (int)(stream.Length - endPosition));
			//write to stream
			stream.Seek(endPosition, SeekOrigin.Begin);

			//write date time original
			if (dateTime != null) {
				stream.Write(_dateTimeOriginalTemplate, 0, _dateTimeOriginalTemplate.Length);
				string dateTimeStr = ((DateTime)dateTime).ToString("yyyy:MM:dd HH:mm:ss\0", CultureInfo.InvariantCulture);
				byte[] dateTimeBytes = Encoding.ASCII.GetBytes(dateTimeStr);
				stream.Write(dateTimeBytes, 0, dateTimeBytes.Length);
				endPosition = stream.Position;
			}
				
			string xmpTags = string.Empty;
			// The guard is needed because Aggregate without a seed throws on an empty sequence. In
			// the escaping, & is replaced first so that the entities made by the later
			// replacements are not escaped again: "<" becomes "&lt;", not "&amp;lt;".
			if (tags.Length > 0)
				xmpTags = tags
					.Select(it=> it.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;"))
					.Select(it => string.Format(_liTemplate, it))
					.Aggregate((buf, it) => buf + it);
			
			byte[] part1Bytes = Encoding.ASCII.GetBytes(_xmpTemplatePart1);
			byte[] part2Bytes = null;
			if (ffTextCaption != null) {
				// Without a caption (the else branch), the description and the family are empty
				// and the size is 0.
				string captionStr = ffTextCaption.text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
				// The 2049 spaces go into {1} as XMP padding inside the packet. The packet is UTF-8,
				// as the marker written before it says.
				part2Bytes = Encoding.UTF8.GetBytes(
					string.Format(_xmpTemplatePart2, xmpTags, new string(Enumerable.Repeat(' ', 2049).ToArray()), ffMeta.GetSerializedValue(), captionStr, ffTextCaption.fontSize, ffTextCaption.fontFamily)
					);
			} else {
				part2Bytes = Encoding.UTF8.GetBytes(
					string.Format(_xmpTemplatePart2, xmpTags, new string(Enumerable.Repeat(' ', 2049).ToArray()), ffMeta.GetSerializedValue(), string.Empty, 0, string.Empty)
					);
			}

			//write application section marker
			stream.Write(new byte[] { 0xFF, 0xE1 }, 0, 2);

			//write length
			byte[] lengthBytes = BitConverter.GetBytes((ushort)(2 + part1Bytes.Length + 3 + part2Bytes.Length));
			// The length field counts itself, part 1, the three BOM bytes and part 2; JPEG segment
			// lengths are 16-bit, so this total must stay at or below 65535.
			if (BitConverter.IsLittleEndian)
				Array.Reverse(lengthBytes);
			stream.Write(lengthBytes, 0, 2);

			//write xmp header
			stream.Write(part1Bytes, 0, part1Bytes.Length);
			// UTF-8 prefix
			stream.Write(new byte[] { 0xEF, 0xBB, 0xBF }, 0, 3);
			//write xmp data
			stream.Write(part2Bytes, 0, part2Bytes.Length);

			//write image body bytes
			stream.Write(imageBodyBytes, 0, imageBodyBytes.Length);
			// The order is now SOI, the first segment, the optional Exif date segment, the XMP
			// segment and then the old remainder. Existing APP1 segments stay; the Modify methods
			// remove them first.
			stream.Flush();
		}

		/// <summary>
		/// Method adds Orientation (always) and DateTimeOriginal (only if dateTime is specified) metada to an image through ApplicationData1. If an image already has metadata those will be overwritten.
		/// </summary>
		public static void AddExif(Stream stream, DateTime? dateTime, Orientation orientation) {
			stream.Seek(0, SeekOrigin.Begin);
			var sectionHeader = new byte[2];
			long endPosition = 0;
			// Same search as in AddMetaInfo: the new Exif segment goes right after the first
			// segment that has a length.
			while (stream.Position != stream.Length) {
				if (stream.Read(sectionHeader, 0, 2) != 2 || sectionHeader[0] != 0xFF || sectionHeader[1] == 0x00 || sectionHeader[1] == 0xFF)
					break;

				var jpegMarker = (JpegMarkers)sectionHeader[1];
				if (jpegMarker == JpegMarkers.SOI || jpegMarker == JpegMarkers.EOI || ((byte)jpegMarker >= 0xD0 && (byte)jpegMarker <= 0xD7))
					continue;

				var sectionLengthBytes = new byte[2];
				if (stream.Read(sectionLengthBytes, 0, 2) != 2)
					break;
				if (BitConverter.IsLittleEndian)
					Array.Reverse(sectionLengthBytes);
				long sectionLength = BitConverter.ToUInt16(sectionLengthBytes, 0);
				endPosition = stream.Position - 2 + sectionLength;
				break;
			}
			if (endPosition > 0) {
				byte[] imageBodyBytes = new byte[stream.Length - endPosition];
				stream.Seek(endPosition, SeekOrigin.Begin);
				stream.Read(imageBodyBytes, 0, (int)(stream.Length - endPosition));
				//write to stream
				stream.Seek(endPosition, SeekOrigin.Begin);

				//write
				byte[] orientationBytes = new byte[] {GetOrientationExifNumber(orientation)};
				// The orientation byte comes from GetOrientationExifNumber, so an undefined enum
				// value is written as 1.
				if (dateTime != null) {
					stream.Write(_dateTimeOriginalWithOrientationTemplatePart1, 0, _dateTimeOriginalWithOrientationTemplatePart1.Length);

					stream.Write(orientationBytes, 0, 1);

					stream.Write(_dateTimeOriginalWithOrientationTemplatePart2, 0, _dateTimeOriginalWithOrientationTemplatePart2.Length);

					string dateTimeStr = ((DateTime)dateTime).ToString("yyyy:MM:dd HH:mm:ss\0", CultureInfo.InvariantCulture);
					byte[] dateTimeBytes = Encoding.ASCII.GetBytes(dateTimeStr);
					stream.Write(dateTimeBytes, 0, dateTimeBytes.Length);
				} else {
					stream.Write(_orientationTemplatePart1, 0, _orientationTemplatePart1.Length);

					stream.Write(orientationBytes, 0, 1);

					stream.Write(_orientationTemplatePart2, 0, _orientationTemplatePart2.Length);
				}

				//write image body bytes
				stream.Write(imageBodyBytes, 0, imageBodyBytes.Length);
				stream.Flush();
			}
		}

		public static void ModifyTags(Stream stream, string[] tags) {
			// Both values are read before ModifyMetaInfo deletes the XMP segment they come from;
			// dateTime is passed as null, so no Exif date segment is added.
			var ffMetaData = GetCustomMetadata(stream);
			var textCaption = GetTextCaption(stream);
			ModifyMetaInfo(stream, tags, null, ffMetaData, textCaption);
		}

		public static void ModifyTextCaption(Stream stream, FFTextCaption textCaption) {
			var ffMetaData = GetCustomMetadata(stream);
			string[] tags = GetTags(stream);
			ModifyMetaInfo(stream, tags, null, ffMetaData, textCaption);
		}
		
		public static void ModifyMetaInfo(Stream stream, string[] tags, DateTime? dateTime, FFMetaData ffMetaData, FFTextCaption textCaption) {
			// Images with no existing custom metadata are left unchanged.
			if (GetCustomMetadata(stream) == null)
				return;
			// The old XMP segment is deleted first, so the packet written next does not sit beside
			// it.
			RemoveApp1(stream, App1Type.Xmp);
			MetaDataEditor.AddMetaInfo(stream, tags, dateTime, ffMetaData, textCaption);
		}

		public static void ModifyExif(Stream stream, DateTime? dateTime, Orientation orientation) {
			var ffMetaData = GetCustomMetadata(stream);
			// The guard checks the XMP custom metadata even though only the Exif segments are
			// replaced.
			if (ffMetaData == null)
				return;
			RemoveApp1(stream, App1Type.Exif);
			MetaDataEditor.AddExif(stream, dateTime, orientation);
		}

		public enum Orientation {
			OrientationNone = 1,
			Orientation180 = 3,
			Orientation90 = 6,
			Orientation270 = 8
		}

		static void RemoveApp1(Stream stream, App1Type type) {
			byte[] firstBytes = null;
			byte[] secondBytes = null;
			stream.Seek(0, SeekOrigin.Begin);
			// Walks the segments up to the first bytes that do not form a marker, deletes each
			// APP1 segment whose body starts with the chosen prefix, and restarts from offset 0
			// after each deletion.
			while (stream.Position < stream.Length)
			{
				var sectionHeader = new byte[2];
				if (stream.Read(sectionHeader, 0, 2) != 2 || sectionHeader[0] != 0xFF || sectionHeader[1] == 0x00 || sectionHeader[1] == 0xFF)
					break;
				var jpegMarker = (JpegMarkers)sectionHeader[1];
				if (jpegMarker == JpegMarkers.SOI || jpegMarker == JpegMarkers.EOI || ((byte)jpegMarker >= 0xD0 && (byte)jpegMarker <= 0xD7))
					continue;
				if (jpegMarker == JpegMarkers.APP1)
				{
					{
						long position = stream.Position;
						var sectionLengthBytes = new byte[2];
						if (stream.Read(sectionLengthBytes, 0, 2) != 2)
							break;
						if (BitConverter.IsLittleEndian)
							Array.Reverse(sectionLengthBytes);
						long sectionLength = BitConverter.ToUInt16(sectionLengthBytes, 0) - 2;
						if (sectionLength < 0)
							break;

						var blockbytes = new byte[sectionLength];
						if (stream.Read(blockbytes, 0, (int)sectionLength) != sectionLength)
							break;
						// ASCII turns non-ASCII bytes into '?', but both prefixes are ASCII, so
						// the StartsWith test is unaffected.
						var s = System.Text.Encoding.ASCII.GetString(blockbytes);
						string equalsTo = string.Empty;
						if (type == App1Type.Exif)
							equalsTo = "Exif";
						else if (type == App1Type.Xmp)
							equalsTo = _xmpHeader;
						if (s == null || !s.StartsWith(equalsTo))
						{
							stream.Seek(position,SeekOrigin.Begin);
							var blockLength = ReadSectionLength(stream);
							// ReadSectionLength leaves the stream just past the length field, so
							// the body still to skip is the length minus 2.
							stream.Seek(blockLength - 2, SeekOrigin.Current);
						}
						else
						{
							stream.Seek(position,SeekOrigin.Begin);
							// Offset of the segment's 0xFF byte. Example: an APP1 at offset 20
							// with length 100 gives len = 20 and end = 24 − 2 + 100 = 122, so
							// bytes 20–121 are cut.
							long len = stream.Position - 2;
							long end = GetPositionToSections(stream);
							// The prefix is read again at each deletion, since a later match may
							// start at another offset.
							firstBytes = new byte[len];
							stream.Seek(0, SeekOrigin.Begin);
							stream.Read(firstBytes, 0, firstBytes.Length);

							secondBytes = new byte[stream.Length - end];
							stream.Seek(end, SeekOrigin.Begin);
							stream.Read(secondBytes, 0, secondBytes.Length);
							// The stream is truncated and rebuilt from the prefix and the
							// remainder, then rewound so that the walk starts again at SOI.
							stream.SetLength(0);
							stream.Seek(0, SeekOrigin.Begin);
							stream.Write(firstBytes, 0, firstBytes.Length);
							stream.Write(secondBytes, 0, secondBytes.Length);
							stream.Seek(0, SeekOrigin.Begin);
						}
					}
				} else {
					var blockLength = ReadSectionLength(stream);
					stream.Seek(blockLength-2, SeekOrigin.Current);
				}
			}
		}

		/// <summary>
		/// Unknown values fall through to the default case and give 1.
		/// </summary>
		static byte GetOrientationExifNumber(Orientation orientation) {
			switch(orientation) {
			default:
			case Orientation.OrientationNone:
				return 1;
			case Orientation.Orientation90:
				return 6;
			case Orientation.Orientation270:
				return 8;
			case Orientation.Orientation180:
				return 3;
			}
		}

		/// <summary>
		/// Returns the big-endian length, which includes its own two bytes, or 0 on a short read.
		/// </summary>
		static long ReadSectionLength(Stream stream){
			var sectionLengthBytes = new byte[2];
			if (stream.Read(sectionLengthBytes, 0, 2) != 2)
				return 0;
			if (BitConverter.IsLittleEndian)
				Array.Reverse(sectionLengthBytes);
			long sectionLength = BitConverter.ToUInt16(sectionLengthBytes, 0);
			return sectionLength;
		}

		/// <summary>
		/// Expects the stream to be at a length field and returns the offset just past the end of
		/// that segment.
		/// </summary>
		static long GetPositionToSections(Stream stream) {
			long sectionLength = ReadSectionLength(stream);
			return stream.Position - 2 + sectionLength;
		}
	}
}
