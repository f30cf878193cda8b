using System.Drawing;
using System.Windows.Forms;

namespace Barcode.QRCode2.Demo
{
	/** <summary>Shows the symbol of the first argument in a window, or saves it as PNG in the file named by the second.</summary> */
	public static class Program
	{
		public static void Main(string[] args)
		{
			QRCode qr = new QRCode();
			qr.Code = args.Length > 0 ? args[0] : "";
			qr.Dock = DockStyle.Fill;
			if (args.Length > 1)
			{
				qr.saveToFile(args[1], "PNG");
				return;
			}
			Form form = new Form();
			form.Text = "QRCode";
			form.ClientSize = new Size(300, 300);
			form.Controls.Add(qr);
			Application.Run(form);
		}
	}
}
