// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::FlatBuffers;

/// <summary>
/// Holds the root table of a buffer of MasterStoreShirt rows, stored as a vector of row offsets in
/// slot 0. It reads each row out of the bytes when asked.
/// </summary>
public class MasterStoreShirtContainer : IFlatbufferObject, global::MasterConverter.IMasterContainer<MasterStoreShirtContainer>
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterStoreShirtContainer GetRootAsMasterStoreShirtContainer(ByteBuffer _bb) { return GetRootAsMasterStoreShirtContainer(_bb, new MasterStoreShirtContainer()); }
  /// <summary>
  /// Resolves the root table by adding the offset stored at Position to Position itself.
  /// </summary>
  public static MasterStoreShirtContainer GetRootAsMasterStoreShirtContainer(ByteBuffer _bb, MasterStoreShirtContainer obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterStoreShirtContainer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Reads the j-th 4-byte element of the vector and follows it to the row table. j is trusted to
  /// lie in 0..DataLength-1. The result is null only when the table has no data vector.
  /// </summary>
  public MasterStoreShirt? Data(int j) { int o = __p.__offset(4); return o != 0 ? (MasterStoreShirt?)(new MasterStoreShirt()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  /// <summary>
  /// Reads the vector's length field, or 0 when the vector is missing.
  /// </summary>
  public int DataLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<MasterStoreShirtContainer> CreateMasterStoreShirtContainer(FlatBufferBuilder builder,
      VectorOffset dataOffset = default(VectorOffset)) {
    // A single slot is reserved. Leaving dataOffset at its default omits the vector, and the
    // resulting container reads as having no rows.
    builder.StartTable(1);
    AddData(builder, dataOffset);
    return EndMasterStoreShirtContainer(builder);
  }

  public static void StartMasterStoreShirtContainer(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddData(FlatBufferBuilder builder, VectorOffset dataOffset) { builder.AddOffset(0, dataOffset.Value, 0); }
  /// <summary>
  /// Adds from the end because the builder fills backwards. The array's first row thus stays
  /// Data(0): for rows a, b, c it adds c, b, a.
  /// </summary>
  public static VectorOffset CreateDataVector(FlatBufferBuilder builder, Offset<MasterStoreShirt>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static VectorOffset CreateDataVectorBlock(FlatBufferBuilder builder, Offset<MasterStoreShirt>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  /// <summary>
  /// Begins a vector of numElems 4-byte offsets, each aligned to 4 bytes. Rows added after this
  /// come out in reverse order of adding.
  /// </summary>
  public static void StartDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<MasterStoreShirtContainer> EndMasterStoreShirtContainer(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterStoreShirtContainer>(o);
  }
  public static void FinishMasterStoreShirtContainerBuffer(FlatBufferBuilder builder, Offset<MasterStoreShirtContainer> offset) { builder.Finish(offset.Value); }
  public static void FinishSizePrefixedMasterStoreShirtContainerBuffer(FlatBufferBuilder builder, Offset<MasterStoreShirtContainer> offset) { builder.FinishSizePrefixed(offset.Value); }

  /// <summary>
  /// Points this existing instance at the new buffer and returns it.
  /// </summary>
  MasterStoreShirtContainer global::MasterConverter.IMasterContainer<MasterStoreShirtContainer>.GetRoot(ByteBuffer bb) { return GetRootAsMasterStoreShirtContainer(bb, this); }

	IReadOnlyList<MasterStoreShirt> m_dataList;
	/// <summary>
	/// Computed once and cached on first access.
	/// </summary>
	public IReadOnlyList<MasterStoreShirt> DataList => m_dataList ?? (m_dataList = CreateDataList());
	IReadOnlyList<MasterStoreShirt> CreateDataList()
	{
		// Each element is a view into the shared buffer. The null filter never removes a row,
		// because Data only returns null when DataLength is 0.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToArray();
	}


	IReadOnlyDictionary<int, MasterStoreShirt> m_idIndexer;
	public IReadOnlyDictionary<int, MasterStoreShirt> IdIndexer => m_idIndexer ?? (m_idIndexer = CreateIdIndexer());
	IReadOnlyDictionary<int, MasterStoreShirt> CreateIdIndexer()
	{
		// ToDictionary fails on a duplicate Id, including two rows that both read the default Id
		// 0.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToDictionary(x => x.Id);
	}
	

}

} // namespace WELVOVEX
