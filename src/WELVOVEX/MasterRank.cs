// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::FlatBuffers;

/// <summary>
/// One rank row of master data, an id and an icon path, read in place from a FlatBuffers buffer
/// through a Table. Each getter looks its field up in the row's vtable and returns 0 or null when
/// the field is absent. The static methods write a row of two fields between StartTable and
/// EndTable. A value that is not tied to a buffer, such as a row that was not found, reports
/// IsValid false.
/// </summary>
public struct MasterRank : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterRank GetRootAsMasterRank(ByteBuffer _bb) { return GetRootAsMasterRank(_bb, new MasterRank()); }
  public static MasterRank GetRootAsMasterRank(ByteBuffer _bb, MasterRank obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterRank __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Slot 6 is field index 1. It reads null when the field is absent, as it is when
  /// CreateMasterRank got the default StringOffset.
  /// </summary>
  public string IconPath { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public ArraySegment<byte>? GetIconPathBytes() { return __p.__vector_as_arraysegment(6); }
  public byte[] GetIconPathArray() { return __p.__vector_as_array<byte>(6); }

  public static Offset<MasterRank> CreateMasterRank(FlatBufferBuilder builder,
      int Id = 0,
      StringOffset IconPathOffset = default(StringOffset)) {
    // Holds field 0 (Id) and field 1 (IconPath). AddInt leaves out an Id of 0, which still reads
    // back as 0.
    builder.StartTable(2);
    MasterRank.AddIconPath(builder, IconPathOffset);
    MasterRank.AddId(builder, Id);
    return MasterRank.EndMasterRank(builder);
  }

  public static void StartMasterRank(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddId(FlatBufferBuilder builder, int Id) { builder.AddInt(0, Id, 0); }
  public static void AddIconPath(FlatBufferBuilder builder, StringOffset IconPathOffset) { builder.AddOffset(1, IconPathOffset.Value, 0); }
  public static Offset<MasterRank> EndMasterRank(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterRank>(o);
  }

	// A default value (a row that was not found) has no buffer.
	public bool IsValid => __p.bb != null;
};


} // namespace WELVOVEX
