using System;
using System.Collections;
using System.Windows.Forms;


namespace Barcode.QRCode2
{
	#region QRCode Matrix
	/// <summary>
	/// QRMatrix = QR Code symbol matrix
	/// 
	/// This file is part of QRCode10
	/// </summary>
	internal class QRMatrix
	{
		#region QRCode Specific Static Field

		/// <summary>
		/// non valid value
		/// </summary>
		private static int QR_UNSET = -1;
		/// <summary>
		/// data module, white
		/// </summary>
		private static int QR_DATA_W = 0;
		/// <summary>
		/// data module, black
		/// </summary>
		private static int QR_DATA_B = 16;
		/// <summary>
		/// timing pattern, white
		/// </summary>
		private static int QR_TIMING_W = 1;
		/// <summary>
		/// timing pattern, black
		/// </summary>
		private static int QR_TIMING_B = 32;
		/// <summary>
		/// separator and alignment pattern, white
		/// </summary>
		private static int QR_ALIGN_W = 3;
		/// <summary>
		/// alignment pattern, black
		/// </summary>
		private static int QR_ALIGN_B = 48;
		/// <summary>
		/// finder pattern, white
		/// </summary>
		private static int QR_FINDER_W = 4;
		/// <summary>
		/// finder pattern, black
		/// </summary>
		private static int QR_FINDER_B = 64;
		/// <summary>
		/// format information, white
		/// </summary>
		private static int QR_FORMAT_W = 5;
		/// <summary>
		/// format information, black
		/// </summary>
		private static int QR_FORMAT_B = 80;
		/// <summary>
		/// version information, white
		/// </summary>
		private static int QR_VERSION_W = 6;
		/// <summary>
		/// version information, black
		/// </summary>
		private static int QR_VERSION_B = 96;

		/// <summary>
		/// alignment pattern centers per version
		/// </summary>
		private int[][] QR_ALIGN_CENTERS = new int [][]
						{ new int[1],
						new int[]{ 1,0 },
						new int[]{ 2,1,6,18 },
						new int[]{ 3,1,6,22 },
						new int[]{ 4,1,6,26 },
						new int[]{ 5,1,6,30 },
						new int[]{ 6,1,6,34 },
						new int[]{ 7,6,6,22,38 },
						new int[]{ 8,6,6,24,42 },
						new int[]{ 9,6,6,26,46 },
						new int[]{ 10,6,6,28,50 },
						new int[]{ 11,6,6,30,54 },
						new int[]{ 12,6,6,32,58 },
						new int[]{ 13,6,6,34,62 },
						new int[]{ 14,13,6,26,46,66 },
						new int[]{ 15,13,6,26,48,70 },
						new int[]{ 16,13,6,26,50,74 },
						new int[]{ 17,13,6,30,54,78 },
						new int[]{ 18,13,6,30,56,82 },
						new int[]{ 19,13,6,30,58,86 },
						new int[]{ 20,13,6,34,62,90 },
						new int[]{ 21,22,6,28,50,72,94}, 
						new int[]{ 22,22,6,26,50,74,98 },
						new int[]{ 23,22,6,30,54,78,102 },
						new int[]{ 24,22,6,28,54,80,106 },
						new int[]{ 25,22,6,32,58,84,110 },
						new int[]{ 26,22,6,30,58,86,114 },
						new int[]{ 27,22,6,34,62,90,118 },
						new int[]{ 28,33,6,26,50,74,98,122 },
						new int[]{ 29,33,6,30,54,78,102,126 },
						new int[]{ 30,33,6,26,52,78,104,130 },
						new int[]{ 31,33,6,30,56,82,108,134 },
						new int[]{ 32,33,6,34,60,86,112,138 },
						new int[]{ 33,33,6,30,58,86,114,142 },
						new int[]{ 34,33,6,34,62,90,118,146 },
						new int[]{ 35,46,6,30,54,78,102,126,150 },
						new int[]{ 36,46,6,24,50,76,102,128,154 },
						new int[]{ 37,46,6,28,54,80,106,132,158 },
						new int[]{ 38,46,6,32,58,84,110,136,162 },
						new int[]{ 39,46,6,26,54,82,110,138,166 },
						new int[]{ 40,46,6,30,58,86,114,142,170 }
						};

		/// <summary>
		/// format info color patterns
		/// </summary>
		private string[] qrFormatPatterns = new string[]
		{ 
			"101010000010010",
			"101000100100101",
			"101111001111100",
			"101101101001011",
			"100010111111001",
			"100000011001110",
			"100111110010111",
			"100101010100000",
			"111011111000100",
			"111001011110011",
			"111110110101010",
			"111100010011101",
			"110011000101111",
			"110001100011000",
			"110110001000001",
			"110100101110110",
			"001011010001001",
			"001001110111110",
			"001110011100111",
			"001100111010000",
			"000011101100010",
			"000001001010101",
			"000110100001100",
			"000100000111011",
			"011010101011111",
			"011000001101000",
			"011111100110001",
			"011101000000110",
			"010010010110100",
			"010000110000011",
			"010111011011010",
			"010101111101101"
		};
		/// <summary>
		/// version info patterns (from version 7)
		/// </summary>
		private int[] qrVersionPatterns = new int[]{ 
													31892,
													34236,
													39577,
													42195,
													48118,
													51042,
													55367,
													58893,
													63784,
													68472,
													70749,
													76311,
													79154,
													84390,
													87683,
													92361,
													96236,
													102084,
													102881,
													110507,
													110734,
													117786,
													119615,
													126325,
													127568,
													133589,
													136944,
													141498,
													145311,
													150283,
													152622,
													158308,
													161089,
													167017
												};

		#endregion

		/// <summary>
		/// pixel array
		/// </summary>
		private int[][] vals;
		/// <summary>
		/// code version
		/// </summary>
		private int version;
		/// <summary>
		/// width of the symbol
		/// </summary>
		private int width;
		/// <summary>
		/// height of the symbol
		/// </summary>
		private int height;


		#region Constructor

		/// <summary>
		/// Initialize the symbol and draw the function patterns that will apply the whole life of this symbol
		/// </summary>
		/// <param name="width">width of the symbol</param>
		/// <param name="height">height of the symbol</param>
		/// <param name="version">version of the symbol</param>
		public QRMatrix (int width, int height, int version)
		{
			// The version selects a row in QR_ALIGN_CENTERS and the version-information pattern, so it
			// must be between 1 and 40.
			this.version = version;
			vals = new int[width][];
			for (int i=0; i<width; i++)
			{
				// Every module starts as QR_UNSET, meaning "not yet assigned". PlaceDataBits
				// later fills exactly the modules that are still in this state.
				vals[i] = new int[height];
				for (int j=0; j<height; j++)
					vals[i][j] = QR_UNSET;
			}
			this.height = height;
			this.width = width;
			for (int k=0; k<width; k++)
			{
				for (int l=0; l<height; l++)
					vals[k][l] = QR_UNSET;	//point
			}
			// Drawing order matters. The finders come first so that drawAlignmentPattern can
			// detect them and skip alignment centers that overlap them.
			drawFinderPattern (0, 0); 			// upper left corner
			// These lines are the white separators on the inner edges of each finder. They use the
			// alignment-white value, which data placement and masking never overwrite.
			drawLine (7,0,7,7,QR_ALIGN_W);
			drawLine (0,7,7,7,QR_ALIGN_W);
			drawFinderPattern (width-7, 0);
			drawLine (width-8,0,width-8,7,QR_ALIGN_W);
			drawLine (width-8,7,width-1,7,QR_ALIGN_W);
			drawFinderPattern (0, height-7);
			drawLine (7,height-8,7,height-1,QR_ALIGN_W);
			drawLine (0,height-8,7,height-8,QR_ALIGN_W);
			drawAlignmentPattern (version);
			// Format and version areas are first reserved with all-white placeholders so that data
			// placement skips them. The real bits are written in SelectMaskAndFormat.
			WriteFormatInfo(vals, -1);
			WriteVersionInfo(version,true);
			// Timing patterns run along row and column 6, between the separators. Even positions
			// are dark, so the pattern both starts and ends dark next to the finders.
			for (int i1 = 8; i1 < width - 8; i1++)
				if (i1 % 2 == 0)
					SetModule (i1, 6,QR_TIMING_B);
				else
					SetModule (i1, 6,QR_TIMING_W);
			
			for (int j1 = 8; j1 < height - 8; j1++)
				if (j1 % 2 == 0)
					SetModule (6, j1,QR_TIMING_B);
				else
					SetModule (6, j1,QR_TIMING_W);
		} //QRMatrix


		/// <summary>
		/// Set a module value
		/// </summary>
		/// <param name="x">column</param>
		/// <param name="y">row</param>
		/// <param name="value">module value</param>
		public void SetModule (int x, int y, int value)
		{
			this.SetModule (vals, x, y, value);
		} //SetModule


		/// <summary>
		/// Set a module value in the given matrix
		/// </summary>
		private void SetModule (int[][] matrix, int x, int y, int value)
		{
			matrix[x][y] = value;
		} //SetModule


		/// <summary>
		/// Get a module value
		/// </summary>
		public int GetModule (int x, int y)
		{
			return vals[x][y];
		} //GetModule


		/// <summary>
		/// Draw a finder pattern on a specific place
		/// </summary>
		/// <param name="x">left</param>
		/// <param name="y">top</param>
		private void drawFinderPattern (int x, int y)
		{
			// This produces concentric 7x7 dark, 5x5 light and 3x3 dark squares. Each call
			// overwrites the inside of the previous one.
			drawFilledBox (x,y,x+6,y+6,QR_FINDER_B);
			drawFilledBox (x+1,y+1,x+5,y+5,QR_FINDER_W);
			drawFilledBox (x+2,y+2,x+4,y+4,QR_FINDER_B);
		} //drawFinderPattern


		/// <summary>
		/// Draw an alignment box on a specific place
		/// </summary>
		/// <param name="x">left</param>
		/// <param name="y">top</param>
		private void drawAlignmentBox (int x, int y)
		{
			// This produces a 5x5 alignment pattern: a dark ring, a light ring and a dark center,
			// with (x, y) as its top-left corner.
			drawFilledBox (x,y,x+4,y+4,QR_ALIGN_B);
			drawFilledBox (x+1,y+1,x+3,y+3,QR_ALIGN_W);
			drawFilledBox (x+2,y+2,x+2,y+2,QR_ALIGN_B);
		} //drawAlignmentBox


		/// <summary>
		/// Draw alignment patterns according to the version
		/// </summary>
		/// <param name="version">version of the symbol</param>
		private void drawAlignmentPattern (int version)
		{
			// Each row holds the version, a second number that is not used here, and then the
			// alignment center coordinates from index 2 onward. The pattern is placed at every
			// pairing of two centers. For version 1 the row has no centers, so nothing is drawn.
			int[] pattern = QR_ALIGN_CENTERS[version];
			for(int i=2;i<pattern.GetLength(0);i++)
				for(int j=2;j<pattern.GetLength(0);j++)
					if(vals[pattern[j]][pattern[i]]!=QR_FINDER_W && vals[pattern[j]][pattern[i]]!=QR_FINDER_B)
						drawAlignmentBox(pattern[j]-2,pattern[i]-2);
		} //drawAlignmentPattern


		/// <summary>
		/// check if the 2x2 block starting at the module has a single color
		/// </summary>
		/// <param name="x">row module</param>
		/// <param name="y">col module</param>
		/// <param name="vals">pixel array</param>
		/// <returns>1 if the block has a single color, else 0</returns>
		private int checkSameColorBlock (int x, int y, int[][] vals)
		{
			// A block that would extend past the last column or row gets no penalty.
			if (x >= vals.GetLength(0) - 1)
				return 0;
			if (y >= vals[x].GetLength(0) - 1)
				return 0;
			// The method returns 1 when all four modules are light or all four are dark. In the
			// second test, any light module gives 0, so only an all-dark block reaches 1.
			if (!HasFlagBits (vals[x][y]) && !HasFlagBits (vals[x + 1][y]) && !HasFlagBits (vals[x][y + 1]) && !HasFlagBits (vals[x + 1][y + 1]))
				return 1;
			return !HasFlagBits (vals[x][y]) || !HasFlagBits (vals[x + 1][y]) || !HasFlagBits (vals[x][y + 1]) || !HasFlagBits (vals[x + 1][y + 1]) ? 0 : 1;
		} //checkSameColorBlock


		/// <summary>
		/// Check if a finder-like pattern appears vertically
		/// </summary>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <param name="vals"></param>
		/// <returns></returns>
		private bool checkVerticalPattern(int row, int col, int[][] vals){
			// Seven modules must fit starting at this position; otherwise there is no match.
			if(row>=vals.GetLength(0)-6){
				return false;
			}
			bool result1 = true;
			bool result2 = true;
			// The 1:1:3:1:1 dark/light run must have a light module, or the symbol edge, on both
			// sides to count as finder-like.
			if(row==0) result1 = true; else result1 = !HasFlagBits(vals[row-1][col]);
			if(row>=vals.GetLength(0)-7) result2 = true; else result2 = !HasFlagBits(vals[row+7][col]);
			
			if(		result1 && 
				HasFlagBits(vals[row][col]) && 
				!HasFlagBits(vals[row+1][col]) && 
				HasFlagBits(vals[row+2][col]) && 
				HasFlagBits(vals[row+3][col]) && 
				HasFlagBits(vals[row+4][col]) && 
				!HasFlagBits(vals[row+5][col]) && 
				HasFlagBits(vals[row+6][col]) ){ 

				return result2;
			}
			return false;
			
		} //checkVerticalPattern


		/// <summary>
		/// Check if a finder-like pattern appears horizontally
		/// </summary>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <param name="vals"></param>
		/// <returns></returns>
		private bool checkHorizontalPattern(int row, int col, int[][] vals){
			if(col>=vals[row].GetLength(0)-6){
				return false;
			}
			bool result1 = true;
			bool result2 = true;
			if(col==0) result1 = true; else result1 = !HasFlagBits(vals[row][col-1]);
			if(col>=vals[row].GetLength(0)-7) result2 = true; else result2 = !HasFlagBits(vals[row][col+7]);
			
			if(		result1 && 
				HasFlagBits(vals[row][col]) && 
				!HasFlagBits(vals[row][col+1]) && 
				HasFlagBits(vals[row][col+2]) && 
				HasFlagBits(vals[row][col+3]) && 
				HasFlagBits(vals[row][col+4]) && 
				!HasFlagBits(vals[row][col+5]) && 
				HasFlagBits(vals[row][col+6]) ){ 

				return result2;
			}
			return false;
		} //checkHorizontalPattern


		/// <summary>
		/// calculate line weight on the X axis
		/// </summary>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <param name="vals"></param>
		/// <returns></returns>
		private int calculateWeightLineX (int row, int col, int[][] vals)
		{
			// A run is counted only at its first module. A module that matches its predecessor
			// returns 0, so each run contributes once.
			if (row >= 1 && HasFlagBits (vals[row - 1][col]) == HasFlagBits (vals[row][col]))
				return 0;
			int i = 1;
			// The run extends while modules keep the starting module's color. The result is the
			// full run length, at least 1.
			for (int j = row + 1; j < vals.GetLength(0); j++)
			{
				if (HasFlagBits (vals[j][col]) != HasFlagBits (vals[row][col]))
					break;
				i++;
			}
			return i;
		} //calculateWeightLineX


		/// <summary>
		/// calculate line weight on the Y axis
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="vals"></param>
		/// <returns></returns>
		private int calculateWeightLineY (int x, int y, int[][] vals)
		{
			if (y >= 1 && HasFlagBits (vals[x][y - 1]) == HasFlagBits (vals[x][y]))
				return 0;
			int i = 1;
			for (int j = y + 1; j < vals[x].GetLength(0); j++)
			{
				if (HasFlagBits (vals[x][j]) != HasFlagBits (vals[x][y]))
					break;
				i++;
			}
			return i;
		} //calculateWeightLineY


		/// <summary>
		/// Score each mask pattern
		/// </summary>
		/// <returns>index of the mask pattern with the lowest penalty</returns>
		private int selectMask ()
		{
			// One score is kept per mask 0-7: long runs, 2x2 blocks, finder-like patterns and the
			// dark-module balance.
			int[] penalty = new int[8];
			int[] runPenalty = new int[8];
			int[] blockPenalty = new int[8];
			int[] finderPenalty = new int[8];
			int[] balancePenalty = new int[8];
			for (int i = 0; i < 8; i++)
			{
				int[][] masked = applyMask (i);
				runPenalty[i] = 0;
				blockPenalty[i] = 0;
				finderPenalty[i] = 0;
				balancePenalty[i] = 0;
				int dark = 0;
				for (int k = 0; k < width; k++)
				{
					for (int l = 0; l < height; l++)
					{
						if (HasFlagBits (masked[k][l]))
							dark++;
						
						int run = calculateWeightLineX (k, l, masked);
						if (run > 5)
							runPenalty[i] += 3 + (run - 5);
						run = calculateWeightLineY (k, l, masked);
						if (run > 5)
							runPenalty[i] += 3 + (run - 5);
						
						if (checkVerticalPattern (k, l, masked))
							finderPenalty[i] += 40;
						if (checkHorizontalPattern (k, l, masked))
							finderPenalty[i] += 40;
						
						if (checkSameColorBlock (k, l, masked) > 0)
							blockPenalty[i] += 3;
					}
				}
				
				int total = masked.GetLength (0) * masked[0].GetLength (0);
				int deviation = 0;
				// Integer percentage of dark modules. For example, 250 dark modules out of 441
				// gives 56, which is 6 away from 50 and costs 10 points.
				int darkPercent = 100 * dark / total;
				if (darkPercent >= 50)
					deviation = darkPercent - 50;
				else if (darkPercent < 50)
					deviation = 50 - darkPercent;
				// An exact multiple of 5 is reduced by one first, so a deviation of exactly 5
				// costs nothing and 10 costs 10 points.
				if (deviation % 5 == 0 && deviation > 0)
					deviation--;
				deviation = deviation / 5;
				balancePenalty[i] += 10 * deviation;
			}
			
			int best = 0;
			
			for (int mask = 0; mask < 8; mask++)
				penalty[mask] = runPenalty[mask] + blockPenalty[mask] + finderPenalty[mask] + balancePenalty[mask];
			
			// Strict comparison means that on a tie the lower mask index wins.
			for (int mask = 1; mask < 8; mask++)
			{
				if (penalty[best] > penalty[mask])
					best = mask;
			}
			return best;
		} //selectMask


		/// <summary>
		/// Calculate pattern value
		/// </summary>
		/// <param name="mask">mask pattern</param>
		/// <returns>matrix</returns>
		private int[][] applyMask (int mask)
		{
			// The result is a separate copy, so each mask trial leaves vals unchanged.
			int[][] masked = new int[this.width][];
			for (int j = 0; j < this.width; j++)
				masked[j] = new int[this.height];

			for (int k = 0; k < this.width; k++)
			{
				for (int l = 0; l < this.height; l++)
					masked[k][l] = vals[k][l];
			}
			int val = 0;
			for (int row = 0; row < this.width; row++)
			{
				for (int column = 0; column < this.height; column++)
				{
					if (mask == 0)
						val = (row + column) % 2;
					if (mask == 1)
						val = row % 2;
					if (mask == 2)
						val = column % 3;
					if (mask == 3)
						val = (row + column) % 3;
					if (mask == 4)
						val = (row / 2 + column / 3) % 2;
					if (mask == 5)
						val = row * column % 2 + row * column % 3;
					if (mask == 6)
						val = (row * column % 2 + row * column % 3) % 2;
					if (mask == 7)
						val = (row * column % 3 + (row + column) % 2) % 2;
					// A mask formula result of 0 means "invert this module". It is stored as val =
					// 1 for the code below.
					if (val == 0)
						val = 1;
					else
						val = 0;
					
					bool flag = true;

					// Only data-state cells (light, dark or unassigned) are masked. Function
					// patterns, with values 1 to 6 and 32 to 96, are copied unchanged.
					if (vals[column][row] == QR_DATA_W)
						flag = false;
					if (vals[column][row] == QR_DATA_B)
						flag = false;
					if (vals[column][row] == QR_UNSET)
						flag = false;

					if (!flag)
					{
						// An unassigned cell counts as light here, so any leftover module still
						// receives the mask color.
						if (!HasFlagBits (vals[column][row]))
						{
							if (val == 0)
								masked[column][row] = QR_DATA_W;
							else
								masked[column][row] = QR_DATA_B;
						}
						else if (HasFlagBits (vals[column][row]))
						{
							if (val == 1)
								masked[column][row] = QR_DATA_W;
							else
								masked[column][row] = QR_DATA_B;
						}
					}
				}
			}
			
			return masked;
		} //applyMask


		/// <summary>
		/// Draw filled box
		/// </summary>
		/// <param name="minx"></param>
		/// <param name="miny"></param>
		/// <param name="maxx"></param>
		/// <param name="maxy"></param>
		/// <param name="value"></param>
		private void drawFilledBox (int minx, int miny, int maxx, int maxy, int value)
		{
			for (int i = minx; i <= maxx; i++)
			{
				for (int j = miny; j <= maxy; j++)
				{
					SetModule (i, j, value);
				}
			}
		} //drawFilledBox


		/// <summary>
		/// Draw box line
		/// </summary>
		/// <param name="minx"></param>
		/// <param name="miny"></param>
		/// <param name="maxx"></param>
		/// <param name="maxy"></param>
		/// <param name="value"></param>
		private void drawLine (int minx, int miny, int maxx, int maxy, int value)
		{
			if (miny == maxy)
			{
				for (int k = minx; k <= maxx; k++)
					SetModule (k, miny, value);

			}
			else
			{
				for (int j = miny; j <= maxy; j++)
					SetModule (minx, j, value);

			}
		} //drawLine


		/// <summary>
		/// Draw the format information
		/// </summary>
		/// <param name="matrix"></param>
		/// <param name="value"></param>
		internal void WriteFormatInfo (int[][] matrix, int value)
		{
			BitBuffer bs = new BitBuffer ();
			// A value of -1 writes 15 zero bits, producing an all-light placeholder that reserves
			// the format area.
			if (value == -1)
				bs.AppendBits (0, 15);
			else
				bs.AppendBits (System.Convert.ToInt32 (qrFormatPatterns[value], 2), 15);
			for (int i = 0; i <= 7; i++)
			{
				// Bits are consumed from the end, so the least significant bit is placed first.
				int j = bs.ReadBitsFromEnd (1);
				if (j != 0)
					j = QR_FORMAT_B;
				else
					j = QR_FORMAT_W;
				// Row 6 is the timing pattern, so the bits for i = 6 and i = 7 are shifted down
				// one row to skip it.
				if (i <= 5)
					this.SetModule (matrix, 8, i, j);
				else
					this.SetModule (matrix, 8, i + 1, j);
				this.SetModule (matrix, width - 1 - i, 8, j);
			}
			
			for (int l = 0; l < 7; l++)
			{
				int i1 = bs.ReadBitsFromEnd (1);
				if (i1 != 0)
					i1 = QR_FORMAT_B;
				else
					i1 = QR_FORMAT_W;
				// The remaining 7 bits go up the lower left edge and along row 8 from column 7
				// leftward. Column 6 (timing) is skipped because l = 1 maps to column 5.
				this.SetModule (matrix, 8, this.height - 7 + l, i1);
				if (l == 0)
					this.SetModule (matrix, 7 - l, 8, i1);
				else
					this.SetModule (matrix, 6 - l, 8, i1);
			}
			
			// This module is always dark, independent of the format bits.
			this.SetModule (matrix, 8, this.height - 8, QR_FORMAT_B);
		} //WriteFormatInfo


		/// <summary>
		/// Draw the version information
		/// </summary>
		/// <param name="version"></param>
		/// <param name="erase"></param>
		internal void WriteVersionInfo (int version, bool erase)
		{
			
			// Only versions 7 and up carry version information.
			if(version < 7) return;
			BitBuffer bs1 = new BitBuffer();
			if(erase){
				bs1.AppendBits(0,18);
			}else{
				// qrVersionPatterns starts at version 7, so its index is version - 7, which runs from
				// 0 to 33.
				bs1.AppendBits(qrVersionPatterns[version - 7],18);
			}
			for(int i = 0;i<=17;i++){
				int k = bs1.ReadBitsFromEnd(1);
				if(k==1) k = QR_VERSION_B; else k = QR_VERSION_W;
				// Each bit maps to a 3x6 block: i / 3 gives the position along the edge (0-5), and
				// i % 3 gives the offset across it (0-2). The same bit is written into both
				// mirrored blocks.
				int j2 = i % 3;
				int k2 = i / 3;
				SetModule(k2,height - 11 + j2, k);
				SetModule(width - 11 + j2,k2, k);
			}
			
		} //WriteVersionInfo


		/// <summary>
		/// Choose the mask pattern and draw the format and version information
		/// </summary>
		/// <param name="correction"></param>
		internal void SelectMaskAndFormat (int correction)
		{
			int col = 0;
			// Level bits as stored in the format word: L = 1, M = 0, Q = 3, H = 2. Any other value
			// falls back to 0, the same as M.
			if (correction == QRCode.CORRECTION_LEVEL_L) col = 1;
			if (correction == QRCode.CORRECTION_LEVEL_M) col = 0;
			if (correction == QRCode.CORRECTION_LEVEL_Q) col = 3;
			if (correction == QRCode.CORRECTION_LEVEL_H) col = 2;
			// The format index is level * 8 + mask. For example, Q with mask 5 gives 29.
			col <<= 3;
			// The mask is chosen while the format and version areas still hold their placeholders,
			// so the scoring sees them in that state.
			int patternIndex = selectMask ();
			col |= patternIndex;
			WriteFormatInfo (vals, col);

			WriteVersionInfo (version, false);
			// The final mask is applied last. Masking copies non-data cells unchanged, so the
			// format and version modules just written keep their values.
			this.vals = applyMask (patternIndex);
		} //SelectMaskAndFormat


		/// <summary>
		/// Draw data strings
		/// </summary>
		/// <param name="dataValues"></param>
		internal void PlaceDataBits (int[] dataValues)
		{
			// Two cursors each hold column, row and direction. The first starts in the rightmost
			// column and the second one column to its left. Both start one step below the bottom
			// row and move upward.
			int[] leftCursor = new int[3];
			int[] rightCursor = new int[3];
			int[] cursor = null;

			rightCursor[0] = width - 1;
			rightCursor[1] = height;
			rightCursor[2] = -1;
			
			leftCursor[0] = width - 2;
			leftCursor[1] = height;
			leftCursor[2] = -1;
			
			bool right = true;
			bool found = false;
			int i = 0;
			
			for (int j = 0; j < dataValues.Length && i >= 0; j++)
			{
				// Each value contributes its low 8 bits, most significant bit first: the shift
				// yields 128 down to 1.
				int bit = 256;

				for (int k = 0; k <= 7; k++)
				{
					i++;
					bit >>= 1;
					found = false;
					
					// The cursors alternate right, left, right… and each one advances on its own
					// turn. Occupied modules are skipped until an unassigned one is found.
					while (!found)
					{
						if (right)
						{
							StepZigZag (rightCursor);
							cursor = rightCursor;
						}
						else
						{
							StepZigZag (leftCursor);
							cursor = leftCursor;
						}
						
						if (vals[cursor[0]][cursor[1]] == QR_UNSET)
							found = true;
						
						// The toggle runs even when a module is found, so the next bit resumes
						// with the other column of the pair.
						right = !right;
					}
					
					if ((dataValues[j] & bit) != 0)
						SetModule (cursor[0], cursor[1], QR_DATA_B);
					else
						SetModule (cursor[0], cursor[1], QR_DATA_W);
				}
			}

		} //PlaceDataBits


		/// <summary>
		/// Move the point position
		/// </summary>
		/// <param name="curPos"></param>
		internal void StepZigZag (int[] curPos)
		{
			curPos[1] = curPos[1] + curPos[2];
			// When a cursor passes the top or bottom edge, it reverses direction and moves two
			// columns left. From column 7 or 8 it moves three, jumping over the vertical
			// timing pattern in column 6.
			if (curPos[1] < 0)
			{
				curPos[1] = 0;
				if (curPos[0] == 7 || curPos[0] == 8)
					curPos[0] = curPos[0] - 3;
				else
					curPos[0] = curPos[0] - 2;
				curPos[2] = 1;
			}
			if (curPos[1] >= this.height)
			{
				curPos[1] = this.height - 1;
				if (curPos[0] == 7 || curPos[0] == 8)
					curPos[0] = curPos[0] - 3;
				else
					curPos[0] = curPos[0] - 2;
				curPos[2] = -1;
			}
		} //StepZigZag


		/// <summary>
		/// Print the matrix
		/// </summary>
		internal void PrintMatrix ()
		{
			for (int i=0; i<GetHeight(); i++)
			{
				Console.WriteLine ("");
				for (int j=0; j<GetWidth(); j++)
				{
					if (IsFlaggedAt (j, i)) Console.Write ("X");
					else Console.Write (".");
				}
			}
		} //PrintMatrix

		#endregion


		internal int GetWidth ()
		{
			return width;
		} //GetWidth


		internal int GetHeight ()
		{
			return height;
		} //GetHeight


		internal bool IsFlaggedAt (int i, int j)
		{
			if (vals[i][j] == QR_UNSET)
				return false;
			// The high nibble marks dark modules (16, 32, …, 96). Unassigned cells (-1) are
			// checked first because -1 would also pass the mask test.
			return ((vals[i][j] & 0xf0) > 0);
		} //IsFlaggedAt


		internal bool HasFlagBits (int value)
		{
			if (value == QR_UNSET)
				return false;
			return ((value & 0xf0) > 0);
		} //HasFlagBits
	} //QRMatrix


	#endregion

	#region Bit Buffer
	/// <summary>
	/// BitBuffer handler
	/// 
	/// This file is part of QRCode10
	/// </summary>
	internal class BitBuffer
	{
		/// <summary>
		/// Bits are stored as a string of '0' and '1' characters, first-appended bit first.
		/// </summary>
		protected string value = "";

		#region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public BitBuffer ()
		{
		} //BitBuffer

		#endregion

		#region Bit manager
		/// <summary>
		/// add bits
		/// </summary>
		/// <param name="bit"></param>
		/// <param name="bitLength"></param>
		public void AppendBits (int bit, int bitLength)
		{
			// Bits are appended most significant first. For example, AppendBits(5, 4) appends
			// "0101". Bits above bitLength are ignored.
			for (int i = bitLength - 1; i >= 0; i--)
			{
				int c = (int)System.Math.Pow (2, i);
				if ((bit & c) == 0)
					value += "0";
				else
					value += "1";
			}
		} //AppendBits
		/// <summary>
		/// Add a buffer
		/// </summary>
		/// <param name="bytes"></param>
		public void AppendBuffer (BitBuffer bytes)
		{
			value += bytes.value;
		} //AppendBuffer
		/// <summary>
		/// Return the buffer's lenght
		/// </summary>
		/// <returns></returns>
		public int GetLength ()
		{
			return value.Length;
		} //GetLength



		/// <summary>
		/// Read bits from Start
		/// </summary>
		/// <param name="bitLength"></param>
		/// <returns></returns>
		public int ReadBits (int bitLength)
		{
			// On an empty buffer this returns 1. A short read is padded on the right with '1'
			// characters up to bitLength.
			if (value.Length == 0) return 1;
			string valueBis = "";
			if (bitLength < value.Length)
			{
				valueBis = value.Substring (0, bitLength);
				value = value.Substring (bitLength);
			}
			else
			{
				valueBis = value;
				value = "";
				for(;valueBis.Length < bitLength;valueBis += "1");
			}
			return convertToInt (valueBis);			
		} //ReadBits


		/// <summary>
		/// Read bits from end
		/// </summary>
		/// <param name="bitLength"></param>
		/// <returns></returns>
		public int ReadBitsFromEnd (int bitLength)
		{
			// On an empty buffer this returns 0, and a short read returns only the remaining bits.
			// An over-long read therefore yields zeros instead of failing.
			if (value.Length == 0) return 0;
			string valueBis = "";
			if(bitLength < value.Length){
				valueBis = value.Substring(value.Length - bitLength);
				value = value.Substring(0, value.Length - bitLength);
			}else{
				valueBis = value;
				value = "";
			}
			return convertToInt (valueBis);			
		} //ReadBitsFromEnd


		/// <summary>
		/// Binary to decimal convertion
		/// </summary>
		/// <param name="num"></param>
		/// <returns></returns>
		private int convertToInt (string num)
		{
			return System.Convert.ToInt32 (num, 2);
		} //convertToInt
		#endregion
	#endregion
	} //BitBuffer class



	#region Object collection
	/// <summary>
	/// ObjectCollection = implements an array of object
	/// this file is part of QRCode10
	/// </summary>
	internal class ObjectCollection : System.Collections.ArrayList
	{

		/// <summary>
		/// return an object by index
		/// </summary>
		/// <returns></returns>
		public object GetItem (int index) 
		{
			return(this[index]);
		}

		/// <summary>
		/// set the specified object to index
		/// </summary>
		/// <param name="o"></param>
		public void SetItem (object o,int index)
		{
			this[index] = o;
		}

		/// <summary>
		/// Add object into array
		/// </summary>
		/// <param name="o"></param>
		public void AddItem (object o)
		{
			this.Add (o);
		}

		/// <summary>
		/// Return the number of element in the array
		/// </summary>
		public int GetCount ()
		{
			return(this.Count);
		}

		/// <summary>
		/// Clear the array
		/// </summary>
		public void ClearItems ()
		{
			this.Clear ();
		}
	} // End of ObjectCollection
	#endregion
} //QRCode namespace


#region QRCode Encoder

namespace Barcode.QRCode2
{
/// <summary>
/// ===========================================================================
/// ReedSolomonEncoder - computes the error correction codewords
///
/// This file is part of QRCode10
/// ============================================================================
/// </summary>
internal partial class ReedSolomonEncoder
{
    // static fields
    private static int[] gexp;
    private static int[] glog;
    private static int[] gexpOffset_1;
    private static int[] gexpOffset7;
    private static int[] gexpOffset10;
    private static int[] gexpOffset13;
    private static int[] gexpOffset15;
    private static int[] gexpOffset16;
    private static int[] gexpOffset17;
    private static int[] gexpOffset18;
    private static int[] gexpOffset20;
    private static int[] gexpOffset22;
    private static int[] gexpOffset24;
    private static int[] gexpOffset26;
    private static int[] gexpOffset28;
    private static int[] gexpOffset30;
    private static int[] gexpOffset32;
    private static int[] gexpOffset34;
    private static int[] gexpOffset36;
    private static int[] gexpOffset40;
    private static int[] gexpOffset42;
    private static int[] gexpOffset44;
    private static int[] gexpOffset46;
    private static int[] gexpOffset48;
    private static int[] gexpOffset50;
    private static int[] gexpOffset52;
    private static int[] gexpOffset54;
    private static int[] gexpOffset56;
    private static int[] gexpOffset58;
    private static int[] gexpOffset60;
    private static int[] gexpOffset62;
    private static int[] gexpOffset64;
    private static int[] gexpOffset66;
    private static int[] gexpOffset68;

    // instance fields
    private int gexpSize = 255;
    // static methods

    private static int convertToPosRange (int i)
    {
        // This reduces a non-negative value modulo 255 for field exponents by folding (i >> 8) +
        // (i & 0xff), which works because 256 leaves a remainder of 1 modulo 255. For example, 300
        // becomes 45.
        i -= 255;
        i = (i >> 8) + (i & 0xff);
        while (i >= 255)
        {
            i -= 255;
            i = (i >> 8) + (i & 0xff);
        }
        return i;
    }    // ReedSolomonEncoder.convertToPosRange

    // instance methods


    // ReedSolomonEncoder.ComputeCheckBytes
    public void ComputeCheckBytes (int[] eightBitBytes, int dataCount, int checkCount)
    {
        // The generator table is chosen by the check-byte count. Any count not listed falls back
        // to the 68-entry table.
        setGexpOffset (checkCount);
        // Data occupies indexes 0 to dataCount-1, and check bytes are built in place after it. The
        // inner loop reads index dataCount+checkCount, so the array needs one more element.
        for (int i = dataCount; i < dataCount + checkCount; i++)
            eightBitBytes[i] = 0;

        for (int l = 0; l < dataCount; l++)
        {
            // The feedback term is the data byte XORed with the current leading remainder byte.
            // XOR is addition in the field.
            int feedback = eightBitBytes[dataCount] ^ eightBitBytes[l];
            for (int j1 = 0; j1 < checkCount; j1++)
                eightBitBytes[dataCount + j1] = eightBitBytes[dataCount + j1 + 1] ^ this.multiply (feedback, gexpOffset_1[j1]);

            eightBitBytes[dataCount + checkCount - 1] = this.multiply (feedback, gexpOffset_1[checkCount - 1]);
        }

    }  // ComputeCheckBytes


    // ReedSolomonEncoder.calcModulo
    private int calcModulo (int i, int j)
    {
        // In GF(2^8), addition and subtraction are both XOR.
        int k = i ^ j;
        return k;
    }


    // ReedSolomonEncoder.setGexpOffset
    private void setGexpOffset (int i)
    {
        gexpOffset_1 = gexpOffset68;
        if (i == 7)
            gexpOffset_1 = gexpOffset7;
        if (i == 10)
            gexpOffset_1 = gexpOffset10;
        if (i == 13)
            gexpOffset_1 = gexpOffset13;
        if (i == 15)
            gexpOffset_1 = gexpOffset15;
        if (i == 16)
            gexpOffset_1 = gexpOffset16;
        if (i == 17)
            gexpOffset_1 = gexpOffset17;
        if (i == 18)
            gexpOffset_1 = gexpOffset18;
        if (i == 20)
            gexpOffset_1 = gexpOffset20;
        if (i == 22)
            gexpOffset_1 = gexpOffset22;
        if (i == 24)
            gexpOffset_1 = gexpOffset24;
        if (i == 26)
            gexpOffset_1 = gexpOffset26;
        if (i == 28)
            gexpOffset_1 = gexpOffset28;
        if (i == 30)
            gexpOffset_1 = gexpOffset30;
        if (i == 32)
            gexpOffset_1 = gexpOffset32;
        if (i == 34)
            gexpOffset_1 = gexpOffset34;
        if (i == 36)
            gexpOffset_1 = gexpOffset36;
        if (i == 40)
            gexpOffset_1 = gexpOffset40;
        if (i == 42)
            gexpOffset_1 = gexpOffset42;
        if (i == 44)
            gexpOffset_1 = gexpOffset44;
        if (i == 46)
            gexpOffset_1 = gexpOffset46;
        if (i == 48)
            gexpOffset_1 = gexpOffset48;
        if (i == 50)
            gexpOffset_1 = gexpOffset50;
        if (i == 52)
            gexpOffset_1 = gexpOffset52;
        if (i == 54)
            gexpOffset_1 = gexpOffset54;
        if (i == 56)
            gexpOffset_1 = gexpOffset56;
        if (i == 58)
            gexpOffset_1 = gexpOffset58;
        if (i == 60)
            gexpOffset_1 = gexpOffset60;
        if (i == 62)
            gexpOffset_1 = gexpOffset62;
        if (i == 64)
            gexpOffset_1 = gexpOffset64;
        if (i == 66)
            gexpOffset_1 = gexpOffset66;
        if (i == 68)
            gexpOffset_1 = gexpOffset68;
    }
}    // End Of ReedSolomonEncoder
}   // End Of Namespace
#endregion
