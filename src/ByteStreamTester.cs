/*
 * Round-trips a mixed sequence of values through one ByteStream. Test01 writes an int, a float, a
 * byte array six times, sixteen bools and a byte in a fixed order. It then switches the stream to
 * READ, reads into fresh variables in the same order, and logs each comparison with Debug.Log.
 * Every logged line should print True. Reads are positional, so one misread value shifts every
 * later one.
 */
using UnityEngine;
using SharpUnit;

public class ByteStreamTester : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Start calls the test directly, so the results appear in the console as soon as the
        // object starts, without a SharpUnit runner.
        Test01();
    }

    [UnitTest]
    void Test01()
    {
        ByteStream src = new ByteStream();

        int sInt1 = 4;
        float sFloat1 = 12.1f;
        byte[] sByteArray1 = new byte[] { 1, 2, 3, 4, 5, 6 };
        bool sBools1;
        bool sBools2;
        bool sBools3;
        bool sBools4;
        bool sBools5;
        bool sBools6;
        bool sBools7;
        bool sBools8;
        bool sBools9;

        sBools1 = false;

        sBools2 = false;
        sBools3 = false;
        sBools4 = false;
        sBools5 = false;
        sBools6 = true;
        sBools7 = true;
        sBools8 = true;
        sBools9 = false;

        byte sByte1 = 33;

        bool sBools10 = true;
        bool sBools11 = false;
        bool sBools12 = true;
        bool sBools13 = false;
        bool sBools14 = true;
        bool sBools15 = false;
        bool sBools16 = true;

        // The write order is the format. Ten bools in a row (sBools2 to sBools11) cover
        // consecutive bools. The other bools sit between byte arrays and a byte, so whatever
        // layout ByteStream uses for bools must still line up with the values written between
        // them.
        src.Write(ref sInt1);
        src.Write(ref sFloat1);
        src.Write(ref sByteArray1);
        src.Write(ref sBools1);
        src.Write(ref sByteArray1);
        src.Write(ref sBools2);
        src.Write(ref sBools3);
        src.Write(ref sBools4);
        src.Write(ref sBools5);
        src.Write(ref sBools6);
        src.Write(ref sBools7);
        src.Write(ref sBools8);
        src.Write(ref sBools9);
        src.Write(ref sBools10);
        src.Write(ref sBools11);
        src.Write(ref sByte1);
        src.Write(ref sBools12);
        src.Write(ref sByteArray1);
        src.Write(ref sBools13);
        src.Write(ref sByteArray1);
        src.Write(ref sBools14);
        src.Write(ref sByteArray1);
        src.Write(ref sBools15);
        src.Write(ref sByteArray1);
        src.Write(ref sBools16);

        // The Read calls below must match the Write calls above one for one, in type and in order.
        src.ChangeMode(ByteStream.Mode.READ);

        // Each destination bool starts as the opposite of the value written into its slot; for
        // example, dBools0 is true while sBools1 was false. A Read that left its target untouched
        // would therefore log False instead of passing by accident.
        int dInt1 = 0;
        float dFloat1 = 0;
        byte dByte1 = 0;
        bool dBools0 = true;
        bool dBools1 = true; ;
        bool dBools2 = true; ;
        bool dBools3 = true; ;
        bool dBools4 = true; ;
        bool dBools5 = false;
        bool dBools6 = false;
        bool dBools7 = false;
        bool dBools8 = true;
        bool dBools9 = false;
        bool dBools10 = true;
        bool dBools11 = false;
        bool dBools12 = true;
        bool dBools14 = false;
        bool dBools15 = true;
        bool dBools16 = false;
        // This starts as null, so each Read into it has to supply its own array. The loops compare
        // only the first sByteArray1.Length (6) entries and would throw if the array read back
        // were shorter.
        byte[] dByteArray1 = null;


        src.Read(ref dInt1);
        Debug.Log(sInt1 == dInt1);
        src.Read(ref dFloat1);
        // The float comparison is exact, so 12.1f passes only if it comes back bit for bit.
        Debug.Log(sFloat1 == dFloat1);
        src.Read(ref dByteArray1);
        for (int i = 0; i < sByteArray1.Length; i++)
        {
            Debug.Log(sByteArray1[i] == dByteArray1[i]);
        }
        src.Read(ref dBools0);
        Debug.Log(sBools1 == dBools0);
        src.Read(ref dByteArray1);
        for (int i = 0; i < sByteArray1.Length; i++)
        {
            Debug.Log(sByteArray1[i] == dByteArray1[i]);
        }
        src.Read(ref dBools1);
        Debug.Log(sBools2 == dBools1);
        src.Read(ref dBools2);
        Debug.Log(sBools3 == dBools2);
        src.Read(ref dBools3);
        Debug.Log(sBools4 == dBools3);
        src.Read(ref dBools4);
        Debug.Log(sBools5 == dBools4);
        src.Read(ref dBools5);
        Debug.Log(sBools6 == dBools5);
        src.Read(ref dBools6);
        Debug.Log(sBools7 == dBools6);
        src.Read(ref dBools7);
        Debug.Log(sBools8 == dBools7);
        src.Read(ref dBools8);
        Debug.Log(sBools9 == dBools8);
        src.Read(ref dBools9);
        Debug.Log(sBools10 == dBools9);
        src.Read(ref dBools10);
        Debug.Log(sBools11 == dBools10);
        // This byte is read between two bools, matching where sByte1 was written, so it checks
        // that bool reads resume at the right place after a plain byte.
        src.Read(ref dByte1);
        Debug.Log(sByte1 == dByte1);
        src.Read(ref dBools11);
        Debug.Log(sBools12 == dBools11);
        src.Read(ref dByteArray1);
        for (int i = 0; i < sByteArray1.Length; i++)
        {
            Debug.Log(sByteArray1[i] == dByteArray1[i]);
        }
        src.Read(ref dBools12);
        Debug.Log(sBools13 == dBools12);
        src.Read(ref dByteArray1);
        for (int i = 0; i < sByteArray1.Length; i++)
        {
            Debug.Log(sByteArray1[i] == dByteArray1[i]);
        }
        src.Read(ref dBools14);
        Debug.Log(sBools14 == dBools14);
        src.Read(ref dByteArray1);
        for (int i = 0; i < sByteArray1.Length; i++)
        {
            Debug.Log(sByteArray1[i] == dByteArray1[i]);
        }

        src.Read(ref dBools15);
        Debug.Log(sBools15 == dBools15);
        src.Read(ref dByteArray1);
        for (int i = 0; i < sByteArray1.Length; i++)
        {
            Debug.Log(sByteArray1[i] == dByteArray1[i]);
        }

        src.Read(ref dBools16);
        Debug.Log(sBools16 == dBools16);
    }
}
