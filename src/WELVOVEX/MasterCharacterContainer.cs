// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::FlatBuffers;

/// <summary>
/// Holds the whole character master table: one root table whose only field, in slot 4, is a vector
/// of offsets to MasterCharacter rows. Data and DataLength read that vector in place. DataList and
/// MasterCharacterIdIndexer copy its rows on first access into an array and a dictionary keyed by
/// MasterCharacterId, and keep them for the life of the instance. The builder methods make such a
/// buffer in this order: rows, then CreateDataVector, then the container table, then Finish.
/// MasterConverter reaches it through the IMasterContainer GetRoot, which points this same instance
/// at a buffer.
/// </summary>
public class MasterCharacterContainer : IFlatbufferObject, global::MasterConverter.IMasterContainer<MasterCharacterContainer>
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterCharacterContainer GetRootAsMasterCharacterContainer(ByteBuffer _bb) { return GetRootAsMasterCharacterContainer(_bb, new MasterCharacterContainer()); }
  public static MasterCharacterContainer GetRootAsMasterCharacterContainer(ByteBuffer _bb, MasterCharacterContainer obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterCharacterContainer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Each vector element is a 4-byte relative offset, so row j sits at the vector start plus j * 4
  /// (row 2 at +8), and __indirect follows it to the row table. j must lie in 0 to DataLength - 1.
  /// It returns null only when the container has no vector.
  /// </summary>
  public MasterCharacter? Data(int j) { int o = __p.__offset(4); return o != 0 ? (MasterCharacter?)(new MasterCharacter()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int DataLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<MasterCharacterContainer> CreateMasterCharacterContainer(FlatBufferBuilder builder,
      VectorOffset dataOffset = default(VectorOffset)) {
    builder.StartTable(1);
    AddData(builder, dataOffset);
    return EndMasterCharacterContainer(builder);
  }

  public static void StartMasterCharacterContainer(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddData(FlatBufferBuilder builder, VectorOffset dataOffset) { builder.AddOffset(0, dataOffset.Value, 0); }
  /// <summary>
  /// The builder writes back to front, so adding the offsets from last to first leaves data[0]
  /// first in the finished vector.
  /// </summary>
  public static VectorOffset CreateDataVector(FlatBufferBuilder builder, Offset<MasterCharacter>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static VectorOffset CreateDataVectorBlock(FlatBufferBuilder builder, Offset<MasterCharacter>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  public static void StartDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<MasterCharacterContainer> EndMasterCharacterContainer(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterCharacterContainer>(o);
  }
  public static void FinishMasterCharacterContainerBuffer(FlatBufferBuilder builder, Offset<MasterCharacterContainer> offset) { builder.Finish(offset.Value); }
  public static void FinishSizePrefixedMasterCharacterContainerBuffer(FlatBufferBuilder builder, Offset<MasterCharacterContainer> offset) { builder.FinishSizePrefixed(offset.Value); }

  MasterCharacterContainer global::MasterConverter.IMasterContainer<MasterCharacterContainer>.GetRoot(ByteBuffer bb) { return GetRootAsMasterCharacterContainer(bb, this); }

	IReadOnlyList<MasterCharacter> m_dataList;
	public IReadOnlyList<MasterCharacter> DataList => m_dataList ?? (m_dataList = CreateDataList());
	IReadOnlyList<MasterCharacter> CreateDataList()
	{
		// Data returns null only when there is no vector, and DataLength is then 0, so the null
		// filter only unwraps the values.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToArray();
	}


	IReadOnlyDictionary<int, MasterCharacter> m_masterCharacterIdIndexer;
	public IReadOnlyDictionary<int, MasterCharacter> MasterCharacterIdIndexer => m_masterCharacterIdIndexer ?? (m_masterCharacterIdIndexer = CreateMasterCharacterIdIndexer());
	IReadOnlyDictionary<int, MasterCharacter> CreateMasterCharacterIdIndexer()
	{
		// ToDictionary throws if two rows share a MasterCharacterId, at the first read of the
		// indexer.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToDictionary(x => x.MasterCharacterId);
	}
	

}

} // namespace WELVOVEX
