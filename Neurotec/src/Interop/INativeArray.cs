#if N_CPP
#endif

namespace Neurotec.Interop
{
	public interface INativeArray<T>
	{
		void CopyTo(T[] array, int arrayIndex, int realCount);
		T[] ToArray(int realCount);
		void CopyTo(T[] array, int arrayIndex);
		T[] ToArray();
		T ToValue();
	}
}
