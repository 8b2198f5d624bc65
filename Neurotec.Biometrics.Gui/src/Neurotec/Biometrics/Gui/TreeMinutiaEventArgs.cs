using System;

namespace Neurotec.Biometrics.Gui
{
	/// <summary>Provides data for TreeMinutia events.</summary> 
	public class TreeMinutiaEventArgs : EventArgs
	{
		/// <summary>Constructs TreeMinutia event arguments</summary>
		public TreeMinutiaEventArgs(int index)
		{
			// Index is fixed at construction; only the class itself can set it.
			Index = index;
		}

		/// <summary>Gets the index of Minutia tree node.</summary>
		public int Index { get; private set; }
	}
}
