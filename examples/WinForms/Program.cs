using System;
using System.Drawing;
using System.Windows.Forms;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Gui;
using Neurotec.Biometrics.Standards;
using Neurotec.Biometrics.Standards.Gui;
using Neurotec.Devices;
using Neurotec.Gui;
using Neurotec.Images;

namespace WinFormsExample
{
	/// <summary>
	/// Opens a window with an NFView (a fingerprint record's minutiae over its image), an NFaceView
	/// (a face found by the engine), an ANView (a Type-9 record made from the same minutiae) and a
	/// button that opens the plugin manager dialog of the device manager, its work run through
	/// NGui.InvokeAsync. Given a file name, it saves the shown window there as PNG and exits.
	/// </summary>
	internal static class Program
	{
		private static Bitmap Draw(int width, int height, Action<Graphics> draw)
		{
			Bitmap bitmap = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.White);
				draw(g);
			}
			return bitmap;
		}

		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();

			// A drawn finger: ridges as concentric ellipses, with minutiae placed on them by hand.
			NImage fingerImage;
			using (Bitmap bitmap = Draw(300, 300, g =>
				{
					for (int r = 10; r < 150; r += 9) g.DrawEllipse(new Pen(Color.Black, 4), 150 - r, 150 - r * 1.3f, 2 * r, 2.6f * r);
				}))
			{
				fingerImage = NImage.FromBitmap(bitmap);
			}
			NFRecord record = new NFRecord(300, 300, 500, 500);
			record.Minutiae.Add(new NFMinutia(150, 60, NFMinutiaType.End, 0));
			record.Minutiae.Add(new NFMinutia(95, 170, NFMinutiaType.Bifurcation, 64));
			record.Minutiae.Add(new NFMinutia(210, 200, NFMinutiaType.End, 160));
			record.Cores.Add(new NFCore(150, 150, 192));

			// A drawn face for the engine's face detection.
			NImage faceImage;
			using (Bitmap bitmap = Draw(320, 320, g =>
				{
					g.Clear(Color.SlateGray);
					g.FillEllipse(Brushes.Bisque, 80, 50, 160, 210);
					g.FillEllipse(Brushes.Black, 120, 120, 20, 12);
					g.FillEllipse(Brushes.Black, 180, 120, 20, 12);
					g.DrawLine(Pens.Black, 160, 140, 155, 185);
					g.DrawArc(new Pen(Color.DarkRed, 3), 130, 190, 60, 30, 10, 160);
				}))
			{
				faceImage = NImage.FromBitmap(bitmap);
			}
			NBiometricEngine engine = new NBiometricEngine();
			NFace face = engine.DetectFaces(faceImage);

			ANTemplate transaction = new ANTemplate();
			ANType9Record type9 = transaction.Records.AddType9(record);

			Form form = new Form { Text = "Views", ClientSize = new Size(1000, 380) };
			NFView fingerView = new NFView { Bounds = new Rectangle(10, 10, 320, 320), Template = record, Image = fingerImage };
			NFaceView faceView = new NFaceView { Bounds = new Rectangle(340, 10, 320, 320), Face = face };
			ANView anView = new ANView { Bounds = new Rectangle(670, 10, 320, 320), Record = type9 };
			Button pluginsButton = new Button { Text = "Device plugins...", Bounds = new Rectangle(10, 340, 150, 30) };
			pluginsButton.Click += (s, e) =>
			{
				Neurotec.Plugins.NPluginManager manager = null;
				NGui.InvokeAsync(() => manager = NDeviceManager.PluginManager, pluginsButton);
				PluginManagerBox.Show(form, manager);
			};
			form.Controls.AddRange(new Control[] { fingerView, faceView, anView, pluginsButton });

			if (args.Length > 0)
			{
				// Once shown, the window's client area is copied from the screen (the X display).
				form.Shown += (s, e) =>
				{
					form.Refresh();
					Application.DoEvents();
					using (Bitmap shot = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
					{
						using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, form.ClientSize);
						shot.Save(args[0], System.Drawing.Imaging.ImageFormat.Png);
					}
					form.Close();
				};
			}
			Application.Run(form);
		}
	}
}
