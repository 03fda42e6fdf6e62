using FlatBuffers;

namespace MasterConverter
{
	/// <summary>
	/// A master table's container: the root table of one master data file.
	/// </summary>
	public interface IMasterContainer<T> where T : IMasterContainer<T>
	{
		/// <summary>
		/// Reads the buffer's root into this instance and returns it.
		/// </summary>
		T GetRoot(ByteBuffer bb);
	}
}
