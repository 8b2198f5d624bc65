/*
 * Enumerates dental image views as integer codes 1 to 40 with no zero member, so a
 * default-initialized value of 0 matches no named view.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANDentalImageCode
	{
		/// <summary>
		/// Codes 1 to 7 are extra-oral views of the face: three frontal states, then oblique and
		/// profile views in left-right pairs.
		/// </summary>
		ExtraOralFrontalNaturalState = 1,
		ExtraOralFrontalWithIncisionsPresent = 2,
		ExtraOralFrontalLipsRetracted = 3,
		ExtraOralObliqueLeft = 4,
		ExtraOralObliqueRight = 5,
		ExtraOralProfileLeft = 6,
		ExtraOralProfileRight = 7,
		/// <summary>
		/// Codes 8 to 32 are intra-oral views of the teeth, grouped as frontal, facial, lingual and
		/// occlusal views.
		/// </summary>
		IntraOralFrontalJawsOpenUpperTeeth = 8,
		IntraOralFrontalJawsOpenLowerTeeth = 9,
		IntraOralFrontalJawsOpenBothTeeth = 10,
		IntraOralFacialUpperRightTeeth = 11,
		IntraOralFacialUpperLeftTeeth = 12,
		IntraOralFacialLowerRightTeeth = 13,
		IntraOralFacialLowerLeftTeeth = 14,
		IntraOralFacialBothRightTeeth = 15,
		IntraOralFacialBothLeftTeeth = 16,
		IntraOralLingualUpperRightTeeth = 17,
		IntraOralLingualUpperLeftTeeth = 18,
		IntraOralLingualLowerRightTeeth = 19,
		IntraOralLingualLowerLeftTeeth = 20,
		IntraOralLingualBothRightTeeth = 21,
		IntraOralLingualBothLeftTeeth = 22,
		IntraOralLingualUpperFrontTeeth = 23,
		IntraOralLingualLowerFrontTeeth = 24,
		IntraOralOcclusalFullUpperTeeth = 25,
		IntraOralOcclusalFullLowerTeeth = 26,
		IntraOralOcclusalUpperRightTeeth = 27,
		IntraOralOcclusalUpperLeftTeeth = 28,
		IntraOralOcclusalLowerRightTeeth = 29,
		IntraOralOcclusalLowerLeftTeeth = 30,
		IntraOralOcclusalUpperFrontTeeth = 31,
		IntraOralOcclusalLowerFrontTeeth = 32,
		/// <summary>
		/// Codes 33 to 40 are soft-tissue areas inside the mouth rather than teeth.
		/// </summary>
		IntraOralPalate = 33,
		IntraOralTongueUpperSurface = 34,
		IntraOralTongueLowerArea = 35,
		IntraOralCheekRightInterior = 36,
		IntraOralCheekLeftInterior = 37,
		IntraOralPharynx = 38,
		IntraOralLipsInsideUpper = 39,
		IntraOralLipsInsideLower = 40
	}
}
