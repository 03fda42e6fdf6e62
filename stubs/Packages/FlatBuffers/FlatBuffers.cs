// Stand-in for FlatBuffers 1.12 (namespace FlatBuffers): the names that the generated code uses, bridged to the served
// Google.FlatBuffers package, which does the work. The buffer and the builder are the package's own classes; the
// table accessor and the offsets, sealed structs there, are thin wrappers over it.
using System;

namespace FlatBuffers
{
    /// <summary>The generated code checks the runtime's version with this call; the served runtime reads 1.12 buffers.</summary>
    public static class FlatBufferConstants
    {
        public static void FLATBUFFERS_1_12_0() => Google.FlatBuffers.FlatBufferConstants.FLATBUFFERS_25_2_10();
    }

    public class ByteBuffer : Google.FlatBuffers.ByteBuffer
    {
        public ByteBuffer(byte[] buffer) : base(buffer) { }
        public ByteBuffer(byte[] buffer, int pos) : base(buffer, pos) { }
    }

    public interface IFlatbufferObject
    {
        void __init(int _i, ByteBuffer _bb);
        ByteBuffer ByteBuffer { get; }
    }

    /// <summary>A table's position in its buffer; each accessor forwards to the served Table.</summary>
    public struct Table
    {
        public int bb_pos;
        public ByteBuffer bb;

        public Table(int _i, ByteBuffer _bb)
        {
            bb_pos = _i;
            bb = _bb;
        }

        Google.FlatBuffers.Table Served => new Google.FlatBuffers.Table(bb_pos, bb);

        public ByteBuffer ByteBuffer => bb;
        public int __offset(int vtableOffset) => Served.__offset(vtableOffset);
        public int __indirect(int offset) => Served.__indirect(offset);
        public string __string(int offset) => Served.__string(offset);
        public int __vector_len(int offset) => Served.__vector_len(offset);
        public int __vector(int offset) => Served.__vector(offset);
        public ArraySegment<byte>? __vector_as_arraysegment(int offset) => Served.__vector_as_arraysegment(offset);
        public T[] __vector_as_array<T>(int offset) where T : struct => Served.__vector_as_array<T>(offset);
    }

    /// <summary>The position of a T in a buffer being built. The served Offset takes structs only; generated containers are classes.</summary>
    public struct Offset<T>
    {
        public int Value;
        public Offset(int value) { Value = value; }
    }

    public struct StringOffset
    {
        public int Value;
        public StringOffset(int value) { Value = value; }
        public static implicit operator StringOffset(Google.FlatBuffers.StringOffset offset) => new StringOffset(offset.Value);
        public static implicit operator Google.FlatBuffers.StringOffset(StringOffset offset) => new Google.FlatBuffers.StringOffset(offset.Value);
    }

    public struct VectorOffset
    {
        public int Value;
        public VectorOffset(int value) { Value = value; }
        public static implicit operator VectorOffset(Google.FlatBuffers.VectorOffset offset) => new VectorOffset(offset.Value);
        public static implicit operator Google.FlatBuffers.VectorOffset(VectorOffset offset) => new Google.FlatBuffers.VectorOffset(offset.Value);
    }

    public class FlatBufferBuilder : Google.FlatBuffers.FlatBufferBuilder
    {
        public FlatBufferBuilder(int initialSize) : base(initialSize) { }
    }
}
