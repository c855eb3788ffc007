/// <summary>
/// Plain message: sender id, type string and string payload.
/// </summary>
public class MDMessage
{
	public int sender;
	public string messageType;
	public string messageDataString;
	
	public MDMessage (int _sender, string _messageType = "", string _messageDataString = "")
	{

		sender = _sender;
		messageType = _messageType;
		messageDataString = _messageDataString;
	}
}
