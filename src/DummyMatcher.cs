/*
 * Acts as a simulated opponent in the room setup handshake. Once connected, it repeatedly sends
 * ready, then a character request, then a confirm, and each phase retries until the matching
 * message from the other side arrives. Outgoing messages get a channel byte prepended and reach
 * BashSocket.handler after a random delay. Incoming messages are delayed, stripped of that byte,
 * and handled only on the SETUP_ROOM channel. After the channel byte comes a type char: 'i' for
 * ready, 'r' for a request carrying a character id, and 'c' for confirm.
 */
using UnityEngine;
using System.Collections;
using AppConstants;

public class DummyMatcher : MonoBehaviour, IMessageReceiver {
	const int RETRY_RATE = 100;
	public bool DebugEnable = true;
	
	public int CharaID = 3;
	
	public float SendMinLag = 0.5f;
	public float SendMaxLag = 1.5f;
	public float RecieveMinLag = 0.5f;
	public float RecieveMaxLag = 2.5f;
	
	public float SendLagTime { get { return Random.Range(SendMinLag, SendMaxLag);} }
	public float ReceiveLagTime { get { return Random.Range(RecieveMinLag, RecieveMaxLag);} }
	
	/// <summary>
	/// Draws from the same range as ReceiveLagTime.
	/// </summary>
	public float Delay { get { return Random.Range(RecieveMinLag, RecieveMaxLag);} }
	
	public void OnConnected()
	{
		DebugLog("\n========================== RUNNING WITH DUMMY CLIENT FOR MATCHING ===========================\n");
		StartCoroutine(IEConnectedDelay());
	}
	
	IEnumerator IEConnectedDelay()
	{
		yield return new WaitForSeconds(Delay);

		AppLogic = ApplicationLogic.Instance;
		
		DebugLog("Other Connected");
		
		DoSyncData();
	}
	
	public void OnData(byte[] data)
	{
		StartCoroutine(ReceiverDataDelay(data));
	}
	
	IEnumerator ReceiverDataDelay(byte[] data)
	{
		yield return new WaitForSeconds(ReceiveLagTime);
		// The first byte names the channel, and messages on other channels are dropped after the
		// delay; the data must be at least one byte long.
		NetworkMessageChannel channel = (NetworkMessageChannel)data[0];
		byte[] newData = new byte[data.Length-1];
		System.Buffer.BlockCopy(data, 1, newData, 0, newData.Length);
		if(Channel == channel)
		{
			OnMessageReceived(newData);
		}
	}
	
	public void SendLate(byte[] data)
	{
		// Example: a 3-byte payload becomes 4 bytes, with the SETUP_ROOM channel at index 0 and
		// the payload at indexes 1 to 3.
		byte[] transData = new byte[data.Length+1];
		transData[0] = (byte)Channel;
		System.Buffer.BlockCopy(data, 0, transData, 1, data.Length);
		StartCoroutine(IESendLate(transData));
	}
	
	bool sending;
	IEnumerator IESendLate(byte[] data)
	{
		sending = true;
		yield return new WaitForSeconds(SendLagTime);
		BashSocket.handler.OnRealTimeMessageReceived(true, "DummyClient", data);
		sending = false;
	}
	
	ApplicationLogic AppLogic;
	
	/// <summary>
	/// This one stream is reused for every outgoing message, so each send resets it first.
	/// </summary>
	ByteStream _dataStream = new ByteStream();
    
	public NetworkMessageChannel Channel { get { return NetworkMessageChannel.SETUP_ROOM;} }
	
	bool _requestSent = false;
	bool _confirmSent = false;

    bool _otherReady = false;
	bool _otherConfirm = false;
	bool _otherData = false;
	
	public void OnMessageReceived(byte[] data)
	{
		var byteStream = new ByteStream(data);
		char dataType = 'i';
		byteStream.Read(ref dataType);
		
		// Type chars other than i, r and c are ignored.
		switch(dataType)
		{
			case 'i':
		        ReadyReceived(byteStream);
			    break;
			case 'r':
			    DataReceived(byteStream);
			    break;
			case 'c':
			    ConfirmReceived(byteStream);
			    break;
		}
	}
        
	void SendReady()
	{
		_dataStream.Reset();
		char dataType = 'i';
		_dataStream.Write(ref dataType);
		SendLate(_dataStream.Flush());
	}
	
	void SendRequest()
    {
        _requestSent = true;
        _dataStream.Reset();
		var id = CharaID;
		char dataType = 'r';
		
		_dataStream.Write(ref dataType);
		_dataStream.Write(ref id);
		SendLate(_dataStream.Flush());
    }
    
    void SendConfirm()
    {
        _confirmSent = true;
        _dataStream.Reset();
		char dataType = 'c';

		_dataStream.Write(ref dataType);
		SendLate(_dataStream.Flush());
    }
    
    void ReadyReceived(ByteStream stream)
    {
        _otherReady = true;
    }
    
    void DataReceived(ByteStream stream)
    {
        _otherData = true;
        ushort otherCharaId = 0;
        stream.Read(ref otherCharaId);
    }
    
    void ConfirmReceived(ByteStream stream)
    {
        _otherConfirm = true;
    }
    
    void DoSyncData()
    {
        DebugLog("DoSyncData Start");
        StartCoroutine(IESyncData());
    }
    
    int _RetryCount =0;
    
    IEnumerator IESyncData()
    {
	    // Sends ready on frame count 0 and then every 100th frame (100, 200, ...) until the other
	    // side's ready arrives.
	    while(!_otherReady)
        {
            if(_RetryCount % RETRY_RATE == 0)
            {
                SendReady();
            }
            _RetryCount += 1;
            yield return null;
        }
        
        // The first request goes out at once; setting the count to 1 puts the next retry 99 frames
        // later, when the count reaches 100.
        if(!_requestSent)
        {
            _RetryCount = 1; // Just in retry rate %RETRY_RATE if _requestSent = false
            SendRequest();
        }

        while(!_otherData)
        {
            if(_RetryCount % RETRY_RATE == 0)
            {
                SendRequest();
            }
            _RetryCount += 1;
            yield return null;
        }
        
        if(!_confirmSent)
        {
            _RetryCount = 1; // Just in retry rate %RETRY_RATE if _confirmSent = false
            SendConfirm();
        }
        // The coroutine ends once the confirm arrives, and no more messages are sent after that.
        while(!_otherConfirm)
        {
            if(_RetryCount % RETRY_RATE == 0)
            {
                SendConfirm();
            }
            _RetryCount += 1;
            yield return null;
        }
        DebugLog("DoSyncData End");
    }
	
	void DebugLog(string format, params object[] args){ 
		if(DebugEnable) Debug.Log(string.Format("[Other]" + format, args));
	}
}
