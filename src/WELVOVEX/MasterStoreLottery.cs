// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::FlatBuffers;

/// <summary>
/// A read-only view of one row whose only field is Id; a default copy has no buffer.
/// </summary>
public struct MasterStoreLottery : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterStoreLottery GetRootAsMasterStoreLottery(ByteBuffer _bb) { return GetRootAsMasterStoreLottery(_bb, new MasterStoreLottery()); }
  public static MasterStoreLottery GetRootAsMasterStoreLottery(ByteBuffer _bb, MasterStoreLottery obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterStoreLottery __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Field 0 at vtable offset 4; absent, including an Id of 0 that was skipped on write, reads as
  /// 0.
  /// </summary>
  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

  public static Offset<MasterStoreLottery> CreateMasterStoreLottery(FlatBufferBuilder builder,
      int Id = 0) {
    // A single slot, for field index 0.
    builder.StartTable(1);
    MasterStoreLottery.AddId(builder, Id);
    return MasterStoreLottery.EndMasterStoreLottery(builder);
  }

  public static void StartMasterStoreLottery(FlatBufferBuilder builder) { builder.StartTable(1); }
  /// <summary>
  /// AddInt leaves the field out when Id is 0, so a row built with Id 0 has no stored field and
  /// still reads back 0.
  /// </summary>
  public static void AddId(FlatBufferBuilder builder, int Id) { builder.AddInt(0, Id, 0); }
  public static Offset<MasterStoreLottery> EndMasterStoreLottery(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterStoreLottery>(o);
  }

	// A default value (a row that was not found) has no buffer.
	public bool IsValid => __p.bb != null;
};


} // namespace WELVOVEX
