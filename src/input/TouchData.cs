/*
 * Holds one touch sample in a packed sequential layout, so native code can fill it.
 */
using System.Runtime.InteropServices;

namespace input {
	[StructLayout (LayoutKind.Sequential, Pack = 1)]
	public class TouchData {
		public int x;
		public int y;
		public int id;
		public uint time;
		public TouchState touchState;
	}
}
