// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::FlatBuffers;

/// <summary>
/// A read-only view of one row: each copy holds only a position in a shared ByteBuffer, and a
/// default copy has no buffer at all.
/// </summary>
public struct MasterRankLevel : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterRankLevel GetRootAsMasterRankLevel(ByteBuffer _bb) { return GetRootAsMasterRankLevel(_bb, new MasterRankLevel()); }
  public static MasterRankLevel GetRootAsMasterRankLevel(ByteBuffer _bb, MasterRankLevel obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterRankLevel __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Field 0 sits at vtable offset 4; when it is absent, including when AddId skipped a 0, it reads
  /// back as 0.
  /// </summary>
  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Field 1 sits at vtable offset 6 (4 + 2 × index); when it is absent the result is null rather
  /// than an empty string.
  /// </summary>
  public string IconPath { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  /// <summary>
  /// Returns null when the field is absent, like IconPath.
  /// </summary>
  public ArraySegment<byte>? GetIconPathBytes() { return __p.__vector_as_arraysegment(6); }
  public byte[] GetIconPathArray() { return __p.__vector_as_array<byte>(6); }

  public static Offset<MasterRankLevel> CreateMasterRankLevel(FlatBufferBuilder builder,
      int Id = 0,
      StringOffset IconPathOffset = default(StringOffset)) {
    builder.StartTable(2);
    // Each value goes to the slot given by its field index, not by call order, so adding IconPath
    // before Id affects only the layout, not what the getters read.
    MasterRankLevel.AddIconPath(builder, IconPathOffset);
    MasterRankLevel.AddId(builder, Id);
    return MasterRankLevel.EndMasterRankLevel(builder);
  }

  public static void StartMasterRankLevel(FlatBufferBuilder builder) { builder.StartTable(2); }
  /// <summary>
  /// AddInt leaves the field out when Id equals the default 0, and the getter then returns 0
  /// through its absent path.
  /// </summary>
  public static void AddId(FlatBufferBuilder builder, int Id) { builder.AddInt(0, Id, 0); }
  public static void AddIconPath(FlatBufferBuilder builder, StringOffset IconPathOffset) { builder.AddOffset(1, IconPathOffset.Value, 0); }
  public static Offset<MasterRankLevel> EndMasterRankLevel(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterRankLevel>(o);
  }

	// A default value (a row that was not found) has no buffer.
	public bool IsValid => __p.bb != null;
};


} // namespace WELVOVEX
