/*
 * Tests the QRCodeWeb page control: each test gets a fresh temporary directory from the
 * constructor, which Dispose removes with its contents, and sets it as LocalImageDirectory with an
 * "img/" prefix. It then renders the control through an HtmlTextWriter and inspects the HTML, the
 * GIF written there and the files left behind. Decoding goes through QRCodeTests.Decode, so the
 * checks match those of the desktop control.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.UI;
using Xunit;
using ZXing;

namespace Barcode.QRCode2.Tests
{
	public class QRCodeWebTests : IDisposable
	{
		private readonly string directory = Path.Combine(Path.GetTempPath(), "qrweb-" + Guid.NewGuid().ToString("N"));

		public QRCodeWebTests()
		{
			Directory.CreateDirectory(directory);
		}

		public void Dispose()
		{
			Directory.Delete(directory, true);
		}

		private QRCodeWeb NewQRCodeWeb(string code)
		{
			QRCodeWeb web = new QRCodeWeb();
			web.Code = code;
			web.ModuleSize = 8;
			web.LocalImageDirectory = directory;
			web.ImageHTMLPrefix = "img/";
			return web;
		}

		/// <summary>Renders the control as a page does and returns its HTML.</summary>
		private static string Render(QRCodeWeb web)
		{
			StringWriter html = new StringWriter();
			web.RenderControl(new HtmlTextWriter(html));
			return html.ToString();
		}

		[Fact]
		public void RenderWritesImgTagAndGif()
		{
			QRCodeWeb web = NewQRCodeWeb("WEB CONTROL");
			string html = Render(web);
			// The name is seltania plus 32 hex digits and .gif, and the img tag's src is the
			// prefix followed by that name.
			Assert.Matches("^seltania[0-9a-f]{32}\\.gif$", web.ImageFile);
			Assert.Equal("<img src=\"img/" + web.ImageFile + "\"", Regex.Match(html, "<img src=\"[^\"]*\"").Value);
			Assert.Equal("WEB CONTROL", QRCodeTests.Decode(Path.Combine(directory, web.ImageFile)).Text);
		}

		[Fact]
		public void ControlsRenderToTheirOwnFiles()
		{
			// Among 1500 controls, names drawn from 100000 values would almost surely repeat.
			HashSet<string> files = new HashSet<string>();
			for (int i = 0; i < 1500; i++)
			{
				QRCodeWeb web = NewQRCodeWeb("1");
				web.ModuleSize = 1;
				Render(web);
				files.Add(web.ImageFile);
			}
			Assert.Equal(1500, files.Count);
		}

		[Fact]
		public void SecondRenderReusesFile()
		{
			QRCodeWeb web = NewQRCodeWeb("AGAIN");
			string first = Render(web);
			string file = web.ImageFile;
			// A second render gives the same HTML and ImageFile, and the directory still holds one
			// GIF.
			Assert.Equal(first, Render(web));
			Assert.Equal(file, web.ImageFile);
			Assert.Single(Directory.GetFiles(directory, "*.gif"));
		}

		[Fact]
		public void RenderDeletesExpiredImagesOnly()
		{
			string expired = Path.Combine(directory, "seltania1.gif");
			string other = Path.Combine(directory, "other.gif");
			File.WriteAllText(expired, "");
			File.WriteAllText(other, "");
			// Both files are backdated five minutes so that, with ImageRetainTime 0, they are past
			// the retain time; only the one with the seltania prefix is expected to go, and the
			// image just rendered stays.
			File.SetLastWriteTime(expired, DateTime.Now.AddMinutes(-5));
			File.SetLastWriteTime(other, DateTime.Now.AddMinutes(-5));
			QRCodeWeb web = NewQRCodeWeb("CLEAN UP");
			web.ImageRetainTime = 0;
			Render(web);
			Assert.False(File.Exists(expired));
			Assert.True(File.Exists(other));
			Assert.True(File.Exists(Path.Combine(directory, web.ImageFile)));
		}

		[Fact]
		public void FormatPropertyReachesSymbol()
		{
			QRCodeWeb web = NewQRCodeWeb("LEVEL H");
			web.ErrorCorrectionLevel = QRCode.CORRECTION_LEVEL_H;
			Render(web);
			Result result = QRCodeTests.Decode(Path.Combine(directory, web.ImageFile));
			Assert.Equal("H", result.ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL].ToString());
		}
	}
}
