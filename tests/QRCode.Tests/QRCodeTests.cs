/*
 * Tests the QRCode control end to end: a test builds a control through NewQRCode, renders it with
 * saveToFile or by painting it on a shown form, reads the image back with ZXing, and compares the
 * decoded text, the image format or size, or the decoder's metadata with what the settings should
 * produce. That metadata includes the error correction level, the symbology identifier, the
 * structured append fields and the raw codewords. SaveAndDecode and PaintedVersion are the shared
 * helpers, and PaintedVersion relies on getCurrentX being the margin plus the symbol width after a
 * render. Temporary image files come from Path.GetTempFileName and are deleted after decoding.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using ZXing;

// Mono's Windows Forms and GDI+ are not safe to use from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Barcode.QRCode2.Tests
{
	public class QRCodeTests
	{
		/// <summary>
		/// A control whose modules are large enough for error correction to read through the
		/// trial mark, which paint may draw over the middle of the symbol.
		/// </summary>
		internal static QRCode NewQRCode(string code)
		{
			QRCode qr = new QRCode();
			qr.Code = code;
			qr.ModuleSize = 8;
			return qr;
		}

		internal static Result Decode(Bitmap bitmap)
		{
			BarcodeReader reader = new BarcodeReader();
			// Limiting the reader to QR Code and asking it to try harder keeps other formats out
			// and lets it search the whole image; Decode returns null when no symbol is found,
			// which VersionIsChosenForValue relies on.
			reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };
			reader.Options.TryHarder = true;
			return reader.Decode(bitmap);
		}

		internal static Result Decode(string file)
		{
			// The bitmap is disposed right after decoding, so GDI+ no longer holds the file open
			// when the caller deletes it.
			using (Bitmap bitmap = new Bitmap(file))
				return Decode(bitmap);
		}

		/// <summary>Saves the symbol as PNG and reads it back.</summary>
		internal static Result SaveAndDecode(QRCode qr)
		{
			// GetTempFileName creates an empty file, which saveToFile then writes the PNG into.
			string file = Path.GetTempFileName();
			qr.saveToFile(file, "PNG");
			Result result = Decode(file);
			File.Delete(file);
			return result;
		}

		/// <summary>Version of the last painted symbol, from its size in modules; 0 when none was painted.</summary>
		private static int PaintedVersion(QRCode qr)
		{
			if (qr.getCurrentX() == 0) return 0;
			// A symbol of version v has 17 + 4v modules a side, so with margin 12 and module size
			// 6 a width of 138 gives (138 - 12) / 6 = 21 modules and (21 - 17) / 4 = version 1.
			return ((qr.getCurrentX() - qr.Margin) / qr.ModuleSize - 17) / 4;
		}

		[Fact]
		public void ControlOnFormPaintsSymbol()
		{
			using (Form form = new Form())
			{
				QRCode qr = NewQRCode("HELLO FORM");
				qr.Size = new Size(300, 300);
				form.ClientSize = qr.Size;
				form.Controls.Add(qr);
				// Show creates the window and DoEvents processes its pending messages, so the
				// control is laid out and has a handle before DrawToBitmap asks it to paint.
				form.Show();
				Application.DoEvents();
				using (Bitmap bitmap = new Bitmap(300, 300))
				{
					qr.DrawToBitmap(bitmap, new Rectangle(0, 0, 300, 300));
					Assert.Equal("HELLO FORM", Decode(bitmap).Text);
				}
			}
		}

		public static IEnumerable<object[]> Formats()
		{
			// The names are passed to saveToFile as written; the lower-case "jpg" row expects the
			// same JPEG output as "JPEG".
			yield return new object[] { "PNG", ImageFormat.Png };
			yield return new object[] { "GIF", ImageFormat.Gif };
			yield return new object[] { "JPEG", ImageFormat.Jpeg };
			yield return new object[] { "BMP", ImageFormat.Bmp };
			yield return new object[] { "jpg", ImageFormat.Jpeg };
		}

		[Theory]
		[MemberData(nameof(Formats))]
		public void SavedImageHasFormatAndDecodesToCode(string format, ImageFormat expected)
		{
			QRCode qr = NewQRCode("Hello QR 12345");
			string file = Path.GetTempFileName();
			Assert.True(qr.saveToFile(file, format));
			using (Bitmap bitmap = new Bitmap(file))
			{
				// Formats are compared by Guid, which the bitmap's RawFormat carries for the file
				// it was read from.
				Assert.Equal(expected.Guid, bitmap.RawFormat.Guid);
				Assert.Equal("Hello QR 12345", Decode(bitmap).Text);
			}
			File.Delete(file);
		}

		[Fact]
		public void SaveRefusesUnknownFormat()
		{
			string file = Path.GetTempFileName();
			// The empty file GetTempFileName made is removed first, so the File.Exists check shows
			// that an unknown format writes nothing.
			File.Delete(file);
			Assert.False(NewQRCode("Hello QR 12345").saveToFile(file, "TIFF"));
			Assert.False(File.Exists(file));
		}

		[Fact]
		public void SavedImageGrowsToFitSymbol()
		{
			QRCode qr = NewQRCode(new string('a', 100));
			// No symbol fits 50 pixels at 8 pixels a module, since the smallest has 21 modules, so
			// the saved image takes the size reached while painting, getCurrentX by getCurrentY,
			// instead of the control's size.
			qr.Size = new Size(50, 50);
			string file = Path.GetTempFileName();
			qr.saveToFile(file, "PNG");
			using (Bitmap bitmap = new Bitmap(file))
			{
				Assert.Equal(new Size(qr.getCurrentX(), qr.getCurrentY()), bitmap.Size);
				Assert.True(bitmap.Width > 50);
				Assert.Equal(new string('a', 100), Decode(bitmap).Text);
			}
			File.Delete(file);
		}

		public static IEnumerable<object[]> Encodings()
		{
			// In the AUTO and KANJI rows the expected text differs from the input in the last two
			// characters, so those rows check the decoder's reading of the kanji segment rather
			// than a plain round trip; the AUTO row mixes capitals, digits, lower-case letters and
			// those characters in one value.
			yield return new object[] { QRCode.ENC_AUTO, "ABCDEFGH12345678901234567890abc\u935F\uE4AA", "ABCDEFGH12345678901234567890abc\u70B9\u8317" };
			yield return new object[] { QRCode.ENC_NUMERIC, "01234567890", "01234567890" };
			yield return new object[] { QRCode.ENC_ALPHA, "HELLO WORLD $%*+-./:", "HELLO WORLD $%*+-./:" };
			yield return new object[] { QRCode.ENC_BYTE, "hello, world!", "hello, world!" };
			yield return new object[] { QRCode.ENC_KANJI, "\u935F\uE4AA", "\u70B9\u8317" };
		}

		[Theory]
		[MemberData(nameof(Encodings))]
		public void EncodingModeDecodesToValue(int encoding, string code, string expected)
		{
			QRCode qr = NewQRCode(code);
			qr.Encoding = encoding;
			Assert.Equal(expected, SaveAndDecode(qr).Text);
		}

		[Fact]
		public void AutoEncodingGivesNoSymbolForCharacterNoModeHolds()
		{
			// U+0416 is above 255 and no Shift-JIS kanji value.
			QRCode qr = NewQRCode("A\u0416");
			string file = Path.GetTempFileName();
			// The save runs on a task bounded to ten seconds, so a save that never returns fails
			// the test instead of stopping the run; it must then report false.
			Task<bool> save = Task.Run(() => qr.saveToFile(file, "PNG"));
			Assert.True(save.Wait(10000));
			Assert.False(save.Result);
			File.Delete(file);
		}

		public static IEnumerable<object[]> Levels()
		{
			yield return new object[] { QRCode.CORRECTION_LEVEL_L, "L" };
			yield return new object[] { QRCode.CORRECTION_LEVEL_M, "M" };
			yield return new object[] { QRCode.CORRECTION_LEVEL_Q, "Q" };
			yield return new object[] { QRCode.CORRECTION_LEVEL_H, "H" };
		}

		[Theory]
		[MemberData(nameof(Levels))]
		public void ErrorCorrectionLevelReachesSymbol(int level, string expected)
		{
			QRCode qr = NewQRCode("LEVEL TEST 0123456789");
			qr.ErrorCorrectionLevel = level;
			Result result = SaveAndDecode(qr);
			Assert.Equal("LEVEL TEST 0123456789", result.Text);
			// The decoder names the level by its letter, which must match the level the control
			// was set to.
			Assert.Equal(expected, result.ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL].ToString());
		}

		[Theory]
		[InlineData(5, true, 10, 5)]      // the preferred version, when the value fits
		[InlineData(40, true, 10, 40)]    // the preferred version 40
		[InlineData(1, true, 230, 9)]     // the most that fits below the count-width change
		[InlineData(1, true, 231, 10)]    // across the change at version 10
		[InlineData(1, true, 1368, 27)]   // across the change at version 27
		[InlineData(1, true, 2953, 40)]   // up to version 40
		[InlineData(1, true, 2954, 0)]    // too long for version 40: no symbol
		[InlineData(3, false, 54, 0)]     // a few bits over the preferred version: no symbol
		public void VersionIsChosenForValue(int preferred, bool auto, int length, int expected)
		{
			// Each 'a' is one byte, so length is the byte count that decides the version, and
			// PaintedVersion reads the chosen version back from the painted width.
			QRCode qr = NewQRCode(new string('a', length));
			qr.PreferredVersion = preferred;
			qr.AutoConfigurate = auto;
			string file = Path.GetTempFileName();
			bool saved = qr.saveToFile(file, "PNG");
			Result result = Decode(file);
			File.Delete(file);
			Assert.Equal(expected != 0, saved);
			Assert.Equal(expected, PaintedVersion(qr));
			// With no symbol the reader finds nothing and returns null; otherwise the whole value
			// must come back.
			if (expected == 0) Assert.Null(result);
			else Assert.Equal(qr.Code, result.Text);
		}

		[Fact]
		public void EciWritesDesignator()
		{
			// The chars are the UTF-8 bytes of the expected text, one byte per char; ECI 26 names
			// UTF-8, so the decoder joins each pair into one character, and ]Q2 is the identifier
			// of a symbol carrying an ECI designator.
			QRCode qr = NewQRCode("\u00C3\u00A9t\u00C3\u00A9");
			qr.ECI = 26;
			Result result = SaveAndDecode(qr);
			Assert.Equal("\u00E9t\u00E9", result.Text);
			Assert.Equal("]Q2", result.ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER]);
		}

		[Fact]
		public void Fnc1FirstMarksGs1()
		{
			// FNC1 in first position marks GS1 data, which the decoder reports as identifier ]Q3
			// while the text comes back unchanged.
			QRCode qr = NewQRCode("01095011010209171719050810ABCD1234");
			qr.Fnc1Mode = QRCode.FNC1_MODE_FIRST;
			Result result = SaveAndDecode(qr);
			Assert.Equal("01095011010209171719050810ABCD1234", result.Text);
			Assert.Equal("]Q3", result.ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER]);
		}

		[Fact]
		public void Fnc1SecondWritesApplicationIndicator()
		{
			// ZXing.Net reads no application indicator after the FNC1 second mode. 0x99 reads to it
			// as two more FNC1 second indicators, so the value still decodes, and the raw
			// codewords show the mode and the indicator.
			QRCode qr = NewQRCode("AIM DATA 123");
			qr.Fnc1Mode = QRCode.FNC1_MODE_SECOND;
			qr.ApplicationIndicator = 0x99;
			Result result = SaveAndDecode(qr);
			Assert.Equal("AIM DATA 123", result.Text);
			Assert.Equal("]Q5", result.ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER]);
			// The first twelve bits are the FNC1 second mode indicator 9 and the indicator 0x99:
			// byte 0 is 0x99 and the top half of byte 1 is 9, so (0x99 << 4) | 9 gives 0x999.
			Assert.Equal(0x999, (result.RawBytes[0] << 4) | (result.RawBytes[1] >> 4));
		}

		[Fact]
		public void StructuredAppendWritesSequenceAndParity()
		{
			QRCode qr = NewQRCode("PART TWO");
			qr.StructuredAppend = true;
			qr.StructuredAppendIndex = 2;
			qr.StructuredAppendCounter = 3;
			Result result = SaveAndDecode(qr);
			int parity = 0;
			// The parity must equal the XOR of every character of the data.
			foreach (char ch in "PART TWO") parity ^= ch;
			Assert.Equal("PART TWO", result.Text);
			// Index 2 with a counter of 3 is expected as 0x12: the high half is the index less
			// one, the low half the counter less one.
			Assert.Equal((1 << 4) | 2, result.ResultMetadata[ResultMetadataType.STRUCTURED_APPEND_SEQUENCE]);
			Assert.Equal(parity, result.ResultMetadata[ResultMetadataType.STRUCTURED_APPEND_PARITY]);
		}

		[Fact]
		public void TildeEscapesAreProcessed()
		{
			// ~~ gives one tilde and ~d065 gives character 65, 'A', so "a~~b~d065c" reads as
			// "a~bAc".
			QRCode qr = NewQRCode("a~~b~d065c");
			qr.ProcessTilde = true;
			Assert.Equal("a~bAc", SaveAndDecode(qr).Text);
		}

		[Fact]
		public void TildeEciWritesDesignatorInPlace()
		{
			// ~e000026 puts an ECI designator for 26 at that point, so the two bytes after it are
			// read as UTF-8 and join into one character while the leading A stays as it is.
			QRCode qr = NewQRCode("A~e000026\u00C3\u00A9");
			qr.ProcessTilde = true;
			Result result = SaveAndDecode(qr);
			Assert.Equal("A\u00E9", result.Text);
			Assert.Equal("]Q2", result.ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER]);
		}

		[Fact]
		public void BinaryCodeIsEncodedInsteadOfCode()
		{
			QRCode qr = NewQRCode("ignored");
			// BinaryCode takes the place of Code, and its values reach both ends of the byte
			// range; the raw byte segment is compared because it does not depend on the character
			// set the decoder picks for the text.
			qr.BinaryCode = new int[] { 0, 1, 127, 128, 200, 255 };
			Result result = SaveAndDecode(qr);
			IList<byte[]> segments = (IList<byte[]>)result.ResultMetadata[ResultMetadataType.BYTE_SEGMENTS];
			Assert.Equal(new byte[] { 0, 1, 127, 128, 200, 255 }, segments[0]);
		}

		[Fact]
		public void AppearanceSettingsShapeImage()
		{
			QRCode qr = NewQRCode("COLORS");
			qr.ModuleSize = 6;
			qr.Margin = 12;
			qr.BarForeColor = Color.Blue;
			qr.BarBackColor = Color.Yellow;
			string file = Path.GetTempFileName();
			qr.saveToFile(file, "PNG");
			using (Bitmap bitmap = new Bitmap(file))
			{
				// 12 + 21 × 6 = 138: a version 1 symbol of 21 modules after the 12-pixel margin.
				Assert.Equal(12 + 21 * 6, qr.getCurrentX());
				// The finders' outer corners are dark and their inner rings light; the symbol ends
				// 21 modules of 6 pixels after the margin.
				Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(12, 12 + 14 * 6).ToArgb());
				// Column 1, row 15 lies in the light ring of the lower-left finder, whose corner
				// at column 0, row 14 is checked above.
				Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(12 + 6, 12 + 15 * 6).ToArgb());
				// The last pixel of column 20, row 6 is the bottom-right corner of the top-right
				// finder; the next pixel to the right lies past the symbol and shows the
				// background color.
				Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(12 + 21 * 6 - 1, 12 + 6 * 6).ToArgb());
				Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(12 + 21 * 6, 12 + 6 * 6).ToArgb());
				Assert.Equal("COLORS", Decode(bitmap).Text);
			}
			File.Delete(file);
		}
	}
}
