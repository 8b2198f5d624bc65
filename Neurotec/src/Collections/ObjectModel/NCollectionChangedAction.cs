#if N_CPP
#endif


namespace Neurotec.Collections.ObjectModel
{
	public enum NCollectionChangedAction
	{
		Add,
		Remove,
		Replace,
		Move,
		Reset
	}
}
