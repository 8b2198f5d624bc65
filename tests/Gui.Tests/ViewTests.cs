using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Gui;
using Neurotec.Biometrics.Standards;
using Neurotec.Biometrics.Standards.Gui;
using Neurotec.Images;
using Neurotec.IO;
using Neurotec.Sound;
using Xunit;

namespace Gui.Tests
{
	public class ViewTests
	{
		/// <summary>Drives the view's own mouse handlers with control coordinates.</summary>
		private class MouseNFView : NFView
		{
			public void Mouse(string what, int x, int y)
			{
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
				if (what == "down") OnMouseDown(e);
				else if (what == "move") OnMouseMove(e);
				else OnMouseUp(e);
			}
		}

		private static Bitmap Paint(Control view)
		{
			Bitmap bitmap = new Bitmap(view.Width, view.Height);
			view.DrawToBitmap(bitmap, new Rectangle(Point.Empty, view.Size));
			return bitmap;
		}

		/// <summary>Whether a reddish pixel lies in the square of the given radius about (x, y) (lines are antialiased).</summary>
		private static bool RedNear(Bitmap bitmap, int x, int y, int radius = 2)
		{
			return ColorNear(bitmap, x, y, c => c.R > 150 && c.G < 120 && c.B < 120, radius);
		}

		private static bool ColorNear(Bitmap bitmap, int x, int y, Func<Color, bool> match, int radius = 2)
		{
			for (int i = Math.Max(0, x - radius); i <= Math.Min(bitmap.Width - 1, x + radius); i++)
				for (int j = Math.Max(0, y - radius); j <= Math.Min(bitmap.Height - 1, y + radius); j++)
					if (match(bitmap.GetPixel(i, j))) return true;
			return false;
		}

		private static NImage Image(int width, int height, Action<Graphics> draw)
		{
			using (Bitmap bitmap = new Bitmap(width, height))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.Gray);
					draw(g);
				}
				return NImage.FromBitmap(bitmap);
			}
		}

		private static NFRecord Record()
		{
			NFRecord record = new NFRecord(200, 200, 500, 500);
			record.Minutiae.Add(new NFMinutia(20, 30, NFMinutiaType.End, 0));
			record.Minutiae.Add(new NFMinutia(50, 60, NFMinutiaType.Bifurcation, 64));
			return record;
		}

		// U3: the minutiae are painted over the record's image, centred in a larger control; a click
		// on a minutia's point selects it (painted with its neighbours) and a click off every feature
		// clears the selection.
		[Fact]
		public void NFViewPaintsAndSelectsMinutiaAtItsPoint()
		{
			using (NFRecord record = Record())
			using (MouseNFView view = new MouseNFView { Size = new Size(400, 400), Template = record })
			{
				view.Image = Image(200, 200, g => { });
				using (Bitmap shot = Paint(view))
				{
					Assert.Equal(Color.Gray.ToArgb(), shot.GetPixel(190, 190).ToArgb());
					Assert.True(RedNear(shot, 130, 130), "no minutia drawn");
				}
				view.Mouse("down", 150, 160);
				view.Mouse("up", 150, 160);
				Assert.Equal(1, view.SelectedMinutiaIndex);
				record.RidgeCountsType = NFRidgeCountsType.FourNeighbors;
				record.MinutiaeNeighbors[1, 0] = new NFMinutiaNeighbor(0, 4);
				using (Bitmap shot = Paint(view))
					Assert.True(ColorNear(shot, 130, 130, c => c.R > 200 && c.G > 120 && c.G < 200 && c.B < 80), "no neighbour drawn");
				view.Mouse("down", 105, 105);
				Assert.Equal(-1, view.SelectedMinutiaIndex);
			}
		}

		// The pointer tool drags the minutia it grabbed, keeping the grab offset, and writes the new
		// position into the record.
		[Fact]
		public void NFViewPointerToolMovesMinutia()
		{
			using (NFRecord record = Record())
			using (MouseNFView view = new MouseNFView { Size = new Size(400, 400), Template = record })
			{
				view.ActiveTool = new NFView.PointerTool();
				view.Mouse("down", 151, 161);
				view.Mouse("move", 171, 151);
				view.Mouse("up", 171, 151);
				Assert.Equal(1, view.SelectedMinutiaIndex);
				Assert.Equal(70, record.Minutiae[1].X);
				Assert.Equal(50, record.Minutiae[1].Y);
				Assert.Equal(20, record.Minutiae[0].X);
			}
		}

		// With selection turned off, a pointer tool click on a double core is ignored.
		[Fact]
		public void NFViewPointerToolIgnoresClicksWhileSelectionIsOff()
		{
			using (NFRecord record = Record())
			using (MouseNFView view = new MouseNFView { Size = new Size(400, 400), Template = record, AllowSelection = false })
			{
				record.DoubleCores.Add(new NFDoubleCore(100, 100));
				view.ActiveTool = new NFView.PointerTool();
				view.Mouse("down", 200, 200);
				view.Mouse("up", 200, 200);
				Assert.Equal(-1, view.SelectedDoubleCoreIndex);
			}
		}

		// U4: the face the engine finds is drawn over its image with its frame; the iris view draws the
		// iris with the boundaries the engine finds; the voice view shows the level the engine finds.
		[Fact]
		public void BiometricViewsPaintTheirObjects()
		{
			using (NBiometricEngine engine = new NBiometricEngine())
			using (NFace face = engine.DetectFaces(Image(320, 320, g => g.FillEllipse(Brushes.Bisque, 80, 50, 160, 210))))
			using (NFaceView view = new NFaceView { Size = new Size(320, 320), Face = face })
			using (Bitmap shot = Paint(view))
			{
				Assert.NotEmpty(face.Objects);
				var frame = face.Objects[0].BoundingRect;
				Assert.Equal(Color.Gray.ToArgb(), shot.GetPixel(2, 2).ToArgb());
				Assert.Equal(Color.Green.ToArgb(), shot.GetPixel(frame.X, frame.Y + frame.Height / 2).ToArgb());
			}
			using (NBiometricEngine engine = new NBiometricEngine())
			using (NSubject subject = new NSubject())
			using (NIris iris = new NIris { Image = Image(200, 150, g => { g.FillEllipse(Brushes.DarkSlateGray, 60, 35, 80, 80); g.FillEllipse(Brushes.Black, 85, 60, 30, 30); }) })
			using (NBuffer samples = new NBuffer(Enumerable.Range(0, 8000).SelectMany(i => BitConverter.GetBytes((short)(8000 * Math.Sin(i / 5.0)))).ToArray()))
			using (NSoundBuffer sound = NSoundBuffer.FromData(NSoundFormat.Mono16S, 8000, 8000, samples))
			using (NVoice voice = new NVoice())
			{
				voice.SetProperty("SoundBuffer", sound);
				subject.Irises.Add(iris);
				subject.Voices.Add(voice);
				engine.CreateTemplate(subject);
				var pupilTop = iris.Objects.Single().InnerBoundaryPoints[0];
				using (NIrisView view = new NIrisView { Size = new Size(200, 150), Iris = iris })
				using (Bitmap shot = Paint(view))
				{
					Assert.Equal(Color.Black.ToArgb(), shot.GetPixel(100, 75).ToArgb());
					Assert.True(RedNear(shot, pupilTop.X, pupilTop.Y));
				}
				using (NVoiceView view = new NVoiceView { Size = new Size(200, 80), Voice = voice })
				{
					Paint(view).Dispose();
					Assert.Contains("Voice detected: Yes", view.Controls[0].Controls.OfType<Label>().Select(l => l.Text));
					view.Voice = null;
					Paint(view).Dispose();
					Assert.Contains("Voice detected: No", view.Controls[0].Controls.OfType<Label>().Select(l => l.Text));
				}
			}
		}

		// Legacy face view: the face frame and an eye over a bitmap, without a native library.
		[Fact]
		public void NLViewPaintsDetectionDetails()
		{
			NleDetectionDetails details = new NleDetectionDetails
			{
				FaceAvailable = true,
				Face = new NleFace { Rectangle = new Rectangle(50, 40, 100, 120), Confidence = 0.9 },
				LeftEyeCenter = new NLFeaturePoint(0, 75, 80, 90),
			};
			using (Bitmap bitmap = new Bitmap(200, 200))
			using (NLView view = new NLView { Size = new Size(200, 200), Image = bitmap, DetectionDetails = new[] { details } })
			using (Bitmap shot = Paint(view))
			{
				Assert.Equal(Color.Green.ToArgb(), shot.GetPixel(50, 100).ToArgb());
				Assert.Equal(Color.Green.ToArgb(), shot.GetPixel(75, 80).ToArgb());
			}
		}

		// U5: a Type-9 record's minutiae are drawn (red, on a canvas sized to them) and an image
		// record is drawn as its image.
		[Fact]
		public void ANViewPaintsRecords()
		{
			using (NFRecord record = Record())
			using (ANTemplate transaction = new ANTemplate())
			{
				ANType9Record type9 = transaction.Records.AddType9(record);
				using (ANView view = new ANView { Size = new Size(300, 300), Record = type9 })
				using (Bitmap shot = Paint(view))
				{
					Assert.Equal(2, type9.Minutiae.Count);
					Assert.True(RedNear(shot, 150, 150, 150), "no minutia drawn");
				}
				ANType14Record type14 = transaction.Records.AddType14("SRC", BdifScaleUnits.PixelsPerInch, ANImageCompressionAlgorithm.Png, Image(100, 120, g => { }));
				using (ANView view = new ANView { Size = new Size(300, 300), Record = type14 })
				using (Bitmap shot = Paint(view))
				{
					Assert.Equal(Color.Gray.ToArgb(), shot.GetPixel(150, 150).ToArgb());
				}
			}
		}

		// U5: the face image and finger view that a subject's images convert to are drawn as those
		// images; once their image data does not decode, as a red cross with the error text.
		[Fact]
		public void FCViewAndFIViewPaintSubjectRecords()
		{
			using (NSubject subject = new NSubject())
			{
				NFace face = (NFace)NFace.NativeType.CreateInstance();
				NFinger finger = (NFinger)NFinger.NativeType.CreateInstance();
				face.Image = Image(100, 120, g => { });
				finger.SetProperty("Image", Image(100, 120, g => { }));
				subject.Faces.Add(face);
				subject.Fingers.Add(finger);
				using (FCRecord fc = subject.ToFCRecord(BdifStandard.Iso, new NVersion(3, 0)))
				using (FIRecord fi = subject.ToFIRecord(BdifStandard.Iso, new NVersion(2, 0)))
				{
					FcrFaceImage faceImage = fc.FaceImages[0];
					FirFingerView fingerView = fi.FingerViews[0];
					foreach (bool broken in new[] { false, true })
					{
						if (broken)
						{
							faceImage.ImageData = new NBuffer(new byte[] { 1, 2, 3, 4 });
							fingerView.SetProperty("ImageData", new NBuffer(new byte[] { 1, 2, 3, 4 }));
						}
						foreach (Control view in new Control[] { new FCView { Size = new Size(300, 300), Record = faceImage }, new FIView { Size = new Size(300, 300), Record = fingerView } })
							using (view)
							using (Bitmap shot = Paint(view))
							{
								Assert.True(broken == RedNear(shot, 150, 150), view + (broken ? ": no red cross" : ": red over the image"));
								Assert.Equal(!broken, shot.GetPixel(150, 150).ToArgb() == Color.Gray.ToArgb());
								Assert.Equal(broken, Enumerable.Range(100, 40).SelectMany(x => Enumerable.Range(90, 15).Select(y => shot.GetPixel(x, y))).Any(c => c.R < 80 && c.G < 80 && c.B < 80));
							}
					}
				}
			}
		}

		// A record whose image data does not decode is drawn as a red cross of the recorded size
		// with the error text.
		[Fact]
		public void ANViewPaintsRedCrossForBrokenImage()
		{
			using (ANTemplate transaction = new ANTemplate())
			{
				ANType14Record record = transaction.Records.AddType14("SRC", BdifScaleUnits.PixelsPerInch, ANImageCompressionAlgorithm.Png, Image(100, 120, g => { }));
				record.Data = new NBuffer(new byte[] { 1, 2, 3, 4 });
				using (ANView view = new ANView { Size = new Size(300, 300), Record = record })
				using (Bitmap shot = Paint(view))
				{
					// The 100 x 120 canvas is centred at (100, 90); the cross passes its centre and the
					// error text starts at its top left corner.
					Assert.True(RedNear(shot, 150, 150), "no red cross");
					Assert.Contains(Enumerable.Range(100, 40).SelectMany(x => Enumerable.Range(90, 15).Select(y => shot.GetPixel(x, y))), c => c.R < 80 && c.G < 80 && c.B < 80);
				}
			}
		}
	}
}
