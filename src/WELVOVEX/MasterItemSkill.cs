// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

using global::System;
using global::System.Collections.Generic;
using global::FlatBuffers;

/// <summary>
/// One item-skill row of master data, read in place from a FlatBuffers buffer: an id, a target, an
/// effect path, a duration and a speed percentage. Each getter finds its field through the row's
/// vtable and returns a default when the field is absent. CreateMasterItemSkill builds a row of
/// five fields in a FlatBufferBuilder. A row taken from MasterItemSkillContainer carries a buffer;
/// a default value does not.
/// </summary>
public struct MasterItemSkill : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_1_12_0(); }
  public static MasterItemSkill GetRootAsMasterItemSkill(ByteBuffer _bb) { return GetRootAsMasterItemSkill(_bb, new MasterItemSkill()); }
  public static MasterItemSkill GetRootAsMasterItemSkill(ByteBuffer _bb, MasterItemSkill obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public MasterItemSkill __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// An absent field reads as MasterTargetType.PlayerSelf, while AddTarget leaves out a stored
  /// value of 0.
  /// </summary>
  public MasterTargetType Target { get { int o = __p.__offset(6); return o != 0 ? (MasterTargetType)__p.bb.GetInt(o + __p.bb_pos) : MasterTargetType.PlayerSelf; } }
  public string EffectPath { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public ArraySegment<byte>? GetEffectPathBytes() { return __p.__vector_as_arraysegment(8); }
  public byte[] GetEffectPathArray() { return __p.__vector_as_array<byte>(8); }
  /// <summary>
  /// Slot 10 is field index 3; an absent field reads as 0.
  /// </summary>
  public int Duration { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Read as a 4-byte float from slot 12, which is field index 4; an absent field reads as 0.
  /// </summary>
  public float PercentSpeed { get { int o = __p.__offset(12); return o != 0 ? __p.bb.GetFloat(o + __p.bb_pos) : (float)0.0f; } }

  public static Offset<MasterItemSkill> CreateMasterItemSkill(FlatBufferBuilder builder,
      int Id = 0,
      MasterTargetType Target = MasterTargetType.PlayerSelf,
      StringOffset EffectPathOffset = default(StringOffset),
      int Duration = 0,
      float PercentSpeed = 0.0f) {
    // StartTable(5) sizes the vtable for field indexes 0 to 4. The Add calls below may come in any
    // order, since each one writes to its own index.
    builder.StartTable(5);
    MasterItemSkill.AddPercentSpeed(builder, PercentSpeed);
    MasterItemSkill.AddDuration(builder, Duration);
    MasterItemSkill.AddEffectPath(builder, EffectPathOffset);
    MasterItemSkill.AddTarget(builder, Target);
    MasterItemSkill.AddId(builder, Id);
    return MasterItemSkill.EndMasterItemSkill(builder);
  }

  public static void StartMasterItemSkill(FlatBufferBuilder builder) { builder.StartTable(5); }
  public static void AddId(FlatBufferBuilder builder, int Id) { builder.AddInt(0, Id, 0); }
  public static void AddTarget(FlatBufferBuilder builder, MasterTargetType Target) { builder.AddInt(1, (int)Target, 0); }
  public static void AddEffectPath(FlatBufferBuilder builder, StringOffset EffectPathOffset) { builder.AddOffset(2, EffectPathOffset.Value, 0); }
  public static void AddDuration(FlatBufferBuilder builder, int Duration) { builder.AddInt(3, Duration, 0); }
  /// <summary>
  /// AddFloat omits 0.0f, so a speed of 0 is not stored and reads back through the default.
  /// </summary>
  public static void AddPercentSpeed(FlatBufferBuilder builder, float PercentSpeed) { builder.AddFloat(4, PercentSpeed, 0.0f); }
  public static Offset<MasterItemSkill> EndMasterItemSkill(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<MasterItemSkill>(o);
  }

	// A default value (a row that was not found) has no buffer.
	public bool IsValid => __p.bb != null;
};


} // namespace WELVOVEX
