using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Standards;
using Neurotec.Images;
using Neurotec.IO;
using Neurotec.SmartCards;
using Neurotec.Sound;
using Point = Neurotec.Drawing.Point;
using Xunit;

namespace Standards.Tests
{
	public class StandardsTests
	{
		private static NFRecord NewFinger()
		{
			var record = new NFRecord(400, 500, 500, 500);
			record.Position = NFPosition.LeftIndex;
			record.Minutiae.Add(new NFMinutia(40, 60, NFMinutiaType.End, 32));
			record.Minutiae.Add(new NFMinutia(120, 80, NFMinutiaType.Bifurcation, 200));
			record.Minutiae.Add(new NFMinutia(200, 300, NFMinutiaType.End, 100));
			return record;
		}

		private static NFMinutia[] Minutiae(NFRecord record)
		{
			return record.Minutiae.ToArray();
		}

		// B3
		[Fact]
		public void TransactionWithType1AndType9RecordsIsSavedAndLoadedBack()
		{
			string file = Path.Combine(Path.GetTempPath(), "standards-" + Guid.NewGuid().ToString("N") + ".an2");
			using (NFRecord finger = NewFinger())
			using (var template = new ANTemplate(ANTemplate.Version52, "CAR", "DAI000000", "ORI000000", "TCN-1"))
			{
				((ANType1Record)template.Records[0]).Priority = 3;
				((ANType1Record)template.Records[0]).Charsets.Add(ANType1Record.CharsetUtf8, "UTF-8", "1");
				ANType9Record type9 = template.Records.AddType9(finger);
				ANField field = type9.Fields.Add(20, "U");
				field.Items.Add("Hand", "string", "L");
				field.Items.Insert(0, "Finger", "int", "2");
				field.Items.Add("3");
				field.Items.RemoveAt(2);
				field.SubFields.Add("S").Items.Add("Side", "string", "R");
				template.Save(file);
				try
				{
					using (var loaded = new ANTemplate(file))
					{
						var type1 = (ANType1Record)loaded.Records[0];
						var loaded9 = (ANType9Record)loaded.Records[1];
						Assert.Equal(2, loaded.Records.Count);
						Assert.Equal(ANTemplate.Version52, loaded.Version);
						Assert.Equal("CAR", type1.TransactionType);
						Assert.Equal("TCN-1", type1.TransactionControl);
						Assert.Equal(3, type1.Priority);
						Assert.Equal(9, loaded9.RecordType.Number);
						Assert.Equal(loaded, loaded9.Owner);
						Assert.Equal("U", loaded9.Fields.GetByNumber(20).Value);
						ANField.ItemCollection items = loaded9.Fields.GetByNumber(20).Items;
						string typeName;
						Assert.Equal(new[] { "2", "L" }, items.ToArray());
						Assert.Equal("Hand", items.GetName(1, out typeName));
						Assert.Equal("string", typeName);
						Assert.Equal(new[] { (byte)'L' }, items.GetData(1).ToArray());
						items.SetName(0, "Digit", null);
						Assert.Equal("Digit", items.GetName(0, out typeName));
						Assert.Null(typeName);
						Assert.Equal("Side", loaded9.Fields.GetByNumber(20).SubFields[0].Items.GetName(0, out typeName));
						Assert.True(type1.Charsets.Contains(ANType1Record.CharsetUtf8));
						Assert.False(type1.Charsets.Contains(ANType1Record.CharsetAscii));
						Assert.Equal("UTF-8", type1.Charsets[0].Name);
						Assert.True(loaded9.MinutiaeFormat);
						Assert.Equal(new[] { 203u, 610u, 1016u }, loaded9.Minutiae.Select(m => m.X).ToArray());
						Assert.Equal(Math.PI / 4, loaded9.Minutiae[0].Theta, 6);
						Assert.Equal(BdifFPMinutiaType.Bifurcation, loaded9.Minutiae[1].Type);
					}
					// The standard character sets of field 1.015 follow the version.
					Assert.Equal(new[] { 0, 2, 3, 4 }, ANType1Record.GetStandardCharsetIndexes(ANTemplate.Version52));
					Assert.Equal("UNICODE", ANType1Record.GetStandardCharsetName(ANTemplate.Version40, ANType1Record.CharsetUnicode));
					Assert.Equal("8-bit Latin", ANType1Record.GetStandardCharsetDescription(ANTemplate.Version40, ANType1Record.CharsetLatin));
					Assert.Equal(ANType1Record.CharsetUtf32, ANType1Record.GetStandardCharsetIndexByName(ANTemplate.Version52, "utf-32"));
					Assert.True(ANType1Record.IsCharsetKnown(ANTemplate.Version52, 200));
					Assert.True(ANType1Record.IsCharsetUserDefined(ANTemplate.Version52, 200));
					Assert.False(ANType1Record.IsCharsetStandard(ANTemplate.Version52, 200));
				}
				finally
				{
					File.Delete(file);
				}
			}
		}

		[Fact]
		public void TruncatedTransactionAndRecordTypeOfAnotherVersionAreRefused()
		{
			using (var template = new ANTemplate(ANTemplate.Version40))
			{
				template.Records.AddType14();
				Assert.ThrowsAny<InvalidOperationException>(() => template.Records.AddType20());
				Assert.Equal(2, template.Records.Count);
				Assert.ThrowsAny<InvalidOperationException>(() => new ANTemplate(template, ANTemplate.Version20));
				Assert.ThrowsAny<ArgumentException>(() => ANType1Record.GetStandardCharsetName(ANTemplate.Version52, ANType1Record.CharsetLatin));
				string typeName;
				Assert.ThrowsAny<ArgumentOutOfRangeException>(() => template.Records[1].Fields.Add(25, "").Items.GetName(0, out typeName));
				byte[] saved = template.Save(BdifEncodingType.Traditional).ToArray();
				Assert.ThrowsAny<FormatException>(() => new ANTemplate(saved.Take(saved.Length - 5).ToArray()));
			}
		}

		[Fact]
		public void ImageRecordKeepsItsImageThroughSaveAndLoad()
		{
			byte[] pixels = Enumerable.Range(0, 8 * 5).Select(i => (byte)(i * 6)).ToArray();
			using (var data = new NBuffer(pixels))
			using (NImage image = NImage.FromData(NPixelFormat.Grayscale8U, 8, 5, 0, 8, data))
			using (var samples = new NBuffer(new byte[] { 1, 0, 2, 0, 3, 0, 4, 0 }))
			using (NSoundBuffer sound = NSoundBuffer.FromData(NSoundFormat.Mono16S, 8000, 4, samples))
			using (var template = new ANTemplate(ANTemplate.Version52, "CAR", "D", "O", "T"))
			{
				ANType14Record added14 = template.Records.AddType14("SRC", BdifScaleUnits.PixelsPerInch, ANImageCompressionAlgorithm.None, image);
				// Field 14.025, an alternate finger segment: FGP, number of points, then their coordinates.
				ANSubField alternate = added14.Fields.Add(25, "").SubFields.Add("");
				foreach (string item in new[] { "2", "2", "10", "20", "30", "40" })
				{
					alternate.Items.Add(item);
				}
				// Type-11 audio with a segment quality block, Type-20 segment vertices, a Type-21 context format.
				ANType11Record added11 = template.Records.AddType11("SRC", new ANAcquisitionSource(ANAcquisitionSourceType.DigitalAudioRecordingDevice, null, null, "mic"), sound);
				added11.SegmentQualityBlocks.Add(new ANSegmentQualityBlock(new uint[] { 1, 2 }, 80, 0x0031, 7, "clear"));
				foreach (ANGeographicCoordinateSystem datum in new[] { ANGeographicCoordinateSystem.SouthAmerican1969, ANGeographicCoordinateSystem.Wgs84 })
				{
					added11.SegmentGeographicLocations.Add(new ANSegmentGeographicLocation(new uint[] { 1 }, null, 54, 0, 0, 25, 0, 0, null, datum, null, null, 0, 0, null, null, null));
				}
				ANType20Record added20 = template.Records.AddType20();
				added20.Segments.Add(new ANSegment(1, "part1"));
				added20.SegmentsVertices.Add(0, new Point(1, 2));
				added20.SegmentsVertices.Add(0, new Point(9, 9));
				added20.SegmentsVertices.Insert(0, 1, new Point(3, 4));
				added20.SegmentsVertices.Set(0, 2, new Point(5, 6));
				added20.SegmentsVertices.Add(0, new Point(7, 8));
				added20.SegmentsVertices.RemoveAt(0, 3);
				template.Records.AddType21().SetAssociatedContextFormat("WAV", "PCM");
				using (var loaded = new ANTemplate(template.Save(BdifEncodingType.Traditional)))
				{
					var type14 = (ANType14Record)loaded.Records[1];
					Assert.Equal(8, type14.HorzLineLength);
					using (NImage back = type14.ToNImage())
					{
						Assert.Equal(5u, back.Height);
						Assert.Equal(pixels, back.GetPixels().ToArray());
					}
					Assert.Equal(new[] { new Point(10, 20), new Point(30, 40) }, type14.AlternateSegmentsVertices.Single());
					var type11 = (ANType11Record)loaded.Records[2];
					using (NSoundBuffer back = type11.ToNSoundBuffer())
					{
						Assert.Equal(8000, back.SampleRate);
						Assert.Equal(new short[] { 3 }, back.GetSample(2));
					}
					Assert.Equal("mic", type11.AcquisitionSource.Value.SpecialCharacteristics);
					ANSegmentQualityBlock block = type11.SegmentQualityBlocks.Single();
					Assert.Equal(new uint[] { 1, 2 }, block.SegmentIdentifierList);
					Assert.Equal("clear", block.Comment);
					Assert.Equal(new[] { "SouthAmerican1969", "Wgs84" }, type11.SegmentGeographicLocations.Select(location => location.GeodeticDatumCode.ToString()));
					var type20 = (ANType20Record)loaded.Records[3];
					Assert.Equal("part1", type20.Segments[0].InternalFilePointer);
					Assert.Equal(new[] { new Point(1, 2), new Point(3, 4), new Point(5, 6) }, type20.SegmentsVertices.ToArray(0));
					Assert.Equal(new Point(3, 4), type20.SegmentsVertices.Get(0, 1));
					type20.SegmentsVertices.Clear(0);
					Assert.Equal(0, type20.SegmentsVertices.GetCount(0));
					Assert.ThrowsAny<ArgumentOutOfRangeException>(() => type20.SegmentsVertices.Add(1, new Point(1, 1)));
					Assert.Equal("PCM", ((ANType21Record)loaded.Records[4]).DecodingInstructions);
					type14.Fields.GetByNumber(25).SubFields.Add("").Items.Add("7");
					Assert.ThrowsAny<FormatException>(() => type14.AlternateSegmentsVertices);
				}
				Assert.ThrowsAny<InvalidOperationException>(() => template.Records.AddType11().ToNSoundBuffer());
			}
		}

		// B4
		[Fact]
		public void FingerMinutiaeRecordOfOneViewConvertsToNFRecordAndBack()
		{
			using (NFRecord finger = NewFinger())
			using (var fingers = new NFTemplate())
			using (var template = new NTemplate())
			using (var subject = new NSubject())
			{
				fingers.Records.Add(finger);
				template.Fingers = fingers;
				subject.SetTemplate(template);
				using (FMRecord fm = subject.ToFMRecord(BdifStandard.Iso, (Neurotec.NVersion)(ushort)0x0200))
				using (NBuffer saved = fm.Save())
				using (var loaded = new FMRecord(saved, BdifStandard.Iso))
				{
					FmrFingerView view = loaded.FingerViews.Single();
					Assert.Equal(400, loaded.SizeX);
					Assert.Equal(new byte[] { 32, 200, 100 }, view.Minutiae.Select(m => m.Angle).ToArray());
					using (var an = new ANTemplate(ANTemplate.Version52, "CAR", "D", "O", "T", loaded))
					using (NTemplate back = an.ToNTemplate())
					{
						Assert.Equal(Minutiae(finger), Minutiae(back.Fingers.Records[0]));
					}
				}
				using (var fmc = new FMCRecord(finger, BdifStandard.Iso, FMCRecord.VersionIsoCurrent, FmcrMinutiaFormat.NormalSize, FmcrMinutiaOrder.Descending | FmcrMinutiaOrder.CartesianXY))
				using (NFRecord back = fmc.ToNFRecord())
				{
					Assert.Equal(new ushort[] { 200, 120, 40 }, fmc.Minutiae.Select(m => m.X).ToArray());
					Assert.Equal(Minutiae(finger).OrderByDescending(m => m.X).ToArray(), Minutiae(back));
					// The neighbours follow their minutiae through sorting, save and load.
					fmc.MinutiaeFourNeighbors.Set(0, 1, new BdifFPMinutiaNeighbor(2, 7));
					fmc.MinutiaeEightNeighbors.Set(1, 7, new BdifFPMinutiaNeighbor(0, 3));
					fmc.SortMinutiae(FmcrMinutiaOrder.Ascending | FmcrMinutiaOrder.CartesianXY);
					using (NBuffer saved = fmc.Save())
					using (var loaded = new FMCRecord(saved, BdifStandard.Iso, FMCRecord.VersionIsoCurrent, FmcrMinutiaFormat.NormalSize))
					{
						var empty = BdifFPMinutiaNeighbor.Empty;
						Assert.Equal(new[] { empty, new BdifFPMinutiaNeighbor(0, 7), empty, empty }, loaded.MinutiaeFourNeighbors.ToArray(2));
						Assert.Equal(new BdifFPMinutiaNeighbor(2, 3), loaded.MinutiaeEightNeighbors[1, 7]);
					}
					Assert.ThrowsAny<ArgumentException>(() => fmc.MinutiaeFourNeighbors.Set(0, 0, new BdifFPMinutiaNeighbor(0, 1)));
					// Cleared and filled again, the minutiae have no neighbours.
					FmrMinutia[] minutiae = fmc.Minutiae.ToArray();
					fmc.Minutiae.Clear();
					foreach (FmrMinutia m in minutiae) fmc.Minutiae.Add(m);
					Assert.Equal(BdifFPMinutiaNeighbor.Empty, fmc.MinutiaeEightNeighbors[1, 7]);
				}
				using (NBuffer card = FMCard.WriteNormalSizeMinutiae(finger, FmcMinutiaOrder.None))
				using (NFRecord read = FMCard.ReadNormalSizeMinutiae(card, FmcMinutiaOrder.None))
				using (var fmc = new FMCRecord(BdifStandard.Iso, FMCRecord.VersionIso20, FmcrMinutiaFormat.NormalSize))
				{
					Assert.Equal(15, card.Size);
					Assert.Equal(Minutiae(finger), Minutiae(read));
					fmc.SetMinutiaeBuffer(card);
					Assert.Equal(new ushort[] { 40, 120, 200 }, fmc.Minutiae.Select(m => m.X).ToArray());
					Assert.Equal(card.ToArray(), fmc.GetMinutiaeBuffer().ToArray());
					Assert.ThrowsAny<FormatException>(() => fmc.SetMinutiaeBuffer(new NBuffer(new byte[4])));
				}
			}
		}

		[Fact]
		public void FaceImageIrisRecordAndFingerSegmentsKeepTheirValues()
		{
			using (var face = (FcrFaceImage)FcrFaceImage.NativeType.CreateInstance())
			{
				face.SetPoseAngleYawDegrees(-90, 5);
				face.SetPoseAnglePitchDegrees(31, null);
				face.SetExpression(BdifFaceExpression.Vendor, BdifFaceExpressionBitMask.Unspecified, 7);
				face.SetImageColorSpace(FcrImageColorSpace.Vendor, 3);
				face.SetSourceType(BdifImageSourceType.DigitalPhoto, 0);
				using (var copy = (FcrFaceImage)face.Clone())
				{
					copy.GetPoseAngleRaw(out byte yaw, out byte pitch, out byte roll);
					Assert.Equal(new byte[] { 136, 17, 0 }, new[] { yaw, pitch, roll });
					Assert.Equal(new short?[] { -90, 32, null, 5 }, new[] { copy.PoseAngleYawDegrees, copy.PoseAnglePitchDegrees, copy.PoseAngleRollDegrees, copy.PoseAngleUncertaintyYawDegrees });
					Assert.Equal(new object[] { BdifFaceExpression.Vendor, (ushort)7, (byte)3, BdifImageSourceType.DigitalPhoto },
						new object[] { copy.Expression, copy.VendorExpression, copy.VendorImageColorSpace, copy.SourceType });
				}
				face.SetPoseAngle(Math.PI / 2, double.NaN, -Math.PI / 2);
				face.SetPoseAngleUncertainty(Math.PI / 18, 0, double.NaN);
				face.GetPoseAngleUncertainty(out double yawUncertainty, out double pitchUncertainty, out double rollUncertainty);
				Assert.Equal(new short?[] { 90, null, -90 }, new[] { face.PoseAngleYawDegrees, face.PoseAnglePitchDegrees, face.PoseAngleRollDegrees });
				Assert.Equal(new[] { Math.PI / 18, 0, double.NaN }, new[] { yawUncertainty, pitchUncertainty, rollUncertainty });
				Assert.ThrowsAny<ArgumentException>(() => face.SetSourceType(BdifImageSourceType.DigitalPhoto, 4));
				Assert.ThrowsAny<ArgumentOutOfRangeException>(() => face.SetPoseAngleRollDegrees(200, null));
			}
			byte[] pixels = Enumerable.Range(0, 8 * 5).Select(i => (byte)(i * 6)).ToArray();
			using (var data = new NBuffer(pixels))
			using (NImage image = NImage.FromData(NPixelFormat.Grayscale8U, 8, 5, 0, 8, data))
			using (var iris = new IIRecord(image, IirImageFormat.MonoRaw, BdifEyePosition.Left, BdifStandard.Iso, IIRecord.VersionIso20))
			{
				iris.IrisImages.Add(IirImageFormat.MonoRaw, BdifEyePosition.Right, image);
				iris.IrisDiameter = 210;
				using (var ansi = new IIRecord(iris, IIRecord.FlagProcessIrisFirstIrisImageOnly, BdifStandard.Ansi, IIRecord.VersionAnsi10))
				using (var loaded = new IIRecord(ansi.Save(), BdifStandard.Ansi))
				{
					Assert.Equal(new object[] { BdifStandard.Ansi, IIRecord.VersionAnsi10, 1, (ushort)210 }, new object[] { loaded.Standard, loaded.Version, loaded.IrisImages.Count, loaded.IrisDiameter });
					Assert.Equal(2, iris.IrisImages.Count);
				}
				Assert.ThrowsAny<ArgumentException>(() => new IIRecord(iris, BdifStandard.Ansi, IIRecord.VersionIso20));
			}
			using (var segmentation = (FirFingerViewSegmentation)FirFingerViewSegmentation.NativeType.CreateInstance())
			{
				FirFingerViewSegment first = segmentation.FingerSegments.Add();
				FirFingerViewSegment second = segmentation.FingerSegments.Insert(0);
				using (var copy = (FirFingerViewSegmentation)segmentation.Clone())
				{
					Assert.Equal(new[] { second, first }, segmentation.FingerSegments.ToArray());
					Assert.Equal(2, copy.FingerSegments.Count);
				}
				Assert.ThrowsAny<ArgumentOutOfRangeException>(() => segmentation.FingerSegments.Insert(3));
			}
			Assert.Equal("2024-03-07 09:05:02.040", new BdifCaptureDateTime(2024, 3, 7, 9, 5, 2, 40).ToString());
			Assert.Equal("CertificationAuthorityId: 000A, CertificationSchemeId: 00FF", new BdifCertificationBlock(10, 255).ToString("X4"));
			Assert.Equal("Index: -1, RidgeCount: 255", BdifFPMinutiaNeighbor.Empty.ToString());
			Assert.Equal("Type: 4, Code: 53, X: 10, Y: 20, Z: 30", new BdifFaceFeaturePoint(BdifFaceFeaturePointType.Point3D, 53, 10, 20, 30).ToString());
			Assert.Equal("FingerPosition: 2, AnnotationCode: 1", new BdifFPAnnotation(BdifFPPosition.RightIndexFinger, BdifFPAnnotationCode.AmputatedFinger).ToString());
			Assert.Equal("OrganizationId: 1, DataTypeId: 2, Data: 0A0B", new EBdifExtendedDataBlock(1, 2, new byte[] { 10, 11 }).ToString());
		}

		// B5
		[Fact]
		public void CbeffRecordExportsBerTlvThatDecodesToItsParts()
		{
			using (NFRecord finger = NewFinger())
			using (var fmc = new FMCRecord(finger, BdifStandard.Iso, FMCRecord.VersionIsoCurrent, FmcrMinutiaFormat.NormalSize, FmcrMinutiaOrder.None))
			using (var cbeff = new CbeffRecord(fmc, CbeffRecord.PatronFormatIsoIecJtc1SC37BiometricsTlvEncoded))
			using (BerTlv tlv = cbeff.ToBerTlv())
			using (NBuffer data = tlv.GetProperty<NBuffer>("Data"))
			{
				byte[] bytes = data.ToArray();
				var bit = Parse(bytes, 0);
				Assert.Equal(0x7F60, bit.Item1);
				Assert.Equal(bytes.Length, bit.Item3);
				var header = Parse(bit.Item2, 0);
				var bdb = Parse(bit.Item2, header.Item3);
				Assert.Equal(0xA1, header.Item1);
				Assert.Equal(0x5F2E, bdb.Item1);
				Assert.Equal(cbeff.BdbBuffer.ToArray(), bdb.Item2);
				var fields = new Dictionary<int, byte[]>();
				for (int at = 0; at < header.Item2.Length; at = Parse(header.Item2, at).Item3)
				{
					fields[Parse(header.Item2, at).Item1] = Parse(header.Item2, at).Item2;
				}
				Assert.Equal(new byte[] { (byte)CbeffBiometricType.Finger }, fields[0x81]);
				Assert.Equal(new byte[] { 0x01, 0x01 }, fields[0x87]);
				Assert.Equal(new byte[] { 0x00, 0x04 }, fields[0x88]);
				using (var decoded = new CbeffRecord(data, CbeffRecord.PatronFormatIsoIecJtc1SC37BiometricsTlvEncoded))
				using (var record = new FMCRecord(decoded.BdbBuffer, BdifStandard.Iso, FMCRecord.VersionIsoCurrent, FmcrMinutiaFormat.NormalSize))
				{
					Assert.Equal(cbeff.BdbFormat, decoded.BdbFormat);
					Assert.Equal(fmc.Minutiae.ToArray(), record.Minutiae.ToArray());
				}
				Assert.ThrowsAny<FormatException>(() => new CbeffRecord(new NBuffer(bytes.Take(bytes.Length - 3).ToArray()), CbeffRecord.PatronFormatIsoIecJtc1SC37BiometricsTlvEncoded));
				cbeff.Purpose = CbeffPurpose.Audit;
				Assert.Equal("Audit", cbeff.Purpose.ToString());
			}
		}

		// One BER-TLV object at offset: its tag, value and the offset after it.
		private static Tuple<int, byte[], int> Parse(byte[] data, int at)
		{
			int tag = data[at++];
			if ((tag & 0x1F) == 0x1F)
			{
				do tag = (tag << 8) | data[at]; while ((data[at++] & 0x80) != 0);
			}
			int length = data[at++];
			if ((length & 0x80) != 0)
			{
				int n = length & 0x7F;
				for (length = 0; n > 0; n--) length = (length << 8) | data[at++];
			}
			return Tuple.Create(tag, data.Skip(at).Take(length).ToArray(), at + length);
		}

		// B6
		[Fact]
		public void TransactionConvertsToNTemplateWithItsFingers()
		{
			using (NFRecord finger = NewFinger())
			using (var template = new ANTemplate(ANTemplate.Version51, "CAR", "D", "O", "T"))
			{
				template.Records.AddType2();
				template.Records.AddType9(finger);
				using (NTemplate converted = template.ToNTemplate())
				{
					NFRecord back = converted.Fingers.Records.Single();
					Assert.Equal(Minutiae(finger), Minutiae(back));
					Assert.Equal(NFPosition.LeftIndex, back.Position);
					Assert.Equal(400, back.Width);
				}
			}
		}
	}
}
