/*
 * Static debug hooks that take a tag, a ByteStream, a list of objects or an id, each with an
 * optional channel. Every method body is empty, so calls return at once with no effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class RD
{
    private static StreamWriter[] files = null;

    static bool _isSent;

    internal static void D(string tag, ByteStream data, int channel = 0)
    {
    }

    internal static void M(object o, int channel = 0)
    {
    }

    internal static void X(string tag, List<object> o, int channel = 0)
    {
    }

    internal static void SendDebug(string id)
    {
    }

    internal static void Reset()
    {
    }
}
