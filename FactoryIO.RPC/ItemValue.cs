/*
 * Holds a single value that is a bool, an int or a float, never more than one at once, and
 * converts it to and from the protobuf wire format. All three properties share one boxed slot and
 * a case marker, so setting one replaces whichever was set before, and reading an unset one gives
 * its default. Copying, merging and parsing all go through the same setters, so they keep that
 * single-case rule. Fields the reader does not recognize are kept in an unknown-field set and
 * written back out.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace FactoryIO.RPC {

  /// <summary>
  /// message to carry new io values from the game
  /// </summary>
  public sealed class ItemValue : pb::IMessage<ItemValue> {
    /// <summary>
    /// The parser builds a fresh empty instance and fills it through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<ItemValue> _parser = new pb::MessageParser<ItemValue>(() => new ItemValue());
    /// <summary>
    /// Stays null until an unrecognized field is read or merged in.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ItemValue> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::FactoryIO.RPC.OpcClientReflection.Descriptor.MessageTypes[11]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ItemValue() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ItemValue(ItemValue other) : this() {
      // Only the active case is copied, so a copy of an unset value stays unset rather than
      // becoming false or zero.
      switch (other.ValueCase) {
        case ValueOneofCase.Bool:
          Bool = other.Bool;
          break;
        case ValueOneofCase.Int:
          Int = other.Int;
          break;
        case ValueOneofCase.Float:
          Float = other.Float;
          break;
      }
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ItemValue Clone() {
      return new ItemValue(this);
    }

    /// <summary>Field number for the "Bool" field.</summary>
    public const int BoolFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Bool {
      // Reading Bool while another case is active gives false, not an error; check ValueCase to
      // tell a stored false from no value at all.
      get { return valueCase_ == ValueOneofCase.Bool ? (bool) value_ : false; }
      set {
        // Writing here replaces any int or float held before, because all three cases share
        // value_.
        value_ = value;
        valueCase_ = ValueOneofCase.Bool;
      }
    }

    /// <summary>Field number for the "Int" field.</summary>
    public const int IntFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Int {
      get { return valueCase_ == ValueOneofCase.Int ? (int) value_ : 0; }
      set {
        value_ = value;
        valueCase_ = ValueOneofCase.Int;
      }
    }

    /// <summary>Field number for the "Float" field.</summary>
    public const int FloatFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float Float {
      get { return valueCase_ == ValueOneofCase.Float ? (float) value_ : 0F; }
      set {
        value_ = value;
        valueCase_ = ValueOneofCase.Float;
      }
    }

    /// <summary>
    /// Holds the boxed bool, int or float for the active case; null when the case is None.
    /// </summary>
    private object value_;
    /// <summary>Enum of possible cases for the "value" oneof.</summary>
    public enum ValueOneofCase {
      None = 0,
      /// <summary>
      /// Each case number equals its field number, so a case matches its field constant.
      /// </summary>
      Bool = 2,
      Int = 3,
      Float = 4,
    }
    private ValueOneofCase valueCase_ = ValueOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ValueOneofCase ValueCase {
      get { return valueCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearValue() {
      valueCase_ = ValueOneofCase.None;
      value_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ItemValue);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ItemValue other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The getters return defaults for inactive cases, so these three checks alone cannot tell
      // Int=0 from an unset value; the ValueCase check below does that. Floats are compared bit
      // for bit, so a NaN equals an identical NaN while 0.0 and -0.0 differ.
      if (Bool != other.Bool) return false;
      if (Int != other.Int) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Float, other.Float)) return false;
      if (ValueCase != other.ValueCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (valueCase_ == ValueOneofCase.Bool) hash ^= Bool.GetHashCode();
      if (valueCase_ == ValueOneofCase.Int) hash ^= Int.GetHashCode();
      if (valueCase_ == ValueOneofCase.Float) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Float);
      // Bool=false and Int=0 both hash to 0 above, so mixing in the case (2 versus 3) keeps their
      // hashes apart.
      hash ^= (int) valueCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (valueCase_ == ValueOneofCase.Bool) {
        // Each tag is the field number shifted left three bits plus the wire type: 2<<3|0 = 16 for
        // the varint bool, 3<<3|0 = 24 for the varint int, and 4<<3|5 = 37 for the fixed 32-bit
        // float.
        output.WriteRawTag(16);
        output.WriteBool(Bool);
      }
      if (valueCase_ == ValueOneofCase.Int) {
        output.WriteRawTag(24);
        output.WriteInt32(Int);
      }
      if (valueCase_ == ValueOneofCase.Float) {
        output.WriteRawTag(37);
        output.WriteFloat(Float);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (valueCase_ == ValueOneofCase.Bool) {
        // Each tag fits in one byte; a bool body is one byte and a float body four, while an int's
        // varint length varies, for example one byte for 1 and ten bytes for any negative value.
        size += 1 + 1;
      }
      if (valueCase_ == ValueOneofCase.Int) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Int);
      }
      if (valueCase_ == ValueOneofCase.Float) {
        size += 1 + 4;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ItemValue other) {
      if (other == null) {
        return;
      }
      // A source with no case set leaves this value untouched; otherwise the source's case
      // replaces ours.
      switch (other.ValueCase) {
        case ValueOneofCase.Bool:
          Bool = other.Bool;
          break;
        case ValueOneofCase.Int:
          Int = other.Int;
          break;
        case ValueOneofCase.Float:
          Float = other.Float;
          break;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at end of input, which ends the loop; if a field appears more than once,
      // the last one read wins because each setter overwrites value_.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unrecognized tags are kept so that WriteTo emits them again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 16: {
            Bool = input.ReadBool();
            break;
          }
          case 24: {
            Int = input.ReadInt32();
            break;
          }
          case 37: {
            Float = input.ReadFloat();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
