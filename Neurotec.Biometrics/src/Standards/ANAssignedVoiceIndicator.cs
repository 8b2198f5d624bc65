/*
 * Codes 1 to 3 with no zero member, so default(ANAssignedVoiceIndicator) names no value.
 */
using System;
namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANAssignedVoiceIndicator : int
	{
		AssignedIdentity = 1,
		NotAssignedIdentity = 2,
		QuestionedIdentity = 3,
	}
}
