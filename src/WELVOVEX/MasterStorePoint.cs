// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::FlatBuffers;

/// <summary>
/// A read-only view of one row with three ints and a string, each reached through the row's vtable;
/// a default copy has no buffer.
/// </summary>
public struct MasterStorePoint : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterStorePoint GetRootAsMasterStorePoint(ByteBuffer _bb) { return GetRootAsMasterStorePoint(_bb, new MasterStorePoint()); }
  public static MasterStorePoint GetRootAsMasterStorePoint(ByteBuffer _bb, MasterStorePoint obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterStorePoint __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Field index k is found at vtable offset 4 + 2k, so Id (k = 0) is at 4, and it reads as 0 when
  /// absent.
  /// </summary>
  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Field 1 at offset 6; absent gives 0.
  /// </summary>
  public int Point { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Field 2 at offset 8; absent gives 0.
  /// </summary>
  public int Price { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Field 3 at offset 4 + 2 × 3 = 10; absent gives null.
  /// </summary>
  public string IconPath { get { int o = __p.__offset(10); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public ArraySegment<byte>? GetIconPathBytes() { return __p.__vector_as_arraysegment(10); }
  public byte[] GetIconPathArray() { return __p.__vector_as_array<byte>(10); }

  public static Offset<MasterStorePoint> CreateMasterStorePoint(FlatBufferBuilder builder,
      int Id = 0,
      int Point = 0,
      int Price = 0,
      StringOffset IconPathOffset = default(StringOffset)) {
    // Four slots, one for each field index 0 to 3.
    builder.StartTable(4);
    // Fields are added from index 3 down to 0, and each lands in the slot of its index, so the
    // getters do not depend on this order.
    MasterStorePoint.AddIconPath(builder, IconPathOffset);
    MasterStorePoint.AddPrice(builder, Price);
    MasterStorePoint.AddPoint(builder, Point);
    MasterStorePoint.AddId(builder, Id);
    return MasterStorePoint.EndMasterStorePoint(builder);
  }

  public static void StartMasterStorePoint(FlatBufferBuilder builder) { builder.StartTable(4); }
  /// <summary>
  /// Each AddInt here skips a value of 0, and the matching getter then returns 0, so a stored 0 and
  /// an absent field read the same.
  /// </summary>
  public static void AddId(FlatBufferBuilder builder, int Id) { builder.AddInt(0, Id, 0); }
  public static void AddPoint(FlatBufferBuilder builder, int Point) { builder.AddInt(1, Point, 0); }
  public static void AddPrice(FlatBufferBuilder builder, int Price) { builder.AddInt(2, Price, 0); }
  /// <summary>
  /// An IconPathOffset with Value 0 is not stored, and IconPath then reads as null.
  /// </summary>
  public static void AddIconPath(FlatBufferBuilder builder, StringOffset IconPathOffset) { builder.AddOffset(3, IconPathOffset.Value, 0); }
  public static Offset<MasterStorePoint> EndMasterStorePoint(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterStorePoint>(o);
  }

	// A default value (a row that was not found) has no buffer.
	public bool IsValid => __p.bb != null;
};


} // namespace WELVOVEX
