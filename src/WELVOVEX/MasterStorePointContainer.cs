// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::FlatBuffers;

/// <summary>
/// Wraps the root table of a buffer whose only field (slot 0) is a vector of MasterStorePoint rows.
/// Rows are read out of the bytes on demand instead of being held as objects.
/// </summary>
public class MasterStorePointContainer : IFlatbufferObject, global::MasterConverter.IMasterContainer<MasterStorePointContainer>
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterStorePointContainer GetRootAsMasterStorePointContainer(ByteBuffer _bb) { return GetRootAsMasterStorePointContainer(_bb, new MasterStorePointContainer()); }
  /// <summary>
  /// The int at Position is the root offset, and adding Position to it gives the table start. A
  /// buffer whose Position was moved past a prefix therefore still resolves to the right table.
  /// </summary>
  public static MasterStorePointContainer GetRootAsMasterStorePointContainer(ByteBuffer _bb, MasterStorePointContainer obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterStorePointContainer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Vtable offset 4 is field slot 0. Each vector element is a 4-byte offset, so element j sits at
  /// vector start + j*4, and __indirect follows it to the row table. j is not checked here, so
  /// callers keep 0 &lt;= j &lt; DataLength. The result is null only when the vector is absent.
  /// </summary>
  public MasterStorePoint? Data(int j) { int o = __p.__offset(4); return o != 0 ? (MasterStorePoint?)(new MasterStorePoint()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int DataLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<MasterStorePointContainer> CreateMasterStorePointContainer(FlatBufferBuilder builder,
      VectorOffset dataOffset = default(VectorOffset)) {
    // One field slot. A default VectorOffset has value 0, which equals the default passed to
    // AddOffset, so the field is left out and DataLength then reads 0.
    builder.StartTable(1);
    AddData(builder, dataOffset);
    return EndMasterStorePointContainer(builder);
  }

  public static void StartMasterStorePointContainer(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddData(FlatBufferBuilder builder, VectorOffset dataOffset) { builder.AddOffset(0, dataOffset.Value, 0); }
  /// <summary>
  /// The builder writes back to front, so adding from the last index down leaves data[0] first.
  /// With three rows it adds data[2], data[1], data[0], and Data(0) later returns the row made from
  /// data[0].
  /// </summary>
  public static VectorOffset CreateDataVector(FlatBufferBuilder builder, Offset<MasterStorePoint>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static VectorOffset CreateDataVectorBlock(FlatBufferBuilder builder, Offset<MasterStorePoint>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  public static void StartDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<MasterStorePointContainer> EndMasterStorePointContainer(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterStorePointContainer>(o);
  }
  public static void FinishMasterStorePointContainerBuffer(FlatBufferBuilder builder, Offset<MasterStorePointContainer> offset) { builder.Finish(offset.Value); }
  public static void FinishSizePrefixedMasterStorePointContainerBuffer(FlatBufferBuilder builder, Offset<MasterStorePointContainer> offset) { builder.FinishSizePrefixed(offset.Value); }

  /// <summary>
  /// Rebinds this same instance to the given buffer rather than creating another.
  /// </summary>
  MasterStorePointContainer global::MasterConverter.IMasterContainer<MasterStorePointContainer>.GetRoot(ByteBuffer bb) { return GetRootAsMasterStorePointContainer(bb, this); }

	IReadOnlyList<MasterStorePoint> m_dataList;
	/// <summary>
	/// Built on first read and cached, so later reads return the same list.
	/// </summary>
	public IReadOnlyList<MasterStorePoint> DataList => m_dataList ?? (m_dataList = CreateDataList());
	IReadOnlyList<MasterStorePoint> CreateDataList()
	{
		// Data yields null only when the vector is missing, and DataLength is then 0, so the
		// filter drops nothing. Each element is a view that reads from the shared buffer.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToArray();
	}


	IReadOnlyDictionary<int, MasterStorePoint> m_idIndexer;
	public IReadOnlyDictionary<int, MasterStorePoint> IdIndexer => m_idIndexer ?? (m_idIndexer = CreateIdIndexer());
	IReadOnlyDictionary<int, MasterStorePoint> CreateIdIndexer()
	{
		// ToDictionary throws on a repeated Id. A row written without an Id reads as 0, so two
		// such rows also collide.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToDictionary(x => x.Id);
	}
	

}

} // namespace WELVOVEX
