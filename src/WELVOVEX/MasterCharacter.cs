// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::FlatBuffers;

/// <summary>
/// One character row of master data, read in place from a FlatBuffers buffer: the struct keeps only
/// a Table, a position into a buffer, and each getter looks its field up through the row's vtable
/// at read time. Rows are reached through MasterCharacterContainer.Data, which calls __assign with
/// the row's position. The static Create, Start, Add and End methods build a new row in a
/// FlatBufferBuilder between StartTable and EndTable. A default value holds no table, which is what
/// IsValid tests.
/// </summary>
public struct MasterCharacter : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterCharacter GetRootAsMasterCharacter(ByteBuffer _bb) { return GetRootAsMasterCharacter(_bb, new MasterCharacter()); }
  /// <summary>
  /// The int at the buffer's position is the root table's offset from that position; for example, a
  /// 12 read at position 0 puts the table at 12.
  /// </summary>
  public static MasterCharacter GetRootAsMasterCharacter(ByteBuffer _bb, MasterCharacter obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterCharacter __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Vtable slot 4 is field index 0, the one AddMasterCharacterId writes; slots run 4 + 2 × index,
  /// and an absent field reads as 0.
  /// </summary>
  public int MasterCharacterId { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Slot 6 is field index 1; it reads null when the field is absent.
  /// </summary>
  public string AvatarPath { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public ArraySegment<byte>? GetAvatarPathBytes() { return __p.__vector_as_arraysegment(6); }
  public byte[] GetAvatarPathArray() { return __p.__vector_as_array<byte>(6); }

  public static Offset<MasterCharacter> CreateMasterCharacter(FlatBufferBuilder builder,
      int MasterCharacterId = 0,
      StringOffset AvatarPathOffset = default(StringOffset)) {
    builder.StartTable(2);
    MasterCharacter.AddAvatarPath(builder, AvatarPathOffset);
    MasterCharacter.AddMasterCharacterId(builder, MasterCharacterId);
    return MasterCharacter.EndMasterCharacter(builder);
  }

  public static void StartMasterCharacter(FlatBufferBuilder builder) { builder.StartTable(2); }
  /// <summary>
  /// AddInt leaves out a value equal to the default 0, so an id of 0 is not stored and reads back
  /// as 0 through the default.
  /// </summary>
  public static void AddMasterCharacterId(FlatBufferBuilder builder, int MasterCharacterId) { builder.AddInt(0, MasterCharacterId, 0); }
  public static void AddAvatarPath(FlatBufferBuilder builder, StringOffset AvatarPathOffset) { builder.AddOffset(1, AvatarPathOffset.Value, 0); }
  public static Offset<MasterCharacter> EndMasterCharacter(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterCharacter>(o);
  }

	// A default value (a row that was not found) has no buffer.
	public bool IsValid => __p.bb != null;
};


} // namespace WELVOVEX
