// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::FlatBuffers;

/// <summary>
/// One item row of master data, read in place from a FlatBuffers buffer through the Table that
/// __assign points at the row: an id, an item type, an ItemSkillId and an icon path. Each getter
/// finds its field in the row's vtable and falls back to a default when it is missing. The static
/// methods build a row of four fields between StartTable(4) and EndTable.
/// </summary>
public struct MasterItem : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterItem GetRootAsMasterItem(ByteBuffer _bb) { return GetRootAsMasterItem(_bb, new MasterItem()); }
  public static MasterItem GetRootAsMasterItem(ByteBuffer _bb, MasterItem obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterItem __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Stored as an int. An absent field reads as MasterItemType.None, which is 0, the same default
  /// that AddItemType passes, so None is written as a missing field and reads back as None.
  /// </summary>
  public MasterItemType ItemType { get { int o = __p.__offset(6); return o != 0 ? (MasterItemType)__p.bb.GetInt(o + __p.bb_pos) : MasterItemType.None; } }
  public int ItemSkillId { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Slot 10 is field index 3, the one AddIconPath writes; slots run 4 + 2 × index.
  /// </summary>
  public string IconPath { get { int o = __p.__offset(10); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public ArraySegment<byte>? GetIconPathBytes() { return __p.__vector_as_arraysegment(10); }
  public byte[] GetIconPathArray() { return __p.__vector_as_array<byte>(10); }

  public static Offset<MasterItem> CreateMasterItem(FlatBufferBuilder builder,
      int Id = 0,
      MasterItemType ItemType = MasterItemType.None,
      int ItemSkillId = 0,
      StringOffset IconPathOffset = default(StringOffset)) {
    // The Add calls may run in any order, because each value goes to the slot of its index and not
    // to its place in the call list. Zero values and a default StringOffset (0) are left out of
    // the table.
    builder.StartTable(4);
    MasterItem.AddIconPath(builder, IconPathOffset);
    MasterItem.AddItemSkillId(builder, ItemSkillId);
    MasterItem.AddItemType(builder, ItemType);
    MasterItem.AddId(builder, Id);
    return MasterItem.EndMasterItem(builder);
  }

  public static void StartMasterItem(FlatBufferBuilder builder) { builder.StartTable(4); }
  public static void AddId(FlatBufferBuilder builder, int Id) { builder.AddInt(0, Id, 0); }
  public static void AddItemType(FlatBufferBuilder builder, MasterItemType ItemType) { builder.AddInt(1, (int)ItemType, 0); }
  public static void AddItemSkillId(FlatBufferBuilder builder, int ItemSkillId) { builder.AddInt(2, ItemSkillId, 0); }
  public static void AddIconPath(FlatBufferBuilder builder, StringOffset IconPathOffset) { builder.AddOffset(3, IconPathOffset.Value, 0); }
  public static Offset<MasterItem> EndMasterItem(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterItem>(o);
  }

	// A default value (a row that was not found) has no buffer.
	public bool IsValid => __p.bb != null;
};


} // namespace WELVOVEX
