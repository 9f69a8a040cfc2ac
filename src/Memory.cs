/*
 * Holds a byte buffer with a separately stored size, offers indexed reads and writes, and can pin
 * the buffer so its address stays fixed for native code.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaroLor
{
	public class Memory
	{
		private uint size;
		private byte[] data;
		private GCHandle gchandle;

		public Memory() {
			this.size = 0;
			this.data = null;
		}
		public Memory(uint size) {
			// map stores the given array itself, not a copy.
			this.map(new byte[size], size);
		}
		public void map(byte[] data, uint size) {
			this.data = data;
			this.size = size;
		}
		public byte[] getData() {
			return this.data;
		}
		public uint getSize() {
			return this.size;
		}
		public byte read(uint addr) {
			return this.data[addr];
		}
		public void write(uint addr, byte value) {
			this.data[addr] = value;
		}
		/// <summary>
		/// map must be called first. Every pinning needs a matching unpinning, or the buffer stays
		/// fixed in memory.
		/// </summary>
		public void pinning() {
			this.gchandle = GCHandle.Alloc(this.data, GCHandleType.Pinned);
		}
		public void unpinning() {
			this.gchandle.Free();
		}
	}
}
