/*
 * Builds a QR Code symbol from a text or integer value and draws it on a Windows Forms control or
 * saves it to an image file. The value is optionally tilde-processed, then BuildSymbol turns it
 * into a bit stream: a structured append header, an ECI header, an FNC1 header, then numeric,
 * alphanumeric, byte or kanji segments. With autoConfigurate on, BuildSymbol then picks the
 * smallest version from the preferred one upward that holds the stream. BuildDataCodewords splits
 * the codewords into blocks, adds error correction and interleaves them for a QRMatrix to place
 * and mask. Every paint, including the ones saveToFile issues, rebuilds the symbol from the
 * current property values before drawing. The static tables are indexed by version minus one and
 * by correction level, so the level constants and the row orders must stay aligned.
 */
using System;
using System.Text;
using System.Timers;
using System.Drawing;
using System.Web;

namespace Barcode.QRCode2
{
	/** <summary> QRCode class creates a barcode object, encodes a value in ENC_NUMERIC, ENC_ALPHA, ENC_BYTE, ENC_KANJI or ENC_AUTO and shows it. 
	*
	* Structured append is also supported.
	*
	* The structured append information is one symbol inside a structured symbol.
	*
	*/
	public class QRCode : System.Windows.Forms.Control
	{

		/** <summary>Margin around the barcode. For control not for barcode generation</summary> */
		private int margin = 30;

		//Structured Append

		protected bool structuredAppend = false;
		/// <summary>
		/// Total number of symbols in a structured append sequence. WriteStructuredAppend writes it
		/// minus one in four bits, so 1 to 16 become 0 to 15.
		/// </summary>
		protected int structuredAppendCounter = 1;
		/// <summary>
		/// Position of this symbol in the sequence, counted from 1 and also written minus one in
		/// four bits. For the third of five symbols the header carries 2 and then 4.
		/// </summary>
		protected int structuredAppendIndex = 1;

		/** <summary>If true the ~ character is processed</summary> */
		protected bool processTilde = false;

		/** <summary>Redraw flag.</summary> */
		protected bool redraw = true;

		/** <summary>Random numbers generator used to add the DEMO text.</summary> */
		private Random random = new Random();


		/** <summary>Current X coordinate (column) where the barcode is being drawn or was drawn.</summary> */
		private int currentX = 0;

		/** <summary>Current Y coordinate (row) where the barcode is being drawn or was drawn.</summary> */
		private int currentY = 0;

		/** <summary>Size of a white or black square in pixels representing a module</summary> */
		private int moduleSize = 4;

		/** <summary>Color of the black modules (squares) that represent black bits in the QR code. </summary> */
		private Color barForeColor = Color.Black;

		/** <summary>Background color (the color of the white modules).</summary> */
		private Color barBackColor = Color.White;

		/** <summary>Version used to encode the value.</summary> */
		protected int selectedVersion = -1;

		/** <summary>Preferred version to encode (1 to 40)</summary> */
		protected int preferredVersion = 1;

		/** <summary>Array holding, at the position of each ~e placeholder in the processed value, its ECI value.</summary> */
		protected int[] controlChars = null;

		/** <summary>Indicates no control character. Used to fill controlChars array.</summary> */
		private static int NoControlChar = -1;

		/** <summary>Extended channel Interpretation or -1 (no ECI).</summary> */
		protected int eci = -1;

		/** <summary>If true it will increase the version if value does not fit. </summary> */
		protected bool autoConfigurate = true;


		/** <summary>Alphanumeric characters values.</summary> */
		private string[][] alphanumericValues = { new string[] {"0","0" }, new string[] { "6", "6" }		  , new string[] {"C", "12" }		  , new string[] {"I", "18" }		  , new string[] {"O", "24" }		  , new string[] {"U", "30" } 			  , new string[] {"SP", "36" }			  , new string[] {".", "42" }
																																  , new string[] {"1","1" }, new string[] { "7", "7" }			  , new string[] {"D", "13" }		  , new string[] {"J", "19" }		  , new string[] {"P", "25" } 			  , new string[] {"V", "31" }			  , new string[] {"$", "37" }			  , new string[] {"/", "43" }
																																  , new string[] {"2","2" }, new string[] { "8", "8" }			  , new string[] {"E", "14" }		  , new string[] {"K", "20" }		  , new string[] {"Q", "26" } 			  , new string[] {"W", "32" }			  , new string[] {"%", "38" }			  , new string[] {":", "44" }
																																  , new string[] {"3","3" }, new string[] { "9", "9" }			  , new string[] {"F", "15" }		  , new string[] {"L", "21" }		  , new string[] {"R", "27" } 			  , new string[] {"X", "33" }			  , new string[] {"*", "39" }
																																  , new string[] {"4","4" }, new string[] { "A", "10" }			  , new string[] {"G", "16" }		  , new string[] {"M", "22" }		  , new string[] {"S", "28" } 			  , new string[] {"Y", "34" }			  , new string[] {"+", "40" }
																																  , new string[] {"5","5" }, new string[] { "B", "11" }			  , new string[] {"H", "17" }		  , new string[] {"N", "23" }		  , new string[] {"T", "29" } 			  , new string[] {"Z", "35" }			  , new string[] {"-", "41" }
		};

		/** <summary>Value to encode</summary> */
		private string code = "";

		/** <summary>Value to encode (binary)</summary> */
		protected int[] codeBinary = null;

		/** <summary>Interpretation mode.
		* Possible values: <b>ENC_ALPHA, ENC_NUMERIC, ENC_BYTE, ENC_KANJI or ENC_AUTO</b></summary> */
		protected int encoding = ENC_AUTO;

		/// <summary>
		/// Encoding choices compared by BuildSymbol and EncodeAuto. EncodeAuto stores these values
		/// in its per-character mode array next to ModeEci, which is 7, so none of them may be
		/// changed to 7.
		/// </summary>
		public static int ENC_ALPHA = 0;
		public static int ENC_BYTE = 1;
		public static int ENC_NUMERIC = 2;
		public static int ENC_KANJI = 3;
		/// <summary>
		/// Besides meaning automatic selection, ENC_AUTO is the state inside EncodeAuto in which
		/// the next character decides its mode afresh.
		/// </summary>
		public static int ENC_AUTO = 4;
		/// <summary>
		/// FNC1 settings read by BuildSymbol: FNC1_MODE_NO writes nothing, FNC1_MODE_FIRST writes
		/// the four-bit indicator 5 alone, and FNC1_MODE_SECOND writes indicator 9 followed by
		/// ApplicationIndicator.
		/// </summary>
		public static int FNC1_MODE_NO = 0;
		public static int FNC1_MODE_FIRST = 1;
		public static int FNC1_MODE_SECOND = 2;

		/* FNC1 Mode:
    				FNC1_MODE_NO = No FNC1 (Normal Symbol)
    				FNC1_MODE_FIRST = (GS1) The data contains one or more GS1 codes (e.g. GTIN)
    				FNC1_MODE_SECOND = The data contains one or more AIM codes
					*/
		private int fnc1Mode = FNC1_MODE_NO;

		/// <summary>
		/// Written as an eight-bit value right after the mode 9 indicator, and only when fnc1Mode
		/// is FNC1_MODE_SECOND.
		/// </summary>
		private byte applicationIndicator = 0;

		/** <summary>Barcode matrix. Internal binary representation of the barcode.</summary> */
		internal QRMatrix symbol = null;

		/** <summary>Column of the version table holding the size of the symbol in modules.</summary> */
		private static int SizeColumn = 1;

		/** <summary>Version table.</summary> */
		private int[][] versionTable = new int[][] {new int[] {1, 21, 202, 31, 208, 26, 0}
														  , new int[] {2, 25, 235, 31, 359, 44, 7}
														  , new int[] {3, 29, 243, 31, 567, 70, 7}
														  , new int[] {4, 33, 251, 31, 807, 100, 7}
														  , new int[] {5, 37, 259, 31, 1079, 134, 7}
														  , new int[] {6, 41, 267, 31, 1383, 172, 7}
														  , new int[] {7, 45, 390, 67, 1568, 196, 0}
														  , new int[] {8, 49, 398, 67, 1936, 242, 0}
														  , new int[] {9, 53, 406, 67, 2336, 292, 0}
														  , new int[] {10, 57, 414, 67, 2768, 346, 0}
														  , new int[] {11, 61, 422, 67, 3232, 404, 0}
														  , new int[] {12, 65, 430, 67, 3728, 466, 0}
														  , new int[] {13, 69, 438, 67, 4256, 532, 0}
														  , new int[] {14, 73, 611, 67, 4651, 581, 3}
														  , new int[] {15, 77, 619, 67, 5243, 655, 3}
														  , new int[] {16, 81, 627, 67, 5867, 733, 3}
														  , new int[] {17, 85, 635, 67, 6523, 815, 3}
														  , new int[] {18, 89, 643, 67, 7211, 901, 3}
														  , new int[] {19, 93, 651, 67, 7931, 991, 3}
														  , new int[] {20, 97, 659, 67, 8683, 1085, 3}
														  , new int[] {21, 101, 882, 67, 9252, 1156, 4}
														  , new int[] {22, 105, 890, 67, 10068, 1258, 4}
														  , new int[] {23, 109, 898, 67, 10916, 1364, 4}
														  , new int[] {24, 113, 906, 67, 11796, 1474, 4}
														  , new int[] {25, 117, 914, 67, 12708, 1588, 4}
														  , new int[] {26, 121, 922, 67, 13652, 1706, 4}
														  , new int[] {27, 125, 930, 67, 14628, 1828, 4}
														  , new int[] {28, 129, 1203, 67, 15371, 1921, 3}
														  , new int[] {29, 133, 1211, 67, 16411, 2051, 3}
														  , new int[] {30, 137, 1219, 67, 17483, 2185, 3}
														  , new int[] {31, 141, 1227, 67, 18587, 2323, 3}
														  , new int[] {32, 145, 1235, 67, 19723, 2465, 3}
														  , new int[] {33, 149, 1243, 67, 20891, 2611, 3}
														  , new int[] {34, 153, 1251, 67, 22091, 2761, 3}
														  , new int[] {35, 157, 1574, 67, 23008, 2876, 0}
														  , new int[] {36, 161, 1582, 67, 24272, 3034, 0}
														  , new int[] {37, 165, 1590, 67, 25568, 3196, 0}
														  , new int[] {38, 169, 1598, 67, 26896, 3362, 0}
														  , new int[] {39, 173, 1606, 67, 28256, 3532, 0}
														  , new int[] {40, 177, 1614, 67, 29648, 3706, 0}
		};

		/// <summary>
		/// Used directly as the second index into capacityTable and matched against the level
		/// column of ecBlockTable, so only 0 to 3 select data.
		/// </summary>
		protected int correctionLevel = CORRECTION_LEVEL_L;

		/// <summary>
		/// These values equal the row order L, M, Q, H inside each capacityTable version entry,
		/// which lets correctionLevel index that table without a search.
		/// </summary>
		public static int CORRECTION_LEVEL_L = 0;
		public static int CORRECTION_LEVEL_M = 1;
		public static int CORRECTION_LEVEL_Q = 2;
		public static int CORRECTION_LEVEL_H = 3;

		/** <summary>Columns of the error correction block table.</summary> */
		private static int EcLevelColumn = 2;
		/// <summary>
		/// Column holding how many blocks of this shape the version and level use. For version 5
		/// level Q, two rows give two blocks each, four blocks in all.
		/// </summary>
		private static int EcBlockCountColumn = 4;
		/// <summary>
		/// Column holding the codewords in one block, data and error correction together.
		/// </summary>
		private static int EcBlockTotalColumn = 5;
		/// <summary>
		/// Column holding the data codewords in one block. Total minus data gives the check
		/// codewords per block, for example 33 minus 15 gives 18.
		/// </summary>
		private static int EcBlockDataColumn = 6;

		/** <summary>Error correction blocks per version and level.</summary> */
		private static int[][][] ecBlockTable = {
			new int[][] {new int[] {1, 26, CORRECTION_LEVEL_L, 7, 1, 26, 19, 2}
						, new int[] {1, 26, CORRECTION_LEVEL_M, 10, 1, 26, 16, 4}
						, new int[] {1, 26, CORRECTION_LEVEL_Q, 13, 1, 26, 13, 6}
						, new int[] {1, 26, CORRECTION_LEVEL_H, 17, 1, 26, 9, 8}}
			, new int[][] {new int[] {2, 44, CORRECTION_LEVEL_L, 10, 1, 44, 34, 4}
						, new int[] {2, 44, CORRECTION_LEVEL_M, 16, 1, 44, 28, 8}
						, new int[] {2, 44, CORRECTION_LEVEL_Q, 22, 1, 44, 22, 11}
						, new int[] {2, 44, CORRECTION_LEVEL_H, 28, 1, 44, 16, 14}}
			, new int[][] {new int[] {3, 70, CORRECTION_LEVEL_L, 15, 1, 70, 55, 7}
						, new int[] {3, 70, CORRECTION_LEVEL_M, 26, 1, 70, 44, 13}
						, new int[] {3, 70, CORRECTION_LEVEL_Q, 36, 2, 35, 17, 9}
						, new int[] {3, 70, CORRECTION_LEVEL_H, 44, 2, 35, 13, 11}}
			, new int[][] {new int[] {4, 100, CORRECTION_LEVEL_L, 20, 1, 100, 80, 10}
						, new int[] {4, 100, CORRECTION_LEVEL_M, 36, 2, 50, 32, 9}
						, new int[] {4, 100, CORRECTION_LEVEL_Q, 52, 2, 50, 24, 13}
						, new int[] {4, 100, CORRECTION_LEVEL_H, 64, 4, 25, 9, 8}}
			, new int[][] {new int[] {5, 134, CORRECTION_LEVEL_L, 26, 1, 134, 108, 13}
						, new int[] {5, 134, CORRECTION_LEVEL_M, 48, 2, 67, 43, 12}
						, new int[] {5, 134, CORRECTION_LEVEL_Q, 72, 2, 33, 15, 9}
						, new int[] {5, 134, CORRECTION_LEVEL_Q, 72, 2, 34, 16, 9}
						, new int[] {5, 134, CORRECTION_LEVEL_H, 88, 2, 33, 11, 11}
						, new int[] {5, 134, CORRECTION_LEVEL_H, 88, 2, 34, 12, 11}}
			, new int[][] {new int[] {6, 172, CORRECTION_LEVEL_L, 36, 2, 86, 68, 9}
						, new int[] {6, 172, CORRECTION_LEVEL_M, 64, 4, 43, 27, 8}
						, new int[] {6, 172, CORRECTION_LEVEL_Q, 96, 4, 43, 19, 12}
						, new int[] {6, 172, CORRECTION_LEVEL_H, 112, 4, 43, 15, 14}}
			, new int[][] {new int[] {7, 196, CORRECTION_LEVEL_L, 40, 2, 98, 78, 10}
						, new int[] {7, 196, CORRECTION_LEVEL_M, 72, 4, 49, 31, 9}
						, new int[] {7, 196, CORRECTION_LEVEL_Q, 108, 2, 32, 14, 9}
						, new int[] {7, 196, CORRECTION_LEVEL_Q, 108, 4, 33, 15, 9}
						, new int[] {7, 196, CORRECTION_LEVEL_H, 130, 4, 39, 13, 13}
						, new int[] {7, 196, CORRECTION_LEVEL_H, 130, 1, 40, 14, 13}}
			, new int[][] {new int[] {8, 242, CORRECTION_LEVEL_L, 48, 2, 121, 97, 12}
						, new int[] {8, 242, CORRECTION_LEVEL_M, 88, 2, 60, 38, 11}
						, new int[] {8, 242, CORRECTION_LEVEL_M, 88, 2, 61, 39, 11}
						, new int[] {8, 242, CORRECTION_LEVEL_Q, 132, 4, 40, 18, 11}
						, new int[] {8, 242, CORRECTION_LEVEL_Q, 132, 2, 41, 19, 11}
						, new int[] {8, 242, CORRECTION_LEVEL_H, 156, 4, 40, 14, 13}
						, new int[] {8, 242, CORRECTION_LEVEL_H, 156, 2, 41, 15, 13}}
			, new int[][] {new int[] {9, 292, CORRECTION_LEVEL_L, 60, 2, 146, 116, 15}
						, new int[] {9, 292, CORRECTION_LEVEL_M, 110, 3, 58, 36, 11}
						, new int[] {9, 292, CORRECTION_LEVEL_M, 110, 2, 59, 37, 11}
						, new int[] {9, 292, CORRECTION_LEVEL_Q, 160, 4, 36, 16, 10}
						, new int[] {9, 292, CORRECTION_LEVEL_Q, 160, 4, 37, 17, 10}
						, new int[] {9, 292, CORRECTION_LEVEL_H, 192, 4, 36, 12, 12}
						, new int[] {9, 292, CORRECTION_LEVEL_H, 192, 4, 37, 13, 12}}
			, new int[][] {new int[] {10, 346, CORRECTION_LEVEL_L, 72, 2, 86, 68, 9}
						, new int[] {10, 346, CORRECTION_LEVEL_L, 72, 2, 87, 69, 9}
						, new int[] {10, 346, CORRECTION_LEVEL_M, 130, 4, 69, 43, 13}
						, new int[] {10, 346, CORRECTION_LEVEL_M, 130, 1, 70, 44, 13}
						, new int[] {10, 346, CORRECTION_LEVEL_Q, 192, 6, 43, 19, 12}
						, new int[] {10, 346, CORRECTION_LEVEL_Q, 192, 2, 44, 20, 12}
						, new int[] {10, 346, CORRECTION_LEVEL_H, 224, 6, 43, 15, 14}
						, new int[] {10, 346, CORRECTION_LEVEL_H, 224, 2, 44, 16, 14}}
			, new int[][] {new int[] {11, 404, CORRECTION_LEVEL_L, 80, 4, 101, 81, 10}
						, new int[] {11, 404, CORRECTION_LEVEL_M, 150, 1, 80, 50, 15}
						, new int[] {11, 404, CORRECTION_LEVEL_M, 150, 4, 81, 51, 15}
						, new int[] {11, 404, CORRECTION_LEVEL_Q, 224, 4, 50, 22, 14}
						, new int[] {11, 404, CORRECTION_LEVEL_Q, 224, 4, 51, 23, 14}
						, new int[] {11, 404, CORRECTION_LEVEL_H, 264, 3, 36, 12, 12}
						, new int[] {11, 404, CORRECTION_LEVEL_H, 264, 8, 37, 13, 12}}
			, new int[][] {new int[] {12, 466, CORRECTION_LEVEL_L, 96, 2, 116, 92, 12}
						, new int[] {12, 466, CORRECTION_LEVEL_L, 96, 2, 117, 93, 12}
						, new int[] {12, 466, CORRECTION_LEVEL_M, 176, 6, 58, 36, 11}
						, new int[] {12, 466, CORRECTION_LEVEL_M, 176, 2, 59, 37, 11}
						, new int[] {12, 466, CORRECTION_LEVEL_Q, 260, 4, 46, 20, 13}
						, new int[] {12, 466, CORRECTION_LEVEL_Q, 260, 6, 47, 21, 13}
						, new int[] {12, 466, CORRECTION_LEVEL_H, 308, 7, 42, 14, 14}
						, new int[] {12, 466, CORRECTION_LEVEL_H, 308, 4, 43, 15, 14}}
			, new int[][] {new int[] {13, 532, CORRECTION_LEVEL_L, 104, 4, 133, 107, 13}
						, new int[] {13, 532, CORRECTION_LEVEL_M, 198, 8, 59, 37, 11}
						, new int[] {13, 532, CORRECTION_LEVEL_M, 198, 1, 60, 38, 11}
						, new int[] {13, 532, CORRECTION_LEVEL_Q, 288, 8, 44, 20, 12}
						, new int[] {13, 532, CORRECTION_LEVEL_Q, 288, 4, 45, 21, 12}
						, new int[] {13, 532, CORRECTION_LEVEL_H, 352, 12, 33, 11, 11}
						, new int[] {13, 532, CORRECTION_LEVEL_H, 352, 4, 34, 12, 11}}
			, new int[][] {new int[] {14, 581, CORRECTION_LEVEL_L, 120, 3, 145, 115, 15}
						, new int[] {14, 581, CORRECTION_LEVEL_L, 120, 1, 146, 116, 15}
						, new int[] {14, 581, CORRECTION_LEVEL_M, 216, 4, 64, 40, 12}
						, new int[] {14, 581, CORRECTION_LEVEL_M, 216, 5, 65, 41, 12}
						, new int[] {14, 581, CORRECTION_LEVEL_Q, 320, 11, 36, 16, 10}
						, new int[] {14, 581, CORRECTION_LEVEL_Q, 320, 5, 37, 17, 10}
						, new int[] {14, 581, CORRECTION_LEVEL_H, 384, 11, 36, 12, 12}
						, new int[] {14, 581, CORRECTION_LEVEL_H, 384, 5, 37, 13, 12}}
			, new int[][] {new int[] {15, 655, CORRECTION_LEVEL_L, 132, 5, 109, 87, 11}
						, new int[] {15, 655, CORRECTION_LEVEL_L, 132, 1, 110, 88, 11}
						, new int[] {15, 655, CORRECTION_LEVEL_M, 240, 5, 65, 41, 12}
						, new int[] {15, 655, CORRECTION_LEVEL_M, 240, 5, 66, 42, 12}
						, new int[] {15, 655, CORRECTION_LEVEL_Q, 360, 5, 54, 24, 15}
						, new int[] {15, 655, CORRECTION_LEVEL_Q, 360, 7, 55, 25, 15}
						, new int[] {15, 655, CORRECTION_LEVEL_H, 432, 11, 36, 12, 12}
						, new int[] {15, 655, CORRECTION_LEVEL_H, 432, 7, 37, 13, 12}}
			, new int[][] {new int[] {16, 733, CORRECTION_LEVEL_L, 144, 5, 122, 98, 12}
						, new int[] {16, 733, CORRECTION_LEVEL_L, 144, 1, 123, 99, 12}
						, new int[] {16, 733, CORRECTION_LEVEL_M, 280, 7, 73, 45, 14}
						, new int[] {16, 733, CORRECTION_LEVEL_M, 280, 3, 74, 46, 14}
						, new int[] {16, 733, CORRECTION_LEVEL_Q, 408, 15, 43, 19, 12}
						, new int[] {16, 733, CORRECTION_LEVEL_Q, 408, 2, 44, 20, 12}
						, new int[] {16, 733, CORRECTION_LEVEL_H, 480, 3, 45, 15, 15}
						, new int[] {16, 733, CORRECTION_LEVEL_H, 480, 13, 46, 16, 15}}
			, new int[][] {new int[] {17, 815, CORRECTION_LEVEL_L, 168, 1, 135, 107, 14}
						, new int[] {17, 815, CORRECTION_LEVEL_L, 168, 5, 136, 108, 14}
						, new int[] {17, 815, CORRECTION_LEVEL_M, 308, 10, 74, 46, 14}
						, new int[] {17, 815, CORRECTION_LEVEL_M, 308, 1, 75, 47, 14}
						, new int[] {17, 815, CORRECTION_LEVEL_Q, 448, 1, 50, 22, 14}
						, new int[] {17, 815, CORRECTION_LEVEL_Q, 448, 15, 51, 23, 14}
						, new int[] {17, 815, CORRECTION_LEVEL_H, 532, 2, 42, 14, 14}
						, new int[] {17, 815, CORRECTION_LEVEL_H, 532, 17, 43, 15, 14}}
			, new int[][] {new int[] {18, 901, CORRECTION_LEVEL_L, 180, 5, 150, 120, 15}
						, new int[] {18, 901, CORRECTION_LEVEL_L, 180, 1, 151, 121, 15}
						, new int[] {18, 901, CORRECTION_LEVEL_M, 338, 9, 69, 43, 13}
						, new int[] {18, 901, CORRECTION_LEVEL_M, 338, 4, 70, 44, 13}
						, new int[] {18, 901, CORRECTION_LEVEL_Q, 504, 17, 50, 22, 14}
						, new int[] {18, 901, CORRECTION_LEVEL_Q, 504, 1, 51, 23, 14}
						, new int[] {18, 901, CORRECTION_LEVEL_H, 588, 2, 42, 14, 14}
						, new int[] {18, 901, CORRECTION_LEVEL_H, 588, 19, 43, 15, 14}}
			, new int[][] {new int[] {19, 991, CORRECTION_LEVEL_L, 196, 3, 141, 113, 14}
						, new int[] {19, 991, CORRECTION_LEVEL_L, 196, 4, 142, 114, 14}
						, new int[] {19, 991, CORRECTION_LEVEL_M, 364, 3, 70, 44, 13}
						, new int[] {19, 991, CORRECTION_LEVEL_M, 364, 11, 71, 45, 13}
						, new int[] {19, 991, CORRECTION_LEVEL_Q, 546, 17, 47, 21, 13}
						, new int[] {19, 991, CORRECTION_LEVEL_Q, 546, 4, 48, 22, 13}
						, new int[] {19, 991, CORRECTION_LEVEL_H, 650, 9, 39, 13, 13}
						, new int[] {19, 991, CORRECTION_LEVEL_H, 650, 16, 40, 14, 13}}
			, new int[][] {new int[] {20, 1085, CORRECTION_LEVEL_L, 224, 3, 135, 107, 14}
						, new int[] {20, 1085, CORRECTION_LEVEL_L, 224, 5, 136, 108, 14}
						, new int[] {20, 1085, CORRECTION_LEVEL_M, 416, 3, 67, 41, 13}
						, new int[] {20, 1085, CORRECTION_LEVEL_M, 416, 13, 68, 42, 13}
						, new int[] {20, 1085, CORRECTION_LEVEL_Q, 600, 15, 54, 24, 15}
						, new int[] {20, 1085, CORRECTION_LEVEL_Q, 600, 5, 55, 25, 15}
						, new int[] {20, 1085, CORRECTION_LEVEL_H, 700, 15, 43, 15, 14}
						, new int[] {20, 1085, CORRECTION_LEVEL_H, 700, 10, 44, 16, 14}}
			, new int[][] {new int[] {21, 1156, CORRECTION_LEVEL_L, 224, 4, 144, 116, 14}
						, new int[] {21, 1156, CORRECTION_LEVEL_L, 224, 4, 145, 117, 14}
						, new int[] {21, 1156, CORRECTION_LEVEL_M, 442, 17, 68, 42, 13}
						, new int[] {21, 1156, CORRECTION_LEVEL_Q, 644, 17, 50, 22, 14}
						, new int[] {21, 1156, CORRECTION_LEVEL_Q, 644, 6, 51, 23, 14}
						, new int[] {21, 1156, CORRECTION_LEVEL_H, 750, 19, 46, 16, 15}
						, new int[] {21, 1156, CORRECTION_LEVEL_H, 750, 6, 47, 17, 15}}
			, new int[][] {new int[] {22, 1258, CORRECTION_LEVEL_L, 252, 2, 139, 111, 14}
						, new int[] {22, 1258, CORRECTION_LEVEL_L, 252, 7, 140, 112, 14}
						, new int[] {22, 1258, CORRECTION_LEVEL_M, 476, 17, 74, 46, 14}
						, new int[] {22, 1258, CORRECTION_LEVEL_Q, 690, 7, 54, 24, 15}
						, new int[] {22, 1258, CORRECTION_LEVEL_Q, 690, 16, 55, 25, 15}
						, new int[] {22, 1258, CORRECTION_LEVEL_H, 816, 34, 37, 13, 12}}
			, new int[][] {new int[] {23, 1364, CORRECTION_LEVEL_L, 270, 4, 151, 121, 15}
						, new int[] {23, 1364, CORRECTION_LEVEL_L, 270, 5, 152, 122, 15}
						, new int[] {23, 1364, CORRECTION_LEVEL_M, 504, 4, 75, 47, 14}
						, new int[] {23, 1364, CORRECTION_LEVEL_M, 504, 14, 76, 48, 14}
						, new int[] {23, 1364, CORRECTION_LEVEL_Q, 750, 11, 54, 24, 15}
						, new int[] {23, 1364, CORRECTION_LEVEL_Q, 750, 14, 55, 25, 15}
						, new int[] {23, 1364, CORRECTION_LEVEL_H, 900, 16, 45, 15, 15}
						, new int[] {23, 1364, CORRECTION_LEVEL_H, 900, 14, 46, 16, 15}}
			, new int[][] {new int[] {24, 1474, CORRECTION_LEVEL_L, 300, 6, 147, 117, 15}
						, new int[] {24, 1474, CORRECTION_LEVEL_L, 300, 4, 148, 118, 15}
						, new int[] {24, 1474, CORRECTION_LEVEL_M, 560, 6, 73, 45, 14}
						, new int[] {24, 1474, CORRECTION_LEVEL_M, 560, 14, 74, 46, 14}
						, new int[] {24, 1474, CORRECTION_LEVEL_Q, 810, 11, 54, 24, 15}
						, new int[] {24, 1474, CORRECTION_LEVEL_Q, 810, 16, 55, 25, 15}
						, new int[] {24, 1474, CORRECTION_LEVEL_H, 960, 30, 46, 16, 15}
						, new int[] {24, 1474, CORRECTION_LEVEL_H, 960, 2, 47, 17, 15}}
			, new int[][] {new int[] {25, 1588, CORRECTION_LEVEL_L, 312, 8, 132, 106, 13}
						, new int[] {25, 1588, CORRECTION_LEVEL_L, 312, 4, 133, 107, 13}
						, new int[] {25, 1588, CORRECTION_LEVEL_M, 588, 8, 75, 47, 14}
						, new int[] {25, 1588, CORRECTION_LEVEL_M, 588, 13, 76, 48, 14}
						, new int[] {25, 1588, CORRECTION_LEVEL_Q, 870, 7, 54, 24, 15}
						, new int[] {25, 1588, CORRECTION_LEVEL_Q, 870, 22, 55, 25, 15}
						, new int[] {25, 1588, CORRECTION_LEVEL_H, 1050, 22, 45, 15, 15}
						, new int[] {25, 1588, CORRECTION_LEVEL_H, 1050, 13, 46, 16, 15}}
			, new int[][] {new int[] {26, 1706, CORRECTION_LEVEL_L, 336, 10, 142, 114, 14}
						, new int[] {26, 1706, CORRECTION_LEVEL_L, 336, 2, 143, 115, 14}
						, new int[] {26, 1706, CORRECTION_LEVEL_M, 644, 19, 74, 46, 14}
						, new int[] {26, 1706, CORRECTION_LEVEL_M, 644, 4, 75, 47, 14}
						, new int[] {26, 1706, CORRECTION_LEVEL_Q, 952, 28, 50, 22, 14}
						, new int[] {26, 1706, CORRECTION_LEVEL_Q, 952, 6, 51, 23, 14}
						, new int[] {26, 1706, CORRECTION_LEVEL_H, 1110, 33, 46, 16, 15}
						, new int[] {26, 1706, CORRECTION_LEVEL_H, 1110, 4, 47, 17, 15}}
			, new int[][] {new int[] {27, 1828, CORRECTION_LEVEL_L, 360, 8, 152, 122, 15}
						, new int[] {27, 1828, CORRECTION_LEVEL_L, 360, 4, 153, 123, 15}
						, new int[] {27, 1828, CORRECTION_LEVEL_M, 700, 22, 73, 45, 14}
						, new int[] {27, 1828, CORRECTION_LEVEL_M, 700, 3, 74, 46, 14}
						, new int[] {27, 1828, CORRECTION_LEVEL_Q, 1020, 8, 53, 23, 15}
						, new int[] {27, 1828, CORRECTION_LEVEL_Q, 1020, 26, 54, 24, 15}
						, new int[] {27, 1828, CORRECTION_LEVEL_H, 1200, 12, 45, 15, 15}
						, new int[] {27, 1828, CORRECTION_LEVEL_H, 1200, 28, 46, 16, 15}}
			, new int[][] {new int[] {28, 1921, CORRECTION_LEVEL_L, 390, 3, 147, 117, 15}
						, new int[] {28, 1921, CORRECTION_LEVEL_L, 390, 10, 148, 118, 15}
						, new int[] {28, 1921, CORRECTION_LEVEL_M, 728, 3, 73, 45, 14}
						, new int[] {28, 1921, CORRECTION_LEVEL_M, 728, 23, 74, 46, 14}
						, new int[] {28, 1921, CORRECTION_LEVEL_Q, 1050, 4, 54, 24, 15}
						, new int[] {28, 1921, CORRECTION_LEVEL_Q, 1050, 31, 55, 25, 15}
						, new int[] {28, 1921, CORRECTION_LEVEL_H, 1260, 11, 45, 15, 15}
						, new int[] {28, 1921, CORRECTION_LEVEL_H, 1260, 31, 46, 16, 15}}
			, new int[][] {new int[] {29, 2051, CORRECTION_LEVEL_L, 420, 7, 146, 116, 15}
						, new int[] {29, 2051, CORRECTION_LEVEL_L, 420, 7, 147, 117, 15}
						, new int[] {29, 2051, CORRECTION_LEVEL_M, 784, 21, 73, 45, 14}
						, new int[] {29, 2051, CORRECTION_LEVEL_M, 784, 7, 74, 46, 14}
						, new int[] {29, 2051, CORRECTION_LEVEL_Q, 1140, 1, 53, 23, 15}
						, new int[] {29, 2051, CORRECTION_LEVEL_Q, 1140, 37, 54, 24, 15}
						, new int[] {29, 2051, CORRECTION_LEVEL_H, 1350, 19, 45, 15, 15}
						, new int[] {29, 2051, CORRECTION_LEVEL_H, 1350, 26, 46, 16, 15}}
			, new int[][] {new int[] {30, 2185, CORRECTION_LEVEL_L, 450, 5, 145, 115, 15}
						, new int[] {30, 2185, CORRECTION_LEVEL_L, 450, 10, 146, 116, 15}
						, new int[] {30, 2185, CORRECTION_LEVEL_M, 812, 19, 75, 47, 14}
						, new int[] {30, 2185, CORRECTION_LEVEL_M, 812, 10, 76, 48, 14}
						, new int[] {30, 2185, CORRECTION_LEVEL_Q, 1200, 15, 54, 24, 15}
						, new int[] {30, 2185, CORRECTION_LEVEL_Q, 1200, 25, 55, 25, 15}
						, new int[] {30, 2185, CORRECTION_LEVEL_H, 1440, 23, 45, 15, 15}
						, new int[] {30, 2185, CORRECTION_LEVEL_H, 1440, 25, 46, 16, 15}}
			, new int[][] {new int[] {31, 2323, CORRECTION_LEVEL_L, 480, 13, 145, 115, 15}
						, new int[] {31, 2323, CORRECTION_LEVEL_L, 480, 3, 146, 116, 15}
						, new int[] {31, 2323, CORRECTION_LEVEL_M, 868, 2, 74, 46, 14}
						, new int[] {31, 2323, CORRECTION_LEVEL_M, 868, 29, 75, 47, 14}
						, new int[] {31, 2323, CORRECTION_LEVEL_Q, 1290, 42, 54, 24, 15}
						, new int[] {31, 2323, CORRECTION_LEVEL_Q, 1290, 1, 55, 25, 15}
						, new int[] {31, 2323, CORRECTION_LEVEL_H, 1530, 23, 45, 15, 15}
						, new int[] {31, 2323, CORRECTION_LEVEL_H, 1530, 28, 46, 16, 15}}
			, new int[][] {new int[] {32, 2465, CORRECTION_LEVEL_L, 510, 17, 145, 115, 15}
						, new int[] {32, 2465, CORRECTION_LEVEL_M, 924, 10, 74, 46, 14}
						, new int[] {32, 2465, CORRECTION_LEVEL_M, 924, 23, 75, 47, 14}
						, new int[] {32, 2465, CORRECTION_LEVEL_Q, 1350, 10, 54, 24, 15}
						, new int[] {32, 2465, CORRECTION_LEVEL_Q, 1350, 35, 55, 25, 15}
						, new int[] {32, 2465, CORRECTION_LEVEL_H, 1620, 19, 45, 15, 15}
						, new int[] {32, 2465, CORRECTION_LEVEL_H, 1620, 35, 46, 16, 15}}
			, new int[][] {new int[] {33, 2611, CORRECTION_LEVEL_L, 540, 17, 145, 115, 15}
						, new int[] {33, 2611, CORRECTION_LEVEL_L, 540, 1, 146, 116, 15}
						, new int[] {33, 2611, CORRECTION_LEVEL_M, 980, 14, 74, 46, 14}
						, new int[] {33, 2611, CORRECTION_LEVEL_M, 980, 21, 75, 47, 14}
						, new int[] {33, 2611, CORRECTION_LEVEL_Q, 1440, 29, 54, 24, 15}
						, new int[] {33, 2611, CORRECTION_LEVEL_Q, 1440, 19, 55, 25, 15}
						, new int[] {33, 2611, CORRECTION_LEVEL_H, 1710, 11, 45, 15, 15}
						, new int[] {33, 2611, CORRECTION_LEVEL_H, 1710, 46, 46, 16, 15}}
			, new int[][] {new int[] {34, 2761, CORRECTION_LEVEL_L, 570, 13, 145, 115, 15}
						, new int[] {34, 2761, CORRECTION_LEVEL_L, 570, 6, 146, 116, 15}
						, new int[] {34, 2761, CORRECTION_LEVEL_M, 1036, 14, 74, 46, 14}
						, new int[] {34, 2761, CORRECTION_LEVEL_M, 1036, 23, 75, 47, 14}
						, new int[] {34, 2761, CORRECTION_LEVEL_Q, 1530, 44, 54, 24, 15}
						, new int[] {34, 2761, CORRECTION_LEVEL_Q, 1530, 7, 55, 25, 15}
						, new int[] {34, 2761, CORRECTION_LEVEL_H, 1800, 59, 46, 16, 15}
						, new int[] {34, 2761, CORRECTION_LEVEL_H, 1800, 1, 47, 17, 15}}
			, new int[][] {new int[] {35, 2876, CORRECTION_LEVEL_L, 570, 12, 151, 121, 15}
						, new int[] {35, 2876, CORRECTION_LEVEL_L, 570, 7, 152, 122, 15}
						, new int[] {35, 2876, CORRECTION_LEVEL_M, 1064, 12, 75, 47, 14}
						, new int[] {35, 2876, CORRECTION_LEVEL_M, 1064, 26, 76, 48, 14}
						, new int[] {35, 2876, CORRECTION_LEVEL_Q, 1590, 39, 54, 24, 15}
						, new int[] {35, 2876, CORRECTION_LEVEL_Q, 1590, 14, 55, 25, 15}
						, new int[] {35, 2876, CORRECTION_LEVEL_H, 1890, 22, 45, 15, 15}
						, new int[] {35, 2876, CORRECTION_LEVEL_H, 1890, 41, 46, 16, 15}}
			, new int[][] {new int[] {36, 3034, CORRECTION_LEVEL_L, 600, 6, 151, 121, 15}
						, new int[] {36, 3034, CORRECTION_LEVEL_L, 600, 14, 152, 122, 15}
						, new int[] {36, 3034, CORRECTION_LEVEL_M, 1120, 6, 75, 47, 14}
						, new int[] {36, 3034, CORRECTION_LEVEL_M, 1120, 34, 76, 48, 14}
						, new int[] {36, 3034, CORRECTION_LEVEL_Q, 1680, 46, 54, 24, 15}
						, new int[] {36, 3034, CORRECTION_LEVEL_Q, 1680, 10, 55, 25, 15}
						, new int[] {36, 3034, CORRECTION_LEVEL_H, 1980, 2, 45, 15, 15}
						, new int[] {36, 3034, CORRECTION_LEVEL_H, 1980, 64, 46, 16, 15}}
			, new int[][] {new int[] {37, 3196, CORRECTION_LEVEL_L, 630, 17, 152, 122, 15}
						, new int[] {37, 3196, CORRECTION_LEVEL_L, 630, 4, 153, 123, 15}
						, new int[] {37, 3196, CORRECTION_LEVEL_M, 1204, 29, 74, 46, 14}
						, new int[] {37, 3196, CORRECTION_LEVEL_M, 1204, 14, 75, 47, 14}
						, new int[] {37, 3196, CORRECTION_LEVEL_Q, 1770, 49, 54, 24, 15}
						, new int[] {37, 3196, CORRECTION_LEVEL_Q, 1770, 10, 55, 25, 15}
						, new int[] {37, 3196, CORRECTION_LEVEL_H, 2100, 24, 45, 15, 15}
						, new int[] {37, 3196, CORRECTION_LEVEL_H, 2100, 46, 46, 16, 15}}
			, new int[][] {new int[] {38, 3362, CORRECTION_LEVEL_L, 660, 4, 152, 122, 15}
						, new int[] {38, 3362, CORRECTION_LEVEL_L, 660, 18, 153, 123, 15}
						, new int[] {38, 3362, CORRECTION_LEVEL_M, 1260, 13, 74, 46, 14}
						, new int[] {38, 3362, CORRECTION_LEVEL_M, 1260, 32, 75, 47, 14}
						, new int[] {38, 3362, CORRECTION_LEVEL_Q, 1860, 48, 54, 24, 15}
						, new int[] {38, 3362, CORRECTION_LEVEL_Q, 1860, 14, 55, 25, 15}
						, new int[] {38, 3362, CORRECTION_LEVEL_H, 2220, 42, 45, 15, 15}
						, new int[] {38, 3362, CORRECTION_LEVEL_H, 2220, 32, 46, 16, 15}}
			, new int[][] {new int[] {39, 3532, CORRECTION_LEVEL_L, 720, 20, 147, 117, 15}
						, new int[] {39, 3532, CORRECTION_LEVEL_L, 720, 4, 148, 118, 15}
						, new int[] {39, 3532, CORRECTION_LEVEL_M, 1316, 40, 75, 47, 14}
						, new int[] {39, 3532, CORRECTION_LEVEL_M, 1316, 7, 76, 48, 14}
						, new int[] {39, 3532, CORRECTION_LEVEL_Q, 1950, 43, 54, 24, 15}
						, new int[] {39, 3532, CORRECTION_LEVEL_Q, 1950, 22, 55, 25, 15}
						, new int[] {39, 3532, CORRECTION_LEVEL_H, 2310, 10, 45, 15, 15}
						, new int[] {39, 3532, CORRECTION_LEVEL_H, 2310, 67, 46, 16, 15}}
			, new int[][] {new int[] {40, 3706, CORRECTION_LEVEL_L, 750, 19, 148, 118, 15}
						, new int[] {40, 3706, CORRECTION_LEVEL_L, 750, 6, 149, 119, 15}
						, new int[] {40, 3706, CORRECTION_LEVEL_M, 1372, 18, 75, 47, 14}
						, new int[] {40, 3706, CORRECTION_LEVEL_M, 1372, 31, 76, 48, 14}
						, new int[] {40, 3706, CORRECTION_LEVEL_Q, 2040, 34, 54, 24, 15}
						, new int[] {40, 3706, CORRECTION_LEVEL_Q, 2040, 34, 55, 25, 15}
						, new int[] {40, 3706, CORRECTION_LEVEL_H, 2430, 20, 45, 15, 15}
						, new int[] {40, 3706, CORRECTION_LEVEL_H, 2430, 61, 46, 16, 15}}
		};

		/** <summary>Columns of the capacity table.</summary> */
		private static int CapVersionColumn = 0;
		/// <summary>
		/// Column holding the data codewords a version and level offer, for example 19 for version
		/// 1 at level L. BuildSymbol compares it with the bit stream length rounded up to whole
		/// bytes.
		/// </summary>
		private static int CapCodewordsColumn = 2;
		/// <summary>
		/// Column holding the data bits, eight times the codeword column (152 for version 1 at
		/// level L). It limits the terminator and padding in BuildDataCodewords.
		/// </summary>
		private static int CapBitsColumn = 3;

		/** <summary>Capacity per version and level.</summary> */
		private int[][][] capacityTable = {
			new int[][] {new int[] {1, CORRECTION_LEVEL_L, 19, 152, 41, 25, 17, 10}
						, new int[] {1, CORRECTION_LEVEL_M, 16, 128, 34, 20, 14, 8}
						, new int[] {1, CORRECTION_LEVEL_Q, 13, 104, 27, 16, 11, 7}
						, new int[] {1, CORRECTION_LEVEL_H, 9, 72, 17, 10, 7, 4}}
			, new int[][] {new int[] {2, CORRECTION_LEVEL_L, 34, 272, 77, 47, 32, 20}
						, new int[] {2, CORRECTION_LEVEL_M, 28, 224, 63, 38, 26, 16}
						, new int[] {2, CORRECTION_LEVEL_Q, 22, 176, 48, 29, 20, 12}
						, new int[] {2, CORRECTION_LEVEL_H, 16, 128, 34, 20, 14, 8}}
			, new int[][] {new int[] {3, CORRECTION_LEVEL_L, 55, 440, 127, 77, 53, 32}
						, new int[] {3, CORRECTION_LEVEL_M, 44, 352, 101, 61, 42, 26}
						, new int[] {3, CORRECTION_LEVEL_Q, 34, 272, 77, 47, 32, 20}
						, new int[] {3, CORRECTION_LEVEL_H, 26, 208, 58, 35, 24, 15}}
			, new int[][] {new int[] {4, CORRECTION_LEVEL_L, 80, 640, 187, 114, 78, 48}
						, new int[] {4, CORRECTION_LEVEL_M, 64, 512, 149, 90, 62, 38}
						, new int[] {4, CORRECTION_LEVEL_Q, 48, 384, 111, 67, 46, 28}
						, new int[] {4, CORRECTION_LEVEL_H, 36, 288, 82, 50, 34, 21}}
			, new int[][] {new int[] {5, CORRECTION_LEVEL_L, 108, 864, 255, 154, 106, 65}
						, new int[] {5, CORRECTION_LEVEL_M, 86, 688, 202, 122, 84, 52}
						, new int[] {5, CORRECTION_LEVEL_Q, 62, 496, 144, 87, 60, 37}
						, new int[] {5, CORRECTION_LEVEL_H, 46, 368, 106, 64, 44, 27}}
			, new int[][] {new int[] {6, CORRECTION_LEVEL_L, 136, 1088, 322, 195, 134, 82}
						, new int[] {6, CORRECTION_LEVEL_M, 108, 864, 255, 154, 106, 65}
						, new int[] {6, CORRECTION_LEVEL_Q, 76, 608, 178, 108, 74, 45}
						, new int[] {6, CORRECTION_LEVEL_H, 60, 480, 139, 84, 58, 36}}
			, new int[][] {new int[] {7, CORRECTION_LEVEL_L, 156, 1248, 370, 224, 154, 95}
						, new int[] {7, CORRECTION_LEVEL_M, 124, 992, 293, 178, 122, 75}
						, new int[] {7, CORRECTION_LEVEL_Q, 88, 704, 207, 125, 86, 53}
						, new int[] {7, CORRECTION_LEVEL_H, 66, 528, 154, 93, 64, 39}}
			, new int[][] {new int[] {8, CORRECTION_LEVEL_L, 194, 1552, 461, 279, 192, 118}
						, new int[] {8, CORRECTION_LEVEL_M, 154, 1232, 365, 221, 152, 93}
						, new int[] {8, CORRECTION_LEVEL_Q, 110, 880, 259, 157, 108, 66}
						, new int[] {8, CORRECTION_LEVEL_H, 86, 688, 202, 122, 84, 52}}
			, new int[][] {new int[] {9, CORRECTION_LEVEL_L, 232, 1856, 552, 335, 230, 141}
						, new int[] {9, CORRECTION_LEVEL_M, 182, 1456, 432, 262, 180, 111}
						, new int[] {9, CORRECTION_LEVEL_Q, 132, 1056, 312, 189, 130, 80}
						, new int[] {9, CORRECTION_LEVEL_H, 100, 800, 235, 143, 98, 60}}
			, new int[][] {new int[] {10, CORRECTION_LEVEL_L, 274, 2192, 652, 395, 271, 167}
						, new int[] {10, CORRECTION_LEVEL_M, 216, 1728, 513, 311, 213, 131}
						, new int[] {10, CORRECTION_LEVEL_Q, 154, 1232, 364, 221, 151, 93}
						, new int[] {10, CORRECTION_LEVEL_H, 122, 976, 288, 174, 119, 74}}
			, new int[][] {new int[] {11, CORRECTION_LEVEL_L, 324, 2592, 772, 468, 321, 198}
						, new int[] {11, CORRECTION_LEVEL_M, 254, 2032, 604, 366, 251, 155}
						, new int[] {11, CORRECTION_LEVEL_Q, 180, 1440, 427, 259, 177, 109}
						, new int[] {11, CORRECTION_LEVEL_H, 140, 1120, 331, 200, 137, 85}}
			, new int[][] {new int[] {12, CORRECTION_LEVEL_L, 370, 2960, 883, 535, 367, 226}
						, new int[] {12, CORRECTION_LEVEL_M, 290, 2320, 691, 419, 287, 177}
						, new int[] {12, CORRECTION_LEVEL_Q, 206, 1648, 489, 296, 203, 125}
						, new int[] {12, CORRECTION_LEVEL_H, 158, 1264, 374, 227, 155, 96}}
			, new int[][] {new int[] {13, CORRECTION_LEVEL_L, 428, 3424, 1022, 619, 425, 262}
						, new int[] {13, CORRECTION_LEVEL_M, 334, 2672, 796, 483, 331, 204}
						, new int[] {13, CORRECTION_LEVEL_Q, 244, 1952, 580, 352, 241, 149}
						, new int[] {13, CORRECTION_LEVEL_H, 180, 1440, 427, 259, 177, 109}}
			, new int[][] {new int[] {14, CORRECTION_LEVEL_L, 461, 3688, 1101, 667, 458, 282}
						, new int[] {14, CORRECTION_LEVEL_M, 365, 2920, 871, 528, 362, 223}
						, new int[] {14, CORRECTION_LEVEL_Q, 261, 2088, 621, 376, 258, 159}
						, new int[] {14, CORRECTION_LEVEL_H, 197, 1576, 468, 283, 194, 120}}
			, new int[][] {new int[] {15, CORRECTION_LEVEL_L, 523, 4184, 1250, 758, 520, 320}
						, new int[] {15, CORRECTION_LEVEL_M, 415, 3320, 991, 600, 412, 254}
						, new int[] {15, CORRECTION_LEVEL_Q, 295, 2360, 703, 426, 292, 180}
						, new int[] {15, CORRECTION_LEVEL_H, 223, 1784, 530, 321, 220, 136}}
			, new int[][] {new int[] {16, CORRECTION_LEVEL_L, 589, 4712, 1408, 854, 586, 361}
						, new int[] {16, CORRECTION_LEVEL_M, 453, 3624, 1082, 656, 450, 277}
						, new int[] {16, CORRECTION_LEVEL_Q, 325, 2600, 775, 470, 322, 198}
						, new int[] {16, CORRECTION_LEVEL_H, 253, 2024, 602, 365, 250, 154}}
			, new int[][] {new int[] {17, CORRECTION_LEVEL_L, 647, 5176, 1548, 938, 644, 397}
						, new int[] {17, CORRECTION_LEVEL_M, 507, 4056, 1212, 734, 504, 310}
						, new int[] {17, CORRECTION_LEVEL_Q, 367, 2936, 876, 531, 364, 224}
						, new int[] {17, CORRECTION_LEVEL_H, 283, 2264, 674, 408, 280, 173}}
			, new int[][] {new int[] {18, CORRECTION_LEVEL_L, 721, 5768, 1725, 1046, 718, 442}
						, new int[] {18, CORRECTION_LEVEL_M, 563, 4504, 1346, 816, 560, 345}
						, new int[] {18, CORRECTION_LEVEL_Q, 397, 3176, 948, 574, 394, 243}
						, new int[] {18, CORRECTION_LEVEL_H, 313, 2504, 746, 452, 310, 191}}
			, new int[][] {new int[] {19, CORRECTION_LEVEL_L, 795, 6360, 1903, 1153, 792, 488}
						, new int[] {19, CORRECTION_LEVEL_M, 627, 5016, 1500, 909, 624, 384}
						, new int[] {19, CORRECTION_LEVEL_Q, 445, 3560, 1063, 644, 442, 272}
						, new int[] {19, CORRECTION_LEVEL_H, 341, 2728, 813, 493, 338, 208}}
			, new int[][] {new int[] {20, CORRECTION_LEVEL_L, 861, 6888, 2061, 1249, 858, 528}
						, new int[] {20, CORRECTION_LEVEL_M, 669, 5352, 1600, 970, 666, 410}
						, new int[] {20, CORRECTION_LEVEL_Q, 485, 3880, 1159, 702, 482, 297}
						, new int[] {20, CORRECTION_LEVEL_H, 385, 3080, 919, 557, 382, 235}}
			, new int[][] {new int[] {21, CORRECTION_LEVEL_L, 932, 7456, 2232, 1352, 929, 572}
						, new int[] {21, CORRECTION_LEVEL_M, 714, 5712, 1708, 1035, 711, 438}
						, new int[] {21, CORRECTION_LEVEL_Q, 512, 4096, 1224, 742, 509, 314}
						, new int[] {21, CORRECTION_LEVEL_H, 406, 3248, 969, 587, 403, 248}}
			, new int[][] {new int[] {22, CORRECTION_LEVEL_L, 1006, 8048, 2409, 1460, 1003, 618}
						, new int[] {22, CORRECTION_LEVEL_M, 782, 6256, 1872, 1134, 779, 480}
						, new int[] {22, CORRECTION_LEVEL_Q, 568, 4544, 1358, 823, 565, 348}
						, new int[] {22, CORRECTION_LEVEL_H, 442, 3536, 1056, 640, 439, 270}}
			, new int[][] {new int[] {23, CORRECTION_LEVEL_L, 1094, 8752, 2620, 1588, 1091, 672}
						, new int[] {23, CORRECTION_LEVEL_M, 860, 6880, 2059, 1248, 857, 528}
						, new int[] {23, CORRECTION_LEVEL_Q, 614, 4912, 1468, 890, 611, 376}
						, new int[] {23, CORRECTION_LEVEL_H, 464, 3712, 1108, 672, 461, 284}}
			, new int[][] {new int[] {24, CORRECTION_LEVEL_L, 1174, 9392, 2812, 1704, 1171, 721}
						, new int[] {24, CORRECTION_LEVEL_M, 914, 7312, 2188, 1326, 911, 561}
						, new int[] {24, CORRECTION_LEVEL_Q, 664, 5312, 1588, 963, 661, 407}
						, new int[] {24, CORRECTION_LEVEL_H, 514, 4112, 1228, 744, 511, 315}}
			, new int[][] {new int[] {25, CORRECTION_LEVEL_L, 1276, 10208, 3057, 1853, 1273, 784}
						, new int[] {25, CORRECTION_LEVEL_M, 1000, 8000, 2395, 1451, 997, 614}
						, new int[] {25, CORRECTION_LEVEL_Q, 718, 5744, 1718, 1041, 715, 440}
						, new int[] {25, CORRECTION_LEVEL_H, 538, 4304, 1286, 779, 535, 330}}
			, new int[][] {new int[] {26, CORRECTION_LEVEL_L, 1370, 10960, 3283, 1990, 1367, 842}
						, new int[] {26, CORRECTION_LEVEL_M, 1062, 8496, 2544, 1542, 1059, 652}
						, new int[] {26, CORRECTION_LEVEL_Q, 754, 6032, 1804, 1094, 751, 462}
						, new int[] {26, CORRECTION_LEVEL_H, 596, 4768, 1425, 864, 593, 365}}
			, new int[][] {new int[] {27, CORRECTION_LEVEL_L, 1468, 11744, 3517, 2132, 1465, 902}
						, new int[] {27, CORRECTION_LEVEL_M, 1128, 9024, 2701, 1637, 1125, 692}
						, new int[] {27, CORRECTION_LEVEL_Q, 808, 6464, 1933, 1172, 805, 496}
						, new int[] {27, CORRECTION_LEVEL_H, 628, 5024, 1501, 910, 625, 385}}
			, new int[][] {new int[] {28, CORRECTION_LEVEL_L, 1531, 12248, 3669, 2223, 1528, 940}
						, new int[] {28, CORRECTION_LEVEL_M, 1193, 9544, 2857, 1732, 1190, 732}
						, new int[] {28, CORRECTION_LEVEL_Q, 871, 6968, 2085, 1263, 868, 534}
						, new int[] {28, CORRECTION_LEVEL_H, 661, 5288, 1581, 958, 658, 405}}
			, new int[][] {new int[] {29, CORRECTION_LEVEL_L, 1631, 13048, 3909, 2369, 1628, 1002}
						, new int[] {29, CORRECTION_LEVEL_M, 1267, 10136, 3035, 1839, 1264, 778}
						, new int[] {29, CORRECTION_LEVEL_Q, 911, 7288, 2181, 1322, 908, 559}
						, new int[] {29, CORRECTION_LEVEL_H, 701, 5608, 1677, 1016, 698, 430}}
			, new int[][] {new int[] {30, CORRECTION_LEVEL_L, 1735, 13880, 4158, 2520, 1732, 1066}
						, new int[] {30, CORRECTION_LEVEL_M, 1373, 10984, 3289, 1994, 1370, 843}
						, new int[] {30, CORRECTION_LEVEL_Q, 985, 7880, 2358, 1429, 982, 604}
						, new int[] {30, CORRECTION_LEVEL_H, 745, 5960, 1782, 1080, 742, 457}}
			, new int[][] {new int[] {31, CORRECTION_LEVEL_L, 1843, 14744, 4417, 2677, 1840, 1132}
						, new int[] {31, CORRECTION_LEVEL_M, 1455, 11640, 3486, 2113, 1452, 894}
						, new int[] {31, CORRECTION_LEVEL_Q, 1033, 8264, 2473, 1499, 1030, 634}
						, new int[] {31, CORRECTION_LEVEL_H, 793, 6344, 1897, 1150, 790, 486}}
			, new int[][] {new int[] {32, CORRECTION_LEVEL_L, 1955, 15640, 4686, 2840, 1952, 1201}
						, new int[] {32, CORRECTION_LEVEL_M, 1541, 12328, 3693, 2238, 1538, 947}
						, new int[] {32, CORRECTION_LEVEL_Q, 1115, 8920, 2670, 1618, 1112, 684}
						, new int[] {32, CORRECTION_LEVEL_H, 845, 6760, 2022, 1226, 842, 518}}
			, new int[][] {new int[] {33, CORRECTION_LEVEL_L, 2071, 16568, 4965, 3009, 2068, 1273}
						, new int[] {33, CORRECTION_LEVEL_M, 1631, 13048, 3909, 2369, 1628, 1002}
						, new int[] {33, CORRECTION_LEVEL_Q, 1171, 9368, 2805, 1700, 1168, 719}
						, new int[] {33, CORRECTION_LEVEL_H, 901, 7208, 2157, 1307, 898, 553}}
			, new int[][] {new int[] {34, CORRECTION_LEVEL_L, 2191, 17528, 5253, 3183, 2188, 1347}
						, new int[] {34, CORRECTION_LEVEL_M, 1725, 13800, 4134, 2506, 1722, 1060}
						, new int[] {34, CORRECTION_LEVEL_Q, 1231, 9848, 2949, 1787, 1228, 756}
						, new int[] {34, CORRECTION_LEVEL_H, 961, 7688, 2301, 1394, 958, 590}}
			, new int[][] {new int[] {35, CORRECTION_LEVEL_L, 2306, 18448, 5529, 3351, 2303, 1417}
						, new int[] {35, CORRECTION_LEVEL_M, 1812, 14496, 4343, 2632, 1809, 1113}
						, new int[] {35, CORRECTION_LEVEL_Q, 1286, 10288, 3081, 1867, 1283, 790}
						, new int[] {35, CORRECTION_LEVEL_H, 986, 7888, 2361, 1431, 983, 605}}
			, new int[][] {new int[] {36, CORRECTION_LEVEL_L, 2434, 19472, 5836, 3537, 2431, 1496}
						, new int[] {36, CORRECTION_LEVEL_M, 1914, 15312, 4588, 2780, 1911, 1176}
						, new int[] {36, CORRECTION_LEVEL_Q, 1354, 10832, 3244, 1966, 1351, 832}
						, new int[] {36, CORRECTION_LEVEL_H, 1054, 8432, 2524, 1530, 1051, 647}}
			, new int[][] {new int[] {37, CORRECTION_LEVEL_L, 2566, 20528, 6153, 3729, 2563, 1577}
						, new int[] {37, CORRECTION_LEVEL_M, 1992, 15936, 4775, 2894, 1989, 1224}
						, new int[] {37, CORRECTION_LEVEL_Q, 1426, 11408, 3417, 2071, 1423, 876}
						, new int[] {37, CORRECTION_LEVEL_H, 1096, 8768, 2625, 1591, 1093, 673}}
			, new int[][] {new int[] {38, CORRECTION_LEVEL_L, 2702, 21616, 6479, 3927, 2699, 1661}
						, new int[] {38, CORRECTION_LEVEL_M, 2102, 16816, 5039, 3054, 2099, 1292}
						, new int[] {38, CORRECTION_LEVEL_Q, 1502, 12016, 3599, 2181, 1499, 923}
						, new int[] {38, CORRECTION_LEVEL_H, 1142, 9136, 2735, 1658, 1139, 701}}
			, new int[][] {new int[] {39, CORRECTION_LEVEL_L, 2812, 22496, 6743, 4087, 2809, 1729}
						, new int[] {39, CORRECTION_LEVEL_M, 2216, 17728, 5313, 3220, 2213, 1362}
						, new int[] {39, CORRECTION_LEVEL_Q, 1582, 12656, 3791, 2298, 1579, 972}
						, new int[] {39, CORRECTION_LEVEL_H, 1222, 9776, 2927, 1774, 1219, 750}}
			, new int[][] {new int[] {40, CORRECTION_LEVEL_L, 2956, 23648, 7089, 4296, 2953, 1817}
						, new int[] {40, CORRECTION_LEVEL_M, 2334, 18672, 5596, 3391, 2331, 1435}
						, new int[] {40, CORRECTION_LEVEL_Q, 1666, 13328, 3993, 2420, 1663, 1024}
						, new int[] {40, CORRECTION_LEVEL_H, 1276, 10208, 3057, 1852, 1273, 784}}
		};

		/** <summary>Mode indicators.</summary> */
		private static int ModeNumeric = 1;
		/// <summary>
		/// Like ModeNumeric, these are the four-bit values written at the start of each segment
		/// before its character count.
		/// </summary>
		private static int ModeAlphanumeric = 2;
		private static int ModeByte = 4;
		private static int ModeKanji = 8;
		private static int ModeFnc1First = 5;
		private static int ModeFnc1Second = 9;
		/// <summary>
		/// Besides opening an ECI header, this value marks ECI placeholder positions in the mode
		/// array EncodeAuto builds.
		/// </summary>
		private static int ModeEci = 7;

		protected static int reservedZero = 0;


		/** <summary>Identifier of the barcode</summary> */
		public string getName() { return "QRCode"; }

		/** <summary>Size (in pixels) of a the black or white squares representing bars (modules).</summary> */
		[System.ComponentModel.Category("Appearance"), System.ComponentModel.Description("size (width) of the bars (module)")]
		public int ModuleSize { get { return moduleSize; } set { moduleSize = value; } }


		/** <summary>If true it means tilde used to represent control character in barcode haas to be processed. (~xxx format)</summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("if true (default) the tilde character (~) will be processed")]
		public bool ProcessTilde { get { return this.processTilde; } set { processTilde = value; } }

		/** <summary>Redraw flag.</summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("Redraw symbol. Set this property to true if you change any property of the barcode and you want to rebuild it.")]
		public bool Redraw { get { return this.redraw; } set { redraw = value; } }

		/* <summary> Used to get FNC1 mode setting </summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("FNC1 mode (FNC1_MODE_NO, FNC1_MODE_FIRST or FNC1_MODE_SECOND)")]
		public int Fnc1Mode { get { return this.fnc1Mode; } set { fnc1Mode = value; } }

		/* <summary> Used to get Application Indicator (AIM-ID) if Fnc1Mode is FNC1_MODE_SECOND </summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("Application indicator if Fnc1Mode is FNC1_MODE_SECOND")]
		public byte ApplicationIndicator { get { return this.applicationIndicator; } set { applicationIndicator = value; } }

		/** <summary>Indicates version has to be autoconfigurated.</summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("Allow automatic selection of a larger configuration (than the preferred) if code is too large.")]
		public bool AutoConfigurate { get { return autoConfigurate; } set { autoConfigurate = value; } }

		/** <summary>Indicates structured append has to be used.</summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("Activate structured append.")]
		public bool StructuredAppend { get { return this.structuredAppend; } set { structuredAppend = value; } }

		/** <summary>Counter used for structured append. Value =  (1 - 16)</summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("Number of symbols in structured append (value 1 to 16).")]
		public int StructuredAppendCounter { get { return structuredAppendCounter; } set { structuredAppendCounter = value; } }

		/** <summary>Order used for structured append. Value =  (1 - 16)</summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("Current symbol in structured append (value 1 to 16).")]
		public int StructuredAppendIndex { get { return structuredAppendIndex; } set { structuredAppendIndex = value; } }


		/* Returns an array of QR character values */
		private int[] ToCodeArray(char[] chars)
		{
			// Each char's UTF-16 code is copied as an int. A character above 255 therefore stays
			// above 255 and can only be encoded as kanji, and only when it falls in IsKanji's two
			// ranges.
			int[] codes = new int[chars.GetLength(0)];
			for (int i = 0; i < chars.GetLength(0); i++) codes[i] = chars[i];
			return codes;
		}

		/* <summary>Encodes the value, selects the version and builds the symbol matrix</summary> */
		private void BuildSymbol()
		{
			// The text is re-read from Code on each build, so changes to Code or to processTilde
			// take effect at the next paint.
			string text = code;
			// Clearing controlChars stops ECI placeholders from an earlier build from affecting
			// this one. ProcessTildes refills it only when processTilde is set.
			controlChars = null;
			if (processTilde) text = ProcessTildes(text);
			// A non-null BinaryCode takes precedence over the text. Tilde processing still runs,
			// but its output is encoded only when BinaryCode is null.
			int[] codes = codeBinary;
			if (codes == null) codes = ToCodeArray(text.ToCharArray());
			// The search starts at the preferred version and may only move upward from it.
			selectedVersion = preferredVersion;
			if (selectedVersion < 0) selectedVersion = 0;
			BitBuffer bits = null;
			bool found = false;
			int version;
			// Each pass re-encodes from scratch, because the character count fields widen at
			// versions 10 and 27 and that changes the stream length.
			while (!found)
			{
				bits = new BitBuffer();
				// Header order in the stream: structured append, then ECI, then FNC1, then the
				// data segments.
				WriteStructuredAppend(bits, codes);
				WriteEci(bits, eci);
				if (fnc1Mode == FNC1_MODE_FIRST) bits.AppendBits(ModeFnc1First, 4);
				if (fnc1Mode == FNC1_MODE_SECOND)
				{
					bits.AppendBits(ModeFnc1Second, 4);
					bits.AppendBits(applicationIndicator, 8);
				}
				// At most one branch runs. An encoding value outside the five constants writes no
				// data segment, and only the headers are encoded.
				if (encoding == ENC_AUTO) EncodeAuto(codes, selectedVersion, bits);
				if (encoding == ENC_NUMERIC) EncodeNumeric(codes, 0, codes.GetLength(0), selectedVersion, bits);
				if (encoding == ENC_ALPHA) EncodeAlphanumeric(codes, 0, codes.GetLength(0), selectedVersion, bits);
				if (encoding == ENC_BYTE) EncodeByte(codes, 0, codes.GetLength(0), selectedVersion, bits);
				if (encoding == ENC_KANJI) EncodeKanji(codes, 0, codes.GetLength(0), selectedVersion, bits);
				// With autoConfigurate off, the preferred version is taken as it is, and
				// BuildDataCodewords throws if the data do not fit.
				if (autoConfigurate)
				{
					version = selectedVersion;
					for (; version <= 40; version++)
					{
						// Example: a 200-bit stream needs ceil(200 / 8) = 25 codewords. At level
						// L, version 1 offers 19 and version 2 offers 34, so version 2 is chosen.
						if (capacityTable[version - 1][correctionLevel][CapCodewordsColumn] >= System.Math.Ceiling(bits.GetLength() / 8.0d))
						{
							selectedVersion = capacityTable[version - 1][correctionLevel][CapVersionColumn];
							found = true;
							break;
						}
						// The scan stops at versions 9 and 26, because the stream was built with
						// count field widths that hold only up to those versions. Going past them
						// requires the re-encode below.
						if (version == 9 || version == 26) break;
					}

				}
				else found = true;
				if (!found)
				{
					// Jumps to the first version of the next count-width band and runs the loop
					// again. Past version 26 there is no larger band, so the exception ends the
					// build.
					if (selectedVersion <= 9) selectedVersion = 10;
					else if (selectedVersion <= 26) selectedVersion = 27;
					else throw new System.Exception("Could not find any version to encode " + System.Math.Ceiling((double)(bits.GetLength() / 8)) + " codewords");
				}
			}
			// The codeword array holds data and error correction codewords, interleaved, ready for
			// placement.
			int[] codewords = BuildDataCodewords(bits, selectedVersion, correctionLevel);
			// The matrix is square, with its side taken from versionTable: 21 modules for version
			// 1, growing by 4 per version up to 177.
			symbol = new QRMatrix(versionTable[selectedVersion - 1][SizeColumn], versionTable[selectedVersion - 1][SizeColumn], selectedVersion);
			// Data bits are placed before the mask and format are chosen, because mask selection
			// works on the filled matrix.
			symbol.PlaceDataBits(codewords);
			// ErrorCorrectionLevel returns the same correctionLevel used to build the codewords,
			// so the format information matches the blocks.
			symbol.SelectMaskAndFormat(ErrorCorrectionLevel);
		}


		/// <summary>
		/// The base background erase is skipped. paint clears the surface itself with barBackColor,
		/// and only once a symbol has been built.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent)
		{
		}

		/* <summary>Calls the control OnPaint to draw the barcode.</summary> */
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// Every repaint rebuilds the symbol from the current properties before drawing.
			paint(e.Graphics);
		}

		/* <summary>Draws the barcode.</summary> */
		public void paint(Graphics g)
		{

			// If the build throws, the message goes to the console, symbol becomes null and
			// nothing is drawn. The surface is left untouched, and saveToFile then reports false.
			try
			{
				BuildSymbol();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				symbol = null;
				return;
			}
			// Clearing happens only after a successful build.
			g.Clear(barBackColor);


			// A fixed text line is drawn at the origin in the foreground color. The symbol itself
			// starts at margin on both axes.
			g.DrawString("Register at www.qrcodevendor.example", new Font(new FontFamily("Arial"), 10), new SolidBrush(BarForeColor), 0, 0);

			SolidBrush moduleBrush = new SolidBrush(barForeColor);
			// Column maps to x and row to y. Each set module becomes a moduleSize square offset by
			// margin, and unset modules keep the background color.
			for (int column = 0; column < symbol.GetWidth(); column++)
			{
				for (int row = 0; row < symbol.GetHeight(); row++)
				{
					int x = column * moduleSize;
					int y = row * moduleSize;
					// Whether a module is filled depends only on symbol.HasFlagBits applied to the
					// module value at that column and row.
					if (symbol.HasFlagBits(symbol.GetModule(column, row))) g.FillRectangle(moduleBrush, margin + x, margin + y, moduleSize, moduleSize);
				}
			}
			moduleBrush.Dispose();
			// End coordinates of the symbol area, without a right or bottom margin. Example:
			// margin 30, 21 modules and moduleSize 4 give 30 + 84 = 114.
			currentX = margin + (symbol.GetWidth() * moduleSize);
			currentY = margin + (symbol.GetHeight() * moduleSize);
			// Random.Next returns a non-negative value below Int32.MaxValue, so red DEMO text
			// appears at the centre of the symbol on roughly half of all paints. With the example
			// above the centre is 30 + 84 / 2 = 72.
			int chance = random.Next();
			if (chance < 1073741823) g.DrawString("" + 'D' + 'E' + 'M' + 'O', new Font(new FontFamily("Arial"), 10), new SolidBrush(Color.Red), margin + ((currentX - margin) / 2), margin + ((currentY - margin) / 2));
		}

		/** <summary>X coordinate (column) where the barcode ended after paint. Useful if you need to do additional drawing.</summary> */
		public int getCurrentX()
		{
			// Valid only after a paint; before the first paint it is 0.
			return currentX;
		}

		/** <summary>Y coordinate (row) where the barcode ended after paint. Useful if you need to do additional drawing.</summary> */
		public int getCurrentY()
		{
			// Valid only after a paint. saveToFile uses it with getCurrentX to size the bitmap.
			return currentY;
		}

		/* <summary>Processes the ~~, ~d (character code) and ~e sequences. It sets the controlChars array.</summary> */
		private string ProcessTildes(string text)
		{
			// Sized to the input length, which is never shorter than the output because each
			// escape shrinks the text. Any output position can therefore index it. Every slot
			// starts as NoControlChar.
			controlChars = new int[text.Length];
			int index = 0;
			for (; index < controlChars.GetLength(0); index++) controlChars[index] = NoControlChar;
			int ch = 0;
			int length = text.Length;
			string result = "";
			index = 0;
			for (; index < length; index++)
			{
				ch = text[index];
				// 126 is the code of '~'; every other character is copied unchanged.
				if (ch == 126)
				{
					// A tilde that is the last character is dropped.
					if (index < length - 1)
					{
						char next = text[index + 1];
						// "~~" yields one literal tilde, and the second tilde is skipped so it
						// does not start a new escape.
						if (next == '~')
						{
							result = result + '~';
							index++;
						}
						else
						{
							// Any tilde not followed by a complete ~e or ~d escape is dropped on
							// its own. The characters after it are copied on later iterations, so
							// "~x" becomes "x" and a short "~d12" becomes "d12".
							if (next == 'e' || next == 'E')
							{
								// Needs eight characters from the tilde: '~', 'e' and six digits.
								// For example, "~e000026" becomes one placeholder with ECI value
								// 26.
								if (index < length - 7)
								{
									string digits = text.Substring(index + 2, 6);
									int value = 0;
									try
									{
										// Digits that do not parse are reported to the console and
										// give value 0.
										value = Convert.ToInt32(digits);
									}
									catch (Exception ex)
									{
										Console.WriteLine(ex.Message);
										value = 0;
									}
									// Advancing by 7 plus the loop increment skips all eight
									// characters of the escape.
									index += 7;
									// A '0' marks the ECI position in the output. EncodeAuto finds
									// it through controlChars and writes an ECI header there
									// instead. With a fixed encoding, the '0' is encoded as an
									// ordinary character.
									result = result + "0";
									// The ECI value is stored at the placeholder's output
									// position, which is the index EncodeAuto checks.
									controlChars[result.Length - 1] = value;
									continue;
								}
							}
							// "~d" with three decimal digits becomes the single character with
							// that code, so "~d065" yields 'A'. Values above 255 are clamped to
							// 255, and unparsable digits give 0.
							if (next == 'd' || next == 'D')
							{
								// Needs five characters from the tilde: '~', 'd' and three digits.
								// Advancing by 4 plus the loop increment skips all five.
								if (index < length - 4)
								{
									string digits = text.Substring(index + 2, 3);
									int value = 0;
									try
									{
										value = Convert.ToInt32(digits);
									}
									catch (Exception ex)
									{
										value = 0;
										Console.WriteLine(ex.Message);
									}
									if (value > 255) value = 255;
									result = result + (char)value;
									index += 4;
								}
							}
						}
					}
				}
				else result = result + (char)ch;
			}
			// The result can be shorter than the input, with controlChars still sized to the input
			// length.
			return result;
		}

		/** <summary>Saves the barcode as files (only jpg, gif, png and bmp are currently supported). Returns false for another format or when no symbol could be built.</summary> */
		public bool saveToFile(string filename, string fformat)
		{
			// Format names are compared in upper case, so "png" and "PNG" are both accepted. Any
			// other name returns false before anything is drawn or saved.
			fformat = fformat.ToUpperInvariant();
			if (fformat != "JPEG" && fformat != "JPG" && fformat != "GIF" && fformat != "PNG" && fformat != "BMP") return false;
			// If either dimension is zero, the control itself is resized to 300 by 300 before
			// drawing.
			if (this.Size.Width == 0) this.Size = new System.Drawing.Size(300, 300);
			if (this.Size.Height == 0) this.Size = new System.Drawing.Size(300, 300);
			// The first drawing uses the control size, and its paint also sets currentX and
			// currentY.
			System.Drawing.Bitmap newImage = new Bitmap(this.Size.Width, this.Size.Height);
			System.Drawing.Graphics newGfx = System.Drawing.Graphics.FromImage(newImage);
			paint(newGfx);
			newGfx.Dispose();
			// When the symbol ends beyond the control's size, a second bitmap of exactly currentX
			// by currentY is drawn. That image has no right or bottom margin.
			if (this.Size.Width < currentX || this.Size.Height < currentY)
			{
				newImage.Dispose();
				newImage = new Bitmap(currentX, currentY);
				newGfx = System.Drawing.Graphics.FromImage(newImage);
				paint(newGfx);
				newGfx.Dispose();
			}
			// The file is written even when the build failed, in which case the bitmap was never
			// cleared or drawn.
			if (fformat == "JPEG" || fformat == "JPG") newImage.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
			if (fformat == "GIF") newImage.Save(filename, System.Drawing.Imaging.ImageFormat.Gif);
			if (fformat == "PNG") newImage.Save(filename, System.Drawing.Imaging.ImageFormat.Png);
			if (fformat == "BMP") newImage.Save(filename, System.Drawing.Imaging.ImageFormat.Bmp);
			newImage.Dispose();
			// Reports whether the last paint produced a symbol, not whether the format or the file
			// write succeeded.
			return symbol != null;
		}

		/** <summary>Appends a module (square) to the barcode to be drawn.</summary> */
		protected void addBarWithHeight(Graphics g, int w, bool black, int Y, int Height)
		{
			// Only black bars are filled, but currentX always advances by w, so spaces move the
			// drawing position without painting.
			if (black) g.FillRectangle(new SolidBrush(barForeColor), new RectangleF(currentX, Y, w, Height));
			currentX += w;
		}


		/** <summary>Convert a pattern of black (b) and space (s) into modules (squares).</summary> */
		protected void paintCharWithHeight(Graphics g, string patternColor, string patternBars, int Y, int Height)
		{
			char colorChar, widthChar;
			// The loop runs over patternColor, so patternBars must be at least as long. 'b' means
			// black and any other color character means space. Width digits 1 to 8 multiply
			// moduleSize, and any other width character draws nothing and does not advance. With
			// moduleSize 4, "bsb" and "121" draw a 4-pixel bar, an 8-pixel gap and a 4-pixel bar.
			for (int index = 0; index < patternColor.Length; index++)
			{
				colorChar = patternColor[index];
				widthChar = patternBars[index];
				if (widthChar == '1') addBarWithHeight(g, moduleSize, colorChar == 'b', Y, Height);
				if (widthChar == '2') addBarWithHeight(g, moduleSize * 2, colorChar == 'b', Y, Height);
				if (widthChar == '3') addBarWithHeight(g, moduleSize * 3, colorChar == 'b', Y, Height);
				if (widthChar == '4') addBarWithHeight(g, moduleSize * 4, colorChar == 'b', Y, Height);
				if (widthChar == '5') addBarWithHeight(g, moduleSize * 5, colorChar == 'b', Y, Height);
				if (widthChar == '6') addBarWithHeight(g, moduleSize * 6, colorChar == 'b', Y, Height);
				if (widthChar == '7') addBarWithHeight(g, moduleSize * 7, colorChar == 'b', Y, Height);
				if (widthChar == '8') addBarWithHeight(g, moduleSize * 8, colorChar == 'b', Y, Height);
			}
		}




		/** <summary>Constructor. Builds a QR barcode using the default format: Version 1, Error Correction Level L, auto mode encoding and empty code.</summary> */
		public QRCode()
		{
		}



		/** <summary>Level of error correction.</summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("Error correction level")]
		public int ErrorCorrectionLevel
		{
			// Only 0 to 3, the CORRECTION_LEVEL constants, index the tables; the setter accepts
			// any int.
			get { return correctionLevel; }
			set { correctionLevel = value; }
		}

		/** <summary>Preferred version to use (1 to 40).</summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("Version")]
		public int PreferredVersion
		{
			// First candidate version in BuildSymbol. Its value minus one indexes the version
			// tables, so it has to lie between 1 and 40.
			get { return preferredVersion; }
			set { preferredVersion = value; }
		}

		/** <summary>Value to encode</summary> */
		[System.ComponentModel.Category("Data"), System.ComponentModel.Description("Value to encode")]
		public string Code
		{
			// Ignored for encoding while BinaryCode is non-null.
			get { return code; }
			set { code = value; }
		}

		/** <summary>Binary value to encode</summary> */
		[System.ComponentModel.Category("Data"), System.ComponentModel.Description("Value to encode")]
		public int[] BinaryCode
		{
			// When non-null, these values replace Code. Values 0 to 255 can be encoded as bytes,
			// and values in IsKanji's ranges as kanji.
			get { return codeBinary; }
			set { codeBinary = value; }
		}

		/** <summary>Extended Channel Interpretation.</summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("Extended Channel Interpretation")]
		public int ECI
		{
			// -1 disables the header. Values up to 127 take 8 bits after the indicator, values up
			// to 16383 take 16 bits, and larger values take 24 bits.
			get { return eci; }
			set { eci = value; }
		}

		/** <summary>left, right, top and bottom margin.</summary> */
		[System.ComponentModel.Category("Appearance"), System.ComponentModel.Description("Margin of the barcode (also know as quite zone)")]
		public int Margin
		{
			// Offsets the symbol on the left and top and is included in currentX and currentY. The
			// top-left text line is not offset by it.
			get { return margin; }
			set { margin = value; }
		}

		/** <summary>Interpretation mode.
		* Possible values: <b>ENC_ALPHA, ENC_NUMERIC, ENC_BYTE, ENC_KANJI or ENC_AUTO</b></summary> */
		[System.ComponentModel.Category("Format"), System.ComponentModel.Description("Background color of the barcode")]
		public int Encoding
		{
			// One of the ENC constants. Any other value produces a stream with headers but no data
			// segment.
			get { return encoding; }
			set { encoding = value; }
		}

		/** <summary>Background color of the barcode.</summary> */
		[System.ComponentModel.Category("Appearance"), System.ComponentModel.Description("Background color of the barcode")]
		public Color BarBackColor
		{
			// Used to clear the surface before the modules are drawn.
			get { return barBackColor; }
			set { barBackColor = value; }
		}

		/** <summary>Foreground color of the barcode (the color of the black modules).</summary> */
		[System.ComponentModel.Category("Appearance"), System.ComponentModel.Description("Color of the modules (bars)")]
		public Color BarForeColor
		{
			// Used for set modules and the top-left text line.
			get { return barForeColor; }
			set { barForeColor = value; }
		}

		/* Splits the data into blocks, adds the error correction codewords and interleaves them */
		internal int[] BuildDataCodewords(BitBuffer bits, int version, int level)
		{
			// The terminator is up to four zero bits, shortened when the version has fewer free
			// bits left.
			int terminator = 4;
			// Free bits in the version's data capacity. Example: a 100-bit stream at version 1
			// level L leaves 152 - 100 = 52.
			int remaining = capacityTable[version - 1][level][CapBitsColumn] - bits.GetLength();
			if (remaining < 0) remaining = 0;
			if (remaining < 4) terminator = remaining;
			// Continuing the example: 4 terminator bits make 104 bits and leave 48 free.
			bits.AppendBits(0, terminator);
			remaining -= terminator;
			int padding = 0;
			// Zero bits up to the next byte boundary, never more than the remaining space. At 104
			// bits the padding is 0.
			if (bits.GetLength() % 8 != 0) padding = 8 - bits.GetLength() % 8;
			if (remaining < padding) padding = remaining;
			bits.AppendBits(0, padding);
			remaining -= padding;
			int capacity = capacityTable[version - 1][level][CapCodewordsColumn];
			int[] data = new int[capacity];
			// Whole codewords in use, rounded up: 104 bits give 13.
			int used = (bits.GetLength() + 7) / 8;
			// Reached when the stream exceeds the version, which happens when autoConfigurate is
			// off and the value is too long.
			if (capacity < used) throw new System.Exception("Too many codewords (" + used + ") for version " + version);
			// ReadBits(8) is called once per used codeword to fill the data array in order.
			for (int i = 0; i < used; i++) data[i] = bits.ReadBits(8);
			// Unused data codewords are filled with 236 and 17 alternating, starting with 236.
			// Version 1 level L with 13 used gets six fillers: 236, 17, 236, 17, 236, 17.
			int pad = 236;
			for (int i = used; i < capacity; i++)
			{
				data[i] = pad;
				if (pad == 236) pad = 17; else pad = 236;
			}
			int dataIndex = 0;
			int ecCount;
			int total = 0;
			ObjectCollection dataBlocks = new ObjectCollection();
			ObjectCollection ecBlocks = new ObjectCollection();
			// Only the rows whose level column matches are used, in table order. Version 5 level Q
			// gives two blocks of 15 data codewords, then two blocks of 16, for 62 data codewords
			// in all, equal to its capacity.
			for (int row = 0; row < ecBlockTable[version - 1].GetLength(0); row++) if (ecBlockTable[version - 1][row][EcLevelColumn] == level)
					for (int block = 0; block < ecBlockTable[version - 1][row][EcBlockCountColumn]; block++)
					{
						// The work array is one slot longer than the block's total codewords. Data
						// go in its first slots, and the check codewords are read back right after
						// them.
						int[] blockData = new int[ecBlockTable[version - 1][row][EcBlockTotalColumn] + 1];
						// Data codewords are consumed sequentially across blocks, so block order
						// follows the row order of ecBlockTable.
						for (int k = 0; k < ecBlockTable[version - 1][row][EcBlockDataColumn]; k++) blockData[k] = data[dataIndex++];
						ecCount = ecBlockTable[version - 1][row][EcBlockTotalColumn] - ecBlockTable[version - 1][row][EcBlockDataColumn];
						ReedSolomonEncoder encoder = new ReedSolomonEncoder();
						// The encoder is given the data count and the check count. The lines below
						// read the check codewords from the positions that follow the data.
						encoder.ComputeCheckBytes(blockData, ecBlockTable[version - 1][row][EcBlockDataColumn], ecCount);
						// The data and check parts are kept in separate lists, because the output
						// interleaves all data before any check codewords.
						int[] dataPart = new int[ecBlockTable[version - 1][row][EcBlockDataColumn]];
						for (int k = 0; k < dataPart.GetLength(0); k++) dataPart[k] = blockData[k];
						dataBlocks.AddItem(dataPart);
						total += dataPart.GetLength(0);
						int[] ecPart = new int[ecCount];
						for (int k = 0; k < ecPart.GetLength(0); k++) ecPart[k] = blockData[ecBlockTable[version - 1][row][EcBlockDataColumn] + k];
						ecBlocks.AddItem(ecPart);
						total += ecPart.GetLength(0);
					}
			// The total equals the version's codeword count, for example 62 data plus 72 check
			// codewords give 134 for version 5 level Q.
			int[] result = new int[total];
			int position = 0;
			int outIndex = 0;
			bool more = true;
			// Data are interleaved column by column: codeword 0 of every block, then codeword 1,
			// and so on. A shorter block simply stops contributing. For version 5 Q, position 15
			// takes codewords only from the two 16-codeword blocks.
			while (more)
			{
				more = false;
				for (int b = 0; b < dataBlocks.GetCount(); b++)
				{
					int[] part = (int[])dataBlocks.GetItem(b);
					if (position < part.GetLength(0))
					{
						result[outIndex++] = part[position];
						more = true;
					}
				}
				position++;
			}
			// Check codewords follow the same column-wise order after all data codewords. All
			// check blocks of one level have the same length, so the columns stay full.
			position = 0;
			more = true;
			while (more)
			{
				more = false;
				for (int b = 0; b < ecBlocks.GetCount(); b++)
				{
					int[] part = (int[])ecBlocks.GetItem(b);
					if (position < part.GetLength(0))
					{
						result[outIndex++] = part[position];
						more = true;
					}
				}
				position++;
			}
			return result;
		}

		/// <summary>
		/// eci -1 means none. Example: 26 is written as indicator 0111, a 0 bit and 26 in seven
		/// bits, 12 bits in all.
		/// </summary>
		internal void WriteEci(BitBuffer bits, int eci)
		{
			if (eci > -1)
			{
				bits.AppendBits(ModeEci, 4);
				if (eci <= 127)
				{
					bits.AppendBits(0, 1);
					bits.AppendBits(eci, 7);
				}
				else if (eci <= 16383)
				{
					// Values from 128 to 16383 use a 10 prefix and 14 value bits, 20 bits with the
					// indicator.
					bits.AppendBits(2, 2);
					bits.AppendBits(eci, 14);
				}
				else
				{
					// Larger values use a 110 prefix and 21 value bits, 28 bits with the
					// indicator.
					bits.AppendBits(6, 3);
					bits.AppendBits(eci, 21);
				}
			}
		}

		/// <summary>
		/// The header has 20 bits: indicator 3, the index minus one, the count minus one, then an
		/// eight-bit parity of the value.
		/// </summary>
		internal void WriteStructuredAppend(BitBuffer bits, int[] codes)
		{
			if (structuredAppend)
			{
				bits.AppendBits(3, 4);
				bits.AppendBits(structuredAppendIndex - 1, 4);
				bits.AppendBits(structuredAppendCounter - 1, 4);
				int parity = 0;
				// Parity is the XOR of every byte of the value. Kanji values contribute their high
				// and low bytes, and other values only their low byte. For "AB" the parity is 65
				// XOR 66 = 3.
				for (int i = 0; i < codes.GetLength(0); i++) if (IsKanji(codes[i]))
					{
						int high = codes[i] >> 8;
						int low = codes[i] & 255;
						parity ^= high & 255;
						parity ^= low & 255;
					}
					else parity ^= codes[i] & 255;
				// Parity is computed from the codes being encoded, so every symbol in a sequence
				// must be built from the same whole value to carry the same parity.
				bits.AppendBits(parity, 8);
			}
		}

		/* Number of bits of the character count indicator */
		private int GetCharCountBits(int version, int modeColumn)
		{
			// Each row is a version band. Its first entry is the band's highest version and is not
			// used for lookup. Columns 1 to 4 give the count width for numeric, alphanumeric, byte
			// and kanji.
			int[][] countBits = {new int[] {9, 10, 9, 8, 8}
								, new int[] {26, 12, 11, 16, 10}
								, new int[] {40, 14, 13, 16, 12}
			};
			// Versions up to 9 use the first row, 10 to 26 the second and the rest the third.
			// Example: version 20 numeric gives 12 bits, and version 5 byte gives 8.
			if (version <= 9) return countBits[0][modeColumn];
			else if (version > 9 && version <= 26) return countBits[1][modeColumn];
			else return countBits[2][modeColumn];
		}

		/* Utility method */
		private int LookAhead(int[] lengths, string kind, int version, int[] codes, int start)
		{
			// The window length comes from the version band: the first entry below version 9, the
			// third above 26, otherwise the second.
			int length = 0;
			if (version < 9) length = lengths[0];
			else if (version > 26) length = lengths[2];
			else length = lengths[1];
			// Returns -2 when the input ends inside the window, the first character that fails the
			// kind's test, or -1 when the whole window passes. Character codes are not negative,
			// so the sentinels cannot clash.
			for (int i = start; i < start + length; i++)
			{
				if (i >= codes.GetLength(0)) return -2;
				int ch = codes[i];
				// Kinds: B is a byte value, EB a byte value that is not alphanumeric, K kanji, A
				// alphanumeric, EA alphanumeric but not a digit, N a digit.
				if (kind.Equals("B") && !IsByte(ch)) return ch;
				if (kind.Equals("EB")) if (!IsByte(ch) || IsAlphanumeric(ch)) return ch;
				if (kind.Equals("K") && !IsKanji(ch)) return ch;
				if (kind.Equals("A") && !IsAlphanumeric(ch)) return ch;
				if (kind.Equals("EA")) if (!IsAlphanumeric(ch) || IsNumeric(ch)) return ch;
				if (kind.Equals("N") && !IsNumeric(ch)) return ch;
			}
			return -1;
		}

		/* Utility method */
		private int FindNotOfKind(string kind, int[] codes, int start)
		{
			// Same tests as LookAhead, but it scans to the end of the input. It returns the first
			// failing character, or -1 when all pass.
			for (int i = start; i < codes.GetLength(0); i++)
			{
				int ch = codes[i];
				if (kind.Equals("B") && !IsByte(ch)) return ch;
				if (kind.Equals("EB")) if (!IsByte(ch) || IsAlphanumeric(ch)) return ch;
				if (kind.Equals("K") && !IsKanji(ch)) return ch;
				if (kind.Equals("A") && !IsAlphanumeric(ch)) return ch;
				if (kind.Equals("EA")) if (!IsAlphanumeric(ch) || IsNumeric(ch)) return ch;
				if (kind.Equals("N") && !IsNumeric(ch)) return ch;
			}
			return -1;
		}

		/// <summary>
		/// Works in two passes. The first assigns a mode to every character, and the second turns
		/// each run of equal modes into one segment. Segment boundaries therefore follow the first
		/// pass exactly.
		/// </summary>
		internal void EncodeAuto(int[] codes, int version, BitBuffer bits)
		{
			int mode = ENC_AUTO;
			int breakChar = 0;
			int index = 0;
			// One entry per input position, holding an ENC constant or ModeEci.
			int[] modes = new int[codes.GetLength(0)];
			while (index < codes.GetLength(0))
			{
				// An ECI placeholder gets its own entry, and the next character chooses its mode
				// afresh.
				if (controlChars != null && controlChars[index] != NoControlChar)
				{
					modes[index++] = ModeEci;
					mode = ENC_AUTO;
					continue;
				}
				// Only byte values and kanji-range values can be encoded. Anything else, for
				// example a character above 255 outside IsKanji's ranges, aborts the build.
				if (!IsByte(codes[index]) && !IsKanji(codes[index])) throw new System.Exception("No mode encodes the character " + codes[index]);
				if (mode == ENC_AUTO)
				{
					// The checks run in sequence, so for a character that is both numeric and
					// alphanumeric, the numeric block below has the final say.
					if (IsKanji(codes[index])) mode = ENC_KANJI;
					if (IsByte(codes[index]) && !IsAlphanumeric(codes[index])) mode = ENC_BYTE;
					if (IsAlphanumeric(codes[index]) && !IsNumeric(codes[index]))
					{
						// For a letter or symbol, the window of 6, 7 or 8 is scanned for the first
						// character outside the non-digit alphanumeric set. If that character is a
						// byte value, byte mode is chosen; otherwise it is alphanumeric. "ABC" at
						// version 1 runs past the input end, gets -2, and is alphanumeric.
						breakChar = LookAhead(new int[] { 6, 7, 8 }, "EA", version, codes, index);
						if (breakChar != -1 && breakChar != -2 && IsByte(breakChar)) mode = ENC_BYTE;
						else mode = ENC_ALPHA;
					}
					if (IsNumeric(codes[index]))
					{
						// For a digit, a short window of 4, 4 or 5 is checked first. A breaking
						// byte character that is not alphanumeric selects byte mode, so "12a"
						// starts in byte mode.
						breakChar = LookAhead(new int[] { 4, 4, 5 }, "N", version, codes, index);
						if (breakChar != -1 && breakChar != -2 && IsByte(breakChar) && !IsAlphanumeric(breakChar)) mode = ENC_BYTE;
						else
						{
							// Otherwise a window of 6, 7 or 8 digits decides. A breaking
							// alphanumeric character selects alphanumeric mode, and a full run or
							// the input's end selects numeric. "12345678" at version 1 is numeric.
							breakChar = LookAhead(new int[] { 6, 7, 8 }, "N", version, codes, index);
							if (breakChar != -1 && breakChar != -2 && IsAlphanumeric(breakChar)) mode = ENC_ALPHA;
							else mode = ENC_NUMERIC;
						}
					}
				}
				// Kanji mode covers one character at a time, and the next character decides again.
				if (mode == ENC_KANJI)
				{
					modes[index++] = ENC_KANJI;
					mode = ENC_AUTO;
				}
				else if (mode == ENC_BYTE)
				{
					// After a byte character the following one can switch modes. A kanji switches
					// to kanji. A run of 6, 8 or 9 digits switches to numeric, and a run of 11, 15
					// or 16 non-digit alphanumerics switches to alphanumeric.
					modes[index++] = ENC_BYTE;
					if (index < codes.GetLength(0))
					{
						if (IsKanji(codes[index])) mode = ENC_KANJI;
						breakChar = LookAhead(new int[] { 6, 8, 9 }, "N", version, codes, index);
						if (breakChar == -1) mode = ENC_NUMERIC;
						breakChar = LookAhead(new int[] { 11, 15, 16 }, "EA", version, codes, index);
						// The two runs are disjoint, so at most one of these checks can succeed,
						// and a matching run overrides the kanji choice above.
						if (breakChar == -1) mode = ENC_ALPHA;
					}
				}
				else if (mode == ENC_ALPHA)
				{
					// After an alphanumeric character, a kanji or a non-alphanumeric byte switches
					// modes at once. A run of 13, 15 or 17 digits switches to numeric.
					modes[index++] = ENC_ALPHA;
					if (index < codes.GetLength(0))
					{
						if (IsKanji(codes[index])) mode = ENC_KANJI;
						if (IsByte(codes[index]) && !IsAlphanumeric(codes[index])) mode = ENC_BYTE;
						breakChar = LookAhead(new int[] { 13, 15, 17 }, "N", version, codes, index);
						if (breakChar == -1) mode = ENC_NUMERIC;
					}
				}
				else if (mode == ENC_NUMERIC)
				{
					// After a digit, the next character's class alone decides: kanji, byte, a
					// letter or symbol, or another digit keeping numeric.
					modes[index++] = ENC_NUMERIC;
					if (index < codes.GetLength(0))
					{
						if (IsKanji(codes[index])) mode = ENC_KANJI;
						if (IsByte(codes[index]) && !IsAlphanumeric(codes[index])) mode = ENC_BYTE;
						if (IsAlphanumeric(codes[index]) && !IsNumeric(codes[index])) mode = ENC_ALPHA;
					}
				}
			}
			// Each encoder returns the index after its segment, so the loop moves from run to run.
			// An ECI entry writes its header and advances by one.
			index = 0;
			while (index < codes.GetLength(0))
				if (modes[index] == ENC_KANJI) index = EncodeKanji(codes, index, CountRun(index, modes, ENC_KANJI), version, bits);
				else if (modes[index] == ENC_BYTE) index = EncodeByte(codes, index, CountRun(index, modes, ENC_BYTE), version, bits);
				else if (modes[index] == ENC_ALPHA) index = EncodeAlphanumeric(codes, index, CountRun(index, modes, ENC_ALPHA), version, bits);
				else if (modes[index] == ENC_NUMERIC) index = EncodeNumeric(codes, index, CountRun(index, modes, ENC_NUMERIC), version, bits);
				else if (modes[index] == ModeEci) WriteEci(bits, controlChars[index++]);
		}

		/// <summary>
		/// Length of the run of equal modes starting at start. For modes numeric, numeric,
		/// alphanumeric and start 0, it is 2.
		/// </summary>
		private int CountRun(int start, int[] modes, int encoding)
		{
			int i = start;
			for (; i < modes.GetLength(0); i++) if (modes[i] != encoding) return i - start;
			return i - start;
		}

		/// <summary>
		/// True only for '0' to '9'.
		/// </summary>
		private bool IsNumeric(int ch)
		{
			return !(ch < 48) && !(ch > 57);
		}

		/// <summary>
		/// Collects up to count digits and stops at the first non-digit. Only the collected digits
		/// are counted and encoded.
		/// </summary>
		internal int EncodeNumeric(int[] codes, int start, int count, int version, BitBuffer bits)
		{
			int index = start;
			string digits = "";
			for (; index < count + start; index++)
				if (IsNumeric(codes[index])) digits = digits + (char)codes[index];
				else break;
			bits.AppendBits(ModeNumeric, 4);
			// The count field width comes from column 1 of GetCharCountBits: 10, 12 or 14 bits.
			bits.AppendBits(digits.Length, GetCharCountBits(version, 1));
			// Digits go in groups of three as 10 bits, with a final pair as 7 bits or a final
			// single digit as 4 bits. "12345" gives 123 in 10 bits and 45 in 7 bits.
			for (int i = 0; i < digits.Length; i += 3)
			{
				string group = "" + digits[i];
				if (i + 1 < digits.Length) group = group + digits[i + 1];
				if (i + 2 < digits.Length) group = group + digits[i + 2];
				int value = Convert.ToInt32(group);
				if (group.Length == 3) bits.AppendBits(value, 10);
				if (group.Length == 2) bits.AppendBits(value, 7);
				if (group.Length == 1) bits.AppendBits(value, 4);
			}
			// Returns the position after the last digit taken, which may come before start +
			// count.
			return index;
		}

		/// <summary>
		/// Looks up the value in alphanumericValues, with space stored under the key "SP". Example:
		/// 'A' gives 10 and ':' gives 44. A character not in the table gives -1.
		/// </summary>
		private int GetAlphanumericValue(char ch)
		{
			string key = ch == ' ' ? "SP" : "" + ch;
			for (int i = 0; i < alphanumericValues.GetLength(0); i++) if (alphanumericValues[i][0].Equals(key)) return Convert.ToInt32(alphanumericValues[i][1]);
			return -1;
		}

		/// <summary>
		/// Collects up to count alphanumeric characters and stops at the first other character, as
		/// EncodeNumeric does.
		/// </summary>
		internal int EncodeAlphanumeric(int[] codes, int start, int count, int version, BitBuffer bits)
		{
			int index = start;
			string chars = "";
			for (; index < count + start; index++)
				if (IsAlphanumeric(codes[index])) chars = chars + (char)codes[index];
				else break;
			bits.AppendBits(ModeAlphanumeric, 4);
			// The count width comes from column 2: 9, 11 or 13 bits.
			bits.AppendBits(chars.Length, GetCharCountBits(version, 2));
			// Pairs are written as first * 45 + second in 11 bits, and an odd last character as
			// its value in 6 bits. "AC-" gives 10 * 45 + 12 = 462, then 41.
			for (int i = 0; i < chars.Length; i += 2)
				if (i + 1 < chars.Length) bits.AppendBits(GetAlphanumericValue(chars[i]) * 45 + GetAlphanumericValue(chars[i + 1]), 11);
				else bits.AppendBits(GetAlphanumericValue(chars[i]), 6);
			// Returns the position after the last character taken.
			return index;
		}

		/// <summary>
		/// Accepts the 45 characters that alphanumericValues holds: digits, upper-case letters,
		/// space and $ % * + - . / :. Lower-case letters are not included.
		/// </summary>
		private bool IsAlphanumeric(int ch)
		{
			return
			(ch >= 'A' && ch <= 'Z') ||
			(ch >= '0' && ch <= '9') ||
			ch == ' ' ||
			ch == '$' ||
			ch == '%' ||
			ch == '*' ||
			ch == '+' ||
			ch == '-' ||
			ch == '.' ||
			ch == '/' ||
			ch == ':';
		}

		/// <summary>
		/// Unlike the other encoders, it takes exactly count values without checking them.
		/// </summary>
		internal int EncodeByte(int[] codes, int start, int count, int version, BitBuffer bits)
		{
			bits.AppendBits(ModeByte, 4);
			// The count width comes from column 3: 8 or 16 bits.
			bits.AppendBits(count, GetCharCountBits(version, 3));
			// Each value is written as 8 bits, so values meant for this segment must lie between 0
			// and 255.
			for (int i = start; i < start + count; i++) bits.AppendBits(codes[i], 8);
			return start + count;
		}



		/// <summary>
		/// True for values 0 to 255.
		/// </summary>
		private bool IsByte(int ch)
		{
			return !(ch < 0) && !(ch > 255);
		}

		/// <summary>
		/// Collects up to count kanji-range values and stops at the first other value. The count
		/// field uses column 4: 8, 10 or 12 bits.
		/// </summary>
		internal int EncodeKanji(int[] codes, int start, int count, int version, BitBuffer bits)
		{
			int[] kanji = new int[count];
			int kanjiCount = 0;
			int index = start;
			for (; index < count + start; index++) if (IsKanji(codes[index])) kanji[kanjiCount++] = codes[index]; else break;
			bits.AppendBits(ModeKanji, 4);
			bits.AppendBits(kanjiCount, GetCharCountBits(version, 4));
			// Slots after the collected values stay 0, fall in neither range and write nothing.
			for (int i = 0; i < kanji.GetLength(0); i++)
			{
				// Each value becomes 13 bits: subtract the range base, then take high byte * 192 +
				// low byte. 35000 gives offset 1912, high 7, low 120, and 7 * 192 + 120 = 1464.
				if (kanji[i] >= 33088 && kanji[i] <= 40956)
				{
					int offset = kanji[i] - 33088;
					int high = offset / 256;
					int low = offset % 256;
					bits.AppendBits(high * 192 + low, 13);
				}
				// The second range subtracts a different base. Its first value, 57408, gives
				// offset 7936, high 31, low 0 and 5952.
				if (kanji[i] >= 57408 && kanji[i] <= 60351)
				{
					int offset = kanji[i] - 49472;
					int high = offset / 256;
					int low = offset % 256;
					bits.AppendBits(high * 192 + low, 13);
				}
			}
			// Returns the position after the last kanji value taken.
			return index;
		}

		/// <summary>
		/// True for values from 33088 to 40956 and from 57408 to 60351, the two ranges EncodeKanji
		/// maps.
		/// </summary>
		private bool IsKanji(int ch)
		{
			return (!(ch < 33088) && !(ch > 40956)) || (ch >= 57408 && !(ch > 60351));
		}



	}
}
