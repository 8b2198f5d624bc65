/*
 * Assigns int identifiers to quality and condition attributes. The values are plain ids, not bit
 * flags, and are grouped into numeric bands: general image measures from 1, head pose from 30,
 * position from 36, fingerprint from 200, face from 400 and iris from 600.
 */
namespace Neurotec.Biometrics
{
	public enum NBiometricAttributeId : int
	{
		Quality = 1,
		DetectionConfidence = 2,
		Liveness = 3,
		Occlusion = 4,
		Resolution = 5,
		MotionBlur = 6,
		CompressionArtifacts = 7,
		Overexposure = 8,
		Underexposure = 9,
		GrayscaleDensity = 10,
		Sharpness = 11,
		Contrast = 12,
		BackgroundUniformity = 13,
		Saturation = 14,
		Noise = 15,
		WashedOut = 16,
		Pixelation = 17,
		Interlace = 18,
		LivenessQuality = 19,

		/// <summary>
		/// Values 20 to 29 are unassigned, so the pose ids start at 30.
		/// </summary>
		RollLeft = 30,
		RollRight = 31,
		YawLeft = 32,
		YawRight = 33,
		PitchUp = 34,
		PitchDown = 35,

		TooNear = 36,
		TooFar = 37,
		TooNorth = 38,
		TooSouth = 39,
		TooEast = 40,
		TooWest = 41,

		TooWet = 200, // Fingerprint
		TooDry = 201,
		PressedTooHard = 202,
		PressedTooSoft = 203,
		FingerTip = 204,
		SlapWrongHand = 205,
		SlapUnnaturalHandGeometry = 206,
		SlapFingerAngleTooDifferent = 207,
		AnomalyLowArea = 208,
		AnomalyInterdigit = 209,
		AnomalySecondPhalax = 210,
		AnomalyPalm = 211,
		AnomalyInvisiblePattern = 212,
		AnomalyFootPrint = 213,

		/// <summary>
		/// GhostFinger and the three NFIQ ids sit outside the 200 to 213 fingerprint run, so a
		/// range test on 200 to 213 misses them.
		/// </summary>
		GhostFinger = 299,
		Nfiq10 = 380,
		Nfiq20 = 381,
		Nfiq21 = 382,

		Age = 400, // Face
		Pose = 401,
		EyesOpen = 402,
		DarkGlasses = 403,
		Glasses = 404,
		MouthOpen = 405,
		Beard = 406,
		Mustache = 407,
		HeadCovering = 408,
		HeavyFrameGlasses = 409,
		LookingAway = 410,
		RedEye = 411,
		FaceDarkness = 412,
		SkinTone = 413,
		SkinReflection = 414,
		GlassesReflection = 415,
		FaceMask = 416,
		AdditionalFacesDetected = 417,
		GenderMale = 418,
		GenderFemale = 419,
		Smile = 420,
		ImageQuality = 421,
		FaceNotDetected = 422,

		/// <summary>
		/// These face ids start at 580, apart from the 400 to 422 block, and Morph at 599 is the
		/// last face id before iris begins at 600.
		/// </summary>
		EyesSize = 580,
		NoseSize = 581,
		MouthSize = 582,
		HeadMovement = 583,
		ImageResolution = 584,

		Morph = 599, // Face

		UsableIrisArea = 600, // Iris
		IrisScleraContrast = 601,
		IrisPupilContrast = 602,
		PupilBoundaryCircularity = 603,
		IrisBoundaryCircularity = 604,
		GrayscaleUtilisation = 605,
		PupilToIrisRatio = 606,
		IrisPupilConcentricity = 607,
		MarginAdequacy = 608,
		CosmeticLenses = 609,
	}
}
