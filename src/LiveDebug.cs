/*
 * Static debug hooks for connecting, logging and file writing; every body is empty, so calls do
 * nothing.
 */
using UnityEngine;
using System.IO;


public class LiveDebug : MonoBehaviour {

	public static void Connect() {
		
	}
	
	public static void Release() {		
		
	}
	
	public static void Log(string message) {
		
	}

	public static void V(string format, params object[] args) {
		
	}

	public static void Log(string node, string message) {
		
	}
	
	public static void File(StreamWriter sw, string filename) {
	}
}
