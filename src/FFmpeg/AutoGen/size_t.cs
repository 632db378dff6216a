/*
 * Struct holding a single unsigned 32-bit number in its public field named value.
 */
using FFmpeg.AutoGen;

namespace FFmpeg.AutoGen
{
	public struct size_t
	{
        public uint value;
	}
}
