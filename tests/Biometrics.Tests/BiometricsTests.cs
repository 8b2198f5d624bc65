using System;
using System.IO;
using System.Linq;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.IO;
using Xunit;

namespace Biometrics.Tests
{
	public class BiometricsTests
	{
		/// <summary>
		/// The shift moves X of the first and third minutiae and Y of the second and third. Cores
		/// and deltas stay the same, so records with shifts 0 and 60 differ only in minutia
		/// positions.
		/// </summary>
		private static NFRecord NewRecord(ushort shift)
		{
			var record = new NFRecord(400, 500, 500, 500);
			record.Minutiae.Add(new NFMinutia((ushort)(40 + shift), 60, NFMinutiaType.End, 32));
			record.Minutiae.Add(new NFMinutia(120, (ushort)(80 + shift), NFMinutiaType.Bifurcation, 200));
			record.Minutiae.Add(new NFMinutia((ushort)(200 + shift), (ushort)(300 + shift), NFMinutiaType.End, 100));
			record.Cores.Add(new NFCore(150, 150, 64));
			record.Deltas.Add(new NFDelta(90, 400, 10, 100, 180));
			return record;
		}

		// B1
		[Fact]
		public void RecordIsSavedAndLoadedBackWithItsFeatures()
		{
			using (NFRecord record = NewRecord(0))
			{
				record.RidgeCountsType = NFRidgeCountsType.EightNeighbors;
				record.MinutiaeNeighbors[0, 1] = new NFMinutiaNeighbor(2, 5);
				record.SetNfiq(new NVersion(2, 0), 77);
				using (NBuffer buffer = record.Save())
				using (var loaded = new NFRecord(buffer))
				{
					Assert.Equal(record.Minutiae.ToArray(), loaded.Minutiae.ToArray());
					Assert.Equal(record.Cores.ToArray(), loaded.Cores.ToArray());
					Assert.Equal(record.Deltas.ToArray(), loaded.Deltas.ToArray());
					// A stored angle of 64 reads back as π/2, which makes 256 units a full turn;
					// AngleToDegrees(64) below gives 90 from the same scale.
					Assert.Equal(Math.PI / 2, loaded.Cores[0].Angle, 6);
					Assert.Equal(400, NFRecord.GetWidth(buffer));
					Assert.Equal(buffer.Size, NFRecord.GetSize(buffer));
					// EightNeighbors gives minutia 0 eight slots. Only slot 1 was set, to index 2,
					// and every empty slot reads as -1.
					Assert.Equal(new[] { -1, 2, -1, -1, -1, -1, -1, -1 }, loaded.MinutiaeNeighbors.ToArray(0).Select(n => n.Index));
					Assert.Equal(77, loaded.GetNfiq(new NVersion(2, 0)));
					// The saved size must lie between 1 and the maximum for 3 minutiae, one core
					// and one delta.
					Assert.InRange(buffer.Size, 1, NFRecord.GetMaxSize(NFMinutiaFormat.None, 3, NFRidgeCountsType.EightNeighbors, 1, 1, 0));
				}

				// Sorted by Y downwards, the first minutia's neighbour slot follows its minutia to index 0.
				record.SortMinutiae(NFMinutiaOrder.CartesianYX | NFMinutiaOrder.Descending);
				Assert.Equal(new ushort[] { 300, 80, 60 }, record.Minutiae.Select(m => m.Y));
				Assert.Equal(0, record.MinutiaeNeighbors[2, 1].Index);
				// The two nearest the centre of mass stay; the neighbour that went leaves an empty slot.
				record.TruncateMinutiae(NFMinutiaTruncationAlgorithm.CenterOfMass, 2);
				Assert.Equal(new ushort[] { 80, 60 }, record.Minutiae.Select(m => m.Y));
				Assert.Equal(-1, record.MinutiaeNeighbors[1, 1].Index);
				// Cropping from X 20 moves X 120 and 40 to 100 and 20, and the width becomes 200.
				record.CropArea(20, 50, 200, 100);
				Assert.Equal(new ushort[] { 100, 20 }, record.Minutiae.Select(m => m.X));
				Assert.Equal(200, record.Width);
				// The core at Y 150 is dropped, so the crop keeps Y from 50 up to 149 only.
				Assert.Empty(record.Cores);
				// Removing a minutia moves the slots after it and renumbers them; one naming it becomes empty.
				record.Minutiae.Add(new NFMinutia(150, 50, NFMinutiaType.End, 0));
				record.MinutiaeNeighbors[2, 0] = new NFMinutiaNeighbor(0, 4);
				record.MinutiaeNeighbors[2, 1] = new NFMinutiaNeighbor(1, 6);
				// Row 2 becomes row 1. Its slot 0 named the removed minutia 0 and turns into -1,
				// while slot 1 named index 1 and is renumbered to 0.
				record.Minutiae.RemoveAt(0);
				Assert.Equal(new[] { -1, 0 }, record.MinutiaeNeighbors.ToArray(1).Take(2).Select(n => n.Index));
			}
			using (var many = new NFRecord(400, 400, 500, 500))
			{
				// Minutia i gets X 10·i, Y i² mod 97 and quality 2·i, so qualities run from 0 to
				// 78.
				for (int i = 0; i < 40; i++) many.Minutiae.Add(new NFMinutia((ushort)(10 * i), (ushort)(i * i % 97), NFMinutiaType.End, 0, (byte)(2 * i), 0, 0));
				using (var compact = new NFRecord(many, NTemplateSize.Compact))
					Assert.Equal(32, compact.Minutiae.Count);
				// Ten minutiae reach quality 60 (i from 30 up). With a limit of five, the five
				// highest, 70 to 78, are kept.
				many.TruncateMinutiaeByQuality(60, 5);
				Assert.Equal(new byte[] { 70, 72, 74, 76, 78 }, many.Minutiae.Select(m => m.Quality));
				// The two left are i = 35 and 36, in their order: 1225 mod 97 = 61 and 1296 mod 97
				// = 35.
				many.TruncateMinutiae(2);
				Assert.Equal(new ushort[] { 61, 35 }, many.Minutiae.Select(m => m.Y));
			}
		}

		[Fact]
		public void BadBufferAndBadIndexAreRefused()
		{
			Assert.ThrowsAny<FormatException>(() => new NFRecord(new byte[] { 1, 2, 3, 4, 5 }));
			using (NFRecord record = NewRecord(0))
			{
				Assert.ThrowsAny<ArgumentOutOfRangeException>(() => record.Minutiae[3]);
				Assert.ThrowsAny<ArgumentOutOfRangeException>(() => record.MinutiaeNeighbors.GetCount(3));
				// No ridge-count type was set on this record, so it has no neighbour slots and
				// even slot 0 is out of range.
				Assert.ThrowsAny<ArgumentOutOfRangeException>(() => record.MinutiaeNeighbors[0, 0]);
				// Left 300 plus width 200 runs past the record width of 400.
				Assert.ThrowsAny<ArgumentOutOfRangeException>(() => record.CropArea(300, 0, 200, 100));
				// For NFIQ 1.0, 6 lies outside the range allowed for that version's scores.
				Assert.ThrowsAny<ArgumentOutOfRangeException>(() => record.SetNfiq(new NVersion(1, 0), 6));
			}
		}

		// B2
		[Fact]
		public void TemplateOfTwoRecordsIsSavedAndLoadedBack()
		{
			using (var fingers = new NFTemplate())
			using (var template = new NTemplate())
			{
				fingers.Records.Add(NewRecord(0));
				fingers.Records.Add(NewRecord(50));
				template.Fingers = fingers;
				using (NBuffer buffer = template.Save())
				using (var loaded = new NTemplate(buffer))
				{
					NFTemplate loadedFingers = loaded.Fingers;
					Assert.Equal(2, loadedFingers.Records.Count);
					Assert.Equal(2, NFTemplate.GetRecordCount(fingers.Save()));
					Assert.Equal(fingers.Records[1].Minutiae.ToArray(), loadedFingers.Records[1].Minutiae.ToArray());
					Assert.Null(loaded.Faces);
				}
				// The template size must equal the size computed from its records' saved sizes
				// alone.
				Assert.Equal(fingers.Save().Size, NFTemplate.CalculateSize(fingers.Records.Select(r => r.Save().Size).ToArray()));
			}
			using (var face = new NLRecord { Quality = 60 })
			using (var small = new NLRecord(face, NTemplateSize.Small))
			using (var faces = new NLTemplate())
			{
				Assert.Equal(60, small.Quality);
				faces.Records.Add(small);
				faces.Records.Add(face);
				Assert.Equal(faces.Save().Size, NLTemplate.CalculateSize(new[] { small.Save().Size, face.Save().Size }));
				// 100 is not a defined template size, so it is refused.
				Assert.ThrowsAny<ArgumentException>(() => new NLRecord(face, (NTemplateSize)100));
			}
		}

		// B9
		[Fact]
		public void MatcherScoresTheSameTemplateAboveADifferentOne()
		{
			using (NFRecord a = NewRecord(0))
			using (NFRecord b = NewRecord(60))
			using (var matcher = new NFMatcher())
			{
				byte[] probe = a.Save().ToArray(), other = b.Save().ToArray();
				NfmMatchDetails details;
				int same = matcher.Verify(probe, probe, out details);
				int different = matcher.Verify(probe, other);
				Assert.True(same > different, same + " <= " + different);
				// All three minutiae of record a must be mated when a is matched against itself.
				Assert.Equal(3, details.MatedMinutiae.Length);
				using (details)
				using (NBuffer saved = details.Serialize())
				using (NfmMatchDetails loaded = NfmMatchDetails.Deserialize(saved))
				{
					Assert.Equal(same, loaded.Score);
					Assert.Equal(details.MatedMinutiae, loaded.MatedMinutiae);
				}
			}
			// Multi-modal details read from each modality's saved details, one after the other; their score is the mean
			// over all records (fingers 100 and 0, the face 100, the palm 100).
			using (var fingers = new NFTemplate())
			using (var palms = new NFTemplate(true))
			using (var faces = new NLTemplate())
			using (var fingerMatcher = new NfsMatcher())
			using (var palmMatcher = new NfsMatcher(true))
			using (var faceMatcher = new NlsMatcher())
			{
				fingers.Records.Add(NewRecord(0));
				fingers.Records.Add(NewRecord(60));
				palms.Records.Add(NewRecord(0));
				faces.Records.Add(new NLRecord { Quality = 10 });
				byte[] f = fingers.Save().ToArray(), p = palms.Save().ToArray(), l = faces.Save().ToArray();
				NfsmMatchDetails fingerDetails, palmDetails;
				NlsmMatchDetails faceDetails;
				fingerMatcher.Verify(f, p, out fingerDetails);
				palmMatcher.Verify(p, p, out palmDetails);
				faceMatcher.Verify(l, l, out faceDetails);
				byte[] all = fingerDetails.Serialize().ToArray().Concat(faceDetails.Serialize().ToArray()).Concat(palmDetails.Serialize().ToArray()).ToArray();
				using (NMMatchDetails details = NMMatchDetails.Deserialize(all))
				using (var stream = new MemoryStream())
				{
					Assert.Equal(75, details.Score);
					Assert.Equal(50, details.FingersMatchDetails.Score);
					Assert.Null(details.IrisesMatchDetails);
					details.Serialize(stream);
					// Serializing again must give back exactly the concatenated bytes that were
					// read.
					Assert.Equal(all, stream.ToArray());
					stream.Position = 0;
					using (NMMatchDetails loaded = NMMatchDetails.Deserialize(stream))
						Assert.Equal(100, loaded.PalmsMatchDetails.Score);
				}
				// Two finger details in a row are refused as badly formed.
				Assert.ThrowsAny<FormatException>(() => NMMatchDetails.Deserialize(fingerDetails.Serialize().ToArray().Concat(fingerDetails.Serialize().ToArray()).ToArray()));
			}
		}

		[Fact]
		public void IdentificationNeedsAStartAndRanksCandidates()
		{
			using (NFRecord a = NewRecord(0))
			using (NFRecord b = NewRecord(60))
			using (var matcher = new NFMatcher())
			{
				byte[] probe = a.Save().ToArray(), other = b.Save().ToArray();
				// IdentifyNext throws until IdentifyStart has set a probe.
				Assert.ThrowsAny<InvalidOperationException>(() => matcher.IdentifyNext(probe));
				matcher.IdentifyStart(probe);
				Assert.True(matcher.IdentifyNext(probe) > matcher.IdentifyNext(other));
				matcher.IdentifyEnd();
				Assert.ThrowsAny<FormatException>(() => matcher.Verify(probe, new byte[] { 9, 9, 9 }));
			}
		}

		// B12
		[Fact]
		public void QualityBlocksAndAttributeNamesAreReadBack()
		{
			using (NFRecord record = NewRecord(0))
			{
				record.QualityBlocks.Add(new NBiometricQualityBlock(80, 0x0031, 2));
				using (NBuffer buffer = record.Save())
				using (var loaded = new NFRecord(buffer))
				{
					NBiometricQualityBlock block = loaded.QualityBlocks.Single();
					Assert.Equal(80, block.QualityScore);
					Assert.Equal(0x0031, block.QualityAlgorithmVendorId);
					Assert.Equal(2, block.QualityAlgorithmId);
					// D3 pads each number to three digits, and vendor 0x0031 prints as 049.
					Assert.Equal("QualityScore: 080, QualityAlgorithmVendorId: 049, QualityAlgorithmId: 002", block.ToString("D3"));
				}
			}
			Assert.Equal("Sharpness", new NBiometricAttributes.Attribute(NBiometricAttributeId.Sharpness, 70, 50).Name);
			Assert.ThrowsAny<ArgumentException>(() => new NBiometricAttributes.Attribute((NBiometricAttributeId)7777, 1, 50).Name);
		}

		// B13
		[Fact]
		public void PositionsAreValidatedFromTheirDefinitions()
		{
			Assert.True(NBiometricTypes.IsPositionValid(NFPosition.LeftThumb));
			Assert.False(NBiometricTypes.IsPositionValid((NFPosition)99));
			Assert.True(NBiometricTypes.IsPositionFinger(NFPosition.PlainRightFourFingers));
			Assert.False(NBiometricTypes.IsPositionPalm(NFPosition.PlainRightFourFingers));
			Assert.True(NBiometricTypes.IsPositionPalm(NFPosition.LeftUpperPalm));
			Assert.True(NBiometricTypes.IsPositionLeft(NFPosition.LeftUpperPalm));
			Assert.True(NBiometricTypes.IsPositionCompatibleWith(NFPosition.Unknown, NFPosition.RightRing));
			Assert.False(NBiometricTypes.IsPositionCompatibleWith(NFPosition.LeftUpperPalm, NFImpressionType.LiveScanPlain));
			// Of the four fingers of the right slap, the middle one passed in is left out.
			Assert.Equal(new[] { NFPosition.RightIndex, NFPosition.RightRing, NFPosition.RightLittle },
				NBiometricTypes.GetPositionAvailableParts(NFPosition.PlainRightFourFingers, new[] { NFPosition.RightMiddle }));
			Assert.True(NBiometricTypes.IsBiometricStatusFinal(NBiometricStatus.Ok));
			Assert.False(NBiometricTypes.IsBiometricStatusFinal(NBiometricStatus.None));
			// 64 units make 90 degrees, so a full turn is 256 units.
			Assert.Equal(90f, NBiometricTypes.AngleToDegrees(64));
			Assert.Equal("Code: 7, X: 10, Y: 20, Confidence: 254", new NLFeaturePoint(7, 10, 20).ToString());
		}
	}
}
