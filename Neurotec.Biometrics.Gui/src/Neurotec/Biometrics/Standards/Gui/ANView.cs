/*
 * Displays one AN record in a pannable view. The Record setter resets all cached state, works out
 * a pixel size and scale, and decodes any image into a Bitmap or keeps the decoding exception. It
 * then reports the size through DataChanged. OnPaint reads only those fields: it draws the bitmap
 * or a white placeholder with a red cross and the error text, then overlays either the minutiae,
 * cores and deltas of a type 9 record, an FMView rendering of its FMR buffer, or the segment
 * outlines of a type 14 record. A minutiae-format type 9 record borrows its image and scale from a
 * record in the same owner with the same Idc.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Neurotec.Gui;

namespace Neurotec.Biometrics.Standards.Gui
{
	public class ANView : NView
	{
		#region Private fields

		private ANRecord _record = null;
		/// <summary>
		/// Scale from type 9 minutia coordinate units to pixels, per axis; it is 0 unless a
		/// minutiae-format type 9 record is loaded.
		/// </summary>
		private float _sx;
		private float _sy;
		/// <summary>
		/// Drawing size in pixels passed to DataChanged; it also bounds the placeholder and is used
		/// to flip minutia Y coordinates.
		/// </summary>
		private int _w;
		private int _h;
		private Bitmap _bitmap = null;
		private ANType9Record _type9Record = null;
		private ANType14Record _type14Record = null;
		private System.Exception _imageError = null;

		#endregion

		/// <summary>
		/// Created only when a type 9 record carries an FMR buffer instead of minutiae; OnPaint
		/// delegates to its PaintFMView.
		/// </summary>
		private FMView fmView;
		private System.ComponentModel.IContainer components;

		public ANView()
		{
			this.InitializeComponent();
			this.CanPan = true;
		}

		#region Protected methods

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			this.PrepareGraphics(g, new Matrix());
			SmoothingMode oldSmoothing = g.SmoothingMode;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			// The bitmap takes precedence. The white fill is drawn only for a decoding error or a
			// type 9 record without an image, so overlays still get a background.
			if (_bitmap != null)
			{
				g.DrawImage(_bitmap, 0, 0, _bitmap.Width, _bitmap.Height);
			}
			else if ((_imageError != null) || (_type9Record != null))
			{
				g.FillRectangle(Brushes.White, 0, 0, _w, _h);

				if (_imageError != null)
				{
					Pen pen = Pens.Red;
					g.DrawLine(pen, 0, 0, _w - 1, _h - 1);
					g.DrawLine(pen, 0, _h - 1, _w - 1, 0);
					this.DrawText(g, _imageError.ToString(), this.Font, Brushes.Black, new RectangleF(0, 0, _w, _h));
				}
			}

			if (_type9Record != null)
			{
				if (_type9Record.MinutiaeFormat)
				{
					// Marker sizes are fixed in minutia units and then scaled: with _sx 0.2 a
					// minutia circle is 8 px wide and its direction line is 16 px long.
					float minutiaRadiusX = 40 * _sx;
					float minutiaRadiusXHalf = minutiaRadiusX / 2;
					float minutiaRadiusY = 40 * _sy;
					float minutiaRadiusYHalf = minutiaRadiusY / 2;
					float directionLength = 80 * _sx;
					float directionHeight = 80 * _sy;

					Pen minutiaPen = Pens.Red;

					foreach (ANFPMinutia minutia in _type9Record.Minutiae)
					{
						float x = minutia.X * _sx;
						// Minutia Y is flipped against the image height in minutia units: with _h
						// 500 and _sy 0.2 the height is 2500 units, so Y 0 maps to 499.8 px, the
						// last row.
						float y = (_h / _sy - 1 - minutia.Y) * _sy;
						double angle = minutia.Theta + System.Math.PI;

						g.DrawEllipse(minutiaPen, x - minutiaRadiusXHalf, y - minutiaRadiusYHalf, minutiaRadiusX, minutiaRadiusY);
						if (minutia.Type == BdifFPMinutiaType.Bifurcation)
						{
							float dirX = (float)(directionLength * System.Math.Cos(angle - (15 * System.Math.PI / 180)));
							float dirY = (float)(directionHeight * System.Math.Sin(angle - (15 * System.Math.PI / 180)));
							g.DrawLine(minutiaPen, x, y, x + dirX, y + dirY);
							dirX = (float)(directionLength * System.Math.Cos(angle + (15 * System.Math.PI / 180)));
							dirY = (float)(directionHeight * System.Math.Sin(angle + (15 * System.Math.PI / 180)));
							g.DrawLine(minutiaPen, x, y, x + dirX, y + dirY);
						}
						else
						{
							g.DrawLine(minutiaPen, x, y, x + (float)(System.Math.Cos(angle) * directionLength), y + (float)(System.Math.Sin(angle) * directionHeight));
						}
					}

					float coreRadiusX = 100 * _sx;
					float coreRadiusXHalf = coreRadiusX / 2;
					float coreRadiusY = 100 * _sy;
					float coreRadiusYHalf = coreRadiusY / 2;

					Pen corePen = Pens.Orange;
					foreach (ANFCore core in _type9Record.Cores)
					{
						float x = core.X * _sx;
						float y = (_h / _sy - 1 - (float)core.Y) * _sy;
						g.DrawRectangle(corePen, x - coreRadiusXHalf, y - coreRadiusYHalf, coreRadiusX, coreRadiusY);
					}

					float deltaRadiusX = 75 * _sx;
					float deltaRadiusY = 75 * _sy;
					// Vertices at -90, 30 and 150 degrees form a triangle around each delta, with
					// one vertex toward negative Y.
					float deltaX1 = (float)(System.Math.Cos(-90 * System.Math.PI / 180) * deltaRadiusX);
					float deltaY1 = (float)(System.Math.Sin(-90 * System.Math.PI / 180) * deltaRadiusY);
					float deltaX2 = (float)(System.Math.Cos(30 * System.Math.PI / 180) * deltaRadiusX);
					float deltaY2 = (float)(System.Math.Sin(30 * System.Math.PI / 180) * deltaRadiusY);
					float deltaX3 = (float)(System.Math.Cos(150 * System.Math.PI / 180) * deltaRadiusX);
					float deltaY3 = (float)(System.Math.Sin(150 * System.Math.PI / 180) * deltaRadiusY);

					Pen deltaPen = Pens.Orange;

					foreach (ANFDelta delta in _type9Record.Deltas)
					{
						float x = delta.X * _sx;
						float y = (_h / _sy - 1 - (float)delta.Y) * _sy;
						g.DrawPolygon(deltaPen, new PointF[]{
							new PointF(x + deltaX1, y + deltaY1),
							new PointF(x + deltaX2, y + deltaY2),
							new PointF(x + deltaX3, y + deltaY3),
						});
					}
				}
				else if (_type9Record.FMRecordBuffer != null)
				{
					// Non-minutiae type 9 content is drawn by the FMView built in the Record
					// setter.
					this.fmView.PaintFMView(e);
				}
			}

			if (_type14Record != null)
			{
				Pen segmentPen = Pens.Green;
				foreach (ANFSegment fSegment in _type14Record.Segments)
				{
					// Segments use record coordinates directly, without _sx/_sy scaling.
					g.DrawRectangle(segmentPen, fSegment.Left, fSegment.Top,
						fSegment.Right - fSegment.Left, fSegment.Bottom - fSegment.Top);
				}

				Pen alternatePen = Pens.GreenYellow;
				foreach (Neurotec.Drawing.Point[] alternateSegmentsVertices in _type14Record.AlternateSegmentsVertices)
				{
					g.DrawPolygon(alternatePen, ToSystemPoints(alternateSegmentsVertices));
				}
			}

			// Smoothing is restored before base.OnPaint so the base class draws with the mode it
			// was given.
			g.SmoothingMode = oldSmoothing;

			base.OnPaint(e);
		}

		/// <summary>
		/// Copies each vertex X and Y into a System.Drawing.Point in the same order; an empty array
		/// gives an empty result.
		/// </summary>
		protected System.Drawing.Point[] ToSystemPoints(Neurotec.Drawing.Point[] points)
		{
			List<System.Drawing.Point> convertedPoints = new List<System.Drawing.Point>();
			foreach (Neurotec.Drawing.Point point in points)
			{
				convertedPoints.Add(new System.Drawing.Point(point.X, point.Y));
			}

			return convertedPoints.ToArray();
		}

		#endregion

		#region Public properties

		public ANRecord Record
		{
			get
			{
				return _record;
			}
			set
			{
				// Every set first drops the previous bitmap, overlays and error, so nothing from
				// the old record is painted with the new one.
				if (_bitmap != null)
				{
					_bitmap.Dispose();
					_bitmap = null;
				}
				_type9Record = null;
				_type14Record = null;
				_imageError = null;

				_record = value;
				_sx = 0;
				_sy = 0;

				// Null or unvalidated records display nothing: the size is 0 and there are no
				// overlays.
				if ((value == null) || (!value.IsValidated))
				{
					_w = 0;
					_h = 0;
				}
				else if (value is ANType9Record)
				{
					_type9Record = value as ANType9Record;

					if (_type9Record.MinutiaeFormat)
					{
						// Palm impressions look for a type 13 or 15 image instead of 13 or 14,
						// skip types 3 to 6, and leave cores and deltas out of the fallback
						// extent.
						bool isPalm = ((_type9Record.ImpressionType >= BdifFPImpressionType.LiveScanPalm) &&
							(_type9Record.ImpressionType <= BdifFPImpressionType.LatentPalmLift));

						// Takes the first record with the same Idc and a suitable type; records
						// with that Idc but another type are skipped.
						foreach (ANRecord record in _type9Record.Owner.Records)
						{
							if (record.Idc == _type9Record.Idc)
							{
								if (!isPalm && (record.RecordType.Number >= 3) && (record.RecordType.Number <= 6))
								{
									ANFImageBinaryRecord t = (ANFImageBinaryRecord)record;
									// Binary image records give one resolution for both axes:
									// ImageResolution 19685 gives _sx 0.19685.
									_sx = (float)t.ImageResolution / 100000;
									_sy = _sx;
									_w = t.HorzLineLength;
									_h = t.VertLineLength;

									try
									{
										using (Neurotec.Images.NImage img = t.ToNImage())
										{
											_w = (int)img.Width;
											_h = (int)img.Height;
											_bitmap = img.ToBitmap();
										}
									}
									catch (System.Exception ex)
									{
										_imageError = ex;
									}

									break;
								}
								else if ((record.RecordType.Number == 13) ||
									(!isPalm && (record.RecordType.Number == 14)) ||
									(isPalm && (record.RecordType.Number == 15)))
								{
									ANFPImageAsciiBinaryRecord t = (ANFPImageAsciiBinaryRecord)record;
									// Pixel scale becomes pixels per minutia unit: 500 pixels per
									// inch gives 500/2540, about 0.197. Any other unit throws out
									// of the setter before DataChanged runs.
									switch (t.ScaleUnits)
									{
										case BdifScaleUnits.PixelsPerInch:
											_sx = t.HorzPixelScale / 2540f;
											_sy = t.VertPixelScale / 2540f;
											break;
										case BdifScaleUnits.PixelsPerCentimeter:
											_sx = t.HorzPixelScale / 1000f;
											_sy = t.VertPixelScale / 1000f;
											break;
										default:
											throw new System.NotImplementedException();
									}
									_w = t.HorzLineLength;
									_h = t.VertLineLength;

									try
									{
										using (Neurotec.Images.NImage img = t.ToNImage())
										{
											_w = (int)img.Width;
											_h = (int)img.Height;
											_bitmap = img.ToBitmap();
										}
									}
									catch (System.Exception ex)
									{
										_imageError = ex;
									}
									break;
								}
							}
						}

						// With no matching image, or a failed decode, the view is sized from the
						// largest coordinates at a fixed scale, replacing any header size: maxX
						// 999 gives 1000 * 0.19685039 = 196.85, rounded to 197 px.
						if (_bitmap == null)
						{
							uint maxX = 0;
							uint maxY = 0;

							if (!isPalm)
							{
								foreach (ANFCore core in _type9Record.Cores)
								{
									if (maxX < core.X)
									{
										maxX = core.X;
									}
									if (maxY < core.Y)
									{
										maxY = core.Y;
									}
								}

								foreach (ANFDelta delta in _type9Record.Deltas)
								{
									if (maxX < delta.X)
									{
										maxX = delta.X;
									}
									if (maxY < delta.Y)
									{
										maxY = delta.Y;
									}
								}
							}

							foreach (ANFPMinutia minutia in _type9Record.Minutiae)
							{
								if (maxX < minutia.X)
								{
									maxX = minutia.X;
								}
								if (maxY < minutia.Y)
								{
									maxY = minutia.Y;
								}
							}

							_sx = 0.19685039f;
							_sy = 0.19685039f;
							_w = (int)System.Math.Round(((float)(maxX + 1) * _sx));
							_h = (int)System.Math.Round(((float)(maxY + 1) * _sy));
						}
					}
					else if (_type9Record.FMRecordBuffer != null)
					{
						// Only the first finger view of the buffer, parsed as ISO, is shown; the
						// size is its width and height rounded up.
						FmrFingerView fs = new FMRecord(_type9Record.FMRecordBuffer, BdifStandard.Iso).FingerViews[0];
						fmView = new FMView();

						fmView.Template = fs;

						_w = (int)System.Math.Ceiling(fmView.ViewWidth);
						_h = (int)System.Math.Ceiling(fmView.ViewHeight);

						this.fmView.Location = new System.Drawing.Point(0, 0);
						this.fmView.FeatureAreaColor = System.Drawing.Color.White;
						this.fmView.Size = new System.Drawing.Size(_w, _h);
					}
				}
				else if (value is ANImageBinaryRecord)
				{
					// Plain image records get no overlay and no scale; their size follows the
					// header unless the image decodes.
					ANImageBinaryRecord t = value as ANImageBinaryRecord;
					_w = t.HorzLineLength;
					_h = t.VertLineLength;

					try
					{
						using (Neurotec.Images.NImage img = t.ToNImage())
						{
							_w = (int)img.Width;
							_h = (int)img.Height;
							_bitmap = img.ToBitmap();
						}
					}
					catch (System.Exception ex)
					{
						_imageError = ex;
					}
				}
				else
				{
					// Any other record type leaves the size at 0; type 14 records also keep their
					// segments for OnPaint.
					ANImageAsciiBinaryRecord t = value as ANImageAsciiBinaryRecord;
					if (t != null)
					{
						_w = t.HorzLineLength;
						_h = t.VertLineLength;

						try
						{
							using (Neurotec.Images.NImage img = t.ToNImage())
							{
								_w = (int)img.Width;
								_h = (int)img.Height;
								_bitmap = img.ToBitmap();
							}
						}
						catch (System.Exception ex)
						{
							_imageError = ex;
						}

						_type14Record = t as ANType14Record;
					}
				}

				// Reports the final size to the base view, including 0 by 0 for records that show
				// nothing.
				this.DataChanged(_w, _h);

			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// The decoded bitmap belongs to this view and is released here as well as on every
			// Record change.
			if (disposing && (_bitmap != null))
			{
				_bitmap.Dispose();
			}
			_bitmap = null;
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
