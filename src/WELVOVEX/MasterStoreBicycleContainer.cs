// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::FlatBuffers;

/// <summary>
/// Holds the root table of a MasterStoreBicycle buffer, a single vector of row offsets, and lazily
/// builds a list and an Id lookup over it.
/// </summary>
public class MasterStoreBicycleContainer : IFlatbufferObject, global::MasterConverter.IMasterContainer<MasterStoreBicycleContainer>
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterStoreBicycleContainer GetRootAsMasterStoreBicycleContainer(ByteBuffer _bb) { return GetRootAsMasterStoreBicycleContainer(_bb, new MasterStoreBicycleContainer()); }
  /// <summary>
  /// The root table starts at Position plus the int stored at Position; passing obj reuses an
  /// existing container instead of allocating one.
  /// </summary>
  public static MasterStoreBicycleContainer GetRootAsMasterStoreBicycleContainer(ByteBuffer _bb, MasterStoreBicycleContainer obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterStoreBicycleContainer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Entry j is the 4-byte offset at vector start + j * 4, followed to its row; j = 1 reads at +4,
  /// and j is not checked against DataLength.
  /// </summary>
  public MasterStoreBicycle? Data(int j) { int o = __p.__offset(4); return o != 0 ? (MasterStoreBicycle?)(new MasterStoreBicycle()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  /// <summary>
  /// An absent vector reads as length 0, so CreateDataList and CreateIdIndexer then give an empty
  /// array and an empty dictionary.
  /// </summary>
  public int DataLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<MasterStoreBicycleContainer> CreateMasterStoreBicycleContainer(FlatBufferBuilder builder,
      VectorOffset dataOffset = default(VectorOffset)) {
    // With the default dataOffset, AddData writes no field, and the result reads as a container
    // with no rows.
    builder.StartTable(1);
    AddData(builder, dataOffset);
    return EndMasterStoreBicycleContainer(builder);
  }

  public static void StartMasterStoreBicycleContainer(FlatBufferBuilder builder) { builder.StartTable(1); }
  /// <summary>
  /// Slot 0 is left out when dataOffset.Value is 0, the default.
  /// </summary>
  public static void AddData(FlatBufferBuilder builder, VectorOffset dataOffset) { builder.AddOffset(0, dataOffset.Value, 0); }
  /// <summary>
  /// Rows pushed in reverse end up in array order, because the builder writes from the end of its
  /// buffer toward the start.
  /// </summary>
  public static VectorOffset CreateDataVector(FlatBufferBuilder builder, Offset<MasterStoreBicycle>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  /// <summary>
  /// Adds the whole offset array in one call.
  /// </summary>
  public static VectorOffset CreateDataVectorBlock(FlatBufferBuilder builder, Offset<MasterStoreBicycle>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  /// <summary>
  /// Opens the vector only; the caller adds numElems offsets in reverse and calls EndVector before
  /// calling StartMasterStoreBicycleContainer.
  /// </summary>
  public static void StartDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<MasterStoreBicycleContainer> EndMasterStoreBicycleContainer(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterStoreBicycleContainer>(o);
  }
  public static void FinishMasterStoreBicycleContainerBuffer(FlatBufferBuilder builder, Offset<MasterStoreBicycleContainer> offset) { builder.Finish(offset.Value); }
  /// <summary>
  /// The 4-byte size placed before the root must be skipped before reading with
  /// GetRootAsMasterStoreBicycleContainer.
  /// </summary>
  public static void FinishSizePrefixedMasterStoreBicycleContainerBuffer(FlatBufferBuilder builder, Offset<MasterStoreBicycleContainer> offset) { builder.FinishSizePrefixed(offset.Value); }

  /// <summary>
  /// Rebinds this instance; DataList and IdIndexer built before are not rebuilt.
  /// </summary>
  MasterStoreBicycleContainer global::MasterConverter.IMasterContainer<MasterStoreBicycleContainer>.GetRoot(ByteBuffer bb) { return GetRootAsMasterStoreBicycleContainer(bb, this); }

	IReadOnlyList<MasterStoreBicycle> m_dataList;
	/// <summary>
	/// Built once, on the first read.
	/// </summary>
	public IReadOnlyList<MasterStoreBicycle> DataList => m_dataList ?? (m_dataList = CreateDataList());
	IReadOnlyList<MasterStoreBicycle> CreateDataList()
	{
		// Produces one row per vector entry, in vector order.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToArray();
	}


	IReadOnlyDictionary<int, MasterStoreBicycle> m_idIndexer;
	public IReadOnlyDictionary<int, MasterStoreBicycle> IdIndexer => m_idIndexer ?? (m_idIndexer = CreateIdIndexer());
	IReadOnlyDictionary<int, MasterStoreBicycle> CreateIdIndexer()
	{
		// ToDictionary throws ArgumentException if any two rows share an Id, so the lookup needs
		// unique ids; rows with no Id field count as 0.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToDictionary(x => x.Id);
	}
	

}

} // namespace WELVOVEX
