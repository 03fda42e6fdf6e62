// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::FlatBuffers;

/// <summary>
/// A row view that keeps a buffer and position and decodes each field whenever it is read.
/// </summary>
public struct MasterStoreShirt : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterStoreShirt GetRootAsMasterStoreShirt(ByteBuffer _bb) { return GetRootAsMasterStoreShirt(_bb, new MasterStoreShirt()); }
  public static MasterStoreShirt GetRootAsMasterStoreShirt(ByteBuffer _bb, MasterStoreShirt obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterStoreShirt __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Offset 4 is slot 0. A missing Id reads as 0.
  /// </summary>
  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Offset 6 is slot 1, a UTF-8 string offset. A missing path reads as null.
  /// </summary>
  public string ImgPath { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public ArraySegment<byte>? GetImgPathBytes() { return __p.__vector_as_arraysegment(6); }
  public byte[] GetImgPathArray() { return __p.__vector_as_array<byte>(6); }
  /// <summary>
  /// Offset 8 is slot 2, a single byte. Any nonzero byte reads as true, and an absent field reads
  /// as false.
  /// </summary>
  public bool IsHide { get { int o = __p.__offset(8); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  public static Offset<MasterStoreShirt> CreateMasterStoreShirt(FlatBufferBuilder builder,
      int Id = 0,
      StringOffset ImgPathOffset = default(StringOffset),
      bool IsHide = false) {
    builder.StartTable(3);
    // The 4-byte offset and int are added before the one-byte bool, which keeps alignment padding
    // small. The slots read back do not depend on this order.
    MasterStoreShirt.AddImgPath(builder, ImgPathOffset);
    MasterStoreShirt.AddId(builder, Id);
    MasterStoreShirt.AddIsHide(builder, IsHide);
    return MasterStoreShirt.EndMasterStoreShirt(builder);
  }

  public static void StartMasterStoreShirt(FlatBufferBuilder builder) { builder.StartTable(3); }
  /// <summary>
  /// Slot 0 with default 0: an Id of 0 is not written unless defaults are forced, and still reads
  /// back as 0.
  /// </summary>
  public static void AddId(FlatBufferBuilder builder, int Id) { builder.AddInt(0, Id, 0); }
  public static void AddImgPath(FlatBufferBuilder builder, StringOffset ImgPathOffset) { builder.AddOffset(1, ImgPathOffset.Value, 0); }
  /// <summary>
  /// A false value equals the default and is not written unless forced, and IsHide then reads false
  /// anyway.
  /// </summary>
  public static void AddIsHide(FlatBufferBuilder builder, bool IsHide) { builder.AddBool(2, IsHide, false); }
  public static Offset<MasterStoreShirt> EndMasterStoreShirt(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterStoreShirt>(o);
  }

	// A default value (a row that was not found) has no buffer.
	public bool IsValid => __p.bb != null;
};


} // namespace WELVOVEX
