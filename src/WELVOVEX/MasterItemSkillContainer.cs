// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::FlatBuffers;

/// <summary>
/// Holds the item-skill master table: one root table with a vector of MasterItemSkill rows in slot
/// 4. Data(j) reads rows in place. DataList and IdIndexer fill themselves from the same rows on
/// first access and stay cached on this instance, so later reads do no buffer work. The static
/// methods build such a buffer bottom-up: rows, then the offset vector, then the container table,
/// then Finish. The IMasterContainer GetRoot reuses this instance for a buffer.
/// </summary>
public class MasterItemSkillContainer : IFlatbufferObject, global::MasterConverter.IMasterContainer<MasterItemSkillContainer>
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterItemSkillContainer GetRootAsMasterItemSkillContainer(ByteBuffer _bb) { return GetRootAsMasterItemSkillContainer(_bb, new MasterItemSkillContainer()); }
  /// <summary>
  /// Points the given instance at the root table, whose offset from bb.Position is the first int
  /// read there, and returns that same instance.
  /// </summary>
  public static MasterItemSkillContainer GetRootAsMasterItemSkillContainer(ByteBuffer _bb, MasterItemSkillContainer obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterItemSkillContainer __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Each element is a 4-byte offset relative to itself, so element j is at the vector start + j *
  /// 4, and __indirect adds the stored value to reach the row. j must be below DataLength.
  /// </summary>
  public MasterItemSkill? Data(int j) { int o = __p.__offset(4); return o != 0 ? (MasterItemSkill?)(new MasterItemSkill()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int DataLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<MasterItemSkillContainer> CreateMasterItemSkillContainer(FlatBufferBuilder builder,
      VectorOffset dataOffset = default(VectorOffset)) {
    builder.StartTable(1);
    AddData(builder, dataOffset);
    return EndMasterItemSkillContainer(builder);
  }

  public static void StartMasterItemSkillContainer(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddData(FlatBufferBuilder builder, VectorOffset dataOffset) { builder.AddOffset(0, dataOffset.Value, 0); }
  /// <summary>
  /// StartVector(4, n, 4) takes n elements of 4 bytes each with 4-byte alignment. The offsets go in
  /// last to first because the builder grows backwards.
  /// </summary>
  public static VectorOffset CreateDataVector(FlatBufferBuilder builder, Offset<MasterItemSkill>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static VectorOffset CreateDataVectorBlock(FlatBufferBuilder builder, Offset<MasterItemSkill>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  public static void StartDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<MasterItemSkillContainer> EndMasterItemSkillContainer(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterItemSkillContainer>(o);
  }
  public static void FinishMasterItemSkillContainerBuffer(FlatBufferBuilder builder, Offset<MasterItemSkillContainer> offset) { builder.Finish(offset.Value); }
  public static void FinishSizePrefixedMasterItemSkillContainerBuffer(FlatBufferBuilder builder, Offset<MasterItemSkillContainer> offset) { builder.FinishSizePrefixed(offset.Value); }

  MasterItemSkillContainer global::MasterConverter.IMasterContainer<MasterItemSkillContainer>.GetRoot(ByteBuffer bb) { return GetRootAsMasterItemSkillContainer(bb, this); }

	IReadOnlyList<MasterItemSkill> m_dataList;
	public IReadOnlyList<MasterItemSkill> DataList => m_dataList ?? (m_dataList = CreateDataList());
	IReadOnlyList<MasterItemSkill> CreateDataList()
	{
		// An empty or missing vector gives an empty array.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToArray();
	}


	IReadOnlyDictionary<int, MasterItemSkill> m_idIndexer;
	public IReadOnlyDictionary<int, MasterItemSkill> IdIndexer => m_idIndexer ?? (m_idIndexer = CreateIdIndexer());
	IReadOnlyDictionary<int, MasterItemSkill> CreateIdIndexer()
	{
		// Duplicate Ids make ToDictionary throw on the first read of IdIndexer.
		return Enumerable.Range(0, DataLength).Select(Data).Where(x => x != null).Select(x => x.Value).ToDictionary(x => x.Id);
	}
	

}

} // namespace WELVOVEX
