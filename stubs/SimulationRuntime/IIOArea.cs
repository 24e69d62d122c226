// Stands in for IIOArea of the S7-PLCSIM Advanced runtime API: bit and byte access to one process
// image of the simulated PLC; an access past the image throws.
using System;

namespace Siemens.Simatic.Simulation.Runtime
{
    public interface IIOArea
    {
        bool ReadBit(uint byteOffset, byte bit);
        void WriteBit(uint byteOffset, byte bit, bool value);
        byte[] ReadBytes(uint offset, uint count);
        void WriteBytes(uint offset, byte[] data);
    }

    internal sealed class IOArea : IIOArea
    {
        private readonly string _name;
        private readonly byte[] _image;
        private readonly Action _beforeRead;

        public IOArea(string name, byte[] image, Action beforeRead)
        {
            _name = name;
            _image = image;
            _beforeRead = beforeRead;
        }

        public bool ReadBit(uint byteOffset, byte bit)
        {
            Check(byteOffset, 1);
            // Reads run the hook first, and the output area's hook copies every input over, so
            // outputs change only when read; the PLCSIM Advanced PLC cycles on its own.
            _beforeRead?.Invoke();
            return (_image[byteOffset] & (1 << bit)) != 0;
        }

        public void WriteBit(uint byteOffset, byte bit, bool value)
        {
            Check(byteOffset, 1);
            if (value) _image[byteOffset] |= (byte)(1 << bit);
            else _image[byteOffset] &= (byte)~(1 << bit);
        }

        public byte[] ReadBytes(uint offset, uint count)
        {
            Check(offset, count);
            _beforeRead?.Invoke();
            var data = new byte[count];
            Array.Copy(_image, offset, data, 0, count);
            return data;
        }

        public void WriteBytes(uint offset, byte[] data)
        {
            Check(offset, (uint)data.Length);
            Array.Copy(data, 0, _image, offset, data.Length);
        }

        private void Check(uint offset, uint count)
        {
            if ((ulong)offset + count > (ulong)_image.Length)
                throw new ArgumentOutOfRangeException(null, "Bytes " + offset + ".." + ((ulong)offset + count - 1) + " are past the " + _image.Length + "-byte " + _name + " area.");
        }
    }
}
