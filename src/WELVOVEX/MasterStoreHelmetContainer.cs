// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::FlatBuffers;

/// <summary>
/// Holds the root table of a MasterStoreHelmet buffer, whose one field is a vector of row offsets,
/// and builds a list and an Id lookup over it on first use.
/// </summary>
public class MasterStoreHelmetContainer : IFlatbufferObject, global::MasterConverter.IMasterContainer<MasterStoreHelmetContainer>
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterStoreHelmetContainer GetRootAsMasterStoreHelmetContainer(ByteBuffer _bb) { return GetRootAsMasterStoreHelmetContainer(_bb, new MasterStoreHelmetContainer()); }
  /// <summary>
  /// The int at Position is the root offset relative to Position; adding the two gives the table
  /// start passed to __assign.
  /// </summary>
  public static MasterStoreHelmetContainer GetRootAsMasterStoreHelmetContainer(ByteBuffer _bb, MasterStoreHelmetContainer obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterStoreHelmetContainer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Reads the j-th 4-byte offset at vector start + j * 4 and follows it; for j = 3 that is +12; j
  /// is not checked against DataLength.
  /// </summary>
  public MasterStoreHelmet? Data(int j) { int o = __p.__offset(4); return o != 0 ? (MasterStoreHelmet?)(new MasterStoreHelmet()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  /// <summary>
  /// 0 when the vector is absent, which is also the only case where Data returns null.
  /// </summary>
  public int DataLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<MasterStoreHelmetContainer> CreateMasterStoreHelmetContainer(FlatBufferBuilder builder,
      VectorOffset dataOffset = default(VectorOffset)) {
    // One field slot; leaving dataOffset at its default writes no vector, so DataLength reads 0.
    builder.StartTable(1);
    AddData(builder, dataOffset);
    return EndMasterStoreHelmetContainer(builder);
  }

  public static void StartMasterStoreHelmetContainer(FlatBufferBuilder builder) { builder.StartTable(1); }
  /// <summary>
  /// A dataOffset.Value of 0 equals the default and is not stored.
  /// </summary>
  public static void AddData(FlatBufferBuilder builder, VectorOffset dataOffset) { builder.AddOffset(0, dataOffset.Value, 0); }
  /// <summary>
  /// Reverse pushing offsets the builder's back-to-front writing, so data[0] becomes Data(0).
  /// </summary>
  public static VectorOffset CreateDataVector(FlatBufferBuilder builder, Offset<MasterStoreHelmet>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  /// <summary>
  /// Adds the offset array in a single call between StartVector and EndVector.
  /// </summary>
  public static VectorOffset CreateDataVectorBlock(FlatBufferBuilder builder, Offset<MasterStoreHelmet>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  /// <summary>
  /// Opens the vector only; the caller must add numElems offsets and call EndVector before the
  /// container table is started.
  /// </summary>
  public static void StartDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<MasterStoreHelmetContainer> EndMasterStoreHelmetContainer(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterStoreHelmetContainer>(o);
  }
  public static void FinishMasterStoreHelmetContainerBuffer(FlatBufferBuilder builder, Offset<MasterStoreHelmetContainer> offset) { builder.Finish(offset.Value); }
  /// <summary>
  /// The size-prefixed form needs Position moved past its 4-byte length before the root is read.
  /// </summary>
  public static void FinishSizePrefixedMasterStoreHelmetContainerBuffer(FlatBufferBuilder builder, Offset<MasterStoreHelmetContainer> offset) { builder.FinishSizePrefixed(offset.Value); }

  /// <summary>
  /// Reuses this object for another buffer; the cached views that were already built are kept, not
  /// rebuilt.
  /// </summary>
  MasterStoreHelmetContainer global::MasterConverter.IMasterContainer<MasterStoreHelmetContainer>.GetRoot(ByteBuffer bb) { return GetRootAsMasterStoreHelmetContainer(bb, this); }

	IReadOnlyList<MasterStoreHelmet> m_dataList;
	/// <summary>
	/// Filled on the first read and reused afterwards.
	/// </summary>
	public IReadOnlyList<MasterStoreHelmet> DataList => m_dataList ?? (m_dataList = CreateDataList());
	IReadOnlyList<MasterStoreHelmet> CreateDataList()
	{
		// Yields the rows in vector order as an array.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToArray();
	}


	IReadOnlyDictionary<int, MasterStoreHelmet> m_idIndexer;
	public IReadOnlyDictionary<int, MasterStoreHelmet> IdIndexer => m_idIndexer ?? (m_idIndexer = CreateIdIndexer());
	IReadOnlyDictionary<int, MasterStoreHelmet> CreateIdIndexer()
	{
		// A repeated Id makes ToDictionary throw ArgumentException; a row with no Id field is
		// keyed as 0.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToDictionary(x => x.Id);
	}
	

}

} // namespace WELVOVEX
