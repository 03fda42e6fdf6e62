// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::FlatBuffers;

/// <summary>
/// Holds the root table of a MasterRankLevel buffer, whose one field is a vector of row offsets,
/// plus a list and an Id lookup that are built lazily over it.
/// </summary>
public class MasterRankLevelContainer : IFlatbufferObject, global::MasterConverter.IMasterContainer<MasterRankLevelContainer>
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterRankLevelContainer GetRootAsMasterRankLevelContainer(ByteBuffer _bb) { return GetRootAsMasterRankLevelContainer(_bb, new MasterRankLevelContainer()); }
  /// <summary>
  /// The root offset is read at Position and added to it; a buffer with a size prefix must have
  /// Position moved past the 4-byte length first, or the length would be taken for the offset.
  /// </summary>
  public static MasterRankLevelContainer GetRootAsMasterRankLevelContainer(ByteBuffer _bb, MasterRankLevelContainer obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterRankLevelContainer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Entry j is found at vector start + j * 4 and then dereferenced; for j = 0 it is the first
  /// offset, and an index at or past DataLength is not checked here.
  /// </summary>
  public MasterRankLevel? Data(int j) { int o = __p.__offset(4); return o != 0 ? (MasterRankLevel?)(new MasterRankLevel()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  /// <summary>
  /// 0 both for an absent vector and for an empty one.
  /// </summary>
  public int DataLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<MasterRankLevelContainer> CreateMasterRankLevelContainer(FlatBufferBuilder builder,
      VectorOffset dataOffset = default(VectorOffset)) {
    // StartTable is given the count of fields, 1, and the single AddData call fills slot 0.
    builder.StartTable(1);
    AddData(builder, dataOffset);
    return EndMasterRankLevelContainer(builder);
  }

  public static void StartMasterRankLevelContainer(FlatBufferBuilder builder) { builder.StartTable(1); }
  /// <summary>
  /// A VectorOffset with Value 0 equals the default passed to AddOffset, so no field is written.
  /// </summary>
  public static void AddData(FlatBufferBuilder builder, VectorOffset dataOffset) { builder.AddOffset(0, dataOffset.Value, 0); }
  /// <summary>
  /// The builder writes backwards, so pushing from the last index to the first makes Data(0) return
  /// data[0].
  /// </summary>
  public static VectorOffset CreateDataVector(FlatBufferBuilder builder, Offset<MasterRankLevel>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  /// <summary>
  /// Copies the whole array in one Add call between StartVector and EndVector instead of pushing
  /// one offset at a time.
  /// </summary>
  public static VectorOffset CreateDataVectorBlock(FlatBufferBuilder builder, Offset<MasterRankLevel>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  /// <summary>
  /// Only opens the vector; the caller must add numElems offsets and call EndVector before starting
  /// the container table.
  /// </summary>
  public static void StartDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<MasterRankLevelContainer> EndMasterRankLevelContainer(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterRankLevelContainer>(o);
  }
  public static void FinishMasterRankLevelContainerBuffer(FlatBufferBuilder builder, Offset<MasterRankLevelContainer> offset) { builder.Finish(offset.Value); }
  /// <summary>
  /// Adds a 4-byte size ahead of the root offset, which the GetRootAs methods do not skip on their
  /// own.
  /// </summary>
  public static void FinishSizePrefixedMasterRankLevelContainerBuffer(FlatBufferBuilder builder, Offset<MasterRankLevelContainer> offset) { builder.FinishSizePrefixed(offset.Value); }

  /// <summary>
  /// Reuses this object for a new buffer; the cached list and lookup that were already built stay
  /// as they were.
  /// </summary>
  MasterRankLevelContainer global::MasterConverter.IMasterContainer<MasterRankLevelContainer>.GetRoot(ByteBuffer bb) { return GetRootAsMasterRankLevelContainer(bb, this); }

	IReadOnlyList<MasterRankLevel> m_dataList;
	/// <summary>
	/// Null until first read, then the same array on each later read.
	/// </summary>
	public IReadOnlyList<MasterRankLevel> DataList => m_dataList ?? (m_dataList = CreateDataList());
	IReadOnlyList<MasterRankLevel> CreateDataList()
	{
		// For 3 entries this calls Data(0), Data(1), Data(2) and copies the rows into an array in
		// that order.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToArray();
	}


	IReadOnlyDictionary<int, MasterRankLevel> m_idIndexer;
	public IReadOnlyDictionary<int, MasterRankLevel> IdIndexer => m_idIndexer ?? (m_idIndexer = CreateIdIndexer());
	IReadOnlyDictionary<int, MasterRankLevel> CreateIdIndexer()
	{
		// Throws ArgumentException on a repeated Id; a row whose Id field is absent is keyed as 0.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToDictionary(x => x.Id);
	}
	

}

} // namespace WELVOVEX
