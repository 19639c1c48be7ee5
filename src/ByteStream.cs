/*
 * Packs primitive values, Unity vectors and quaternions, and length-prefixed byte arrays into a
 * growable byte array, and reads them back. An instance is either writing or reading. One cursor
 * moves forward by each value's fixed size, and each write first calls ValidateWriteMode to grow
 * the array if needed. Values carry no type tags, so a reader must call the Read overloads in
 * exactly the order the writer called the Write overloads. Flush trims a written buffer to the
 * bytes used, and ChangeMode rewinds the cursor so the same buffer can be read back.
 */
using UnityEngine;
using System;

public class ByteStream {

	private const string GENERIC_EXCEPTION_MESSAGE = "Are you stupid?";
	private const string BIT_MODE_EXCEPTION_MESSAGE = "Data mismatch (check bit mode)";

	public enum Mode {
		WRITE, READ
	}

	/// <summary>
	/// Each constant is the number of bytes the matching overload moves the cursor by. For example,
	/// a Vector3 is three 4-byte floats, so it takes 12 bytes.
	/// </summary>
	const int BYTE_SIZE = 1;
	const int CHAR_SIZE = 2;
	const int SHORT_SIZE = 2;
	const int INT_SIZE = 4;
	const int LONG_SIZE = 8;
	const int FLOAT_SIZE = 4;
	const int DOUBLE_SIZE = 8;
	const int VECTOR2_SIZE = 8;
	const int VECTOR3_SIZE = 12;
	const int QUATERNION_SIZE = 16;

	/// <summary>
	/// A bool takes one byte. Read(ref bool) treats any nonzero byte as true, not just 1.
	/// </summary>
	const byte FALSE = 0;
	const byte TRUE = 1;

	/// <summary>
	/// _buffer can be longer than the data in it. _lastPos is the write cursor in WRITE mode and
	/// the read cursor in READ mode, and it also marks the end of valid data.
	/// </summary>
	byte[] _buffer;
	int _lastPos;
	/// <summary>
	/// Scratch floats passed by ref to Read(float) so that Read(Vector3) and Read(Quaternion) can
	/// reuse its cursor handling.
	/// </summary>
	float __x, __y, __z, __w; // temp

	/// <summary>
	/// One-element static arrays shared by every instance. Buffer.BlockCopy needs a primitive array
	/// as its source, so each value is placed in slot 0 and its bytes are copied out.
	/// </summary>
	static char[] 	_tChar = new char[1];
	static short[] 	_tShort = new short[1];
	static ushort[] _tUShort = new ushort[1];
	static int[]   	_tInt = new int[1];
	static uint[]  	_tUInt = new uint[1];
	static long[]  	_tLong = new long[1];
	static ulong[] 	_tULong = new ulong[1];
	static float[] 	_tFloat = new float[1];
	static double[] _tDouble = new double[1];
	static float[] _tVector2 = new float[2];
	static float[] _tVector3 = new float[3];
	static float[] _tQuaternion = new float[4];


	public Mode CurrentMode { get; private set; }
	public bool CanRead { get { return CurrentMode == Mode.READ; } }
	public bool CanWrite { get { return CurrentMode == Mode.WRITE; } }

	public void Reset() {
		_lastPos = 0;
	}

	/// <summary>
	/// In write mode this is the number of bytes written so far. In read mode it is the number of
	/// bytes consumed.
	/// </summary>
	public int Length { get {
			return _lastPos;
		}
	}

	/// <summary>
	/// Starts with 1024 bytes in write mode. The chained constructor first sets READ, and this body
	/// then overrides it.
	/// </summary>
	public ByteStream() : this(new byte[1024]) {
		CurrentMode = Mode.WRITE;
	}

	/// <summary>
	/// Holds the given array itself rather than a copy, and starts at position 0 in read mode.
	/// </summary>
	public ByteStream(byte[] stream) {
		_buffer = stream;
		_lastPos = 0;
		CurrentMode = Mode.READ;
	}

	/// <summary>
	/// Rewinding means a switch from write to read reads the same buffer from byte 0, with no
	/// trimming. A switch from read to write overwrites the buffer from the start.
	/// </summary>
	public void ChangeMode(Mode newMode) {
		if(CurrentMode == Mode.WRITE) {
			ValidateWriteMode(0);
		} else {
			ValidateReadMode();
		}

		Reset();
		CurrentMode = newMode;
	}

	#region Import

	public void Write(ref bool o) {
		ValidateWriteMode(BYTE_SIZE);
		_buffer[_lastPos++] = o ? TRUE : FALSE;
	}

	public void Read(ref bool o) {
		ValidateReadMode();
		o = _buffer[_lastPos++] > 0 ? true : false;
	}

	public void Write(ref byte o) {
		ValidateWriteMode(BYTE_SIZE);
		_buffer[_lastPos++] = o;
	}

	public void Read(ref byte o) {
		ValidateReadMode();
		o = _buffer[_lastPos++];
	}

	/// <summary>
	/// BlockCopy writes the value's bytes in the host's memory order, and BitConverter reads them
	/// back in that same order.
	/// </summary>
	public void Write(ref char o) {
		ValidateWriteMode(CHAR_SIZE);
		_tChar[ 0 ] = o;
		Buffer.BlockCopy(_tChar, 0, _buffer, _lastPos, CHAR_SIZE);
		_lastPos += CHAR_SIZE;
	}

	public void Read(ref char o) {
		ValidateReadMode();
		o = BitConverter.ToChar(_buffer, _lastPos);
		_lastPos += CHAR_SIZE;
	}

	public void Write(ref short o) {
		ValidateWriteMode(SHORT_SIZE);
		_tShort[ 0 ] = o;
		Buffer.BlockCopy(_tShort, 0, _buffer, _lastPos, SHORT_SIZE);
		_lastPos += SHORT_SIZE;
	}

	public void Read(ref short o) {
		ValidateReadMode();
		o = BitConverter.ToInt16(_buffer, _lastPos);
		_lastPos += SHORT_SIZE;
	}

	public void Write(ref ushort o) {
		ValidateWriteMode(SHORT_SIZE);
		_tUShort[ 0 ] = o;
		Buffer.BlockCopy(_tUShort, 0, _buffer, _lastPos, SHORT_SIZE);
		_lastPos += SHORT_SIZE;
	}

	public void Read(ref ushort o) {
		// Same check as ValidateReadMode, done inline.
		if(!CanRead) {
			throw new Exception(GENERIC_EXCEPTION_MESSAGE);
		}
		o = BitConverter.ToUInt16(_buffer, _lastPos);
		_lastPos += SHORT_SIZE;
	}

	public void Write(ref int o) {
		ValidateWriteMode(INT_SIZE);

		_tInt[0] = o;
		Buffer.BlockCopy(_tInt, 0, _buffer, _lastPos, INT_SIZE);
		_lastPos += INT_SIZE;
	}

	public void Read(ref int o) {
		ValidateReadMode();
		o = BitConverter.ToInt32(_buffer, _lastPos);
		_lastPos += INT_SIZE;
	}

	public void Write(ref uint o) {
		ValidateWriteMode(INT_SIZE);
		_tUInt[ 0 ] = o;
		Buffer.BlockCopy(_tUInt, 0, _buffer, _lastPos, INT_SIZE);
		_lastPos += INT_SIZE;
	}

	public void Read(ref uint o) {
		ValidateReadMode();
		o = BitConverter.ToUInt32(_buffer, _lastPos);
		_lastPos += INT_SIZE;
	}

	public void Write(ref long o) {
		ValidateWriteMode(LONG_SIZE);

		_tLong[0] = o;
		Buffer.BlockCopy(_tLong, 0, _buffer, _lastPos, LONG_SIZE);
		_lastPos += LONG_SIZE;
	}

	public void Read(ref long o) {
		ValidateReadMode();
		o = BitConverter.ToInt64(_buffer, _lastPos);
		_lastPos += LONG_SIZE;
	}

	public void Write(ref ulong o) {
		ValidateWriteMode(LONG_SIZE);
		_tULong[0] = o;
		Buffer.BlockCopy(_tULong, 0, _buffer, _lastPos, LONG_SIZE);
		_lastPos += LONG_SIZE;
	}

	public void Read(ref ulong o) {
		ValidateReadMode();
		o = BitConverter.ToUInt64(_buffer, _lastPos);
		_lastPos += LONG_SIZE;
	}

	public void Write(ref float o) {
		ValidateWriteMode(FLOAT_SIZE);

		_tFloat[0] = o;
		Buffer.BlockCopy(_tFloat, 0, _buffer, _lastPos, FLOAT_SIZE);
		_lastPos += FLOAT_SIZE;
	}

	public void Read(ref float o) {
		ValidateReadMode();
		o = BitConverter.ToSingle(_buffer, _lastPos);
		_lastPos += FLOAT_SIZE;
	}

	public void Write(ref double o) {
		ValidateWriteMode(DOUBLE_SIZE);

		_tDouble[0] = o;
		Buffer.BlockCopy(_tDouble, 0, _buffer, _lastPos, DOUBLE_SIZE);
		_lastPos += DOUBLE_SIZE;
	}

	public void Read(ref double o) {
		ValidateReadMode();	
		o = BitConverter.ToDouble(_buffer, _lastPos);
		_lastPos += DOUBLE_SIZE;
	}

	/// <summary>
	/// The 12 bytes are x, y, z in float layout, which is exactly what Read(ref Vector3) reads back
	/// as three floats.
	/// </summary>
	public void Write(ref Vector3 o) {
		int byteToWrite = VECTOR3_SIZE;
		ValidateWriteMode(byteToWrite);
		_tVector3[0] = o.x;
		_tVector3[1] = o.y;
		_tVector3[2] = o.z;

		Buffer.BlockCopy(_tVector3, 0, _buffer, _lastPos, byteToWrite);

		_lastPos += byteToWrite;
	}

	/// <summary>
	/// Each Read(float) moves the cursor by 4, for 12 bytes in total.
	/// </summary>
	public void Read(ref Vector3 o) {
		ValidateReadMode();
		Read(ref __x);
		Read(ref __y);
		Read(ref __z);
        o.x = __x;
		o.y = __y;
		o.z = __z;
	}

	/// <summary>
	/// 16 bytes in x, y, z, w order, which matches the four float reads in Read(ref Quaternion).
	/// </summary>
	public void Write(ref Quaternion o) {
        ValidateWriteMode(QUATERNION_SIZE);
		_tQuaternion[0] = o.x;
		_tQuaternion[1] = o.y;
		_tQuaternion[2] = o.z;
		_tQuaternion[3] = o.w;
		
        Buffer.BlockCopy(_tQuaternion, 0, _buffer, _lastPos, QUATERNION_SIZE);
        
        _lastPos += QUATERNION_SIZE;
	}

	public void Read(ref Quaternion o) {
		ValidateReadMode();
		Read(ref __x);
		Read(ref __y);
		Read(ref __z);
		Read(ref __w);
        o.x = __x;
		o.y = __y;
		o.z = __z;
		o.w = __w;
	}

	/// <summary>
	/// Lengths below 127 take one byte with the high bit clear. Longer lengths take two bytes with
	/// 0x80 set in the first. For example, 300 is written as 0x81 then 0x2C. Lengths from 32767 up
	/// throw before anything is written.
	/// </summary>
	public void Write(ref byte[] o) {
		int byteToWrite = o.Length;
		if(byteToWrite < 127) {
			byte size = (byte)byteToWrite;
			Write(ref size);
		} else if(byteToWrite < 32767) {
			byte sizeHigh = (byte)((byteToWrite >> 8) | 0x80);
			byte sizeLow = (byte)(byteToWrite & 0xFF);
			Write(ref sizeHigh);
			Write(ref sizeLow);
		} else {
			throw new Exception();
		}
		// The length prefix is already written by this point, so this only has to make room for
		// the payload.
		ValidateWriteMode(byteToWrite);
		Buffer.BlockCopy(o, 0, _buffer, _lastPos, byteToWrite);
		_lastPos += byteToWrite;
	}

	/// <summary>
	/// A zero length prefix produces an empty array.
	/// </summary>
	public void Read(ref byte[] o) {
		ValidateReadMode();
		int byteToRead = 0;
		if((_buffer[_lastPos] & 0x80) == 0) { // _buffer[_lastPos] < 127
			byte d = 0;
			Read(ref d);
			byteToRead = d;
		} else {
			byte dHigh = 0;
			byte dLow = 0;
			Read(ref dHigh);
			Read(ref dLow);
			// Tracing 0x81, 0x2C: (0x01 << 8) | 44 gives 300.
			byteToRead = ((dHigh & 0x7F) << 8) | dLow;
		}
		o = new byte[byteToRead];
		Buffer.BlockCopy(_buffer, _lastPos, o, 0, byteToRead);
		_lastPos += byteToRead;
	}

	// For the types written above that a caller names as a type argument.
	public void Write<T>(ref T o) {
		// The value is boxed so its runtime type can choose the overload. Only bool, float and
		// Vector3 are handled.
		object v = o;
		if(v is bool) { bool b = (bool)v; Write(ref b); }
		else if(v is float) { float f = (float)v; Write(ref f); }
		else if(v is Vector3) { Vector3 p = (Vector3)v; Write(ref p); }
		else throw new Exception(GENERIC_EXCEPTION_MESSAGE);
	}

	public void Read<T>(ref T o) {
		// The branch is chosen from the value already in o. For a value-type T, that value is T's
		// default, so the type argument decides the branch. A null reference matches nothing and
		// throws.
		object v = o;
		if(v is bool) { bool b = false; Read(ref b); v = b; }
		else if(v is float) { float f = 0; Read(ref f); v = f; }
		else if(v is Vector3) { Vector3 p = Vector3.zero; Read(ref p); v = p; }
		else throw new Exception(GENERIC_EXCEPTION_MESSAGE);
		o = (T)v;
	}
	#endregion

	/// <summary>
	/// In write mode, the internal array is replaced with one trimmed to Length, and that array is
	/// returned. In read mode the buffer is returned as it is.
	/// </summary>
	public byte[] Flush() {
		if(CurrentMode == Mode.WRITE) {
			ValidateWriteMode(0);
		} else {
			ValidateReadMode();
			return _buffer;
		}
		Array.Resize(ref _buffer, _lastPos);
		return _buffer;
	}

	/// <summary>
	/// Returns the internal array without copying. In write mode this includes unused capacity past
	/// Length.
	/// </summary>
	public byte[] GetRawByte() {
		return GetRawByte(false);
	}

	public byte[] GetRawByte(bool clone) {
		if(clone) {
			// The clone copies the whole array, not just the first Length bytes.
			byte[] o = new byte[_buffer.Length];
			Array.Copy(_buffer, o, _buffer.Length);
			return o;
		} else {
			return _buffer;
		}
	}

	/// <summary>
	/// Grows to _lastPos + 2 × needed when the data would reach the end of the array. For example,
	/// with 1024 bytes, _lastPos 1020 and needed 4, the array becomes 1028 bytes.
	/// </summary>
	void ValidateWriteMode(int neededBuffer) {
		if(!CanWrite) {
			throw new Exception(GENERIC_EXCEPTION_MESSAGE);
		}
		if(_buffer.Length <= _lastPos+neededBuffer) {
			Array.Resize(ref _buffer, _lastPos+neededBuffer*2);
		}
	}

	void ValidateReadMode() {
		if(!CanRead) {
			throw new Exception(GENERIC_EXCEPTION_MESSAGE);
		}
	}
}
