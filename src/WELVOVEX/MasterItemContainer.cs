// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::FlatBuffers;

/// <summary>
/// Holds the item master table: a root table whose one field is a vector of MasterItem rows. Data
/// reads row j in place, and DataLength counts the rows, giving 0 when the vector is missing.
/// DataList and IdIndexer build, on first use, an array of every row and a dictionary keyed by Id,
/// and reuse them afterwards. To build a buffer, make the rows, pass their offsets to
/// CreateDataVector, then create the container and finish the buffer.
/// </summary>
public class MasterItemContainer : IFlatbufferObject, global::MasterConverter.IMasterContainer<MasterItemContainer>
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterItemContainer GetRootAsMasterItemContainer(ByteBuffer _bb) { return GetRootAsMasterItemContainer(_bb, new MasterItemContainer()); }
  public static MasterItemContainer GetRootAsMasterItemContainer(ByteBuffer _bb, MasterItemContainer obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterItemContainer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Row j's offset is read at the vector start + j * 4; for a 3-row table, j runs 0 to 2.
  /// </summary>
  public MasterItem? Data(int j) { int o = __p.__offset(4); return o != 0 ? (MasterItem?)(new MasterItem()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int DataLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<MasterItemContainer> CreateMasterItemContainer(FlatBufferBuilder builder,
      VectorOffset dataOffset = default(VectorOffset)) {
    builder.StartTable(1);
    AddData(builder, dataOffset);
    return EndMasterItemContainer(builder);
  }

  public static void StartMasterItemContainer(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddData(FlatBufferBuilder builder, VectorOffset dataOffset) { builder.AddOffset(0, dataOffset.Value, 0); }
  public static VectorOffset CreateDataVector(FlatBufferBuilder builder, Offset<MasterItem>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  /// <summary>
  /// Copies the whole offset array with one builder.Add call, instead of the reverse loop that
  /// CreateDataVector uses.
  /// </summary>
  public static VectorOffset CreateDataVectorBlock(FlatBufferBuilder builder, Offset<MasterItem>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  public static void StartDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<MasterItemContainer> EndMasterItemContainer(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterItemContainer>(o);
  }
  public static void FinishMasterItemContainerBuffer(FlatBufferBuilder builder, Offset<MasterItemContainer> offset) { builder.Finish(offset.Value); }
  /// <summary>
  /// Puts a 4-byte length before the buffer. GetRootAsMasterItemContainer reads the root offset at
  /// bb.Position, so such a buffer is read with its position moved past that length.
  /// </summary>
  public static void FinishSizePrefixedMasterItemContainerBuffer(FlatBufferBuilder builder, Offset<MasterItemContainer> offset) { builder.FinishSizePrefixed(offset.Value); }

  MasterItemContainer global::MasterConverter.IMasterContainer<MasterItemContainer>.GetRoot(ByteBuffer bb) { return GetRootAsMasterItemContainer(bb, this); }

	IReadOnlyList<MasterItem> m_dataList;
	public IReadOnlyList<MasterItem> DataList => m_dataList ?? (m_dataList = CreateDataList());
	IReadOnlyList<MasterItem> CreateDataList()
	{
		// The null filter drops nothing, because Data returns null only when there is no vector,
		// and DataLength is then 0.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToArray();
	}


	IReadOnlyDictionary<int, MasterItem> m_idIndexer;
	public IReadOnlyDictionary<int, MasterItem> IdIndexer => m_idIndexer ?? (m_idIndexer = CreateIdIndexer());
	IReadOnlyDictionary<int, MasterItem> CreateIdIndexer()
	{
		// Rows that share an Id make ToDictionary throw when the indexer is first read.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToDictionary(x => x.Id);
	}
	

}

} // namespace WELVOVEX
