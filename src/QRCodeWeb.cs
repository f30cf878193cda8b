using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Barcode.QRCode2
{
	#region QRCode Web
	/// <summary>
	/// QRCodeWeb = Web control for ASP.NET
	/// 
	/// This file is part of QRCode10
	/// </summary>
	public class QRCodeWeb : WebControl
	{
		/// <summary>
		/// One engine instance belongs to this control; every property below reads or writes it
		/// directly, so settings persist between renders of the same control.
		/// </summary>
		private QRCode qRCode = new QRCode ();
		/// <summary>
		/// File name only, without directory. Render reuses it while the file still exists, so
		/// repeated renders overwrite the same image.
		/// </summary>
		private string image = "";
		/// <summary>
		/// Path of the last saved image: the file name, prefixed with the local directory when one
		/// is set. Empty means no image is linked yet.
		/// </summary>
		private string imagePath = "";
		private string _localImageDirectory = "";
		private string _imageHTMLPrefix = "";
		private Random rand = new Random ();
		/// <summary>
		/// Minutes a generated image is kept. It is compared against each file's last write time in
		/// DeleteOldImages.
		/// </summary>
		private int _imageRetainTime = 30;


		/// <summary>
		/// QRCode object linked to the QRCodeWeb object 
		/// </summary>
		public QRCode getQRCode ()
		{
			return qRCode;
		}


		/// <summary>
		/// [GET ONLY] Linked image file on the server
		/// </summary>
		/// <returns>filename</returns>
		[Description ("Current image file"),
		Category ("Misc")]
		public string ImageFile
		{
			get
			{
				return image;
			}
		}


		/// <summary>
		/// [GET / SET] HTML prefix for the image
		/// </summary>
		[Description ("Image directory in HTML code"),
		Category ("Misc")]
		public string ImageHTMLPrefix
		{
			get
			{
				return _imageHTMLPrefix;
			}
			set
			{
				_imageHTMLPrefix = value;
			}
		}


		/// <summary>
		/// [GET / SET] Max time (in minutes) to retain image on the server
		/// Set to 0, all images will be deleted at next creation
		/// </summary>
		[Description ("Delete gif file on server after X minutes"),
		Category ("Misc")]
		public int ImageRetainTime
		{
			get
			{
				return _imageRetainTime;
			}
			set
			{
				_imageRetainTime = value;
			}
		}


		/// <summary>
		/// [GET / SET] Local image directory
		/// default = "" = current directory
		/// </summary>
		[Description ("Local image directory"),
		Category ("Misc")]
		public string LocalImageDirectory
		{
			get
			{
				return _localImageDirectory;
			}
			set
			{
				_localImageDirectory = value;
			}
		}


		#region Render

		/// <summary>
		/// Render the control into HTML code and generate the QRCode gif image
		/// </summary>
		/// <param name="writer">HTML Object Writer</param>
		protected override void Render (HtmlTextWriter writer)
		{
			//Check if file exists
			if (imagePath.CompareTo ("") != 0)
			{
				// If the previous image was removed, possibly by the cleanup of another control,
				// the link is dropped so that a new file name is generated below.
				FileInfo fileCheck = new FileInfo (imagePath);
				if (fileCheck.Exists == false)
				{
					imagePath = "";
				}
			}
			//delete old images
			DeleteOldImages ();

			//Check if there is a file linked to this object
			if (imagePath.CompareTo ("") == 0)
			{
				//no file already created for this object
				image = "seltania" + Guid.NewGuid ().ToString ("N") + ".gif";
			}
			imagePath = image;
			// The directory and the file name are joined with the platform's separator.
			if (_localImageDirectory.CompareTo ("") != 0)
				imagePath = _localImageDirectory + Path.DirectorySeparatorChar + imagePath;

			FileInfo fileobj = new FileInfo (imagePath);

			// The symbol is sized from the control's Width and Height. Their Value parts are
			// truncated to whole pixels, and the unit is ignored.
			qRCode.Size = new Size ((int)Width.Value, (int)Height.Value);

			Console.WriteLine (fileobj.FullName);
			qRCode.saveToFile (fileobj.FullName, "GIF");

			string html;
			// Without a prefix, the src attribute holds the file's absolute server path, which the
			// browser can use only if that path is also reachable as a URL.
			html = fileobj.FullName;
			if (_imageHTMLPrefix.CompareTo ("") != 0)
				html = _imageHTMLPrefix + image;

			string tag = "<img src=\"" + html + "\" ";

			tag += " />";

			writer.Write (tag);

		} //Render


		/// <summary>
		/// Delete old images on the server
		/// </summary>
		private void DeleteOldImages ()
		{
			string[] files;
			// Without a local directory, the search uses the process's current directory. That
			// matches where a relative image path is saved in Render.
			string directory = Environment.CurrentDirectory;
			if (_localImageDirectory.CompareTo ("") != 0)
				directory = _localImageDirectory;
			// Only files that match this control's naming pattern are considered, so other GIF
			// files in the directory are left alone.
			files = System.IO.Directory.GetFiles (directory, "seltania*.gif");

			for (int i = 0; i < files.GetLength (0); i++)
			{
				FileInfo filefound = new FileInfo (files[i]);
				DateTime now = DateTime.Now;
				// A file expires once its last write time plus the retain time has passed. For
				// example, with a retain time of 30 minutes, a file written at 10:00 is deleted on
				// the first render after 10:30. With a retain time of 0, every matching file older
				// than now is removed.
				TimeSpan overdue = now.Subtract (filefound.LastWriteTime.AddMinutes (_imageRetainTime));
				if (overdue.TotalMinutes > 0)
				{
					File.Delete (files[i]);
				}
			}
		} //DeleteOldImages


		#endregion


		#region Functions lauchers

		public string getName ()
		{
			return "QRCode";
		}


		#endregion


		#region Format & Appearance accessors for Web Control

		/// <summary>
		/// [Format] [GET / SET] Error correction level
		/// </summary>
		[Description ("Error correction level"),
		Category ("Format")]
		public int ErrorCorrectionLevel
		{
			get
			{
				return qRCode.ErrorCorrectionLevel;
			}
			set
			{
				qRCode.ErrorCorrectionLevel = value;
			}
		}


		/// <summary>
		/// [Format] [GET / SET] Preferred version
		/// </summary>
		[Description ("Version"),
		Category ("Format")]
		public int PreferredVersion
		{
			get
			{
				return qRCode.PreferredVersion;
			}
			set
			{
				qRCode.PreferredVersion = value;
			}
		}


		/// <summary>
		/// [Data] [GET / SET] Code to encode
		/// </summary>
		[Description ("Value to encode"),
		Category ("Data")]
		public string Code
		{
			get
			{
				return qRCode.Code;
			}
			set
			{
				qRCode.Code = value;
			}
		}


		/// <summary>
		/// [Data] [GET / SET] Code to encode (binary)
		/// </summary>
		[Description ("Value to encode"),
		Category ("Data")]
		public int[] BinaryCode
		{
			get
			{
				return qRCode.BinaryCode;
			}
			set
			{
				qRCode.BinaryCode = value;
			}
		}


		/// <summary>
		/// [Format] [GET / SET] Extended Channel Interpretation
		/// </summary>
		[Description ("Extended Channel Interpretation"),
		Category ("Format")]
		public int ECI
		{
			get
			{
				return qRCode.ECI;
			}
			set
			{
				qRCode.ECI= value;
			}
		}


		/// <summary>
		/// [Format] [GET / SET] margin pixels
		/// </summary>
		[Description ("Margin of the barcode (also know as quite zone)"),
		Category ("Appearance")]
		public int Margin
		{
			get
			{
				return qRCode.Margin;
			}
			set
			{
				qRCode.Margin = value;
			}
		}


		/// <summary>
		/// [Format] [GET / SET] encoding
		/// </summary>
		[Description ("Background color of the barcode"),
		Category ("Format")]
		public int Encoding
		{
			get
			{
				return qRCode.Encoding;
			}
			set
			{
				qRCode.Encoding = value;
			}
		}


		/// <summary>
		/// [Format] [GET / SET] BackGround color
		/// </summary>
		[Description ("Background color of the barcode"),
		Category ("Appearance")]
		public Color BarBackColor
		{
			get
			{
				return qRCode.BarBackColor;
			}
			set
			{
				qRCode.BarBackColor = value;
			}
		}


		/// <summary>
		/// [Format] [GET / SET] the module color
		/// </summary>
		[Description ("Color of the modules (bars)"),
		Category ("Appearance")]
		public Color BarForeColor
		{
			get
			{
				return qRCode.BarForeColor;
			}
			set
			{
				qRCode.BarForeColor = value;
			}
		}


		/// <summary>
		/// [Format] [GET / SET] module width in pixels
		/// </summary>
		[Description ("size (width) of the bars (module)"),
		Category ("Appearance")]
		public int ModuleSize
		{
			get
			{
				return qRCode.ModuleSize;
			}
			set
			{
				qRCode.ModuleSize = value;
			}
		}


		/// <summary>
		/// [GET / SET] If true the tilde character (~) will be processed
		/// </summary>
		[Description ("if true (default) the tilde character (~) will be processed"),
		Category ("Format")]
		public bool ProcessTilde
		{
			get
			{
				return qRCode.ProcessTilde;
			}
			set
			{
				qRCode.ProcessTilde = value;
			}
		}


		/// <summary>
		/// [Format] [GET / SET] Rebuild the symbol
		/// </summary>
		[Description ("Redraw symbol. Set this property to true if you change any property of the barcode and you want to rebuild it."),
		Category ("Format")]
		public bool Redraw
		{
			get
			{
				return qRCode.Redraw;
			}
			set
			{
				qRCode.Redraw = value;
			}
		}


		/// <summary>
		/// [Format] FNC1 mode
		/// </summary>
		[Description ("FNC1 mode (FNC1_MODE_NO, FNC1_MODE_FIRST or FNC1_MODE_SECOND)"),
		Category ("Format")]
		public int Fnc1Mode
		{
			get
			{
				return qRCode.Fnc1Mode;
			}
			set
			{
				qRCode.Fnc1Mode = value;
			}
		}


		/// <summary>
		/// [Format] Application indicator if Fnc1Mode is FNC1_MODE_SECOND
		/// </summary>
		[Description ("Application indicator if Fnc1Mode is FNC1_MODE_SECOND"),
		Category ("Format")]
		public byte ApplicationIndicator
		{
			get
			{
				return qRCode.ApplicationIndicator;
			}
			set
			{
				qRCode.ApplicationIndicator = value;
			}
		}


		/// <summary>
		/// [Format] [GET / SET] Allow Automatic configuration
		/// </summary>
		[Description ("Allow automatic selection of a larger configuration (than the preferred) if code is too large."),
		Category ("Format")]
		public bool AutoConfigurate
		{
			get
			{
				return qRCode.AutoConfigurate;
			}
			set
			{
				qRCode.AutoConfigurate = value;
			}
		}


		/// <summary>
		/// [Format] Activates structured append mode
		/// </summary>
		[Description ("Activate structured append."),
		Category ("Format")]
		public bool StructuredAppend
		{
			get
			{
				return qRCode.StructuredAppend;
			}
			set
			{
				qRCode.StructuredAppend = value;
			}
		}


		/// <summary>
		/// [Format] Sets the number of following symbols
		/// </summary>
		[Description ("Number of symbols in structured append (value 1 to 16)."),
		Category ("Format")]
		public int StructuredAppendCounter
		{
			get
			{
				return qRCode.StructuredAppendCounter;
			}
			set
			{
				qRCode.StructuredAppendCounter = value;
			}
		}


		/// <summary>
		/// [Format] Sets the current symbol
		/// </summary>
		[Description ("Current symbol in structured append (value 1 to 16)."),
		Category ("Format")]
		public int StructuredAppendIndex
		{
			get
			{
				return qRCode.StructuredAppendIndex;
			}
			set
			{
				qRCode.StructuredAppendIndex = value;
			}
		}

		#endregion
	}

	#endregion
}
