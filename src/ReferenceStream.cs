/*
 * Records GameObject references in order into a list and gives them back in that same order. One
 * cursor serves both writing and reading, and ChangeMode rewinds it without clearing the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ReferenceStream {
	private const string GENERIC_EXCEPTION_MESSAGE = "Are you stupid?";
	
	public enum Mode {
		WRITE, READ
	}
	
	List<UnityEngine.Object> _buffer;
	int _lastPos;
	bool _bitMode;


	public Mode CurrentMode { get; private set; }
	public bool CanRead { get { return CurrentMode == Mode.READ; } }
	public bool CanWrite { get { return CurrentMode == Mode.WRITE; } }
	
	public void Reset() {
		_lastPos = 0;
	}

	public ReferenceStream() : this(new List<UnityEngine.Object>()) {
		CurrentMode = Mode.WRITE;
	}
	
	public ReferenceStream(List<UnityEngine.Object> stream) {
		_buffer = stream;
		_lastPos = 0;
		CurrentMode = Mode.READ;
	}
	
	public void ChangeMode(Mode newMode) {
		Reset();
		CurrentMode = newMode;
	}
	
	public void Import(ref UnityEngine.GameObject o) {
		if (!CanWrite) {
			throw new Exception(GENERIC_EXCEPTION_MESSAGE);
		}
		// A new slot is added only at the end. After a rewind, existing entries are overwritten in
		// place.
		if (_lastPos == _buffer.Count) {
			_buffer.Add(null);
		}
		_buffer[_lastPos] = o;
		_lastPos++;
	}
	
	public void Export(ref UnityEngine.GameObject o) {
		if (!CanRead) {
			throw new Exception(GENERIC_EXCEPTION_MESSAGE);
		}
		// The entry is cast with as, so an entry that is not a GameObject comes back as null.
		o = _buffer[_lastPos] as UnityEngine.GameObject;
		_lastPos++;
	}
}
