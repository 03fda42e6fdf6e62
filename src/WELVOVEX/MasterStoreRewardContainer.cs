// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::FlatBuffers;

/// <summary>
/// Wraps a root table whose only field, slot 0, is a vector of offsets to MasterStoreReward row
/// tables. Rows are decoded lazily from the shared buffer.
/// </summary>
public class MasterStoreRewardContainer : IFlatbufferObject, global::MasterConverter.IMasterContainer<MasterStoreRewardContainer>
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterStoreRewardContainer GetRootAsMasterStoreRewardContainer(ByteBuffer _bb) { return GetRootAsMasterStoreRewardContainer(_bb, new MasterStoreRewardContainer()); }
  /// <summary>
  /// The first int at Position is the root offset, relative to Position. A root offset of 12 at
  /// Position 0 gives a table at byte 12.
  /// </summary>
  public static MasterStoreRewardContainer GetRootAsMasterStoreRewardContainer(ByteBuffer _bb, MasterStoreRewardContainer obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterStoreRewardContainer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Element j is the 4-byte offset at vector start + j*4, and __indirect turns it into the row's
  /// position. An index at or past DataLength is not rejected here. The result is null only if the
  /// data field is absent.
  /// </summary>
  public MasterStoreReward? Data(int j) { int o = __p.__offset(4); return o != 0 ? (MasterStoreReward?)(new MasterStoreReward()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  /// <summary>
  /// Returns 0 when the field was never written, so loops over DataLength simply do nothing.
  /// </summary>
  public int DataLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<MasterStoreRewardContainer> CreateMasterStoreRewardContainer(FlatBufferBuilder builder,
      VectorOffset dataOffset = default(VectorOffset)) {
    // StartTable(1) reserves the single data slot. AddData with a zero offset writes nothing,
    // giving an empty container.
    builder.StartTable(1);
    AddData(builder, dataOffset);
    return EndMasterStoreRewardContainer(builder);
  }

  public static void StartMasterStoreRewardContainer(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddData(FlatBufferBuilder builder, VectorOffset dataOffset) { builder.AddOffset(0, dataOffset.Value, 0); }
  /// <summary>
  /// The loop runs backwards because the builder grows from the end. This keeps data[0] at index 0
  /// when read back: with two rows, data[1] is added first and Data(0) returns data[0].
  /// </summary>
  public static VectorOffset CreateDataVector(FlatBufferBuilder builder, Offset<MasterStoreReward>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static VectorOffset CreateDataVectorBlock(FlatBufferBuilder builder, Offset<MasterStoreReward>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  /// <summary>
  /// Used with the builder's own add calls and EndVector when rows are added one by one. The same
  /// back-to-front order applies, so the last row added becomes Data(0).
  /// </summary>
  public static void StartDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<MasterStoreRewardContainer> EndMasterStoreRewardContainer(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterStoreRewardContainer>(o);
  }
  public static void FinishMasterStoreRewardContainerBuffer(FlatBufferBuilder builder, Offset<MasterStoreRewardContainer> offset) { builder.Finish(offset.Value); }
  public static void FinishSizePrefixedMasterStoreRewardContainerBuffer(FlatBufferBuilder builder, Offset<MasterStoreRewardContainer> offset) { builder.FinishSizePrefixed(offset.Value); }

  /// <summary>
  /// Reuses this instance for the buffer passed in instead of allocating a new container.
  /// </summary>
  MasterStoreRewardContainer global::MasterConverter.IMasterContainer<MasterStoreRewardContainer>.GetRoot(ByteBuffer bb) { return GetRootAsMasterStoreRewardContainer(bb, this); }

	IReadOnlyList<MasterStoreReward> m_dataList;
	/// <summary>
	/// The array is created once on first access and then reused.
	/// </summary>
	public IReadOnlyList<MasterStoreReward> DataList => m_dataList ?? (m_dataList = CreateDataList());
	IReadOnlyList<MasterStoreReward> CreateDataList()
	{
		// Data returns null only when the vector is absent, in which case DataLength is 0. The
		// null check therefore removes no rows.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToArray();
	}


	IReadOnlyDictionary<int, MasterStoreReward> m_idIndexer;
	public IReadOnlyDictionary<int, MasterStoreReward> IdIndexer => m_idIndexer ?? (m_idIndexer = CreateIdIndexer());
	IReadOnlyDictionary<int, MasterStoreReward> CreateIdIndexer()
	{
		// Throws if two rows share an Id. Rows lacking the Id field all map to key 0.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToDictionary(x => x.Id);
	}
	

}

} // namespace WELVOVEX
