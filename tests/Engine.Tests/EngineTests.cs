using System;
using System.IO;
using System.Linq;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Standards;
using Neurotec.Biometrics.Tools;
using Neurotec.Images;
using Neurotec.IO;
using Neurotec.Sound;
using Xunit;

namespace Engine.Tests
{
#pragma warning disable 618 // the obsolete image tools (NFSegmenter, Nfiq) are the job
	public class EngineTests
	{
		// A w x h grayscale image whose pixel (x, y) is pixel(x, y).
		private static NImage CreateImage(int w, int h, Func<int, int, byte> pixel)
		{
			var pixels = new byte[w * h];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = pixel(i % w, i / w);
			using (var buffer = new NBuffer(pixels))
			{
				return NImage.FromData(NPixelFormat.Grayscale8U, (uint)w, (uint)h, 0, (uint)w, buffer);
			}
		}

		// 128 x 128 slanted ridges whose slope and spacing depend on a and b.
		private static NImage Ridges(int a, int b)
		{
			return CreateImage(128, 128, (x, y) => (byte)((x * a + y * b) / 9 % 3 == 0 ? 30 : 220));
		}

		private static NSubject Subject(string id, NImage image)
		{
			var subject = new NSubject { Id = id };
			var finger = (NFinger)NFinger.NativeType.CreateInstance();
			finger.SetProperty("Image", image);
			subject.Fingers.Add(finger);
			return subject;
		}

		private static string Id(NMatchingResult result)
		{
			return result.GetProperty<string>("Id");
		}

		// B7, B8: two subjects enrolled from different images; a third made from the first image identifies the first
		// on top (the other does not match); the subject's finger collection tells of the added finger.
		[Fact]
		public void IdentifyFindsTheSubjectOfTheSameImage()
		{
			using (var engine = new NBiometricEngine())
			using (NImage first = Ridges(7, 3), second = Ridges(2, 9))
			using (NSubject a = Subject("a", first), b = Subject("b", second))
			using (var probe = new NSubject())
			{
				int changes = 0;
				probe.Fingers.CollectionChanged += (s, e) => changes++;
				var finger = (NFinger)NFinger.NativeType.CreateInstance();
				finger.SetProperty("Image", first);
				probe.Fingers.Add(finger);
				Assert.Equal(1, changes);

				Assert.Equal(NBiometricStatus.Ok, engine.Enroll(a));
				Assert.Equal(NBiometricStatus.Ok, engine.Enroll(b));
				Assert.Equal(NBiometricStatus.Ok, engine.Identify(probe));
				Assert.Equal(new[] { "a" }, probe.MatchingResults.Select(Id).ToArray());
				Assert.Equal(NBiometricStatus.Ok, probe.Fingers[0].Status);
				Assert.Equal(NBiometricType.Finger, probe.Fingers[0].BiometricType);
				Assert.NotNull(probe.GetTemplate().Fingers);
			}
		}

		// B8: verify by id against the gallery and offline between two subjects, the same image and a different one.
		[Fact]
		public void VerifyMatchesTheSameImageOnly()
		{
			using (var engine = new NBiometricEngine())
			using (NImage first = Ridges(7, 3), second = Ridges(2, 9))
			using (NSubject a = Subject("a", first), sameAsA = Subject("a", first), otherAsA = Subject("a", second), b = Subject("b", second))
			{
				Assert.Equal(NBiometricStatus.Ok, engine.Enroll(a));
				Assert.Equal(NBiometricStatus.Ok, engine.Verify(sameAsA));
				Assert.Equal(NBiometricStatus.MatchNotFound, engine.Verify(otherAsA));
				Assert.Equal(NBiometricStatus.Ok, engine.Verify(sameAsA, a));
				Assert.Equal(NBiometricStatus.MatchNotFound, engine.Verify(a, b));
				Assert.Equal("b", Id(a.MatchingResults.Single()));
			}
		}

		// B8: a task with two operations (create the template, enroll) and the gallery it leaves: list, get, async
		// identify, delete, clear.
		[Fact]
		public void TaskEnrollsAndTheGalleryKeepsIt()
		{
			using (var engine = new NBiometricEngine())
			using (NImage first = Ridges(7, 3))
			using (NSubject a = Subject("a", first), probe = Subject(null, first))
			using (var copy = new NSubject { Id = "a" })
			using (NBiometricTask task = engine.CreateTask(NBiometricOperations.CreateTemplate | NBiometricOperations.Enroll, a))
			{
				engine.PerformTask(task);
				Assert.Equal(NBiometricStatus.Ok, task.GetProperty<NBiometricStatus>("Status"));
				Assert.Equal(new[] { "a" }, engine.ListIds());
				Assert.Equal(NBiometricStatus.Ok, engine.Get(copy));
				Assert.Equal(a.GetTemplateBuffer().ToArray(), copy.GetTemplateBuffer().ToArray());
				using (NAsyncOperation<NBiometricStatus> identify = engine.IdentifyAsync(probe))
				{
					Assert.Equal(NBiometricStatus.Ok, identify.Result);
				}
				Assert.Equal(NBiometricStatus.Ok, engine.Delete("a"));
				Assert.Equal(0, engine.GetCount());
				Assert.Equal(NBiometricStatus.Ok, engine.Clear());
			}
		}

		// B7: a subject's template converted from its own records (ANTemplate, FMRecord, its CBEFF record, FIRecord
		// images), from a buffer, file or stream of one format, and a subject read back from its saved file; Clear empties
		// it; a missing file is reported.
		[Fact]
		public void SubjectTemplateComesFromRecordsAndFiles()
		{
			string file = Path.Combine(Path.GetTempPath(), "subject-" + Guid.NewGuid().ToString("N"));
			const ushort iso = CbeffBiometricOrganizations.IsoIecJtc1SC37Biometrics, fmr = CbeffBdbFormatIdentifiers.IsoIecJtc1SC37BiometricsFingerMinutiaeRecordX;
			Func<NSubject, int> minutiae = s => s.GetTemplate().Fingers.Records[0].Minutiae.Count;
			using (var engine = new NBiometricEngine())
			using (NImage image = Ridges(7, 3))
			using (NSubject a = Subject("a", image), b = new NSubject())
			{
				Assert.Equal(NBiometricStatus.Ok, engine.CreateTemplate(a));
				using (FMRecord fm = a.ToFMRecord(BdifStandard.Iso, new NVersion(2, 0)))
				using (var cbeff = new CbeffRecord(fm, CbeffRecord.PatronFormatIsoIecJtc1SC37BiometricsTlvEncoded))
				using (FIRecord fi = a.ToFIRecord(BdifStandard.Iso, new NVersion(2, 0)))
				using (ANTemplate an = a.ToANTemplate(new NVersion(5, 2), "T", "D", "O", "C"))
				{
					b.SetTemplate(an);
					Assert.Equal(minutiae(a), minutiae(b));
					b.SetTemplate(fm);
					Assert.Equal(minutiae(a), minutiae(b));
					b.Clear();
					Assert.Null(b.GetTemplate());
					b.SetTemplate(cbeff);
					Assert.Equal(minutiae(a), minutiae(b));
					b.SetTemplate(fi);
					Assert.Equal(NBiometricStatus.Ok, engine.Verify(b, a));
				}
				using (NBuffer buffer = a.GetTemplateBuffer(iso, fmr, new NVersion(2, 0)))
				using (var stream = new NMemoryStream(buffer))
				using (NSubject fromStream = NSubject.FromStream(stream, iso, fmr))
				{
					b.SetTemplateBuffer(buffer, iso, fmr);
					Assert.Equal(minutiae(a), minutiae(b));
					Assert.Equal(minutiae(a), minutiae(fromStream));
					File.WriteAllBytes(file, buffer.ToArray());
				}
				using (NSubject fromFile = NSubject.FromFile(file, iso, fmr))
				{
					Assert.Equal(minutiae(a), minutiae(fromFile));
				}
				File.WriteAllBytes(file, a.Save().ToArray());
				using (NSubject saved = NSubject.FromFile(file))
				{
					Assert.Equal("a", saved.Id);
					Assert.Equal(minutiae(a), minutiae(saved));
				}
				File.Delete(file);
				Assert.ThrowsAny<FileNotFoundException>(() => NSubject.FromFile(file));
				a.Clear();
				Assert.Empty(a.Fingers);
			}
		}

		// Statuses follow the input: no sample, a sample without an image, an unknown id, a missing id, a quality under
		// the engine's threshold; a fresh engine reads each setting as its plain default, and an enum setting reads back
		// what was set, whether its enum has a registered native type or none.
		[Fact]
		public void StatusesFollowTheInput()
		{
			using (var engine = new NBiometricEngine())
			using (NImage first = Ridges(7, 3))
			using (var empty = new NSubject { Id = "x" })
			using (var noImage = new NSubject { Id = "y" })
			using (NSubject unknown = Subject("nobody", first), noId = Subject(null, first))
			{
				Assert.Equal(NBiometricStatus.ObjectMissing, engine.CreateTemplate(empty));
				noImage.Fingers.Add((NFinger)NFinger.NativeType.CreateInstance());
				Assert.Equal(NBiometricStatus.SourceMissing, engine.Enroll(noImage));
				Assert.Equal(NBiometricStatus.IdNotFound, engine.Verify(unknown));
				Assert.Equal(NBiometricStatus.IdNotFound, engine.Delete("nobody"));
				Assert.Equal(NBiometricStatus.InvalidId, engine.Enroll(noId));
				Assert.Equal(0, engine.FingersQualityThreshold);
				Assert.Equal(TimeSpan.Zero, engine.Timeout);
				Assert.Equal(default(NMatchingSpeed), engine.FingersMatchingSpeed);
				Assert.Null(engine.BiographicDataSchema);
				engine.FacesLivenessMode = NLivenessMode.Passive;
				engine.FingersMatchingSpeed = NMatchingSpeed.High;
				Assert.Equal(NLivenessMode.Passive, engine.FacesLivenessMode);
				Assert.Equal(NMatchingSpeed.High, engine.FingersMatchingSpeed);
				engine.FingersQualityThreshold = 255;
				Assert.Equal(NBiometricStatus.BadObject, engine.CreateTemplate(unknown));
			}
		}

		// B8: the face is the area that differs from the image border; its attributes give the rectangle. An iris's
		// attributes give its outer boundary round that area and its inner one round the darkest part; a voice's give its
		// sound level.
		[Fact]
		public void DetectionFindsTheFaceAndIrisAreasAndTheVoiceLevel()
		{
			using (var engine = new NBiometricEngine())
			using (NImage image = CreateImage(100, 80, (x, y) => (byte)(x >= 30 && x < 70 && y >= 10 && y < 60 ? (x + y) % 7 * 20 : 250)))
			using (NFace face = engine.DetectFaces(image))
			using (NImage eye = CreateImage(120, 100, (x, y) => (byte)((x - 60) * (x - 60) + (y - 50) * (y - 50) < 100 ? 0 : (x - 60) * (x - 60) + (y - 50) * (y - 50) < 900 ? 90 + (x + y) % 5 * 10 : 230)))
			using (NBuffer samples = new NBuffer(Enumerable.Range(0, 8000).SelectMany(i => BitConverter.GetBytes((short)(8000 * Math.Sin(i / 5.0)))).ToArray()))
			using (NSoundBuffer sound = NSoundBuffer.FromData(NSoundFormat.Mono16S, 8000, 8000, samples))
			using (NSubject subject = new NSubject())
			using (NIris iris = new NIris { Image = eye })
			using (NVoice voice = new NVoice())
			{
				var bounds = face.Objects.Single().BoundingRect;
				Assert.Equal(new[] { 30, 10, 40, 50 }, new[] { bounds.X, bounds.Y, bounds.Width, bounds.Height });

				voice.SetProperty("SoundBuffer", sound);
				subject.Irises.Add(iris);
				subject.Voices.Add(voice);
				engine.CreateTemplate(subject);
				NEAttributes attributes = iris.Objects.Single();
				Assert.Equal(NBiometricType.Iris, attributes.BiometricType);
				Assert.True(attributes.IsOuterBoundaryAvailable && attributes.IsInnerBoundaryAvailable);
				Assert.Equal(new[] { 31, 21, 59, 59 }, new[] { attributes.BoundingRect.X, attributes.BoundingRect.Y, attributes.BoundingRect.Width, attributes.BoundingRect.Height });
				Assert.Equal(new[] { 60, 41 }, new[] { attributes.InnerBoundaryPoints[0].X, attributes.InnerBoundaryPoints[0].Y });
				Assert.InRange(voice.Objects.Single().SoundLevel, 0.17, 0.18);
				Assert.True(voice.Objects.Single().IsVoiceDetected);
			}
		}

		// B10: NFIQ of a ridge image and of a blank one; four fingers of a slap located and cut; two fingers laid side by
		// side; ridges counted along a line; tattoo templates matching themselves only.
		[Fact]
		public void FingerImageToolsWorkOnTheImage()
		{
			using (NImage ridges = Ridges(7, 3), blank = CreateImage(64, 64, (x, y) => 200))
			using (NImage slap = CreateImage(200, 60, (x, y) => (byte)(x % 50 >= 10 && x % 50 < 40 && y >= 5 && y < 55 ? 20 : 240)))
			using (NGrayscaleImage gray = (NGrayscaleImage)NImage.FromImage(NPixelFormat.Grayscale8U, 0, slap))
			using (NImage stripes = CreateImage(60, 20, (x, y) => (byte)(x % 10 < 4 ? 0 : 255)))
			using (var examiner = new NFingerExaminer())
			using (var tattoo = new NTattooEngine())
			{
				Assert.True(Nfiq.Compute((NGrayscaleImage)NImage.FromImage(NPixelFormat.Grayscale8U, 0, ridges)) <= NfiqQuality.Good);
				Assert.Equal(NfiqQuality.Poor, Nfiq.Compute((NGrayscaleImage)NImage.FromImage(NPixelFormat.Grayscale8U, 0, blank)));

				NFSegment[] segments = NFSegmenter.Locate(gray, NFPosition.PlainRightFourFingers);
				Assert.Equal(4, segments.Length);
				NGrayscaleImage[] cut = NFSegmenter.CutMultiple(gray, segments);
				Assert.Equal(new uint[] { 30, 50 }, new[] { cut[3].Width, cut[3].Height });
				using (NImage joined = new NFingerUnsegmenter().Process(NFPosition.PlainRightFourFingers, cut[0], cut[1], null, null))
				{
					Assert.Equal(30u + 8 + 30, joined.Width);
				}

				examiner.InitializeFromOriginalImage(stripes);
				Assert.Equal(5, examiner.CalculateRidgeCount(0, 10, 59, 10));

				NBuffer t1 = tattoo.CreateTemplate(ridges), t2 = tattoo.CreateTemplate(Ridges(2, 9));
				Assert.Equal(100, tattoo.Verify(t1, t1));
				Assert.True(tattoo.Verify(t1, t2) < 48);
			}
		}

		// B11: the image a damaged file still holds between other bytes is found and read.
		[Fact]
		public void ImageRecovererFindsTheImageAmidJunk()
		{
			string file = Path.Combine(Path.GetTempPath(), "recoverer-" + Guid.NewGuid().ToString("N") + ".bin");
			using (NImage image = Ridges(7, 3))
			using (NBuffer png = image.Save(NImageFormat.Png))
			{
				byte[] junk = Enumerable.Range(0, 300).Select(i => (byte)(i * 37)).ToArray();
				File.WriteAllBytes(file, junk.Concat(png.ToArray()).Concat(junk).ToArray());
				using (NImageRecoverer recoverer = NImageRecoverer.Open(file))
				{
					Assert.True(recoverer.ReadNext());
					Assert.Equal(png.ToArray(), recoverer.Data.ToArray());
					Assert.Equal(image.GetPixel(5, 5), recoverer.Image.GetPixel(5, 5));
					Assert.False(recoverer.ReadNext());
				}
				Assert.ThrowsAny<Exception>(() => NImageRecoverer.Open(file + ".missing"));
			}
		}
	}
#pragma warning restore 618
}
