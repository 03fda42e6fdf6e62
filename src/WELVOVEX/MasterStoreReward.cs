// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::FlatBuffers;

/// <summary>
/// A view over one row table. It holds only the buffer and a position, so every property read
/// decodes from the bytes again.
/// </summary>
public struct MasterStoreReward : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterStoreReward GetRootAsMasterStoreReward(ByteBuffer _bb) { return GetRootAsMasterStoreReward(_bb, new MasterStoreReward()); }
  public static MasterStoreReward GetRootAsMasterStoreReward(ByteBuffer _bb, MasterStoreReward obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterStoreReward __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Vtable offsets are 4 + 2 × slot, so offset 4 is slot 0. When the field was not written,
  /// __offset gives 0 and the getter returns 0.
  /// </summary>
  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Slot 1 (offset 6) holds the enum as a 4-byte int. An absent field reads as POINT, which
  /// matches the default 0 that AddType passes.
  /// </summary>
  public MissionRewardType Type { get { int o = __p.__offset(6); return o != 0 ? (MissionRewardType)__p.bb.GetInt(o + __p.bb_pos) : MissionRewardType.POINT; } }
  /// <summary>
  /// Slot 2 (offset 8) is an offset to a UTF-8 string. An absent field gives null.
  /// </summary>
  public string IconPath { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  /// <summary>
  /// The raw UTF-8 bytes of the same field, for callers that need no decoded string.
  /// </summary>
  public ArraySegment<byte>? GetIconPathBytes() { return __p.__vector_as_arraysegment(8); }
  public byte[] GetIconPathArray() { return __p.__vector_as_array<byte>(8); }

  public static Offset<MasterStoreReward> CreateMasterStoreReward(FlatBufferBuilder builder,
      int Id = 0,
      MissionRewardType Type = MissionRewardType.POINT,
      StringOffset IconPathOffset = default(StringOffset)) {
    builder.StartTable(3);
    // Values equal to their defaults (0, POINT, a zero offset) are not written unless the builder
    // forces defaults. The reader then falls back to the same defaults, so round trips agree.
    MasterStoreReward.AddIconPath(builder, IconPathOffset);
    MasterStoreReward.AddType(builder, Type);
    MasterStoreReward.AddId(builder, Id);
    return MasterStoreReward.EndMasterStoreReward(builder);
  }

  public static void StartMasterStoreReward(FlatBufferBuilder builder) { builder.StartTable(3); }
  public static void AddId(FlatBufferBuilder builder, int Id) { builder.AddInt(0, Id, 0); }
  /// <summary>
  /// The enum is stored as its int value: POINT writes 0 and ITEM writes 1.
  /// </summary>
  public static void AddType(FlatBufferBuilder builder, MissionRewardType Type) { builder.AddInt(1, (int)Type, 0); }
  public static void AddIconPath(FlatBufferBuilder builder, StringOffset IconPathOffset) { builder.AddOffset(2, IconPathOffset.Value, 0); }
  public static Offset<MasterStoreReward> EndMasterStoreReward(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterStoreReward>(o);
  }

	// A default value (a row that was not found) has no buffer.
	public bool IsValid => __p.bb != null;
};


} // namespace WELVOVEX
