// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::FlatBuffers;

/// <summary>
/// Holds the root table of a MasterStoreLottery buffer, which has one vector of row offsets, and
/// lazily builds a list and an Id lookup from it.
/// </summary>
public class MasterStoreLotteryContainer : IFlatbufferObject, global::MasterConverter.IMasterContainer<MasterStoreLotteryContainer>
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterStoreLotteryContainer GetRootAsMasterStoreLotteryContainer(ByteBuffer _bb) { return GetRootAsMasterStoreLotteryContainer(_bb, new MasterStoreLotteryContainer()); }
  /// <summary>
  /// Adds the int stored at Position to Position to reach the root table, then binds obj to it and
  /// returns the same object.
  /// </summary>
  public static MasterStoreLotteryContainer GetRootAsMasterStoreLotteryContainer(ByteBuffer _bb, MasterStoreLotteryContainer obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterStoreLotteryContainer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// The j-th 4-byte offset sits at vector start + j * 4 (j = 2 reads at +8) and is followed to its
  /// row; j is not checked against DataLength.
  /// </summary>
  public MasterStoreLottery? Data(int j) { int o = __p.__offset(4); return o != 0 ? (MasterStoreLottery?)(new MasterStoreLottery()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  /// <summary>
  /// An absent vector gives 0 here and null from Data.
  /// </summary>
  public int DataLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<MasterStoreLotteryContainer> CreateMasterStoreLotteryContainer(FlatBufferBuilder builder,
      VectorOffset dataOffset = default(VectorOffset)) {
    // Reserves one slot; the default dataOffset leaves the container with no vector and no rows.
    builder.StartTable(1);
    AddData(builder, dataOffset);
    return EndMasterStoreLotteryContainer(builder);
  }

  public static void StartMasterStoreLotteryContainer(FlatBufferBuilder builder) { builder.StartTable(1); }
  /// <summary>
  /// Nothing is written when dataOffset.Value is 0, the default.
  /// </summary>
  public static void AddData(FlatBufferBuilder builder, VectorOffset dataOffset) { builder.AddOffset(0, dataOffset.Value, 0); }
  /// <summary>
  /// Pushing from the last element to the first lets the backward-writing builder keep the array
  /// order for Data.
  /// </summary>
  public static VectorOffset CreateDataVector(FlatBufferBuilder builder, Offset<MasterStoreLottery>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  /// <summary>
  /// Adds the whole offset array in one call.
  /// </summary>
  public static VectorOffset CreateDataVectorBlock(FlatBufferBuilder builder, Offset<MasterStoreLottery>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  /// <summary>
  /// Opens the vector only; the caller adds numElems offsets, last first, and calls EndVector
  /// before StartMasterStoreLotteryContainer.
  /// </summary>
  public static void StartDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<MasterStoreLotteryContainer> EndMasterStoreLotteryContainer(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterStoreLotteryContainer>(o);
  }
  public static void FinishMasterStoreLotteryContainerBuffer(FlatBufferBuilder builder, Offset<MasterStoreLotteryContainer> offset) { builder.Finish(offset.Value); }
  /// <summary>
  /// The 4-byte length written before the root must be stepped over before
  /// GetRootAsMasterStoreLotteryContainer can read the root offset.
  /// </summary>
  public static void FinishSizePrefixedMasterStoreLotteryContainerBuffer(FlatBufferBuilder builder, Offset<MasterStoreLotteryContainer> offset) { builder.FinishSizePrefixed(offset.Value); }

  /// <summary>
  /// Binds this existing instance to bb; m_dataList and m_idIndexer are left unchanged.
  /// </summary>
  MasterStoreLotteryContainer global::MasterConverter.IMasterContainer<MasterStoreLotteryContainer>.GetRoot(ByteBuffer bb) { return GetRootAsMasterStoreLotteryContainer(bb, this); }

	IReadOnlyList<MasterStoreLottery> m_dataList;
	/// <summary>
	/// Null until the first read, then the same array each time.
	/// </summary>
	public IReadOnlyList<MasterStoreLottery> DataList => m_dataList ?? (m_dataList = CreateDataList());
	IReadOnlyList<MasterStoreLottery> CreateDataList()
	{
		// For DataLength 2 this reads Data(0) and Data(1) and stores both in an array in that
		// order.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToArray();
	}


	IReadOnlyDictionary<int, MasterStoreLottery> m_idIndexer;
	public IReadOnlyDictionary<int, MasterStoreLottery> IdIndexer => m_idIndexer ?? (m_idIndexer = CreateIdIndexer());
	IReadOnlyDictionary<int, MasterStoreLottery> CreateIdIndexer()
	{
		// ToDictionary throws ArgumentException on duplicate ids, so every Id in the vector must
		// be unique; an absent Id counts as 0.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToDictionary(x => x.Id);
	}
	

}

} // namespace WELVOVEX
